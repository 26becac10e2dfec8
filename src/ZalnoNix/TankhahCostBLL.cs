/*
 * Saves, edits, loads and deletes a TankhahCost header with its detail rows, keeping the linked
 * receipt-stock statuses and an optional Sanad in step. Each write method takes a connection from
 * DorsanexConnectionManager and runs every DAL call on one SqlTransaction. It then commits and
 * closes, or on any exception rolls back, closes and rethrows, so a failed step leaves none of the
 * other writes behind. Insert and Update first store the details and take ReceiptStockPrice back
 * from ReceiptStockDAL.UpdateStatus, and only then does GetSanadInfo build the Sanad from those
 * details, so that order must hold. Read methods pass null for connection and transaction.
 */
using System;
using System.Collections.Generic;
using JalnovoAccModel;
using JalnovoAccData;
using System.ComponentModel;
using System.Data.SqlClient;
using DORSANEX.CommonLibrary;
using Inventory.Data;

namespace ZalnoNix
{
    [DataObject]
    public class TankhahCostBLL
    {
        public TankhahCostBLL()
        {
        }

        #region Method

        /// <summary>
        /// Returns the new header ID; with SaveSanad true it also builds a Sanad and links its ID
        /// to the header, all in one transaction. lstTankhahCostDetail must not be null, since the
        /// foreach would throw and roll everything back.
        /// </summary>
        public Guid Insert(TankhahCostModel TankhahCost, bool SaveSanad, string DatabaseName = "")
        {
            Guid Result = new Guid();
            SqlConnection Connection = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction Transaction = Connection.BeginTransaction();
            // One timestamp is taken so every detail row of this save gets the same CreatedDate.
            DateTime CreateDate = DateTime.Now;
            try
            {
                Result = TankhahCostDAL.Insert(TankhahCost, Connection, Transaction, DatabaseName);
                // Written back because GetSanadInfo copies GTankhahCostID into the Sanad's
                // GOperID.
                TankhahCost.GTankhahCostID = Result;
                foreach (TankhahCostDetailModel TankhahCostDetail in TankhahCost.lstTankhahCostDetail)
                {
                    // Null text fields are stored as empty strings.
                    if (TankhahCostDetail.FactorNo == null)
                        TankhahCostDetail.FactorNo = "";
                    if (TankhahCostDetail.Description == null)
                        TankhahCostDetail.Description = "";
                    if (TankhahCostDetail.ModirDesc == null)
                        TankhahCostDetail.ModirDesc = "";
                    TankhahCostDetail.GTankhahCostID = Result;
                    TankhahCostDetail.CreatedBy = TankhahCost.CreatedBy;

                    TankhahCostDetail.CreatedDate = CreateDate;
                    TankhahCostDetailDAL.Insert(TankhahCostDetail, Connection, Transaction, DatabaseName);
                    // Sets the receipt to status 8 and keeps the price UpdateStatus returns;
                    // GetSanadInfo uses that price for type-code-2 details that have a customer
                    // account.
                    TankhahCostDetail.ReceiptStockPrice = ReceiptStockDAL.UpdateStatus(TankhahCostDetail.GReceiptStockID, 8, false, Connection, Transaction, DatabaseName);
                }

                if (SaveSanad)
                {
                    SanadModel Sanad = GetSanadInfo(TankhahCost);
                    // CheckCredSanad runs only for the Accounting system type, and before
                    // SanadData.Insert, so anything it throws rolls back the header and details
                    // too.
                    if (AHelper.SystemType == Aplus.Accounting)
                        SanadData.CheckCredSanad(Sanad, (byte)FormConstant.SanadRadif.FromDarFirst, Connection, Transaction, DatabaseName);
                    // The ID returned by SanadData.Insert replaces the one GetSanadInfo set and is
                    // then stored on the header.
                    Sanad.GSanadID = SanadData.Insert(Sanad, Connection, Transaction, DatabaseName);
                    TankhahCostDAL.UpdateSanadID(Result, Sanad.GSanadID, Connection, Transaction, DatabaseName);
                }
                Transaction.Commit();
                Transaction = null;
                // The transaction is already committed, so null is passed instead of it.
                DorsanexConnectionManager.CloseConnection(Connection, Transaction);
            }
            catch (Exception)
            {
                // Undoes header, details, receipt statuses and Sanad together; throw without an
                // argument keeps the original stack trace.
                Transaction.Rollback();
                Transaction = null;
                DorsanexConnectionManager.CloseConnection(Connection, Transaction);
                throw;
            }
            return Result;
        }

