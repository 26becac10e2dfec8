using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    /// <summary>
    /// Links between FormsID and GBabatID. The rows carry no id of their own, so there is no update
    /// or single delete.
    /// </summary>
    public static class FormsToBabatDAL
    {
        public static void Insert(FormsToBabatModel FormsToBabat, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("INSERT INTO tblFormsToBabat (FormsID, GBabatID) VALUES (@FormsID, @GBabatID)", FormsToBabat, SqlCon, SqlTran, DatabaseName);
        }

        public static void DeleteAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Removes every link of every form.
            DbHelper.Execute("DELETE FROM tblFormsToBabat", null, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FormsToBabatModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<FormsToBabatModel>("SELECT * FROM tblFormsToBabat ORDER BY FormsID", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
