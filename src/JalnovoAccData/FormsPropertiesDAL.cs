using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    /// <summary>
    /// Form sizes and captions, one row per form name and language.
    /// </summary>
    public static class FormsPropertiesDAL
    {
        public static int Insert(string FormName, string Text, int Width, int Height, int LanguageID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The id is the largest stored id plus one, so ids 1, 2 and 7 give 8, and an empty
            // table gives 1.
            int FormsPropertiesID = Convert.ToInt32(DbHelper.Scalar("SELECT COALESCE(MAX(FormsPropertiesID), 0) + 1 FROM tblFormsProperties", null, SqlCon, SqlTran, DatabaseName));
            DbHelper.Execute("INSERT INTO tblFormsProperties (FormsPropertiesID, FormName, Text, Width, Height, LanguageID) VALUES (@FormsPropertiesID, @FormName, @Text, @Width, @Height, @LanguageID)",
                new { FormsPropertiesID, FormName, Text, Width, Height, LanguageID }, SqlCon, SqlTran, DatabaseName);
            return FormsPropertiesID;
        }

        public static void Update(int FormsPropertiesID, string FormName, string Text, int Width, int Height, int LanguageID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblFormsProperties SET FormName = @FormName, Text = @Text, Width = @Width, Height = @Height, LanguageID = @LanguageID WHERE FormsPropertiesID = @FormsPropertiesID",
                new { FormsPropertiesID, FormName, Text, Width, Height, LanguageID }, SqlCon, SqlTran, DatabaseName);
        }

        // Saves the form's properties under its name and language, inserting them the first time; returns the id.
        public static int Insert_Update(FormsPropertiesModel FormsProperties, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The model itself is the parameter object, so only its FormName and LanguageID decide
            // which row is found.
            object id = DbHelper.Scalar("SELECT FormsPropertiesID FROM tblFormsProperties WHERE FormName = @FormName AND LanguageID = @LanguageID", FormsProperties, SqlCon, SqlTran, DatabaseName);
            // A null result means this name has no row in this language yet.
            if (id == null)
                return Insert(FormsProperties.FormName, FormsProperties.Text, FormsProperties.Width, FormsProperties.Height, FormsProperties.LanguageID, SqlCon, SqlTran, DatabaseName);
            // Every column is rewritten, name and language with the values they were found by.
            Update(Convert.ToInt32(id), FormsProperties.FormName, FormsProperties.Text, FormsProperties.Width, FormsProperties.Height, FormsProperties.LanguageID, SqlCon, SqlTran, DatabaseName);
            return Convert.ToInt32(id);
        }

        public static void Delete(int FormsPropertiesID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblFormsProperties WHERE FormsPropertiesID = @FormsPropertiesID", new { FormsPropertiesID }, SqlCon, SqlTran, DatabaseName);
        }

        public static FormsPropertiesModel Select(int FormsPropertiesID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<FormsPropertiesModel>("SELECT * FROM tblFormsProperties WHERE FormsPropertiesID = @FormsPropertiesID", new { FormsPropertiesID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FormsPropertiesModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Each form's languages come together, in LanguageID order.
            return DbHelper.Select<FormsPropertiesModel>("SELECT * FROM tblFormsProperties ORDER BY FormName, LanguageID", null, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FormsPropertiesModel> SelectAllByLanguageID(int LanguageID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<FormsPropertiesModel>("SELECT * FROM tblFormsProperties WHERE LanguageID = @LanguageID ORDER BY FormName", new { LanguageID }, SqlCon, SqlTran, DatabaseName);
        }

        public static FormsPropertiesModel SelectByName(string FormName, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Every language of the form matches; ordering by LanguageID puts the row of the
            // lowest language first.
            return DbHelper.SelectOne<FormsPropertiesModel>("SELECT * FROM tblFormsProperties WHERE FormName = @FormName ORDER BY LanguageID", new { FormName }, SqlCon, SqlTran, DatabaseName);
        }

        public static FormsPropertiesModel SelectByName_LanguageID(string FormName, int LanguageID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // At most one row is expected per name and language, the pair Insert_Update looks up.
            return DbHelper.SelectOne<FormsPropertiesModel>("SELECT * FROM tblFormsProperties WHERE FormName = @FormName AND LanguageID = @LanguageID", new { FormName, LanguageID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
