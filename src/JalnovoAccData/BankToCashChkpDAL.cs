/*
 * Stores records in tblBankToCashChkp and reads them back joined with the cheque, its bank account
 * and the voucher. Select also loads the cash box through CashDAL with the same connection
 * arguments; SelectAll leaves CashM unset.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    // A leaf of the company's cheque book written to bring bank money into a cash box; the voucher is the one made for it.
    public static class BankToCashChkpDAL
    {
        /// <summary>
        /// The LEFT JOINs keep a record whose cheque, account or voucher is missing, with those
        /// columns null. A voucher matches on GOperID and IsDeleted = 0, and each such voucher
        /// gives its own row. The trailing space lets callers append WHERE directly.
        /// </summary>
        private const string SelectSql = "SELECT b.*, c.SerialId AS SerialID, c.CheckPrice, c.CheckFor, c.CheckSubject, c.CheckDate, c.CheckStatus, c.OperKind, a.GBankID, a.GBankSubDetailID4, " +
            "a.GBankSubDetailID5, a.GBankSubDetailID6, s.GSanadID, s.SanadNo FROM tblBankToCashChkp b LEFT JOIN tblCheckDetail c ON c.GSerialId = b.GSerialID " +
            "LEFT JOIN tblAccountNo a ON a.GAccountID = c.GAccountId LEFT JOIN tblSanad s ON s.GOperID = b.GBankToCashID AND s.IsDeleted = 0 ";

        public static Guid Insert(string BankToCashDate, Guid GSerialID, string Description, Guid GCashID, Guid GCompanyID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            Guid GBankToCashID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblBankToCashChkp (GBankToCashID, BankToCashDate, GSerialID, Description, GCashID, GCompanyID) VALUES (@GBankToCashID, @BankToCashDate, @GSerialID, @Description, @GCashID, @GCompanyID)",
                new { GBankToCashID, BankToCashDate, GSerialID, Description, GCashID, GCompanyID }, SqlCon, SqlTran, DatabaseName);
            return GBankToCashID;
        }

        public static void Update(Guid GBankToCashID, string BankToCashDate, Guid GSerialID, string Description, Guid GCashID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // GCompanyID is not in the SET list, so a record keeps the company it was inserted
            // with.
            DbHelper.Execute("UPDATE tblBankToCashChkp SET BankToCashDate = @BankToCashDate, GSerialID = @GSerialID, Description = @Description, GCashID = @GCashID WHERE GBankToCashID = @GBankToCashID",
                new { GBankToCashID, BankToCashDate, GSerialID, Description, GCashID }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GBankToCashID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblBankToCashChkp WHERE GBankToCashID = @GBankToCashID", new { GBankToCashID }, SqlCon, SqlTran, DatabaseName);
        }

        public static BankToCashChkpModel Select(Guid GBankToCashID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            BankToCashChkpModel BankToCash = DbHelper.SelectOne<BankToCashChkpModel>(SelectSql + "WHERE b.GBankToCashID = @GBankToCashID", new { GBankToCashID }, SqlCon, SqlTran, DatabaseName);
            // CashM is filled only when the record exists, by a second query on the same
            // connection, transaction and database name.
            if (BankToCash != null)
                BankToCash.CashM = CashDAL.Select(BankToCash.GCashID, SqlCon, SqlTran, DatabaseName);
            return BankToCash;
        }

        public static List<BankToCashChkpModel> SelectAll(int FinancialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Dates are text that begins with the year, so FinancialYear N becomes the pattern
            // "N/%" and picks that year's rows; ordering is by the date text.
            return DbHelper.Select<BankToCashChkpModel>(SelectSql + "WHERE b.BankToCashDate LIKE @Year ORDER BY b.BankToCashDate", new { Year = FinancialYear + "/%" }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
