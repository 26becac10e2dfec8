/*
 * Saves tblBankTrans rows through one Upsert, reads them joined with the account name, and gives
 * out the next BankTransNo.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class BankTransDAL
    {
        /// <summary>
        /// The LEFT JOIN keeps rows whose GAccountID has no account, with AccountName null.
        /// </summary>
        private const string SelectSql = "SELECT b.*, a.AccountName FROM tblBankTrans b LEFT JOIN tblAccountNo a ON a.GAccountID = b.GAccountID ";

        public static Guid Upsert(BankTransModel BankTrans, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // A non-empty id first tries an UPDATE that leaves FinancialYear and the created-by
            // fields alone; Upsert returns early only when that changes a row.
            if (BankTrans.GBankTransID != Guid.Empty && DbHelper.Execute("UPDATE tblBankTrans SET GAccountID = @GAccountID, BankTransNo = @BankTransNo, BankTransDate = @BankTransDate, " +
                "BankTransUpdatedBy = @BankTransUpdatedBy, BankTransUpdatedDate = @BankTransUpdatedDate WHERE GBankTransID = @GBankTransID", BankTrans, SqlCon, SqlTran, DatabaseName) > 0)
                return BankTrans.GBankTransID;
            // Reaching here with a non-empty id means no row had it, so the row is inserted under
            // the caller's id; an empty id gets a fresh Guid, written back to the model.
            if (BankTrans.GBankTransID == Guid.Empty)
                BankTrans.GBankTransID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblBankTrans (GBankTransID, GAccountID, BankTransNo, BankTransDate, FinancialYear, BankTransCreatedBy, BankTransCreatedDate, BankTransUpdatedBy, BankTransUpdatedDate) " +
                "VALUES (@GBankTransID, @GAccountID, @BankTransNo, @BankTransDate, @FinancialYear, @BankTransCreatedBy, @BankTransCreatedDate, @BankTransUpdatedBy, @BankTransUpdatedDate)",
                BankTrans, SqlCon, SqlTran, DatabaseName);
            return BankTrans.GBankTransID;
        }

        public static void Delete(Guid GBankTransID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblBankTrans WHERE GBankTransID = @GBankTransID", new { GBankTransID }, SqlCon, SqlTran, DatabaseName);
        }

        public static BankTransModel Select(Guid GBankTransID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<BankTransModel>(SelectSql + "WHERE b.GBankTransID = @GBankTransID", new { GBankTransID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<BankTransModel> SelectAll(int FinancialYear, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // BankTransNo is cast to INT, so within a date "9" sorts before "10"; every
            // BankTransNo must hold an integer for the cast.
            return DbHelper.Select<BankTransModel>(SelectSql + "WHERE b.FinancialYear = @FinancialYear ORDER BY b.BankTransDate, CAST(b.BankTransNo AS INT)", new { FinancialYear }, SqlCon, SqlTran, DatabaseName);
        }

        public static string GetBankTransAtfNo(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The maximum is numeric and taken over every row, whatever its FinancialYear. With
            // "7" and "12" stored the result is "13", and an empty table gives "1".
            return Convert.ToString(DbHelper.Scalar("SELECT COALESCE(MAX(CAST(BankTransNo AS INT)), 0) + 1 FROM tblBankTrans", null, SqlCon, SqlTran, DatabaseName));
        }
    }
}
