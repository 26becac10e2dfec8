/*
 * Returns the cost-kind list for data-bound callers by passing the optional database name straight
 * to CostKindDAL.SelectAll; any exception is rethrown unchanged.
 */
using System.Collections.Generic;

using JalnovoAccModel;
using JalnovoAccData;
using System.Transactions;
using System.ComponentModel;
using System.Data.SqlClient;
using DORSANEX.CommonLibrary;

namespace ZalnoNix
{
    [DataObject]
    public class CostKindBLL
    {
        public List<CostKindModel> SelectAll(string DatabaseName = "")
        {
            #region Method 1

            try
            {
                return CostKindDAL.SelectAll(DatabaseName: DatabaseName);
            }
            catch
            {
                throw;
            }

            #endregion
        }
    }
}
