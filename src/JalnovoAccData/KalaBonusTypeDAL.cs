/*
 * Reads every row of tblKalaBonusType, ordered by KalaBonusTypeCode, through DbHelper, passing on
 * the caller's optional connection, transaction and database name.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class KalaBonusTypeDAL
    {
        public static List<KalaBonusTypeModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<KalaBonusTypeModel>("SELECT * FROM tblKalaBonusType ORDER BY KalaBonusTypeCode", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