        /// <summary>
        /// Rewrites the header, replaces every stored detail and then rebuilds the Sanad when
        /// SaveSanad is true or removes it and unlinks the header when false.
        /// </summary>
        public void Update(TankhahCostModel TankhahCost, bool SaveSanad, string DatabaseName = "")
        {
            SqlConnection Connection = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction Transaction = Connection.BeginTransaction();
            try
            {

                TankhahCostDAL.Update(TankhahCost, Connection, Transaction, DatabaseName);
                //در ویرایش ابتدا تمام آیتمها برگشت داده میشوند
                List<TankhahCostDetailModel> Tkds = TankhahCostDetailDAL.SelectByTankhahCostId(TankhahCost.GTankhahCostID, Connection, Transaction, DatabaseName);
                //ریست کردن وضعیت کالای رسید شده
                foreach (TankhahCostDetailModel item in Tkds)
                {

                    // IsReturn stays true only when the stored receipt appears in none of the new
                    // details. Example: stored receipts A and B, new list A and C; A is reset with
                    // false, B with true, and C gets status 8 in the reinsert loop below.
                    bool IsReturn = true;
                    foreach (TankhahCostDetailModel item1 in TankhahCost.lstTankhahCostDetail)
                    {
                        if (item1.GReceiptStockID == item.GReceiptStockID)
                        {
                            IsReturn = false;
                            break;
                        }
                    }
                    ReceiptStockDAL.UpdateStatus(item.GReceiptStockID, 1, IsReturn, Connection, Transaction, "");
                }
                // All details and the existing Sanad rows are removed before reinsertion, so the
                // rows GetSanadInfo builds are not added beside the old ones.
                TankhahCostDetailDAL.DeleteByTankhahCostID(TankhahCost.GTankhahCostID, Connection, Transaction, DatabaseName);
                SanadradData.DeleteBySanadID(TankhahCost.GSanadId, Connection, Transaction, DatabaseName);
                DateTime CreateDate = DateTime.Now;
                foreach (TankhahCostDetailModel item in TankhahCost.lstTankhahCostDetail)
                {
                    if (item.FactorNo == null)
                        item.FactorNo = "";
                    if (item.Description == null)
                        item.Description = "";
                    if (item.ModirDesc == null)
                        item.ModirDesc = "";
                    item.GTankhahCostID = TankhahCost.GTankhahCostID;
                    item.CreatedBy = TankhahCost.CreatedBy;

                    item.CreatedDate = CreateDate;
                    TankhahCostDetailDAL.Insert(item, Connection, Transaction, DatabaseName);
                    // Same status 8 and price capture as in Insert, needed before GetSanadInfo
                    // reads ReceiptStockPrice.
                    item.ReceiptStockPrice = ReceiptStockDAL.UpdateStatus(item.GReceiptStockID, 8, false, Connection, Transaction, "");
                }
                if (SaveSanad)
                {
                    // When the header already has a GSanadId, GetSanadInfo reuses that ID and
                    // SanadNo.
                    SanadModel Sanad = GetSanadInfo(TankhahCost);
                    if (AHelper.SystemType == Aplus.Accounting)
                        SanadData.CheckCredSanad(Sanad, (byte)FormConstant.SanadRadif.FromDarFirst, Connection, Transaction, DatabaseName);
                    Sanad.GSanadID = SanadData.Insert(Sanad, Connection, Transaction, DatabaseName);

                    TankhahCostDAL.UpdateSanadID(TankhahCost.GTankhahCostID, Sanad.GSanadID, Connection, Transaction, DatabaseName);
                }
                else
                {
                    // Without SaveSanad the linked Sanad is checked, deleted with LastUpdatedBy,
                    // and the header link reset to Guid.Empty.
                    if (AHelper.SystemType == Aplus.Accounting)
                        SanadData.CheckCredSanad(TankhahCost.GSanadId, TankhahCost.CreateDate, (byte)FormConstant.SanadRadif.FromDarLast, Connection, Transaction, DatabaseName);
                    SanadData.Delete(TankhahCost.GSanadId, TankhahCost.LastUpdatedBy, Connection, Transaction, DatabaseName);
                    TankhahCostDAL.UpdateSanadID(TankhahCost.GTankhahCostID, new Guid(), Connection, Transaction, DatabaseName);
                }
                Transaction.Commit();
                Transaction = null;
                DorsanexConnectionManager.CloseConnection(Connection, Transaction);
            }
            catch (Exception)
            {
                Transaction.Rollback();
                Transaction = null;
                DorsanexConnectionManager.CloseConnection(Connection, Transaction);
                throw;
            }
        }

