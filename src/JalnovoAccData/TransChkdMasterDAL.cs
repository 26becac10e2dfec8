/*
 * Maintains tblTransChkdMaster, the header record under which the cheque operation rows of
 * tblTransChkd are grouped. Insert writes the full record with SentStatus 0. Update rewrites only
 * the columns in Fields; the sanad link is changed only by UpdateSanadID, SentStatus only by
 * UpdateSentStatus, and the created fields only by the insert. SelectForTransfer lists headers
 * whose SentStatus is still 0, and InsertInOtherDB copies one header to a destination database.
 * GetNewCodeByKind numbers headers separately for each operation kind and financial year.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class TransChkdMasterDAL
    {
        /// <summary>
        /// This is the SET list used by Update. GSanadId, SanadNo, CreatedBy, CreatedDate and
        /// SentStatus are left out, so an edit does not change them.
        /// </summary>
        private const string Fields = "TransChkdNo = @TransChkdNo, TransDate = @TransDate, OperKind = @OperKind, Description = @Description, FinancialYear = @FinancialYear, GBankId = @GBankId, " +
            "GSrcCashId = @GSrcCashId, GParID = @GParID, GCompanyID = @GCompanyID, GVakhastCustomerTafzilId5 = @GVakhastCustomerTafzilId5, GVakhastCustomerTafzilId6 = @GVakhastCustomerTafzilId6, " +
            "GReturnToCustomerTafzilId5 = @GReturnToCustomerTafzilId5, GReturnToCustomerTafzilId6 = @GReturnToCustomerTafzilId6, LastUpdatedBy = @LastUpdatedBy, LastUpdatedDate = @LastUpdatedDate";

        /// <summary>
        /// An empty GTransChkdMasterId gets a new Guid, and a key that is already set is kept.
        /// SentStatus is always written as 0, whatever the model holds.
        /// </summary>
        public static Guid Insert(TransChkdMasterModel TransChkdMaster, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            if (TransChkdMaster.GTransChkdMasterId == Guid.Empty)
                TransChkdMaster.GTransChkdMasterId = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblTransChkdMaster (GTransChkdMasterId, TransChkdNo, TransDate, OperKind, Description, FinancialYear, GSanadId, SanadNo, GBankId, GSrcCashId, GParID, GCompanyID, " +
                "GVakhastCustomerTafzilId5, GVakhastCustomerTafzilId6, GReturnToCustomerTafzilId5, GReturnToCustomerTafzilId6, CreatedBy, CreatedDate, LastUpdatedBy, LastUpdatedDate, SentStatus) " +
                "VALUES (@GTransChkdMasterId, @TransChkdNo, @TransDate, @OperKind, @Description, @FinancialYear, @GSanadId, @SanadNo, @GBankId, @GSrcCashId, @GParID, @GCompanyID, " +
                "@GVakhastCustomerTafzilId5, @GVakhastCustomerTafzilId6, @GReturnToCustomerTafzilId5, @GReturnToCustomerTafzilId6, @CreatedBy, @CreatedDate, @LastUpdatedBy, @LastUpdatedDate, 0)",
                TransChkdMaster, SqlCon, SqlTran, DatabaseName);
            return TransChkdMaster.GTransChkdMasterId;
        }

        public static void Update(TransChkdMasterModel TransChkdMaster, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblTransChkdMaster SET " + Fields + " WHERE GTransChkdMasterId = @GTransChkdMasterId", TransChkdMaster, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Reads by key first: when no row is found it calls Insert, which creates a key if the
        /// model's key is empty; otherwise it calls Update.
        /// </summary>
        public static void InsertUpdate(TransChkdMasterModel TransChkdMaster, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            if (Select(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName) == null)
                Insert(TransChkdMaster, SqlCon, SqlTran, DatabaseName);
            else
                Update(TransChkdMaster, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Changes only the sanad link, GSanadId and SanadNo, taken from the model.
        /// </summary>
        public static void UpdateSanadID(TransChkdMasterModel TransChkdMaster, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblTransChkdMaster SET GSanadId = @GSanadId, SanadNo = @SanadNo WHERE GTransChkdMasterId = @GTransChkdMasterId", TransChkdMaster, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Overwrites SentStatus with the given code. SelectForTransfer lists only rows whose
        /// status is 0.
        /// </summary>
        public static void UpdateSentStatus(Guid GTransChkdMasterId, int SentStatusCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblTransChkdMaster SET SentStatus = @SentStatusCode WHERE GTransChkdMasterId = @GTransChkdMasterId", new { GTransChkdMasterId, SentStatusCode }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GTransChkdMasterId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblTransChkdMaster WHERE GTransChkdMasterId = @GTransChkdMasterId", new { GTransChkdMasterId }, SqlCon, SqlTran, DatabaseName);
        }

        public static TransChkdMasterModel Select(Guid GTransChkdMasterId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<TransChkdMasterModel>("SELECT * FROM tblTransChkdMaster WHERE GTransChkdMasterId = @GTransChkdMasterId", new { GTransChkdMasterId }, SqlCon, SqlTran, DatabaseName);
        }

        // The cheques' spending document of a payment; a new one when the payment has none.
        public static TransChkdMasterModel SelectByGParID(Guid GParID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<TransChkdMasterModel>("SELECT * FROM tblTransChkdMaster WHERE GParID = @GParID", new { GParID }, SqlCon, SqlTran, DatabaseName) ?? new TransChkdMasterModel();
        }

        public static List<TransChkdMasterModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<TransChkdMasterModel>("SELECT * FROM tblTransChkdMaster ORDER BY TransDate, TransChkdNo", null, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Returns headers with SentStatus 0, the value Insert writes, sorted by TransDate and then
        /// TransChkdNo.
        /// </summary>
        public static List<TransChkdMasterModel> SelectForTransfer(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<TransChkdMasterModel>("SELECT * FROM tblTransChkdMaster WHERE SentStatus = 0 ORDER BY TransDate, TransChkdNo", null, SqlCon, SqlTran, DatabaseName);
        }

        // Next number of the operation kind in the year.
        public static string GetNewCodeByKind(byte OperKind, int FinancialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // TransChkdNo is cast to INT, so the maximum is numeric: "9" and "10" give 10.
            object max = DbHelper.Scalar("SELECT MAX(CAST(TransChkdNo AS INT)) FROM tblTransChkdMaster WHERE OperKind = @OperKind AND FinancialYear = @FinancialYear",
                new { OperKind, FinancialYear }, SqlCon, SqlTran, DatabaseName);
            // For example, a highest number of 41 gives "42". When the scalar comes back null, the
            // result is "1".
            return (Convert.ToInt64(max ?? 0) + 1).ToString();
        }

        /// <summary>
        /// Copies the single header row matching this key, with GTransChkdMasterId given to
        /// CopyToOtherDB as the key column.
        /// </summary>
        public static void InsertInOtherDB(TransChkdMasterModel TransChkdMaster, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            DbHelper.CopyToOtherDB("tblTransChkdMaster", "GTransChkdMasterId", "GTransChkdMasterId = " + DbHelper.InList(new[] { TransChkdMaster.GTransChkdMasterId }), DestinationSqlConnectionString, DatabaseName);
        }
    }
}
