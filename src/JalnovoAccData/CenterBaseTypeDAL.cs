/*
 * Reads every cost centre type from tblCenterBaseType in CenterBaseTypeCode order, passing the
 * optional connection, transaction and database name on to DbHelper.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class CenterBaseTypeDAL
    {
        public static List<CenterBaseTypeModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<CenterBaseTypeModel>("SELECT * FROM tblCenterBaseType ORDER BY CenterBaseTypeCode", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