        /// <summary>
        /// تابع تبدیل هزینه تنخواه به یک سند حسابداری
        /// </summary>
        /// <param name="TankhahCost"></param>
        /// <returns></returns>
        private SanadModel GetSanadInfo(TankhahCostModel TankhahCost)
        {
            // Builds the Sanad in memory only; nothing here touches the database.
            SanadModel Result = new SanadModel();

            // اطلاعات سند
            if (TankhahCost.GSanadId != new Guid())
            {
                Result.GSanadID = TankhahCost.GSanadId;
                Result.SanadNo = TankhahCost.SanadNo;
            }
            else
            {
                Result.GSanadID = new Guid();
                Result.SanadNo = "";
            }
            Result.SanadDate = TankhahCost.CreateDate;
            // CreateDate is concatenated with its default string form.
            Result.SanadDesc = "هزینه تنخواه " + TankhahCost.TankhahName + " شماره " + TankhahCost.TankhahCostNo + " تاریخ " + TankhahCost.CreateDate + " شرح " + TankhahCost.TankhahDesc;
            Result.OperKind = 102;
            Result.GOperID = TankhahCost.GTankhahCostID;
            Result.Status = "0";
            Result.FinancialYear = TankhahCost.FinancialYear;
            Result.CreatedBy = TankhahCost.CreatedBy;
            Result.CreatedDate = TankhahCost.CreatedDate;
            Result.LastUpdatedBy = TankhahCost.LastUpdatedBy;
            // A null LastUpdatedDate, and below a null OkDate, become empty strings.
            if (TankhahCost.LastUpdatedDate != null)
                Result.LastUpdatedDate = TankhahCost.LastUpdatedDate;
            else
                Result.LastUpdatedDate = string.Empty;
            Result.OkBy = TankhahCost.OkBy;
            Result.OkDate = TankhahCost.OkDate;
            if (Result.OkDate == null)
                Result.OkDate = "";

            // هزینه های تنخواه
            decimal CredTotal = 0;
            List<SanadradModel> SanadradLst = new List<SanadradModel>();
            // One debit row per detail on its own GAccID, carrying its tafzil, currency and VAT
            // fields.
            foreach (TankhahCostDetailModel TankhahCostDetail in TankhahCost.lstTankhahCostDetail)
            {
                decimal Price = TankhahCostDetail.Price;
                // Type-code-2 details with a customer account use the receipt price captured
                // during save instead of Price.
                if (TankhahCostDetail.GCustAccId != new Guid() && TankhahCostDetail.TankhahCostTypeCode == 2)
                    Price = TankhahCostDetail.ReceiptStockPrice;
                SanadradModel Sanadrad = new SanadradModel();
                Sanadrad.GSanadID = Result.GSanadID;
                Sanadrad.GAccID = TankhahCostDetail.GAccID;
                Sanadrad.Debit = Price;
                Sanadrad.Credit = 0;
                Sanadrad.AccKind = 0;
                Sanadrad.Description = TankhahCostDetail.Description;
                Sanadrad.SerialId = 0;
                Sanadrad.GSubDetailID = TankhahCostDetail.GSubDetailID;
                Sanadrad.GSubDetailID5 = TankhahCostDetail.GSubDetailID5;
                Sanadrad.GSubDetailID6 = TankhahCostDetail.GSubDetailID6;
                Sanadrad.GCurrencyTypeID = TankhahCostDetail.GCurrencyTypeID;
                Sanadrad.CurrencyPrice = TankhahCostDetail.CurrencyPrice;
                Sanadrad.CurrencyRate = TankhahCostDetail.CurrencyRate;
                Sanadrad.VatKind = TankhahCostDetail.VatKind;
                Sanadrad.MashmolKind = TankhahCostDetail.MashmolKind;
                Sanadrad.GSubDetailIDVAT = TankhahCostDetail.GSubDetailIDVAT;
                // CredTotal sums only the debits of this loop, for the summary credit row below.
                CredTotal += Price;
                Result.lstSanadrad.Add(Sanadrad);
                // With IsDetail each debit gets its own equal credit row on the Tankhah account,
                // with currency cleared.
                if (TankhahCost.IsDetail)
                {
                    Sanadrad = new SanadradModel();
                    Sanadrad.GSanadID = Result.GSanadID;
                    Sanadrad.GAccID = TankhahCost.Tankhah.GAccID;
                    Sanadrad.GSubDetailID = TankhahCost.Tankhah.GTafzilID;
                    Sanadrad.GSubDetailID5 = TankhahCost.Tankhah.GTafzilID5;
                    Sanadrad.GSubDetailID6 = TankhahCost.Tankhah.GTafzilID6;
                    Sanadrad.Debit = 0;
                    Sanadrad.Credit = Price;
                    Sanadrad.AccKind = 0;
                    Sanadrad.Description = TankhahCostDetail.Description;
                    Sanadrad.SerialId = 0;
                    Sanadrad.GCurrencyTypeID = new Guid();
                    Sanadrad.CurrencyPrice = 0;
                    Sanadrad.CurrencyRate = 0;
                    Result.lstSanadrad.Add(Sanadrad);
                }
            }

            // Adds rows only for details with a non-empty GCustAccId and type code 1 or 2 or
            // lower: a debit and a credit of the same amount on the customer account, which net to
            // zero. Example: a type-2 detail with ReceiptStockPrice 80 gives debit 80 and credit
            // 80 there.
            foreach (TankhahCostDetailModel TankhahCostDetail in TankhahCost.lstTankhahCostDetail)
            {
                if (TankhahCostDetail.GCustAccId == new Guid() || TankhahCostDetail.TankhahCostTypeCode > 2)
                    continue;
                decimal Price1 = TankhahCostDetail.Price;
                if (TankhahCostDetail.TankhahCostTypeCode == 2)
                    Price1 = TankhahCostDetail.ReceiptStockPrice;
                SanadradModel Sanadrad = new SanadradModel();
                Sanadrad.GSanadID = Result.GSanadID;
                Sanadrad.Debit = Price1;
                Sanadrad.Credit = 0;
                Sanadrad.AccKind = 0;
                Sanadrad.Description = TankhahCostDetail.Description;
                Sanadrad.SerialId = 0;
                Sanadrad.GAccID = TankhahCostDetail.GCustAccId;
                Sanadrad.GSubDetailID = TankhahCostDetail.GCustSubDetailId4;
                Sanadrad.GSubDetailID5 = TankhahCostDetail.GCustSubDetailId5;
                Sanadrad.GSubDetailID6 = TankhahCostDetail.GCustSubDetailId6;
                Sanadrad.GCurrencyTypeID = TankhahCostDetail.GCurrencyTypeID;
                Sanadrad.CurrencyPrice = TankhahCostDetail.CurrencyPrice;
                Sanadrad.CurrencyRate = TankhahCostDetail.CurrencyRate;
                Sanadrad.VatKind = 0;
                Sanadrad.MashmolKind = 0;
                Sanadrad.GSubDetailIDVAT = new Guid();
                Result.lstSanadrad.Add(Sanadrad);

                Sanadrad = new SanadradModel();
                Sanadrad.GSanadID = Result.GSanadID;
                Sanadrad.Debit = 0;
                Sanadrad.Credit = Price1;
                Sanadrad.AccKind = 0;
                Sanadrad.Description = TankhahCostDetail.Description;
                Sanadrad.SerialId = 0;
                Sanadrad.GAccID = TankhahCostDetail.GCustAccId;
                Sanadrad.GSubDetailID = TankhahCostDetail.GCustSubDetailId4;
                Sanadrad.GSubDetailID5 = TankhahCostDetail.GCustSubDetailId5;
                Sanadrad.GSubDetailID6 = TankhahCostDetail.GCustSubDetailId6;
                Sanadrad.GCurrencyTypeID = TankhahCostDetail.GCurrencyTypeID;
                Sanadrad.CurrencyPrice = TankhahCostDetail.CurrencyPrice;
                Sanadrad.CurrencyRate = TankhahCostDetail.CurrencyRate;
                Sanadrad.VatKind = 0;
                Sanadrad.MashmolKind = 0;
                Sanadrad.GSubDetailIDVAT = new Guid();
                Result.lstSanadrad.Add(Sanadrad);
            }

            // Without IsDetail one credit row of CredTotal on the Tankhah account balances the
            // debits. Example: details of 100 and 50 give debit 100, debit 50, credit 150; with
            // IsDetail they give debit 100, credit 100, debit 50, credit 50. An empty detail list
            // still gives one credit row of 0.
            if (!TankhahCost.IsDetail)
            {
                string RowDesc = "اعلام هزینه های تنخواه " + TankhahCost.TankhahName + " شماره " + TankhahCost.TankhahCostNo + " تاریخ " + TankhahCost.CreateDate;
                // ایجاد سطر های بدهکاری و بستانکاری در سند 
                SanadradModel Sanadrad = new SanadradModel();
                Sanadrad.GSanadID = Result.GSanadID;
                Sanadrad.GAccID = TankhahCost.Tankhah.GAccID;
                Sanadrad.Debit = 0;
                Sanadrad.Credit = CredTotal;
                Sanadrad.AccKind = 0;
                Sanadrad.Description = RowDesc;
                Sanadrad.SerialId = 0;
                Sanadrad.GSubDetailID = TankhahCost.Tankhah.GTafzilID;
                Sanadrad.GSubDetailID5 = TankhahCost.Tankhah.GTafzilID5;
                Sanadrad.GSubDetailID6 = TankhahCost.Tankhah.GTafzilID6;
                Sanadrad.GCurrencyTypeID = new Guid();
                Sanadrad.CurrencyPrice = 0;
                Sanadrad.CurrencyRate = 0;
                Result.lstSanadrad.Add(Sanadrad);
            }
            return Result;
        }

