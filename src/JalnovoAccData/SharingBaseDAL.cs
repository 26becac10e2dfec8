/*
 * Reads every row of tblSharingBase, ordered by SharingBaseCode.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class SharingBaseDAL
    {
        public static List<SharingBaseModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<SharingBaseModel>("SELECT * FROM tblSharingBase ORDER BY SharingBaseCode", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
