/*
 * Lists the treasury-auto types that TreasuryAutoTypeDAL.SelectAll returns, passing no connection
 * or transaction; the class holds no state.
 */
using System.Collections.Generic;
using System.ComponentModel;
using JalnovoAccData;
using JalnovoAccModel;
using DORSANEX.CommonLibrary;

namespace ZalnoNix
{
    [DataObject]
    public class TreasuryAutoTypeBLL
    {
        public TreasuryAutoTypeBLL()
        { }

        public List<TreasuryAutoTypeModel> SelectAll(string DatabaseName = "")
        {
            return TreasuryAutoTypeDAL.SelectAll(null, null, DatabaseName);
        }
    }
}
