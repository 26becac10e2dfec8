/*
 * Business-layer operations on batches of cheque transactions. Each batch has a master row, one
 * history row per cheque (TransChkdDAL), stored cheque state (ChkdDAL) and, for most kinds, a
 * linked voucher (SanadData and SanadradData). The simple CRUD members pass straight through to
 * TransChkdMasterDAL with no connection or transaction. The Insert_Update_* methods first undo the
 * previous version of a batch, then save the master, write new history rows, update the cheques
 * and rebuild a voucher with one debit and one credit row per cheque. The Delete_* methods reverse
 * a batch and remove the master last. Each multi-step method runs on one SqlTransaction, commits
 * only after every step succeeds, and otherwise rolls back and rethrows.
 */
using System;
using System.Data;
using System.Collections.Generic;

using JalnovoAccModel;
using JalnovoAccData;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Transactions;
using DORSANEX.CommonLibrary;

namespace ZalnoNix
{
    /// <summary>
    /// Marks the class for the design-time data-source tools of System.ComponentModel. It does not
    /// change how any method below behaves at run time.
    /// </summary>
    [DataObject]
    public class TransChkdMasterBLL
    {
        /// <summary>
        /// The class declares no fields, so an instance carries no state between calls. Every
        /// method works only from its arguments and the database, and one instance can serve any
        /// sequence of calls.
        /// </summary>
        public TransChkdMasterBLL()
        {
        }

        /// <summary>
        /// Passes null for both connection and transaction, so the row is written outside any
        /// transaction opened in this class. The Guid returned is whatever the DAL insert hands
        /// back; the initial value of GResult is always overwritten before it is returned.
        /// </summary>
        public Guid Insert(TransChkdMasterModel transchkdmasterModel, string DatabaseName = "")
        {
            #region Set Values
            Guid GResult = new Guid();
            #endregion
            GResult = TransChkdMasterDAL.Insert(transchkdmasterModel, null, null, DatabaseName);
            return GResult;
        }
        /// <summary>
        /// Only GTransChkdMasterId is read from the argument, and all other fields of the model are
        /// ignored. A null argument returns null at once, without any database call.
        /// </summary>
        public TransChkdMasterModel Select(TransChkdMasterModel transchkdmasterModel, string DatabaseName = "")
        {
            #region Set Values
            #endregion
            if (transchkdmasterModel != null)
                return TransChkdMasterDAL.Select(transchkdmasterModel.GTransChkdMasterId, null, null, DatabaseName);
            else
                return null;
        }

        /// <summary>
        /// Returns the DAL list as is, with no filtering or child loading here. This differs from
        /// SelectForTransfer, which also loads history rows, cheques and the voucher for each
        /// master.
        /// </summary>
        public List<TransChkdMasterModel> SelectAll(string DatabaseName = "")
        {
            #region Set Values
            #endregion
            return TransChkdMasterDAL.SelectAll(null, null, DatabaseName);
        }
        /// <summary>
        /// Forwards the model to the DAL with a null connection and transaction. No history rows,
        /// cheques or voucher are touched, and no check on the model is made here.
        /// </summary>
        public void Update(TransChkdMasterModel TransChkdMaster, string DatabaseName = "")
        {
            #region Set Values
            #endregion
            TransChkdMasterDAL.Update(TransChkdMaster, null, null, DatabaseName);
        }


        private bool CanDelete(TransChkdMasterModel transchkdmasterModel, string DatabaseName = "")
        {
            return true;
        }

        /// <summary>
        /// Reads GTransChkdMasterId from the argument, so a null model throws
        /// NullReferenceException before the DAL is reached. Only the master row is targeted.
        /// History rows, the voucher and cheque state are left as they are, unlike the Delete_*
        /// methods further down.
        /// </summary>
        public void Delete(TransChkdMasterModel transchkdmasterModel, string DatabaseName = "")
        {
            TransChkdMasterDAL.Delete(transchkdmasterModel.GTransChkdMasterId, null, null, DatabaseName);
        }


