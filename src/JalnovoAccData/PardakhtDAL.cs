/*
 * Keeps payments and payment requests in tblPardakht, where the IsRequest column separates the
 * two. The shared strings SelectSql, Order and Columns hold the SQL text that the methods build
 * on, so a change to one of them reaches every method that uses it. GSanadID and SentStatus are
 * kept out of Columns and are written only by InsertSanadID and UpdateSentStatus, apart from the 0
 * that Insert puts in SentStatus. SelectMaxNo hands out the next payment number, and
 * InsertInOtherDB copies a saved payment to another database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    // Payments (tblPardakht), and payment requests (IsRequest) that wait to be paid; SanadNo comes from the payment's live voucher.
    public static class PardakhtDAL
    {
        /// <summary>
        /// The IsDeleted = 0 test sits in the ON clause, not in a WHERE. A payment with no voucher,
        /// or whose voucher is deleted, still comes back, with SanadNo null. The trailing space
        /// lets callers append "WHERE ..." directly.
        /// </summary>
        private const string SelectSql = "SELECT tblPardakht.*, s.SanadNo FROM tblPardakht LEFT JOIN tblSanad s ON s.GSanadID = tblPardakht.GSanadID AND s.IsDeleted = 0 ";
        /// <summary>
        /// The leading space lets this be appended after a WHERE condition. Rows are sorted by date
        /// first and then by number within the same date.
        /// </summary>
        private const string Order = " ORDER BY tblPardakht.PardakhtDate, tblPardakht.PardakhtNo";

        /// <summary>
        /// This one list builds both the INSERT and the UPDATE, so a column added here goes into
        /// both. Each name must match a PardakhtModel property, or the parameter bound to it has no
        /// source.
        /// </summary>
        private const string Columns = "PardakhtNo, AtfNo, PardakhtDate, Description, FinancialYear, OperKind, IsRequest, GCashID, CashPrice, GCurrencyTypeIDNaghd, CurrencyPriceNaghd, " +
            "CurrencyRateNaghd, GBankID, BankPrice, PeygiriNo, GCurrencyTypeIDBank, CurrencyPriceBank, CurrencyRateBank, OtherGAccID, OtherGTafzilID, OtherGTafzilID5, OtherGTafzilID6, " +
            "GCurrencyTypeIDOther, CurrencyRateOther, GCompanyID, CreatedBy, CreatedDate, LastUpdatedBy, LastUpdatedDate";

        // A payment that comes with its id keeps it.
        public static Guid Insert(PardakhtModel Pardakht, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // An id the caller set beforehand, for example to link other rows first, is kept. Only
            // Guid.Empty gets a new one.
            if (Pardakht.GPardakhtID == Guid.Empty)
                Pardakht.GPardakhtID = Guid.NewGuid();
            // Replace turns "PardakhtNo, AtfNo, ..." into "PardakhtNo, @AtfNo, ...", and the "@"
            // written before Columns covers the first name, giving "@PardakhtNo, @AtfNo, ...". A
            // new payment always starts with SentStatus 0 and no GSanadID.
            DbHelper.Execute("INSERT INTO tblPardakht (GPardakhtID, " + Columns + ", SentStatus) VALUES (@GPardakhtID, @" + Columns.Replace(", ", ", @") + ", 0)",
                Pardakht, SqlCon, SqlTran, DatabaseName);
            return Pardakht.GPardakhtID;
        }

        public static void Update(PardakhtModel Pardakht, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Each name becomes "name = @name", for example "PardakhtNo = @PardakhtNo, AtfNo =
            // @AtfNo". GSanadID and SentStatus are not in Columns, so an update leaves the voucher
            // link and the sent status as they were.
            string Set = string.Join(", ", Array.ConvertAll(Columns.Split(", "), c => c + " = @" + c));
            DbHelper.Execute("UPDATE tblPardakht SET " + Set + " WHERE GPardakhtID = @GPardakhtID", Pardakht, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GPardakhtID, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Only the tblPardakht row is removed. The payment's rows in tblPardakhtDetail and
            // tblPardakhtToRequest have their own delete methods, which this does not call.
            DbHelper.Execute("DELETE FROM tblPardakht WHERE GPardakhtID = @GPardakhtID", new { GPardakhtID }, SqlCon, SqlTran, DatabaseName);
        }

        public static void InsertSanadID(Guid GSanadID, Guid GPardakhtID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // After this link is set, the voucher's SanadNo shows up through SelectSql's join, as
            // long as that voucher is not deleted.
            DbHelper.Execute("UPDATE tblPardakht SET GSanadID = @GSanadID WHERE GPardakhtID = @GPardakhtID", new { GSanadID, GPardakhtID }, SqlCon, SqlTran, DatabaseName);
        }

        public static void UpdateSentStatus(Guid GPardakhtID, int SentStatusCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // SelectAllForTransfer filters on this column, so changing it moves a payment in or
            // out of that list.
            DbHelper.Execute("UPDATE tblPardakht SET SentStatus = @SentStatusCode WHERE GPardakhtID = @GPardakhtID", new { GPardakhtID, SentStatusCode }, SqlCon, SqlTran, DatabaseName);
        }

        public static PardakhtModel Select(Guid GPardakhtID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<PardakhtModel>(SelectSql + "WHERE tblPardakht.GPardakhtID = @GPardakhtID", new { GPardakhtID }, SqlCon, SqlTran, DatabaseName);
        }

        public static PardakhtModel SelectByPardakhtIDForGrid(Guid GPardakhtID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return Select(GPardakhtID, SqlCon, SqlTran, DatabaseName);
        }

        public static PardakhtModel SelectRequest(Guid GPardakhtID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // A row whose IsRequest is 0 is not matched here, even when the id exists.
            return DbHelper.SelectOne<PardakhtModel>(SelectSql + "WHERE tblPardakht.GPardakhtID = @GPardakhtID AND tblPardakht.IsRequest = 1", new { GPardakhtID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<PardakhtModel> SelectAllRequest(int FinancialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<PardakhtModel>(SelectSql + "WHERE tblPardakht.FinancialYear = @FinancialYear AND tblPardakht.IsRequest = 1" + Order, new { FinancialYear }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<PardakhtModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Returns payments of every year and kind; only requests are left out.
            return DbHelper.Select<PardakhtModel>(SelectSql + "WHERE tblPardakht.IsRequest = 0" + Order, null, SqlCon, SqlTran, DatabaseName);
        }

        public static List<PardakhtModel> SelectAllByOperKind_FinancialYear(int FinancialYear, Guid ParentGuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Returns every payment of the year, whatever its OperKind, and leaves out requests.
            return DbHelper.Select<PardakhtModel>(SelectSql + "WHERE tblPardakht.FinancialYear = @FinancialYear AND tblPardakht.IsRequest = 0" + Order, new { FinancialYear }, SqlCon, SqlTran, DatabaseName);
        }

        // The grid's rows: the payments of one kind and year with their voucher number and amount.
        public static DataSet SelectAllByOperKind_FinancialYearDataSet(byte OperKind, int FinancialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Price is the sum of the payment's detail rows. COALESCE turns the NULL that SUM
            // gives for a payment with no rows into 0. For example, rows of 300 and 200 give 500,
            // and no rows give 0.
            return DbHelper.SelectDataSet("SELECT tblPardakht.GPardakhtID, tblPardakht.PardakhtNo, tblPardakht.AtfNo, tblPardakht.PardakhtDate, tblPardakht.Description, s.SanadNo, " +
                "COALESCE((SELECT SUM(d.Price) FROM tblPardakhtDetail d WHERE d.GPardakhtID = tblPardakht.GPardakhtID), 0) AS Price FROM tblPardakht " +
                "LEFT JOIN tblSanad s ON s.GSanadID = tblPardakht.GSanadID AND s.IsDeleted = 0 WHERE tblPardakht.OperKind = @OperKind AND tblPardakht.FinancialYear = @FinancialYear " +
                "AND tblPardakht.IsRequest = 0" + Order, new { OperKind, FinancialYear }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<PardakhtModel> SelectAllForTransfer(int FinancialYear, int SentStatusCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Insert sets SentStatus to 0, so passing 0 returns the year's payments whose status
            // UpdateSentStatus has not changed.
            return DbHelper.Select<PardakhtModel>(SelectSql + "WHERE tblPardakht.FinancialYear = @FinancialYear AND tblPardakht.SentStatus = @SentStatusCode AND tblPardakht.IsRequest = 0" + Order,
                new { FinancialYear, SentStatusCode }, SqlCon, SqlTran, DatabaseName);
        }

        // The next payment number of the year; FirstNo is the form's first number.
        public static string SelectMaxNo(string FirstNo, int year, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The cast to BIGINT makes "10" rank above "9", which a text comparison would not do.
            // A PardakhtNo that isn't a number makes the cast, and so the query, fail. MAX over a
            // year with no payments is NULL.
            object Max = DbHelper.Scalar("SELECT MAX(CAST(PardakhtNo AS BIGINT)) FROM tblPardakht WHERE FinancialYear = @year", new { year }, SqlCon, SqlTran, DatabaseName);
            // When the scalar is null, numbering starts at FirstNo, raised to at least 1: "0"
            // gives "1" and "1000" gives "1000". Otherwise the result is max + 1, so 1041 gives
            // "1042", and FirstNo is ignored. FirstNo must parse as a long, or long.Parse throws.
            return Max == null ? Math.Max(long.Parse(FirstNo), 1).ToString() : (Convert.ToInt64(Max) + 1).ToString();
        }

        public static void InsertInOtherDB(PardakhtModel Pardakht, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // The filter picks just this payment's row by its key. The payment's detail rows are
            // copied separately by PardakhtDetailDAL.InsertInOtherDB.
            DbHelper.CopyToOtherDB("tblPardakht", "GPardakhtID", "GPardakhtID = " + DbHelper.InList(new[] { Pardakht.GPardakhtID }), DestinationSqlConnectionString, DatabaseName);
        }
    }
}