        /// <summary>
        /// Returns null for null input; otherwise reloads header and details by GTankhahCostID and
        /// returns that new object, leaving the passed instance as it was.
        /// </summary>
        public TankhahCostModel Select(TankhahCostModel TankhahCost, string DatabaseName = "")
        {
            if (TankhahCost != null)
            {
                TankhahCost = TankhahCostDAL.Select(TankhahCost.GTankhahCostID, null, null, DatabaseName);
                TankhahCost.lstTankhahCostDetail = TankhahCostDetailDAL.SelectByTankhahCostId(TankhahCost.GTankhahCostID, null, null, DatabaseName);

            }

            return TankhahCost;
        }

        /// <summary>
        /// FinancialYear and GuCode are passed to the DAL unchanged as filters.
        /// </summary>
        public List<TankhahCostModel> SelectAll(int FinancialYear, Guid GuCode, string DatabaseName = "")
        {
            return TankhahCostDAL.SelectAll(FinancialYear, GuCode, null, null, DatabaseName);
        }
        public string SelectByID(Guid GTankhahCostID, string DatabaseName = "")
        {
            return TankhahCostDAL.SelectByID(GTankhahCostID, null, null, DatabaseName);
        }


        /// <summary>
        /// Deletes the header, its details and its Sanad in one transaction, first resetting any
        /// linked receipts to status 1.
        /// </summary>
        public void Delete(TankhahCostModel tankhahCostM, Guid GuCode, string DatabaseName = "")
        {
            SqlConnection Connection = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction Transaction = Connection.BeginTransaction();
            try
            {
                //بررسی وضعیت سند بودن سند در صورت قفل نبودن دوره مالی
                if (AHelper.SystemType == Aplus.Accounting)
                    SanadData.CheckCredSanad(tankhahCostM.GSanadId, tankhahCostM.CreateDate, (byte)FormConstant.SanadRadif.FromDarLast, Connection, Transaction, DatabaseName);
                foreach (TankhahCostDetailModel item in tankhahCostM.lstTankhahCostDetail)
                {

                    // Details without a receipt have no status to reset.
                    if (item.GReceiptStockID == new Guid())
                        continue;
                    ReceiptStockDAL.UpdateStatus(item.GReceiptStockID, 1, true, Connection, Transaction, "");

                }
                // Details go before the header and Sanad rows before the Sanad.
                TankhahCostDetailDAL.DeleteByTankhahCostID(tankhahCostM.GTankhahCostID, Connection, Transaction, DatabaseName);
                TankhahCostDAL.Delete(tankhahCostM.GTankhahCostID, Connection, Transaction, DatabaseName);
                SanadradData.DeleteBySanadID(tankhahCostM.GSanadId, Connection, Transaction, DatabaseName);
                // GuCode is passed where Update passes LastUpdatedBy.
                SanadData.Delete(tankhahCostM.GSanadId, GuCode, Connection, Transaction, DatabaseName);

                Transaction.Commit();
                Transaction = null;
                DorsanexConnectionManager.CloseConnection(Connection, Transaction);
            }
            catch (Exception )
            {
                Transaction.Rollback();
                Transaction = null;
                DorsanexConnectionManager.CloseConnection(Connection, Transaction);
                throw;
            }
        }

