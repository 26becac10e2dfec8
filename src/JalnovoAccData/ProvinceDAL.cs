/*
 * Reads every tblProvince row, ordered by ProvinceName, as ProvinceModel objects through DbHelper.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class ProvinceDAL
    {
        public static List<ProvinceModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<ProvinceModel>("SELECT * FROM tblProvince ORDER BY ProvinceName", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
