/*
 * Records a check moved from bank to cash box, with its accounting voucher, and also edits or
 * removes that record. Each write uses one SqlConnection and SqlTransaction, shared by every
 * data-layer call it makes. Insert and Update save the transfer row and mark the check collected
 * through CheckDetailDAL. They then fill the model's SanadM header and append two rows for the
 * check price, cash debited and bank credited, before SanadData writes the voucher. Delete undoes
 * these steps, and any exception rolls everything back, closes the connection and is rethrown.
 */
using System;
using System.Collections.Generic;
using JalnovoAccModel;
using JalnovoAccData;
using System.Data.SqlClient;
using DORSANEX.CommonLibrary;
using System.ComponentModel;

namespace ZalnoNix
{
    /// <summary>
    /// BankToCashChkpBLL کلاس
    /// </summary>

    [System.ComponentModel.DataObject()]
    public class BankToCashChkpBLL
    {
        /// <summary>
        /// اضافه کردن
        /// </summary>
        /// <param name="banktocashchkpModel">شیء ورودی</param>
        /// <returns>برگشت شناسه درج شده</returns>
        public Guid Insert(BankToCashChkpModel banktocashchkpModel, Byte AccKind_Cash, Byte AccKind_Bank, string DatabaseName = "")
        {
            // Stays Guid.Empty until the transfer row is inserted. It is returned only after the
            // commit succeeds, because any failure is rethrown instead.
            Guid InsetedObjId = Guid.Empty;
            SqlConnection mySqlConnection = DorsanexConnectionManager.GetConnection(DatabaseName);
            // Every DAL and SanadData call below receives this same connection and transaction, so
            // the transfer row, the check status and the voucher commit or roll back together.
            SqlTransaction myTransaction = mySqlConnection.BeginTransaction();

            try
            {
                InsetedObjId = BankToCashChkpDAL.Insert(banktocashchkpModel.BankToCashDate, banktocashchkpModel.GSerialID, banktocashchkpModel.Description,
                    banktocashchkpModel.GCashID, banktocashchkpModel.GCompanyID, mySqlConnection, myTransaction, DatabaseName);
                // The new id is written back into the model because the voucher header below uses
                // it as GOperID, which links the voucher to this transfer.
                banktocashchkpModel.GBankToCashID = InsetedObjId;

                // وصول چک
                CheckDetailModel checkDetail = new CheckDetailModel();
                // The check detail is built only from the transfer model. VosuleCheckForVariz then
                // marks the check identified by GSerialID as collected, using these values and the
                // operation kind.
                checkDetail.GSerialId = banktocashchkpModel.GSerialID;
                checkDetail.CheckPrice = banktocashchkpModel.CheckPrice;
                checkDetail.CheckFor = banktocashchkpModel.CheckFor;
                checkDetail.CheckSubject = banktocashchkpModel.CheckSubject;
                checkDetail.CheckDate = banktocashchkpModel.CheckDate;
                checkDetail.CheckStatus = banktocashchkpModel.CheckStatus;
                checkDetail.OperKind = (byte)banktocashchkpModel.OperKind;
                CheckDetailDAL.VosuleCheckForVariz(checkDetail, mySqlConnection, myTransaction, DatabaseName);

                //------------------------
                // ایجاد سند حسابداری
                //------------------------
                banktocashchkpModel.SanadM.GSanadID = Guid.Empty;
                // A new voucher starts with an empty number and Status "0". Update instead keeps
                // the stored SanadNo and GSanadID.
                banktocashchkpModel.SanadM.SanadNo = "";
                banktocashchkpModel.SanadM.SanadDate = banktocashchkpModel.BankToCashDate;
                banktocashchkpModel.SanadM.SanadDesc = banktocashchkpModel.Description;
                // OperKind is converted through its text form, so a value above 255 or below 0
                // throws an OverflowException and rolls back the transfer and check writes already
                // made.
                banktocashchkpModel.SanadM.OperKind = byte.Parse(banktocashchkpModel.OperKind.ToString());
                banktocashchkpModel.SanadM.GOperID = banktocashchkpModel.GBankToCashID;
                banktocashchkpModel.SanadM.Status = "0";

                // حساب صندوق
                SanadradModel sanadradModelModel = new SanadradModel();
                // Each row copies the header's GSanadID at the moment it is built, so in Insert
                // both rows carry Guid.Empty.
                sanadradModelModel.GSanadID = banktocashchkpModel.SanadM.GSanadID;
                // Cash debit and bank credit both equal CheckPrice, which keeps the voucher
                // balanced. For example, a CheckPrice of 2500000 gives Debit 2500000 on the cash
                // row and Credit 2500000 on the bank row. The value goes through its string form,
                // so text that does not parse as decimal throws.
                sanadradModelModel.Debit = decimal.Parse(banktocashchkpModel.CheckPrice.ToString());
                sanadradModelModel.Credit = decimal.Zero;
                sanadradModelModel.GAccID = banktocashchkpModel.CashM.GAccID;
                sanadradModelModel.AccKind = AccKind_Cash;
                // Only the cash row carries the model's SerialID; the bank row below is given 0.
                sanadradModelModel.SerialId = banktocashchkpModel.SerialID;
                sanadradModelModel.Description = banktocashchkpModel.Description;
                // Cash-side subdetail ids come from CashM's tafzil fields. The bank row takes its
                // ids from GBankSubDetailID4, 5 and 6 instead.
                sanadradModelModel.GSubDetailID = banktocashchkpModel.CashM.GTafzilID;
                sanadradModelModel.GSubDetailID5 = banktocashchkpModel.CashM.GTafzilID5;
                sanadradModelModel.GSubDetailID6 = banktocashchkpModel.CashM.GTafzilID6;
                // Currency type, price and rate are zeroed on both rows, so no currency amount is
                // stored with this voucher.
                sanadradModelModel.GCurrencyTypeID = Guid.Empty;
                sanadradModelModel.CurrencyPrice = decimal.Zero;
                sanadradModelModel.CurrencyRate = decimal.Zero;
                // Rows are appended to lstSanadrad as it was passed in, so anything the list
                // already holds is written together with these two rows.
                banktocashchkpModel.SanadM.lstSanadrad.Add(sanadradModelModel);

                // حساب بانک
                sanadradModelModel = new SanadradModel();
                sanadradModelModel.GSanadID = banktocashchkpModel.SanadM.GSanadID;
                sanadradModelModel.Debit = decimal.Zero;
                sanadradModelModel.Credit = decimal.Parse(banktocashchkpModel.CheckPrice.ToString());
                sanadradModelModel.GAccID = banktocashchkpModel.GBankID;
                sanadradModelModel.AccKind = AccKind_Bank;
                sanadradModelModel.SerialId = 0;
                sanadradModelModel.Description = banktocashchkpModel.Description;
                sanadradModelModel.GSubDetailID = banktocashchkpModel.GBankSubDetailID4;
                sanadradModelModel.GSubDetailID5 = banktocashchkpModel.GBankSubDetailID5;
                sanadradModelModel.GSubDetailID6 = banktocashchkpModel.GBankSubDetailID6;
                sanadradModelModel.GCurrencyTypeID = Guid.Empty;
                sanadradModelModel.CurrencyPrice = decimal.Zero;
                sanadradModelModel.CurrencyRate = decimal.Zero;
                banktocashchkpModel.SanadM.lstSanadrad.Add(sanadradModelModel);

                // The credit check runs only when AHelper.SystemType is Artina, with FromDarFirst.
                // It comes before SanadData.Insert, so any exception it raises also rolls back the
                // transfer row and check status.
                if (AHelper.SystemType == DORSANEX.CommonLibrary.Aplus.Artina)
                    SanadData.CheckCredSanad(banktocashchkpModel.SanadM, (byte)FormConstant.SanadRadif.FromDarFirst, mySqlConnection, myTransaction, DatabaseName);

                // Writes the header and its collected rows in the shared transaction; this is the
                // last step before commit.
                SanadData.Insert(banktocashchkpModel.SanadM, mySqlConnection, myTransaction, DatabaseName);

                myTransaction.Commit();
                // The reference is cleared after Commit, so CloseConnection receives null rather
                // than the finished transaction.
                myTransaction = null;
                DorsanexConnectionManager.CloseConnection(mySqlConnection, myTransaction);
            }
            catch
            {
                // Rolls back whatever part of the transfer, check collection and voucher was
                // written. The bare throw keeps the original exception and stack trace.
                myTransaction.Rollback();
                myTransaction = null;
                DorsanexConnectionManager.CloseConnection(mySqlConnection, myTransaction);
                throw;
            }
            return InsetedObjId;
        }

