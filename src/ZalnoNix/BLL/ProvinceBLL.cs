/*
 * Loads all ProvinceModel rows for the optional DatabaseName through ProvinceDAL.SelectAll.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;
using JalnovoAccData;

namespace ZalnoNix
{
    /// <summary>
    /// Business operations for Province objects.
    /// </summary>
    [System.ComponentModel.DataObject]
    public class ProvinceBLL
    {
        public List<ProvinceModel> SelectAll(string DatabaseName = "")
        {
            try
            {
                return ProvinceDAL.SelectAll(DatabaseName: DatabaseName);

            }
            catch 
            {
             
                // The bare throw rethrows the original exception with its stack trace, so the
                // try/catch changes nothing the caller sees.
                throw;
            }
        }
    }
}
