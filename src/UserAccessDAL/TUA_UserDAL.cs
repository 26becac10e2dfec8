/*
 * Static read helpers that pass fixed SQL text to DbHelper.Select and return the rows as model
 * lists, optionally on a caller's connection, transaction and database name.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccData;
using UserAccessModel;

namespace UserAccessDAL
{
    public static class TUA_UserDAL
    {
        public static List<TUA_UserModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<TUA_UserModel>("SELECT * FROM TUA_User ORDER BY UserName", null, SqlCon, SqlTran, DatabaseName);
        }

        public static List<TUA_ChildUserModel> SelectAllChildUser(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // No ORDER BY here, so child users come back in whatever order the server returns,
            // unlike SelectAll, which sorts by UserName.
            return DbHelper.Select<TUA_ChildUserModel>("SELECT * FROM TUA_ChildUser", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
