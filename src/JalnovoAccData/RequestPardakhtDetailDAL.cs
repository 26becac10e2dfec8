/*
 * Reads and writes the detail rows of a payment request in tblRequestPardakhtDetail. Each method
 * runs one SQL statement per call through DbHelper and passes the caller's connection, transaction
 * and database name on unchanged. Rows are added one at a time, read or deleted by request id, and
 * have their Status set row by row. Their GPardakhtId link to a payment is filled from
 * tblPardakhtToRequest, cleared, or moved from one payment to another.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class RequestPardakhtDetailDAL
    {
        /// <summary>
        /// The model itself is the parameter object, so its property names must match the @ names
        /// in the statement.
        /// </summary>
        public static Guid Insert(RequestPardakhtDetailModel RequestPardakhtDetail, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // A new id is made only when the model has none, so an id the caller set is kept; the
            // returned id is the one actually stored.
            if (RequestPardakhtDetail.RequestPardakhtDetailId == Guid.Empty)
                RequestPardakhtDetail.RequestPardakhtDetailId = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblRequestPardakhtDetail (RequestPardakhtDetailId, RequestPardakhtId, GSubDetailID, Price, Description, GTankhahCostId, GPreFactorMasterId, GRequestBuyId, Status, GPardakhtId) " +
                "VALUES (@RequestPardakhtDetailId, @RequestPardakhtId, @GSubDetailID, @Price, @Description, @GTankhahCostId, @GPreFactorMasterId, @GRequestBuyId, @Status, @GPardakhtId)",
                RequestPardakhtDetail, SqlCon, SqlTran, DatabaseName);
            return RequestPardakhtDetail.RequestPardakhtDetailId;
        }

        /// <summary>
        /// Runs one UPDATE per item and changes only Status; an empty list runs nothing.
        /// </summary>
        public static void UpdateStatus(List<RequestPardakhtDetailModel> LstRequestPardakhtDetail, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            foreach (RequestPardakhtDetailModel RequestPardakhtDetail in LstRequestPardakhtDetail)
                DbHelper.Execute("UPDATE tblRequestPardakhtDetail SET Status = @Status WHERE RequestPardakhtDetailId = @RequestPardakhtDetailId", RequestPardakhtDetail, SqlCon, SqlTran, DatabaseName);
        }

        public static void DeleteByRequestPardakhtId(Guid RequestPardakhtId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Removes every detail row of the request at once; a request with no rows just deletes
            // nothing.
            DbHelper.Execute("DELETE FROM tblRequestPardakhtDetail WHERE RequestPardakhtId = @RequestPardakhtId", new { RequestPardakhtId }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<RequestPardakhtDetailModel> SelectByRequestPardakhtId(Guid RequestPardakhtId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<RequestPardakhtDetailModel>("SELECT * FROM tblRequestPardakhtDetail WHERE RequestPardakhtId = @RequestPardakhtId", new { RequestPardakhtId }, SqlCon, SqlTran, DatabaseName);
        }

        // the rows that the payment settles (its tblPardakhtToRequest links) get its id
        public static void UpdatePardakhtId(Guid GPardakhtId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The subquery picks the detail ids linked to this payment in tblPardakhtToRequest;
            // rows with no such link keep whatever GPardakhtId they had.
            DbHelper.Execute("UPDATE tblRequestPardakhtDetail SET GPardakhtId = @GPardakhtId WHERE RequestPardakhtDetailId IN (SELECT RequestPardakhtDetailId FROM tblPardakhtToRequest WHERE GPardakhtId = @GPardakhtId)",
                new { GPardakhtId }, SqlCon, SqlTran, DatabaseName);
        }

        public static void DeletePardakhtId(Guid GPardakhtId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Clears the payment from every row that points at it, whatever tblPardakhtToRequest
            // says, so it also clears rows set by Update_PardakhtId.
            DbHelper.Execute("UPDATE tblRequestPardakhtDetail SET GPardakhtId = NULL WHERE GPardakhtId = @GPardakhtId", new { GPardakhtId }, SqlCon, SqlTran, DatabaseName);
        }

        // a payment merged into another: its rows move to the one kept
        public static void Update_PardakhtId(Guid GPardakhtId, Guid OldGPardakhtId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Example: rows on payment B, called with (A, B), end on A; rows already on A or on
            // other payments are untouched.
            DbHelper.Execute("UPDATE tblRequestPardakhtDetail SET GPardakhtId = @GPardakhtId WHERE GPardakhtId = @OldGPardakhtId", new { GPardakhtId, OldGPardakhtId }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
