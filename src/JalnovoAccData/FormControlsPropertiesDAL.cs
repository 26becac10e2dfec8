using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class FormControlsPropertiesDAL
    {
        public static int Insert(string ControlName, string Text, int LocationLeft, int LocationTop, int LanguageID, int FormsPropertiesID, int Width, int Height, string ControlType, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            int FormControlsPropertiesID = Convert.ToInt32(DbHelper.Scalar("SELECT COALESCE(MAX(FormControlsPropertiesID), 0) + 1 FROM tblFormControlsProperties", null, SqlCon, SqlTran, DatabaseName));
            DbHelper.Execute("INSERT INTO tblFormControlsProperties (FormControlsPropertiesID, ControlName, Text, LocationLeft, LocationTop, LanguageID, FormsPropertiesID, Width, Height, ControlType) VALUES (@FormControlsPropertiesID, @ControlName, @Text, @LocationLeft, @LocationTop, @LanguageID, @FormsPropertiesID, @Width, @Height, @ControlType)",
                new { FormControlsPropertiesID, ControlName, Text, LocationLeft, LocationTop, LanguageID, FormsPropertiesID, Width, Height, ControlType }, SqlCon, SqlTran, DatabaseName);
            return FormControlsPropertiesID;
        }

        public static void Update(int FormControlsPropertiesID, string ControlName, string Text, int LocationLeft, int LocationTop, int LanguageID, int FormsPropertiesID, int Width, int Height, string ControlType, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblFormControlsProperties SET ControlName = @ControlName, Text = @Text, LocationLeft = @LocationLeft, LocationTop = @LocationTop, LanguageID = @LanguageID, FormsPropertiesID = @FormsPropertiesID, Width = @Width, Height = @Height, ControlType = @ControlType WHERE FormControlsPropertiesID = @FormControlsPropertiesID",
                new { FormControlsPropertiesID, ControlName, Text, LocationLeft, LocationTop, LanguageID, FormsPropertiesID, Width, Height, ControlType }, SqlCon, SqlTran, DatabaseName);
        }

        // Saves the control under its form properties and name, inserting it the first time; returns the id.
        public static int Insert_Update(FormControlsPropertiesModel Control, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            object id = DbHelper.Scalar("SELECT FormControlsPropertiesID FROM tblFormControlsProperties WHERE FormsPropertiesID = @FormsPropertiesID AND ControlName = @ControlName", Control, SqlCon, SqlTran, DatabaseName);
            if (id == null)
                return Insert(Control.ControlName, Control.Text, Control.LocationLeft, Control.LocationTop, Control.LanguageID, Control.FormsPropertiesID, Control.Width, Control.Height, Control.ControlType, SqlCon, SqlTran, DatabaseName);
            Update(Convert.ToInt32(id), Control.ControlName, Control.Text, Control.LocationLeft, Control.LocationTop, Control.LanguageID, Control.FormsPropertiesID, Control.Width, Control.Height, Control.ControlType, SqlCon, SqlTran, DatabaseName);
            return Convert.ToInt32(id);
        }

        // A control goes with its grid column settings.
        public static void Delete(int FormControlsPropertiesID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblFormGridProperties WHERE FormControlsPropertiesID = @FormControlsPropertiesID", new { FormControlsPropertiesID }, SqlCon, SqlTran, DatabaseName);
            DbHelper.Execute("DELETE FROM tblFormControlsProperties WHERE FormControlsPropertiesID = @FormControlsPropertiesID", new { FormControlsPropertiesID }, SqlCon, SqlTran, DatabaseName);
        }

        public static FormControlsPropertiesModel Select(int FormControlsPropertiesID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<FormControlsPropertiesModel>("SELECT * FROM tblFormControlsProperties WHERE FormControlsPropertiesID = @FormControlsPropertiesID", new { FormControlsPropertiesID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FormControlsPropertiesModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<FormControlsPropertiesModel>("SELECT * FROM tblFormControlsProperties ORDER BY FormsPropertiesID, ControlName", null, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FormControlsPropertiesModel> SelectByFormsPropertiesID(int FormsPropertiesID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<FormControlsPropertiesModel>("SELECT * FROM tblFormControlsProperties WHERE FormsPropertiesID = @FormsPropertiesID ORDER BY ControlName", new { FormsPropertiesID }, SqlCon, SqlTran, DatabaseName);
        }

        // 1 when the form properties have a control, else null.
        public static object SelectByFormsPropertiesIDTop(int FormsPropertiesID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Scalar("SELECT 1 FROM tblFormControlsProperties WHERE FormsPropertiesID = @FormsPropertiesID", new { FormsPropertiesID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
