/*
 * Keeps description texts in tblSharh. Each text gets a new id when inserted, can have its text
 * changed or be deleted by that id, and is read back singly or all together sorted by text.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class SharhDAL
    {
        public static Guid Insert(string sharh, Guid GCompanyID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // A fresh id is always made here and returned, so the caller needs it for any later
            // Update, Delete or Select.
            Guid GsharhID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblSharh (GsharhID, sharh, GCompanyID) VALUES (@GsharhID, @sharh, @GCompanyID)", new { GsharhID, sharh, GCompanyID }, SqlCon, SqlTran, DatabaseName);
            return GsharhID;
        }

        public static void Update(Guid GsharhID, string sharh, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Only the text changes; the company set at insert stays as it was.
            DbHelper.Execute("UPDATE tblSharh SET sharh = @sharh WHERE GsharhID = @GsharhID", new { GsharhID, sharh }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GsharhID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblSharh WHERE GsharhID = @GsharhID", new { GsharhID }, SqlCon, SqlTran, DatabaseName);
        }

        public static SharhModel Select(Guid GsharhID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<SharhModel>("SELECT * FROM tblSharh WHERE GsharhID = @GsharhID", new { GsharhID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<SharhModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Lists the texts of every company, since there is no GCompanyID filter.
            return DbHelper.Select<SharhModel>("SELECT * FROM tblSharh ORDER BY sharh", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
