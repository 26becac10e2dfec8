using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class FormsDAL
    {
        public static int Insert(int FormCode, string FormName, int FirstNo, bool ResetCounter, int OperKind, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            int FormsID = Convert.ToInt32(DbHelper.Scalar("SELECT COALESCE(MAX(FormsID), 0) + 1 FROM tblForms", null, SqlCon, SqlTran, DatabaseName));
            DbHelper.Execute("INSERT INTO tblForms (FormsID, FormCode, FormName, FirstNo, ResetCounter, OperKind) VALUES (@FormsID, @FormCode, @FormName, @FirstNo, @ResetCounter, @OperKind)",
                new { FormsID, FormCode, FormName, FirstNo, ResetCounter, OperKind }, SqlCon, SqlTran, DatabaseName);
            return FormsID;
        }

        public static void Update(int FormsID, int FormCode, string FormName, int FirstNo, bool ResetCounter, int OperKind, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblForms SET FormCode = @FormCode, FormName = @FormName, FirstNo = @FirstNo, ResetCounter = @ResetCounter, OperKind = @OperKind WHERE FormsID = @FormsID",
                new { FormsID, FormCode, FormName, FirstNo, ResetCounter, OperKind }, SqlCon, SqlTran, DatabaseName);
        }

        public static FormsModel Select(int FormsID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<FormsModel>("SELECT * FROM tblForms WHERE FormsID = @FormsID", new { FormsID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FormsModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<FormsModel>("SELECT * FROM tblForms ORDER BY FormCode", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
