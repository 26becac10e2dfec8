/*
 * Reads every tblCostKind row, ordered by CostKindID; this class offers no way to write them.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class CostKindDAL
    {
        public static List<CostKindModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<CostKindModel>("SELECT * FROM tblCostKind ORDER BY CostKindID", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
