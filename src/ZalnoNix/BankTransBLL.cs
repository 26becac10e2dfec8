/*
 * Saves, loads and deletes bank transactions, and keeps a set of Sanad records in step with each
 * saved transaction. Upsert and Delete each run on one connection and one transaction from
 * DorsanexConnectionManager, so the header, the detail lines and the Sanad records change together
 * or not at all. Upsert writes the header first because the GBankTransID it returns keys every
 * later write. Both write paths tag Sanads with operation kind 117, which is how Delete and a
 * later Upsert find the Sanads an earlier save produced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JalnovoAccModel;
using JalnovoAccData;

namespace ZalnoNix
{
    [DataObject]
    public class BankTransBLL
    {

        public BankTransBLL()
        {
        }

        /// <summary>
        /// Returns the header id from BankTransDAL.Upsert, which is also written back onto
        /// BankTrans and onto every detail line. A failure at any step rolls back the transaction
        /// and rethrows the original exception.
        /// </summary>
        public Guid Upsert(BankTransModel BankTrans, string DatabaseName = "")
        {
            System.Data.SqlClient.SqlConnection SqlConn = DorsanexConnectionManager.GetConnection(DatabaseName);
            System.Data.SqlClient.SqlTransaction SqlTran = SqlConn.BeginTransaction();

            try
            {
                BankTrans.GBankTransID = BankTransDAL.Upsert(BankTrans, SqlConn, SqlTran, DatabaseName);
                // Details are deleted and reinserted rather than matched, so lines dropped from
                // LstBankTransDetail disappear and the list as passed becomes the full set.
                BankTransDetailDAL.DeleteByBankTransID(BankTrans.GBankTransID, SqlConn, SqlTran, DatabaseName);
                foreach (var item in BankTrans.LstBankTransDetail)
                {
                    // Turning null into an empty string matters beyond storage: the Sanad loop
                    // below calls Description.Trim(), which would throw on null.
                    if (item.Description == null) item.Description = "";
                    item.GBankTransID = BankTrans.GBankTransID;
                    BankTransDetailDAL.Insert(item, SqlConn, SqlTran, DatabaseName);
                }

                // The account row supplies the bank-side GBankID and sub-detail ids used on the
                // first Sanadrad of every Sanad.
                AccountNoModel acc = AccountNoDAL.Select(BankTrans.GAccountID, SqlConn, SqlTran, DatabaseName);
                // Removes the Sanads a previous save created for this transaction before new ones
                // are built, so saving again does not duplicate them.
                SanadData.DeleteByGOperId(BankTrans.GBankTransID, 117, BankTrans.BankTransUpdatedBy, SqlConn, SqlTran, DatabaseName);

                foreach (var item in BankTrans.LstBankTransDetail)
                {
                    SanadModel Sanad = new SanadModel();
                    Sanad.GSanadID = default(Guid);
                    Sanad.SanadNo = "";
                    Sanad.SanadDate = item.BankTransDate;
                    // A blank or whitespace-only description falls back to text built from
                    // AccountName and the header's BankTransDate.
                    if (item.Description.Trim().Length > 0)
                        Sanad.SanadDesc = item.Description;
                    else
                        Sanad.SanadDesc = "تراکنش بانک " + BankTrans.AccountName + " تاریخ " + BankTrans.BankTransDate;
                    Sanad.OperKind = 117;
                    Sanad.GOperID = BankTrans.GBankTransID;
                    Sanad.Status = "0";
                    Sanad.FinancialYear = BankTrans.FinancialYear;
                    Sanad.CreatedBy = BankTrans.BankTransCreatedBy;
                    Sanad.CreatedDate = BankTrans.BankTransCreatedDate;
                    Sanad.LastUpdatedBy = BankTrans.BankTransUpdatedBy;
                    if (BankTrans.BankTransUpdatedDate != null)
                        Sanad.LastUpdatedDate = BankTrans.BankTransUpdatedDate;
                    else
                        Sanad.LastUpdatedDate = string.Empty;
                    Sanad.OkBy = default(Guid);
                    Sanad.OkDate = "";

                    // The first row posts the line's Debit and Credit as given against the bank
                    // account taken from acc.
                    SanadradModel Sanadrad = new SanadradModel();
                    Sanadrad.GSanadID = Sanad.GSanadID;
                    Sanadrad.AccKind = 0;
                    Sanadrad.SerialId = 0;
                    Sanadrad.Description = Sanad.SanadDesc;
                    Sanadrad.ArticleTypeCode = item.ArticleTypeCode;
                    Sanadrad.GAccID = acc.GBankID;
                    Sanadrad.GSubDetailID = acc.GBankSubDetailID4;
                    Sanadrad.GSubDetailID5 = acc.GBankSubDetailID5;
                    Sanadrad.GSubDetailID6 = acc.GBankSubDetailID6;
                    Sanadrad.Debit = item.Debit;
                    Sanadrad.Credit = item.Credit;
                    Sanad.lstSanadrad.Add(Sanadrad);

                    Sanadrad = new SanadradModel();
                    Sanadrad.GSanadID = Sanad.GSanadID;
                    Sanadrad.Description = Sanad.SanadDesc;
                    Sanadrad.ArticleTypeCode = item.ArticleTypeCode;
                    Sanadrad.AccKind = 0;
                    Sanadrad.SerialId = 0;
                    Sanadrad.GAccID = item.GAccID;
                    Sanadrad.GSubDetailID = item.GSubDetailID;
                    Sanadrad.GSubDetailID5 = item.GSubDetailID5;
                    Sanadrad.GSubDetailID6 = item.GSubDetailID6;
                    // Debit and Credit are swapped on the counter row, so each Sanad balances: a
                    // line with Debit 500 and Credit 0 gives the bank row a debit of 500 and this
                    // row a credit of 500.
                    Sanadrad.Debit = item.Credit;
                    Sanadrad.Credit = item.Debit;
                    Sanadrad.GCurrencyTypeID = default(Guid);
                    Sanadrad.CurrencyPrice = 0;
                    Sanadrad.CurrencyRate = 0;
                    Sanad.lstSanadrad.Add(Sanadrad);

                    // Every Sanad is inserted inside the same transaction, so a failing insert
                    // also undoes the header and detail writes above.
                    Sanad.GSanadID = SanadData.Insert(Sanad, SqlConn, SqlTran, DatabaseName);
                }

                SqlTran.Commit();
                // After commit, CloseConnection is handed null instead of the finished
                // transaction; the failure path does the same after Rollback.
                SqlTran = null;

                DorsanexConnectionManager.CloseConnection(SqlConn, SqlTran);
            }
            catch
            {
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlConn, SqlTran);

                throw;
            }
            return BankTrans.GBankTransID;
        }

        /// <summary>
        /// Null input returns null. Otherwise only GBankTransID of the argument is used, and a
        /// freshly loaded header with its detail list replaces it.
        /// </summary>
        public BankTransModel Select(BankTransModel BankTrans, string DatabaseName = "")
        {
            if (BankTrans != null)
            {
                BankTrans = BankTransDAL.Select(BankTrans.GBankTransID, DatabaseName: DatabaseName);
                BankTrans.LstBankTransDetail = BankTransDetailDAL.SelectByBankTransId(BankTrans.GBankTransID, DatabaseName: DatabaseName);
            }
            return BankTrans;
        }

        public List<BankTransModel> SelectAll(int FinancialYear, Guid GuCode, string DatabaseName = "")
        {
            return BankTransDAL.SelectAll(FinancialYear, GuCode, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// Deletes the detail lines, the header and the kind-117 Sanads of one transaction inside a
        /// single database transaction. GuCode is passed to SanadData.DeleteByGOperId in the place
        /// where Upsert passes BankTransUpdatedBy.
        /// </summary>
        public void Delete(BankTransModel BankTransM, Guid GuCode, string DatabaseName = "")
        {
            System.Data.SqlClient.SqlConnection SqlConn = DorsanexConnectionManager.GetConnection(DatabaseName);
            System.Data.SqlClient.SqlTransaction SqlTran = SqlConn.BeginTransaction();

            try
            {
                BankTransDetailDAL.DeleteByBankTransID(BankTransM.GBankTransID, SqlConn, SqlTran, DatabaseName);
                BankTransDAL.Delete(BankTransM.GBankTransID, SqlConn, SqlTran, DatabaseName);
                SanadData.DeleteByGOperId(BankTransM.GBankTransID, 117, GuCode, SqlConn, SqlTran, DatabaseName);

                SqlTran.Commit();
                SqlTran = null;

                DorsanexConnectionManager.CloseConnection(SqlConn, SqlTran);
            }
            catch
            {
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlConn, SqlTran);

                throw;
            }
        }

        public string GetBankTransAtfNo(string DatabaseName = "")
        {
            return BankTransDAL.GetBankTransAtfNo(DatabaseName: DatabaseName);
        }
    }
}