        /// <summary>
        /// Removes a Vakhast-from-bank batch in one transaction. The steps are an optional voucher
        /// check, deletion of the history rows, deletion of the voucher through GuCode, a
        /// per-cheque status rollback with VakhastFromBankDate cleared, one bulk cheque update and,
        /// last, deletion of the master. If any step throws, every earlier step is rolled back and
        /// the exception reaches the caller.
        /// </summary>
        public void Delete_VakhastChkd(TransChkdMasterModel TransChkdMaster, List<ChkdModel> LstChkd, Guid GuCode, string DatabaseName = "")
        {
            #region Set Values
            // GetConnection must return an open connection, because SqlConnection.BeginTransaction
            // throws InvalidOperationException on a closed one. Every DAL call below receives this
            // connection and transaction, so all of them commit or roll back together.
            SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction SqlTran = SqlCon.BeginTransaction();
            #endregion
            try
            {
                #region Check Ok Sanads
                // The voucher check runs only under the system-type condition. It gets the stored
                // voucher id, the batch date and the FromDarLast option. It runs before any
                // delete, so if it throws, nothing has been changed yet and the rollback has
                // nothing to undo.
                if (AHelper.SystemType == Aplus.Argess)//فقط برای طرح سنتی فعال شود
                {
                    SanadData.CheckCredSanad(TransChkdMaster.GSanadId, TransChkdMaster.TransDate, (byte)FormConstant.SanadRadif.FromDarLast, SqlCon, SqlTran, DatabaseName);
                }
                #endregion

                #region Delete TransChkds
                // The batch's history rows are removed before the status lookups in the loop
                // below. SelectByRowId therefore sees only rows written by other batches, not the
                // rows being undone.
                TransChkdDAL.DeleteByTransChkdMasterId(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Delete Sanad
                // GuCode is passed through unchanged to SanadData.Delete. No method in this class
                // reads it.
                SanadData.Delete(TransChkdMaster.GSanadId, GuCode, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Update Cheques
                // Each cheque's status is rebuilt from the history row just before this batch's
                // row. A cheque with RowId 4 takes its CheckStatus from row 3. If the lookup
                // returns null, for example when RowId 1 asks for row 0, CheckStatus becomes an
                // empty string.
                foreach (ChkdModel item in LstChkd)
                {
                    item.VakhastFromBankDate = "";
                    TransChkdModel TC = TransChkdDAL.SelectByRowId(item.GChkdID, item.RowId - 1, SqlCon, SqlTran, DatabaseName);
                    item.CheckStatus = TC == null ? "" : TC.CheckStatus;
                }
                // The loop above changes only the in-memory ChkdModel objects. This single call is
                // what writes all of them to the database, inside the same transaction.
                ChkdDAL.UpdateStatus(LstChkd, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Delete Transaction
                // The master row is deleted only after its history rows and voucher are gone, so
                // it is the final write before the commit.
                TransChkdMasterDAL.Delete(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region while All Operations Are ok
                // SqlTran is set to null right after Commit. CloseConnection therefore receives a
                // null transaction on both the success path and the failure path.
                SqlTran.Commit();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                #endregion
            }
            catch
            {
                #region While Something was Wrong
                // Rollback undoes every step run so far, including the voucher deletion and the
                // cheque updates. The bare throw then rethrows the original exception with its
                // stack trace intact.
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                throw;
                #endregion
            }
        }
        /// <summary>
        /// Saves a new or edited Vakhast-from-bank batch and rebuilds its voucher. ListOldChkd
        /// holds the cheques of the batch's previous version, which are undone first. LstChkd holds
        /// the cheques now in the batch, which are written afterwards. The same TransChkdMaster
        /// object is returned, carrying the GTransChkdMasterId, GSanadId and SanadNo set along the
        /// way.
        /// </summary>
        public TransChkdMasterModel Insert_Update_VakhastChkd(TransChkdMasterModel TransChkdMaster, List<ChkdModel> LstChkd, List<ChkdModel> ListOldChkd, string DatabaseName = "")
        {
            #region Set Values
            SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction SqlTran = SqlCon.BeginTransaction();
            #endregion
            try
            {
                #region Update Vakhast
                #region Delete Transchkd
                // Deleting the previous history rows first lets an edit rewrite them from scratch.
                // For a new batch the id is still Guid.Empty at this point, and that value is what
                // the DAL receives.
                TransChkdDAL.DeleteByTransChkdMasterId(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Delete Sanad
                // Only the voucher's rows are deleted here, not the voucher itself. An existing
                // voucher keeps its GSanadId and SanadNo, and both are reused when SNTemp is built
                // below.
                SanadradData.DeleteBySanadID(TransChkdMaster.GSanadId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Update ChkdStatus
                // Each old cheque has VakhastFromBankDate cleared and its status set back from the
                // history row at RowId - 1. Its stored state then no longer reflects the previous
                // version of this batch.
                foreach (ChkdModel item in ListOldChkd)
                {
                    item.VakhastFromBankDate = "";
                    TransChkdModel TC = TransChkdDAL.SelectByRowId(item.GChkdID, item.RowId - 1, SqlCon, SqlTran, DatabaseName);
                    item.CheckStatus = TC == null ? "" : TC.CheckStatus;
                }
                ChkdDAL.UpdateStatus(ListOldChkd, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Insert/Update TransChkdMaster
                // Guid.Empty marks a new batch. The DAL insert returns the new id, and it is
                // stored on the model before any history row or the voucher's GOperID uses it. An
                // edited batch keeps its id and is updated in place.
                if (TransChkdMaster.GTransChkdMasterId == Guid.Empty)
                    TransChkdMaster.GTransChkdMasterId = TransChkdMasterDAL.Insert(TransChkdMaster, SqlCon, SqlTran, DatabaseName);
                else
                    TransChkdMasterDAL.Update(TransChkdMaster, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Insert TransChkd
                // Writes one history row per current cheque. The batch supplies date, kind,
                // description, year and company, and the cheque supplies account, cash and RowId.
                // The batch id is passed in two positions, and a fixed code string and a fixed
                // description text are passed for every row.
                foreach (ChkdModel Item in LstChkd)
                    TransChkdDAL.Insert(Item.GChkdID, TransChkdMaster.TransDate, TransChkdMaster.OperKind, TransChkdMaster.Description,
                        Item.AccountNo.GAccountId, Item.GCashID, Guid.Empty, "0001", TransChkdMaster.FinancialYear, "واخواست چک از بانک",
                        TransChkdMaster.GTransChkdMasterId, Item, TransChkdMaster.GCompanyID, Guid.Empty, Item.RowId, TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Update Cheques
                // Writes the state currently held on the LstChkd objects as the caller supplied
                // them. This method does not change those objects before this call.
                ChkdDAL.UpdateStatus(LstChkd, SqlCon, SqlTran, DatabaseName);
                #endregion
                #endregion

                #region Insert/Update Sanad
                #region Insert Sanad

                // SNTemp gathers the voucher header and all of its rows in memory. It is saved
                // once, by SanadData.Insert, after every row has been added.
                SanadModel SNTemp = new SanadModel();

                #region Set SanadModel Values
                // When the batch already has a voucher, its id and number are carried over so the
                // rebuilt voucher replaces the old one's content. A new batch starts with
                // Guid.Empty and an empty SanadNo.
                if (TransChkdMaster.GSanadId != Guid.Empty)
                {
                    SNTemp.GSanadID = TransChkdMaster.GSanadId;
                    SNTemp.SanadNo = TransChkdMaster.SanadNo;
                }
                else
                {
                    SNTemp.GSanadID = Guid.Empty;
                    SNTemp.SanadNo = "";
                }

                SNTemp.SanadDate = TransChkdMaster.TransDate;
                // The header text joins a fixed phrase, the cheque count and the batch number.
                // With 3 cheques and TransChkdNo "27", the text contains "3" followed later by
                // "27".
                SNTemp.SanadDesc = "واخواست " + LstChkd.Count.ToString() + " فقره چک شماره " + TransChkdMaster.TransChkdNo;
                SNTemp.OperKind = TransChkdMaster.OperKind;
                // GOperID ties the voucher to the batch. It is read after the master insert or
                // update above, so for a new batch it already holds the real id rather than
                // Guid.Empty.
                SNTemp.GOperID = TransChkdMaster.GTransChkdMasterId;
                // The rebuilt voucher is always saved with Status "0", an empty OkBy and an empty
                // OkDate, whatever values the earlier voucher had.
                SNTemp.Status = "0";
                SNTemp.FinancialYear = TransChkdMaster.FinancialYear;
                SNTemp.CreatedBy = TransChkdMaster.CreatedBy;
                SNTemp.CreatedDate = TransChkdMaster.CreatedDate;
                SNTemp.LastUpdatedBy = TransChkdMaster.LastUpdatedBy;

                if (TransChkdMaster.LastUpdatedDate != null)
                    SNTemp.LastUpdatedDate = TransChkdMaster.LastUpdatedDate;
                else
                    SNTemp.LastUpdatedDate = string.Empty;

                SNTemp.OkBy = Guid.Empty;
                SNTemp.OkDate = "";

                if (SNTemp.OkDate == null)
                    SNTemp.OkDate = "";
                #endregion

                #region Make SanadradModel Values
                List<SanadradModel> LstSanadrad = new List<SanadradModel>();
                // First pass: one debit row per cheque for its CheckPrice. The account comes from
                // the cheque's cash. GAccVakhId is used when the cheque has either Vakhast date
                // set and the cash defines that account; otherwise GAccDarID is used, together
                // with the cash's three GDarTafzil sub-details.
                foreach (ChkdModel Item in LstChkd)
                {
                    SanadradModel SanadradModelItem = new SanadradModel();
                    // The row text joins fixed phrases with CheckNo, SarDate, BackNumber and the
                    // account name. The credit rows in the second pass use the same text without
                    // the account name.
                    string StrSanadradDescription = "واخواست چک " + Item.CheckNo + " سررسید " + Item.SarDate + " پ/ن " + Item.BackNumber + " ( " + Item.AccountNo.AccountName + ")";

                    #region Set SanadradModel Values
                    SanadradModelItem.GSanadID = SNTemp.GSanadID;
                    #region Set CashAccount
                    //بررسی اینکه این چک قبل از وصول به صورت 
                    //واخواست از مشتری حسابداری شده است یا خیر
                    //چنانچه قبلا از مشتری واخواست شده باشد
                    //باید از بانک ورودی چک واخواست شود
                    //و چنانچه قبلا از بانک واخواست نشده باشد
                    //باید از مشتری واخواست شود

                    if ((Item.VakhastFromBankDate != "" || Item.VakhastFromCustomerDate != "") && Item.Cash.GAccVakhId != Guid.Empty)
                    {
                        //حساب واخواست بانکی
                        SanadradModelItem.GAccID = Item.Cash.GAccVakhId;
                        //تفصیل بانک در تفصیل بانکی حساب واخواست می نشیند

                        if (Item.Cash.GVakhTafzilId != Guid.Empty)
                            SanadradModelItem.GSubDetailID = Item.Cash.GVakhTafzilId;

                        //تفصیل ردیف بانکی چک در تفصیل 5ام حساب واخواست قرار می گیرد
                        SanadradModelItem.GSubDetailID5 = Item.GSubDetailId5_Dar;
                        //تفصیل ردیف بانکی چک در تفصیل 6ام حساب واخواست قرار می گیرد
                        SanadradModelItem.GSubDetailID6 = Item.GSubDetailId6_Dar;

                        // At most one slot is filled from GSubDetailId_Dar: the first empty one in
                        // the order 1, 5, 6. Example: the cash has GVakhTafzilId and the cheque's
                        // GSubDetailId5_Dar is empty. Slot 1 keeps the cash value, slot 5 gets
                        // GSubDetailId_Dar, and slot 6 is replaced by the cash's GVakhTafzilId6.
                        // When all three slots are already set, GSubDetailId_Dar is not used.
                        if (SanadradModelItem.GSubDetailID == Guid.Empty)
                            SanadradModelItem.GSubDetailID = Item.GSubDetailId_Dar;
                        else if (SanadradModelItem.GSubDetailID5 == Guid.Empty)
                        {
                            SanadradModelItem.GSubDetailID5 = Item.GSubDetailId_Dar;
                            SanadradModelItem.GSubDetailID6 = Item.Cash.GVakhTafzilId6;
                        }
                        else if (SanadradModelItem.GSubDetailID6 == Guid.Empty)
                            SanadradModelItem.GSubDetailID6 = Item.GSubDetailId_Dar;
                    }
                    else
                    {
                        SanadradModelItem.GAccID = Item.Cash.GAccDarID;
                        SanadradModelItem.GSubDetailID = Item.Cash.GDarTafzilID;
                        SanadradModelItem.GSubDetailID5 = Item.Cash.GDarTafzilID5;
                        SanadradModelItem.GSubDetailID6 = Item.Cash.GDarTafzilID6;
                    }
                    #endregion

                    // The debit equals the cheque's CheckPrice. Credit, AccKind and SerialId are
                    // zero, and the currency type, price and rate are left empty or zero on every
                    // row.
                    SanadradModelItem.Debit = Item.CheckPrice;
                    SanadradModelItem.Credit = 0;
                    SanadradModelItem.AccKind = 0;
                    SanadradModelItem.Description = StrSanadradDescription;
                    SanadradModelItem.SerialId = 0;
                    SanadradModelItem.GCurrencyTypeID = Guid.Empty;
                    SanadradModelItem.CurrencyPrice = 0;
                    SanadradModelItem.CurrencyRate = 0;
                    #endregion

                    SNTemp.lstSanadrad.Add(SanadradModelItem);
                }

                // Second pass: one credit row per cheque for the same CheckPrice, posted to the
                // cheque account's GDarjID with its GDarj sub-details. The voucher therefore
                // balances. Cheques of 100 and 250 give four rows: debits of 350, credits of 350,
                // with both debit rows listed before both credit rows.
                foreach (ChkdModel Item in LstChkd)
                {
                    SanadradModel SanadradModelItem = new SanadradModel();
                    string StrSanadradDescription = "واخواست چک " + Item.CheckNo + " سررسید " + Item.SarDate + " پ/ن " + Item.BackNumber;

                    #region Set SanadradModel Values
                    SanadradModelItem.GSanadID = SNTemp.GSanadID;
                    SanadradModelItem.GAccID = Item.AccountNo.GDarjID;
                    SanadradModelItem.Debit = 0;
                    SanadradModelItem.Credit = Item.CheckPrice;
                    SanadradModelItem.AccKind = 0;
                    SanadradModelItem.Description = StrSanadradDescription;
                    SanadradModelItem.SerialId = 0;
                    SanadradModelItem.GSubDetailID = Item.AccountNo.GDarjSubDetailID4;
                    SanadradModelItem.GSubDetailID5 = Item.AccountNo.GDarjSubDetailID5;
                    SanadradModelItem.GSubDetailID6 = Item.AccountNo.GDarjSubDetailID6;

                    SanadradModelItem.GCurrencyTypeID = Guid.Empty;
                    SanadradModelItem.CurrencyPrice = 0;
                    SanadradModelItem.CurrencyRate = 0;
                    #endregion

                    SNTemp.lstSanadrad.Add(SanadradModelItem);
                }
                #endregion

                #region Check Cred Sanad
                // The check receives the fully built voucher with the FromDarFirst option, before
                // it is inserted. If the check throws, the voucher is never saved and the whole
                // rebuild, including the master and history rows, is rolled back.
                if (AHelper.SystemType == Aplus.Argess)//فقط برای طرح سنتی فعال شود
                {
                    SanadData.CheckCredSanad(SNTemp, (byte)FormConstant.SanadRadif.FromDarFirst, SqlCon, SqlTran, DatabaseName);
                }
                #endregion

                //Insert Sanad
                TransChkdMaster.GSanadId = SanadData.Insert(SNTemp, SqlCon, SqlTran, DatabaseName);
                // The id returned by SanadData.Insert becomes GSanadId. SanadNo is copied from
                // SNTemp after that call, not from the batch. UpdateSanadID then writes both onto
                // the master row, so the batch points at its voucher inside the same transaction.
                TransChkdMaster.SanadNo = SNTemp.SanadNo;
                TransChkdMasterDAL.UpdateSanadID(TransChkdMaster, SqlCon, SqlTran, DatabaseName);

                #endregion
                #endregion

                #region while All Operations Are ok
                SqlTran.Commit();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                #endregion
                // The model is returned only after Commit succeeds. On failure the caller receives
                // the exception instead. The in-memory model may already carry ids assigned during
                // the attempt, even though the database was rolled back.
                return TransChkdMaster;
            }
            catch
            {
                #region While Something was Wrong
                // The rollback covers the cheque updates as well as the voucher, so the database
                // is left as it was before the call. The ChkdModel objects in both lists, however,
                // keep any values changed in memory.
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                throw;
                #endregion
            }
        }

        /// <summary>
        /// Same sequence as Delete_VakhastChkd. The difference is that each cheque's
        /// VakhastFromCustomerDate is cleared instead of its VakhastFromBankDate.
        /// </summary>
        public void Delete_VakhastChkdCustomer(TransChkdMasterModel TransChkdMaster, List<ChkdModel> LstChkd, Guid GuCode, string DatabaseName = "")
        {
            #region Set Values
            SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction SqlTran = SqlCon.BeginTransaction();
            #endregion
            try
            {
                #region Check Ok Sanads
                if (AHelper.SystemType == Aplus.Argess)//فقط برای طرح سنتی فعال شود
                {
                    // As in the bank variant, the check runs first and only under the system-type
                    // condition, with the stored voucher id, batch date and FromDarLast option.
                    SanadData.CheckCredSanad(TransChkdMaster.GSanadId, TransChkdMaster.TransDate, (byte)FormConstant.SanadRadif.FromDarLast, SqlCon, SqlTran, DatabaseName);
                }
                #endregion

                #region Delete TransChkds
                TransChkdDAL.DeleteByTransChkdMasterId(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Delete Sanad
                SanadData.Delete(TransChkdMaster.GSanadId, GuCode, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Update Cheques
                foreach (ChkdModel item in LstChkd)
                {
                    // Here the status is read before the date is cleared. The two assignments
                    // touch different fields, so their order does not change the result written by
                    // UpdateStatus.
                    TransChkdModel TC = TransChkdDAL.SelectByRowId(item.GChkdID, item.RowId - 1, SqlCon, SqlTran, DatabaseName);
                    item.CheckStatus = TC == null ? "" : TC.CheckStatus;
                    item.VakhastFromCustomerDate = "";
                }
                ChkdDAL.UpdateStatus(LstChkd, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Delete Transaction
                // The master is removed last, after its history rows, voucher and cheque updates,
                // and before the single commit.
                TransChkdMasterDAL.Delete(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region while All Operations Are ok
                SqlTran.Commit();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                #endregion
            }
            catch
            {
                #region While Something was Wrong
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                throw;
                #endregion
            }
        }

        /// <summary>
        /// Customer-side counterpart of Insert_Update_VakhastChkd. Old cheques get
        /// VakhastFromCustomerDate cleared, and the voucher header is the batch Description. Each
        /// credit row goes to the caller's GMoinID, using the cheque's GSubDetailId_Par and the
        /// batch's GVakhastCustomerTafzilId5 and GVakhastCustomerTafzilId6 instead of the cheque
        /// account's GDarj fields.
        /// </summary>
        public TransChkdMasterModel Insert_Update_VakhastChkdCustomer(TransChkdMasterModel TransChkdMaster, List<ChkdModel> LstChkd, List<ChkdModel> ListOldChkd, Guid GMoinID, string DatabaseName = "")
        {
            #region Set Values
            SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction SqlTran = SqlCon.BeginTransaction();
            #endregion
            try
            {
                #region Update Vakhast
                #region Delete Transchkd
                // Removing the earlier history rows first means an edit leaves only the rows
                // written further down in this call.
                TransChkdDAL.DeleteByTransChkdMasterId(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Delete Sanad
                // As in the bank variant, only voucher rows are removed, so the existing voucher
                // header, id and number survive for reuse.
                SanadradData.DeleteBySanadID(TransChkdMaster.GSanadId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Update ChkdStatus
                // Old cheques are undone in memory first: the customer date is cleared and the
                // status is set back from the row at RowId - 1. One UpdateStatus call then saves
                // them.
                foreach (ChkdModel item in ListOldChkd)
                {
                    item.VakhastFromCustomerDate = "";
                    TransChkdModel TC = TransChkdDAL.SelectByRowId(item.GChkdID, item.RowId - 1, SqlCon, SqlTran, DatabaseName);
                    item.CheckStatus = TC == null ? "" : TC.CheckStatus;
                }
                ChkdDAL.UpdateStatus(ListOldChkd, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Insert/Update TransChkdMaster
                // A new batch gets its id here, before the history rows and the voucher need it as
                // GTransChkdMasterId and GOperID.
                if (TransChkdMaster.GTransChkdMasterId == Guid.Empty)
                    TransChkdMaster.GTransChkdMasterId = TransChkdMasterDAL.Insert(TransChkdMaster, SqlCon, SqlTran, DatabaseName);
                else
                    TransChkdMasterDAL.Update(TransChkdMaster, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Insert TransChkd
                // The history rows match the bank variant's, with a different fixed description
                // text for this kind of operation.
                foreach (ChkdModel Item in LstChkd)
                    TransChkdDAL.Insert(Item.GChkdID, TransChkdMaster.TransDate, TransChkdMaster.OperKind, TransChkdMaster.Description,
                        Item.AccountNo.GAccountId, Item.GCashID, Guid.Empty, "0001", TransChkdMaster.FinancialYear, "واخواست چک از مشتری",
                        TransChkdMaster.GTransChkdMasterId, Item, TransChkdMaster.GCompanyID, Guid.Empty, Item.RowId, TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Update Cheques
                ChkdDAL.UpdateStatus(LstChkd, SqlCon, SqlTran, DatabaseName);
                #endregion
                #endregion

                #region Insert/Update Sanad
                #region Insert Sanad

                SanadModel SNTemp = new SanadModel();

                #region Set SanadModel Values
                if (TransChkdMaster.GSanadId != Guid.Empty)
                {
                    SNTemp.GSanadID = TransChkdMaster.GSanadId;
                    SNTemp.SanadNo = TransChkdMaster.SanadNo;
                }
                else
                {
                    SNTemp.GSanadID = Guid.Empty;
                    SNTemp.SanadNo = "";
                }

                SNTemp.SanadDate = TransChkdMaster.TransDate;
                // Unlike the bank variant, the voucher header text is taken unchanged from the
                // batch Description rather than built from the cheque count.
                SNTemp.SanadDesc = TransChkdMaster.Description;
                SNTemp.OperKind = TransChkdMaster.OperKind;
                SNTemp.GOperID = TransChkdMaster.GTransChkdMasterId;
                SNTemp.Status = "0";
                SNTemp.FinancialYear = TransChkdMaster.FinancialYear;
                SNTemp.CreatedBy = TransChkdMaster.CreatedBy;
                SNTemp.CreatedDate = TransChkdMaster.CreatedDate;
                SNTemp.LastUpdatedBy = TransChkdMaster.LastUpdatedBy;

                if (TransChkdMaster.LastUpdatedDate != null)
                    SNTemp.LastUpdatedDate = TransChkdMaster.LastUpdatedDate;
                else
                    SNTemp.LastUpdatedDate = string.Empty;

                SNTemp.OkBy = Guid.Empty;
                SNTemp.OkDate = "";

                if (SNTemp.OkDate == null)
                    SNTemp.OkDate = "";
                #endregion

                #region Make SanadradModel Values
                List<SanadradModel> LstSanadrad = new List<SanadradModel>();
                foreach (ChkdModel Item in LstChkd)
                {
                    SanadradModel SanadradModelItem = new SanadradModel();
                    // Debit and credit rows share one text, built from CheckNo, SarDate and the
                    // counterparty name in SubDetailName_Par.
                    string StrSanadradDescription = "واخواست چک خرج شده " + Item.CheckNo + " سررسید " + Item.SarDate + " از مشتری " + Item.SubDetailName_Par;

                    #region Set SanadradModel Values
                    SanadradModelItem.GSanadID = SNTemp.GSanadID;
                    #region Set CashAccount
                    //بررسی اینکه این چک قبل از وصول به صورت 
                    //واخواست از مشتری حسابداری شده است یا خیر
                    //چنانچه قبلا از مشتری واخواست شده باشد
                    //باید از بانک ورودی چک واخواست شود
                    //و چنانچه قبلا از بانک واخواست نشده باشد
                    //باید از مشتری واخواست شود

                    if ((Item.VakhastFromBankDate != "" || Item.VakhastFromCustomerDate != "") && Item.Cash.GAccVakhId != Guid.Empty)
                    {
                        //حساب واخواست بانکی
                        SanadradModelItem.GAccID = Item.Cash.GAccVakhId;

                        //حساب واخواست بانکی
                        SanadradModelItem.GAccID = Item.Cash.GAccVakhId;
                        //تفصیل بانک در تفصیل بانکی حساب واخواست می نشیند

                        if (Item.Cash.GVakhTafzilId != Guid.Empty)
                            SanadradModelItem.GSubDetailID = Item.Cash.GVakhTafzilId;

                        //تفصیل ردیف بانکی چک در تفصیل 5ام حساب واخواست قرار می گیرد
                        SanadradModelItem.GSubDetailID5 = Item.GSubDetailId5_Dar;
                        //تفصیل ردیف بانکی چک در تفصیل 6ام حساب واخواست قرار می گیرد
                        SanadradModelItem.GSubDetailID6 = Item.GSubDetailId6_Dar;

                        // Uses the same slot-filling order as the bank variant: GSubDetailId_Dar
                        // goes into the first empty slot among 1, 5 and 6. When it lands in slot
                        // 5, slot 6 is replaced with the cash's GVakhTafzilId6.
                        if (SanadradModelItem.GSubDetailID == Guid.Empty)
                            SanadradModelItem.GSubDetailID = Item.GSubDetailId_Dar;
                        else if (SanadradModelItem.GSubDetailID5 == Guid.Empty)
                        {
                            SanadradModelItem.GSubDetailID5 = Item.GSubDetailId_Dar;
                            SanadradModelItem.GSubDetailID6 = Item.Cash.GVakhTafzilId6;
                        }
                        else if (SanadradModelItem.GSubDetailID6 == Guid.Empty)
                            SanadradModelItem.GSubDetailID6 = Item.GSubDetailId_Dar;
                    }
                    else
                    {
                        // Fallback when the cheque has no Vakhast date or the cash defines no
                        // GAccVakhId. The cash's ordinary GAccDarID account and its three
                        // GDarTafzil sub-details are used unchanged.
                        SanadradModelItem.GAccID = Item.Cash.GAccDarID;
                        SanadradModelItem.GSubDetailID = Item.Cash.GDarTafzilID;
                        SanadradModelItem.GSubDetailID5 = Item.Cash.GDarTafzilID5;
                        SanadradModelItem.GSubDetailID6 = Item.Cash.GDarTafzilID6;
                    }
                    #endregion

                    SanadradModelItem.Debit = Item.CheckPrice;
                    SanadradModelItem.Credit = 0;
                    SanadradModelItem.AccKind = 0;
                    SanadradModelItem.Description = StrSanadradDescription;
                    SanadradModelItem.SerialId = 0;
                    SanadradModelItem.GCurrencyTypeID = Guid.Empty;
                    SanadradModelItem.CurrencyPrice = 0;
                    SanadradModelItem.CurrencyRate = 0;
                    #endregion

                    SNTemp.lstSanadrad.Add(SanadradModelItem);
                }

                // Credit pass: one row per cheque for CheckPrice, which balances the debit pass
                // amount for amount.
                foreach (ChkdModel Item in LstChkd)
                {
                    SanadradModel SanadradModelItem = new SanadradModel();
                    string StrSanadradDescription = "واخواست چک خرج شده " + Item.CheckNo + " سررسید " + Item.SarDate + " از مشتری " + Item.SubDetailName_Par;

                    #region Set SanadradModel Values
                    SanadradModelItem.GSanadID = SNTemp.GSanadID;
                    // GMoinID comes from the caller and is used for every credit row, whatever the
                    // cheque or its cash.
                    SanadradModelItem.GAccID = GMoinID;
                    SanadradModelItem.Debit = 0;
                    SanadradModelItem.Credit = Item.CheckPrice;
                    SanadradModelItem.AccKind = 0;
                    SanadradModelItem.Description = StrSanadradDescription;
                    SanadradModelItem.SerialId = 0;
                    // The first sub-detail comes from the cheque's counterparty side (_Par). Slots
                    // 5 and 6 are the same for every cheque, because they come from the batch.
                    SanadradModelItem.GSubDetailID = Item.GSubDetailId_Par;
                    SanadradModelItem.GSubDetailID5 = TransChkdMaster.GVakhastCustomerTafzilId5;
                    SanadradModelItem.GSubDetailID6 = TransChkdMaster.GVakhastCustomerTafzilId6;
                    SanadradModelItem.GCurrencyTypeID = Guid.Empty;
                    SanadradModelItem.CurrencyPrice = 0;
                    SanadradModelItem.CurrencyRate = 0;
                    #endregion

                    SNTemp.lstSanadrad.Add(SanadradModelItem);
                }
                #endregion

                #region Check Cred Sanad
                if (AHelper.SystemType == Aplus.Argess)//فقط برای طرح سنتی فعال شود
                {
                    SanadData.CheckCredSanad(SNTemp, (byte)FormConstant.SanadRadif.FromDarFirst, SqlCon, SqlTran, DatabaseName);
                }
                #endregion

                //Insert Sanad
                TransChkdMaster.GSanadId = SanadData.Insert(SNTemp, SqlCon, SqlTran, DatabaseName);
                // As in the other rebuild methods, the id and number of the inserted voucher are
                // copied onto the batch and stored with UpdateSanadID in the same transaction.
                TransChkdMaster.SanadNo = SNTemp.SanadNo;
                TransChkdMasterDAL.UpdateSanadID(TransChkdMaster, SqlCon, SqlTran, DatabaseName);

                #endregion
                #endregion


                #region while All Operations Are ok
                SqlTran.Commit();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                #endregion
                return TransChkdMaster;
            }
            catch
            {
                #region While Something was Wrong
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                throw;
                #endregion
            }
        }

        /// <summary>
        /// Rebuild for a ReturnChkdFromCustomer batch. It follows
        /// Insert_Update_VakhastChkdCustomer, with two differences. Old cheques keep their date
        /// fields, and only CheckStatus is rolled back. Every debit row goes straight to the cash's
        /// GAccDarID and sub-details, with no choice of GAccVakhId.
        /// </summary>
        public TransChkdMasterModel Insert_Update_ReturnChkdFromCustomer(TransChkdMasterModel TransChkdMaster, List<ChkdModel> LstChkd, List<ChkdModel> ListOldChkd, Guid GMoinID, string DatabaseName = "")
        {
            #region Set Values
            SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction SqlTran = SqlCon.BeginTransaction();
            #endregion
            try
            {
                #region Update Vakhast
                #region Delete Transchkd
                // Clears this batch's history rows, so the status lookups below and the new
                // inserts do not meet them.
                TransChkdDAL.DeleteByTransChkdMasterId(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Delete Sanad
                SanadradData.DeleteBySanadID(TransChkdMaster.GSanadId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Update ChkdStatus
                foreach (ChkdModel item in ListOldChkd)
                {
                    // Only the status is restored from the history row at RowId - 1. No date field
                    // on the cheque is cleared in this variant.
                    TransChkdModel TC = TransChkdDAL.SelectByRowId(item.GChkdID, item.RowId - 1, SqlCon, SqlTran, DatabaseName);
                    item.CheckStatus = TC == null ? "" : TC.CheckStatus;
                }
                ChkdDAL.UpdateStatus(ListOldChkd, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Insert/Update TransChkdMaster
                // A new batch gets its id here. An edited batch keeps its id and is updated in
                // place.
                if (TransChkdMaster.GTransChkdMasterId == Guid.Empty)
                    TransChkdMaster.GTransChkdMasterId = TransChkdMasterDAL.Insert(TransChkdMaster, SqlCon, SqlTran, DatabaseName);
                else
                    TransChkdMasterDAL.Update(TransChkdMaster, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Insert TransChkd
                // The history rows have the same shape as in the customer Vakhast variant, with
                // this operation's own fixed description text.
                foreach (ChkdModel Item in LstChkd)
                    TransChkdDAL.Insert(Item.GChkdID, TransChkdMaster.TransDate, TransChkdMaster.OperKind, TransChkdMaster.Description,
                        Item.AccountNo.GAccountId, Item.GCashID, Guid.Empty, "0001", TransChkdMaster.FinancialYear, "عودت چک از مشتری",
                        TransChkdMaster.GTransChkdMasterId, Item, TransChkdMaster.GCompanyID, Guid.Empty, Item.RowId, TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Update Cheques
                ChkdDAL.UpdateStatus(LstChkd, SqlCon, SqlTran, DatabaseName);
                #endregion
                #endregion

                #region Insert/Update Sanad
                #region Insert Sanad

                SanadModel SNTemp = new SanadModel();

                #region Set SanadModel Values
                // The voucher id and number are reused when a voucher already exists, so the
                // rebuilt rows attach to it.
                if (TransChkdMaster.GSanadId != Guid.Empty)
                {
                    SNTemp.GSanadID = TransChkdMaster.GSanadId;
                    SNTemp.SanadNo = TransChkdMaster.SanadNo;
                }
                else
                {
                    SNTemp.GSanadID = Guid.Empty;
                    SNTemp.SanadNo = "";
                }

                SNTemp.SanadDate = TransChkdMaster.TransDate;
                SNTemp.SanadDesc = TransChkdMaster.Description;
                SNTemp.OperKind = TransChkdMaster.OperKind;
                SNTemp.GOperID = TransChkdMaster.GTransChkdMasterId;
                SNTemp.Status = "0";
                SNTemp.FinancialYear = TransChkdMaster.FinancialYear;
                SNTemp.CreatedBy = TransChkdMaster.CreatedBy;
                SNTemp.CreatedDate = TransChkdMaster.CreatedDate;
                SNTemp.LastUpdatedBy = TransChkdMaster.LastUpdatedBy;

                if (TransChkdMaster.LastUpdatedDate != null)
                    SNTemp.LastUpdatedDate = TransChkdMaster.LastUpdatedDate;
                else
                    SNTemp.LastUpdatedDate = string.Empty;

                SNTemp.OkBy = Guid.Empty;
                SNTemp.OkDate = "";

                if (SNTemp.OkDate == null)
                    SNTemp.OkDate = "";
                #endregion

                #region Make SanadradModel Values
                List<SanadradModel> LstSanadrad = new List<SanadradModel>();
                foreach (ChkdModel Item in LstChkd)
                {
                    SanadradModel SanadradModelItem = new SanadradModel();
                    string StrSanadradDescription = "عودت چک خرج شده " + Item.CheckNo + " سررسید " + Item.SarDate + " از مشتری " + Item.SubDetailName_Par;

                    #region Set SanadradModel Values
                    SanadradModelItem.GSanadID = SNTemp.GSanadID;

                    // The debit side always uses the cash's GAccDarID and its GDarTafzilID,
                    // GDarTafzilID5 and GDarTafzilID6. There is no Vakhast-date test here.
                    SanadradModelItem.GAccID = Item.Cash.GAccDarID;
                    SanadradModelItem.GSubDetailID = Item.Cash.GDarTafzilID;
                    SanadradModelItem.GSubDetailID5 = Item.Cash.GDarTafzilID5;
                    SanadradModelItem.GSubDetailID6 = Item.Cash.GDarTafzilID6;

                    SanadradModelItem.Debit = Item.CheckPrice;
                    SanadradModelItem.Credit = 0;
                    SanadradModelItem.AccKind = 0;
                    SanadradModelItem.Description = StrSanadradDescription;
                    SanadradModelItem.SerialId = 0;
                    SanadradModelItem.GCurrencyTypeID = Guid.Empty;
                    SanadradModelItem.CurrencyPrice = 0;
                    SanadradModelItem.CurrencyRate = 0;
                    #endregion

                    SNTemp.lstSanadrad.Add(SanadradModelItem);
                }

                foreach (ChkdModel Item in LstChkd)
                {
                    SanadradModel SanadradModelItem = new SanadradModel();
                    string StrSanadradDescription = "عودت چک خرج شده " + Item.CheckNo + " سررسید " + Item.SarDate + " از مشتری " + Item.SubDetailName_Par;

                    #region Set SanadradModel Values
                    SanadradModelItem.GSanadID = SNTemp.GSanadID;
                    // The credit side uses GMoinID with the cheque's _Par sub-detail and the
                    // batch's customer sub-details 5 and 6, as in the customer Vakhast variant.
                    SanadradModelItem.GAccID = GMoinID;
                    SanadradModelItem.Debit = 0;
                    SanadradModelItem.Credit = Item.CheckPrice;
                    SanadradModelItem.AccKind = 0;
                    SanadradModelItem.Description = StrSanadradDescription;
                    SanadradModelItem.SerialId = 0;
                    SanadradModelItem.GSubDetailID = Item.GSubDetailId_Par;
                    SanadradModelItem.GSubDetailID5 = TransChkdMaster.GVakhastCustomerTafzilId5;
                    SanadradModelItem.GSubDetailID6 = TransChkdMaster.GVakhastCustomerTafzilId6;
                    SanadradModelItem.GCurrencyTypeID = Guid.Empty;
                    SanadradModelItem.CurrencyPrice = 0;
                    SanadradModelItem.CurrencyRate = 0;
                    #endregion

                    SNTemp.lstSanadrad.Add(SanadradModelItem);
                }
                #endregion

                #region Check Cred Sanad
                if (AHelper.SystemType == Aplus.Argess)//فقط برای طرح سنتی فعال شود
                {
                    SanadData.CheckCredSanad(SNTemp, (byte)FormConstant.SanadRadif.FromDarFirst, SqlCon, SqlTran, DatabaseName);
                }
                #endregion

                //Insert Sanad
                TransChkdMaster.GSanadId = SanadData.Insert(SNTemp, SqlCon, SqlTran, DatabaseName);
                // SanadNo is taken from SNTemp after the insert, and the batch-to-voucher link is
                // stored before commit.
                TransChkdMaster.SanadNo = SNTemp.SanadNo;
                TransChkdMasterDAL.UpdateSanadID(TransChkdMaster, SqlCon, SqlTran, DatabaseName);

                #endregion
                #endregion


                #region while All Operations Are ok
                SqlTran.Commit();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                #endregion
                return TransChkdMaster;
            }
            catch
            {
                #region While Something was Wrong
                // Any failure rolls back every step of the rebuild and rethrows. Changes made to
                // the model objects in memory are not reverted.
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                throw;
                #endregion
            }
        }

        /// <summary>
        /// Same delete sequence as Delete_VakhastChkd. For each cheque, ReturnToCustomerDate is
        /// cleared and the status is rolled back from the previous history row.
        /// </summary>
        public void Delete_ReturnToCustomer(TransChkdMasterModel TransChkdMaster, List<ChkdModel> LstChkd, Guid GuCode, string DatabaseName = "")
        {
            #region Set Values
            SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction SqlTran = SqlCon.BeginTransaction();
            #endregion
            try
            {
                #region Check Ok Sanads
                if (AHelper.SystemType == Aplus.Argess)//فقط برای طرح سنتی فعال شود
                {
                    SanadData.CheckCredSanad(TransChkdMaster.GSanadId, TransChkdMaster.TransDate, (byte)FormConstant.SanadRadif.FromDarLast, SqlCon, SqlTran, DatabaseName);
                }
                #endregion

                #region Delete TransChkds
                TransChkdDAL.DeleteByTransChkdMasterId(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Delete Sanad
                SanadData.Delete(TransChkdMaster.GSanadId, GuCode, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Update Cheques
                foreach (ChkdModel item in LstChkd)
                {
                    // CheckStatus is blanked first, then overwritten by the lookup result. Its
                    // final value comes only from the previous history row, or is empty when the
                    // lookup returns null.
                    item.CheckStatus = "";
                    item.ReturnToCustomerDate = "";
                    TransChkdModel TC = TransChkdDAL.SelectByRowId(item.GChkdID, item.RowId - 1, SqlCon, SqlTran, DatabaseName);
                    item.CheckStatus = TC == null ? "" : TC.CheckStatus;
                }
                ChkdDAL.UpdateStatus(LstChkd, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Delete Transaction
                // Deleting the master last keeps the same order as the other Delete_* methods:
                // children, voucher and cheques first, then the master.
                TransChkdMasterDAL.Delete(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region while All Operations Are ok
                SqlTran.Commit();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                #endregion
            }
            catch
            {
                #region While Something was Wrong
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                throw;
                #endregion
            }
        }
        /// <summary>
        /// Rebuild for a return-to-customer batch, in which the voucher rows depend on each
        /// cheque's DaryaftTypeCode. The caller supplies three accounts. GMoinID is for debit rows.
        /// GEntezamAccID replaces it on debit rows of cheques with code 3. GBenefitAccId is used
        /// for the credit rows of those same code-3 cheques.
        /// </summary>
        public TransChkdMasterModel Insert_Update_ReturnToCustomer(TransChkdMasterModel TransChkdMaster, List<ChkdModel> LstChkd, List<ChkdModel> ListOldChkd, Guid GMoinID, Guid GBenefitAccId, Guid GEntezamAccID, string DatabaseName = "")
        {
            #region Set Values
            SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction SqlTran = SqlCon.BeginTransaction();
            #endregion
            try
            {
                #region Update Vakhast
                #region Delete Transchkd
                TransChkdDAL.DeleteByTransChkdMasterId(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Delete Sanad
                SanadradData.DeleteBySanadID(TransChkdMaster.GSanadId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Update ChkdStatus
                // Old cheques only have their status restored from the history row at RowId - 1.
                // Their date fields are left untouched.
                foreach (ChkdModel item in ListOldChkd)
                {
                    TransChkdModel TC = TransChkdDAL.SelectByRowId(item.GChkdID, item.RowId - 1, SqlCon, SqlTran, DatabaseName);
                    item.CheckStatus = TC == null ? "" : TC.CheckStatus;
                }
                ChkdDAL.UpdateStatus(ListOldChkd, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Insert/Update TransChkdMaster
                // Assigning the id before the history inserts keeps the rows and the voucher's
                // GOperID pointing at the saved master.
                if (TransChkdMaster.GTransChkdMasterId == Guid.Empty)
                    TransChkdMaster.GTransChkdMasterId = TransChkdMasterDAL.Insert(TransChkdMaster, SqlCon, SqlTran, DatabaseName);
                else
                    TransChkdMasterDAL.Update(TransChkdMaster, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Insert TransChkd
                // One history row per cheque, with this operation's fixed description text and the
                // cheque's RowId.
                foreach (ChkdModel Item in LstChkd)
                    TransChkdDAL.Insert(Item.GChkdID, TransChkdMaster.TransDate, TransChkdMaster.OperKind, TransChkdMaster.Description,
                        Item.AccountNo.GAccountId, Item.GCashID, Guid.Empty, "0001", TransChkdMaster.FinancialYear, "برگشت چک دریافتی به مشتری",
                        TransChkdMaster.GTransChkdMasterId, Item, TransChkdMaster.GCompanyID, Guid.Empty, Item.RowId, TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Update Cheques
                ChkdDAL.UpdateStatus(LstChkd, SqlCon, SqlTran, DatabaseName);
                #endregion
                #endregion

                #region Insert/Update Sanad
                #region Insert Sanad

                SanadModel SNTemp = new SanadModel();

                #region Set SanadModel Values
                if (TransChkdMaster.GSanadId != Guid.Empty)
                {
                    SNTemp.GSanadID = TransChkdMaster.GSanadId;
                    SNTemp.SanadNo = TransChkdMaster.SanadNo;
                }
                else
                {
                    SNTemp.GSanadID = Guid.Empty;
                    SNTemp.SanadNo = "";
                }

                SNTemp.SanadDate = TransChkdMaster.TransDate;
                // The header text joins a fixed phrase, the cheque count and TransChkdNo. For
                // example, 2 cheques in batch "15" yields a text containing "2" and "15".
                SNTemp.SanadDesc = "برگشت " + LstChkd.Count.ToString() + " فقره چک دریافتی به مشتری شماره " + TransChkdMaster.TransChkdNo;
                SNTemp.OperKind = TransChkdMaster.OperKind;
                SNTemp.GOperID = TransChkdMaster.GTransChkdMasterId;
                SNTemp.Status = "0";
                SNTemp.FinancialYear = TransChkdMaster.FinancialYear;
                SNTemp.CreatedBy = TransChkdMaster.CreatedBy;
                SNTemp.CreatedDate = TransChkdMaster.CreatedDate;
                SNTemp.LastUpdatedBy = TransChkdMaster.LastUpdatedBy;

                if (TransChkdMaster.LastUpdatedDate != null)
                    SNTemp.LastUpdatedDate = TransChkdMaster.LastUpdatedDate;
                else
                    SNTemp.LastUpdatedDate = string.Empty;

                SNTemp.OkBy = Guid.Empty;
                SNTemp.OkDate = "";

                if (SNTemp.OkDate == null)
                    SNTemp.OkDate = "";
                #endregion

                #region Make SanadradModel Values
                List<SanadradModel> LstSanadrad = new List<SanadradModel>();
                foreach (ChkdModel Item in LstChkd)
                {
                    SanadradModel SanadradModelItem = new SanadradModel();
                    // The row text includes the batch number TransChkdNo after the cheque's
                    // number, due date and BackNumber.
                    string StrSanadradDescription = "برگشت چک " + Item.CheckNo + " سررسید " + Item.SarDate + " پ/ن " + Item.BackNumber + " شماره " + TransChkdMaster.TransChkdNo;


                    #region Set SanadradModel Values
                    SanadradModelItem.GSanadID = SNTemp.GSanadID;
                    // Every debit row starts on GMoinID. For cheques with DaryaftTypeCode 3, the
                    // account is switched further down.
                    SanadradModelItem.GAccID = GMoinID;
                    SanadradModelItem.Debit = Item.CheckPrice;
                    SanadradModelItem.Credit = 0;
                    SanadradModelItem.AccKind = 0;
                    SanadradModelItem.Description = StrSanadradDescription;
                    SanadradModelItem.SerialId = 0;

                    // Sub-details are filled from the cheque and the batch unless the cheque has
                    // DaryaftTypeCode 3 and the system-type condition does not hold. Checked case
                    // by case: code 2 gets them filled. Code 3 under the tested system type gets
                    // them filled. Code 3 otherwise keeps whatever the new SanadradModel holds.
                    if (Item.DaryaftTypeCode != 3 || AHelper.SystemType == Aplus.Argess)//به جز حالتی که دریافت از طریق سند انتزاع باشد
                    {
                        SanadradModelItem.GSubDetailID = Item.GSubDetailId_Dar;
                        SanadradModelItem.GSubDetailID5 = TransChkdMaster.GReturnToCustomerTafzilId5;
                        SanadradModelItem.GSubDetailID6 = TransChkdMaster.GReturnToCustomerTafzilId6;
                    }

                    // This runs after the sub-detail step. A code-3 cheque under the tested system
                    // type therefore ends up on GEntezamAccID while still carrying
                    // GSubDetailId_Dar and the return-to-customer sub-details 5 and 6.
                    if (Item.DaryaftTypeCode == 3)
                        SanadradModelItem.GAccID = GEntezamAccID;

                    SanadradModelItem.GCurrencyTypeID = Guid.Empty;
                    SanadradModelItem.CurrencyPrice = 0;
                    SanadradModelItem.CurrencyRate = 0;
                    #endregion

                    SNTemp.lstSanadrad.Add(SanadradModelItem);
                }

                foreach (ChkdModel Item in LstChkd)
                {
                    SanadradModel SanadradModelItem = new SanadradModel();
                    string StrSanadradDescription = "برگشت چک " + Item.CheckNo + " سررسید " + Item.SarDate + " پ/ن " + Item.BackNumber + " شماره " + TransChkdMaster.TransChkdNo;

                    #region Set SanadradModel Values
                    SanadradModelItem.GSanadID = SNTemp.GSanadID;

                    #region Set CashAccount

                    // Credit rows for code-3 cheques go to GBenefitAccId with the cheque's own
                    // _Dar sub-details. All other cheques use the cash-based choice between
                    // GAccVakhId and GAccDarID, as in the Vakhast variants.
                    if (Item.DaryaftTypeCode == 3)
                    {
                        SanadradModelItem.GAccID = GBenefitAccId;
                        SanadradModelItem.GSubDetailID = Item.GSubDetailId_Dar;
                        SanadradModelItem.GSubDetailID5 = Item.GSubDetailId5_Dar;
                        SanadradModelItem.GSubDetailID6 = Item.GSubDetailId6_Dar;
                    }
                    else
                    {
                        //بررسی اینکه این چک قبل از وصول به صورت 
                        //واخواست از مشتری حسابداری شده است یا خیر
                        //چنانچه قبلا از مشتری واخواست شده باشد
                        //باید از بانک ورودی چک واخواست شود
                        //و چنانچه قبلا از بانک واخواست نشده باشد
                        //باید از مشتری واخواست شود

                        if ((Item.VakhastFromBankDate != "" || Item.VakhastFromCustomerDate != "") && Item.Cash.GAccVakhId != Guid.Empty)
                        {
                            //حساب واخواست بانکی
                            SanadradModelItem.GAccID = Item.Cash.GAccVakhId;
                            //تفصیل بانک در تفصیل بانکی حساب واخواست می نشیند

                            if (Item.Cash.GVakhTafzilId != Guid.Empty)
                                SanadradModelItem.GSubDetailID = Item.Cash.GVakhTafzilId;

                            //تفصیل ردیف بانکی چک در تفصیل 5ام حساب واخواست قرار می گیرد
                            SanadradModelItem.GSubDetailID5 = Item.GSubDetailId5_Dar;
                            //تفصیل ردیف بانکی چک در تفصیل 6ام حساب واخواست قرار می گیرد
                            SanadradModelItem.GSubDetailID6 = Item.GSubDetailId6_Dar;

                            // The first empty slot among 1, 5 and 6 takes GSubDetailId_Dar. If
                            // slot 5 is the one filled, slot 6 is set from the cash's
                            // GVakhTafzilId6.
                            if (SanadradModelItem.GSubDetailID == Guid.Empty)
                                SanadradModelItem.GSubDetailID = Item.GSubDetailId_Dar;
                            else if (SanadradModelItem.GSubDetailID5 == Guid.Empty)
                            {
                                SanadradModelItem.GSubDetailID5 = Item.GSubDetailId_Dar;
                                SanadradModelItem.GSubDetailID6 = Item.Cash.GVakhTafzilId6;
                            }
                            else if (SanadradModelItem.GSubDetailID6 == Guid.Empty)
                                SanadradModelItem.GSubDetailID6 = Item.GSubDetailId_Dar;
                        }
                        else
                        {
                            SanadradModelItem.GAccID = Item.Cash.GAccDarID;
                            SanadradModelItem.GSubDetailID = Item.Cash.GDarTafzilID;
                            SanadradModelItem.GSubDetailID5 = Item.Cash.GDarTafzilID5;
                            SanadradModelItem.GSubDetailID6 = Item.Cash.GDarTafzilID6;
                        }
                    }
                    #endregion

                    // This override applies after every branch above. Whenever the cheque's
                    // GSubDetailId5_Dar is non-empty, it replaces slot 5. Example: in the
                    // GAccDarID branch, slot 5 first holds GDarTafzilID5 and then ends with the
                    // cheque's value. In the fallback case it also replaces GSubDetailId_Dar
                    // placed in slot 5.
                    if (Item.GSubDetailId5_Dar != Guid.Empty)
                        SanadradModelItem.GSubDetailID5 = Item.GSubDetailId5_Dar;

                    // Credits equal the cheque's CheckPrice, matching the debit row built for the
                    // same cheque, so the voucher stays balanced.
                    SanadradModelItem.Debit = 0;
                    SanadradModelItem.Credit = Item.CheckPrice;
                    SanadradModelItem.AccKind = 0;
                    SanadradModelItem.Description = StrSanadradDescription;
                    SanadradModelItem.SerialId = 0;
                    SanadradModelItem.GCurrencyTypeID = Guid.Empty;
                    SanadradModelItem.CurrencyPrice = 0;
                    SanadradModelItem.CurrencyRate = 0;
                    #endregion

                    SNTemp.lstSanadrad.Add(SanadradModelItem);
                }
                #endregion

                #region Check Cred Sanad
                if (AHelper.SystemType == Aplus.Argess)//فقط برای طرح سنتی فعال شود
                {
                    SanadData.CheckCredSanad(SNTemp, (byte)FormConstant.SanadRadif.FromDarFirst, SqlCon, SqlTran, DatabaseName);
                }
                #endregion

                //Insert Sanad
                TransChkdMaster.GSanadId = SanadData.Insert(SNTemp, SqlCon, SqlTran, DatabaseName);
                // Links the batch to the inserted voucher by id and number before the commit.
                TransChkdMaster.SanadNo = SNTemp.SanadNo;
                TransChkdMasterDAL.UpdateSanadID(TransChkdMaster, SqlCon, SqlTran, DatabaseName);

                #endregion
                #endregion


                #region while All Operations Are ok
                SqlTran.Commit();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                #endregion
                return TransChkdMaster;
            }
            catch
            {
                #region While Something was Wrong
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                throw;
                #endregion
            }
        }

        /// <summary>
        /// Same delete sequence as Delete_VakhastChkd. For each cheque, DarJarDate is cleared and
        /// the status is rolled back from the previous history row at RowId - 1.
        /// </summary>
        public void Delete_DarJarian(TransChkdMasterModel TransChkdMaster, List<ChkdModel> LstChkd, Guid GuCode, string DatabaseName = "")
        {
            #region Set Values
            SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction SqlTran = SqlCon.BeginTransaction();
            #endregion
            try
            {
                #region Check Ok Sanads
                if (AHelper.SystemType == Aplus.Argess)//فقط برای طرح سنتی فعال شود
                {
                    SanadData.CheckCredSanad(TransChkdMaster.GSanadId, TransChkdMaster.TransDate, (byte)FormConstant.SanadRadif.FromDarLast, SqlCon, SqlTran, DatabaseName);
                }
                #endregion

                #region Delete TransChkds
                TransChkdDAL.DeleteByTransChkdMasterId(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Delete Sanad
                SanadData.Delete(TransChkdMaster.GSanadId, GuCode, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Update Cheques
                foreach (ChkdModel item in LstChkd)
                {
                    // Blanking CheckStatus before the lookup has no effect on the outcome, because
                    // the lookup result always replaces it.
                    item.CheckStatus = "";
                    item.DarJarDate = "";
                    TransChkdModel TC = TransChkdDAL.SelectByRowId(item.GChkdID, item.RowId - 1, SqlCon, SqlTran, DatabaseName);
                    item.CheckStatus = TC == null ? "" : TC.CheckStatus;
                }
                ChkdDAL.UpdateStatus(LstChkd, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Delete Transaction
                TransChkdMasterDAL.Delete(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region while All Operations Are ok
                SqlTran.Commit();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                #endregion
            }
            catch
            {
                #region While Something was Wrong
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                throw;
                #endregion
            }
        }
        /// <summary>
        /// Rebuild for a DarJarian batch. Unlike most rebuild methods, the connection and
        /// transaction sit in using blocks, so both are disposed on every exit, including the
        /// return inside try, and the connection manager's close is not called. History rows use
        /// Insert_WithOut_Update, which takes no company id or RowId.
        /// </summary>
        public TransChkdMasterModel Insert_Update_DarJarian(TransChkdMasterModel TransChkdMaster, List<ChkdModel> LstChkd, List<ChkdModel> ListOldChkd, string DatabaseName = "")
        {
            using (SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName))
            {
                using (SqlTransaction SqlTran = SqlCon.BeginTransaction())
                {
                    try
                    {
                        #region Update Vakhast
                        #region Delete Transchkd
                        // Removing this batch's history rows first keeps the RowId - 1 lookups
                        // below from seeing them.
                        TransChkdDAL.DeleteByTransChkdMasterId(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                        #endregion

                        #region Update ChkdStatus
                        foreach (ChkdModel item in ListOldChkd)
                        {
                            // Only old cheques whose CheckStatus is "1" are reset. Every other
                            // item in ListOldChkd is still passed to UpdateStatus, unchanged.
                            // Example: an old cheque with status "2" keeps "2" and its DarJarDate,
                            // and is rewritten as is.
                            if (item.CheckStatus != "1")
                                continue;
                            item.DarJarDate = "";
                            item.CheckStatus = "";
                            TransChkdModel TC = TransChkdDAL.SelectByRowId(item.GChkdID, item.RowId - 1, SqlCon, SqlTran, DatabaseName);
                            item.CheckStatus = TC == null ? "" : TC.CheckStatus;
                        }
                        ChkdDAL.UpdateStatus(ListOldChkd, SqlCon, SqlTran, DatabaseName);
                        #endregion

                        #region Insert/Update TransChkdMaster
                        // A new batch receives its id before any history row or the voucher's
                        // GOperID needs it.
                        if (TransChkdMaster.GTransChkdMasterId == Guid.Empty)
                            TransChkdMaster.GTransChkdMasterId = TransChkdMasterDAL.Insert(TransChkdMaster, SqlCon, SqlTran, DatabaseName);
                        else
                            TransChkdMasterDAL.Update(TransChkdMaster, SqlCon, SqlTran, DatabaseName);
                        #endregion

                        #region Insert TransChkd
                        foreach (ChkdModel Item in LstChkd)
                            TransChkdDAL.Insert_WithOut_Update(Item.GChkdID, TransChkdMaster.TransDate, TransChkdMaster.OperKind, TransChkdMaster.Description,
                                Item.AccountNo.GAccountId, Item.GCashID, Guid.Empty, "0001", TransChkdMaster.FinancialYear, "واگذاری چک به بانک",
                                TransChkdMaster.GTransChkdMasterId, Item, Guid.Empty, SqlCon, SqlTran, DatabaseName);
                        #endregion

                        #region Update Cheques
                        ChkdDAL.UpdateStatus(LstChkd, SqlCon, SqlTran, DatabaseName);
                        #endregion
                        #endregion

                        #region Insert/Update Sanad
                        #region Insert Sanad

                        SanadModel SNTemp = new SanadModel();

                        #region Set SanadModel Values
                        if (TransChkdMaster.GSanadId != Guid.Empty)
                        {
                            SNTemp.GSanadID = TransChkdMaster.GSanadId;
                            SNTemp.SanadNo = TransChkdMaster.SanadNo;
                        }
                        else
                        {
                            SNTemp.GSanadID = Guid.Empty;
                            SNTemp.SanadNo = "";
                        }

                        SNTemp.SanadDate = TransChkdMaster.TransDate;
                        // The header text joins a fixed phrase, the cheque count and TransChkdNo.
                        // With 4 cheques and batch "8", it contains "4" and "8".
                        SNTemp.SanadDesc = "واگذاری " + LstChkd.Count.ToString() + " فقره چک شماره " + TransChkdMaster.TransChkdNo;
                        SNTemp.OperKind = TransChkdMaster.OperKind;
                        SNTemp.GOperID = TransChkdMaster.GTransChkdMasterId;
                        SNTemp.Status = "0";
                        SNTemp.FinancialYear = TransChkdMaster.FinancialYear;
                        SNTemp.CreatedBy = TransChkdMaster.CreatedBy;
                        SNTemp.CreatedDate = TransChkdMaster.CreatedDate;
                        SNTemp.LastUpdatedBy = TransChkdMaster.LastUpdatedBy;

                        if (TransChkdMaster.LastUpdatedDate != null)
                            SNTemp.LastUpdatedDate = TransChkdMaster.LastUpdatedDate;
                        else
                            SNTemp.LastUpdatedDate = string.Empty;

                        SNTemp.OkBy = Guid.Empty;
                        SNTemp.OkDate = "";

                        if (SNTemp.OkDate == null)
                            SNTemp.OkDate = "";
                        #endregion

                        #region Make SanadradModel Values
                        List<SanadradModel> LstSanadrad = new List<SanadradModel>();
                        foreach (ChkdModel Item in LstChkd)
                        {
                            SanadradModel SanadradModelItem = new SanadradModel();
                            string StrSanadradDescription = "واگذاری چک " + Item.CheckNo + " سررسید " + Item.SarDate + " پ/ن " + Item.BackNumber + " شماره " + TransChkdMaster.TransChkdNo;

                            #region Set SanadradModel Values
                            SanadradModelItem.GSanadID = SNTemp.GSanadID;
                            // Debit side: the cheque account's GDarjID with its GDarjSubDetailID4,
                            // 5 and 6.
                            SanadradModelItem.GAccID = Item.AccountNo.GDarjID;
                            SanadradModelItem.GSubDetailID = Item.AccountNo.GDarjSubDetailID4;
                            SanadradModelItem.GSubDetailID5 = Item.AccountNo.GDarjSubDetailID5;
                            SanadradModelItem.GSubDetailID6 = Item.AccountNo.GDarjSubDetailID6;
                            SanadradModelItem.Debit = Item.CheckPrice;
                            SanadradModelItem.Credit = 0;
                            SanadradModelItem.AccKind = 0;
                            SanadradModelItem.Description = StrSanadradDescription;
                            SanadradModelItem.SerialId = 0;
                            SanadradModelItem.GCurrencyTypeID = Guid.Empty;
                            SanadradModelItem.CurrencyPrice = 0;
                            SanadradModelItem.CurrencyRate = 0;
                            #endregion

                            SNTemp.lstSanadrad.Add(SanadradModelItem);
                        }

                        foreach (ChkdModel Item in LstChkd)
                        {
                            SanadradModel SanadradModelItem = new SanadradModel();
                            string StrSanadradDescription = "واگذاری چک " + Item.CheckNo + " سررسید " + Item.SarDate + " پ/ن " + Item.BackNumber + " شماره " + TransChkdMaster.TransChkdNo;

                            #region Set SanadradModel Values
                            // The credit account depends on dates. GAccVakhId is used when the
                            // cash defines it and either of two cases holds. In the first, a
                            // VakhastFromBankDate exists and DarJarDate is on or after the first
                            // bank Vakhast date from ChkdDAL. In the second, a
                            // VakhastFromCustomerDate exists and DarJarDate is on or after the
                            // first customer one. Because && short-circuits, each lookup runs only
                            // when its date is non-empty.
                            SanadradModelItem.GSanadID = SNTemp.GSanadID;

                            #region Set CashAccount
                            //بررسی اینکه این چک قبل از وصول به صورت 
                            //واخواست از مشتری حسابداری شده است یا خیر
                            //چنانچه قبلا از مشتری واخواست شده باشد
                            //باید از بانک ورودی چک واخواست شود
                            //و چنانچه قبلا از بانک واخواست نشده باشد
                            //باید از مشتری واخواست شود

                            if ((Item.VakhastFromBankDate != "" && CompareDate(Item.DarJarDate, GetFirstVakhastFromBanDate(Item, SqlCon, SqlTran, DatabaseName))
                                || (Item.VakhastFromCustomerDate != "" && CompareDate(Item.DarJarDate, GetFirstVakhastFromCustomer(Item, SqlCon, SqlTran, DatabaseName))))
                                && Item.Cash.GAccVakhId != Guid.Empty)
                            {
                                //حساب واخواست بانکی
                                SanadradModelItem.GAccID = Item.Cash.GAccVakhId;
                                //تفصیل بانک در تفصیل بانکی حساب واخواست می نشیند

                                if (Item.Cash.GVakhTafzilId != Guid.Empty)
                                    SanadradModelItem.GSubDetailID = Item.Cash.GVakhTafzilId;

                                //تفصیل ردیف بانکی چک در تفصیل 5ام حساب واخواست قرار می گیرد
                                SanadradModelItem.GSubDetailID5 = Item.GSubDetailId5_Dar;
                                //تفصیل ردیف بانکی چک در تفصیل 6ام حساب واخواست قرار می گیرد
                                SanadradModelItem.GSubDetailID6 = Item.GSubDetailId6_Dar;

                                // Same slot order as elsewhere: GSubDetailId_Dar fills the first
                                // empty slot among 1, 5 and 6. Filling slot 5 also sets slot 6
                                // from the cash's GVakhTafzilId6.
                                if (SanadradModelItem.GSubDetailID == Guid.Empty)
                                    SanadradModelItem.GSubDetailID = Item.GSubDetailId_Dar;
                                else if (SanadradModelItem.GSubDetailID5 == Guid.Empty)
                                {
                                    SanadradModelItem.GSubDetailID5 = Item.GSubDetailId_Dar;
                                    SanadradModelItem.GSubDetailID6 = Item.Cash.GVakhTafzilId6;
                                }
                                else if (SanadradModelItem.GSubDetailID6 == Guid.Empty)
                                    SanadradModelItem.GSubDetailID6 = Item.GSubDetailId_Dar;
                            }
                            else
                            {
                                // When neither date case holds, or the cash has no GAccVakhId, the
                                // cash's GAccDarID account and sub-details are used.
                                SanadradModelItem.GAccID = Item.Cash.GAccDarID;
                                SanadradModelItem.GSubDetailID = Item.Cash.GDarTafzilID;
                                SanadradModelItem.GSubDetailID5 = Item.Cash.GDarTafzilID5;
                                SanadradModelItem.GSubDetailID6 = Item.Cash.GDarTafzilID6;
                            }
                            #endregion

                            // The credit of CheckPrice balances the debit row written for the same
                            // cheque in the first pass.
                            SanadradModelItem.Debit = 0;
                            SanadradModelItem.Credit = Item.CheckPrice;
                            SanadradModelItem.AccKind = 0;
                            SanadradModelItem.Description = StrSanadradDescription;
                            SanadradModelItem.SerialId = 0;
                            SanadradModelItem.GCurrencyTypeID = Guid.Empty;
                            SanadradModelItem.CurrencyPrice = 0;
                            SanadradModelItem.CurrencyRate = 0;
                            #endregion

                            SNTemp.lstSanadrad.Add(SanadradModelItem);
                        }
                        #endregion

                        #region Check Cred Sanad
                        if (AHelper.SystemType == Aplus.Argess)//فقط برای طرح سنتی فعال شود
                        {
                            SanadData.CheckCredSanad(SNTemp, (byte)FormConstant.SanadRadif.FromDarFirst, SqlCon, SqlTran, DatabaseName);
                        }
                        #endregion

                        //Insert Sanad
                        TransChkdMaster.GSanadId = SanadData.Insert(SNTemp, SqlCon, SqlTran, DatabaseName);
                        TransChkdMaster.SanadNo = SNTemp.SanadNo;
                        TransChkdMasterDAL.UpdateSanadID(TransChkdMaster, SqlCon, SqlTran, DatabaseName);

                        #endregion
                        #endregion

                        #region while All Operations Are ok
                        // Commit is the last database step. Leaving the using blocks then disposes
                        // the transaction and the connection.
                        SqlTran.Commit();
                        #endregion
                        return TransChkdMaster;
                    }
                    catch
                    {
                        #region While Something was Wrong
                        // Rollback and rethrow. The using blocks still dispose the transaction and
                        // connection as the exception leaves the method.
                        SqlTran.Rollback();
                        throw;
                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// Forwards to ChkdDAL on the caller's connection and transaction, so the lookup sees rows
        /// written earlier in the same uncommitted transaction.
        /// </summary>
        private string GetFirstVakhastFromCustomer(ChkdModel item, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName = "")
        {
            return ChkdDAL.GetFirstVakhastFromCustomer(item, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// The bank counterpart of GetFirstVakhastFromCustomer. It also runs inside the caller's
        /// transaction.
        /// </summary>
        private string GetFirstVakhastFromBanDate(ChkdModel item, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName = "")
        {
            return ChkdDAL.GetFirstVakhastFromBank(item, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Returns true when the first date is the same as or later than the second. It strips
        /// every "/" and compares the remaining digits as one 64-bit number, so "11/22/33" becomes
        /// 112233. The ordering holds only when both strings use the same field order and padding.
        /// An empty or non-numeric string makes Int64.Parse throw, which inside the callers' try
        /// blocks rolls the whole operation back.
        /// </summary>
        private bool CompareDate(string StrDate1, string StrDate2)
        {
            bool Result = false;
            Int64 Num1 = Int64.Parse(StrDate1.Replace("/", ""));
            Int64 Num2 = Int64.Parse(StrDate2.Replace("/", ""));
            if (Num1 >= Num2)
                Result = true;
            return Result;
        }

        /// <summary>
        /// Same delete sequence, but cheques are not rolled back from history. Every cheque in
        /// LstChkd gets VosolDate cleared and CheckStatus set to "1", whatever its previous status
        /// was.
        /// </summary>
        public void Delete_Vosol(TransChkdMasterModel TransChkdMaster, List<ChkdModel> LstChkd, Guid GuCode, string DatabaseName = "")
        {
            #region Set Values
            SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction SqlTran = SqlCon.BeginTransaction();
            #endregion
            try
            {
                #region Check Ok Sanads
                if (AHelper.SystemType == Aplus.Argess)//فقط برای طرح سنتی فعال شود
                {
                    SanadData.CheckCredSanad(TransChkdMaster.GSanadId, TransChkdMaster.TransDate, (byte)FormConstant.SanadRadif.FromDarLast, SqlCon, SqlTran, DatabaseName);
                }
                #endregion

                #region Delete TransChkds
                TransChkdDAL.DeleteByTransChkdMasterId(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Delete Sanad
                SanadData.Delete(TransChkdMaster.GSanadId, GuCode, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Update Cheques
                foreach (ChkdModel item in LstChkd)
                {
                    // A fixed status of "1" replaces the history lookup used by the other Delete_*
                    // methods. Every cheque in the list returns to that same status.
                    item.VosolDate = "";
                    item.CheckStatus = "1";
                }
                ChkdDAL.UpdateStatus(LstChkd, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Delete Transaction
                TransChkdMasterDAL.Delete(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region while All Operations Are ok
                SqlTran.Commit();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                #endregion
            }
            catch
            {
                #region While Something was Wrong
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                throw;
                #endregion
            }
        }

        /// <summary>
        /// Rebuild for a Vosol batch, inside using blocks as in Insert_Update_DarJarian. Old
        /// cheques are reset to status "1" with an empty VosolDate, the same reset Delete_Vosol
        /// applies. The voucher debits the cheque account's GBankID and credits its GDarjID, with
        /// no cash-based account choice.
        /// </summary>
        public TransChkdMasterModel Insert_Update_Vosol(TransChkdMasterModel TransChkdMaster, List<ChkdModel> LstChkd, List<ChkdModel> ListOldChkd, string DatabaseName = "")
        {
            using (SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName))
            {
                using (SqlTransaction SqlTran = SqlCon.BeginTransaction())
                {
                    try
                    {
                        #region Update Vakhast
                        #region Delete Transchkd
                        TransChkdDAL.DeleteByTransChkdMasterId(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                        #endregion

                        #region Delete Sanad
                        // Only the voucher's rows are removed. The header, id and number are
                        // reused when SNTemp is filled below.
                        SanadradData.DeleteBySanadID(TransChkdMaster.GSanadId, SqlCon, SqlTran, DatabaseName);
                        #endregion

                        #region Update ChkdStatus
                        foreach (ChkdModel item in ListOldChkd)
                        {
                            item.VosolDate = "";
                            item.CheckStatus = "1";
                        }
                        ChkdDAL.UpdateStatus(ListOldChkd, SqlCon, SqlTran, DatabaseName);
                        #endregion

                        #region Insert/Update TransChkdMaster
                        if (TransChkdMaster.GTransChkdMasterId == Guid.Empty)
                            TransChkdMaster.GTransChkdMasterId = TransChkdMasterDAL.Insert(TransChkdMaster, SqlCon, SqlTran, DatabaseName);
                        else
                            TransChkdMasterDAL.Update(TransChkdMaster, SqlCon, SqlTran, DatabaseName);
                        #endregion

                        #region Insert TransChkd
                        // One history row per cheque, carrying the company id and RowId like the
                        // Vakhast variants.
                        foreach (ChkdModel Item in LstChkd)
                            TransChkdDAL.Insert(Item.GChkdID, TransChkdMaster.TransDate, TransChkdMaster.OperKind, TransChkdMaster.Description,
                                Item.AccountNo.GAccountId, Item.GCashID, Guid.Empty, "0001", TransChkdMaster.FinancialYear, "وصول چک در جریان",
                                TransChkdMaster.GTransChkdMasterId, Item, TransChkdMaster.GCompanyID, Guid.Empty, Item.RowId, TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                        #endregion

                        #region Update Cheques
                        ChkdDAL.UpdateStatus(LstChkd, SqlCon, SqlTran, DatabaseName);
                        #endregion
                        #endregion

                        #region Insert/Update Sanad
                        #region Insert Sanad

                        SanadModel SNTemp = new SanadModel();

                        #region Set SanadModel Values
                        if (TransChkdMaster.GSanadId != Guid.Empty)
                        {
                            SNTemp.GSanadID = TransChkdMaster.GSanadId;
                            SNTemp.SanadNo = TransChkdMaster.SanadNo;
                        }
                        else
                        {
                            SNTemp.GSanadID = Guid.Empty;
                            SNTemp.SanadNo = "";
                        }

                        SNTemp.SanadDate = TransChkdMaster.TransDate;
                        // The header text appends the batch Description after the count and batch
                        // number, separated by " // ".
                        SNTemp.SanadDesc = "وصول " + LstChkd.Count.ToString() + " فقره چک شماره " + TransChkdMaster.TransChkdNo + " // " + TransChkdMaster.Description;
                        SNTemp.OperKind = TransChkdMaster.OperKind;
                        SNTemp.GOperID = TransChkdMaster.GTransChkdMasterId;
                        SNTemp.Status = "0";
                        SNTemp.FinancialYear = TransChkdMaster.FinancialYear;
                        SNTemp.CreatedBy = TransChkdMaster.CreatedBy;
                        SNTemp.CreatedDate = TransChkdMaster.CreatedDate;
                        SNTemp.LastUpdatedBy = TransChkdMaster.LastUpdatedBy;

                        if (TransChkdMaster.LastUpdatedDate != null)
                            SNTemp.LastUpdatedDate = TransChkdMaster.LastUpdatedDate;
                        else
                            SNTemp.LastUpdatedDate = string.Empty;

                        SNTemp.OkBy = Guid.Empty;
                        SNTemp.OkDate = "";

                        if (SNTemp.OkDate == null)
                            SNTemp.OkDate = "";
                        #endregion

                        #region Make SanadradModel Values
                        List<SanadradModel> LstSanadrad = new List<SanadradModel>();
                        foreach (ChkdModel Item in LstChkd)
                        {
                            SanadradModel SanadradModelItem = new SanadradModel();
                            // The row text repeats the batch number and Description, so each row
                            // can be read on its own.
                            string StrSanadradDescription = "وصول چک " + Item.CheckNo + " سررسید " + Item.SarDate + " پ/ن " + Item.BackNumber + " شماره " + TransChkdMaster.TransChkdNo + " // " + TransChkdMaster.Description;

                            #region Set SanadradModel Values
                            SanadradModelItem.GSanadID = SNTemp.GSanadID;
                            // Debit side: the cheque account's bank account GBankID with its
                            // GBankSubDetailID4, 5 and 6.
                            SanadradModelItem.GAccID = Item.AccountNo.GBankID;
                            SanadradModelItem.GSubDetailID = Item.AccountNo.GBankSubDetailID4;
                            SanadradModelItem.GSubDetailID5 = Item.AccountNo.GBankSubDetailID5;
                            SanadradModelItem.GSubDetailID6 = Item.AccountNo.GBankSubDetailID6;
                            SanadradModelItem.Debit = Item.CheckPrice;
                            SanadradModelItem.Credit = 0;
                            SanadradModelItem.AccKind = 0;
                            SanadradModelItem.Description = StrSanadradDescription;
                            SanadradModelItem.SerialId = 0;
                            SanadradModelItem.GCurrencyTypeID = Guid.Empty;
                            SanadradModelItem.CurrencyPrice = 0;
                            SanadradModelItem.CurrencyRate = 0;
                            #endregion

                            SNTemp.lstSanadrad.Add(SanadradModelItem);
                        }

                        foreach (ChkdModel Item in LstChkd)
                        {
                            SanadradModel SanadradModelItem = new SanadradModel();
                            string StrSanadradDescription = "وصول چک " + Item.CheckNo + " سررسید " + Item.SarDate + " پ/ن " + Item.BackNumber + " شماره " + TransChkdMaster.TransChkdNo + " // " + TransChkdMaster.Description;

                            #region Set SanadradModel Values
                            SanadradModelItem.GSanadID = SNTemp.GSanadID;
                            // Credit side: the cheque account's GDarjID and its sub-details, for
                            // the same CheckPrice as the debit.
                            SanadradModelItem.GAccID = Item.AccountNo.GDarjID;
                            SanadradModelItem.GSubDetailID = Item.AccountNo.GDarjSubDetailID4;
                            SanadradModelItem.GSubDetailID5 = Item.AccountNo.GDarjSubDetailID5;
                            SanadradModelItem.GSubDetailID6 = Item.AccountNo.GDarjSubDetailID6;
                            SanadradModelItem.Debit = 0;
                            SanadradModelItem.Credit = Item.CheckPrice;
                            SanadradModelItem.AccKind = 0;
                            SanadradModelItem.Description = StrSanadradDescription;
                            SanadradModelItem.SerialId = 0;
                            SanadradModelItem.GCurrencyTypeID = Guid.Empty;
                            SanadradModelItem.CurrencyPrice = 0;
                            SanadradModelItem.CurrencyRate = 0;
                            #endregion

                            SNTemp.lstSanadrad.Add(SanadradModelItem);
                        }
                        #endregion

                        #region Check Cred Sanad
                        if (AHelper.SystemType == Aplus.Argess)//فقط برای طرح سنتی فعال شود
                        {
                            SanadData.CheckCredSanad(SNTemp, (byte)FormConstant.SanadRadif.FromDarFirst, SqlCon, SqlTran, DatabaseName);
                        }
                        #endregion

                        //Insert Sanad
                        TransChkdMaster.GSanadId = SanadData.Insert(SNTemp, SqlCon, SqlTran, DatabaseName);
                        TransChkdMaster.SanadNo = SNTemp.SanadNo;
                        TransChkdMasterDAL.UpdateSanadID(TransChkdMaster, SqlCon, SqlTran, DatabaseName);

                        #endregion
                        #endregion

                        #region while All Operations Are ok
                        // Commit, then return; the using blocks dispose the transaction and the
                        // connection afterwards.
                        SqlTran.Commit();
                        #endregion
                        return TransChkdMaster;
                    }
                    catch
                    {
                        #region While Something was Wrong
                        SqlTran.Rollback();
                        throw;
                        #endregion
                    }
                }
            }
        }


        /// <summary>
        /// Loads every master from the DAL's SelectForTransfer, then fills its children with
        /// separate calls, all without a connection or transaction. The children are the history
        /// rows, the cheques (with 0 passed as the second argument), the voucher and, when the
        /// voucher exists, its rows. For 10 masters this makes up to 40 further DAL calls.
        /// </summary>
        public List<TransChkdMasterModel> SelectForTransfer(string DatabaseName = "")
        {
            List<TransChkdMasterModel> LstTransChkdMaster;
            LstTransChkdMaster = TransChkdMasterDAL.SelectForTransfer(null, null, DatabaseName);
            foreach (TransChkdMasterModel Item in LstTransChkdMaster)
            {
                Item.LstTransChkd = TransChkdDAL.SelectAllForTransfer(Item.GTransChkdMasterId, null, null, DatabaseName);

                Item.LstChkd = ChkdDAL.SelectAllByTransChkdMasterId(Item.GTransChkdMasterId, 0, null, null, DatabaseName);

                Item.Sanad = SanadData.Select(Item.GSanadId, null, null, DatabaseName);
                // A master whose voucher lookup returns null keeps Sanad as null, and no
                // voucher-row lookup is made for it.
                if (Item.Sanad != null)
                    Item.Sanad.lstSanadrad = SanadradData.SelectByGSanadID(Item.GSanadId, 0, null, null, DatabaseName);
            }

            return LstTransChkdMaster;
        }

        /// <summary>
        /// Writes a batch together with its LstTransChkd, LstChkd and Sanad in one transaction. All
        /// three must be set, and Sanad must have lstSanadrad, because each is iterated or passed
        /// on without a null check here. Returns true when the commit succeeds; any failure rolls
        /// back and is rethrown.
        /// </summary>
        public bool InsertUpdate(TransChkdMasterModel TransChkdMaster, Guid GuCode, Guid GSubDetailId4, Guid GSubDetailId5, string DatabaseName = "")
        {

            #region Set Values
            SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction SqlTran = SqlCon.BeginTransaction();
            bool Res = true;
            #endregion

            try
            {

                #region Delete OldTrans-TransMaster
                // If no master with this id exists yet, the batch gets a fresh TransChkdNo for its
                // OperKind and FinancialYear. If one exists, its old history rows and voucher are
                // deleted first, so the writes that follow replace them rather than sitting beside
                // them.
                TransChkdMasterModel OldTM = TransChkdMasterDAL.Select(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                if (OldTM == null)
                {
                    TransChkdMaster.TransChkdNo = TransChkdMasterDAL.GetNewCodeByKind(TransChkdMaster.OperKind, TransChkdMaster.FinancialYear, SqlCon, SqlTran, DatabaseName);
                }
                else
                {
                    TransChkdDAL.DeleteByTransChkdMasterId(OldTM.GTransChkdMasterId, SqlCon, SqlTran, "");
                    SanadData.Delete(OldTM.GSanadId, GuCode, SqlCon, SqlTran, "");
                }
                #endregion

                #region Insert-Update Master-Trans

                #region
                // The master and each history row go through the DAL's InsertUpdate, which
                // receives the objects as given, ids included.
                TransChkdMasterDAL.InsertUpdate(TransChkdMaster, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Insert Trans
                foreach (TransChkdModel Item in TransChkdMaster.LstTransChkd)
                    TransChkdDAL.InsertUpdate(Item, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region
                // The cheques' stored status is taken as is from the LstChkd objects on the
                // incoming batch.
                ChkdDAL.UpdateStatus(TransChkdMaster.LstChkd, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Insert Sanad
                // Before the voucher is saved, slot 1 of each row is filled with GSubDetailId4
                // only when it is empty. Slot 5 is overwritten with GSubDetailId5 on every row.
                // Example: a row that already has slot 1 keeps it, but its previous slot-5 value
                // is still replaced.
                foreach (SanadradModel Item in TransChkdMaster.Sanad.lstSanadrad)
                {
                    if (Item.GSubDetailID == Guid.Empty)
                        Item.GSubDetailID = GSubDetailId4;
                    Item.GSubDetailID5 = GSubDetailId5;
                }

                SanadData.Insert(TransChkdMaster.Sanad, SqlCon, SqlTran, DatabaseName);
                #endregion

                #endregion

                #region while All Operations Are ok

                // All writes of the batch, its history, its cheques and its voucher become visible
                // together at this commit.
                SqlTran.Commit();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                #endregion

            }
            catch
            {
                Res = false;

                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                throw;
            }

            return Res;
        }

        public void UpdateSentStatus(TransChkdMasterModel TransChkdMaster, int SentStatusCode, string DatabaseName = "")
        {
            #region Set Values
            #endregion
            // Only the batch id and the integer code are passed on. The code is stored as given,
            // with no range check here, and outside any transaction.
            TransChkdMasterDAL.UpdateSentStatus(TransChkdMaster.GTransChkdMasterId, SentStatusCode, null, null, DatabaseName);
        }

        /// <summary>
        /// Rebuild for a batch that moves cheques between cashes. Old cheques whose CheckStatus is
        /// blank after trimming are sent back to the batch's GSrcCashId with CashDate and LockDate
        /// cleared; cheques with any status are skipped. The method returns nothing; the caller
        /// reads the new ids from the TransChkdMaster it passed in.
        /// </summary>
        public void Insert_Update_CashDate(TransChkdMasterModel TransChkdMaster, List<ChkdModel> LstChkd, List<ChkdModel> ListOldChkd, string DatabaseName = "")
        {
            #region Set Values
            SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction SqlTran = SqlCon.BeginTransaction();
            #endregion

            try
            {
                #region Delete CashDataDAL
                TransChkdDAL.DeleteByTransChkdMasterId(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Update Cheques
                #region ListOldChkd
                foreach (ChkdModel item in ListOldChkd)
                {
                    // Status "1" is skipped. A status made only of spaces trims to empty, so that
                    // cheque is reset.
                    if (item.CheckStatus.Trim() != "")
                        continue;

                    item.GCashID = TransChkdMaster.GSrcCashId;
                    item.CashDate = "";
                    item.LockDate = "";
                }
                // UpdateCashDate writes the cash, CashDate and LockDate fields of every item in
                // ListOldChkd, including those skipped above, which are written back unchanged.
                ChkdDAL.UpdateCashDate(ListOldChkd, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Insert/Update TransChkdMaster
                // A new batch gets its id before the history rows and GOperID use it.
                if (TransChkdMaster.GTransChkdMasterId == Guid.Empty)
                    TransChkdMaster.GTransChkdMasterId = TransChkdMasterDAL.Insert(TransChkdMaster, SqlCon, SqlTran, DatabaseName);
                else
                    TransChkdMasterDAL.Update(TransChkdMaster, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Insert
                // GSrcCashId goes in the seventh argument here, where the other rebuild methods
                // pass Guid.Empty. Each history row therefore records the cash the cheque moved
                // from.
                foreach (ChkdModel Item in LstChkd)
                    TransChkdDAL.Insert_WithOut_Update(Item.GChkdID, TransChkdMaster.TransDate, TransChkdMaster.OperKind, TransChkdMaster.Description,
                        Item.AccountNo.GAccountId, Item.GCashID, TransChkdMaster.GSrcCashId, "0001", TransChkdMaster.FinancialYear, "جابجایی سند دریافتی",
                        TransChkdMaster.GTransChkdMasterId, Item, Guid.Empty, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Update Cheques
                // In this variant UpdateCashDate, not UpdateStatus, writes the cheques, for both
                // the old and the new list.
                ChkdDAL.UpdateCashDate(LstChkd, SqlCon, SqlTran, DatabaseName);
                #endregion
                #endregion

                #region Insert/Update Sanad
                #region Insert Sanad

                SanadModel SNTemp = new SanadModel();

                #region Set SanadModel Values
                if (TransChkdMaster.GSanadId != Guid.Empty)
                {
                    SNTemp.GSanadID = TransChkdMaster.GSanadId;
                    SNTemp.SanadNo = TransChkdMaster.SanadNo;
                }
                else
                {
                    SNTemp.GSanadID = Guid.Empty;
                    SNTemp.SanadNo = "";
                }

                SNTemp.SanadDate = TransChkdMaster.TransDate;
                // The header text names the destination cash from CashName, after the cheque
                // count.
                SNTemp.SanadDesc = "جابجایی " + LstChkd.Count.ToString() + " فقره چک به صندوق " + TransChkdMaster.CashName;
                SNTemp.OperKind = TransChkdMaster.OperKind;
                SNTemp.GOperID = TransChkdMaster.GTransChkdMasterId;
                SNTemp.Status = "0";
                SNTemp.FinancialYear = TransChkdMaster.FinancialYear;
                SNTemp.CreatedBy = TransChkdMaster.CreatedBy;
                SNTemp.CreatedDate = TransChkdMaster.CreatedDate;
                SNTemp.LastUpdatedBy = TransChkdMaster.LastUpdatedBy;

                if (TransChkdMaster.LastUpdatedDate != null)
                    SNTemp.LastUpdatedDate = TransChkdMaster.LastUpdatedDate;
                else
                    SNTemp.LastUpdatedDate = string.Empty;

                SNTemp.OkBy = Guid.Empty;
                SNTemp.OkDate = "";

                if (SNTemp.OkDate == null)
                    SNTemp.OkDate = "";
                #endregion

                #region Make SanadradModel Values
                List<SanadradModel> LstSanadrad = new List<SanadradModel>();
                // Debit pass on the destination cash, Item.Cash. The choice of GAccVakhId works as
                // in the DarJarian credit pass, but compares the cheque's CashDate against the
                // first Vakhast dates instead of DarJarDate.
                foreach (ChkdModel Item in LstChkd)
                {
                    SanadradModel SanadradModelItem = new SanadradModel();
                    string StrSanadradDescription = "جابجایی چک " + Item.CheckNo + " سررسید " + Item.SarDate + " پ/ن " + Item.BackNumber;

                    #region Set SanadradModel Values
                    SanadradModelItem.GSanadID = SNTemp.GSanadID;

                    #region Set CashAccount
                    //بررسی اینکه این چک قبل از وصول به صورت 
                    //واخواست از مشتری حسابداری شده است یا خیر
                    //چنانچه قبلا از مشتری واخواست شده باشد
                    //باید از بانک ورودی چک واخواست شود
                    //و چنانچه قبلا از بانک واخواست نشده باشد
                    //باید از مشتری واخواست شود

                    if ((Item.VakhastFromBankDate != "" && CompareDate(Item.CashDate, GetFirstVakhastFromBanDate(Item, SqlCon, SqlTran, DatabaseName))
                         || (Item.VakhastFromCustomerDate != "" && CompareDate(Item.CashDate, GetFirstVakhastFromCustomer(Item, SqlCon, SqlTran, DatabaseName))))
                         && Item.Cash.GAccVakhId != Guid.Empty)
                    {
                        //حساب واخواست بانکی
                        SanadradModelItem.GAccID = Item.Cash.GAccVakhId;
                        //تفصیل بانک در تفصیل بانکی حساب واخواست می نشیند

                        if (Item.Cash.GVakhTafzilId != Guid.Empty)
                            SanadradModelItem.GSubDetailID = Item.Cash.GVakhTafzilId;

                        //تفصیل ردیف بانکی چک در تفصیل 5ام حساب واخواست قرار می گیرد
                        SanadradModelItem.GSubDetailID5 = Item.GSubDetailId5_Dar;
                        //تفصیل ردیف بانکی چک در تفصیل 6ام حساب واخواست قرار می گیرد
                        SanadradModelItem.GSubDetailID6 = Item.GSubDetailId6_Dar;

                        // The first empty slot among 1, 5 and 6 takes GSubDetailId_Dar. Filling
                        // slot 5 also sets slot 6 from the cash's GVakhTafzilId6.
                        if (SanadradModelItem.GSubDetailID == Guid.Empty)
                            SanadradModelItem.GSubDetailID = Item.GSubDetailId_Dar;
                        else if (SanadradModelItem.GSubDetailID5 == Guid.Empty)
                        {
                            SanadradModelItem.GSubDetailID5 = Item.GSubDetailId_Dar;
                            SanadradModelItem.GSubDetailID6 = Item.Cash.GVakhTafzilId6;
                        }
                        else if (SanadradModelItem.GSubDetailID6 == Guid.Empty)
                            SanadradModelItem.GSubDetailID6 = Item.GSubDetailId_Dar;
                    }
                    else
                    {
                        SanadradModelItem.GAccID = Item.Cash.GAccDarID;
                        SanadradModelItem.GSubDetailID = Item.Cash.GDarTafzilID;
                        SanadradModelItem.GSubDetailID5 = Item.Cash.GDarTafzilID5;
                        SanadradModelItem.GSubDetailID6 = Item.Cash.GDarTafzilID6;
                    }
                    #endregion

                    SanadradModelItem.Debit = Item.CheckPrice;
                    SanadradModelItem.Credit = 0;
                    SanadradModelItem.AccKind = 0;
                    SanadradModelItem.Description = StrSanadradDescription;
                    SanadradModelItem.SerialId = 0;
                    SanadradModelItem.GCurrencyTypeID = Guid.Empty;
                    SanadradModelItem.CurrencyPrice = 0;
                    SanadradModelItem.CurrencyRate = 0;
                    #endregion

                    SNTemp.lstSanadrad.Add(SanadradModelItem);
                }

                // Credit pass on the source cash, Item.OldCash, using the same date test. The
                // debit and credit rows for a cheque therefore move its CheckPrice from the old
                // cash's account to the new one's.
                foreach (ChkdModel Item in LstChkd)
                {
                    SanadradModel SanadradModelItem = new SanadradModel();
                    string StrSanadradDescription = "جابجایی چک " + Item.CheckNo + " سررسید " + Item.SarDate + " پ/ن " + Item.BackNumber;

                    #region Set SanadradModel Values
                    SanadradModelItem.GSanadID = SNTemp.GSanadID;

                    #region Set CashAccount
                    //بررسی اینکه این چک قبل از وصول به صورت 
                    //واخواست از مشتری حسابداری شده است یا خیر
                    //چنانچه قبلا از مشتری واخواست شده باشد
                    //باید از بانک ورودی چک واخواست شود
                    //و چنانچه قبلا از بانک واخواست نشده باشد
                    //باید از مشتری واخواست شود

                    if ((Item.VakhastFromBankDate != "" && CompareDate(Item.CashDate, GetFirstVakhastFromBanDate(Item, SqlCon, SqlTran, DatabaseName))
                        || (Item.VakhastFromCustomerDate != "" && CompareDate(Item.CashDate, GetFirstVakhastFromCustomer(Item, SqlCon, SqlTran, DatabaseName))))
                        && Item.OldCash.GAccVakhId != Guid.Empty)
                    {
                        //حساب واخواست بانکی
                        SanadradModelItem.GAccID = Item.OldCash.GAccVakhId;
                        //تفصیل بانک در تفصیل بانکی حساب واخواست می نشیند

                        if (Item.OldCash.GVakhTafzilId != Guid.Empty)
                        {
                            // Slots are filled differently from the debit side. When the old cash
                            // has GVakhTafzilId, slot 1 takes it, slot 5 takes the cheque's
                            // GSubDetailId_Dar, and slot 6 takes the old cash's GVakhTafzilId6.
                            // Otherwise slot 1 takes GSubDetailId_Dar and slots 5 and 6 are
                            // cleared.
                            SanadradModelItem.GSubDetailID = Item.OldCash.GVakhTafzilId;
                            SanadradModelItem.GSubDetailID5 = Item.GSubDetailId_Dar;
                            SanadradModelItem.GSubDetailID6 = Item.OldCash.GVakhTafzilId6;
                        }
                        else
                        {
                            SanadradModelItem.GSubDetailID = Item.GSubDetailId_Dar;
                            SanadradModelItem.GSubDetailID5 = Guid.Empty;
                            SanadradModelItem.GSubDetailID6 = Guid.Empty;
                        }
                    }
                    else
                    {
                        // Without the Vakhast case, the old cash's ordinary GAccDarID and its
                        // three GDarTafzil sub-details are credited.
                        SanadradModelItem.GAccID = Item.OldCash.GAccDarID;
                        SanadradModelItem.GSubDetailID = Item.OldCash.GDarTafzilID;
                        SanadradModelItem.GSubDetailID5 = Item.OldCash.GDarTafzilID5;
                        SanadradModelItem.GSubDetailID6 = Item.OldCash.GDarTafzilID6;
                    }
                    #endregion

                    SanadradModelItem.Debit = 0;
                    SanadradModelItem.Credit = Item.CheckPrice;
                    SanadradModelItem.AccKind = 0;
                    SanadradModelItem.Description = StrSanadradDescription;
                    SanadradModelItem.SerialId = 0;
                    SanadradModelItem.GCurrencyTypeID = Guid.Empty;
                    SanadradModelItem.CurrencyPrice = 0;
                    SanadradModelItem.CurrencyRate = 0;
                    #endregion

                    SNTemp.lstSanadrad.Add(SanadradModelItem);
                }
                #endregion

                #region Check Cred Sanad
                if (AHelper.SystemType == Aplus.Argess)//فقط برای طرح سنتی فعال شود
                {
                    SanadData.CheckCredSanad(SNTemp, (byte)FormConstant.SanadRadif.FromDarFirst, SqlCon, SqlTran, DatabaseName);
                }
                #endregion

                //Insert Sanad
                TransChkdMaster.GSanadId = SanadData.Insert(SNTemp, SqlCon, SqlTran, DatabaseName);
                // Links the batch to its voucher before the commit, as in the other rebuild
                // methods.
                TransChkdMaster.SanadNo = SNTemp.SanadNo;
                TransChkdMasterDAL.UpdateSanadID(TransChkdMaster, SqlCon, SqlTran, DatabaseName);

                #endregion
                #endregion

                #region while All Operations Are ok
                SqlTran.Commit();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                #endregion
            }
            catch
            {
                #region While Something was Wrong
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                throw;
                #endregion
            }
        }

        /// <summary>
        /// Reverses a cash move. After the optional check and the deletes, every cheque in LstChkd
        /// goes back to GSrcCashId with CashDate and LockDate cleared. This happens regardless of
        /// its status, whereas Insert_Update_CashDate skips cheques that have one.
        /// </summary>
        public void Delete_CashDate(TransChkdMasterModel TransChkdMaster, List<ChkdModel> LstChkd, Guid GuCode, string DatabaseName = "")
        {
            #region Set Values
            SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction SqlTran = SqlCon.BeginTransaction();
            #endregion
            try
            {
                #region Check Ok Sanads
                if (AHelper.SystemType == Aplus.Argess)//فقط برای طرح سنتی فعال شود
                {
                    SanadData.CheckCredSanad(TransChkdMaster.GSanadId, TransChkdMaster.TransDate, (byte)FormConstant.SanadRadif.FromDarLast, SqlCon, SqlTran, DatabaseName);
                }
                #endregion

                #region Delete TransChkds
                TransChkdDAL.DeleteByTransChkdMasterId(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Delete Sanad
                SanadData.Delete(TransChkdMaster.GSanadId, GuCode, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Update Cheques
                foreach (ChkdModel item in LstChkd)
                {
                    // All cheques return to the batch's source cash, GSrcCashId, not to any cash
                    // recorded per cheque.
                    item.GCashID = TransChkdMaster.GSrcCashId;
                    item.CashDate = "";
                    item.LockDate = "";
                }
                ChkdDAL.UpdateCashDate(LstChkd, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Delete Transaction
                TransChkdMasterDAL.Delete(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region while All Operations Are ok
                SqlTran.Commit();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                #endregion
            }
            catch
            {
                #region While Something was Wrong
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                throw;
                #endregion
            }
        }

        /// <summary>
        /// Changes the SarDate of cheques, writing history rows but no voucher. Old cheques get
        /// SarDate set back from OrginalSarDate and saved first. The second UpdateSarDate runs
        /// later, so for a cheque in both lists the stored value is what its LstChkd entry holds at
        /// that point.
        /// </summary>
        public void Insert_Update_SardDte(TransChkdMasterModel TransChkdMaster, List<ChkdModel> LstChkd, List<ChkdModel> ListOldChkd, string DatabaseName = "")
        {
            #region Set Values
            SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction SqlTran = SqlCon.BeginTransaction();
            #endregion

            try
            {
                #region Delete CashDataDAL
                // Removes the batch's previous history rows so that an edit rewrites them all.
                TransChkdDAL.DeleteByTransChkdMasterId(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Update Cheques
                #region ListOldChkd
                foreach (ChkdModel item in ListOldChkd)
                {
                    item.SarDate = item.OrginalSarDate;
                }
                ChkdDAL.UpdateSarDate(ListOldChkd, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Insert/Update TransChkdMaster
                if (TransChkdMaster.GTransChkdMasterId == Guid.Empty)
                    TransChkdMaster.GTransChkdMasterId = TransChkdMasterDAL.Insert(TransChkdMaster, SqlCon, SqlTran, DatabaseName);
                else
                    TransChkdMasterDAL.Update(TransChkdMaster, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Insert
                // History rows use Insert_WithOut_Update with this operation's fixed description
                // text. No company id or RowId is passed.
                foreach (ChkdModel Item in LstChkd)
                    TransChkdDAL.Insert_WithOut_Update(Item.GChkdID, TransChkdMaster.TransDate, TransChkdMaster.OperKind, TransChkdMaster.Description,
                        Item.AccountNo.GAccountId, Item.GCashID, Guid.Empty, "0001", TransChkdMaster.FinancialYear,
                        "تغییر تاریخ سررسید",
                        TransChkdMaster.GTransChkdMasterId, Item, Guid.Empty, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Update Cheques
                ChkdDAL.UpdateSarDate(LstChkd, SqlCon, SqlTran, DatabaseName);
                #endregion
                #endregion


                #region while All Operations Are ok
                SqlTran.Commit();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                #endregion
            }
            catch
            {
                #region While Something was Wrong
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                throw;
                #endregion
            }
        }

        /// <summary>
        /// Unlike the other Delete_* methods, there is no voucher check and no voucher deletion;
        /// Insert_Update_SardDte writes no voucher either. Each cheque gets SarDate back from
        /// OrginalSarDate, and then the master is deleted.
        /// </summary>
        public void Delete_SarDate(TransChkdMasterModel TransChkdMaster, List<ChkdModel> LstChkd, Guid GuCode, string DatabaseName = "")
        {
            #region Set Values
            SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction SqlTran = SqlCon.BeginTransaction();
            #endregion
            try
            {
                #region Delete TransChkds
                TransChkdDAL.DeleteByTransChkdMasterId(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Update Cheques
                foreach (ChkdModel item in LstChkd)
                {
                    // The restore depends on OrginalSarDate being present on each ChkdModel passed
                    // in. The value is copied as is and written by UpdateSarDate.
                    item.SarDate = item.OrginalSarDate;
                }
                ChkdDAL.UpdateSarDate(LstChkd, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region Delete Transaction
                TransChkdMasterDAL.Delete(TransChkdMaster.GTransChkdMasterId, SqlCon, SqlTran, DatabaseName);
                #endregion

                #region while All Operations Are ok
                SqlTran.Commit();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                #endregion
            }
            catch
            {
                #region While Something was Wrong
                // The rollback undoes the restored due dates and the deletes together, then the
                // exception is rethrown.
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                throw;
                #endregion
            }
        }
    }
}