        /// <summary>
        /// Reverses the old check's collection first, using OldBankToCashChkpM.GSerialID, and only
        /// then collects the check named in the new model. A changed serial therefore releases the
        /// previous check. An unchanged serial is reversed and collected again with the edited
        /// values.
        /// </summary>
        public void Update(BankToCashChkpModel BankToCashChkp, BankToCashChkpModel OldBankToCashChkpM, Byte AccKind_Cash, Byte AccKind_Bank, string DatabaseName = "")
        {
            SqlConnection mySqlConnection = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction myTransaction = mySqlConnection.BeginTransaction();

            try
            {
                // برگشت وصول چک قبلی
                CheckDetailDAL.ReturnVosuleCheckForVariz(OldBankToCashChkpM.GSerialID, mySqlConnection, myTransaction, DatabaseName);

                BankToCashChkpDAL.Update(BankToCashChkp.GBankToCashID, BankToCashChkp.BankToCashDate, BankToCashChkp.GSerialID, BankToCashChkp.Description,
                    BankToCashChkp.GCashID, mySqlConnection, myTransaction, DatabaseName);

                // وصول چک
                CheckDetailModel checkDetail = new CheckDetailModel();
                checkDetail.GSerialId = BankToCashChkp.GSerialID;
                checkDetail.CheckPrice = BankToCashChkp.CheckPrice;
                checkDetail.CheckFor = BankToCashChkp.CheckFor;
                checkDetail.CheckSubject = BankToCashChkp.CheckSubject;
                checkDetail.CheckDate = BankToCashChkp.CheckDate;
                checkDetail.CheckStatus = BankToCashChkp.CheckStatus;
                checkDetail.OperKind = (byte)BankToCashChkp.OperKind;
                CheckDetailDAL.VosuleCheckForVariz(checkDetail, mySqlConnection, myTransaction, DatabaseName);

                //------------------------
                // ایجاد سند حسابداری
                //------------------------
                SanadradData.DeleteBySanadID(BankToCashChkp.GSanadID, mySqlConnection, myTransaction, DatabaseName);
                // Keeps the stored voucher id and number. DeleteBySanadID just above has already
                // removed every earlier row of this voucher, so SanadData.Insert writes only the
                // two rows rebuilt here.
                BankToCashChkp.SanadM.GSanadID = BankToCashChkp.GSanadID;
                BankToCashChkp.SanadM.SanadNo = BankToCashChkp.SanadNo;
                BankToCashChkp.SanadM.SanadDate = BankToCashChkp.BankToCashDate;
                BankToCashChkp.SanadM.SanadDesc = BankToCashChkp.Description;
                BankToCashChkp.SanadM.OperKind = byte.Parse(BankToCashChkp.OperKind.ToString());
                BankToCashChkp.SanadM.GOperID = BankToCashChkp.GBankToCashID;
                BankToCashChkp.SanadM.Status = "0";

                // حساب صندوق
                SanadradModel sanadradModelModel = new SanadradModel();
                sanadradModelModel.GSanadID = BankToCashChkp.SanadM.GSanadID;
                // Same balanced pair as in Insert: cash debited and bank credited by CheckPrice.
                sanadradModelModel.Debit = decimal.Parse(BankToCashChkp.CheckPrice.ToString());
                sanadradModelModel.Credit = decimal.Zero;
                sanadradModelModel.GAccID = BankToCashChkp.CashM.GAccID;
                sanadradModelModel.AccKind = AccKind_Cash;
                sanadradModelModel.SerialId = BankToCashChkp.SerialID;
                sanadradModelModel.Description = BankToCashChkp.Description;
                sanadradModelModel.GSubDetailID = BankToCashChkp.CashM.GTafzilID;
                sanadradModelModel.GSubDetailID5 = BankToCashChkp.CashM.GTafzilID5;
                sanadradModelModel.GSubDetailID6 = BankToCashChkp.CashM.GTafzilID6;
                sanadradModelModel.GCurrencyTypeID = Guid.Empty;
                sanadradModelModel.CurrencyPrice = decimal.Zero;
                sanadradModelModel.CurrencyRate = decimal.Zero;
                BankToCashChkp.SanadM.lstSanadrad.Add(sanadradModelModel);

                // حساب بانک
                sanadradModelModel = new SanadradModel();
                sanadradModelModel.GSanadID = BankToCashChkp.SanadM.GSanadID;
                sanadradModelModel.Debit = decimal.Zero;
                sanadradModelModel.Credit = decimal.Parse(BankToCashChkp.CheckPrice.ToString());
                sanadradModelModel.GAccID = BankToCashChkp.GBankID;
                sanadradModelModel.AccKind = AccKind_Bank;
                sanadradModelModel.SerialId = 0;
                sanadradModelModel.Description = BankToCashChkp.Description;
                sanadradModelModel.GSubDetailID = BankToCashChkp.GBankSubDetailID4;
                sanadradModelModel.GSubDetailID5 = BankToCashChkp.GBankSubDetailID5;
                sanadradModelModel.GSubDetailID6 = BankToCashChkp.GBankSubDetailID6;
                sanadradModelModel.GCurrencyTypeID = Guid.Empty;
                sanadradModelModel.CurrencyPrice = decimal.Zero;
                sanadradModelModel.CurrencyRate = decimal.Zero;
                BankToCashChkp.SanadM.lstSanadrad.Add(sanadradModelModel);

                // Same credit check as Insert, run against the rebuilt header and rows before they
                // are written.
                if (AHelper.SystemType == DORSANEX.CommonLibrary.Aplus.Artina)
                    SanadData.CheckCredSanad(BankToCashChkp.SanadM, (byte)FormConstant.SanadRadif.FromDarFirst, mySqlConnection, myTransaction, DatabaseName);

                SanadData.Insert(BankToCashChkp.SanadM, mySqlConnection, myTransaction, DatabaseName);

                // Commit makes the reversal, the updated transfer row, the re-collection and the
                // rewritten voucher visible together.
                myTransaction.Commit();
                myTransaction = null;
                DorsanexConnectionManager.CloseConnection(mySqlConnection, myTransaction);
            }
            catch
            {
                myTransaction.Rollback();
                myTransaction = null;
                DorsanexConnectionManager.CloseConnection(mySqlConnection, myTransaction);
                throw;
            }
        }

