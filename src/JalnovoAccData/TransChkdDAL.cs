/*
 * Records the history of cheque operations in tblTransChkd and keeps each cheque's own status in
 * tblChkd in step with it. Insert numbers a new row for the cheque through NextRowId, writes it
 * through Add, and then updates the cheque. Insert_WithOut_Update does only the first two steps.
 * InsertUpdate writes a whole model, updating by key or otherwise adding. Rows are grouped under a
 * tblTransChkdMaster record by GTransChkdMasterId, which drives listing, bulk delete and copying
 * to another database. The row-number query runs on the caller's connection and transaction.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;
using System.Linq;

namespace JalnovoAccData
{
    // One row per cheque and operation; RowId numbers a cheque's rows in order, and CheckStatus is the status the cheque moved to.
    public static class TransChkdDAL
    {
        // Adds the row as the cheque's next one (its number is counted here, in the transaction, whatever RowId the caller holds)
        // and puts the cheque in its new status (the row's too; CheckStatus only when the cheque carries none) with its in-process and collection dates.
        public static Guid Insert(Guid GChkdID, string TransDate, byte OperKind, string Description, Guid GBankId, Guid GCashId, Guid GSrcCashId, string TransNo, int FinancialYear, string CheckStatus,
            Guid GTransChkdMasterId, ChkdModel Chkd, Guid GCompanyID, Guid GSubDetailId_Par, int RowId, Guid GOperId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            TransChkdModel TransChkd = new TransChkdModel
            {
                GChkdID = GChkdID, TransDate = TransDate, OperKind = OperKind, Description = Description, GBankId = GBankId, GCashId = GCashId, GSrcCashId = GSrcCashId, TransNo = TransNo,
                FinancialYear = FinancialYear, CheckStatus = Chkd.CheckStatus ?? CheckStatus, GTransChkdMasterId = GTransChkdMasterId, GCompanyID = GCompanyID,
                GSubDetailId_Par = GSubDetailId_Par, RowId = NextRowId(GChkdID, SqlCon, SqlTran, DatabaseName), GOperId = GOperId
            };
            // Add assigns GTransChkdID when the model has none, and the return below reads that
            // key back from the model.
            Add(TransChkd, SqlCon, SqlTran, DatabaseName);
            // The cheque takes the same status as the new row. COALESCE turns a null status,
            // DarJarDate or VosolDate into an empty string, so a null on Chkd clears that column
            // of the cheque.
            DbHelper.Execute("UPDATE tblChkd SET CheckStatus = COALESCE(@CheckStatus, ''), DarJarDate = COALESCE(@DarJarDate, ''), VosolDate = COALESCE(@VosolDate, '') WHERE GChkdID = @GChkdID",
                new { GChkdID, TransChkd.CheckStatus, Chkd.DarJarDate, Chkd.VosolDate }, SqlCon, SqlTran, DatabaseName);
            return TransChkd.GTransChkdID;
        }

        // Adds the row as the cheque's next one with the cheque's status, and leaves the cheque as it is.
        public static Guid Insert_WithOut_Update(Guid GChkdID, string TransDate, byte OperKind, string Description, Guid GBankId, Guid GCashId, Guid GSrcCashId, string TransNo, int FinancialYear,
            string CheckStatus, Guid GTransChkdMasterId, ChkdModel Chkd, Guid GSubDetailId_Par, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Unlike Insert, this method takes GCompanyID from Chkd, leaves GOperId unset and
            // takes no RowId argument; the row number is still counted through NextRowId.
            TransChkdModel TransChkd = new TransChkdModel
            {
                GChkdID = GChkdID, TransDate = TransDate, OperKind = OperKind, Description = Description, GBankId = GBankId, GCashId = GCashId, GSrcCashId = GSrcCashId, TransNo = TransNo,
                FinancialYear = FinancialYear, CheckStatus = Chkd.CheckStatus, GTransChkdMasterId = GTransChkdMasterId,
                GCompanyID = Chkd.GCompanyID, GSubDetailId_Par = GSubDetailId_Par,
                RowId = NextRowId(GChkdID, SqlCon, SqlTran, DatabaseName)
            };
            Add(TransChkd, SqlCon, SqlTran, DatabaseName);
            return TransChkd.GTransChkdID;
        }

        /// <summary>
        /// A non-empty key is tried with an UPDATE first, and the model's RowId is written as
        /// given, not recounted. When the key is empty or matches no row, Add inserts the model,
        /// keeping its key if it has one. The method returns true on both paths.
        /// </summary>
        public static bool InsertUpdate(TransChkdModel TransChkd, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            if (TransChkd.GTransChkdID != Guid.Empty && DbHelper.Execute("UPDATE tblTransChkd SET GTransChkdMasterId = @GTransChkdMasterId, GChkdID = @GChkdID, RowId = @RowId, TransDate = @TransDate, " +
                "OperKind = @OperKind, Description = @Description, GBankId = @GBankId, GCashId = @GCashId, GSrcCashId = @GSrcCashId, TransNo = @TransNo, FinancialYear = @FinancialYear, " +
                "CheckStatus = COALESCE(@CheckStatus, ''), GCompanyID = @GCompanyID, GSubDetailId_Par = @GSubDetailId_Par, GOperId = @GOperId WHERE GTransChkdID = @GTransChkdID", TransChkd, SqlCon, SqlTran, DatabaseName) > 0)
                return true;
            Add(TransChkd, SqlCon, SqlTran, DatabaseName);
            return true;
        }

        /// <summary>
        /// Returns one operation of a cheque by its row number; for example, RowId 1 is the
        /// cheque's first row.
        /// </summary>
        public static TransChkdModel SelectByRowId(Guid GChkdID, int RowId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<TransChkdModel>("SELECT * FROM tblTransChkd WHERE GChkdID = @GChkdID AND RowId = @RowId", new { GChkdID, RowId }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Returns the rows of one master record, in RowId order.
        /// </summary>
        public static List<TransChkdModel> SelectAllForTransfer(Guid GTransChkdMasterId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<TransChkdModel>("SELECT * FROM tblTransChkd WHERE GTransChkdMasterId = @GTransChkdMasterId ORDER BY RowId", new { GTransChkdMasterId }, SqlCon, SqlTran, DatabaseName);
        }

        public static void DeleteByTransChkdMasterId(Guid GTransChkdMasterId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblTransChkd WHERE GTransChkdMasterId = @GTransChkdMasterId", new { GTransChkdMasterId }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Returns one past the cheque's highest RowId. For example, rows 1, 2 and 3 give 4, and a
        /// cheque with no rows gets 1 through COALESCE.
        /// </summary>
        private static int NextRowId(Guid GChkdID, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            return Convert.ToInt32(DbHelper.Scalar("SELECT COALESCE(MAX(RowId), 0) + 1 FROM tblTransChkd WHERE GChkdID = @GChkdID", new { GChkdID }, SqlCon, SqlTran, DatabaseName));
        }

        /// <summary>
        /// Inserts the model with its own RowId as it stands. A null CheckStatus is stored as an
        /// empty string.
        /// </summary>
        private static void Add(TransChkdModel TransChkd, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            if (TransChkd.GTransChkdID == Guid.Empty)
                TransChkd.GTransChkdID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblTransChkd (GTransChkdID, GTransChkdMasterId, GChkdID, RowId, TransDate, OperKind, Description, GBankId, GCashId, GSrcCashId, TransNo, FinancialYear, CheckStatus, " +
                "GCompanyID, GSubDetailId_Par, GOperId) VALUES (@GTransChkdID, @GTransChkdMasterId, @GChkdID, @RowId, @TransDate, @OperKind, @Description, @GBankId, @GCashId, @GSrcCashId, @TransNo, " +
                "@FinancialYear, COALESCE(@CheckStatus, ''), @GCompanyID, @GSubDetailId_Par, @GOperId)", TransChkd, SqlCon, SqlTran, DatabaseName);
        }

        // the rows of these cheques in this operation
        public static void InsertInOtherDB(List<ChkdModel> LstChkd, TransChkdMasterModel TransChkdMaster, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // A row is copied only if it matches both the master key and one of the listed GChkdID
            // values; GTransChkdID is given to CopyToOtherDB as the key column.
            DbHelper.CopyToOtherDB("tblTransChkd", "GTransChkdID", "GTransChkdMasterId = " + DbHelper.InList(new[] { TransChkdMaster.GTransChkdMasterId }) +
                " AND GChkdID IN (" + DbHelper.InList(LstChkd.Select(m => m.GChkdID)) + ")", DestinationSqlConnectionString, DatabaseName);
        }
    }
}
