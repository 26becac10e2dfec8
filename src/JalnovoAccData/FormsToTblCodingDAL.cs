using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    /// <summary>
    /// Links of a form to accounts (GAccID), each row keyed by a Guid made on insert.
    /// </summary>
    public static class FormsToTblCodingDAL
    {
        public static Guid Insert(int FormsID, Guid GAccID, string Description, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The key is made here rather than in the database, so it can be returned without
            // reading the row back.
            Guid GFormsToTblCoding = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblFormsToTblCoding (GFormsToTblCoding, FormsID, GAccID, Description) VALUES (@GFormsToTblCoding, @FormsID, @GAccID, @Description)",
                new { GFormsToTblCoding, FormsID, GAccID, Description }, SqlCon, SqlTran, DatabaseName);
            return GFormsToTblCoding;
        }

        public static void Update(Guid GFormsToTblCoding, int FormsID, Guid GAccID, string Description, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // FormsID is rewritten too, so an update can move the link to another form.
            DbHelper.Execute("UPDATE tblFormsToTblCoding SET FormsID = @FormsID, GAccID = @GAccID, Description = @Description WHERE GFormsToTblCoding = @GFormsToTblCoding",
                new { GFormsToTblCoding, FormsID, GAccID, Description }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GFormsToTblCoding, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblFormsToTblCoding WHERE GFormsToTblCoding = @GFormsToTblCoding", new { GFormsToTblCoding }, SqlCon, SqlTran, DatabaseName);
        }

        public static void DeleteByFormsID(int FormsID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Removes all of the form's links at once. A form with none is not an error.
            DbHelper.Execute("DELETE FROM tblFormsToTblCoding WHERE FormsID = @FormsID", new { FormsID }, SqlCon, SqlTran, DatabaseName);
        }

        public static FormsToTblCodingModel Select(Guid GFormsToTblCoding, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<FormsToTblCodingModel>("SELECT * FROM tblFormsToTblCoding WHERE GFormsToTblCoding = @GFormsToTblCoding", new { GFormsToTblCoding }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FormsToTblCodingModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<FormsToTblCodingModel>("SELECT * FROM tblFormsToTblCoding ORDER BY FormsID", null, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FormsToTblCodingModel> SelectByFormsID(int FormsID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // No ORDER BY, so the links come in whatever order the database gives.
            return DbHelper.Select<FormsToTblCodingModel>("SELECT * FROM tblFormsToTblCoding WHERE FormsID = @FormsID", new { FormsID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