        /// <summary>
        /// Removes the voucher rows, then the voucher header together with GuCode, then the
        /// transfer row. Last, it reverses the check collection, all inside one transaction.
        /// </summary>
        public void Delete(BankToCashChkpModel BankToCashChkp, Guid GuCode, string DatabaseName = "")
        {
            SqlConnection mySqlConnection = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction myTransaction = mySqlConnection.BeginTransaction();
            try
            {
                // Unlike Insert and Update, this check receives the voucher id and transfer date
                // with FromDarLast, not the model's row list.
                if (AHelper.SystemType == DORSANEX.CommonLibrary.Aplus.Artina)
                    SanadData.CheckCredSanad(BankToCashChkp.GSanadID, BankToCashChkp.BankToCashDate,
                        (byte)FormConstant.SanadRadif.FromDarLast, mySqlConnection, myTransaction, DatabaseName);

                // حذف سند
                SanadradData.DeleteBySanadID(BankToCashChkp.GSanadID, mySqlConnection, myTransaction, DatabaseName);
                SanadData.Delete(BankToCashChkp.GSanadID, GuCode, mySqlConnection, myTransaction, DatabaseName);

                // حذف انتقال
                BankToCashChkpDAL.Delete(BankToCashChkp.GBankToCashID, mySqlConnection, myTransaction, DatabaseName);

                // برگشت وصول چک
                CheckDetailDAL.ReturnVosuleCheckForVariz(BankToCashChkp.GSerialID, mySqlConnection, myTransaction, DatabaseName);

                myTransaction.Commit();
                myTransaction = null;
                DorsanexConnectionManager.CloseConnection(mySqlConnection, myTransaction);
            }
            catch
            {
                myTransaction.Rollback();
                myTransaction = null;
                DorsanexConnectionManager.CloseConnection(mySqlConnection, myTransaction);
                throw;
            }
        }

        /// <summary>
        /// گرفتن همه 
        /// </summary>
        /// <returns>برگشت فهرست همه</returns>
        public List<BankToCashChkpModel> SelectAll(int FinancialYear, string DatabaseName = "")
        {
            // Passes null for the connection and transaction, so the read runs outside any
            // transaction and leaves connection handling to BankToCashChkpDAL. Results are limited
            // by FinancialYear.
            return BankToCashChkpDAL.SelectAll(FinancialYear, null, null, DatabaseName);
        }

        /// <summary>
        /// گرفتن با کلید 
        /// </summary>
        /// <returns>برگشت شیء با مشخصات داده شده</returns>
        public BankToCashChkpModel Select(Guid GBankToCashID, string DatabaseName = "")
        {
            // Looks up a single transfer by GBankToCashID, also without a shared transaction.
            return BankToCashChkpDAL.Select(GBankToCashID, null, null, DatabaseName);
        }
    }
}
