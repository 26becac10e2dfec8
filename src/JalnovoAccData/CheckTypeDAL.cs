/*
 * Keeps the cheque types in tblCheckType through DbHelper, keyed by the Guid column named
 * CheckType. Insert creates the key and returns it, Update and Delete work on it, Select reads one
 * row and SelectAll reads all rows.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class CheckTypeDAL
    {
        public static Guid Insert(string CheckName, int CheckNo, string Description, Guid GCompanyID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The key is generated here, and GCompanyID is written only on insert, since Update
            // sets just the name, number and description.
            Guid CheckType = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblCheckType (CheckType, CheckName, CheckNo, Description, GCompanyID) VALUES (@CheckType, @CheckName, @CheckNo, @Description, @GCompanyID)",
                new { CheckType, CheckName, CheckNo, Description, GCompanyID }, SqlCon, SqlTran, DatabaseName);
            return CheckType;
        }

        public static void Update(Guid CheckType, string CheckName, int CheckNo, string Description, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // An unknown key matches no row, so nothing changes and the UPDATE raises no error of
            // its own.
            DbHelper.Execute("UPDATE tblCheckType SET CheckName = @CheckName, CheckNo = @CheckNo, Description = @Description WHERE CheckType = @CheckType",
                new { CheckType, CheckName, CheckNo, Description }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid CheckType, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblCheckType WHERE CheckType = @CheckType", new { CheckType }, SqlCon, SqlTran, DatabaseName);
        }

        public static CheckTypeModel Select(Guid CheckType, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<CheckTypeModel>("SELECT * FROM tblCheckType WHERE CheckType = @CheckType", new { CheckType }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<CheckTypeModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Returns every row in the table, whatever its GCompanyID, sorted by CheckName rather
            // than CheckNo.
            return DbHelper.Select<CheckTypeModel>("SELECT * FROM tblCheckType ORDER BY CheckName", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