        public string GetTankhahCostAtfNo(string DatabaseName = "")
        {
            return JalnovoAccData.TankhahCostDAL.GetTankhahCostAtfNo(null, null, DatabaseName);
        }
        /// <summary>
        /// Removes only the Sanad: the header is unlinked first, then its rows and the Sanad are
        /// deleted, while header, details and receipt statuses stay as they are.
        /// </summary>
        public void DeleteSanad(TankhahCostModel TankhahCost, Guid GuCode, string DatabaseName = "")
        {
            SqlConnection Connection = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction Transaction = Connection.BeginTransaction();
            try
            {
                // بررسی وضعیت سند بودن سند در صورت قفل نبودن دوره مالی
                if (AHelper.SystemType == Aplus.Accounting)
                    SanadData.CheckCredSanad(TankhahCost.GSanadId, TankhahCost.CreateDate, (byte)FormConstant.SanadRadif.FromDarLast, Connection, Transaction, DatabaseName);
                TankhahCostDAL.UpdateSanadID(TankhahCost.GTankhahCostID, new Guid(), Connection, Transaction, DatabaseName);
                SanadradData.DeleteBySanadID(TankhahCost.GSanadId, Connection, Transaction, DatabaseName);
                SanadData.Delete(TankhahCost.GSanadId, GuCode, Connection, Transaction, DatabaseName);

                Transaction.Commit();
                Transaction = null;
                DorsanexConnectionManager.CloseConnection(Connection, Transaction);
            }
            catch (Exception)
            {
                Transaction.Rollback();
                Transaction = null;
                DorsanexConnectionManager.CloseConnection(Connection, Transaction);
                throw;
            }
        }

        #endregion
    }

}
