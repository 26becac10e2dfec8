/*
 * Saves and reads tblTasvKartkhan records. Each record is tied to a tblKartkhan row and can also
 * be tied to a tblSanad row. Upsert writes the record itself, UpdateSanadID attaches a GSanadID
 * afterwards, and GetTasvKartkhanAtfNo supplies the next TasvNo. Both reads go through one shared
 * query that adds KartkhanName and SanadNo to each record.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class TasvKartkhanDAL
    {
        /// <summary>
        /// The inner join drops any record whose GKartkhanID has no tblKartkhan row. The LEFT JOIN
        /// leaves SanadNo null when no sanad is linked or the linked one has IsDeleted set. The
        /// trailing space lets callers append a WHERE clause directly.
        /// </summary>
        private const string SelectSql = "SELECT t.*, k.KartkhanName, s.SanadNo FROM tblTasvKartkhan t JOIN tblKartkhan k ON k.GKartkhanID = t.GKartkhanID LEFT JOIN tblSanad s ON s.GSanadID = t.GSanadID AND s.IsDeleted = 0 ";

        /// <summary>
        /// With a non-empty GTasvID, the UPDATE is tried first, and a result above zero ends the
        /// call. An empty GTasvID, or one that matched no row, goes on to the INSERT, which keeps
        /// the caller's key when one is set. The UPDATE leaves FinancialYear, GSanadID and the
        /// created fields unchanged.
        /// </summary>
        public static Guid Upsert(TasvKartkhanModel TasvKartkhan, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            if (TasvKartkhan.GTasvID != Guid.Empty && DbHelper.Execute("UPDATE tblTasvKartkhan SET GKartkhanID = @GKartkhanID, TasvNo = @TasvNo, TasvDate = @TasvDate, TasvDescription = @TasvDescription, " +
                "TasvUpdatedBy = @TasvUpdatedBy, TasvUpdatedDate = @TasvUpdatedDate WHERE GTasvID = @GTasvID", TasvKartkhan, SqlCon, SqlTran, DatabaseName) > 0)
                return TasvKartkhan.GTasvID;
            if (TasvKartkhan.GTasvID == Guid.Empty)
                TasvKartkhan.GTasvID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblTasvKartkhan (GTasvID, GKartkhanID, TasvNo, TasvDate, TasvDescription, FinancialYear, GSanadID, TasvCreatedBy, TasvCreatedDate, TasvUpdatedBy, TasvUpdatedDate) " +
                "VALUES (@GTasvID, @GKartkhanID, @TasvNo, @TasvDate, @TasvDescription, @FinancialYear, @GSanadID, @TasvCreatedBy, @TasvCreatedDate, @TasvUpdatedBy, @TasvUpdatedDate)",
                TasvKartkhan, SqlCon, SqlTran, DatabaseName);
            return TasvKartkhan.GTasvID;
        }

        public static void UpdateSanadID(Guid GTasvID, Guid GSanadID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblTasvKartkhan SET GSanadID = @GSanadID WHERE GTasvID = @GTasvID", new { GTasvID, GSanadID }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GTasvID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblTasvKartkhan WHERE GTasvID = @GTasvID", new { GTasvID }, SqlCon, SqlTran, DatabaseName);
        }

        public static TasvKartkhanModel Select(Guid GTasvID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<TasvKartkhanModel>(SelectSql + "WHERE t.GTasvID = @GTasvID", new { GTasvID }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Only FinancialYear filters the rows. They are sorted by date, then by TasvNo cast to a
        /// number, so "10" follows "9".
        /// </summary>
        public static List<TasvKartkhanModel> SelectAll(int FinancialYear, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<TasvKartkhanModel>(SelectSql + "WHERE t.FinancialYear = @FinancialYear ORDER BY t.TasvDate, CAST(t.TasvNo AS INT)", new { FinancialYear }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Returns one past the highest TasvNo in the whole table, across all years. For example, a
        /// maximum of 7 gives "8", and an empty table gives "1".
        /// </summary>
        public static string GetTasvKartkhanAtfNo(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return Convert.ToString(DbHelper.Scalar("SELECT COALESCE(MAX(CAST(TasvNo AS INT)), 0) + 1 FROM tblTasvKartkhan", null, SqlCon, SqlTran, DatabaseName));
        }
    }
}
