/*
 * Links a payment to the request detail rows it settles, one row in tblPardakhtToRequest per link.
 * The links can be added one at a time, removed all at once for a payment, or moved from one
 * payment id to another.
 */
using System;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    // The payment-request rows a payment settles.
    public static class PardakhtToRequestDAL
    {
        public static Guid Insert(PardakhtToRequestModel PardakhtToRequest, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Every insert gets a new id, written back to the model and returned.
            PardakhtToRequest.GPardakhtToRequestId = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblPardakhtToRequest (GPardakhtToRequestId, GPardakhtId, RequestPardakhtDetailId) VALUES (@GPardakhtToRequestId, @GPardakhtId, @RequestPardakhtDetailId)",
                PardakhtToRequest, SqlCon, SqlTran, DatabaseName);
            return PardakhtToRequest.GPardakhtToRequestId;
        }

        public static void DeleteByGPardakhtId(Guid GPardakhtId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Removes every link the payment has, so the requests it settled no longer point to
            // it.
            DbHelper.Execute("DELETE FROM tblPardakhtToRequest WHERE GPardakhtId = @GPardakhtId", new { GPardakhtId }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Update_PardakhtId(Guid GPardakhtId, Guid OldGPardakhtId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Used together with PardakhtDetailDAL.Update_PardakhtId when a payment's rows move to
            // another payment id.
            DbHelper.Execute("UPDATE tblPardakhtToRequest SET GPardakhtId = @GPardakhtId WHERE GPardakhtId = @OldGPardakhtId", new { GPardakhtId, OldGPardakhtId }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
