using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class FormGridPropertiesDAL
    {
        public static int Insert(int FormControlsPropertiesID, string ColumnName, string ColumnText, int LanguageID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            int FormGridPropertiesID = Convert.ToInt32(DbHelper.Scalar("SELECT COALESCE(MAX(FormGridPropertiesID), 0) + 1 FROM tblFormGridProperties", null, SqlCon, SqlTran, DatabaseName));
            DbHelper.Execute("INSERT INTO tblFormGridProperties (FormGridPropertiesID, FormControlsPropertiesID, ColumnName, ColumnText, LanguageID) VALUES (@FormGridPropertiesID, @FormControlsPropertiesID, @ColumnName, @ColumnText, @LanguageID)",
                new { FormGridPropertiesID, FormControlsPropertiesID, ColumnName, ColumnText, LanguageID }, SqlCon, SqlTran, DatabaseName);
            return FormGridPropertiesID;
        }

        public static void Update(int FormGridPropertiesID, int FormControlsPropertiesID, string ColumnName, string ColumnText, int LanguageID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblFormGridProperties SET FormControlsPropertiesID = @FormControlsPropertiesID, ColumnName = @ColumnName, ColumnText = @ColumnText, LanguageID = @LanguageID WHERE FormGridPropertiesID = @FormGridPropertiesID",
                new { FormGridPropertiesID, FormControlsPropertiesID, ColumnName, ColumnText, LanguageID }, SqlCon, SqlTran, DatabaseName);
        }

        // Saves the column under its control and name, inserting it the first time.
        public static void Insert_Update(FormGridPropertiesModel Column, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            if (DbHelper.Execute("UPDATE tblFormGridProperties SET ColumnText = @ColumnText, LanguageID = @LanguageID WHERE FormControlsPropertiesID = @FormControlsPropertiesID AND ColumnName = @ColumnName", Column, SqlCon, SqlTran, DatabaseName) == 0)
                Insert(Column.FormControlsPropertiesID, Column.ColumnName, Column.ColumnText, Column.LanguageID, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(int FormGridPropertiesID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblFormGridProperties WHERE FormGridPropertiesID = @FormGridPropertiesID", new { FormGridPropertiesID }, SqlCon, SqlTran, DatabaseName);
        }

        public static FormGridPropertiesModel Select(int FormGridPropertiesID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<FormGridPropertiesModel>("SELECT * FROM tblFormGridProperties WHERE FormGridPropertiesID = @FormGridPropertiesID", new { FormGridPropertiesID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FormGridPropertiesModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<FormGridPropertiesModel>("SELECT * FROM tblFormGridProperties ORDER BY FormControlsPropertiesID, ColumnName", null, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FormGridPropertiesModel> SelectByFormControlsPropertiesID(int FormControlsPropertiesID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<FormGridPropertiesModel>("SELECT * FROM tblFormGridProperties WHERE FormControlsPropertiesID = @FormControlsPropertiesID ORDER BY ColumnName", new { FormControlsPropertiesID }, SqlCon, SqlTran, DatabaseName);
        }

        // The user's grid layout template of a form.
        public static FormPropertyTemplatesModel SelectDefualtTemplate(string NameSpace, string FormName, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<FormPropertyTemplatesModel>("SELECT * FROM tblFormPropertyTemplates WHERE NameSpace = @NameSpace AND FormName = @FormName AND GuCode = @GuCode",
                new { NameSpace, FormName, GuCode }, SqlCon, SqlTran, DatabaseName);
        }

        // Saves one grid column of the user's layout of the item's form, making the user's template the first time.
        public static void Insert_UpdateGridEx(FormGridExPropertiesModel GridEx, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            FormPropertyTemplatesModel Tmpl = SelectDefualtTemplate(GridEx.NameSpace, GridEx.FormName, GuCode, SqlCon, SqlTran, DatabaseName);
            if (Tmpl == null)
            {
                Tmpl = new FormPropertyTemplatesModel { GTmplID = Guid.NewGuid(), NameSpace = GridEx.NameSpace, FormName = GridEx.FormName, GuCode = GuCode };
                DbHelper.Execute("INSERT INTO tblFormPropertyTemplates (GTmplID, NameSpace, FormName, GuCode) VALUES (@GTmplID, @NameSpace, @FormName, @GuCode)", Tmpl, SqlCon, SqlTran, DatabaseName);
            }
            GridEx.GTmplID = Tmpl.GTmplID;
            if (DbHelper.Execute("UPDATE tblFormGridExProperties SET Width = @Width, Visible = @Visible, Position = @Position WHERE GTmplID = @GTmplID AND GridName = @GridName AND ColumnKey = @ColumnKey", GridEx, SqlCon, SqlTran, DatabaseName) == 0)
                DbHelper.Execute("INSERT INTO tblFormGridExProperties (GTmplID, GridName, ColumnKey, Width, Visible, Position) VALUES (@GTmplID, @GridName, @ColumnKey, @Width, @Visible, @Position)", GridEx, SqlCon, SqlTran, DatabaseName);
        }

        private const string GridExSelect = "SELECT t.GTmplID, t.NameSpace, t.FormName, p.GridName, p.ColumnKey, p.Width, p.Visible, p.Position FROM tblFormGridExProperties p JOIN tblFormPropertyTemplates t ON t.GTmplID = p.GTmplID ";

        public static List<FormGridExPropertiesModel> SelectGridExProperties(Guid GTmplID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<FormGridExPropertiesModel>(GridExSelect + "WHERE t.GTmplID = @GTmplID ORDER BY p.GridName, p.Position", new { GTmplID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FormGridExPropertiesModel> SelectGridExProperties(string NameSpace, string FormName, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<FormGridExPropertiesModel>(GridExSelect + "WHERE t.NameSpace = @NameSpace AND t.FormName = @FormName AND t.GuCode = @GuCode ORDER BY p.GridName, p.Position",
                new { NameSpace, FormName, GuCode }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
