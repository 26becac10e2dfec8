/*
 * Saves, re-saves and removes a PassChkd operation over a list of ChkdModel checks. It keeps in
 * step each check's CheckStatus and NaghdDate, the TransChkd rows, a TransChkdMaster row and, in
 * Insert_Update, a Sanad with its Sanadrad rows. Each public method opens one connection and
 * transaction, passes conn and tran to every data call in a fixed order, and commits at the end.
 * On an exception it rolls back, closes and rethrows, so one call's writes commit or roll back
 * together. Both save paths first remove the master's PassChkd and TransChkd rows and reset the
 * earlier checks. They then write the master, new TransChkd rows, the check statuses and a
 * PassChkd row that points back at the master.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JalnovoAccModel;
using JalnovoAccData;
using System.Data.SqlClient;
using DORSANEX.CommonLibrary;

namespace ZalnoNix
{
    /// <summary>
    /// Business operations for PassChkd objects.
    /// </summary>
    [DataObject]
    public class PassChkdBLL
    {
        /// <summary>
        /// Undoes a saved operation in this order: an optional check of the Sanad, then the
        /// PassChkd and TransChkd rows, the Sanad, the check statuses, and finally the
        /// TransChkdMaster row.
        /// </summary>
        public void Delete(TransChkdMasterModel CurrentTransChkdMaster, PassChkdModel PassChkd, List<ChkdModel> LstChkd, Guid GuCode, string DatabaseName = "")
        {
            SqlConnection conn = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction tran = conn.BeginTransaction();
            try
            {
                // Only when AHelper.SystemType is Aplus.Hesabdari is the existing Sanad checked,
                // by its GSanadId and TransDate, before anything is deleted. If that check throws,
                // the catch rolls back the whole call.
                if (AHelper.SystemType == Aplus.Hesabdari)
                    SanadData.CheckCredSanad(CurrentTransChkdMaster.GSanadId, CurrentTransChkdMaster.TransDate, (byte)FormConstant.SanadRadif.FromDarLast, conn, tran, DatabaseName);


                PassChkdDAL.DeleteByTransChkdMasterId(CurrentTransChkdMaster.GTransChkdMasterId, conn, tran, DatabaseName);
                TransChkdDAL.DeleteByTransChkdMasterId(CurrentTransChkdMaster.GTransChkdMasterId, conn, tran, DatabaseName);
                SanadData.Delete(CurrentTransChkdMaster.GSanadId, GuCode, conn, tran, DatabaseName);

                foreach (var item in LstChkd)
                {
                    // Each check loses its NaghdDate and takes back the CheckStatus of its
                    // TransChkd row at RowId - 1, or "" when no such row is found. Example: a
                    // check with RowId 3 takes the status stored on its row 2. The lookup runs in
                    // the same transaction after the deletes above, so it sees the table without
                    // this master's rows.
                    item.NaghdDate = "";
                    TransChkdModel _TransChkd = TransChkdDAL.SelectByRowId(item.GChkdID, item.RowId - 1, conn, tran, DatabaseName);
                    item.CheckStatus = _TransChkd == null ? "" : _TransChkd.CheckStatus;
                }
                // Only the checks passed in LstChkd are reset, and their statuses are written in
                // one batch after the loop.
                ChkdDAL.UpdateStatus(LstChkd, conn, tran, DatabaseName);

                TransChkdMasterDAL.Delete(CurrentTransChkdMaster.GTransChkdMasterId, conn, tran, DatabaseName);
                tran.Commit();
                // tran is cleared after Commit so that CloseConnection receives null rather than
                // the committed transaction; every method here repeats this pattern.
                tran = null;
                DorsanexConnectionManager.CloseConnection(conn, tran);
            }
            catch
            {
                // Rollback undoes every write made on tran so far, and the bare throw then hands
                // the original exception to the caller.
                tran.Rollback();
                tran = null;
                DorsanexConnectionManager.CloseConnection(conn, tran);
                throw;
            }
        }

        /// <summary>
        /// Saves the operation and builds its Sanad in one transaction. It returns the same
        /// TransChkdMaster instance with GTransChkdMasterId, GSanadId and SanadNo filled in.
        /// ListOldChkd is reset before LstChkd is written.
        /// </summary>
        public TransChkdMasterModel Insert_Update(TransChkdMasterModel TransChkdMaster, PassChkdModel CurrentPassChkd, List<ChkdModel> LstChkd, List<ChkdModel> ListOldChkd, string DatabaseName = "")
        {
            SqlConnection conn = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction tran = conn.BeginTransaction();
            try
            {
                PassChkdDAL.DeleteByTransChkdMasterId(TransChkdMaster.GTransChkdMasterId, conn, tran, DatabaseName);
                TransChkdDAL.DeleteByTransChkdMasterId(TransChkdMaster.GTransChkdMasterId, conn, tran, DatabaseName);

                // Only the Sanadrad rows of the existing Sanad are deleted. The Sanad keeps its
                // GSanadId, which is carried into the new SanadModel below.
                SanadradData.DeleteBySanadID(TransChkdMaster.GSanadId, conn, tran, DatabaseName);
                SanadModel _Sanad;
                List<SanadradModel> LstSanadrad;
                SanadradModel _Sanadrad;

                foreach (var item in ListOldChkd)
                {
                    item.NaghdDate = "";
                    // NaghdDate is cleared for every old check, but only a check whose RowId is at
                    // least MaxRowId has its status rolled back. Example: RowId 2 with MaxRowId 4
                    // is skipped and keeps its CheckStatus, while RowId 4 with MaxRowId 4 takes
                    // the status of row 3.
                    if (item.RowId < item.MaxRowId)
                        continue;   //چون فقط یک ردیف بالاتر را ست می کنیم

                    TransChkdModel _TransChkd = TransChkdDAL.SelectByRowId(item.GChkdID, item.RowId - 1, conn, tran, DatabaseName);
                    item.CheckStatus = _TransChkd == null ? "" : _TransChkd.CheckStatus;
                }
                ChkdDAL.UpdateStatus(ListOldChkd, conn, tran, DatabaseName);

                // An empty GTransChkdMasterId selects insert, and the new id is stored back on the
                // model. The TransChkd rows, the PassChkd row and Sanad.GOperID all read this id,
                // so this step must stay ahead of them.
                if (TransChkdMaster.GTransChkdMasterId == default(Guid))
                    TransChkdMaster.GTransChkdMasterId = TransChkdMasterDAL.Insert(TransChkdMaster, conn, tran, DatabaseName);
                else
                    TransChkdMasterDAL.Update(TransChkdMaster, conn, tran, DatabaseName);

                foreach (var item in LstChkd)
                {
                    item.CheckStatus = "2"; //Naghd
                    // Each check gets one TransChkd row dated TransChkdMaster.TransDate, carrying
                    // its own RowId, AccountNo.GAccountId and GCashID. CurrentPassChkd.GPassChkdID
                    // is read here, before PassChkdDAL.Insert runs below.
                    TransChkdDAL.Insert(
                    item.GChkdID, TransChkdMaster.TransDate, TransChkdMaster.OperKind, TransChkdMaster.Description,
                    item.AccountNo.GAccountId, item.GCashID, default(Guid), "0001", TransChkdMaster.FinancialYear, "نقد کردن چک دریافتی",
                    TransChkdMaster.GTransChkdMasterId, item, TransChkdMaster.GCompanyID, default(Guid), item.RowId, CurrentPassChkd.GPassChkdID,
                    conn, tran, DatabaseName);

                }
                ChkdDAL.UpdateStatus(LstChkd, conn, tran, DatabaseName);

                CurrentPassChkd.GTransChkdMasterID = TransChkdMaster.GTransChkdMasterId;

                PassChkdDAL.Insert(CurrentPassChkd, conn, tran, DatabaseName);
                _Sanad = new SanadModel();
                // A master that already has a Sanad keeps its GSanadId and SanadNo. A new one
                // starts with Guid.Empty and an empty number, and the id is then taken from
                // SanadData.Insert.
                if (TransChkdMaster.GSanadId != default(Guid))
                {
                    _Sanad.GSanadID = TransChkdMaster.GSanadId;
                    _Sanad.SanadNo = TransChkdMaster.SanadNo;
                }
                else
                {
                    _Sanad.GSanadID = default(Guid);
                    _Sanad.SanadNo = "";
                }
                _Sanad.SanadDate = TransChkdMaster.TransDate;
                // Example: two checks in LstChkd with TransChkdNo 15 put the count 2 and the
                // number 15 into the text, followed by the master's Description after the
                // separator.
                _Sanad.SanadDesc = "نقد کردن " + LstChkd.Count.ToString() + " فقره چک شماره " + TransChkdMaster.TransChkdNo + " // " + TransChkdMaster.Description;
                _Sanad.OperKind = TransChkdMaster.OperKind;
                _Sanad.GOperID = TransChkdMaster.GTransChkdMasterId;
                _Sanad.Status = "0"; //تایید نشده
                _Sanad.FinancialYear = TransChkdMaster.FinancialYear;

                _Sanad.CreatedBy = TransChkdMaster.CreatedBy;
                _Sanad.CreatedDate = TransChkdMaster.CreatedDate;
                _Sanad.LastUpdatedBy = TransChkdMaster.LastUpdatedBy;
                // A null LastUpdatedDate becomes string.Empty, and OkBy and OkDate start empty.
                if (TransChkdMaster.LastUpdatedDate != null)
                    _Sanad.LastUpdatedDate = TransChkdMaster.LastUpdatedDate;
                else
                    _Sanad.LastUpdatedDate = string.Empty;
                _Sanad.OkBy = default(Guid);
                _Sanad.OkDate = "";
                if (_Sanad.OkDate == null) _Sanad.OkDate = "";

                LstSanadrad = new List<SanadradModel>();
                _Sanadrad = new SanadradModel();

                // Up to four debit lines follow, each with Credit 0 and each added only when its
                // amount is above zero. CashPrice goes to Cash.GAccID, BankPrice to
                // AccountNo.GBankID, TankhahPrice to Tankhah.GAccID and KarmozdPrice to
                // GKarmozdAccID, each with its own sub-detail ids. Example: CashPrice 700,
                // BankPrice 300 and the rest 0 give two debit lines totalling 1000.
                if (CurrentPassChkd.CashPrice > 0)
                {
                    //بدهکار صندوق - مبلغ نقد
                    String Description = "نقدکردن چک - واریز به صندوق- شماره " + TransChkdMaster.TransChkdNo + " تاریخ " + TransChkdMaster.TransDate + " // " + TransChkdMaster.Description;

                    // GSanadID is copied from _Sanad, so for a new Sanad every line carries
                    // Guid.Empty at this point.
                    _Sanadrad.GSanadID = _Sanad.GSanadID;
                    _Sanadrad.GAccID = CurrentPassChkd.Cash.GAccID;
                    _Sanadrad.Debit = CurrentPassChkd.CashPrice;
                    _Sanadrad.Credit = 0;
                    _Sanadrad.AccKind = 0;
                    _Sanadrad.Description = Description;

                    _Sanadrad.SerialId = 0;
                    _Sanadrad.GSubDetailID = CurrentPassChkd.Cash.GTafzilID;
                    _Sanadrad.GSubDetailID5 = CurrentPassChkd.Cash.GTafzilID5;
                    _Sanadrad.GSubDetailID6 = CurrentPassChkd.Cash.GTafzilID6;
                    _Sanadrad.GCurrencyTypeID = default(Guid);
                    _Sanadrad.CurrencyPrice = 0;
                    _Sanadrad.CurrencyRate = 0;
                    _Sanad.lstSanadrad.Add(_Sanadrad);
                }
                if (CurrentPassChkd.BankPrice > 0)
                {
                    //بدهکار بانک - واریز به بانک - مبلغ CurrentPassChkd.BankPrice
                    _Sanadrad = new SanadradModel();
                    String Description2 = "نقد کردن چک واریز به بانک فیش " + CurrentPassChkd.FishNo + " شماره " + TransChkdMaster.TransChkdNo + " تاریخ " + TransChkdMaster.TransDate + " // " + TransChkdMaster.Description;

                    _Sanadrad.GSanadID = _Sanad.GSanadID;
                    _Sanadrad.GAccID = CurrentPassChkd.AccountNo.GBankID;
                    _Sanadrad.Debit = CurrentPassChkd.BankPrice;
                    _Sanadrad.Credit = 0;
                    _Sanadrad.AccKind = 0;
                    _Sanadrad.Description = Description2;

                    _Sanadrad.SerialId = 0;
                    _Sanadrad.GSubDetailID = CurrentPassChkd.AccountNo.GBankSubDetailID4;
                    _Sanadrad.GSubDetailID5 = CurrentPassChkd.AccountNo.GBankSubDetailID5;
                    _Sanadrad.GSubDetailID6 = CurrentPassChkd.AccountNo.GBankSubDetailID6;
                    _Sanadrad.GCurrencyTypeID = default(Guid);
                    _Sanadrad.CurrencyPrice = 0;
                    _Sanadrad.CurrencyRate = 0;
                    _Sanad.lstSanadrad.Add(_Sanadrad);
                }
                if (CurrentPassChkd.TankhahPrice > 0)
                {
                    _Sanadrad = new SanadradModel();
                    //بدهکار تنخواه - واریز به تنخواه
                    String Description3 = "نقد کردن چک-پرداخت به تنخواه " + TransChkdMaster.TransChkdNo + " تاریخ " + TransChkdMaster.TransDate + " // " + TransChkdMaster.Description;

                    _Sanadrad.GSanadID = _Sanad.GSanadID;
                    _Sanadrad.GAccID = CurrentPassChkd.Tankhah.GAccID;
                    _Sanadrad.Debit = CurrentPassChkd.TankhahPrice;
                    _Sanadrad.Credit = 0;
                    _Sanadrad.AccKind = 0;
                    _Sanadrad.Description = Description3;

                    _Sanadrad.SerialId = 0;
                    _Sanadrad.GSubDetailID = CurrentPassChkd.Tankhah.GTafzilID;
                    _Sanadrad.GSubDetailID5 = CurrentPassChkd.Tankhah.GTafzilID5;
                    _Sanadrad.GSubDetailID6 = CurrentPassChkd.Tankhah.GTafzilID6;
                    _Sanadrad.GCurrencyTypeID = default(Guid);
                    _Sanadrad.CurrencyPrice = 0;
                    _Sanadrad.CurrencyRate = 0;
                    _Sanad.lstSanadrad.Add(_Sanadrad);

                }
                if (CurrentPassChkd.KarmozdPrice > 0)
                {
                    //بدهکار کارمزد- واریز به بانک - مبلخ کارمزد

                    _Sanadrad = new SanadradModel();
                    String Description4 = "هزینه کارمزد نقد کردن چک " + TransChkdMaster.TransChkdNo + " تاریخ " + TransChkdMaster.TransDate + " // " + TransChkdMaster.Description;

                    _Sanadrad.GSanadID = _Sanad.GSanadID;
                    _Sanadrad.GAccID = CurrentPassChkd.GKarmozdAccID;
                    _Sanadrad.Debit = CurrentPassChkd.KarmozdPrice;
                    _Sanadrad.Credit = 0;
                    _Sanadrad.AccKind = 0;
                    _Sanadrad.Description = Description4;

                    _Sanadrad.SerialId = 0;
                    _Sanadrad.GSubDetailID = CurrentPassChkd.GKarmozdTafzilID;
                    _Sanadrad.GSubDetailID5 = CurrentPassChkd.GKarmozdTafzilID5;
                    _Sanadrad.GSubDetailID6 = CurrentPassChkd.GKarmozdTafzilID6;
                    _Sanadrad.GCurrencyTypeID = default(Guid);
                    _Sanadrad.CurrencyPrice = 0;
                    _Sanadrad.CurrencyRate = 0;
                    _Sanad.lstSanadrad.Add(_Sanadrad);
                }

                // One credit line is added per check for its CheckPrice, so the credits sum to the
                // total of LstChkd. Checks of 600 and 400 total 1000, matching the debit example
                // above.
                foreach (var chk in LstChkd)
                {
                    _Sanadrad = new SanadradModel();
                    string Description = "نقد کردن چک " + chk.CheckNo + " سررسید " + chk.SarDate + " پ/ن " + chk.BackNumber + " // " + TransChkdMaster.Description;

                    _Sanadrad.GSanadID = _Sanad.GSanadID;
                    // A check is credited to Cash.GAccVakhId when either Vakhast date is set and
                    // that id is not Guid.Empty. Otherwise it goes to Cash.GAccDarID with the Dar
                    // sub-detail ids. Example: both dates empty selects the Dar branch even when
                    // GAccVakhId is set.
                    if ((chk.VakhastFromBankDate != "" || chk.VakhastFromCustomerDate != "") && chk.Cash.GAccVakhId != default(Guid))
                    {
                        _Sanadrad.GAccID = chk.Cash.GAccVakhId;

                        // When a Vakh sub-detail is set, chk.GSubDetailId_Dar moves to the fifth
                        // level. Without one, GSubDetailId_Dar becomes the main sub-detail and
                        // levels 5 and 6 are cleared.
                        if (chk.Cash.GVakhTafzilId != default(Guid))
                        {
                            _Sanadrad.GSubDetailID = chk.Cash.GVakhTafzilId;
                            _Sanadrad.GSubDetailID5 = chk.GSubDetailId_Dar;
                            _Sanadrad.GSubDetailID6 = chk.Cash.GVakhTafzilId6;
                        }
                        else
                        {
                            _Sanadrad.GSubDetailID = chk.GSubDetailId_Dar;
                            _Sanadrad.GSubDetailID5 = default(Guid);
                            _Sanadrad.GSubDetailID6 = default(Guid);
                        }
                    }
                    else
                    {
                        _Sanadrad.GAccID = chk.Cash.GAccDarID;
                        _Sanadrad.GSubDetailID = chk.Cash.GDarTafzilID;
                        _Sanadrad.GSubDetailID5 = chk.Cash.GDarTafzilID5;
                        _Sanadrad.GSubDetailID6 = chk.Cash.GDarTafzilID6;
                    }
                    _Sanadrad.Debit = 0;
                    _Sanadrad.Credit = chk.CheckPrice;
                    _Sanadrad.AccKind = 0;
                    _Sanadrad.Description = Description;

                    _Sanadrad.SerialId = 0;
                    _Sanadrad.GCurrencyTypeID = default(Guid);
                    _Sanadrad.CurrencyPrice = 0;
                    _Sanadrad.CurrencyRate = 0;

                    _Sanad.lstSanadrad.Add(_Sanadrad);
                }

                // For Hesabdari the built Sanad is checked before it is saved, with FromDarFirst
                // where Delete uses FromDarLast. If the check throws, nothing from this call is
                // committed.
                if (AHelper.SystemType == Aplus.Hesabdari)
                    SanadData.CheckCredSanad(_Sanad, (byte)FormConstant.SanadRadif.FromDarFirst, conn, tran, DatabaseName);

                // The Guid from SanadData.Insert becomes the master's GSanadId, and SanadNo is
                // read from _Sanad after that call. UpdateSanadID then stores the link on the
                // master row.
                TransChkdMaster.GSanadId = SanadData.Insert(_Sanad, conn, tran, DatabaseName);
                TransChkdMaster.SanadNo = _Sanad.SanadNo;
                TransChkdMasterDAL.UpdateSanadID(TransChkdMaster, conn, tran, DatabaseName);
                tran.Commit();
                tran = null;

                DorsanexConnectionManager.CloseConnection(conn, tran);

            }
            catch
            {
                tran.Rollback();
                tran = null;
                DorsanexConnectionManager.CloseConnection(conn, tran);
                throw;
            }
            return TransChkdMaster;
        }




        /// <summary>
        /// Runs the same save sequence as Insert_Update but builds no Sanad. It loads the old
        /// checks itself instead of taking ListOldChkd, resets them by their Vakhast dates, and
        /// leaves the choice between insert and update to TransChkdMasterDAL.InsertUpdate.
        /// </summary>
        public TransChkdMasterModel InsertUpdate(TransChkdMasterModel TransChkdMaster, PassChkdModel PassChkd, List<ChkdModel> LstChkd, string DatabaseName = "")
        {
            SqlConnection conn = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction tran = conn.BeginTransaction();
            try
            {    
                // Loaded inside the transaction before any delete, so it reflects the state as it
                // stood before this call.
                List<ChkdModel> ListOldChkd = ChkdDAL.SelectAllByTransChkdMasterId(TransChkdMaster.GTransChkdMasterId, (byte)OperationKind.پاس_چکدهنده,
                                                                                    conn, tran, DatabaseName);
                foreach (var item in ListOldChkd)
                {

                    // A set VakhastFromBankDate takes precedence over VakhastFromCustomerDate, so
                    // a check with both dates set gets "6". A check with neither date set gets "".
                    if (item.VakhastFromBankDate != "")
                        item.CheckStatus = "6";
                    else if (item.VakhastFromCustomerDate != "")
                        item.CheckStatus = "5";
                    else
                        item.CheckStatus = "";

                    item.NaghdDate = "";
                }
                ChkdDAL.UpdateStatus(ListOldChkd, conn, tran, DatabaseName);

                PassChkdDAL.DeleteByTransChkdMasterId(TransChkdMaster.GTransChkdMasterId, conn, tran, DatabaseName);
                TransChkdDAL.DeleteByTransChkdMasterId(TransChkdMaster.GTransChkdMasterId, conn, tran, DatabaseName);
                // The Sanadrad rows of the current GSanadId are removed, and this method adds none
                // back.
                SanadradData.DeleteBySanadID(TransChkdMaster.GSanadId, conn, tran, DatabaseName);

                // The TransChkd and PassChkd rows below use TransChkdMaster.GTransChkdMasterId as
                // it stands after this call.
                TransChkdMasterDAL.InsertUpdate(TransChkdMaster, conn, tran, DatabaseName);


                foreach (var item in LstChkd)
                {
                    item.CheckStatus = "2"; //Naghd
                    TransChkdDAL.Insert(
                        item.GChkdID, TransChkdMaster.TransDate, TransChkdMaster.OperKind, TransChkdMaster.Description,
                        item.AccountNo.GAccountId, item.GCashID, default(Guid), "0001", TransChkdMaster.FinancialYear, "نقد کردن چک دریافتی",
                        TransChkdMaster.GTransChkdMasterId, item, TransChkdMaster.GCompanyID, default(Guid), item.RowId, PassChkd.GPassChkdID,
                        conn, tran, DatabaseName);

                }
                ChkdDAL.UpdateStatus(LstChkd, conn, tran, DatabaseName);

                PassChkd.GTransChkdMasterID = TransChkdMaster.GTransChkdMasterId;

                PassChkdDAL.Insert(PassChkd, conn, tran, DatabaseName);

                tran.Commit();
                tran = null;

                DorsanexConnectionManager.CloseConnection(conn, tran);

            }
            catch
            {
                tran.Rollback();
                tran = null;
                DorsanexConnectionManager.CloseConnection(conn, tran);
                throw;
            }
            return TransChkdMaster;
        }
    }
}
