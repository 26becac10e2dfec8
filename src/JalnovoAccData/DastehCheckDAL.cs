/*
 * Manages cheque books in tblDastehCheck, each a serial range SerialFrom to SerialTo for a bank
 * account. Select returns one book together with its cheques read through CheckDetailDAL, while
 * the list methods return books without them. SelectAllByChkps goes the other way, from issued
 * cheques in tblCheckDetail back to the books they came from.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;
using System.Linq;

namespace JalnovoAccData
{
    public static class DastehCheckDAL
    {
        public static Guid Insert(Guid GAccountId, byte DasteCheckType, string CreateDate, byte CheckType, int SerialFrom, int SerialTo, string Description, Guid GCompanyID,
            SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // A new id is made on every call and returned.
            Guid GCheckId = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblDastehCheck (GCheckId, GAccountId, DasteCheckType, CreateDate, CheckType, SerialFrom, SerialTo, Description, GCompanyID) " +
                "VALUES (@GCheckId, @GAccountId, @DasteCheckType, @CreateDate, @CheckType, @SerialFrom, @SerialTo, @Description, @GCompanyID)",
                new { GCheckId, GAccountId, DasteCheckType, CreateDate, CheckType, SerialFrom, SerialTo, Description, GCompanyID }, SqlCon, SqlTran, DatabaseName);
            return GCheckId;
        }

        public static void Delete(Guid GCheckId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblDastehCheck WHERE GCheckId = @GCheckId", new { GCheckId }, SqlCon, SqlTran, DatabaseName);
        }

        public static DastehCheckModel Select(Guid GCheckId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DastehCheckModel DastehCheck = DbHelper.SelectOne<DastehCheckModel>("SELECT * FROM tblDastehCheck WHERE GCheckId = @GCheckId", new { GCheckId }, SqlCon, SqlTran, DatabaseName);
            // Cheques are loaded only when the book exists, so an unknown id gives null rather
            // than an empty book.
            if (DastehCheck != null)
                DastehCheck.lstCheckDetail = CheckDetailDAL.SelectAllByCheckID(GCheckId, SqlCon, SqlTran, DatabaseName);
            return DastehCheck;
        }

        public static List<DastehCheckModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // No filter: books of every account and company, by creation date and then first
            // serial.
            return DbHelper.Select<DastehCheckModel>("SELECT * FROM tblDastehCheck ORDER BY CreateDate, SerialFrom", null, SqlCon, SqlTran, DatabaseName);
        }

        public static List<DastehCheckModel> SelectAllByAccountId(Guid GAccountId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<DastehCheckModel>("SELECT * FROM tblDastehCheck WHERE GAccountId = @GAccountId ORDER BY CreateDate, SerialFrom", new { GAccountId }, SqlCon, SqlTran, DatabaseName);
        }

        public static bool SelectByAccountIdBool(Guid GAccountId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Only tells whether the account has any book; COUNT(*) is never NULL, so the
            // conversion always gets a number.
            return Convert.ToInt32(DbHelper.Scalar("SELECT COUNT(*) FROM tblDastehCheck WHERE GAccountId = @GAccountId", new { GAccountId }, SqlCon, SqlTran, DatabaseName)) > 0;
        }

        // the cheque books of these issued cheques
        public static List<DastehCheckModel> SelectAllByChkps(string strLstId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // strLstId goes into the SQL as given, so it must already be a list of quoted ids such
            // as DbHelper.InList builds; a book comes back once even when several of the cheques
            // belong to it.
            return DbHelper.Select<DastehCheckModel>("SELECT * FROM tblDastehCheck WHERE GCheckId IN (SELECT GCheckId FROM tblCheckDetail WHERE GSerialId IN (" + strLstId + "))",
                null, SqlCon, SqlTran, DatabaseName);
        }

        public static void InsertInOtherDB(List<DastehCheckModel> LstDastehCheck, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // Only the book rows are copied, not their cheques; books already in the destination
            // are skipped, and an empty list copies nothing.
            DbHelper.CopyToOtherDB("tblDastehCheck", "GCheckId", "GCheckId IN (" + DbHelper.InList(LstDastehCheck.Select(m => m.GCheckId)) + ")", DestinationSqlConnectionString, DatabaseName);
        }
    }
}
