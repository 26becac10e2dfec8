/*
 * Stores tblChkpEbtal rows and reads them back joined to tblSanad for SanadNo. EbtalChkp is the
 * save path. It fills in missing ids, updates or inserts the row, and calls
 * CheckDetailDAL.ReturnEbtalChkp with the row's GEbtalID. Only then does it set CheckStatus '3'
 * and that GEbtalID on matching tblCheckDetail rows. Every method passes the optional connection,
 * transaction and database name to DbHelper.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    // Cancelled issued cheques; the cancellation's voucher id is taken when it is made.
    public static class ChkpEbtalDAL
    {
        /// <summary>
        /// The LEFT JOIN keeps rows with no tblSanad match, whose SanadNo is then NULL. The
        /// trailing space lets WHERE follow directly.
        /// </summary>
        private const string SelectSql = "SELECT tblChkpEbtal.*, s.SanadNo FROM tblChkpEbtal LEFT JOIN tblSanad s ON s.GSanadID = tblChkpEbtal.GSanadID ";

        // Saves the cancellation (new, or an edit of an existing one) and marks its leaf cancelled.
        public static Guid EbtalChkp(ChkpEbtalModel ChkpEbtal, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // GSanadID, GCompanyID and the Created columns appear only in the INSERT, so editing
            // an existing row never changes them.
            if (ChkpEbtal.GSanadID == Guid.Empty)
                ChkpEbtal.GSanadID = Guid.NewGuid();
            string Fields = "EbtalDate = @EbtalDate, CheckSerial = @CheckSerial, CheckDate = @CheckDate, CheckPrice = @CheckPrice, Description = @Description, OperKind = @OperKind, " +
                "PardakhtTypeCode = @PardakhtTypeCode, YearMonth = @YearMonth, GAccID = @GAccID, GAccSubDetailID4 = @GAccSubDetailID4, GAccSubDetailID5 = @GAccSubDetailID5, " +
                "GAccSubDetailID6 = @GAccSubDetailID6, GParAccID = @GParAccID, GParSubDetailId = @GParSubDetailId, GParSubDetailId5 = @GParSubDetailId5, GParSubDetailId6 = @GParSubDetailId6, " +
                "LastUpdatedBy = @LastUpdatedBy, LastUpdatedDate = @LastUpdatedDate";
            // An empty GEbtalID skips the UPDATE entirely. Otherwise an UPDATE that returns 0
            // falls through to the INSERT, keeping the given GEbtalID.
            if (ChkpEbtal.GEbtalID == Guid.Empty || DbHelper.Execute("UPDATE tblChkpEbtal SET " + Fields + " WHERE GEbtalID = @GEbtalID", ChkpEbtal, SqlCon, SqlTran, DatabaseName) == 0)
            {
                if (ChkpEbtal.GEbtalID == Guid.Empty)
                    ChkpEbtal.GEbtalID = Guid.NewGuid();
                DbHelper.Execute("INSERT INTO tblChkpEbtal (GEbtalID, EbtalDate, CheckSerial, CheckDate, CheckPrice, Description, OperKind, PardakhtTypeCode, YearMonth, GAccID, GAccSubDetailID4, " +
                    "GAccSubDetailID5, GAccSubDetailID6, GParAccID, GParSubDetailId, GParSubDetailId5, GParSubDetailId6, GSanadID, GCompanyID, CreatedBy, CreatedDate, LastUpdatedBy, LastUpdatedDate) " +
                    "VALUES (@GEbtalID, @EbtalDate, @CheckSerial, @CheckDate, @CheckPrice, @Description, @OperKind, @PardakhtTypeCode, @YearMonth, @GAccID, @GAccSubDetailID4, @GAccSubDetailID5, " +
                    "@GAccSubDetailID6, @GParAccID, @GParSubDetailId, @GParSubDetailId5, @GParSubDetailId6, @GSanadID, @GCompanyID, @CreatedBy, @CreatedDate, @LastUpdatedBy, @LastUpdatedDate)",
                    ChkpEbtal, SqlCon, SqlTran, DatabaseName);
            }
            // This call must come first: it runs for this GEbtalID before the matching leaf is
            // given that id below.
            CheckDetailDAL.ReturnEbtalChkp(ChkpEbtal.GEbtalID, SqlCon, SqlTran, DatabaseName);
            // The leaf is found by CheckSerial among the accounts of GAccID. An account with NULL
            // GAccSubDetailID4 matches any value, while a non-null one must equal the model's. A
            // null model GAccSubDetailID4 makes the comparison never true, so nothing is marked.
            DbHelper.Execute("UPDATE tblCheckDetail SET CheckStatus = '3', GEbtalID = @GEbtalID WHERE CheckSerial = @CheckSerial AND GAccountId IN " +
                "(SELECT GAccountID FROM tblAccountNo WHERE GAccID = @GAccID AND COALESCE(GAccSubDetailID4, @GAccSubDetailID4) = @GAccSubDetailID4)", ChkpEbtal, SqlCon, SqlTran, DatabaseName);
            return ChkpEbtal.GEbtalID;
        }

        public static void Delete(Guid GEbtalID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Touches only tblChkpEbtal. tblCheckDetail rows marked by EbtalChkp are left as they
            // are.
            DbHelper.Execute("DELETE FROM tblChkpEbtal WHERE GEbtalID = @GEbtalID", new { GEbtalID }, SqlCon, SqlTran, DatabaseName);
        }

        public static ChkpEbtalModel Select(Guid GEbtalID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<ChkpEbtalModel>(SelectSql + "WHERE tblChkpEbtal.GEbtalID = @GEbtalID", new { GEbtalID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<ChkpEbtalModel> SelectAll(byte OperKind, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Returns only rows with this exact OperKind, oldest EbtalDate first.
            return DbHelper.Select<ChkpEbtalModel>(SelectSql + "WHERE tblChkpEbtal.OperKind = @OperKind ORDER BY tblChkpEbtal.EbtalDate", new { OperKind }, SqlCon, SqlTran, DatabaseName);
        }

        public static void InsertInOtherDB(ChkpEbtalModel ChkpEbtal, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // Only GEbtalID is taken from the model. The filter is "GEbtalID = " followed by
            // InList of that single id.
            DbHelper.CopyToOtherDB("tblChkpEbtal", "GEbtalID", "GEbtalID = " + DbHelper.InList(new[] { ChkpEbtal.GEbtalID }), DestinationSqlConnectionString, DatabaseName);
        }
    }
}
