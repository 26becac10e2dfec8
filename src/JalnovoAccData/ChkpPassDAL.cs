/*
 * Inserts, updates, deletes and reads tblChkpPass rows. Reads return each row with the SanadNo of
 * its tblSanad row, if any. Insert always gives the row a fresh GPassID but keeps any GSanadID the
 * model already carries. Update changes only the pass details. Every method forwards the optional
 * connection, transaction and database name to DbHelper.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    // Issued cheques passed by the bank; the pass's voucher id is taken when the pass is made.
    public static class ChkpPassDAL
    {
        private const string SelectSql = "SELECT tblChkpPass.*, s.SanadNo FROM tblChkpPass LEFT JOIN tblSanad s ON s.GSanadID = tblChkpPass.GSanadID ";

        public static Guid Insert(ChkpPassModel ChkpPass, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Any GPassID already on the model is overwritten, so a row can't be inserted under a
            // known id. The model is changed in place and keeps the new id.
            ChkpPass.GPassID = Guid.NewGuid();
            if (ChkpPass.GSanadID == Guid.Empty)
                ChkpPass.GSanadID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblChkpPass (GPassID, PassDate, Description, GSanadID, GCompanyID, Chkp56, ChkpTamin, GTaminAccId, GTaminSubDetailId4, GTaminSubDetailId5, GTaminSubDetailId6, " +
                "CreatedBy, LastUpdatedBy) VALUES (@GPassID, @PassDate, @Description, @GSanadID, @GCompanyID, @Chkp56, @ChkpTamin, @GTaminAccId, @GTaminSubDetailId4, @GTaminSubDetailId5, " +
                "@GTaminSubDetailId6, @CreatedBy, @LastUpdatedBy)", ChkpPass, SqlCon, SqlTran, DatabaseName);
            return ChkpPass.GPassID;
        }

        /// <summary>
        /// GSanadID, GCompanyID and CreatedBy are written only by Insert. This update leaves them
        /// as they were.
        /// </summary>
        public static void Update(ChkpPassModel ChkpPass, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblChkpPass SET PassDate = @PassDate, Description = @Description, Chkp56 = @Chkp56, ChkpTamin = @ChkpTamin, GTaminAccId = @GTaminAccId, " +
                "GTaminSubDetailId4 = @GTaminSubDetailId4, GTaminSubDetailId5 = @GTaminSubDetailId5, GTaminSubDetailId6 = @GTaminSubDetailId6, LastUpdatedBy = @LastUpdatedBy WHERE GPassID = @GPassID",
                ChkpPass, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GPassID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblChkpPass WHERE GPassID = @GPassID", new { GPassID }, SqlCon, SqlTran, DatabaseName);
        }

        public static ChkpPassModel Select(Guid GPassID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<ChkpPassModel>(SelectSql + "WHERE tblChkpPass.GPassID = @GPassID", new { GPassID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<ChkpPassModel> SelectAll(int FinancialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The year is a prefix match on the stored PassDate text: the pattern is the year
            // followed by "/%". Only dates stored in year/... form match.
            return DbHelper.Select<ChkpPassModel>(SelectSql + "WHERE tblChkpPass.PassDate LIKE @Year ORDER BY tblChkpPass.PassDate", new { Year = FinancialYear + "/%" }, SqlCon, SqlTran, DatabaseName);
        }

        public static void InsertInOtherDB(ChkpPassModel ChkpPass, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // Only GPassID is taken from the model and used as the copy filter.
            DbHelper.CopyToOtherDB("tblChkpPass", "GPassID", "GPassID = " + DbHelper.InList(new[] { ChkpPass.GPassID }), DestinationSqlConnectionString, DatabaseName);
        }
    }
}
