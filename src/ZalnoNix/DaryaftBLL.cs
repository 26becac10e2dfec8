/*
 * Loads, saves and deletes Daryaft records together with their child rows (detail, Kasr,
 * card-reader, check, loyalty kardex and gift kardex rows), and builds the matching Sanad with its
 * Sanadrad debit and credit rows. Each write method gets one SqlConnection and SqlTransaction from
 * DorsanexConnectionManager and passes both to every DAL call. It commits only after the Sanad is
 * inserted and its id is written back onto the Daryaft row. Any exception is rolled back, the
 * connection is closed and the exception is rethrown. Read methods pass null for the connection
 * and transaction arguments. InsertUpdateBargeDaryaft also settles sale and CRM installment rows
 * against the received total, and resets the sent status that SelectAllForTransfer and
 * UpdateSentStatus work with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using JalnovoAccModel;
using DORSANEX.CommonLibrary;
using System.Data.SqlClient;
using JalnovoAccData;
using BuyAndSale.Data;
using BuyAndSale.Entity;
using DPA.CRMDAL;
using DPA.CRMModel;
using System.Data;

namespace ZalnoNix
{
    /// <summary>
    /// DataObject is the System.ComponentModel attribute that exposes the class to design-time
    /// data-source tools. The class has no fields, so each method works only from its arguments,
    /// AHelper.SystemType and the static DAL classes.
    /// </summary>
    [DataObject]
    public class DaryaftBLL
    {
        /// <summary>
        /// Returns null when the argument is null or when no Daryaft row matches its GDaryaftID.
        /// Otherwise it returns a newly loaded model, not the argument, with its child lists, bank
        /// account, loyalty, gift and Sanad data filled in. GDaryaftID is the only member of the
        /// argument that is read.
        /// </summary>
        public DaryaftModel Select(DaryaftModel daryaftModel, string DatabaseName = "")
        {
            if (daryaftModel == null) return null;
            DaryaftModel DaryaftMnew = DaryaftDAL.Select(daryaftModel.GDaryaftID, null, null, DatabaseName);
            if (DaryaftMnew == null)
                return null;
            // Details and card-reader rows are looked up by the Daryaft id. Checks are looked up
            // by operation id, because every save path stamps each check's GOperID with the
            // Daryaft id.
            DaryaftMnew.lstDaryaftDetail = DaryaftDetailDAL.Selectd(daryaftModel.GDaryaftID, null, null, DatabaseName);
            DaryaftMnew.lstDaryaftKartKhan = DaryaftKartKhanDAL.SelectAll(daryaftModel.GDaryaftID, null, null, DatabaseName);
            DaryaftMnew.lstChkd = ChkdDAL.SelectByOperID(DaryaftMnew.GDaryaftID, null, null, DatabaseName);
            // A non-empty stored GSanadID is used directly. With an empty Guid the lookup falls
            // back to the Daryaft id and OperKind, which is the pair every save path writes into
            // Sanad.GOperID and Sanad.OperKind.
            if (DaryaftMnew.GSanadID != new Guid())
                DaryaftMnew.sanad = SanadData.Select(DaryaftMnew.GSanadID, null, null, DatabaseName);
            else
                DaryaftMnew.sanad = SanadData.SelectByOperID_OperKind(DaryaftMnew.GDaryaftID, DaryaftMnew.OperKind, null, null, DatabaseName);

            // If no Sanad is found, an empty SanadModel takes its place, so the id and number
            // copies below never dereference null. In that case they take whatever defaults
            // SanadModel has.
            if (DaryaftMnew.sanad == null)
                DaryaftMnew.sanad = new SanadModel();
            // The bank account is resolved from GBankID with SelectByBankID. InsertWithId resolves
            // the same field with AccountNoDAL.Select.
            DaryaftMnew.accountNo = AccountNoDAL.SelectByBankID(DaryaftMnew.GBankID, null, null, DatabaseName);
            // Copies the resolved Sanad id and number back onto the model, so GSanadID is filled
            // even after a fallback lookup. InsertUpdateBargeDaryaft later reuses
            // DaryaftM.GSanadID and DaryaftM.sanad.SanadNo when it rebuilds the Sanad.
            DaryaftMnew.GSanadID = DaryaftMnew.sanad.GSanadID;
            DaryaftMnew.SanadNo = DaryaftMnew.sanad.SanadNo;
            // Kasr, loyalty and gift rows are keyed by the Daryaft id plus OperKind, and loyalty
            // also by FinancialYear. LoyalCardex can come back null, and Delete and the save paths
            // test it before use.
            DaryaftMnew.lstKasrDetail = KasrDetailDAL.SelectByParDarID(DaryaftMnew.GDaryaftID, DaryaftMnew.OperKind, null, null, DatabaseName);
            DaryaftMnew.LoyalCardex = LoyalKardexDAL.SelectByGOperID(DaryaftMnew.GDaryaftID, DaryaftMnew.OperKind, DaryaftMnew.FinancialYear, null, null, DatabaseName);
            DaryaftMnew.LstGiftKardex = GiftKardexDAL.SelectAllByGOperID(DaryaftMnew.GDaryaftID, DaryaftMnew.OperKind, null, null, DatabaseName);

            return DaryaftMnew;
        }

        /// <summary>
        /// Deletes a Daryaft and every row derived from it in one transaction. It then writes the
        /// caller-supplied LstSaleFactorGhestOld and LstCRMFactorGhestOld lists back through their
        /// Update calls. GuCode is passed only to the Sanad and Daryaft delete calls.
        /// </summary>
        public void Delete(DaryaftModel Daryaft, List<SaleFactorGhestModel> LstSaleFactorGhestOld, List<CRMFactorGhestModel> LstCRMFactorGhestOld, Guid GuCode, string DatabaseName = "")
        {
            // The connection and transaction are obtained before the try, so a failure here
            // propagates without reaching the rollback in the catch.
            SqlConnection Connection = DorsanexConnectionManager.GetConnection(DatabaseName); ;
            SqlTransaction Transaction = Connection.BeginTransaction();

            try
            {
                // In Jalnovo mode CheckCredSanad runs on the existing Sanad before any delete
                // call. If it throws, the catch rolls back before any row has been removed.
                if (AHelper.SystemType == Aplus.Jalnovo)
                    SanadData.CheckCredSanad(Daryaft.GSanadID, Daryaft.DaryaftDate, (byte)FormConstant.SanadRadif.FromDarLast, Connection, Transaction, DatabaseName);
                // Sanadrad rows are removed before their Sanad, and all child rows of the Daryaft
                // are removed before the Daryaft row itself.
                SanadradData.DeleteBySanadID(Daryaft.GSanadID, Connection, Transaction, DatabaseName);
                SanadData.Delete(Daryaft.GSanadID, GuCode, Connection, Transaction, DatabaseName);
                DaryaftDetailDAL.DeleteByDaryaftID(Daryaft.GDaryaftID, Connection, Transaction, DatabaseName);
                ChkdDAL.DeleteByOperID(Daryaft.GDaryaftID, Connection, Transaction, DatabaseName);
                DaryaftKartKhanDAL.DeleteByDaryaftID(Daryaft.GDaryaftID, Connection, Transaction, DatabaseName);
                // The loyalty delete needs CustomerLoyalCardID from the model, so it is skipped
                // when LoyalCardex is null. Gift rows are always deleted by operation id alone.
                if (Daryaft.LoyalCardex != null)
                    LoyalKardexDAL.DeleteByGOperID(Daryaft.GDaryaftID, Daryaft.OperKind, Daryaft.FinancialYear, Daryaft.LoyalCardex.CustomerLoyalCardID, Connection, Transaction, DatabaseName);
                GiftKardexDAL.DeleteByGOperID(Daryaft.GDaryaftID, Connection, Transaction, DatabaseName);
                KasrDetailDAL.DeleteByOperKind_ParDarID(Daryaft.GDaryaftID, Daryaft.OperKind, Connection, Transaction, DatabaseName);
                DaryaftDAL.Delete(Daryaft.GDaryaftID, GuCode, Connection, Transaction, DatabaseName);
                // The installment updates run inside the same transaction, so if the check that
                // follows throws, they are rolled back together with the deletes.
                BuyAndSale.Data.SaleFactorGhestDAL.Update(LstSaleFactorGhestOld, Connection, Transaction, DatabaseName);
                DPA.CRMDAL.CRMFactorGhestDAL.Update(LstCRMFactorGhestOld, Connection, Transaction, DatabaseName);

                // After all deletes, a Sanad that can still be found either by the stored id or by
                // the Daryaft id and OperKind counts as a failed delete. This covers a Sanad
                // linked only through GOperID whose id differs from Daryaft.GSanadID. The
                // exception thrown here goes to the catch, which rolls everything back and
                // rethrows the message to the caller.
                if (SanadData.Select(Daryaft.GSanadID, Connection, Transaction, DatabaseName) != null
                    || SanadData.SelectByOperID_OperKind(Daryaft.GDaryaftID, Daryaft.OperKind, Connection, Transaction, DatabaseName) != null)
                {
                    throw new Exception("حذف دریافت با مشکل مواجه شده است." + Environment.NewLine + "لطفا پس از بررسی مجدد، دوباره سعی نمائید.");
                }

                // Commit happens only after the leftover-Sanad check passes. The transaction
                // reference is then set to null before the connection goes to CloseConnection.
                Transaction.Commit();
                Transaction = null;
                DorsanexConnectionManager.CloseConnection(Connection, Transaction);
            }
            catch
            {
                // Rolls back, closes the connection and rethrows with a bare throw, which keeps
                // the original exception and stack trace for the caller.
                Transaction.Rollback();
                Transaction = null;
                DorsanexConnectionManager.CloseConnection(Connection, Transaction);
                throw;
            }
        }

        /// <summary>
        /// Pass-through to the DAL with a null connection and transaction. It returns the grid list
        /// for one financial year and GuCode.
        /// </summary>
        public List<DaryaftModel> SelectAllForGrid(int FinancialYear, Guid GuCode, string DatabaseName = "")
        {
            return DaryaftDAL.SelectAllForGrid(FinancialYear, GuCode, null, null, DatabaseName);
        }

        /// <summary>
        /// Pass-through that reads a single grid row by Daryaft id and OperKind, outside any
        /// transaction.
        /// </summary>
        public DaryaftModel SelectByDaryaftIDForGrid(Guid GDaryaftID, byte OperKind, string DatabaseName = "")
        {
            return DaryaftDAL.SelectByDaryaftIDForGrid(GDaryaftID, OperKind, null, null, DatabaseName);
        }

        /// <summary>
        /// Returns the DAL's string unchanged. InsertUpdate calls the DAL method directly with "0"
        /// inside its own transaction and left-pads the result to ten digits.
        /// </summary>
        public string SelectMaxNo(string FirstNo, int year, string DatabaseName = "")
        {
            return DaryaftDAL.SelectMaxNo(FirstNo, year, null, null, DatabaseName);
        }

        /// <summary>
        /// Saves a Daryaft, replaces its child rows, rebuilds its Sanad from the payment parts and
        /// settles installments, all in one transaction. An empty GDaryaftID means insert; any
        /// other value means update. The return value is the Daryaft id. GBenefitAccID and
        /// GEntezamAccID are read only for checks of the Tamin type and default to empty Guids.
        /// </summary>
        public Guid InsertUpdateBargeDaryaft(DaryaftModel DaryaftM, List<SaleFactorGhestModel> LstSaleFactorGhestOld, List<SaleFactorGhestModel> LstSaleFactorGhestNew, List<CRMFactorGhestModel> LstCRMFactorGhestOld, List<CRMFactorGhestModel> LstCRMFactorGhestNew, Guid GEntezamAccID = new Guid(), Guid GBenefitAccID = new Guid(), string DatabaseName = "")
        {
            #region Bargeh
            Guid GCode = new Guid();
            SqlConnection Connection = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction Transaction = Connection.BeginTransaction();
            try
            {
                Guid GDaryaftID = DaryaftM.GDaryaftID;
                // An empty Guid means a new record. Insert returns the new id, and it is written
                // into the model so every child row below is stamped with it.
                if (GDaryaftID == new Guid())
                {
                    DaryaftM.GDaryaftID = DaryaftDAL.Insert(DaryaftM, Connection, Transaction, DatabaseName);
                }
                else
                {
                    DaryaftDAL.Update(DaryaftM, Connection, Transaction, DatabaseName);
                    // On update, only the checks listed in lstDeletedChkd are deleted, one by one.
                    // Other stored checks stay and are rewritten by InsertorUpdate below, whereas
                    // details, Kasr, card and gift rows are deleted wholesale.
                    foreach (ChkdModel chkd in DaryaftM.lstDeletedChkd)
                    {
                        ChkdDAL.Delete(chkd.GChkdID, Connection, Transaction, DatabaseName);
                    }
                }
                // GCode becomes the return value and the GOperID for the loyalty and gift rows.
                GCode = DaryaftM.GDaryaftID;
                // Every save, new or edited, sets the sent status back to 0 inside this
                // transaction.
                DaryaftDAL.UpdateSentStatus(DaryaftM.GDaryaftID, 0, Connection, Transaction, DatabaseName);

                // Delete-then-insert. Kasr rows for this id and OperKind are removed, then each
                // in-memory row is stamped with the id and inserted, so repeating the save leaves
                // one set rather than duplicates.
                KasrDetailDAL.DeleteByOperKind_ParDarID(DaryaftM.GDaryaftID, DaryaftM.OperKind, Connection, Transaction, DatabaseName);
                foreach (KasrDetailModel KDM in DaryaftM.lstKasrDetail)
                {
                    KDM.GPardakhtDaryaftID = DaryaftM.GDaryaftID;
                    KasrDetailDAL.Insert(KDM.GPardakhtDaryaftID, KDM.OperKindID, KDM.GAccID, KDM.GTafzilID, KDM.GTafzilID5, KDM.GTafzilID6, KDM.Price, KDM.GCurrencyTypeID, KDM.CurrencyPrice, KDM.CurrencyRate, KDM.Description, KDM.GCompanyID, Connection, Transaction, DatabaseName);
                }

                DaryaftDetailDAL.DeleteByDaryaftID(DaryaftM.GDaryaftID, Connection, Transaction, DatabaseName);
                // totPrice sums the detail prices. It is the credit total that is later compared
                // with the debit total to size the OtherGAccID row.
                decimal totPrice = 0;
                foreach (DaryaftDetailModel DDM in DaryaftM.lstDaryaftDetail)
                {
                    DDM.GDaryaftID = DaryaftM.GDaryaftID;
                    DaryaftDetailDAL.Insert(DDM.GDaryaftID, DDM.GAccID, DDM.GTafzilID, DDM.GTafzilID5, DDM.GTafzilID6, DDM.Price, DDM.GCurrencyTypeID, DDM.CurrencyPrice, DDM.CurrencyRate, DDM.pDescription, DDM.GCompanyID, Connection, Transaction, DatabaseName);
                    totPrice += DDM.Price;
                }

                DaryaftKartKhanDAL.DeleteByDaryaftID(DaryaftM.GDaryaftID, Connection, Transaction, DatabaseName);
                foreach (DaryaftKartKhanModel dkkm in DaryaftM.lstDaryaftKartKhan)
                {
                    dkkm.GDaryaftId = DaryaftM.GDaryaftID;
                    // The id returned by the insert is stored back on each card-reader model.
                    dkkm.DaryaftKartKhanId = DaryaftKartKhanDAL.Insert(dkkm, Connection, Transaction, DatabaseName);
                }

                foreach (ChkdModel CM in DaryaftM.lstChkd)
                {
                    CM.GOperID = DaryaftM.GDaryaftID;
                    // InsertorUpdate receives the model's current GChkdID, and its returned id is
                    // stored back. The SerialId of each Sanadrad check row comes from CM.ChkdID,
                    // not from this value.
                    CM.GChkdID = ChkdDAL.InsertorUpdate(CM.GChkdID, CM.CheckNo, CM.SarDate, CM.CheckPrice, CM.CheckFor, CM.CheckSubject, CM.DaryaftDate, CM.GOperID, CM.OperKind, CM.CheckStatus, CM.HesabNo, CM.BranchName, CM.GCashID, CM.GParID, CM.GDarJarID, CM.BackNumber, CM.DarJarDate, CM.GAccountId, CM.VosolDate, CM.GSubDetailId_Dar, CM.GSubDetailId_Par, CM.OwnerNationalId, CM.OwnerChkdType, CM.ChkdBabat, CM.OwnerMantaghe, CM.GCompanyID, CM.DaryaftTypeCode, CM.GSubDetailId5_Dar, CM.GSubDetailId6_Dar, CM.IsRegSayad, CM.SayadDate, CM.SayadPeygiriNo, CM.SayadDesc, Connection, Transaction, DatabaseName);
                }

                // Any loyalty kardex already stored for this operation is always deleted when a
                // LoyalCardex is present, whether or not a new one is written.
                if ((DaryaftM.LoyalCardex != null))
                    LoyalKardexDAL.DeleteByGOperID(GCode, DaryaftM.OperKind, DaryaftM.FinancialYear,
                        DaryaftM.LoyalCardex.CustomerLoyalCardID,
                        Connection, Transaction, DatabaseName);
                // A new loyalty kardex is inserted only when LoyalPriceSadere + WalletPriceSadere
                // is positive. For example, 30,000 + 20,000 gives TotalPrice 50,000. A zero total
                // leaves the earlier row deleted and nothing inserted.
                if (DaryaftM.LoyalCardex != null && (DaryaftM.LoyalCardex.LoyalPriceSadere + DaryaftM.LoyalCardex.WalletPriceSadere) > 0)
                {
                    DaryaftM.LoyalCardex.LkDesc = "دریافت شماره " + DaryaftM.DaryaftNo + " عطف " + DaryaftM.AtfNo;
                    DaryaftM.LoyalCardex.GOperID = GCode;
                    DaryaftM.LoyalCardex.TotalPrice = DaryaftM.LoyalCardex.LoyalPriceSadere + DaryaftM.LoyalCardex.WalletPriceSadere;
                    DaryaftM.LoyalCardex.GLoyalKardexID = LoyalKardexDAL.Insert(DaryaftM.LoyalCardex, Connection, Transaction, DatabaseName);
                }

                // Gift kardex rows are replaced wholesale and stamped with GCode. Their
                // SaderePrice values feed the gift debit row further down.
                GiftKardexDAL.DeleteByGOperID(GCode, Connection, Transaction, DatabaseName);
                foreach (GiftKardexModel GK in DaryaftM.LstGiftKardex)
                {
                    GK.GOperID = GCode;
                    GK.GGiftKardexID = GiftKardexDAL.Insert(GK, Connection, Transaction, DatabaseName);
                }

                SanadModel Sanad = new SanadModel();
                // With a stored GSanadID, the existing id and number are kept, which requires
                // DaryaftM.sanad to be non-null. Otherwise the header starts with an empty id and
                // an empty number.
                if (DaryaftM.GSanadID != new Guid())
                {
                    Sanad.GSanadID = DaryaftM.GSanadID;
                    Sanad.SanadNo = DaryaftM.sanad.SanadNo;
                }
                else
                {
                    Sanad.GSanadID = new Guid();
                    Sanad.SanadNo = "";
                }

                string AtfNo = "";
                // AtfNo must be non-null because Trim is called on it. A blank value gives an
                // empty suffix, so row descriptions carry no reference part.
                if (DaryaftM.AtfNo.Trim() != "")
                    AtfNo = " عطف " + DaryaftM.AtfNo;
                Sanad.SanadDate = DaryaftM.DaryaftDate;
                // Only an exactly empty Description gets a generated header text made from the
                // number, AtfNo and date. A null Description is not equal to "" and is copied as
                // is.
                if (DaryaftM.Description == "")
                    Sanad.SanadDesc = " دریافت " + DaryaftM.DaryaftNo + AtfNo + " تاریخ " + DaryaftM.DaryaftDate;
                else
                    Sanad.SanadDesc = DaryaftM.Description;
                Sanad.OperKind = DaryaftM.OperKind;
                Sanad.GOperID = DaryaftM.GDaryaftID;
                // Status is set to "0" on every rebuild, whatever status the earlier Sanad had.
                Sanad.Status = "0";
                Sanad.FinancialYear = DaryaftM.FinancialYear;
                Sanad.CreatedBy = DaryaftM.CreatedBy;
                Sanad.CreatedDate = DaryaftM.RegDate;
                Sanad.LastUpdatedBy = DaryaftM.LastUpdatedBy;
                Sanad.LastUpdatedDate = DaryaftM.LastUpdatedDate;
                Sanad.OkBy = DaryaftM.OkBy;
                Sanad.OkDate = DaryaftM.OkDate;
                // A null OkDate is stored as an empty string.
                if (Sanad.OkDate == null)
                    Sanad.OkDate = "";
                // sumSanadPrice adds up every debit posted below: cash, bank slip, card, check
                // (including both Tamin checks), loyalty, gift and Kasr. The OtherGAccID row is
                // sized from it but does not add to it.
                decimal sumSanadPrice = 0;

                List<SanadradModel> lstSanadrad = new List<SanadradModel>();
                // Cash debit row to Cash.GAccID with the Naghd currency fields. It requires
                // DaryaftM.Cash to be non-null and at least one detail row for TafzilName. With
                // RegSanadDateNo false, the description drops AtfNo, the number and the date.
                if (DaryaftM.CashPrice > 0)
                {
                    SanadradModel SAN = new SanadradModel();
                    string sanadRadifDesc = "وجه نقد " + AtfNo + " دریافت " + DaryaftM.DaryaftNo + " تاریخ " + DaryaftM.DaryaftDate + " " + DaryaftM.lstDaryaftDetail[0].TafzilName + ": " + DaryaftM.Description;
                    if (!DaryaftM.RegSanadDateNo)
                        sanadRadifDesc = "وجه نقد " + DaryaftM.lstDaryaftDetail[0].TafzilName + ": " + DaryaftM.Description;
                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = DaryaftM.Cash.GAccID;
                    SAN.Debit = DaryaftM.CashPrice;
                    SAN.Credit = 0;
                    SAN.AccKind = 0;
                    SAN.Description = sanadRadifDesc;
                    SAN.SerialId = 0;
                    sumSanadPrice += DaryaftM.CashPrice;
                    SAN.GSubDetailID = DaryaftM.Cash.GTafzilID;
                    SAN.GSubDetailID5 = DaryaftM.Cash.GTafzilID5;
                    SAN.GSubDetailID6 = DaryaftM.Cash.GTafzilID6;
                    SAN.GCurrencyTypeID = DaryaftM.GCurrencyTypeIDNaghd;
                    SAN.CurrencyPrice = DaryaftM.CurrencyPriceNaghd;
                    SAN.CurrencyRate = DaryaftM.CurrencyRateNaghd;
                    Sanad.lstSanadrad.Add(SAN);
                }

                // Bank slip debit row. The account comes from accountNo.GBankID and the
                // sub-details from the account's GBankSubDetailID fields, so accountNo must be
                // loaded whenever FishPrice is positive.
                if (DaryaftM.FishPrice > 0)
                {
                    SanadradModel SAN = new SanadradModel();
                    string sanadRadifDesc = "فيش / حواله شماره " + DaryaftM.FishNo + " " + AtfNo + " دریافت " + DaryaftM.DaryaftNo + " تاریخ " + DaryaftM.DaryaftDate + " " + DaryaftM.lstDaryaftDetail[0].TafzilName + ": " + DaryaftM.Description;
                    if (!DaryaftM.RegSanadDateNo)
                        sanadRadifDesc = "فيش / حواله شماره " + DaryaftM.FishNo + " " + DaryaftM.lstDaryaftDetail[0].TafzilName + ": " + DaryaftM.Description;
                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = DaryaftM.accountNo.GBankID;
                    SAN.Debit = DaryaftM.FishPrice;
                    SAN.Credit = 0;
                    SAN.AccKind = 0;
                    SAN.Description = sanadRadifDesc;
                    SAN.SerialId = 0;
                    sumSanadPrice += DaryaftM.FishPrice;
                    SAN.GSubDetailID = DaryaftM.accountNo.GBankSubDetailID4;
                    SAN.GSubDetailID5 = DaryaftM.accountNo.GBankSubDetailID5;
                    SAN.GSubDetailID6 = DaryaftM.accountNo.GBankSubDetailID6;
                    SAN.GCurrencyTypeID = DaryaftM.GCurrencyTypeIDBank;
                    SAN.CurrencyPrice = DaryaftM.CurrencyPriceBank;
                    SAN.CurrencyRate = DaryaftM.CurrencyRateBank;
                    Sanad.lstSanadrad.Add(SAN);
                }

                // Merges card-reader entries by GKartKhanID so each reader gets one debit row. For
                // example, entries of 150 and 250 on the same reader and 100 on another give two
                // groups, 400 and 100.
                List<DaryaftKartKhanModel> LstDaryaftKartKhanModel = new List<DaryaftKartKhanModel>();

                foreach (DaryaftKartKhanModel dkkm in DaryaftM.lstDaryaftKartKhan)
                {
                    bool gt = false;
                    foreach (DaryaftKartKhanModel GroupedKartKhan in LstDaryaftKartKhanModel)
                    {
                        if (dkkm.GKartKhanID == GroupedKartKhan.GKartKhanID)
                        {
                            gt = true;
                            GroupedKartKhan.KartkhanPrice += dkkm.KartkhanPrice;
                            break;
                        }
                    }
                    // The first entry of each reader is copied into a new object. Later additions
                    // change only the copy's KartkhanPrice, never the dkkm entries that were
                    // already inserted.
                    if (!gt)
                        LstDaryaftKartKhanModel.Add(new DaryaftKartKhanModel
                        {
                            CardNo = dkkm.CardNo,
                            DaryaftKartKhanId = dkkm.DaryaftKartKhanId,
                            GDaryaftId = dkkm.GDaryaftId,
                            GKartKhanID = dkkm.GKartKhanID,
                            KartKhanName = dkkm.KartKhanName,
                            KartkhanPrice = dkkm.KartkhanPrice,
                            TerminalNo = dkkm.TerminalNo,
                            TransDate = dkkm.TransDate,
                            TransNo = dkkm.TransNo
                        });
                }

                foreach (DaryaftKartKhanModel GroupedKartKhan in LstDaryaftKartKhanModel)
                {
                    // The reader's account, sub-details and TerminalNo are read inside the
                    // transaction. Card debit rows always carry empty currency fields.
                    KartkhanModel KM = KartkhanDAL.Select(GroupedKartKhan.GKartKhanID, Connection, Transaction, DatabaseName);
                    string sanadRadifDesc = "کارتخوان " + KM.TerminalNo + " " + AtfNo + " دریافت " + DaryaftM.DaryaftNo + ": " + DaryaftM.Description;
                    if (!DaryaftM.RegSanadDateNo)
                        sanadRadifDesc = "کارتخوان " + KM.TerminalNo + ": " + DaryaftM.Description;
                    SanadradModel SAN = new SanadradModel();
                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = KM.GAccID;
                    SAN.Debit = GroupedKartKhan.KartkhanPrice;
                    SAN.Credit = 0;
                    SAN.AccKind = 0;
                    SAN.Description = sanadRadifDesc;
                    SAN.SerialId = 0;
                    sumSanadPrice += GroupedKartKhan.KartkhanPrice;
                    SAN.GSubDetailID = KM.GTafzilID;
                    SAN.GSubDetailID5 = KM.GTafzilID5;
                    SAN.GSubDetailID6 = KM.GTafzilID6;
                    SAN.GCurrencyTypeID = Guid.Empty;
                    SAN.CurrencyPrice = 0;
                    SAN.CurrencyRate = 0;
                    Sanad.lstSanadrad.Add(SAN);
                }

                // Set once any Tamin check is posted. It then suppresses every detail credit row
                // further down.
                bool CheckTaminKhodeshFlag = false;
                // Sanad rows come from lstChkd_All, while the check rows stored above came from
                // lstChkd, so the two lists are read independently.
                foreach (ChkdModel CM in DaryaftM.lstChkd_All)
                {
                    // A Tamin check posts a matched pair of equal amounts, both tagged with the
                    // check's ChkdID as SerialId. The debit goes to GBenefitAccID with the first
                    // detail's sub-details, and the credit goes to GEntezamAccID. A 5,000,000
                    // check gives debit 5,000,000, credit 5,000,000 and adds 5,000,000 to
                    // sumSanadPrice.
                    if (CM.DaryaftTypeCode == (int)DORSANEX.CommonLibrary.FormConstant.DaryaftType.Tamin)
                    {
                        string sanadRadifDesc = "چک تضمین " + CM.CheckNo + " " + AtfNo + " دریافت " + DaryaftM.DaryaftNo + " بابت " + CM.CheckSubject + " " + CM.SubDetailName_Dar + ": " + DaryaftM.Description;
                        if (!DaryaftM.RegSanadDateNo)
                            sanadRadifDesc = "چک تضمین " + CM.CheckNo + " بابت " + CM.CheckSubject + " " + CM.SubDetailName_Dar + ": " + DaryaftM.Description;
                        sumSanadPrice += CM.CheckPrice;

                        SanadradModel SAN = new SanadradModel();
                        SAN.GSanadID = Sanad.GSanadID;
                        SAN.Debit = CM.CheckPrice;
                        SAN.Credit = 0;
                        SAN.AccKind = 0;
                        SAN.Description = sanadRadifDesc;
                        SAN.SerialId = CM.ChkdID;
                        SAN.GAccID = GBenefitAccID;
                        SAN.GSubDetailID = DaryaftM.lstDaryaftDetail[0].GTafzilID;
                        SAN.GSubDetailID5 = DaryaftM.lstDaryaftDetail[0].GTafzilID5;
                        SAN.GSubDetailID6 = DaryaftM.lstDaryaftDetail[0].GTafzilID6;
                        SAN.GCurrencyTypeID = Guid.Empty;
                        SAN.CurrencyPrice = 0;
                        SAN.CurrencyRate = 0;

                        Sanad.lstSanadrad.Add(SAN);

                        SAN = new SanadradModel();
                        SAN.GSanadID = Sanad.GSanadID;
                        SAN.Debit = 0;
                        SAN.Credit = CM.CheckPrice;
                        SAN.AccKind = 0;
                        SAN.Description = sanadRadifDesc;
                        SAN.SerialId = CM.ChkdID;
                        SAN.GAccID = GEntezamAccID;
                        SAN.GSubDetailID = new Guid();
                        SAN.GSubDetailID5 = new Guid();
                        SAN.GSubDetailID6 = new Guid();

                        // In Jalnovo mode the credit side takes the check's own Dar sub-details.
                        // Otherwise the empty Guids set just above stay.
                        if (AHelper.SystemType == Aplus.Jalnovo)
                        {
                            SAN.GSubDetailID = CM.GSubDetailId_Dar;
                            SAN.GSubDetailID5 = CM.GSubDetailId5_Dar;
                            SAN.GSubDetailID6 = CM.GSubDetailId6_Dar;
                        }
                        SAN.GCurrencyTypeID = Guid.Empty;
                        SAN.CurrencyPrice = 0;
                        SAN.CurrencyRate = 0;

                        Sanad.lstSanadrad.Add(SAN);

                        CheckTaminKhodeshFlag = true;
                    }
                    else
                    {
                        // A regular check is a single debit to the check's Cash.GAccDarID with its
                        // Dar sub-details, so CM.Cash must be loaded. The description also
                        // includes SarDate.
                        string sanadRadifDesc = "چک " + CM.CheckNo + " سررسید " + CM.SarDate + " " + AtfNo + " دریافت " + DaryaftM.DaryaftNo + " بابت " + CM.CheckSubject + " " + CM.SubDetailName_Dar + ": " + DaryaftM.Description;
                        if (!DaryaftM.RegSanadDateNo)
                            sanadRadifDesc = "چک " + CM.CheckNo + " سررسید " + CM.SarDate + " بابت " + CM.CheckSubject + " " + CM.SubDetailName_Dar + ": " + DaryaftM.Description;
                        SanadradModel SAN = new SanadradModel();
                        SAN.GSanadID = Sanad.GSanadID;
                        SAN.GAccID = CM.Cash.GAccDarID;
                        SAN.Debit = CM.CheckPrice;
                        SAN.Credit = 0;
                        SAN.AccKind = 0;
                        SAN.Description = sanadRadifDesc;
                        SAN.SerialId = CM.ChkdID;
                        sumSanadPrice += CM.CheckPrice;
                        SAN.GSubDetailID = CM.Cash.GDarTafzilID;
                        SAN.GSubDetailID5 = CM.Cash.GDarTafzilID5;
                        SAN.GSubDetailID6 = CM.Cash.GDarTafzilID6;
                        SAN.GCurrencyTypeID = Guid.Empty;
                        SAN.CurrencyPrice = 0;
                        SAN.CurrencyRate = 0;

                        Sanad.lstSanadrad.Add(SAN);
                    }
                }

                // The loyalty debit goes to GLoyalPayAccID and takes its currency type and rate
                // from the first detail row. With a total of 50,000 and a rate of 500,
                // CurrencyPrice is 100. A rate of 0 gives 0 instead of dividing.
                if (DaryaftM.LoyalCardex != null && (DaryaftM.LoyalCardex.LoyalPriceSadere + DaryaftM.LoyalCardex.WalletPriceSadere) > 0)
                {
                    SanadradModel SAN = new SanadradModel();
                    string sanadRadifDesc = "کسر از محل اعتبار لویال کارت دریافت " + DaryaftM.DaryaftNo + " طرف مقابل " + DaryaftM.lstDaryaftDetail[0].TafzilName + ": " + DaryaftM.Description;
                    if (!DaryaftM.RegSanadDateNo)
                        sanadRadifDesc = "کسر از محل اعتبار لویال کارت، طرف مقابل " + DaryaftM.lstDaryaftDetail[0].TafzilName + ": " + DaryaftM.Description;
                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = DaryaftM.LoyalCardex.GLoyalPayAccID;
                    SAN.Debit = DaryaftM.LoyalCardex.LoyalPriceSadere + DaryaftM.LoyalCardex.WalletPriceSadere;
                    SAN.Credit = 0;
                    SAN.AccKind = 0;
                    SAN.Description = sanadRadifDesc;
                    SAN.SerialId = 0;
                    sumSanadPrice += (DaryaftM.LoyalCardex.LoyalPriceSadere + DaryaftM.LoyalCardex.WalletPriceSadere);
                    SAN.GSubDetailID = DaryaftM.LoyalCardex.GLoyalPayTafzilID;
                    SAN.GSubDetailID5 = DaryaftM.LoyalCardex.GLoyalPayTafzilID5;
                    SAN.GSubDetailID6 = DaryaftM.LoyalCardex.GLoyalPayTafzilID6;
                    SAN.GCurrencyTypeID = DaryaftM.lstDaryaftDetail[0].GCurrencyTypeID;
                    SAN.CurrencyRate = DaryaftM.lstDaryaftDetail[0].CurrencyRate;
                    SAN.CurrencyPrice = DaryaftM.lstDaryaftDetail[0].CurrencyRate == 0 ? 0 : (DaryaftM.LoyalCardex.LoyalPriceSadere + DaryaftM.LoyalCardex.WalletPriceSadere) / DaryaftM.lstDaryaftDetail[0].CurrencyRate;

                    Sanad.lstSanadrad.Add(SAN);
                }

                // The gift total adds up every row's SaderePrice, but the account and sub-details
                // of the single gift debit row come from the first gift row only.
                decimal GiftPriceSadere = 0;
                foreach (GiftKardexModel GK in DaryaftM.LstGiftKardex)
                    GiftPriceSadere += GK.SaderePrice;

                if (GiftPriceSadere > 0)
                {
                    SanadradModel SAN = new SanadradModel();
                    string sanadRadifDesc = "کسر از محل اعتبار گیفت کارت دریافت " + DaryaftM.DaryaftNo + " طرف مقابل " + DaryaftM.lstDaryaftDetail[0].TafzilName + ": " + DaryaftM.Description;
                    if (!DaryaftM.RegSanadDateNo)
                        sanadRadifDesc = "کسر از محل اعتبار گیفت کارت، طرف مقابل " + DaryaftM.lstDaryaftDetail[0].TafzilName + ": " + DaryaftM.Description;
                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = DaryaftM.LstGiftKardex[0].GGiftPayAccID;
                    SAN.Debit = GiftPriceSadere;
                    SAN.Credit = 0;
                    SAN.AccKind = 0;
                    SAN.Description = sanadRadifDesc;
                    SAN.SerialId = 0;
                    sumSanadPrice += GiftPriceSadere;
                    SAN.GSubDetailID = DaryaftM.LstGiftKardex[0].GGiftPayTafzilID;
                    SAN.GSubDetailID5 = DaryaftM.LstGiftKardex[0].GGiftPayTafzilID5;
                    SAN.GSubDetailID6 = DaryaftM.LstGiftKardex[0].GGiftPayTafzilID6;
                    SAN.GCurrencyTypeID = DaryaftM.lstDaryaftDetail[0].GCurrencyTypeID;
                    SAN.CurrencyRate = DaryaftM.lstDaryaftDetail[0].CurrencyRate;
                    SAN.CurrencyPrice = DaryaftM.lstDaryaftDetail[0].CurrencyRate == 0 ? 0 : GiftPriceSadere / DaryaftM.lstDaryaftDetail[0].CurrencyRate;

                    Sanad.lstSanadrad.Add(SAN);
                }
                // One debit per Kasr row, using that row's own account, sub-details and currency
                // fields. Each amount also counts toward sumSanadPrice.
                foreach (KasrDetailModel KDM in DaryaftM.lstKasrDetail)
                {
                    SanadradModel SAN = new SanadradModel();
                    string sanadRadifDesc = KDM.Description + " دریافت " + DaryaftM.DaryaftNo + " طرف مقابل " + DaryaftM.lstDaryaftDetail[0].TafzilName + ": " + DaryaftM.Description;
                    if (!DaryaftM.RegSanadDateNo)
                        sanadRadifDesc = KDM.Description + " طرف مقابل " + DaryaftM.lstDaryaftDetail[0].TafzilName + ": " + DaryaftM.Description;
                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = KDM.GAccID;
                    SAN.Debit = KDM.Price;
                    SAN.Credit = 0;
                    SAN.AccKind = 0;
                    SAN.Description = sanadRadifDesc;
                    SAN.SerialId = 0;
                    sumSanadPrice += KDM.Price;
                    SAN.GSubDetailID = KDM.GTafzilID;
                    SAN.GSubDetailID5 = KDM.GTafzilID5;
                    SAN.GSubDetailID6 = KDM.GTafzilID6;
                    SAN.GCurrencyTypeID = KDM.GCurrencyTypeID;
                    SAN.CurrencyPrice = KDM.CurrencyPrice;
                    SAN.CurrencyRate = KDM.CurrencyRate;

                    Sanad.lstSanadrad.Add(SAN);
                }

                // The OtherGAccID row debits whatever credit is not yet covered, and only when
                // that gap is positive. With totPrice 1,000,000 against cash 300,000, bank 200,000
                // and card 400,000, it debits 100,000. Equal or larger debits add no row.
                if ((DaryaftM.OtherGAccID != new Guid()) && (totPrice - sumSanadPrice) > 0)
                {
                    SanadradModel SAN = new SanadradModel();
                    string sanadRadifDesc = DaryaftM.Description + " دریافت " + DaryaftM.DaryaftNo + " طرف مقابل " + DaryaftM.lstDaryaftDetail[0].TafzilName + ": " + DaryaftM.Description;
                    if (!DaryaftM.RegSanadDateNo)
                        sanadRadifDesc = DaryaftM.Description + " طرف مقابل " + DaryaftM.lstDaryaftDetail[0].TafzilName + ": " + DaryaftM.Description;
                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = DaryaftM.OtherGAccID;
                    SAN.Debit = totPrice - sumSanadPrice;
                    SAN.Credit = 0;
                    SAN.AccKind = 0;
                    SAN.Description = sanadRadifDesc;
                    SAN.SerialId = 0;
                    SAN.GSubDetailID = DaryaftM.OtherGTafzilID;
                    SAN.GSubDetailID5 = DaryaftM.OtherGTafzilID5;
                    SAN.GSubDetailID6 = DaryaftM.OtherGTafzilID6;
                    SAN.GCurrencyTypeID = DaryaftM.GCurrencyTypeIDOther;
                    SAN.CurrencyRate = DaryaftM.CurrencyRateOther;
                    SAN.CurrencyPrice = DaryaftM.CurrencyRateOther == 0 ? 0 : (totPrice - sumSanadPrice) / DaryaftM.CurrencyRateOther;
                    Sanad.lstSanadrad.Add(SAN);
                }

                // One credit row per detail, skipped entirely once a Tamin check was posted. With
                // RegSanadDateNo false and a non-empty pDescription, the row text is the detail
                // text alone. Otherwise the number is appended.
                foreach (DaryaftDetailModel DDM in DaryaftM.lstDaryaftDetail)
                {
                    if (CheckTaminKhodeshFlag)
                    {
                    }
                    else
                    {
                        SanadradModel SAN = new SanadradModel();
                        string sanadRadifDesc = DDM.pDescription + " دریافت " + DaryaftM.DaryaftNo;
                        if (!DaryaftM.RegSanadDateNo)
                            if (DDM.pDescription != string.Empty)
                                sanadRadifDesc = DDM.pDescription;

                        SAN.GSanadID = Sanad.GSanadID;
                        SAN.GAccID = DDM.GAccID;
                        SAN.Debit = 0;
                        SAN.Credit = DDM.Price;
                        SAN.AccKind = 0;
                        SAN.Description = sanadRadifDesc;
                        SAN.SerialId = 0;
                        SAN.GSubDetailID = DDM.GTafzilID;
                        SAN.GSubDetailID5 = DDM.GTafzilID5;
                        SAN.GSubDetailID6 = DDM.GTafzilID6;
                        SAN.GCurrencyTypeID = DDM.GCurrencyTypeID;
                        SAN.CurrencyPrice = DDM.CurrencyPrice;
                        SAN.CurrencyRate = DDM.CurrencyRate;

                        Sanad.lstSanadrad.Add(SAN);
                    }
                }

                // In Jalnovo mode CheckCredSanad runs on the built Sanad before it is inserted. If
                // it throws, the whole save rolls back, including the Daryaft and child rows
                // already written.
                if (AHelper.SystemType == Aplus.Jalnovo)
                    SanadData.CheckCredSanad(Sanad, (byte)FormConstant.SanadRadif.FromDarFirst, Connection, Transaction, DatabaseName);
                // The rows were stamped with the header id as it stood before the insert, and the
                // id returned by Insert replaces it on the header. It is then written onto the
                // Daryaft row by InsertSanadID.
                Sanad.GSanadID = SanadData.Insert(Sanad, Connection, Transaction, DatabaseName);
                DaryaftM.sanad = Sanad;

                DaryaftDAL.InsertSanadID(Sanad.GSanadID, DaryaftM.GDaryaftID, Connection, Transaction, DatabaseName);

                // The old sale installment list is written back first, then the new list is
                // allocated from TotPrice.
                BuyAndSale.Data.SaleFactorGhestDAL.Update(LstSaleFactorGhestOld, Connection, Transaction, DatabaseName);
                // Tot is spent on installments in list order. With TotPrice 1,000 and three
                // installments of 400, the first two are paid in full (Tot becomes 600, then 200)
                // and the third is split.
                decimal Tot = DaryaftM.TotPrice;
                foreach (BuyAndSale.Entity.SaleFactorGhestModel SFGM in LstSaleFactorGhestNew)
                {
                    SFGM.GDaryaftID = DaryaftM.GDaryaftID;
                    SFGM.ShPayDate = DaryaftM.DaryaftDate;
                    // An installment that fits is paid in full. If Tot drops to exactly 0, the
                    // next installment goes to the split branch with a remainder equal to its
                    // whole price and a paid part of 0.
                    if (Tot >= SFGM.GhestPrice)
                    {
                        SFGM.PayPrice = SFGM.GhestPrice;
                        Tot = Tot - SFGM.PayPrice;
                    }
                    else
                    {
                        // The unpaid remainder becomes a new row with the same customer, date,
                        // number, factor links and accounts, no Daryaft and no pay date. In the
                        // example it is 400 − 200 = 200.
                        BuyAndSale.Entity.SaleFactorGhestModel RestSFGM = new BuyAndSale.Entity.SaleFactorGhestModel();
                        RestSFGM.GCustomerId = SFGM.GCustomerId;
                        RestSFGM.GDaryaftID = Guid.Empty;
                        RestSFGM.ShGhestDate = SFGM.ShGhestDate;
                        RestSFGM.GhestNo = SFGM.GhestNo;
                        RestSFGM.GhestPrice = SFGM.GhestPrice - Tot;
                        RestSFGM.GSaleFactorDetailID = SFGM.GSaleFactorDetailID;
                        RestSFGM.GSaleFactorMasterID = SFGM.GSaleFactorMasterID;
                        RestSFGM.GAccId = SFGM.GAccId;
                        RestSFGM.GSubDetailId = SFGM.GSubDetailId;
                        RestSFGM.GSubDetailId5 = SFGM.GSubDetailId5;
                        RestSFGM.GSubDetailId6 = SFGM.GSubDetailId6;
                        RestSFGM.ShPayDate = "";
                        RestSFGM.PayPrice = 0;
                        BuyAndSale.Data.SaleFactorGhestDAL.Insert(RestSFGM, Connection, Transaction, "");
                        // The current installment shrinks to the amount actually paid. Later
                        // entries in the list are left as they were and are still written by the
                        // Update below.
                        SFGM.PayPrice = Tot;
                        SFGM.GhestPrice = Tot;
                        break;
                    }
                }
                // Writes every entry of the new list, including the paid, split and untouched
                // ones.
                BuyAndSale.Data.SaleFactorGhestDAL.Update(LstSaleFactorGhestNew, Connection, Transaction, DatabaseName);

                DPA.CRMDAL.CRMFactorGhestDAL.Update(LstCRMFactorGhestOld, Connection, Transaction, DatabaseName);
                // Tot is reset, so the CRM installments are allocated against the full TotPrice
                // independently of the sale allocation.
                Tot = DaryaftM.TotPrice;
                foreach (DPA.CRMModel.CRMFactorGhestModel SFGM in LstCRMFactorGhestNew)
                {
                    SFGM.GDaryaftID = DaryaftM.GDaryaftID;
                    // PayDate is the DaryaftDate converted with AHelper.ToMiladi and truncated to
                    // its date part.
                    SFGM.PayDate = AHelper.ToMiladi(DaryaftM.DaryaftDate).Date;
                    if (Tot >= SFGM.GhestPrice)
                    {
                        SFGM.PayPrice = SFGM.GhestPrice;
                        Tot = Tot - SFGM.PayPrice;
                    }
                    else
                    {
                        // CRM remainder rows copy the customer, date, number and
                        // GCRMFactorServiceID. PayDate is left as default(DateTime) and PayPrice
                        // as 0.
                        DPA.CRMModel.CRMFactorGhestModel RestCFGM = new DPA.CRMModel.CRMFactorGhestModel();
                        RestCFGM.GCustomerId = SFGM.GCustomerId;
                        RestCFGM.GDaryaftID = Guid.Empty;
                        RestCFGM.GhestDate = SFGM.GhestDate;
                        RestCFGM.GhestNo = SFGM.GhestNo;
                        RestCFGM.GhestPrice = SFGM.GhestPrice - Tot;
                        RestCFGM.GCRMFactorServiceID = SFGM.GCRMFactorServiceID;
                        RestCFGM.PayDate = new DateTime();
                        RestCFGM.PayPrice = 0;
                        DPA.CRMDAL.CRMFactorGhestDAL.Insert(RestCFGM, Connection, Transaction, DatabaseName);
                        SFGM.PayPrice = Tot;
                        SFGM.GhestPrice = Tot;
                        break;
                    }
                }
                DPA.CRMDAL.CRMFactorGhestDAL.Update(LstCRMFactorGhestNew, Connection, Transaction, DatabaseName);

                // Commit comes only after the Sanad, the Sanad id link and both installment
                // settlements have been written.
                Transaction.Commit();
                Transaction = null;
                DorsanexConnectionManager.CloseConnection(Connection, Transaction);
            }
            catch
            {
                Transaction.Rollback();
                Transaction = null;
                DorsanexConnectionManager.CloseConnection(Connection, Transaction);
                throw;
            }
            // Returns the Daryaft id captured after the insert or update.
            return GCode;
            #endregion Bargeh
        }

        /// <summary>
        /// Inserts a Daryaft under the id the caller supplies, writes its details and builds a
        /// Sanad from the cash, bank slip, OtherPrice and detail parts only. Kasr, card, check,
        /// loyalty and gift data are neither stored nor posted, and no CheckCredSanad runs.
        /// </summary>
        public Guid InsertWithId(DaryaftModel DaryaftM, string DatabaseName = "")
        {
            Guid GCode = new Guid();

            SqlConnection Connection = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction Transaction = Connection.BeginTransaction();
            try
            {
                // InsertWithGDaryaftID returns the id, which is stored back before the details are
                // stamped with it.
                DaryaftM.GDaryaftID = DaryaftDAL.InsertWithGDaryaftID(DaryaftM, Connection, Transaction, DatabaseName);
                // Cash and bank account are reloaded from GCashID and GBankID inside the
                // transaction, overwriting any caller-supplied objects. Either can come back null,
                // and the guards below handle that.
                DaryaftM.Cash = CashDAL.Select(DaryaftM.GCashID, Connection, Transaction, DatabaseName);
                DaryaftM.accountNo = AccountNoDAL.Select(DaryaftM.GBankID, Connection, Transaction, DatabaseName);

                // Details already stored under this id are removed before the new ones are
                // inserted.
                DaryaftDetailDAL.DeleteByDaryaftID(DaryaftM.GDaryaftID, Connection, Transaction, DatabaseName);
                foreach (DaryaftDetailModel DDM in DaryaftM.lstDaryaftDetail)
                {
                    DDM.GDaryaftID = DaryaftM.GDaryaftID;
                    DaryaftDetailDAL.Insert(DDM.GDaryaftID, DDM.GAccID, DDM.GTafzilID, DDM.GTafzilID5, DDM.GTafzilID6, DDM.Price, DDM.GCurrencyTypeID, DDM.CurrencyPrice, DDM.CurrencyRate, DDM.pDescription, DDM.GCompanyID, Connection, Transaction, DatabaseName);
                }

                SanadModel Sanad = new SanadModel();
                if (DaryaftM.GSanadID != new Guid())
                {
                    Sanad.GSanadID = DaryaftM.GSanadID;
                    Sanad.SanadNo = DaryaftM.sanad.SanadNo;
                }
                else
                {
                    Sanad.GSanadID = new Guid();
                    Sanad.SanadNo = "";
                }

                string AtfNo = "";
                if (DaryaftM.AtfNo.Trim() != "")
                    AtfNo = " عطف " + DaryaftM.AtfNo;
                Sanad.SanadDate = DaryaftM.DaryaftDate;
                if (DaryaftM.Description == "")
                    Sanad.SanadDesc = " دریافت " + DaryaftM.DaryaftNo + AtfNo + " تاریخ " + DaryaftM.DaryaftDate;
                else
                    Sanad.SanadDesc = DaryaftM.Description;
                Sanad.OperKind = DaryaftM.OperKind;
                Sanad.GOperID = DaryaftM.GDaryaftID;
                Sanad.Status = "0";
                Sanad.FinancialYear = DaryaftM.FinancialYear;
                Sanad.CreatedBy = DaryaftM.CreatedBy;
                Sanad.CreatedDate = DaryaftM.RegDate;
                Sanad.LastUpdatedBy = DaryaftM.LastUpdatedBy;
                Sanad.LastUpdatedDate = DaryaftM.LastUpdatedDate;
                Sanad.OkBy = DaryaftM.OkBy;
                Sanad.OkDate = DaryaftM.OkDate;
                if (Sanad.OkDate == null)
                    Sanad.OkDate = "";
                decimal sumSanadPrice = 0;

                List<SanadradModel> lstSanadrad = new List<SanadradModel>();
                // A cash row is posted only when the Cash lookup found a record and CashPrice is
                // positive. A failed lookup silently omits the cash debit.
                if (DaryaftM.Cash != null)
                {
                    if (DaryaftM.CashPrice > 0)
                    {
                        SanadradModel SAN = new SanadradModel();
                        string sanadRadifDesc = "وجه نقد " + AtfNo + " دریافت " + DaryaftM.DaryaftNo + " تاریخ " + DaryaftM.DaryaftDate + " " + DaryaftM.lstDaryaftDetail[0].TafzilName + ": " + DaryaftM.Description;
                        if (!DaryaftM.RegSanadDateNo)
                            sanadRadifDesc = "وجه نقد " + DaryaftM.lstDaryaftDetail[0].TafzilName + ": " + DaryaftM.Description;

                        SAN.GSanadID = Sanad.GSanadID;
                        SAN.GAccID = DaryaftM.Cash.GAccID;
                        SAN.Debit = DaryaftM.CashPrice;
                        SAN.Credit = 0;
                        SAN.AccKind = 0;
                        SAN.Description = sanadRadifDesc;
                        SAN.SerialId = 0;
                        sumSanadPrice += DaryaftM.CashPrice;
                        SAN.GSubDetailID = DaryaftM.Cash.GTafzilID;
                        SAN.GSubDetailID5 = DaryaftM.Cash.GTafzilID5;
                        SAN.GSubDetailID6 = DaryaftM.Cash.GTafzilID6;
                        SAN.GCurrencyTypeID = DaryaftM.GCurrencyTypeIDNaghd;
                        SAN.CurrencyPrice = DaryaftM.CurrencyPriceNaghd;
                        SAN.CurrencyRate = DaryaftM.CurrencyRateNaghd;
                        Sanad.lstSanadrad.Add(SAN);
                    }
                }

                // Same guard for the bank slip row. A missing account omits the row instead of
                // throwing.
                if (DaryaftM.accountNo != null)
                {
                    if (DaryaftM.FishPrice > 0)
                    {
                        SanadradModel SAN = new SanadradModel();
                        string sanadRadifDesc = "فيش / حواله شماره " + DaryaftM.FishNo + " " + AtfNo + " دریافت " + DaryaftM.DaryaftNo + " تاریخ " + DaryaftM.DaryaftDate + " " + DaryaftM.lstDaryaftDetail[0].TafzilName + ": " + DaryaftM.Description;
                        if (!DaryaftM.RegSanadDateNo)
                            sanadRadifDesc = "فيش / حواله شماره " + DaryaftM.FishNo + " " + DaryaftM.lstDaryaftDetail[0].TafzilName + ": " + DaryaftM.Description;

                        SAN.GSanadID = Sanad.GSanadID;
                        SAN.GAccID = DaryaftM.accountNo.GBankID;
                        SAN.Debit = DaryaftM.FishPrice;
                        SAN.Credit = 0;
                        SAN.AccKind = 0;
                        SAN.Description = sanadRadifDesc;
                        SAN.SerialId = 0;
                        sumSanadPrice += DaryaftM.FishPrice;
                        SAN.GSubDetailID = DaryaftM.accountNo.GBankSubDetailID4;
                        SAN.GSubDetailID5 = DaryaftM.accountNo.GBankSubDetailID5;
                        SAN.GSubDetailID6 = DaryaftM.accountNo.GBankSubDetailID6;
                        SAN.GCurrencyTypeID = DaryaftM.GCurrencyTypeIDBank;
                        SAN.CurrencyPrice = DaryaftM.CurrencyPriceBank;
                        SAN.CurrencyRate = DaryaftM.CurrencyRateBank;
                        Sanad.lstSanadrad.Add(SAN);
                    }
                }

                // The Other row debits OtherPrice as given, not the gap between credits and
                // debits, and sumSanadPrice is never consulted here. With OtherPrice 100,000 and a
                // rate of 0, CurrencyPrice is 0.
                if ((DaryaftM.OtherGAccID != new Guid()) && (DaryaftM.OtherPrice) > 0)
                {
                    SanadradModel SAN = new SanadradModel();
                    string sanadRadifDesc = DaryaftM.Description + " دریافت " + DaryaftM.DaryaftNo + " طرف مقابل " + DaryaftM.lstDaryaftDetail[0].TafzilName + ": " + DaryaftM.Description;

                    if (!DaryaftM.RegSanadDateNo)
                        sanadRadifDesc = DaryaftM.Description + " طرف مقابل " + DaryaftM.lstDaryaftDetail[0].TafzilName + ": " + DaryaftM.Description;
                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = DaryaftM.OtherGAccID;
                    SAN.Debit = DaryaftM.OtherPrice;
                    SAN.Credit = 0;
                    SAN.AccKind = 0;
                    SAN.Description = sanadRadifDesc;
                    SAN.SerialId = 0;
                    SAN.GSubDetailID = DaryaftM.OtherGTafzilID;
                    SAN.GSubDetailID5 = DaryaftM.OtherGTafzilID5;
                    SAN.GSubDetailID6 = DaryaftM.OtherGTafzilID6;
                    SAN.GCurrencyTypeID = DaryaftM.GCurrencyTypeIDOther;
                    SAN.CurrencyRate = DaryaftM.CurrencyRateOther;
                    SAN.CurrencyPrice = DaryaftM.CurrencyRateOther == 0 ? 0 : (DaryaftM.OtherPrice) / DaryaftM.CurrencyRateOther;
                    Sanad.lstSanadrad.Add(SAN);
                }

                // Every detail gets a credit row, because there is no Tamin check handling in this
                // path.
                foreach (DaryaftDetailModel DDM in DaryaftM.lstDaryaftDetail)
                {
                    SanadradModel SAN = new SanadradModel();
                    string sanadRadifDesc = DDM.pDescription + " دریافت " + DaryaftM.DaryaftNo;
                    if (!DaryaftM.RegSanadDateNo)
                        if (DDM.pDescription != string.Empty)
                            sanadRadifDesc = DDM.pDescription;

                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = DDM.GAccID;
                    SAN.Debit = 0;
                    SAN.Credit = DDM.Price;
                    SAN.AccKind = 0;
                    SAN.Description = sanadRadifDesc;
                    SAN.SerialId = 0;
                    SAN.GSubDetailID = DDM.GTafzilID;
                    SAN.GSubDetailID5 = DDM.GTafzilID5;
                    SAN.GSubDetailID6 = DDM.GTafzilID6;
                    SAN.GCurrencyTypeID = DDM.GCurrencyTypeID;
                    SAN.CurrencyPrice = DDM.CurrencyPrice;
                    SAN.CurrencyRate = DDM.CurrencyRate;

                    Sanad.lstSanadrad.Add(SAN);
                }

                // Inserted without a CheckCredSanad call, in any system mode.
                Sanad.GSanadID = SanadData.Insert(Sanad, Connection, Transaction, DatabaseName);
                DaryaftM.sanad = Sanad;

                DaryaftDAL.InsertSanadID(Sanad.GSanadID, DaryaftM.GDaryaftID, Connection, Transaction, DatabaseName);
                GCode = DaryaftM.GDaryaftID;

                Transaction.Commit();
                Transaction = null;
                DorsanexConnectionManager.CloseConnection(Connection, Transaction);
            }
            catch
            {
                Transaction.Rollback();
                Transaction = null;
                DorsanexConnectionManager.CloseConnection(Connection, Transaction);
                throw;
            }
            return GCode;
        }
        /// <summary>
        /// Inserts a new Daryaft under the caller's id with its Kasr, detail and check rows, and
        /// posts a Sanad with shorter descriptions. Nothing is deleted first. Card-reader entries
        /// are posted to the Sanad but not stored as DaryaftKartKhan rows, and loyalty and gift
        /// data are ignored.
        /// </summary>
        public Guid InsertDaryaftFromTablet(DaryaftModel DaryaftM, string DatabaseName = "")
        {
            SqlConnection Connection = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction Transaction = Connection.BeginTransaction();
            Guid GCode = new Guid();
            try
            {
                DaryaftM.GDaryaftID = DaryaftDAL.InsertWithGDaryaftID(DaryaftM, Connection, Transaction, DatabaseName);
                // Kasr, detail and check rows are inserted straight away, with no delete
                // beforehand.
                foreach (KasrDetailModel KDM in DaryaftM.lstKasrDetail)
                {
                    KDM.GPardakhtDaryaftID = DaryaftM.GDaryaftID;
                    KasrDetailDAL.Insert(KDM.GPardakhtDaryaftID, KDM.OperKindID, KDM.GAccID, KDM.GTafzilID, KDM.GTafzilID5, KDM.GTafzilID6, KDM.Price, KDM.GCurrencyTypeID, KDM.CurrencyPrice, KDM.CurrencyRate, KDM.Description, KDM.GCompanyID, Connection, Transaction, DatabaseName);
                }
                foreach (DaryaftDetailModel DDM in DaryaftM.lstDaryaftDetail)
                {
                    DDM.GDaryaftID = DaryaftM.GDaryaftID;
                    DaryaftDetailDAL.Insert(DDM.GDaryaftID, DDM.GAccID, DDM.GTafzilID, DDM.GTafzilID5, DDM.GTafzilID6, DDM.Price, DDM.GCurrencyTypeID, DDM.CurrencyPrice, DDM.CurrencyRate, DDM.pDescription, DDM.GCompanyID, Connection, Transaction, DatabaseName);
                }
                foreach (ChkdModel chkd in DaryaftM.lstChkd)
                {
                    chkd.GOperID = DaryaftM.GDaryaftID;
                    ChkdDAL.InsertorUpdate(chkd.GChkdID, chkd.CheckNo, chkd.SarDate, chkd.CheckPrice, chkd.CheckFor, chkd.CheckSubject, chkd.DaryaftDate, chkd.GOperID, chkd.OperKind, chkd.CheckStatus, chkd.HesabNo, chkd.BranchName, chkd.GCashID, chkd.GParID, chkd.GDarJarID, chkd.BackNumber, chkd.DarJarDate, chkd.GAccountId, chkd.VosolDate, chkd.GSubDetailId_Dar, chkd.GSubDetailId_Par, chkd.OwnerNationalId, chkd.OwnerChkdType, chkd.ChkdBabat, chkd.OwnerMantaghe, chkd.GCompanyID, chkd.DaryaftTypeCode, chkd.GSubDetailId5_Dar, chkd.GSubDetailId6_Dar, chkd.IsRegSayad, chkd.SayadDate, chkd.SayadPeygiriNo, chkd.SayadDesc, Connection, Transaction, DatabaseName);
                }

                SanadModel Sanad = new SanadModel();
                if (DaryaftM.GSanadID != new Guid())
                {
                    Sanad.GSanadID = DaryaftM.GSanadID;
                    Sanad.SanadNo = DaryaftM.sanad.SanadNo;
                }
                else
                {
                    Sanad.GSanadID = new Guid();
                    Sanad.SanadNo = "";
                }

                string AtfNo = "";
                if (DaryaftM.AtfNo.Trim() != "")
                    AtfNo = " عطف " + DaryaftM.AtfNo;
                Sanad.SanadDate = DaryaftM.DaryaftDate;
                if (DaryaftM.Description == "")
                    Sanad.SanadDesc = " دریافت " + DaryaftM.DaryaftNo + AtfNo + " تاریخ " + DaryaftM.DaryaftDate;
                else
                    Sanad.SanadDesc = DaryaftM.Description;
                Sanad.OperKind = DaryaftM.OperKind;
                Sanad.GOperID = DaryaftM.GDaryaftID;
                Sanad.Status = "0";
                Sanad.FinancialYear = DaryaftM.FinancialYear;
                Sanad.CreatedBy = DaryaftM.CreatedBy;
                Sanad.CreatedDate = DaryaftM.RegDate;
                Sanad.LastUpdatedBy = DaryaftM.LastUpdatedBy;
                Sanad.LastUpdatedDate = DaryaftM.LastUpdatedDate;
                Sanad.OkBy = DaryaftM.OkBy;
                Sanad.OkDate = DaryaftM.OkDate;
                if (Sanad.OkDate == null)
                    Sanad.OkDate = "";
                decimal sumSanadPrice = 0;

                List<SanadradModel> lstSanadrad = new List<SanadradModel>();
                // A single SanadradModel variable is reused. Every block after the cash one
                // assigns a fresh instance before filling it, so rows already added are not
                // overwritten.
                SanadradModel SAN = new SanadradModel();
                if (DaryaftM.CashPrice > 0)
                {
                    // Cash and bank slip descriptions have no RegSanadDateNo variant and no
                    // counterparty name. Cash must be non-null when CashPrice is positive.
                    string sanadRadifDesc = "وجه نقد " + AtfNo + " دریافت " + DaryaftM.DaryaftNo + " تاریخ " + DaryaftM.DaryaftDate;

                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = DaryaftM.Cash.GAccID;
                    SAN.Debit = DaryaftM.CashPrice;
                    SAN.Credit = 0;
                    SAN.AccKind = 0;
                    SAN.Description = sanadRadifDesc;
                    SAN.SerialId = 0;
                    sumSanadPrice += DaryaftM.CashPrice;
                    SAN.GSubDetailID = DaryaftM.Cash.GTafzilID;
                    SAN.GSubDetailID5 = DaryaftM.Cash.GTafzilID5;
                    SAN.GSubDetailID6 = DaryaftM.Cash.GTafzilID6;
                    SAN.GCurrencyTypeID = DaryaftM.GCurrencyTypeIDNaghd;
                    SAN.CurrencyPrice = DaryaftM.CurrencyPriceNaghd;
                    SAN.CurrencyRate = DaryaftM.CurrencyRateNaghd;
                    Sanad.lstSanadrad.Add(SAN);
                }

                if (DaryaftM.FishPrice > 0)
                {
                    SAN = new SanadradModel();
                    string sanadRadifDesc = "فيش / حواله شماره " + DaryaftM.FishNo + " " + AtfNo + " دریافت " + DaryaftM.DaryaftNo + " تاریخ " + DaryaftM.DaryaftDate;

                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = DaryaftM.accountNo.GBankID;
                    SAN.Debit = DaryaftM.FishPrice;
                    SAN.Credit = 0;
                    SAN.AccKind = 0;
                    SAN.Description = sanadRadifDesc;
                    SAN.SerialId = 0;
                    sumSanadPrice += DaryaftM.FishPrice;
                    SAN.GSubDetailID = DaryaftM.accountNo.GBankSubDetailID4;
                    SAN.GSubDetailID5 = DaryaftM.accountNo.GBankSubDetailID5;
                    SAN.GSubDetailID6 = DaryaftM.accountNo.GBankSubDetailID6;
                    SAN.GCurrencyTypeID = DaryaftM.GCurrencyTypeIDBank;
                    SAN.CurrencyPrice = DaryaftM.CurrencyPriceBank;
                    SAN.CurrencyRate = DaryaftM.CurrencyRateBank;
                    Sanad.lstSanadrad.Add(SAN);
                }

                List<DaryaftKartKhanModel> LstDaryaftKartKhanModel = new List<DaryaftKartKhanModel>();

                foreach (DaryaftKartKhanModel dkkm in DaryaftM.lstDaryaftKartKhan)
                {
                    bool gt = false;
                    foreach (DaryaftKartKhanModel GroupedKartKhan in LstDaryaftKartKhanModel)
                    {
                        if (dkkm.GKartKhanID == GroupedKartKhan.GKartKhanID)
                        {
                            gt = true;
                            GroupedKartKhan.KartkhanPrice += dkkm.KartkhanPrice;
                            break;
                        }
                    }
                    if (!gt)
                        LstDaryaftKartKhanModel.Add(new DaryaftKartKhanModel
                        {
                            CardNo = dkkm.CardNo,
                            DaryaftKartKhanId = dkkm.DaryaftKartKhanId,
                            GDaryaftId = dkkm.GDaryaftId,
                            GKartKhanID = dkkm.GKartKhanID,
                            KartKhanName = dkkm.KartKhanName,
                            KartkhanPrice = dkkm.KartkhanPrice,
                            TerminalNo = dkkm.TerminalNo,
                            TransDate = dkkm.TransDate,
                            TransNo = dkkm.TransNo
                        });
                }

                foreach (DaryaftKartKhanModel GroupedKartKhan in LstDaryaftKartKhanModel)
                {
                    KartkhanModel KM = KartkhanDAL.Select(GroupedKartKhan.GKartKhanID, Connection, Transaction, DatabaseName);
                    string sanadRadifDesc = "کارتخوان " + KM.TerminalNo + " " + AtfNo + " دریافت " + DaryaftM.DaryaftNo + ": " + DaryaftM.Description;
                    if (!DaryaftM.RegSanadDateNo)
                        sanadRadifDesc = "کارتخوان " + KM.TerminalNo + ": " + DaryaftM.Description;
                    SAN = new SanadradModel();
                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = KM.GAccID;
                    SAN.Debit = GroupedKartKhan.KartkhanPrice;
                    SAN.Credit = 0;
                    SAN.AccKind = 0;
                    SAN.Description = sanadRadifDesc;
                    SAN.SerialId = 0;
                    sumSanadPrice += GroupedKartKhan.KartkhanPrice;
                    SAN.GSubDetailID = KM.GTafzilID;
                    SAN.GSubDetailID5 = KM.GTafzilID5;
                    SAN.GSubDetailID6 = KM.GTafzilID6;
                    SAN.GCurrencyTypeID = Guid.Empty;
                    SAN.CurrencyPrice = 0;
                    SAN.CurrencyRate = 0;
                    Sanad.lstSanadrad.Add(SAN);
                }

                // Every check in lstChkd_All is posted as a regular debit to its Cash.GAccDarID,
                // and none gets the Tamin pair here.
                foreach (ChkdModel CM in DaryaftM.lstChkd_All)
                {
                    string sanadRadifDesc = "چک " + CM.CheckNo + " سررسید " + CM.SarDate + " " + AtfNo + " دریافت " + DaryaftM.DaryaftNo + " بابت " + CM.CheckSubject;

                    SAN = new SanadradModel();
                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = CM.Cash.GAccDarID;
                    SAN.Debit = CM.CheckPrice;
                    SAN.Credit = 0;
                    SAN.AccKind = 0;
                    SAN.Description = sanadRadifDesc;
                    SAN.SerialId = CM.ChkdID;
                    sumSanadPrice += CM.CheckPrice;
                    SAN.GSubDetailID = CM.Cash.GDarTafzilID;
                    SAN.GSubDetailID5 = CM.Cash.GDarTafzilID5;
                    SAN.GSubDetailID6 = CM.Cash.GDarTafzilID6;
                    SAN.GCurrencyTypeID = Guid.Empty;
                    SAN.CurrencyPrice = 0;
                    SAN.CurrencyRate = 0;

                    Sanad.lstSanadrad.Add(SAN);
                }
                // totDaryaft is built inside the credit loop. The Kasr debits come after this loop
                // but are still added to sumSanadPrice before the Other comparison.
                decimal totDaryaft = 0;
                foreach (DaryaftDetailModel DDM in DaryaftM.lstDaryaftDetail)
                {
                    SAN = new SanadradModel();
                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = DDM.GAccID;
                    SAN.Debit = 0;
                    SAN.Credit = DDM.Price;
                    SAN.AccKind = 0;
                    SAN.Description = DDM.pDescription + " دریافت " + DaryaftM.DaryaftNo; ;
                    SAN.SerialId = 0;
                    totDaryaft = totDaryaft + DDM.Price;
                    SAN.GSubDetailID = DDM.GTafzilID;
                    SAN.GSubDetailID5 = DDM.GTafzilID5;
                    SAN.GSubDetailID6 = DDM.GTafzilID6;
                    SAN.GCurrencyTypeID = DDM.GCurrencyTypeID;
                    SAN.CurrencyPrice = DDM.CurrencyPrice;
                    SAN.CurrencyRate = DDM.CurrencyRate;
                    Sanad.lstSanadrad.Add(SAN);
                }

                foreach (KasrDetailModel KDM in DaryaftM.lstKasrDetail)
                {
                    SAN = new SanadradModel();
                    string Description = DaryaftM.Description;
                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = KDM.GAccID;
                    SAN.Debit = KDM.Price;
                    SAN.Credit = 0;
                    SAN.AccKind = 0;
                    SAN.Description = KDM.Description + " دریافت " + DaryaftM.DaryaftNo;
                    SAN.SerialId = 0;
                    sumSanadPrice += KDM.Price;
                    SAN.GSubDetailID = KDM.GTafzilID;
                    SAN.GSubDetailID5 = KDM.GTafzilID5;
                    SAN.GSubDetailID6 = KDM.GTafzilID6;
                    SAN.GCurrencyTypeID = KDM.GCurrencyTypeID;
                    SAN.CurrencyPrice = KDM.CurrencyPrice;
                    SAN.CurrencyRate = KDM.CurrencyRate;

                    Sanad.lstSanadrad.Add(SAN);
                }
                // The remainder row covers totDaryaft minus all debits. For example, 800,000 of
                // credits against 500,000 cash and 200,000 Kasr debits gives 100,000.
                if ((DaryaftM.OtherGAccID != new Guid()) && (totDaryaft - sumSanadPrice) > 0)
                {
                    SAN = new SanadradModel();
                    string sanadRadifDesc = DaryaftM.Description + " دریافت " + DaryaftM.DaryaftNo; ;

                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = DaryaftM.OtherGAccID;
                    SAN.Debit = totDaryaft - sumSanadPrice;
                    SAN.Credit = 0;
                    SAN.AccKind = 0;
                    SAN.Description = sanadRadifDesc;
                    SAN.SerialId = 0;
                    SAN.GSubDetailID = DaryaftM.OtherGTafzilID;
                    SAN.GSubDetailID5 = DaryaftM.OtherGTafzilID5;
                    SAN.GSubDetailID6 = DaryaftM.OtherGTafzilID6;
                    SAN.GCurrencyTypeID = DaryaftM.GCurrencyTypeIDOther;
                    SAN.CurrencyRate = DaryaftM.CurrencyRateOther;
                    SAN.CurrencyPrice = DaryaftM.CurrencyRateOther == 0 ? 0 : (totDaryaft - sumSanadPrice) / DaryaftM.CurrencyRateOther;
                    Sanad.lstSanadrad.Add(SAN);
                }

                // In Jalnovo mode CheckCredSanad runs before the insert, as in
                // InsertUpdateBargeDaryaft.
                if (AHelper.SystemType == Aplus.Jalnovo)
                    SanadData.CheckCredSanad(Sanad, (byte)FormConstant.SanadRadif.FromDarFirst, Connection, Transaction, DatabaseName);
                Sanad.GSanadID = SanadData.Insert(Sanad, Connection, Transaction, DatabaseName);
                DaryaftM.sanad = Sanad;
                // Unlike the other insert paths, this one also copies the new Sanad id onto
                // DaryaftM.GSanadID.
                DaryaftM.GSanadID = Sanad.GSanadID;
                DaryaftDAL.InsertSanadID(Sanad.GSanadID, DaryaftM.GDaryaftID, Connection, Transaction, DatabaseName);
                GCode = DaryaftM.GDaryaftID;
                Transaction.Commit();
                Transaction = null;
                DorsanexConnectionManager.CloseConnection(Connection, Transaction);
            }
            catch
            {
                Transaction.Rollback();
                Transaction = null;
                DorsanexConnectionManager.CloseConnection(Connection, Transaction);
                throw;
            }
            return GCode;
        }
        /// <summary>
        /// Pass-through returning the DAL list for one financial year. The read runs with a null
        /// connection and transaction.
        /// </summary>
        public List<DaryaftModel> SelectForTasvie(int FinancialYear, string DatabaseName = "")
        {
            List<DaryaftModel> LstDaryaft = DaryaftDAL.SelectForTasvie(FinancialYear, null, null, DatabaseName);
            return LstDaryaft;
        }

        /// <summary>
        /// Upserts a Daryaft keyed by its incoming GDaryaftID, then replaces child rows and
        /// rebuilds the Sanad. The existing row is read before the transaction opens. On failure
        /// the exception is rethrown after rollback, so a completed call returns true.
        /// </summary>
        public bool InsertUpdate(DaryaftModel DaryaftM, Guid GSubDetailId4, Guid GSubDetailId5, string DatabaseName = "")
        {
            bool result = true;
            DaryaftModel DaryaftMold = DaryaftDAL.Select(DaryaftM.GDaryaftID, null, null, DatabaseName);
            SqlConnection Connection = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction Transaction = Connection.BeginTransaction();
            try
            {
                // No stored row means a first arrival. The record is flagged IsOffline, the
                // incoming DaryaftNo moves to AtfNo, and a number is taken from SelectMaxNo inside
                // the transaction.
                if (DaryaftMold == null)
                {
                    DaryaftM.IsOffline = true;
                    DaryaftM.AtfNo = DaryaftM.DaryaftNo;
                    // PadLeft fills with '0' up to ten characters. For example, "345" becomes
                    // "0000000345", and a string of ten or more characters is left as it is.
                    DaryaftM.DaryaftNo = DaryaftDAL.SelectMaxNo("0", DaryaftM.FinancialYear, Connection, Transaction, DatabaseName).PadLeft(10,'0');

                    DaryaftDAL.Insert(DaryaftM, Connection, Transaction, DatabaseName);
                }
                else
                {
                    // For an existing row, the stored AtfNo and DaryaftNo replace the incoming
                    // ones, so a repeated arrival keeps its first number.
                    DaryaftM.AtfNo = DaryaftMold.AtfNo;
                    DaryaftM.DaryaftNo = DaryaftMold.DaryaftNo;
                    DaryaftDAL.Update(DaryaftM, Connection, Transaction, DatabaseName);
                }

                // Checks listed as deleted are removed by id first. The DeleteByOperID below then
                // removes all remaining checks of this Daryaft.
                foreach (ChkdModel chkd in DaryaftM.lstDeletedChkd)
                {
                    ChkdDAL.Delete(chkd.GChkdID, Connection, Transaction, DatabaseName);
                }

                KasrDetailDAL.DeleteByOperKind_ParDarID(DaryaftM.GDaryaftID, DaryaftM.OperKind, Connection, Transaction, DatabaseName);
                foreach (KasrDetailModel KDM in DaryaftM.lstKasrDetail)
                {
                    KDM.GPardakhtDaryaftID = DaryaftM.GDaryaftID;
                    KasrDetailDAL.Insert(KDM.GPardakhtDaryaftID, KDM.OperKindID, KDM.GAccID, KDM.GTafzilID, KDM.GTafzilID5, KDM.GTafzilID6, KDM.Price, KDM.GCurrencyTypeID, KDM.CurrencyPrice, KDM.CurrencyRate, KDM.Description, KDM.GCompanyID, Connection, Transaction, DatabaseName);
                }
                DaryaftDetailDAL.DeleteByDaryaftID(DaryaftM.GDaryaftID, Connection, Transaction, DatabaseName);
                foreach (DaryaftDetailModel DDM in DaryaftM.lstDaryaftDetail)
                {
                    DDM.GDaryaftID = DaryaftM.GDaryaftID;
                    DaryaftDetailDAL.Insert(DDM.GDaryaftID, DDM.GAccID, DDM.GTafzilID, DDM.GTafzilID5, DDM.GTafzilID6, DDM.Price, DDM.GCurrencyTypeID, DDM.CurrencyPrice, DDM.CurrencyRate, DDM.pDescription, DDM.GCompanyID, Connection, Transaction, DatabaseName);
                }

                // All checks for this operation are deleted before lstChkd is written back through
                // InsertorUpdate, so the stored set ends up equal to lstChkd.
                ChkdDAL.DeleteByOperID(DaryaftM.GDaryaftID, Connection, Transaction, DatabaseName);

                DaryaftKartKhanDAL.DeleteByDaryaftID(DaryaftM.GDaryaftID, Connection, Transaction, DatabaseName);
                foreach (DaryaftKartKhanModel dkkm in DaryaftM.lstDaryaftKartKhan)
                {
                    dkkm.GDaryaftId = DaryaftM.GDaryaftID;
                    dkkm.DaryaftKartKhanId = DaryaftKartKhanDAL.Insert(dkkm, Connection, Transaction, DatabaseName);
                }

                foreach (ChkdModel CM in DaryaftM.lstChkd)
                {
                    CM.GOperID = DaryaftM.GDaryaftID;
                    ChkdDAL.InsertorUpdate(CM.GChkdID, CM.CheckNo, CM.SarDate, CM.CheckPrice, CM.CheckFor, CM.CheckSubject, CM.DaryaftDate, CM.GOperID, CM.OperKind, CM.CheckStatus, CM.HesabNo, CM.BranchName, CM.GCashID, CM.GParID, CM.GDarJarID, CM.BackNumber, CM.DarJarDate, CM.GAccountId, CM.VosolDate, CM.GSubDetailId_Dar, CM.GSubDetailId_Par, CM.OwnerNationalId, CM.OwnerChkdType, CM.ChkdBabat, CM.OwnerMantaghe, CM.GCompanyID, CM.DaryaftTypeCode, CM.GSubDetailId5_Dar, CM.GSubDetailId6_Dar, CM.IsRegSayad, CM.SayadDate, CM.SayadPeygiriNo, CM.SayadDesc, Connection, Transaction, DatabaseName);
                }

                // Loyalty rows follow the same rule as InsertUpdateBargeDaryaft: the stored row is
                // deleted whenever LoyalCardex is present and reinserted only for a positive
                // total.
                if ((DaryaftM.LoyalCardex != null))
                    LoyalKardexDAL.DeleteByGOperID(DaryaftM.GDaryaftID, DaryaftM.OperKind, DaryaftM.FinancialYear,
                        DaryaftM.LoyalCardex.CustomerLoyalCardID,
                        Connection, Transaction, DatabaseName);

                if (DaryaftM.LoyalCardex != null && (DaryaftM.LoyalCardex.LoyalPriceSadere + DaryaftM.LoyalCardex.WalletPriceSadere) > 0)
                {
                    DaryaftM.LoyalCardex.LkDesc = "دریافت شماره " + DaryaftM.DaryaftNo + " عطف " + DaryaftM.AtfNo;
                    DaryaftM.LoyalCardex.TotalPrice = DaryaftM.LoyalCardex.LoyalPriceSadere + DaryaftM.LoyalCardex.WalletPriceSadere;
                    DaryaftM.LoyalCardex.GOperID = DaryaftM.GDaryaftID;
                    DaryaftM.LoyalCardex.GLoyalKardexID = LoyalKardexDAL.Insert(DaryaftM.LoyalCardex, Connection, Transaction, DatabaseName);
                }

                GiftKardexDAL.DeleteByGOperID(DaryaftM.GDaryaftID, Connection, Transaction, DatabaseName);
                foreach (GiftKardexModel GK in DaryaftM.LstGiftKardex)
                {
                    GK.GOperID = DaryaftM.GDaryaftID;
                    GK.GGiftKardexID = GiftKardexDAL.Insert(GK, Connection, Transaction, DatabaseName);
                }

                SanadModel Sanad = new SanadModel();

                // SanadNo is set to empty even when an existing Sanad id is kept, unlike the other
                // save paths, which carry over sanad.SanadNo.
                if (DaryaftM.GSanadID != new Guid())
                {
                    Sanad.GSanadID = DaryaftM.GSanadID;
                    Sanad.SanadNo = "";
                }
                else
                {
                    Sanad.GSanadID = new Guid();
                    Sanad.SanadNo = "";
                }

                string AtfNo = "";
                if (DaryaftM.AtfNo.Trim() != "")
                    AtfNo = " عطف " + DaryaftM.AtfNo;
                Sanad.SanadDate = DaryaftM.DaryaftDate;
                if (DaryaftM.Description == "")
                    Sanad.SanadDesc = " دریافت " + DaryaftM.DaryaftNo + AtfNo + " تاریخ " + DaryaftM.DaryaftDate;
                else
                    Sanad.SanadDesc = DaryaftM.Description;
                Sanad.OperKind = DaryaftM.OperKind;
                Sanad.GOperID = DaryaftM.GDaryaftID;
                Sanad.Status = "0";
                Sanad.FinancialYear = DaryaftM.FinancialYear;
                Sanad.CreatedBy = DaryaftM.CreatedBy;
                Sanad.CreatedDate = DaryaftM.RegDate;
                Sanad.LastUpdatedBy = DaryaftM.LastUpdatedBy;
                Sanad.LastUpdatedDate = DaryaftM.LastUpdatedDate;
                Sanad.OkBy = DaryaftM.OkBy;
                Sanad.OkDate = DaryaftM.OkDate;
                if (Sanad.OkDate == null)
                    Sanad.OkDate = "";
                decimal sumSanadPrice = 0;

                List<SanadradModel> lstSanadrad = new List<SanadradModel>();
                SanadradModel SAN = new SanadradModel();
                // The cash row has no null guard on Cash and reads the first detail's TafzilName,
                // so it needs both whenever CashPrice is positive.
                if (DaryaftM.CashPrice > 0)
                {
                    string sanadRadifDesc = "وجه نقد " + AtfNo + " دریافت " + DaryaftM.DaryaftNo + " تاریخ " + DaryaftM.DaryaftDate + " " + DaryaftM.lstDaryaftDetail[0].TafzilName;

                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = DaryaftM.Cash.GAccID;
                    SAN.Debit = DaryaftM.CashPrice;
                    SAN.Credit = 0;
                    SAN.AccKind = 0;
                    SAN.Description = sanadRadifDesc;
                    SAN.SerialId = 0;
                    sumSanadPrice += DaryaftM.CashPrice;
                    SAN.GSubDetailID = DaryaftM.Cash.GTafzilID;
                    SAN.GSubDetailID5 = DaryaftM.Cash.GTafzilID5;
                    SAN.GSubDetailID6 = DaryaftM.Cash.GTafzilID6;
                    SAN.GCurrencyTypeID = DaryaftM.GCurrencyTypeIDNaghd;
                    SAN.CurrencyPrice = DaryaftM.CurrencyPriceNaghd;
                    SAN.CurrencyRate = DaryaftM.CurrencyRateNaghd;
                    Sanad.lstSanadrad.Add(SAN);
                }


                if (DaryaftM.FishPrice > 0)
                {
                    SAN = new SanadradModel();
                    string sanadRadifDesc = "فيش / حواله شماره " + DaryaftM.FishNo + " " + AtfNo + " دریافت " + DaryaftM.DaryaftNo + " تاریخ " + DaryaftM.DaryaftDate + " " + DaryaftM.lstDaryaftDetail[0].TafzilName;

                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = DaryaftM.accountNo.GBankID;
                    SAN.Debit = DaryaftM.FishPrice;
                    SAN.Credit = 0;
                    SAN.AccKind = 0;
                    SAN.Description = sanadRadifDesc;
                    SAN.SerialId = 0;
                    sumSanadPrice += DaryaftM.FishPrice;
                    SAN.GSubDetailID = DaryaftM.accountNo.GBankSubDetailID4;
                    SAN.GSubDetailID5 = DaryaftM.accountNo.GBankSubDetailID5;
                    SAN.GSubDetailID6 = DaryaftM.accountNo.GBankSubDetailID6;
                    SAN.GCurrencyTypeID = DaryaftM.GCurrencyTypeIDBank;
                    SAN.CurrencyPrice = DaryaftM.CurrencyPriceBank;
                    SAN.CurrencyRate = DaryaftM.CurrencyRateBank;
                    Sanad.lstSanadrad.Add(SAN);
                }

                List<DaryaftKartKhanModel> LstDaryaftKartKhanModel = new List<DaryaftKartKhanModel>();

                foreach (DaryaftKartKhanModel dkkm in DaryaftM.lstDaryaftKartKhan)
                {
                    bool gt = false;
                    foreach (DaryaftKartKhanModel GroupedKartKhan in LstDaryaftKartKhanModel)
                    {
                        if (dkkm.GKartKhanID == GroupedKartKhan.GKartKhanID)
                        {
                            gt = true;
                            GroupedKartKhan.KartkhanPrice += dkkm.KartkhanPrice;
                            break;
                        }
                    }
                    if (!gt)
                        LstDaryaftKartKhanModel.Add(new DaryaftKartKhanModel
                        {
                            CardNo = dkkm.CardNo,
                            DaryaftKartKhanId = dkkm.DaryaftKartKhanId,
                            GDaryaftId = dkkm.GDaryaftId,
                            GKartKhanID = dkkm.GKartKhanID,
                            KartKhanName = dkkm.KartKhanName,
                            KartkhanPrice = dkkm.KartkhanPrice,
                            TerminalNo = dkkm.TerminalNo,
                            TransDate = dkkm.TransDate,
                            TransNo = dkkm.TransNo
                        });
                }

                foreach (DaryaftKartKhanModel GroupedKartKhan in LstDaryaftKartKhanModel)
                {
                    KartkhanModel KM = KartkhanDAL.Select(GroupedKartKhan.GKartKhanID, Connection, Transaction, DatabaseName);
                    string sanadRadifDesc = "کارتخوان " + KM.TerminalNo + " " + AtfNo + " دریافت " + DaryaftM.DaryaftNo + ": " + DaryaftM.Description;
                    if (!DaryaftM.RegSanadDateNo)
                        sanadRadifDesc = "کارتخوان " + KM.TerminalNo + ": " + DaryaftM.Description;
                    SAN = new SanadradModel();
                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = KM.GAccID;
                    SAN.Debit = GroupedKartKhan.KartkhanPrice;
                    SAN.Credit = 0;
                    SAN.AccKind = 0;
                    SAN.Description = sanadRadifDesc;
                    SAN.SerialId = 0;
                    sumSanadPrice += GroupedKartKhan.KartkhanPrice;
                    SAN.GSubDetailID = KM.GTafzilID;
                    SAN.GSubDetailID5 = KM.GTafzilID5;
                    SAN.GSubDetailID6 = KM.GTafzilID6;
                    SAN.GCurrencyTypeID = Guid.Empty;
                    SAN.CurrencyPrice = 0;
                    SAN.CurrencyRate = 0;
                    Sanad.lstSanadrad.Add(SAN);
                }

                // All checks are posted as regular debits, and there is no Tamin branch in this
                // path.
                foreach (ChkdModel CM in DaryaftM.lstChkd_All)
                {
                    string sanadRadifDesc = "چک " + CM.CheckNo + " سررسید " + CM.SarDate + " " + AtfNo + " دریافت " + DaryaftM.DaryaftNo + " بابت " + CM.CheckSubject + " " + CM.SubDetailName_Dar;

                    SAN = new SanadradModel();
                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = CM.Cash.GAccDarID;
                    SAN.Debit = CM.CheckPrice;
                    SAN.Credit = 0;
                    SAN.AccKind = 0;
                    SAN.Description = sanadRadifDesc;
                    SAN.SerialId = CM.ChkdID;
                    sumSanadPrice += CM.CheckPrice;
                    SAN.GSubDetailID = CM.Cash.GDarTafzilID;
                    SAN.GSubDetailID5 = CM.Cash.GDarTafzilID5;
                    SAN.GSubDetailID6 = CM.Cash.GDarTafzilID6;
                    SAN.GCurrencyTypeID = Guid.Empty;
                    SAN.CurrencyPrice = 0;
                    SAN.CurrencyRate = 0;

                    Sanad.lstSanadrad.Add(SAN);
                }
                decimal totDaryaft = 0;

                // Every detail gets a credit row, and totDaryaft accumulates the credit total for
                // the Other comparison.
                foreach (DaryaftDetailModel DDM in DaryaftM.lstDaryaftDetail)
                {
                        SAN = new SanadradModel();
                        string sanadRadifDesc = DDM.pDescription + " دریافت " + DaryaftM.DaryaftNo + " " + DDM.TafzilName;
                        SAN.GSanadID = Sanad.GSanadID;
                        SAN.GAccID = DDM.GAccID;
                        SAN.Debit = 0;
                        SAN.Credit = DDM.Price;
                        SAN.AccKind = 0;
                        SAN.Description = sanadRadifDesc;
                        SAN.SerialId = 0;
                        totDaryaft = totDaryaft + DDM.Price;
                        SAN.GSubDetailID = DDM.GTafzilID;
                        SAN.GSubDetailID5 = DDM.GTafzilID5;
                        SAN.GSubDetailID6 = DDM.GTafzilID6;
                        SAN.GCurrencyTypeID = DDM.GCurrencyTypeID;
                        SAN.CurrencyPrice = DDM.CurrencyPrice;
                        SAN.CurrencyRate = DDM.CurrencyRate;
                        Sanad.lstSanadrad.Add(SAN);

                }
                // A separate SAN1 variable holds the loyalty row. The debit and currency rules are
                // the same as in InsertUpdateBargeDaryaft, with descriptions that omit
                // DaryaftM.Description.
                if (DaryaftM.LoyalCardex != null && (DaryaftM.LoyalCardex.LoyalPriceSadere + DaryaftM.LoyalCardex.WalletPriceSadere) > 0)
                {
                    SanadradModel SAN1 = new SanadradModel();
                    string sanadRadifDesc = "کسر از محل اعتبار لویال کارت دریافت " + DaryaftM.DaryaftNo + " طرف مقابل " + DaryaftM.lstDaryaftDetail[0].TafzilName;
                    if (!DaryaftM.RegSanadDateNo)
                        sanadRadifDesc = "کسر از محل اعتبار لویال کارت، طرف مقابل " + DaryaftM.lstDaryaftDetail[0].TafzilName;
                    SAN1.GSanadID = Sanad.GSanadID;
                    SAN1.GAccID = DaryaftM.LoyalCardex.GLoyalPayAccID;
                    SAN1.Debit = DaryaftM.LoyalCardex.LoyalPriceSadere + DaryaftM.LoyalCardex.WalletPriceSadere;
                    SAN1.Credit = 0;
                    SAN1.AccKind = 0;
                    SAN1.Description = sanadRadifDesc;
                    SAN1.SerialId = 0;
                    sumSanadPrice += (DaryaftM.LoyalCardex.LoyalPriceSadere + DaryaftM.LoyalCardex.WalletPriceSadere);
                    SAN1.GSubDetailID = DaryaftM.LoyalCardex.GLoyalPayTafzilID;
                    SAN1.GSubDetailID5 = DaryaftM.LoyalCardex.GLoyalPayTafzilID5;
                    SAN1.GSubDetailID6 = DaryaftM.LoyalCardex.GLoyalPayTafzilID6;
                    SAN1.GCurrencyTypeID = DaryaftM.lstDaryaftDetail[0].GCurrencyTypeID;
                    SAN1.CurrencyRate = DaryaftM.lstDaryaftDetail[0].CurrencyRate;
                    SAN1.CurrencyPrice = DaryaftM.lstDaryaftDetail[0].CurrencyRate == 0 ? 0 : (DaryaftM.LoyalCardex.LoyalPriceSadere + DaryaftM.LoyalCardex.WalletPriceSadere) / DaryaftM.lstDaryaftDetail[0].CurrencyRate;

                    Sanad.lstSanadrad.Add(SAN1);
                }

                decimal GiftPriceSadere = 0;
                foreach (GiftKardexModel GK in DaryaftM.LstGiftKardex)
                    GiftPriceSadere += GK.SaderePrice;

                // The gift debit uses the summed SaderePrice and the first gift row's account and
                // sub-details.
                if (GiftPriceSadere > 0)
                {
                    SanadradModel SAN1 = new SanadradModel();
                    string sanadRadifDesc = "کسر از محل اعتبار گیفت کارت دریافت " + DaryaftM.DaryaftNo + " طرف مقابل " + DaryaftM.lstDaryaftDetail[0].TafzilName;
                    if (!DaryaftM.RegSanadDateNo)
                        sanadRadifDesc = "کسر از محل اعتبار گیفت کارت، طرف مقابل " + DaryaftM.lstDaryaftDetail[0].TafzilName;
                    SAN1.GSanadID = Sanad.GSanadID;
                    SAN1.GAccID = DaryaftM.LstGiftKardex[0].GGiftPayAccID;
                    SAN1.Debit = GiftPriceSadere;
                    SAN1.Credit = 0;
                    SAN1.AccKind = 0;
                    SAN1.Description = sanadRadifDesc;
                    SAN1.SerialId = 0;
                    sumSanadPrice += GiftPriceSadere;
                    SAN1.GSubDetailID = DaryaftM.LstGiftKardex[0].GGiftPayTafzilID;
                    SAN1.GSubDetailID5 = DaryaftM.LstGiftKardex[0].GGiftPayTafzilID5;
                    SAN1.GSubDetailID6 = DaryaftM.LstGiftKardex[0].GGiftPayTafzilID6;
                    SAN1.GCurrencyTypeID = DaryaftM.lstDaryaftDetail[0].GCurrencyTypeID;
                    SAN1.CurrencyRate = DaryaftM.lstDaryaftDetail[0].CurrencyRate;
                    SAN1.CurrencyPrice = DaryaftM.lstDaryaftDetail[0].CurrencyRate == 0 ? 0 : GiftPriceSadere / DaryaftM.lstDaryaftDetail[0].CurrencyRate;

                    Sanad.lstSanadrad.Add(SAN1);
                }
                // Kasr debit descriptions always include the number and counterparty, with no
                // RegSanadDateNo variant.
                foreach (KasrDetailModel KDM in DaryaftM.lstKasrDetail)
                {
                    string Description = DaryaftM.Description;
                    SAN = new SanadradModel();
                    SAN.GSanadID = Sanad.GSanadID;
                    SAN.GAccID = KDM.GAccID;
                    SAN.Debit = KDM.Price;
                    SAN.Credit = 0;
                    SAN.AccKind = 0;
                    SAN.Description = KDM.Description + " دریافت " + DaryaftM.DaryaftNo + " طرف مقابل " + DaryaftM.lstDaryaftDetail[0].TafzilName;
                    SAN.SerialId = 0;
                    sumSanadPrice += KDM.Price;
                    SAN.GSubDetailID = KDM.GTafzilID;
                    SAN.GSubDetailID5 = KDM.GTafzilID5;
                    SAN.GSubDetailID6 = KDM.GTafzilID6;
                    SAN.GCurrencyTypeID = KDM.GCurrencyTypeID;
                    SAN.CurrencyPrice = KDM.CurrencyPrice;
                    SAN.CurrencyRate = KDM.CurrencyRate;

                    Sanad.lstSanadrad.Add(SAN);
                }
                // The gap is measured after the cash, bank, card, check, loyalty, gift and Kasr
                // debits have all been added to sumSanadPrice.
                if ((DaryaftM.OtherGAccID != new Guid()) && (totDaryaft - sumSanadPrice) > 0)
                {
                    SanadradModel SAN1 = new SanadradModel();
                    string sanadRadifDesc = DaryaftM.Description + " دریافت " + DaryaftM.DaryaftNo + " طرف مقابل " + DaryaftM.lstDaryaftDetail[0].TafzilName;

                    SAN1.GSanadID = Sanad.GSanadID;
                    SAN1.GAccID = DaryaftM.OtherGAccID;
                    SAN1.Debit = totDaryaft - sumSanadPrice;
                    SAN1.Credit = 0;
                    SAN1.AccKind = 0;
                    SAN1.Description = sanadRadifDesc;
                    SAN1.SerialId = 0;
                    SAN1.GSubDetailID = DaryaftM.OtherGTafzilID;
                    SAN1.GSubDetailID5 = DaryaftM.OtherGTafzilID5;
                    SAN1.GSubDetailID6 = DaryaftM.OtherGTafzilID6;
                    SAN1.GCurrencyTypeID = DaryaftM.GCurrencyTypeIDOther;
                    SAN1.CurrencyRate = DaryaftM.CurrencyRateOther;
                    SAN1.CurrencyPrice = DaryaftM.CurrencyRateOther == 0 ? 0 : (totDaryaft - sumSanadPrice) / DaryaftM.CurrencyRateOther;
                    Sanad.lstSanadrad.Add(SAN1);
                }

                // Inserted without a CheckCredSanad call, in any system mode.
                Sanad.GSanadID = SanadData.Insert(Sanad, Connection, Transaction, DatabaseName);
                DaryaftM.sanad = Sanad;

                DaryaftDAL.InsertSanadID(Sanad.GSanadID, DaryaftM.GDaryaftID, Connection, Transaction, DatabaseName);


                Transaction.Commit();
                Transaction = null;
                DorsanexConnectionManager.CloseConnection(Connection, Transaction);
            }
            catch
            {
                Transaction.Rollback();
                Transaction = null;
                // result is set to false, but the rethrow that follows means callers see the
                // exception rather than a return value.
                result = false;
                DorsanexConnectionManager.CloseConnection(Connection, Transaction);
                throw;
            }
            return result;
        }

        /// <summary>
        /// Loads the Daryaft list for a year and status code, then fills each record with every
        /// child list, its Cash, bank account and Sanad with rows. Each record costs several
        /// separate DAL reads outside any transaction.
        /// </summary>
        public List<DaryaftModel> SelectAllForTransfer(int FinancialYear, int SentStatusCode, string DatabaseName = "")
        {
            List<DaryaftModel> lstDaryaft = DaryaftDAL.SelectAll(FinancialYear, SentStatusCode, null, null, DatabaseName);
            foreach (var DM in lstDaryaft)
            {
                DM.lstDaryaftDetail = DaryaftDetailDAL.Selectd(DM.GDaryaftID, null, null, DatabaseName);
                DM.lstChkd = ChkdDAL.SelectByOperID(DM.GDaryaftID, null, null, DatabaseName);
                DM.lstDaryaftKartKhan = DaryaftKartKhanDAL.SelectAll(DM.GDaryaftID, null, null, DatabaseName);
                DM.Cash = CashDAL.Select(DM.GCashID, null, null, DatabaseName);
                DM.accountNo = AccountNoDAL.SelectByBankID(DM.GBankID, null, null, DatabaseName);
                DM.lstKasrDetail = KasrDetailDAL.SelectByParDarID(DM.GDaryaftID, DM.OperKind, null, null, DatabaseName);
                DM.LoyalCardex = LoyalKardexDAL.SelectByGOperID(DM.GDaryaftID, DM.OperKind, DM.FinancialYear, null, null, DatabaseName);
                DM.LstGiftKardex = GiftKardexDAL.SelectAllByGOperID(DM.GDaryaftID, DM.OperKind, null, null, DatabaseName);
                // lstChkd_All is filled by the same query as lstChkd, so both lists hold every
                // stored check of the record.
                DM.lstChkd_All = ChkdDAL.SelectByOperID(DM.GDaryaftID, null, null, DatabaseName);
                // An empty list, so code that iterates lstDeletedChkd finds nothing to delete
                // instead of hitting null.
                DM.lstDeletedChkd = new List<ChkdModel>();
                DM.lstDaryaftKartKhan = DaryaftKartKhanDAL.SelectAll(DM.GDaryaftID, null, null, DatabaseName);
                // The Sanad is read by the stored GSanadID only. Its rows are loaded, ordered by
                // "PriceKind, SanadradId", only when the Sanad exists.
                DM.sanad = SanadData.Select(DM.GSanadID, null, null, DatabaseName);
                if (DM.sanad != null)
                    DM.sanad.lstSanadrad = SanadradData.SelectAll(DM.GSanadID, "PriceKind, SanadradId", null, null, DatabaseName);
            }
            return lstDaryaft;
        }

        /// <summary>
        /// Writes the given status code for the model's GDaryaftID outside any transaction.
        /// InsertUpdateBargeDaryaft sets the code back to 0 on its next save.
        /// </summary>
        public void UpdateSentStatus(DaryaftModel DaryaftM, int SentStatusCode, string DatabaseName = "")
        {
            DaryaftDAL.UpdateSentStatus(DaryaftM.GDaryaftID, SentStatusCode, null, null, DatabaseName);
        }
    }
}
