/*
 * Keeps receipts in tblDaryaft: inserts, edits and deletes them, links a receipt to its voucher,
 * marks whether it has been sent to another database, and reads them back with the voucher number.
 * Each read starts from SelectSql, so every returned model carries SanadNo from a voucher that is
 * not deleted. Insert and Update share the Columns list, so a column added there is both written
 * on insert and rewritten on update. New rows start with SentStatus 0; UpdateSentStatus changes it
 * and SelectAll filters on it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    // Receipts (tblDaryaft); SanadNo comes from the receipt's live voucher.
    public static class DaryaftDAL
    {
        /// <summary>
        /// The IsDeleted test sits in the join, not in a WHERE, so a receipt whose voucher is
        /// deleted or absent still comes back, with SanadNo null; the trailing space lets callers
        /// append "WHERE ..." directly.
        /// </summary>
        private const string SelectSql = "SELECT tblDaryaft.*, s.SanadNo FROM tblDaryaft LEFT JOIN tblSanad s ON s.GSanadID = tblDaryaft.GSanadID AND s.IsDeleted = 0 ";

        /// <summary>
        /// Names must be separated by exactly ", ", because Insert and Update build their parameter
        /// lists by replacing and splitting on that separator.
        /// </summary>
        private const string Columns = "DaryaftNo, AtfNo, DaryaftDate, Description, FinancialYear, OperKind, GCashID, CashPrice, GCurrencyTypeIDNaghd, CurrencyPriceNaghd, CurrencyRateNaghd, " +
            "GBankID, FishNo, FishPrice, GCurrencyTypeIDBank, CurrencyPriceBank, CurrencyRateBank, OtherGAccID, OtherGTafzilID, OtherGTafzilID5, OtherGTafzilID6, OtherPrice, " +
            "GCurrencyTypeIDOther, CurrencyRateOther, TotPrice, IsOffline, CreatedBy, RegDate, LastUpdatedBy, LastUpdatedDate, OkBy, OkDate";

        // A receipt that comes with its id (from a tablet or another database) keeps it.
        public static Guid Insert(DaryaftModel Daryaft, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            if (Daryaft.GDaryaftID == Guid.Empty)
                Daryaft.GDaryaftID = Guid.NewGuid();
            // Each column becomes its parameter by putting @ after every separator, e.g.
            // "DaryaftNo, AtfNo" gives "@DaryaftNo, @AtfNo"; the first name gets its @ from the
            // literal before the concatenation.
            DbHelper.Execute("INSERT INTO tblDaryaft (GDaryaftID, " + Columns + ", SentStatus) VALUES (@GDaryaftID, @" + Columns.Replace(", ", ", @") + ", 0)",
                Daryaft, SqlCon, SqlTran, DatabaseName);
            return Daryaft.GDaryaftID;
        }

        /// <summary>
        /// Insert already keeps a non-empty GDaryaftID, so this behaves exactly as Insert does.
        /// </summary>
        public static Guid InsertWithGDaryaftID(DaryaftModel Daryaft, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return Insert(Daryaft, SqlCon, SqlTran, DatabaseName);
        }

        public static void Update(DaryaftModel Daryaft, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // For "DaryaftNo, AtfNo" this gives "DaryaftNo = @DaryaftNo, AtfNo = @AtfNo"; GSanadID
            // and SentStatus are not in Columns, so an update leaves them as InsertSanadID and
            // UpdateSentStatus set them.
            string Set = string.Join(", ", Array.ConvertAll(Columns.Split(", "), c => c + " = @" + c));
            DbHelper.Execute("UPDATE tblDaryaft SET " + Set + " WHERE GDaryaftID = @GDaryaftID", Daryaft, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GDaryaftID, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblDaryaft WHERE GDaryaftID = @GDaryaftID", new { GDaryaftID }, SqlCon, SqlTran, DatabaseName);
        }

        public static void InsertSanadID(Guid GSanadID, Guid GDaryaftID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblDaryaft SET GSanadID = @GSanadID WHERE GDaryaftID = @GDaryaftID", new { GSanadID, GDaryaftID }, SqlCon, SqlTran, DatabaseName);
        }

        public static void UpdateSentStatus(Guid GDaryaftID, int SentStatusCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblDaryaft SET SentStatus = @SentStatusCode WHERE GDaryaftID = @GDaryaftID", new { GDaryaftID, SentStatusCode }, SqlCon, SqlTran, DatabaseName);
        }

        public static DaryaftModel Select(Guid GDaryaftID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<DaryaftModel>(SelectSql + "WHERE tblDaryaft.GDaryaftID = @GDaryaftID", new { GDaryaftID }, SqlCon, SqlTran, DatabaseName);
        }

        // The receipts of the year that are (SentStatusCode) sent or not yet sent to the other database.
        public static List<DaryaftModel> SelectAll(int FinancialYear, int SentStatusCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<DaryaftModel>(SelectSql + "WHERE tblDaryaft.FinancialYear = @FinancialYear AND tblDaryaft.SentStatus = @SentStatusCode ORDER BY tblDaryaft.DaryaftNo",
                new { FinancialYear, SentStatusCode }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<DaryaftModel> SelectAllForGrid(int FinancialYear, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<DaryaftModel>(SelectSql + "WHERE tblDaryaft.FinancialYear = @FinancialYear ORDER BY tblDaryaft.DaryaftDate, tblDaryaft.DaryaftNo",
                new { FinancialYear }, SqlCon, SqlTran, DatabaseName);
        }

        public static DaryaftModel SelectByDaryaftIDForGrid(Guid GDaryaftID, byte OperKind, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<DaryaftModel>(SelectSql + "WHERE tblDaryaft.GDaryaftID = @GDaryaftID AND tblDaryaft.OperKind = @OperKind", new { GDaryaftID, OperKind },
                SqlCon, SqlTran, DatabaseName);
        }

        // Receipts of the year with an amount not yet set against sales or CRM instalments.
        public static List<DaryaftModel> SelectForTasvie(int FinancialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // A receipt is listed while its total exceeds what it has paid on sale and CRM
            // instalments together; COALESCE turns a missing sum into 0. Example: TotPrice 1000
            // with 600 on sale instalments and 300 on CRM ones gives 1000 > 900, so it is listed;
            // with 400 on CRM it is not.
            return DbHelper.Select<DaryaftModel>(SelectSql + "WHERE tblDaryaft.FinancialYear = @FinancialYear AND tblDaryaft.TotPrice > " +
                "COALESCE((SELECT SUM(g.PayPrice) FROM tblSaleFactorGhest g WHERE g.GDaryaftID = tblDaryaft.GDaryaftID), 0) + " +
                "COALESCE((SELECT SUM(c.PayPrice) FROM tblCRMFactorGhest c WHERE c.GDaryaftID = tblDaryaft.GDaryaftID), 0) ORDER BY tblDaryaft.DaryaftDate, tblDaryaft.DaryaftNo",
                new { FinancialYear }, SqlCon, SqlTran, DatabaseName);
        }

        // The next receipt number of the year; FirstNo is the form's first number.
        public static string SelectMaxNo(string FirstNo, int year, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // MAX over no rows gives NULL, which Scalar returns as null; because of the cast,
            // every DaryaftNo of the year must read as a whole number or the query fails.
            object Max = DbHelper.Scalar("SELECT MAX(CAST(DaryaftNo AS BIGINT)) FROM tblDaryaft WHERE FinancialYear = @year", new { year }, SqlCon, SqlTran, DatabaseName);
            // With no receipt yet, FirstNo is used but never below 1 ("0" gives "1", "500" gives
            // "500"); otherwise the largest number plus one, so 1005 gives "1006". A FirstNo that
            // is not a number makes long.Parse throw.
            return Max == null ? Math.Max(long.Parse(FirstNo), 1).ToString() : (Convert.ToInt64(Max) + 1).ToString();
        }

        public static void InsertInOtherDB(DaryaftModel Daryaft, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // Copies only the receipt's own row; if the destination already has this GDaryaftID,
            // nothing is written there.
            DbHelper.CopyToOtherDB("tblDaryaft", "GDaryaftID", "GDaryaftID = " + DbHelper.InList(new[] { Daryaft.GDaryaftID }), DestinationSqlConnectionString, DatabaseName);
        }
    }
}
