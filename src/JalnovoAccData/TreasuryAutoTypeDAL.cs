/*
 * Reads the whole tblTreasuryAutoType list sorted by TreasuryAutoTypeCode; the query takes no
 * parameters, so null is passed as the parameter object.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class TreasuryAutoTypeDAL
    {
        public static List<TreasuryAutoTypeModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<TreasuryAutoTypeModel>("SELECT * FROM tblTreasuryAutoType ORDER BY TreasuryAutoTypeCode", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
