/*
 * Keeps payment requests in tblRequestPardakht: their number, date, year, status, paid status and
 * creator. Update, UpdateStatus and UpdatePardakhtStatus each write a separate set of columns, so
 * each one leaves the others' columns alone. UpdatePardakhtStatus works out the paid status of the
 * year's requests from their detail rows. The SelectBy... lookups find the request that contains a
 * row from a given source document.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class RequestPardakhtDAL
    {
        public static Guid Insert(RequestPardakhtModel RequestPardakht, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Every insert gets a new id, written back to the model, which is also the parameter
            // object.
            RequestPardakht.RequestPardakhtId = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblRequestPardakht (RequestPardakhtId, RequestPardakhtNo, RequestPardakhtDate, FinancialYear, Description, Status, PardakhtStatus, CreatedBy, ParentGuCode) " +
                "VALUES (@RequestPardakhtId, @RequestPardakhtNo, @RequestPardakhtDate, @FinancialYear, @Description, @Status, @PardakhtStatus, @CreatedBy, @ParentGuCode)",
                RequestPardakht, SqlCon, SqlTran, DatabaseName);
            return RequestPardakht.RequestPardakhtId;
        }

        public static void Update(RequestPardakhtModel RequestPardakht, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // FinancialYear, Status, PardakhtStatus and CreatedBy are not written here. They
            // change only through UpdateStatus and UpdatePardakhtStatus, or never after Insert.
            DbHelper.Execute("UPDATE tblRequestPardakht SET RequestPardakhtNo = @RequestPardakhtNo, RequestPardakhtDate = @RequestPardakhtDate, Description = @Description, ParentGuCode = @ParentGuCode WHERE RequestPardakhtId = @RequestPardakhtId",
                RequestPardakht, SqlCon, SqlTran, DatabaseName);
        }

        public static void UpdateStatus(RequestPardakhtModel RequestPardakht, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Only Status is written, and the row is found by the model's RequestPardakhtId.
            DbHelper.Execute("UPDATE tblRequestPardakht SET Status = @Status WHERE RequestPardakhtId = @RequestPardakhtId", RequestPardakht, SqlCon, SqlTran, DatabaseName);
        }

        // 0: nothing paid, 1: some rows paid, 2: every row paid
        public static void UpdatePardakhtStatus(int FinancialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // COALESCE treats a NULL GPardakhtId like Guid.Empty, so both count as unpaid. If no
            // row is paid the status is 0, which includes a request with no rows at all. If some
            // row is paid and some row is unpaid it is 1, and otherwise 2. For example, three rows
            // with one paid give 1. The whole year is recomputed in one statement.
            DbHelper.Execute("UPDATE tblRequestPardakht SET PardakhtStatus = CASE " +
                "WHEN NOT EXISTS (SELECT 1 FROM tblRequestPardakhtDetail d WHERE d.RequestPardakhtId = tblRequestPardakht.RequestPardakhtId AND COALESCE(d.GPardakhtId, @Empty) <> @Empty) THEN 0 " +
                "WHEN EXISTS (SELECT 1 FROM tblRequestPardakhtDetail d WHERE d.RequestPardakhtId = tblRequestPardakht.RequestPardakhtId AND COALESCE(d.GPardakhtId, @Empty) = @Empty) THEN 1 " +
                "ELSE 2 END WHERE FinancialYear = @FinancialYear", new { FinancialYear, Empty = Guid.Empty }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid RequestPardakhtId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Only the header row is deleted; the tblRequestPardakhtDetail rows are not touched
            // here.
            DbHelper.Execute("DELETE FROM tblRequestPardakht WHERE RequestPardakhtId = @RequestPardakhtId", new { RequestPardakhtId }, SqlCon, SqlTran, DatabaseName);
        }

        public static RequestPardakhtModel Select(Guid RequestPardakhtId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<RequestPardakhtModel>("SELECT * FROM tblRequestPardakht WHERE RequestPardakhtId = @RequestPardakhtId", new { RequestPardakhtId }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<RequestPardakhtModel> SelectAll(Guid ParentGuCode, int FinancialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The cast makes "10" sort after "9". A RequestPardakhtNo that isn't a number makes
            // the query fail.
            return DbHelper.Select<RequestPardakhtModel>("SELECT * FROM tblRequestPardakht WHERE ParentGuCode = @ParentGuCode AND FinancialYear = @FinancialYear ORDER BY CAST(RequestPardakhtNo AS INT)",
                new { ParentGuCode, FinancialYear }, SqlCon, SqlTran, DatabaseName);
        }

        public static string SelectNextNo(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // COALESCE makes an empty table start at 1, and a maximum of 41 gives "42". The
            // maximum is taken over the whole table, not per year or ParentGuCode.
            return Convert.ToString(DbHelper.Scalar("SELECT COALESCE(MAX(CAST(RequestPardakhtNo AS INT)), 0) + 1 FROM tblRequestPardakht", null, SqlCon, SqlTran, DatabaseName));
        }

        public static RequestPardakhtModel SelectByGTankhahCostId(Guid GTankhahCostId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Each of these three wrappers passes a fixed detail column name to SelectByDetail.
            return SelectByDetail("GTankhahCostId", GTankhahCostId, SqlCon, SqlTran, DatabaseName);
        }

        public static RequestPardakhtModel SelectByGPreFactorMasterId(Guid GPreFactorMasterId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return SelectByDetail("GPreFactorMasterId", GPreFactorMasterId, SqlCon, SqlTran, DatabaseName);
        }

        public static RequestPardakhtModel SelectByGRequestBuyId(Guid GRequestBuyId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return SelectByDetail("GRequestBuyId", GRequestBuyId, SqlCon, SqlTran, DatabaseName);
        }

        // the request one of whose rows comes from the given document
        private static RequestPardakhtModel SelectByDetail(string Column, Guid Id, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            // Column is pasted into the SQL text, not bound as a parameter, so it must be the name
            // of a tblRequestPardakhtDetail column. Only the three fixed names from the wrappers
            // above are passed in.
            return DbHelper.SelectOne<RequestPardakhtModel>("SELECT * FROM tblRequestPardakht r WHERE EXISTS (SELECT 1 FROM tblRequestPardakhtDetail d WHERE d.RequestPardakhtId = r.RequestPardakhtId AND d." + Column + " = @Id)",
                new { Id }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
