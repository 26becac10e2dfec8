/*
 * Stores the account rows of a payment in tblPardakhtDetail, each pointing to its payment by
 * GPardakhtID. The reads join in the sub-detail name and sort rows by Price, largest first, and
 * SelectForEbtalChkp relies on that order. Update_PardakhtId moves all rows from one payment id to
 * another, and InsertInOtherDB copies a given set of rows to another database by their ids.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;
using System.Linq;

namespace JalnovoAccData
{
    // The accounts a payment is paid to.
    public static class PardakhtDetailDAL
    {
        /// <summary>
        /// The LEFT JOIN keys tblSubDetailGroup on the row's GTafzilID. A row whose GTafzilID
        /// matches no sub-detail still comes back, with SubDetailName null.
        /// </summary>
        private const string SelectSql = "SELECT tblPardakhtDetail.*, s.SubDetailName FROM tblPardakhtDetail LEFT JOIN tblSubDetailGroup s ON s.GSubDetailID = tblPardakhtDetail.GTafzilID ";

        public static Guid Insert(PardakhtDetailModel PardakhtDetail, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Every insert gets a fresh Guid, replacing any id already on the model.
            PardakhtDetail.GPardakhtDetailID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblPardakhtDetail (GPardakhtDetailID, GPardakhtID, GAccID, GTafzilID, GTafzilID5, GTafzilID6, Price, GCurrencyTypeID, CurrencyPrice, CurrencyRate, Description, " +
                "pDescription, ArticleTypeCode) VALUES (@GPardakhtDetailID, @GPardakhtID, @GAccID, @GTafzilID, @GTafzilID5, @GTafzilID6, @Price, @GCurrencyTypeID, @CurrencyPrice, @CurrencyRate, " +
                "@Description, @pDescription, @ArticleTypeCode)", PardakhtDetail, SqlCon, SqlTran, DatabaseName);
            return PardakhtDetail.GPardakhtDetailID;
        }

        public static void DeleteByPardakhtID(Guid GPardakhtID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblPardakhtDetail WHERE GPardakhtID = @GPardakhtID", new { GPardakhtID }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Update_PardakhtId(Guid GPardakhtID, Guid OldGPardakhtID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Re-points every row of OldGPardakhtID at once.
            // PardakhtToRequestDAL.Update_PardakhtId does the same for request links, and together
            // they move a payment's dependent rows to a new id.
            DbHelper.Execute("UPDATE tblPardakhtDetail SET GPardakhtID = @GPardakhtID WHERE GPardakhtID = @OldGPardakhtID", new { GPardakhtID, OldGPardakhtID }, SqlCon, SqlTran, DatabaseName);
        }

        // The payment's rows; a payment belongs to one financial year, so its id is enough.
        public static List<PardakhtDetailModel> SelectAll(Guid GPardakhtID, int FinancialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The descending Price order is what puts the largest row first for
            // SelectForEbtalChkp.
            return DbHelper.Select<PardakhtDetailModel>(SelectSql + "WHERE tblPardakhtDetail.GPardakhtID = @GPardakhtID ORDER BY tblPardakhtDetail.Price DESC", new { GPardakhtID }, SqlCon, SqlTran, DatabaseName);
        }

        // The party a cheque of the payment was issued to: the payment's largest row.
        public static PardakhtDetailModel SelectForEbtalChkp(Guid GPardakhtID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The 0 passed for the year has no effect, since SelectAll matches only on the payment
            // id. For rows of 500 and 200, the 500 row is returned. Among rows with equal prices,
            // which one comes first is not fixed.
            List<PardakhtDetailModel> Lst = SelectAll(GPardakhtID, 0, SqlCon, SqlTran, DatabaseName);
            // A payment with no detail rows gives null, so callers must check for it.
            return Lst.Count == 0 ? null : Lst[0];
        }

        public static void InsertInOtherDB(List<PardakhtDetailModel> LstPardakhtDetail, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // The id list is built from the models passed in, not read back from the database, so
            // only the rows in LstPardakhtDetail are copied.
            DbHelper.CopyToOtherDB("tblPardakhtDetail", "GPardakhtDetailID", "GPardakhtDetailID IN (" + DbHelper.InList(LstPardakhtDetail.Select(m => m.GPardakhtDetailID)) + ")",
                DestinationSqlConnectionString, DatabaseName);
        }
    }
}
