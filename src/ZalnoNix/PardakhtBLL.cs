/*
 * Loads, saves, merges and deletes Pardakht records through PardakhtDAL, together with their
 * detail rows, KasrDetail rows, check details, Chkd checks with their TransChkd history, gift
 * kardex rows and a linked Sanad built from Sanadrad lines carrying Debit and Credit amounts. The
 * read methods fetch a header and then fill its child lists with separate DAL calls that pass null
 * for connection and transaction. Each write method opens one connection from
 * DorsanexConnectionManager and begins one SqlTransaction, passes cn and tr to its DAL calls, and
 * commits at the end or rolls back and rethrows on any exception. The two save methods replace
 * stored child rows by deleting and re-inserting them, then build a new SanadModel from the
 * model's amounts and insert it, so the model handed in must already carry every list and amount.
 * The class has no fields; all state travels in the models passed to each call.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using JalnovoAccData;
using JalnovoAccModel;
using BuyAndSale.Data;
using BuyAndSale.Entity;
using DORSANEX.CommonLibrary;

#endregion

namespace ZalnoNix
{
    /// <summary>
    /// DataObjectAttribute from System.ComponentModel marks the class as a data object so
    /// design-time tools such as ObjectDataSource offer it as a source; it has no effect on how the
    /// methods run.
    /// </summary>
    [DataObject]
    public class PardakhtBLL
    {
        #region [ class and real object Contructor And IDisposable Members ]

        /// <summary>
        /// Nothing to set up: the class has no fields, so any instance behaves the same and each
        /// method obtains its own connection when it needs one.
        /// </summary>
        public PardakhtBLL()
        { }

        #endregion [ class and real object Contructor And IDisposable Members ]


        /// <summary>
        /// Returns the record whose id is Pardakht.GPardakhtID, with its child lists, account
        /// number and Sanad filled in; only that id is read from the argument. Returns null when
        /// the argument is null or no header row exists for the id. Each child list is fetched by
        /// its own DAL call using values from the loaded header, so the header read has to come
        /// first.
        /// </summary>
        public PardakhtModel Select(PardakhtModel Pardakht, string DatabaseName = "")
        {
            if (Pardakht == null)
                return null;
            // The header is read again from the database rather than trusted from the argument, so
            // any other values the caller set on Pardakht are ignored.
            PardakhtModel pardakhtM = PardakhtDAL.Select(Pardakht.GPardakhtID, null, null, DatabaseName);
            if (pardakhtM == null)
                return null;
            // Detail rows are keyed by the id and the FinancialYear taken from the loaded header,
            // not from the caller's model.
            pardakhtM.lstPardakhtDetail = PardakhtDetailDAL.SelectAll(pardakhtM.GPardakhtID, pardakhtM.FinancialYear, null, null, DatabaseName);
            pardakhtM.lstCheckDetail = CheckDetailDAL.SelectByPardakhtID(pardakhtM.GPardakhtID, pardakhtM.OperKind, null, null, DatabaseName);
            // The same literal 119 is written as OperKind on TransChkdMaster and TransChkd rows by
            // the save methods in this class; if one of these values changes, the others have to
            // change with it.
            pardakhtM.lstChkd = ChkdDAL.SelectAll_Kharj(119, pardakhtM.GPardakhtID, null, null, DatabaseName);
            // The Sanad is found by its stored GSanadID when one is set; otherwise the pair
            // GPardakhtID and OperKind is used, which still finds a Sanad whose id was never
            // written onto the header.
            if (pardakhtM.GSanadID != Guid.Empty)
                pardakhtM.sanad = SanadData.Select(pardakhtM.GSanadID, null, null, DatabaseName);
            else
                pardakhtM.sanad = SanadData.SelectByOperID_OperKind(pardakhtM.GPardakhtID, pardakhtM.OperKind, null, null, DatabaseName);
            // Falling back to an empty SanadModel lets the next lines and the caller read sanad
            // members without a null check.
            if (pardakhtM.sanad == null)
                pardakhtM.sanad = new SanadModel();
            // The account number is resolved from the header's GBankID; the save methods later
            // read GBankID and the bank sub-detail ids from this object when they build the bank
            // credit line.
            pardakhtM.accountNo = JalnovoAccData.AccountNoDAL.SelectByBankID(pardakhtM.GBankID, null, null, DatabaseName);
            // GSanadID and SanadNo are copied back from the Sanad actually found, so a header that
            // had an empty GSanadID but a Sanad found through the fallback now carries that
            // Sanad's id; when none was found both take whatever a new SanadModel holds.
            pardakhtM.GSanadID = pardakhtM.sanad.GSanadID;
            pardakhtM.SanadNo = pardakhtM.sanad.SanadNo;
            // Deductions and gift rows are matched by id together with OperKind, the same pair the
            // save methods use when they delete these rows.
            pardakhtM.lstKasrDetail = KasrDetailDAL.SelectByParDarID(pardakhtM.GPardakhtID, pardakhtM.OperKind, null, null, DatabaseName);
            pardakhtM.LstGiftKardex = GiftKardexDAL.SelectAllByGOperID(pardakhtM.GPardakhtID, pardakhtM.OperKind, null, null, DatabaseName);

            return pardakhtM;
        }

        #region


        /// <summary>
        /// Folds each record in ListPardakht into Pardakht inside one transaction. For every other
        /// record, each child DAL's Update_PardakhtId receives Pardakht's id first and that
        /// record's id second, and the record's header is deleted afterwards. A failure on any
        /// record rolls back the whole merge, so either all listed records are folded in or none
        /// are.
        /// </summary>
        public void EdghamPardakhtRequest(PardakhtModel Pardakht,List<PardakhtModel> ListPardakht, string DatabaseName = "")
        {
            // GetConnection must return an open connection: SqlConnection.BeginTransaction throws
            // InvalidOperationException on a closed one. The same cn and tr go to every DAL call
            // below so they commit or roll back together.
            SqlConnection cn = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction tr = cn.BeginTransaction();
            // A null ListPardakht throws on the foreach inside the try, which rolls the
            // transaction back before the exception reaches the caller.
            try
            {
                foreach (PardakhtModel pardakhtM in ListPardakht)
                {
                    // The target can appear in its own list; without this skip its children would
                    // be pointed at itself and its own header deleted at the end of the loop.
                    if (pardakhtM.GPardakhtID == Pardakht.GPardakhtID)
                        continue;

                    // The five child tables are moved before the header delete, so no row is left
                    // carrying the merged id when its header goes.
                    KasrDetailDAL.Update_PardakhtId(Pardakht.GPardakhtID,pardakhtM.GPardakhtID, cn, tr, DatabaseName);
                    PardakhtToRequestDAL.Update_PardakhtId(Pardakht.GPardakhtID,pardakhtM.GPardakhtID, cn, tr, DatabaseName);
                    RequestPardakhtDetailDAL.Update_PardakhtId(Pardakht.GPardakhtID,pardakhtM.GPardakhtID, cn, tr, DatabaseName);
                    PardakhtDetailDAL.Update_PardakhtId(Pardakht.GPardakhtID,pardakhtM.GPardakhtID, cn, tr, DatabaseName);
                    CheckDetailDAL.Update_PardakhtId(Pardakht.GPardakhtID,pardakhtM.GPardakhtID, cn, tr, DatabaseName);

                    // default(Guid) is passed where Delete below passes the caller's GuCode.
                    PardakhtDAL.Delete(pardakhtM.GPardakhtID,default(Guid),cn, tr, DatabaseName);
                }
                // tr is set to null after Commit so CloseConnection receives null instead of a
                // transaction that has already finished.
                tr.Commit();
                tr = null;
                DorsanexConnectionManager.CloseConnection(cn, tr);
            }
            catch 
            {
                // Rollback undoes every repointing and delete done so far; the bare throw rethrows
                // the original exception with its stack trace intact.
                tr.Rollback();
                tr = null;
                DorsanexConnectionManager.CloseConnection(cn, tr);
                throw;
            }
        }
        #endregion
        #region [Request]
        /// <summary>
        /// Pass-through to the DAL for one financial year; the headers come back without child
        /// lists.
        /// </summary>
        public List<PardakhtModel> SelectAllRequest(int FinancialYear, string DatabaseName = "")
        {
            return PardakhtDAL.SelectAllRequest(FinancialYear, null, null, DatabaseName);
        }

        /// <summary>
        /// Same pattern as Select but the header comes from PardakhtDAL.SelectRequest and only
        /// detail rows, check details and the account number are loaded; lstChkd, sanad,
        /// lstKasrDetail and LstGiftKardex stay as the DAL returned them. Returns null for a null
        /// argument or a missing header.
        /// </summary>
        public PardakhtModel SelectRequest(PardakhtModel Pardakht, string DatabaseName = "")
        {
            if (Pardakht == null)
                return null;
            PardakhtModel pardakhtM = PardakhtDAL.SelectRequest(Pardakht.GPardakhtID, null, null, DatabaseName);
            if (pardakhtM == null)
                return null;
            pardakhtM.lstPardakhtDetail = PardakhtDetailDAL.SelectAll(pardakhtM.GPardakhtID, pardakhtM.FinancialYear, null, null, DatabaseName);
            pardakhtM.lstCheckDetail = CheckDetailDAL.SelectByPardakhtID(pardakhtM.GPardakhtID, pardakhtM.OperKind, null, null, DatabaseName);
            pardakhtM.accountNo = JalnovoAccData.AccountNoDAL.SelectByBankID(pardakhtM.GBankID, null, null, DatabaseName);
            return pardakhtM;
        }
        #endregion

        #region InsertUpdate
        /// <summary>
        /// Saves pardakhtM and builds a new Sanad for it in one transaction. pardakhtM.GPardakhtID
        /// must already hold the record's id: the stored row with that id decides insert or update,
        /// and every later write keys on it because the value returned by PardakhtDAL.Insert is not
        /// kept. The child lists replace what is stored, while lstDeletedChkd and
        /// lstDeletedCheckDetail name rows to put back to their earlier status. Returns true on
        /// success; on failure it rolls back and rethrows, so a caller never receives false.
        /// </summary>
        public bool InsertUpdate(PardakhtModel pardakhtM,Guid GEntezamAccID, Guid GSubDetailId4, Guid GSubDetailId5, string DatabaseName = "")
        {
            bool result = true;
            // This lookup runs before the connection and transaction are opened and serves only to
            // choose between insert and update and to keep the stored numbering.
            PardakhtModel pradakhtM_OLD = PardakhtDAL.Select(pardakhtM.GPardakhtID, null, null, DatabaseName);
            SqlConnection cn = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction tr = cn.BeginTransaction();
            try
            {
                #region [ PardakhtDAL InsertUpdate ]

                // New record: the number the caller typed moves to AtfNo, and PardakhtNo becomes
                // the next number from SelectMaxNo for the "000000" prefix and financial year,
                // left-padded with zeros to ten characters. A returned "57" becomes "0000000057";
                // a string of ten or more characters is left unchanged.
                if (pradakhtM_OLD == null)
                {
                    pardakhtM.AtfNo = pardakhtM.PardakhtNo;
                    pardakhtM.PardakhtNo = PardakhtDAL.SelectMaxNo("000000", pardakhtM.FinancialYear, cn, tr, DatabaseName).PadLeft(10, '0');
                    PardakhtDAL.Insert(pardakhtM, cn, tr, DatabaseName);
                }
                else
                {
                    // Existing record: PardakhtNo and AtfNo are taken from the stored row, so any
                    // change the caller made to either is discarded.
                    pardakhtM.PardakhtNo = pradakhtM_OLD.PardakhtNo;
                    pardakhtM.AtfNo = pradakhtM_OLD.AtfNo;
                    PardakhtDAL.Update(pardakhtM, cn, tr, DatabaseName);
                  
                }
                // Each check removed from the record is restored from the TransChkd row just
                // before this record's own: for RowId 3 the row with RowId 2 is read. When no such
                // row exists the status becomes an empty string before ReturnToBaseStatus writes
                // the check back.
                foreach (ChkdModel chkdM in pardakhtM.lstDeletedChkd)
                {
                    TransChkdModel transChkdM = TransChkdDAL.SelectByRowId(chkdM.GChkdID, chkdM.RowId - 1, cn, tr, DatabaseName);
                    chkdM.CheckStatus = transChkdM == null ? "" : transChkdM.CheckStatus;
                    ChkdDAL.ReturnToBaseStatus(chkdM, cn, tr, DatabaseName);
                }
                // Check details removed from the record are released by their GSerialId alone.
                foreach (CheckDetailModel checkDetailM in pardakhtM.lstDeletedCheckDetail)
                {
                    CheckDetailDAL.ReturnToBaseStatus(checkDetailM.GSerialId, cn, tr, DatabaseName);

                }
                #endregion




                #region [ KasrDetailDAL ]
                // Delete-then-insert: lstKasrDetail becomes the complete stored set, so an empty
                // list leaves no deductions, and each inserted row takes the header id rather than
                // any id held by the item.
                KasrDetailDAL.DeleteByOperKind_ParDarID(pardakhtM.GPardakhtID, pardakhtM.OperKind, cn, tr, DatabaseName);
                
                foreach (KasrDetailModel kasrDetailM in pardakhtM.lstKasrDetail)
                {
                    KasrDetailDAL.Insert(pardakhtM.GPardakhtID, kasrDetailM.OperKindID, kasrDetailM.GAccID, kasrDetailM.GTafzilID, kasrDetailM.GTafzilID5, kasrDetailM.GTafzilID6, kasrDetailM.Price, kasrDetailM.GCurrencyTypeID, kasrDetailM.CurrencyPrice, kasrDetailM.CurrencyRate, kasrDetailM.Description, kasrDetailM.GCompanyID, cn, tr, DatabaseName);

                } 
                #endregion

                #region [ PardakhtToRequest]
                // Request links are replaced the same way;
                // RequestPardakhtDetailDAL.UpdatePardakhtId runs after the new links are in and
                // receives only the header id.
                PardakhtToRequestDAL.DeleteByGPardakhtId(pardakhtM.GPardakhtID, cn, tr, DatabaseName);
                RequestPardakhtDetailDAL.DeletePardakhtId(pardakhtM.GPardakhtID, cn, tr, DatabaseName);
                foreach (PardakhtToRequestModel prM in pardakhtM.LstPardakhtToRequest)
                {
                    prM.GPardakhtId = pardakhtM.GPardakhtID;
                    PardakhtToRequestDAL.Insert(prM, cn, tr, DatabaseName);
                }
                RequestPardakhtDetailDAL.UpdatePardakhtId(pardakhtM.GPardakhtID, cn, tr, DatabaseName);


                #endregion
                #region [ PardakhtDetailDAL ]

                // Detail rows are deleted and re-inserted, each stamped with the header id first
                // so rows built for a new record point at it.
                PardakhtDetailDAL.DeleteByPardakhtID(pardakhtM.GPardakhtID, cn, tr, DatabaseName);
                foreach (PardakhtDetailModel detailM in pardakhtM.lstPardakhtDetail)
                {
                    detailM.GPardakhtID = pardakhtM.GPardakhtID;
                    PardakhtDetailDAL.Insert(detailM, cn, tr, DatabaseName);
                }

                #endregion

                #region [ CheckDetailDAL ]

                // Check details are updated, not inserted, so each must already exist under its
                // GSerialId. Each is stamped with the header id and OperKind, and its CheckStatus
                // follows PardakhtTypeCode: 1 gives "1", 2 gives "6", 3 gives "10", and any other
                // code gives "1".
                foreach (CheckDetailModel checkDetailM in pardakhtM.lstCheckDetail)
                {
                    checkDetailM.GOperID = pardakhtM.GPardakhtID;
                    checkDetailM.OperKind = pardakhtM.OperKind;
                    switch (checkDetailM.PardakhtTypeCode)
                    {
                        case 1:
                            checkDetailM.CheckStatus = "1";
                            break;
                        case 2:
                            checkDetailM.CheckStatus = "6";
                            break;
                        case 3:
                            checkDetailM.CheckStatus = "10";
                            break;
                        default:
                            checkDetailM.CheckStatus = "1";
                            break;
                    }

                    CheckDetailDAL.Update(checkDetailM.GSerialId, checkDetailM.GCheckId, checkDetailM.CheckSerial,
                        checkDetailM.GAccountId, checkDetailM.CheckDate, checkDetailM.CheckPrice,
                        checkDetailM.CheckFor,
                        checkDetailM.CheckSubject, checkDetailM.CheckStatus, checkDetailM.GSanadradID,
                        checkDetailM.GOperID, checkDetailM.OperKind,
                        checkDetailM.GPassID, checkDetailM.GEbtalID, checkDetailM.GCurrencyTypeID,
                        checkDetailM.CurrencyPrice, checkDetailM.CurrencyRate, checkDetailM.PardakhtTypeCode,
                        checkDetailM.GSubDetailID, checkDetailM.GSubDetailID5, checkDetailM.GSubDetailID6,
                        checkDetailM.GPassSubDetailID5, checkDetailM.GPassSubDetailID6, checkDetailM.SayadNo, checkDetailM.NationalId, cn, tr, DatabaseName);
                }

                #endregion

                #region [ TransChkdMaster ]
                // The TransChkdMaster for this header is looked up by GParID. Its fields are
                // refreshed only when lstChkd has entries; it is then inserted when its id is
                // empty, taking the returned id, and updated otherwise.
                TransChkdMasterModel transChkdMasterM = TransChkdMasterDAL.SelectByGParID(pardakhtM.GPardakhtID, null, null, DatabaseName);
                if (pardakhtM.lstChkd.Count > 0)
                {


                    transChkdMasterM.CreatedBy = pardakhtM.CreatedBy;
                    transChkdMasterM.CreatedDate = pardakhtM.CreatedDate;
                    transChkdMasterM.Description = pardakhtM.Description;
                    transChkdMasterM.FinancialYear = pardakhtM.FinancialYear;
                    transChkdMasterM.GParID = pardakhtM.GPardakhtID;
                    transChkdMasterM.LastUpdatedBy = pardakhtM.LastUpdatedBy;
                    transChkdMasterM.LastUpdatedDate = pardakhtM.LastUpdatedDate;
                    // OperKind 119 here, on each TransChkd row below, and in the SelectAll_Kharj
                    // reads in this class is the same literal.
                    transChkdMasterM.OperKind = 119;
                    transChkdMasterM.TransChkdNo = pardakhtM.PardakhtNo;
                    transChkdMasterM.TransDate = pardakhtM.PardakhtDate;

                    if (transChkdMasterM.GTransChkdMasterId == Guid.Empty)
                        transChkdMasterM.GTransChkdMasterId = TransChkdMasterDAL.Insert(transChkdMasterM, cn, tr, DatabaseName);
                    else
                        TransChkdMasterDAL.Update(transChkdMasterM, cn, tr, DatabaseName);

                }
                // Existing TransChkd rows under the master are removed before one row per check is
                // re-inserted; this delete also runs when lstChkd is empty, using the master id as
                // it was loaded.
                TransChkdDAL.DeleteByTransChkdMasterId(transChkdMasterM.GTransChkdMasterId, cn, tr, DatabaseName);
                // Each check is rewritten with GParID set to this header, then gets a fresh
                // TransChkd row with status "0", OperKind 119, the header's number and date, and
                // the check's own RowId; that RowId is what the RowId - 1 lookups on later deletes
                // read back.
                foreach (ChkdModel chkdM in pardakhtM.lstChkd)
                {
                    chkdM.GParID = pardakhtM.GPardakhtID;
                    ChkdDAL.Update(chkdM.GChkdID, chkdM.CheckNo, chkdM.SarDate, chkdM.CheckPrice, chkdM.CheckFor, chkdM.CheckSubject, chkdM.DaryaftDate, chkdM.GOperID, chkdM.OperKind, chkdM.CheckStatus, chkdM.HesabNo, chkdM.BranchName, chkdM.GCashID, chkdM.GParID, chkdM.GDarJarID, chkdM.BackNumber, chkdM.DarJarDate, chkdM.GAccountId, chkdM.VosolDate, chkdM.GSubDetailId_Dar, chkdM.OwnerNationalId, chkdM.OwnerChkdType, chkdM.ChkdBabat, chkdM.OwnerMantaghe, chkdM.GSubDetailId_Par, chkdM.DaryaftTypeCode, chkdM.GSubDetailId5_Dar, chkdM.GSubDetailId6_Dar, cn, tr, DatabaseName);

                    TransChkdModel transChkdM = new TransChkdModel();

                    transChkdM.GSubDetailId_Par = chkdM.GSubDetailId_Par;
                    transChkdM.CheckStatus = "0";
                    transChkdM.Description = pardakhtM.Description;
                    transChkdM.FinancialYear = pardakhtM.FinancialYear;
                    transChkdM.GChkdID = chkdM.GChkdID;
                    transChkdM.GTransChkdMasterId = transChkdMasterM.GTransChkdMasterId;
                    transChkdM.OperKind = 119;
                    transChkdM.TransDate = pardakhtM.PardakhtDate;
                    transChkdM.TransNo = pardakhtM.PardakhtNo;
                    transChkdM.RowId = chkdM.RowId;
                    transChkdM.GOperId = pardakhtM.GPardakhtID;
                    TransChkdDAL.Insert(transChkdM.GChkdID, transChkdM.TransDate, transChkdM.OperKind,
                        transChkdM.Description, default(Guid), chkdM.GCashID, default(Guid),transChkdM.TransNo,
                        transChkdM.FinancialYear, transChkdM.CheckStatus, transChkdMasterM.GTransChkdMasterId,
                        chkdM, default(Guid), transChkdM.GSubDetailId_Par, transChkdM.RowId, transChkdM.GOperId, cn, tr, DatabaseName);
                }

                #endregion

               
                #region [ GiftKardex ]

                // Both the kardex rows and their customer gift cards for this header are removed
                // first. Each gift then inserts a CustomerGiftCard with AwardRemainCount 1 and the
                // gift's unit price, and its returned id is stored on the kardex row before that
                // row is inserted, so the card has to be written first.
                GiftKardexDAL.DeleteByGOperID(pardakhtM.GPardakhtID, cn, tr, DatabaseName);
                GiftKardexDAL.DeleteCustomerGiftCardByGOperID(pardakhtM.GPardakhtID, cn, tr, DatabaseName);
                foreach (GiftKardexModel GiftKardexM in pardakhtM.LstGiftKardex)
                {
                    CustomerGiftCardModel customerGiftCardM = new CustomerGiftCardModel();
                    customerGiftCardM.AwardRemainCount = 1;
                    customerGiftCardM.AwardUnitPrice = GiftKardexM.GiftUnitPrice;
                    customerGiftCardM.CreatedDate = GiftKardexM.OperDate;
                    customerGiftCardM.ExpireDate = GiftKardexM.ExpireDate;
                    customerGiftCardM.ExpireTime = GiftKardexM.ExpireTime;
                    customerGiftCardM.GCreatedBy = GiftKardexM.GCreatedBy;
                    customerGiftCardM.GiftCardNo = GiftKardexM.GiftCardNo;
                    customerGiftCardM.GLastUpdatedBy = GiftKardexM.GLastUpdatedBy;
                    customerGiftCardM.LastUpdatedDate = GiftKardexM.LastUpdatedDate;
                    customerGiftCardM.CustomerGiftCardID = CustomerGiftCardDAL.Insert(customerGiftCardM, cn, tr, DatabaseName);

                    GiftKardexM.GOperID = pardakhtM.GPardakhtID;
                    GiftKardexM.CustomerGiftCardID = customerGiftCardM.CustomerGiftCardID;
                    GiftKardexM.GGiftKardexID = GiftKardexDAL.Insert(GiftKardexM, cn, tr, DatabaseName);
                }

                #endregion

                #region [SanadInsert]
                // Sanad header: when the record already names a Sanad, its id, number and creator
                // and update stamps come from pardakhtM; otherwise the id is empty, the number
                // blank, CreatedDate is AHelper.ToShamsi(DateTime.Now) and no updater is set.
                SanadModel sanadM = new SanadModel();

                if (pardakhtM.GSanadID != Guid.Empty)
                {
                    sanadM.GSanadID = pardakhtM.GSanadID;
                    sanadM.SanadNo = pardakhtM.SanadNo;
                    sanadM.CreatedBy = pardakhtM.CreatedBy;
                    sanadM.CreatedDate = pardakhtM.CreatedDate;
                    sanadM.LastUpdatedBy = pardakhtM.LastUpdatedBy;
                    sanadM.LastUpdatedDate = pardakhtM.LastUpdatedDate;
                }
                else
                {
                    sanadM.GSanadID = default(Guid);
                    sanadM.SanadNo = "";
                    sanadM.CreatedBy = pardakhtM.CreatedBy;

                    sanadM.CreatedDate = AHelper.ToShamsi(DateTime.Now);
                    sanadM.LastUpdatedBy = default(Guid);
                    sanadM.LastUpdatedDate = "";
                }
                sanadM.SanadDate = pardakhtM.PardakhtDate;
                // The generated description, built from number, AtfNo and date, is used only when
                // Description equals string.Empty; a null Description does not match and is copied
                // as null.
                if (pardakhtM.Description == string.Empty)
                    sanadM.SanadDesc = "پرداخت " + pardakhtM.PardakhtNo + " عطف " + pardakhtM.AtfNo + " تاریخ " +
                                       pardakhtM.PardakhtDate;
                else
                    sanadM.SanadDesc = pardakhtM.Description;

                sanadM.OperKind = pardakhtM.OperKind;

                sanadM.GOperID = pardakhtM.GPardakhtID;
                // Status "0", an empty OkBy and a blank OkDate are set on each save, so saving
                // clears those fields on the Sanad model.
                sanadM.Status = "0";
                sanadM.FinancialYear = pardakhtM.FinancialYear;
                sanadM.OkBy = default(Guid);
                sanadM.OkDate = "";

                #region [ Sanad]

                // SumSanadradPrice collects every credit amount added below and is compared with
                // the debit total to size the balancing line; the local lstSanadrad is not where
                // lines go, they are added to sanadM.lstSanadrad.
                decimal SumSanadradPrice = 0;
                List<SanadradModel> lstSanadrad = new List<SanadradModel>();
                SanadradModel sanadradM = new SanadradModel();
                // Cash credit line for CashPrice on the cash account and its three tafzil ids. The
                // description reads lstPardakhtDetail[0], so a positive CashPrice with no detail
                // rows throws ArgumentOutOfRangeException and the save rolls back; when
                // RegSanadDateNo is false the shorter text leaves out AtfNo, number and date.
                if (pardakhtM.CashPrice > 0)
                {
                    string sanadradDesc = "پرداخت نقدی، عطف " + pardakhtM.AtfNo + " شماره " + pardakhtM.PardakhtNo +
                                          " تاریخ " + pardakhtM.PardakhtDate + " " +
                                          pardakhtM.lstPardakhtDetail[0].SubDetailName;
                    if (!pardakhtM.RegSanadDateNo)
                        sanadradDesc = "پرداخت نقدی، " + pardakhtM.lstPardakhtDetail[0].SubDetailName;

                    // For a new Sanad this copies the empty id set above; the real id is known
                    // only after SanadData.Insert.
                    sanadradM.GSanadID = sanadM.GSanadID;
                    sanadradM.GAccID = pardakhtM.cash.GAccID;
                    sanadradM.Debit = 0;
                    sanadradM.Credit = pardakhtM.CashPrice;
                    sanadradM.AccKind = 0;
                    sanadradM.Description = sanadradDesc;
                    sanadradM.SerialId = 0;
                    sanadradM.GSubDetailID = pardakhtM.cash.GTafzilID;
                    sanadradM.GSubDetailID5 = pardakhtM.cash.GTafzilID5;
                    sanadradM.GSubDetailID6 = pardakhtM.cash.GTafzilID6;
                    sanadradM.GCurrencyTypeID = pardakhtM.GCurrencyTypeIDNaghd;
                    sanadradM.CurrencyPrice = pardakhtM.CurrencyPriceNaghd;
                    sanadradM.CurrencyRate = pardakhtM.CurrencyRateNaghd;
                    SumSanadradPrice += pardakhtM.CashPrice;
                    sanadM.lstSanadrad.Add(sanadradM);
                }
                if (pardakhtM.BankPrice > 0)
                {
                    // A new object is needed here: the cash line already in the list holds the
                    // first instance, and filling that instance again would overwrite the cash
                    // line.
                    sanadradM = new SanadradModel();
                    string sanadradDesc =
                        "برداشت از بانک بدون چک پیگیری " + pardakhtM.PeygiriNo + " عطف " + pardakhtM.AtfNo +
                        " پرداخت " + pardakhtM.PardakhtNo + " تاریخ " + pardakhtM.PardakhtDate + " " +
                        pardakhtM.lstPardakhtDetail[0].SubDetailName;
                    if (!pardakhtM.RegSanadDateNo)
                        sanadradDesc = "برداشت از بانک بدون چک پیگیری " + pardakhtM.PeygiriNo + " " +
                                       pardakhtM.lstPardakhtDetail[0].SubDetailName;
                    sanadradM.GSanadID = sanadM.GSanadID;
                    // Bank credit line for BankPrice, using GBankID and the bank sub-detail ids of
                    // pardakhtM.accountNo, which must therefore be loaded, as Select does through
                    // SelectByBankID.
                    sanadradM.GAccID = pardakhtM.accountNo.GBankID;
                    sanadradM.Debit = 0;
                    sanadradM.Credit = pardakhtM.BankPrice;
                    sanadradM.AccKind = 0;
                    sanadradM.Description = sanadradDesc;
                    sanadradM.SerialId = 0;
                    sanadradM.GSubDetailID = pardakhtM.accountNo.GBankSubDetailID4;
                    sanadradM.GSubDetailID5 = pardakhtM.accountNo.GBankSubDetailID5;
                    sanadradM.GSubDetailID6 = pardakhtM.accountNo.GBankSubDetailID6;
                    sanadradM.GCurrencyTypeID = pardakhtM.GCurrencyTypeIDBank;
                    sanadradM.CurrencyPrice = pardakhtM.CurrencyPriceBank;
                    sanadradM.CurrencyRate = pardakhtM.CurrencyRateBank;
                    SumSanadradPrice += pardakhtM.BankPrice;
                    sanadM.lstSanadrad.Add(sanadradM);
                }
                // lstChkd_ALL, not lstChkd, decides which checks get credit lines. Each line
                // carries CheckPrice, ChkdID as SerialId and no currency values.
                foreach (ChkdModel chkdM in pardakhtM.lstChkd_ALL)
                {
                    string sanadradDesc = "چک " + chkdM.CheckNo + " سررسید " + chkdM.SarDate + " عطف " +
                                          pardakhtM.AtfNo + " پرداخت " + pardakhtM.PardakhtNo + " " +
                                          chkdM.SubDetailName_Par;
                    if (!pardakhtM.RegSanadDateNo)
                        sanadradDesc = "چک " + chkdM.CheckNo + " سررسید " + chkdM.SarDate + " " +
                                       chkdM.SubDetailName_Par;

                    sanadradM = new SanadradModel();
                    sanadradM.GSanadID = sanadM.GSanadID;
                    sanadradM.Debit = 0;
                    sanadradM.Credit = chkdM.CheckPrice;
                    sanadradM.AccKind = 0;
                    sanadradM.Description = sanadradDesc;
                    sanadradM.SerialId = chkdM.ChkdID;
                    SumSanadradPrice += chkdM.CheckPrice;
                    // The condition is evaluated left to right, so HaveVakhastBefore is always
                    // queried. When it returns true and the check's Cash has a GAccVakhId, the
                    // credit goes to that account; otherwise it goes to the Cash's GAccDarID with
                    // its three Dar tafzil ids.
                    if (ChkdDAL.HaveVakhastBefore(chkdM.GChkdID, pardakhtM.PardakhtDate, chkdM.RowId, cn, tr, DatabaseName) && !chkdM.Cash.GAccVakhId.Equals(Guid.Empty))
                    {
                        #region vonoo
                        sanadradM.GAccID = chkdM.Cash.GAccVakhId;
                        // With GVakhTafzilId set, the three sub-detail slots are GVakhTafzilId,
                        // the check's GSubDetailId_Dar and GVakhTafzilId6; without it,
                        // GSubDetailId_Dar moves to the first slot and the other two are emptied.
                        if (!chkdM.Cash.GVakhTafzilId.Equals(Guid.Empty))
                        {
                            sanadradM.GSubDetailID = chkdM.Cash.GVakhTafzilId;
                            sanadradM.GSubDetailID5 = chkdM.GSubDetailId_Dar;
                            sanadradM.GSubDetailID6 = chkdM.Cash.GVakhTafzilId6;

                        }
                        else
                        {
                            sanadradM.GSubDetailID = chkdM.GSubDetailId_Dar;
                            sanadradM.GSubDetailID5 = default(Guid);
                            sanadradM.GSubDetailID6 = default(Guid);

                        }

                        #endregion
                    }
                    else
                    {
                        sanadradM.GAccID = chkdM.Cash.GAccDarID;
                        sanadradM.GSubDetailID = chkdM.Cash.GDarTafzilID;
                        sanadradM.GSubDetailID5 = chkdM.Cash.GDarTafzilID5;
                        sanadradM.GSubDetailID6 = chkdM.Cash.GDarTafzilID6;
                    }
                    sanadradM.GCurrencyTypeID = new Guid();
                    sanadradM.CurrencyPrice = 0;
                    sanadradM.CurrencyRate = 0;
                    sanadM.lstSanadrad.Add(sanadradM);
                }


                // lstAllCheckDetail is walked three times, once per PardakhtTypeCode 1, 2 and 3,
                // so the lines come out grouped by type in that order; entries with any other code
                // produce no line.
                foreach (CheckDetailModel pardakhtM_CheckDetail in pardakhtM.lstAllCheckDetail)
                {
                    if (pardakhtM_CheckDetail.PardakhtTypeCode != 1)
                        continue;
                    string sanadradDesc = "چک " + pardakhtM_CheckDetail.CheckSerial.ToString() + " در وجه " +
                                          pardakhtM_CheckDetail.CheckFor + " بابت " +
                                          pardakhtM_CheckDetail.CheckSubject + " سررسید " +
                                          pardakhtM_CheckDetail.CheckDate + " " + pardakhtM_CheckDetail.Par_SubDetailName;
                    sanadradM = new SanadradModel();
                    sanadradM.GSanadID = sanadM.GSanadID;
                    sanadradM.GAccID = pardakhtM_CheckDetail.GAccID;
                    sanadradM.Debit = 0;
                    sanadradM.Credit = (decimal)pardakhtM_CheckDetail.CheckPrice;

                    sanadradM.AccKind = 0;
                    sanadradM.Description = sanadradDesc;
                    sanadradM.SerialId = pardakhtM_CheckDetail.SerialId;
                    SumSanadradPrice += (decimal)pardakhtM_CheckDetail.CheckPrice;
                    // The account number named by the check detail supplies the default sub-detail
                    // ids of a type 1 line; the account id itself comes from the check detail's
                    // GAccID.
                    AccountNoModel accountNoM = JalnovoAccData.AccountNoDAL.Select(pardakhtM_CheckDetail.GAccountId, null, null, DatabaseName);
                    sanadradM.GSubDetailID = accountNoM.GAccSubDetailID4;
                    sanadradM.GSubDetailID5 = accountNoM.GAccSubDetailID5;
                    sanadradM.GSubDetailID6 = accountNoM.GAccSubDetailID6;
                    // With YearMonth set, slot 5 is replaced by a year-month sub-detail. CheckDate
                    // is split on '/' and its first two parts are joined, so "A/B/C" gives code
                    // "AB"; when no sub-detail with that code exists under the
                    // SelectOrganDesYearMonth group, one is created in the same transaction with
                    // CostKindID 7 and status "1".
                    if (accountNoM.YearMonth)
                    {
                        Guid GOrganDesYearMonthDetailID =
                            SubDetailGroupDAL.SelectOrganDesYearMonth(cn, tr, DatabaseName);
                        string[] dateArray = pardakhtM_CheckDetail.CheckDate.Split('/');
                        string subDetailCode = dateArray[0] + dateArray[1];
                        Guid GSubDetailID = SubDetailGroupDAL.SelectByDetailID_SubDetailCode(GOrganDesYearMonthDetailID,
                            subDetailCode, cn, tr, DatabaseName);
                        if (GSubDetailID == Guid.Empty)
                        {
                            SubDetailGroupModel subDetailM = new SubDetailGroupModel();
                            subDetailM.GDetailID = GOrganDesYearMonthDetailID;
                            // byte.Parse on the second date part throws FormatException or
                            // OverflowException when it is not a number from 0 to 255, and a date
                            // with fewer than two parts throws IndexOutOfRangeException above;
                            // either one rolls back the whole save.
                            subDetailM.SubDetailName = dateArray[0] + BaseEntity.GetShamsiMothName(byte.Parse(dateArray[1].ToString()));
                            subDetailM.Description = "";
                            subDetailM.Status = "1";
                            subDetailM.SubDetailCode = subDetailCode;
                            subDetailM.CostKindID = 7;
                            subDetailM.GCompanyID = pardakhtM.GCompanyID;
                            GSubDetailID = new SubDetailGroupBLL().Insert(subDetailM, pardakhtM.CreatedBy, cn, tr, DatabaseName);
                        }

                        sanadradM.GSubDetailID5 = GSubDetailID;
                    }
                    // Ask56 is checked after YearMonth, so when both flags are set the check
                    // detail's own slot 5 and 6 ids win over the year-month sub-detail.
                    if (accountNoM.Ask56)
                    {
                        sanadradM.GSubDetailID5 = pardakhtM_CheckDetail.GSubDetailID5;
                        sanadradM.GSubDetailID6 = pardakhtM_CheckDetail.GSubDetailID6;
                    }
                    sanadradM.GCurrencyTypeID = pardakhtM_CheckDetail.GCurrencyTypeID;
                    sanadradM.CurrencyPrice = pardakhtM_CheckDetail.CurrencyPrice;
                    sanadradM.CurrencyRate = pardakhtM_CheckDetail.CurrencyRate;
                    sanadM.lstSanadrad.Add(sanadradM);
                }

                // Type 2 lines credit the bank account of the check's AccountNo with its bank
                // sub-detail ids, the same pattern as the bank line for BankPrice.
                foreach (CheckDetailModel pardakhtM_CheckDetail in pardakhtM.lstAllCheckDetail)
                {
                    if (pardakhtM_CheckDetail.PardakhtTypeCode != 2)
                        continue;
                    string sanadradDesc = "چک نقدی " + pardakhtM_CheckDetail.CheckSerial.ToString() + " در وجه " +
                                          pardakhtM_CheckDetail.CheckFor + " بابت " +
                                          pardakhtM_CheckDetail.CheckSubject + " سررسید " +
                                          pardakhtM_CheckDetail.CheckDate + " " + pardakhtM_CheckDetail.Par_SubDetailName;

                    AccountNoModel accountNoM = JalnovoAccData.AccountNoDAL.Select(pardakhtM_CheckDetail.GAccountId, null, null, DatabaseName);

                    sanadradM = new SanadradModel();
                    sanadradM.GSanadID = sanadM.GSanadID;
                    sanadradM.GAccID = accountNoM.GBankID;
                    sanadradM.Debit = 0;
                    sanadradM.Credit = (decimal)pardakhtM_CheckDetail.CheckPrice;
                    sanadradM.AccKind = 0;
                    sanadradM.Description = sanadradDesc;
                    sanadradM.SerialId = pardakhtM_CheckDetail.SerialId;
                    SumSanadradPrice += (decimal)pardakhtM_CheckDetail.CheckPrice;
                    sanadradM.GSubDetailID = accountNoM.GBankSubDetailID4;
                    sanadradM.GSubDetailID5 = accountNoM.GBankSubDetailID5;
                    sanadradM.GSubDetailID6 = accountNoM.GBankSubDetailID6;
                    sanadradM.GCurrencyTypeID = pardakhtM_CheckDetail.GCurrencyTypeID;
                    sanadradM.CurrencyPrice = pardakhtM_CheckDetail.CurrencyPrice;
                    sanadradM.CurrencyRate = pardakhtM_CheckDetail.CurrencyRate;
                    sanadM.lstSanadrad.Add(sanadradM);
                }
                #region [ HesaBlarry]
                // Type 3 lines credit GEntezamAccID supplied by the caller and carry no sub-detail
                // ids.
                foreach (CheckDetailModel pardakhtM_CheckDetail in pardakhtM.lstAllCheckDetail)
                {
                    if (pardakhtM_CheckDetail.PardakhtTypeCode != 3)
                        continue;
                    string sanadradDesc = "چک تضمینی " + pardakhtM_CheckDetail.CheckSerial.ToString() + " در وجه " +
                                          pardakhtM_CheckDetail.CheckFor + " بابت " +
                                          pardakhtM_CheckDetail.CheckSubject + " " + pardakhtM_CheckDetail.Par_SubDetailName;

                    AccountNoModel accountNoM = JalnovoAccData.AccountNoDAL.Select(pardakhtM_CheckDetail.GAccountId, null, null, DatabaseName);
                    sanadradM = new SanadradModel();
                    sanadradM.GSanadID = sanadM.GSanadID;
                    sanadradM.GAccID = GEntezamAccID;
                    sanadradM.Debit = 0;
                    sanadradM.Credit = (decimal)pardakhtM_CheckDetail.CheckPrice;
                    sanadradM.AccKind = 0;
                    sanadradM.Description = sanadradDesc;
                    sanadradM.SerialId = pardakhtM_CheckDetail.SerialId;
                    SumSanadradPrice += (decimal)pardakhtM_CheckDetail.CheckPrice;
                    sanadradM.GSubDetailID = default(Guid);
                    sanadradM.GSubDetailID5 = default(Guid);
                    sanadradM.GSubDetailID6 = default(Guid);
                    sanadradM.GCurrencyTypeID = pardakhtM_CheckDetail.GCurrencyTypeID;
                    sanadradM.CurrencyPrice = pardakhtM_CheckDetail.CurrencyPrice;
                    sanadradM.CurrencyRate = pardakhtM_CheckDetail.CurrencyRate;
                    sanadM.lstSanadrad.Add(sanadradM);
                }

                #endregion
                // Gift total is the sum of SaderePrice over LstGiftKardex, posted as a single
                // credit only when positive. The account and tafzil ids come from the first gift
                // row, the currency from the first detail row, and CurrencyPrice is GiftPrice
                // divided by that row's rate: 500 at rate 25 gives 20, and rate 0 gives 0,
                // avoiding DivideByZeroException on decimal.
                decimal GiftPrice = 0;
                foreach (GiftKardexModel giftM in pardakhtM.LstGiftKardex)
                {
                    GiftPrice += giftM.SaderePrice;
                }

                if (GiftPrice > 0)
                {
                    SanadradModel giftSanadradM = new SanadradModel();
                    string giftSanadradDesc = "پرداخت از محل اعتبار گیفت کارت پرداخت " + pardakhtM.PardakhtNo + " طرف مقابل " + pardakhtM.lstPardakhtDetail[0].SubDetailName;
                    if (!pardakhtM.RegSanadDateNo)
                        giftSanadradDesc = "پرداخت از محل اعتبار گیفت کارت، طرف مقابل " + pardakhtM.lstPardakhtDetail[0].SubDetailName;
                    giftSanadradM.GSanadID = sanadM.GSanadID;
                    giftSanadradM.GAccID = pardakhtM.LstGiftKardex[0].GGiftPayAccID;
                    giftSanadradM.Debit = 0;
                    giftSanadradM.Credit = GiftPrice;
                    giftSanadradM.AccKind = 0;
                    giftSanadradM.Description = giftSanadradDesc;
                    giftSanadradM.SerialId = 0;
                    SumSanadradPrice += GiftPrice;
                    giftSanadradM.GSubDetailID = pardakhtM.LstGiftKardex[0].GGiftPayTafzilID;
                    giftSanadradM.GSubDetailID5 = pardakhtM.LstGiftKardex[0].GGiftPayTafzilID5;
                    giftSanadradM.GSubDetailID6 = pardakhtM.LstGiftKardex[0].GGiftPayTafzilID6;
                    giftSanadradM.GCurrencyTypeID = pardakhtM.lstPardakhtDetail[0].GCurrencyTypeID;
                    giftSanadradM.CurrencyPrice = pardakhtM.lstPardakhtDetail[0].CurrencyRate == 0 ? 0 : GiftPrice / pardakhtM.lstPardakhtDetail[0].CurrencyRate;
                    giftSanadradM.CurrencyRate = pardakhtM.lstPardakhtDetail[0].CurrencyRate;
                    sanadM.lstSanadrad.Add(giftSanadradM);
                }


                // Debit side: one debit per detail row for its Price, totalled into
                // sumPardakhtDetail. The plain pDescription replaces the default text only when
                // RegSanadDateNo is false and pDescription is not empty.
                decimal sumPardakhtDetail = 0;
                foreach (PardakhtDetailModel kasrM in pardakhtM.lstPardakhtDetail)
                {
                    string kasrSanadradDesc = kasrM.pDescription + " پرداخت " + pardakhtM.PardakhtNo;
                    if (!pardakhtM.RegSanadDateNo && kasrM.pDescription != string.Empty)
                        kasrSanadradDesc = kasrM.pDescription;
                    SanadradModel kasrSanadradM = new SanadradModel();
                    kasrSanadradM.GSanadID = sanadM.GSanadID;
                    kasrSanadradM.GAccID = kasrM.GAccID;
                    kasrSanadradM.Debit = kasrM.Price;
                    kasrSanadradM.Credit = 0;
                    kasrSanadradM.AccKind = 0;
                    kasrSanadradM.Description = kasrSanadradDesc;
                    kasrSanadradM.SerialId = 0;
                    kasrSanadradM.GSubDetailID = kasrM.GTafzilID;
                    kasrSanadradM.GSubDetailID5 = kasrM.GTafzilID5;
                    kasrSanadradM.GSubDetailID6 = kasrM.GTafzilID6;
                    kasrSanadradM.GCurrencyTypeID = kasrM.GCurrencyTypeID;
                    kasrSanadradM.CurrencyPrice = kasrM.CurrencyPrice;
                    kasrSanadradM.CurrencyRate = kasrM.CurrencyRate;
                    sumPardakhtDetail += kasrM.Price;
                    sanadM.lstSanadrad.Add(kasrSanadradM);
                }

                // Deductions are credit lines and count toward SumSanadradPrice; their text names
                // the counterparty from lstPardakhtDetail[0].
                foreach (KasrDetailModel kasrDetailM in pardakhtM.lstKasrDetail)
                {
                    SanadradModel kasrSanadradM = new SanadradModel();
                    string kasrSanadradDesc = kasrDetailM.Description + " پرداخت " + pardakhtM.PardakhtNo + " طرف مقابل " + pardakhtM.lstPardakhtDetail[0].SubDetailName;
                    if (!pardakhtM.RegSanadDateNo)
                        kasrSanadradDesc = kasrDetailM.Description + " طرف مقابل " + pardakhtM.lstPardakhtDetail[0].SubDetailName;
                    kasrSanadradM.GSanadID = sanadM.GSanadID;
                    kasrSanadradM.GAccID = kasrDetailM.GAccID;
                    kasrSanadradM.Debit = 0;
                    kasrSanadradM.Credit = kasrDetailM.Price;
                    kasrSanadradM.AccKind = 0;
                    kasrSanadradM.Description = kasrSanadradDesc;
                    kasrSanadradM.SerialId = 0;
                    SumSanadradPrice += kasrDetailM.Price;
                    kasrSanadradM.GSubDetailID = kasrDetailM.GTafzilID;
                    kasrSanadradM.GSubDetailID5 = kasrDetailM.GTafzilID5;
                    kasrSanadradM.GSubDetailID6 = kasrDetailM.GTafzilID6;
                    kasrSanadradM.GCurrencyTypeID = kasrDetailM.GCurrencyTypeID;
                    kasrSanadradM.CurrencyPrice = kasrDetailM.CurrencyPrice;
                    kasrSanadradM.CurrencyRate = kasrDetailM.CurrencyRate;
                    sanadM.lstSanadrad.Add(kasrSanadradM);
                }

                // Balancing credit to OtherGAccID when debits exceed credits. Example: detail rows
                // total 1,000 and cash 600 plus a deduction 100 give 700 credits, so 300 is
                // credited; with CurrencyRateOther 50 the CurrencyPrice is 6. Nothing is added
                // when OtherGAccID is empty or the difference is zero or negative.
                if ((pardakhtM.OtherGAccID != default(Guid)) && (sumPardakhtDetail - SumSanadradPrice > 0))
                {
                    SanadradModel kasrSanadradM = new SanadradModel();
                    string kasrSanadradDesc =
                        pardakhtM.Description + " پرداخت " + pardakhtM.PardakhtNo +
                        " طرف مقابل " + pardakhtM.lstPardakhtDetail[0].SubDetailName;
                    if (!pardakhtM.RegSanadDateNo)
                        kasrSanadradDesc = "طرف مقابل " + pardakhtM.lstPardakhtDetail[0].SubDetailName;
                    kasrSanadradM.GSanadID = sanadM.GSanadID;
                    kasrSanadradM.GAccID = pardakhtM.OtherGAccID;
                    kasrSanadradM.Debit = 0;
                    kasrSanadradM.Credit = sumPardakhtDetail - SumSanadradPrice;
                    kasrSanadradM.AccKind = 0;
                    kasrSanadradM.Description = kasrSanadradDesc;
                    kasrSanadradM.SerialId = 0;
                    kasrSanadradM.GSubDetailID = pardakhtM.OtherGTafzilID;
                    kasrSanadradM.GSubDetailID5 = pardakhtM.OtherGTafzilID5;
                    kasrSanadradM.GSubDetailID6 = pardakhtM.OtherGTafzilID6;
                    kasrSanadradM.GCurrencyTypeID = pardakhtM.GCurrencyTypeIDOther;
                    kasrSanadradM.CurrencyPrice = pardakhtM.CurrencyRateOther == 0 ? 0 : (sumPardakhtDetail - SumSanadradPrice) / pardakhtM.CurrencyRateOther;
                    kasrSanadradM.CurrencyRate = pardakhtM.CurrencyRateOther;
                    sanadM.lstSanadrad.Add(kasrSanadradM);
                }

                // Only under the Jalnovo system type is the finished Sanad passed to
                // CheckCredSanad, before it is inserted, so an exception from that check aborts
                // the save and rolls everything back.
                if (AHelper.SystemType == Aplus.Jalnovo)
                    SanadData.CheckCredSanad(sanadM, (byte)FormConstant.SanadRadif.FromDarFirst, cn, tr, DatabaseName);

                // SanadData.Insert runs for both new and existing Sanads; the id it returns is
                // stored on sanadM, the model is attached to pardakhtM.sanad and the id is written
                // onto the header with InsertSanadID.
                sanadM.GSanadID = SanadData.Insert(sanadM, cn,tr, DatabaseName);
                pardakhtM.sanad = sanadM;
                PardakhtDAL.InsertSanadID(sanadM.GSanadID, pardakhtM.GPardakhtID,cn,tr, DatabaseName);

                #endregion
                #endregion

                // Commit covers the header, all child rows, the created sub-details and the Sanad
                // together.
                tr.Commit();
                tr = null;
                DorsanexConnectionManager.CloseConnection(cn, tr);
            }
            catch 
            {
                // result is set to false but the rethrow means the method never returns it.
                result = false;
                tr.Rollback();
                tr = null;
                DorsanexConnectionManager.CloseConnection(cn, tr);
                throw;
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Pass-through listing of headers with no child lists loaded.
        /// </summary>
        public List<PardakhtModel> SelectAll(string DatabaseName = "")
        {
            return PardakhtDAL.SelectAll(null, null, DatabaseName);
        }

        /// <summary>
        /// Removes a record and what hangs off it in one transaction, driven by the model passed
        /// in: GSanadID, GPardakhtID, OperKind, PardakhtDate, lstChkd and lstCheckDetail must be
        /// loaded, for example through Select, because only checks in those lists are put back.
        /// GuCode is handed to SanadData.Delete and PardakhtDAL.Delete.
        /// </summary>
        public void Delete(PardakhtModel Pardakht, Guid GuCode, string DatabaseName = "")
        {
            SqlConnection cn = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction tr = cn.BeginTransaction();
            try
            {
                // Under the Jalnovo system type the existing Sanad and the record's date go to
                // CheckCredSanad with FromDarLast before anything is deleted.
                if (AHelper.SystemType == Aplus.Jalnovo)
                    SanadData.CheckCredSanad(Pardakht.GSanadID, Pardakht.PardakhtDate, (byte)FormConstant.SanadRadif.FromDarLast, cn, tr, DatabaseName);


                PardakhtToRequestDAL.DeleteByGPardakhtId(Pardakht.GPardakhtID, cn, tr, DatabaseName);
                // Sanad lines are removed before the Sanad header itself.
                SanadradData.DeleteBySanadID(Pardakht.GSanadID, cn, tr, DatabaseName);
                SanadData.Delete(Pardakht.GSanadID, GuCode, cn, tr, DatabaseName);
                PardakhtDetailDAL.DeleteByPardakhtID(Pardakht.GPardakhtID, cn, tr, DatabaseName);

                // The master is read inside the transaction, and each check is restored from the
                // TransChkd row at RowId - 1 in the same way as in InsertUpdate, before the
                // TransChkd rows and the master are deleted.
                TransChkdMasterModel transChkdMasterM = TransChkdMasterDAL.SelectByGParID(Pardakht.GPardakhtID,cn,tr, DatabaseName);
                foreach (ChkdModel chkdM in Pardakht.lstChkd)
                {
                    TransChkdModel transChkdM = TransChkdDAL.SelectByRowId(chkdM.GChkdID, chkdM.RowId - 1, cn, tr, DatabaseName);
                    chkdM.CheckStatus = transChkdM == null ? "" : transChkdM.CheckStatus;
                    ChkdDAL.ReturnToBaseStatus(chkdM, cn, tr, DatabaseName);
                }
                TransChkdDAL.DeleteByTransChkdMasterId(transChkdMasterM.GTransChkdMasterId, cn, tr, DatabaseName);
                TransChkdMasterDAL.Delete(transChkdMasterM.GTransChkdMasterId, cn, tr, DatabaseName);

                // Check details are put back by GSerialId, then deductions, gift kardex rows and
                // customer gift cards are removed before the header.
                foreach (CheckDetailModel checkDetailM in Pardakht.lstCheckDetail)
                    CheckDetailDAL.ReturnToBaseStatus(checkDetailM.GSerialId, cn, tr, DatabaseName);
                KasrDetailDAL.DeleteByOperKind_ParDarID(Pardakht.GPardakhtID, Pardakht.OperKind, cn, tr, DatabaseName);
                GiftKardexDAL.DeleteByGOperID(Pardakht.GPardakhtID, cn, tr, DatabaseName);
                GiftKardexDAL.DeleteCustomerGiftCardByGOperID(Pardakht.GPardakhtID, cn, tr, DatabaseName);
                PardakhtDAL.Delete(Pardakht.GPardakhtID, GuCode, cn, tr, DatabaseName);
                // After all deletes the Sanad is looked up again by id and by GPardakhtID with
                // OperKind inside the same transaction; if either still returns a row, an
                // exception with a fixed message is thrown, and the catch rolls back, so a partial
                // delete is never committed.
                if (SanadData.Select(Pardakht.GSanadID, cn, tr, DatabaseName) != null ||
                    SanadData.SelectByOperID_OperKind(Pardakht.GPardakhtID, Pardakht.OperKind, cn, tr, DatabaseName) != null)
                {
                    throw new Exception("حذف پرداخت با مشکل مواجه شده است.\r\n" +
                                        "لطفا پس از بررسی مجدد، دوباره سعی نمائید.");
                }
                tr.Commit();
                tr = null;
                DorsanexConnectionManager.CloseConnection(cn, tr);
            }
            catch
            {
                tr.Rollback();
                tr = null;
                DorsanexConnectionManager.CloseConnection(cn, tr);
                throw;
            }
        }

        /// <summary>
        /// Pass-through to the DAL outside any transaction; the value comes back unpadded, while
        /// InsertUpdate pads its own call to ten characters.
        /// </summary>
        public string SelectMaxNo(string FirstNo, int year, string DatabaseName = "")
        {
            return PardakhtDAL.SelectMaxNo(FirstNo, year, null, null, DatabaseName);
        }

        /// <summary>
        /// Saves a record and, unless IsRequest is set, builds its Sanad in one transaction. An
        /// empty PM.GPardakhtID means a new record whose id is the one returned by
        /// PardakhtDAL.Insert; PardakhtNo and AtfNo are written as given. With IsRequest, request
        /// links are replaced and PM.sanad becomes an empty SanadModel with no InsertSanadID call.
        /// Returns the id of the saved record, or throws after rolling back.
        /// </summary>
        public Guid InsertUpdateBargePardakht(PardakhtModel PM, Guid GEntezamAccID, Guid GResponseAccID, string DatabaseName = "")
        {
            Guid GPardakhtId;
            SqlConnection cn = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction tr = cn.BeginTransaction();
            try
            {
                GPardakhtId = PM.GPardakhtID;
                if (GPardakhtId == default(Guid))
                    PM.GPardakhtID = PardakhtDAL.Insert(PM, cn, tr, DatabaseName);
                else
                {
                    PardakhtDAL.Update(PM, cn, tr, DatabaseName);
                    // Removed checks and check details are put back only on the update path; a new
                    // record has nothing stored to release.
                    foreach (ChkdModel chkdM in PM.lstDeletedChkd)
                    {
                        TransChkdModel transChkdM = TransChkdDAL.SelectByRowId(chkdM.GChkdID, chkdM.RowId - 1, cn, tr, DatabaseName);
                        chkdM.CheckStatus = transChkdM == null ? "" : transChkdM.CheckStatus;
                        ChkdDAL.ReturnToBaseStatus(chkdM, cn, tr, DatabaseName);
                    }

                    foreach (CheckDetailModel checkDetailM in PM.lstDeletedCheckDetail)
                    {
                        CheckDetailDAL.ReturnToBaseStatus(checkDetailM.GSerialId, cn, tr, DatabaseName);
                    }
                }
                // Read again after the insert so the returned value carries the id just created.
                GPardakhtId = PM.GPardakhtID;
                KasrDetailDAL.DeleteByOperKind_ParDarID(PM.GPardakhtID, PM.OperKind, cn, tr, DatabaseName);
                foreach (KasrDetailModel kasrDetailM in PM.lstKasrDetail)
                {
                    KasrDetailDAL.Insert(PM.GPardakhtID, kasrDetailM.OperKindID, kasrDetailM.GAccID, kasrDetailM.GTafzilID, kasrDetailM.GTafzilID5, kasrDetailM.GTafzilID6, kasrDetailM.Price, kasrDetailM.GCurrencyTypeID, kasrDetailM.CurrencyPrice, kasrDetailM.CurrencyRate, kasrDetailM.Description, kasrDetailM.GCompanyID, cn, tr, DatabaseName);

                }

                #region FinancedProject

                // Request links are replaced only when IsRequest is set; otherwise any stored
                // links are left as they are.
                if (PM.IsRequest)
                {
                    PardakhtToRequestDAL.DeleteByGPardakhtId(PM.GPardakhtID, cn, tr, DatabaseName);
                    RequestPardakhtDetailDAL.DeletePardakhtId(PM.GPardakhtID, cn, tr, DatabaseName);
                    foreach (PardakhtToRequestModel prM in PM.LstPardakhtToRequest)
                    {
                        prM.GPardakhtId = PM.GPardakhtID;
                        PardakhtToRequestDAL.Insert(prM, cn, tr, DatabaseName);
                    }
                    RequestPardakhtDetailDAL.UpdatePardakhtId(PM.GPardakhtID, cn, tr, DatabaseName);
                }
                #endregion

                #region [PardakhtDetail]
                PardakhtDetailDAL.DeleteByPardakhtID(PM.GPardakhtID, cn, tr, DatabaseName);
                // sumPardakhtDetailSanad totals every detail row's Price while inserting,
                // including when the regular debit lines are later skipped for IsHesablary_Only,
                // so the balancing line compares credits with the full total.
                decimal sumPardakhtDetailSanad = 0;
                foreach (PardakhtDetailModel detailM in PM.lstPardakhtDetail)
                {
                    sumPardakhtDetailSanad += detailM.Price;
                    detailM.GPardakhtID = PM.GPardakhtID;
                    PardakhtDetailDAL.Insert(detailM, cn, tr, DatabaseName);
                }
                #endregion
                // Check details get the same stamping and PardakhtTypeCode status mapping as in
                // InsertUpdate: 1 gives "1", 2 gives "6", 3 gives "10", and any other code gives
                // "1".
                foreach (CheckDetailModel checkDetailM in PM.lstCheckDetail)
                {
                    checkDetailM.GOperID = PM.GPardakhtID;
                    checkDetailM.OperKind = PM.OperKind;
                    switch (checkDetailM.PardakhtTypeCode)
                    {
                        case 1:
                            checkDetailM.CheckStatus = "1";
                            break;
                        case 2:
                            checkDetailM.CheckStatus = "6";
                            break;
                        case 3:
                            checkDetailM.CheckStatus = "10";
                            break;
                        default:
                            checkDetailM.CheckStatus = "1";
                            break;
                    }

                    CheckDetailDAL.Update(checkDetailM.GSerialId, checkDetailM.GCheckId, checkDetailM.CheckSerial, checkDetailM.GAccountId, checkDetailM.CheckDate, checkDetailM.CheckPrice, checkDetailM.CheckFor, checkDetailM.CheckSubject, checkDetailM.CheckStatus, checkDetailM.GSanadradID, checkDetailM.GOperID, checkDetailM.OperKind, checkDetailM.GPassID, checkDetailM.GEbtalID, checkDetailM.GCurrencyTypeID, checkDetailM.CurrencyPrice, checkDetailM.CurrencyRate, checkDetailM.PardakhtTypeCode, checkDetailM.GSubDetailID, checkDetailM.GSubDetailID5, checkDetailM.GSubDetailID6, checkDetailM.GPassSubDetailID5, checkDetailM.GPassSubDetailID6, checkDetailM.SayadNo, checkDetailM.NationalId, cn, tr, DatabaseName);
                }
                // The master lookup here goes through cn and tr, so it reads within the open
                // transaction.
                TransChkdMasterModel transChkdMasterM = TransChkdMasterDAL.SelectByGParID(PM.GPardakhtID, cn, tr, DatabaseName);
                if (PM.lstChkd.Count > 0)
                {

                    transChkdMasterM.CreatedBy = PM.CreatedBy;
                    transChkdMasterM.CreatedDate = PM.CreatedDate;
                    transChkdMasterM.Description = PM.Description;
                    transChkdMasterM.FinancialYear = PM.FinancialYear;
                    transChkdMasterM.GParID = PM.GPardakhtID;
                    transChkdMasterM.LastUpdatedBy = PM.LastUpdatedBy;
                    transChkdMasterM.LastUpdatedDate = PM.LastUpdatedDate;
                    transChkdMasterM.OperKind = 119;
                    transChkdMasterM.TransChkdNo = PM.PardakhtNo;
                    transChkdMasterM.TransDate = PM.PardakhtDate;

                    if (transChkdMasterM.GTransChkdMasterId == Guid.Empty)
                        transChkdMasterM.GTransChkdMasterId = TransChkdMasterDAL.Insert(transChkdMasterM, cn, tr, DatabaseName);
                    else
                        TransChkdMasterDAL.Update(transChkdMasterM, cn, tr, DatabaseName);

                }

                // TransChkd rows under the master are replaced as in InsertUpdate, with
                // PM.GPardakhtID passed directly as the operation id on each new row.
                TransChkdDAL.DeleteByTransChkdMasterId(transChkdMasterM.GTransChkdMasterId, cn, tr, DatabaseName);
                foreach (ChkdModel chkdM in PM.lstChkd)
                {
                    chkdM.GParID = PM.GPardakhtID;
                    ChkdDAL.Update(chkdM.GChkdID, chkdM.CheckNo, chkdM.SarDate, chkdM.CheckPrice, chkdM.CheckFor, chkdM.CheckSubject, chkdM.DaryaftDate, chkdM.GOperID, chkdM.OperKind, chkdM.CheckStatus, chkdM.HesabNo, chkdM.BranchName, chkdM.GCashID, chkdM.GParID, chkdM.GDarJarID, chkdM.BackNumber, chkdM.DarJarDate, chkdM.GAccountId, chkdM.VosolDate, chkdM.GSubDetailId_Dar, chkdM.OwnerNationalId, chkdM.OwnerChkdType, chkdM.ChkdBabat, chkdM.OwnerMantaghe, chkdM.GSubDetailId_Par, chkdM.DaryaftTypeCode, chkdM.GSubDetailId5_Dar, chkdM.GSubDetailId6_Dar, cn, tr, DatabaseName);

                    TransChkdModel transChkdM = new TransChkdModel();
                    transChkdM.GSubDetailId_Par = chkdM.GSubDetailId_Par;
                    transChkdM.CheckStatus = "0";
                    transChkdM.Description = PM.Description;
                    transChkdM.FinancialYear = PM.FinancialYear;
                    transChkdM.GChkdID = chkdM.GChkdID;
                    transChkdM.GTransChkdMasterId = transChkdMasterM.GTransChkdMasterId;
                    transChkdM.OperKind = 119;
                    transChkdM.TransDate = PM.PardakhtDate;
                    transChkdM.TransNo = PM.PardakhtNo;
                    transChkdM.RowId = chkdM.RowId;
                    TransChkdDAL.Insert(transChkdM.GChkdID, transChkdM.TransDate, transChkdM.OperKind, transChkdM.Description, default(Guid), chkdM.GCashID, default(Guid), transChkdM.TransNo, transChkdM.FinancialYear, transChkdM.CheckStatus, transChkdMasterM.GTransChkdMasterId, chkdM, default(Guid), transChkdM.GSubDetailId_Par, transChkdM.RowId, PM.GPardakhtID, cn, tr, DatabaseName);
                }

                // IsRequest skips the whole Sanad block, so no CheckCredSanad, Insert or
                // InsertSanadID call happens for request records.
                if (PM.IsRequest)
                    PM.sanad = new SanadModel();
                else
                {
                    #region [Sanad]
                    SanadModel sanadM = new SanadModel();

                    // When a Sanad already exists, its number and creator come from PM.sanad,
                    // which must then be non-null; LastUpdatedBy comes from PM and LastUpdatedDate
                    // is AHelper.ToShamsi(DateTime.Now).
                    if (PM.GSanadID != Guid.Empty)
                    {
                        sanadM.GSanadID = PM.GSanadID;
                        sanadM.SanadNo = PM.sanad.SanadNo;
                        sanadM.CreatedBy = PM.sanad.CreatedBy;
                        sanadM.CreatedDate = PM.sanad.CreatedDate;
                        sanadM.LastUpdatedBy = PM.LastUpdatedBy;
                        sanadM.LastUpdatedDate = AHelper.ToShamsi(DateTime.Now);
                    }
                    else
                    {
                        sanadM.GSanadID = default(Guid);
                        sanadM.SanadNo = "";
                        sanadM.CreatedBy = PM.CreatedBy;

                        sanadM.CreatedDate = AHelper.ToShamsi(DateTime.Now);
                        sanadM.LastUpdatedBy = default(Guid);
                        sanadM.LastUpdatedDate = "";
                    }
                    sanadM.SanadDate = PM.PardakhtDate;
                    if (PM.Description == string.Empty)
                        sanadM.SanadDesc = "پرداخت " + PM.PardakhtNo + " عطف " + PM.AtfNo + " تاریخ " + PM.PardakhtDate;
                    else
                        sanadM.SanadDesc = PM.Description;

                    sanadM.OperKind = PM.OperKind;

                    sanadM.GOperID = PM.GPardakhtID;
                    sanadM.Status = "0";
                    sanadM.FinancialYear = PM.FinancialYear;
                    sanadM.OkBy = default(Guid);
                    sanadM.OkDate = "";
                    decimal SumSanadradPrice = 0;
                    List<SanadradModel> lstSanadrad = new List<SanadradModel>();
                    SanadradModel sanadradM = new SanadradModel();
                    // subDetailDesc is ", " plus the counterparty name only when there is exactly
                    // one detail row; with none or several it stays empty, so these descriptions
                    // do not index lstPardakhtDetail[0].
                    string subDetailDesc = "";
                    if (PM.lstPardakhtDetail.Count == 1)
                        subDetailDesc = ", " + PM.lstPardakhtDetail[0].SubDetailName;
                    if (PM.CashPrice > 0)
                    {
                        // Descriptions in this method end with ": " plus PM.Description; the
                        // RegSanadDateNo false form drops AtfNo, number and date.
                        string sanadradDesc = "پرداخت نقدی، عطف " + PM.AtfNo + " شماره " + PM.PardakhtNo + " تاریخ " + PM.PardakhtDate + subDetailDesc + ": " + PM.Description;
                        if (!PM.RegSanadDateNo)
                            sanadradDesc = "پرداخت نقدی" + subDetailDesc + ": " + PM.Description;

                        sanadradM.GSanadID = sanadM.GSanadID;
                        sanadradM.GAccID = PM.cash.GAccID;
                        sanadradM.Debit = 0;
                        sanadradM.Credit = PM.CashPrice;
                        sanadradM.AccKind = 0;
                        sanadradM.Description = sanadradDesc;
                        sanadradM.SerialId = 0;
                        sanadradM.GSubDetailID = PM.cash.GTafzilID;
                        sanadradM.GSubDetailID5 = PM.cash.GTafzilID5;
                        sanadradM.GSubDetailID6 = PM.cash.GTafzilID6;
                        sanadradM.GCurrencyTypeID = PM.GCurrencyTypeIDNaghd;
                        sanadradM.CurrencyPrice = PM.CurrencyPriceNaghd;
                        sanadradM.CurrencyRate = PM.CurrencyRateNaghd;
                        SumSanadradPrice += PM.CashPrice;
                        sanadM.lstSanadrad.Add(sanadradM);
                    }
                    if (PM.BankPrice > 0)
                    {
                        sanadradM = new SanadradModel();
                        string sanadradDesc = "برداشت از بانک بدون چک پیگیری " + PM.PeygiriNo + " عطف " + PM.AtfNo + " پرداخت " + PM.PardakhtNo + " تاریخ " + PM.PardakhtDate + subDetailDesc + ": " + PM.Description;
                        if (!PM.RegSanadDateNo)
                            sanadradDesc = "برداشت از بانک بدون چک پیگیری " + PM.PeygiriNo + subDetailDesc + ": " + PM.Description;
                        sanadradM.GSanadID = sanadM.GSanadID;
                        sanadradM.GAccID = PM.accountNo.GBankID;
                        sanadradM.Debit = 0;
                        sanadradM.Credit = PM.BankPrice;
                        sanadradM.AccKind = 0;
                        sanadradM.Description = sanadradDesc;
                        sanadradM.SerialId = 0;
                        sanadradM.GSubDetailID = PM.accountNo.GBankSubDetailID4;
                        sanadradM.GSubDetailID5 = PM.accountNo.GBankSubDetailID5;
                        sanadradM.GSubDetailID6 = PM.accountNo.GBankSubDetailID6;
                        sanadradM.GCurrencyTypeID = PM.GCurrencyTypeIDBank;
                        sanadradM.CurrencyPrice = PM.CurrencyPriceBank;
                        sanadradM.CurrencyRate = PM.CurrencyRateBank;
                        SumSanadradPrice += PM.BankPrice;
                        sanadM.lstSanadrad.Add(sanadradM);
                    }
                    foreach (ChkdModel chkdM in PM.lstChkd_ALL)
                    {
                        string sanadradDesc = "چک " + chkdM.CheckNo + " سررسید " + chkdM.SarDate + " عطف " + PM.AtfNo + " پرداخت " + PM.PardakhtNo + " " + chkdM.SubDetailName_Par + ": " + PM.Description;
                        if (!PM.RegSanadDateNo)
                            sanadradDesc = "چک " + chkdM.CheckNo + " سررسید " + chkdM.SarDate + " " + chkdM.SubDetailName_Par + ": " + PM.Description;

                        sanadradM = new SanadradModel();
                        sanadradM.GSanadID = sanadM.GSanadID;
                        sanadradM.Debit = 0;
                        sanadradM.Credit = chkdM.CheckPrice;
                        sanadradM.AccKind = 0;
                        sanadradM.Description = sanadradDesc;
                        sanadradM.SerialId = chkdM.ChkdID;
                        SumSanadradPrice += chkdM.CheckPrice;
                        // In the branch taken when HaveVakhastBefore is true and the Cash has a
                        // GAccVakhId, slot 1 gets GVakhTafzilId when set, slots 5 and 6 get the
                        // check's _Dar ids, and then GSubDetailId_Dar fills the first empty slot.
                        // Example: GVakhTafzilId set and GSubDetailId5_Dar empty gives slot 5 =
                        // GSubDetailId_Dar and slot 6 = GVakhTafzilId6, overriding
                        // GSubDetailId6_Dar.
                        if (ChkdDAL.HaveVakhastBefore(chkdM.GChkdID, PM.PardakhtDate, chkdM.RowId, cn, tr, DatabaseName) && !chkdM.Cash.GAccVakhId.Equals(Guid.Empty))
                        {
                            sanadradM.GAccID = chkdM.Cash.GAccVakhId;
                            if (!chkdM.Cash.GVakhTafzilId.Equals(Guid.Empty))
                                sanadradM.GSubDetailID = chkdM.Cash.GVakhTafzilId;
                            sanadradM.GSubDetailID5 = chkdM.GSubDetailId5_Dar;
                            sanadradM.GSubDetailID6 = chkdM.GSubDetailId6_Dar;
                            if (sanadradM.GSubDetailID == Guid.Empty)
                                sanadradM.GSubDetailID = chkdM.GSubDetailId_Dar;
                            else if (sanadradM.GSubDetailID5 == Guid.Empty)
                            {
                                sanadradM.GSubDetailID5 = chkdM.GSubDetailId_Dar;
                                sanadradM.GSubDetailID6 = chkdM.Cash.GVakhTafzilId6;
                            }
                            else if (sanadradM.GSubDetailID6 == Guid.Empty)
                                sanadradM.GSubDetailID6 = chkdM.GSubDetailId_Dar;
                        }
                        else
                        {
                            // Without that branch the line uses the Cash's Dar account and tafzil
                            // ids, as in InsertUpdate.
                            sanadradM.GAccID = chkdM.Cash.GAccDarID;
                            sanadradM.GSubDetailID = chkdM.Cash.GDarTafzilID;
                            sanadradM.GSubDetailID5 = chkdM.Cash.GDarTafzilID5;
                            sanadradM.GSubDetailID6 = chkdM.Cash.GDarTafzilID6;
                        }
                        sanadradM.GCurrencyTypeID = new Guid();
                        sanadradM.CurrencyPrice = 0;
                        sanadradM.CurrencyRate = 0;
                        sanadM.lstSanadrad.Add(sanadradM);
                    }
                    foreach (CheckDetailModel PM_CheckDetail in PM.lstAllCheckDetail)
                    {
                        if (PM_CheckDetail.PardakhtTypeCode != 1)
                            continue;
                        string sanadradDesc = "چک " + PM_CheckDetail.CheckSerial.ToString() + " در وجه " + PM_CheckDetail.CheckFor + " بابت " + PM_CheckDetail.CheckSubject + " سررسید " + PM_CheckDetail.CheckDate + subDetailDesc + ": " + PM.Description;
                        sanadradM = new SanadradModel();
                        sanadradM.GSanadID = sanadM.GSanadID;
                        sanadradM.GAccID = PM_CheckDetail.GAccID;
                        sanadradM.Debit = 0;
                        sanadradM.Credit = (decimal)PM_CheckDetail.CheckPrice;
                        sanadradM.AccKind = 0;
                        sanadradM.Description = sanadradDesc;
                        sanadradM.SerialId = PM_CheckDetail.SerialId;
                        SumSanadradPrice += (decimal)PM_CheckDetail.CheckPrice;
                        // This account lookup passes cn and tr, so it reads within the open
                        // transaction.
                        AccountNoModel accountNoM = JalnovoAccData.AccountNoDAL.Select(PM_CheckDetail.GAccountId, cn, tr, DatabaseName);
                        sanadradM.GSubDetailID = accountNoM.GAccSubDetailID4;
                        sanadradM.GSubDetailID5 = accountNoM.GAccSubDetailID5;
                        sanadradM.GSubDetailID6 = accountNoM.GAccSubDetailID6;
                        // Year-month handling matches InsertUpdate: the first two date parts
                        // joined form the code, a missing sub-detail is created in the
                        // transaction, and a malformed date throws and rolls back.
                        if (accountNoM.YearMonth)
                        {
                            Guid GOrganDesYearMonthDetailID =
                                 SubDetailGroupDAL.SelectOrganDesYearMonth(cn, tr, DatabaseName);
                            string[] dateArray = PM_CheckDetail.CheckDate.Split('/');
                            string subDetailCode = dateArray[0] + dateArray[1];
                            Guid GSubDetailID = SubDetailGroupDAL.SelectByDetailID_SubDetailCode(GOrganDesYearMonthDetailID, subDetailCode, cn, tr, DatabaseName);
                            if (GSubDetailID == Guid.Empty)
                            {
                                SubDetailGroupModel subDetailM = new SubDetailGroupModel();
                                subDetailM.GDetailID = GOrganDesYearMonthDetailID;
                                subDetailM.SubDetailName = dateArray[0] + BaseEntity.GetShamsiMothName(byte.Parse(dateArray[1].ToString()));
                                subDetailM.Description = "";
                                subDetailM.Status = "1";
                                subDetailM.SubDetailCode = subDetailCode;
                                subDetailM.CostKindID = 7;
                                subDetailM.GCompanyID = PM.GCompanyID;
                                GSubDetailID = new SubDetailGroupBLL().Insert(subDetailM, PM.CreatedBy, cn, tr, DatabaseName);
                            }

                            sanadradM.GSubDetailID5 = GSubDetailID;
                        }
                        // Ask56 is applied after the year-month handling, so its ids win when both
                        // flags are set.
                        if (accountNoM.Ask56)
                        {
                            sanadradM.GSubDetailID5 = PM_CheckDetail.GSubDetailID5;
                            sanadradM.GSubDetailID6 = PM_CheckDetail.GSubDetailID6;
                        }
                        sanadradM.GCurrencyTypeID = PM_CheckDetail.GCurrencyTypeID;
                        sanadradM.CurrencyPrice = PM_CheckDetail.CurrencyPrice;
                        sanadradM.CurrencyRate = PM_CheckDetail.CurrencyRate;
                        sanadM.lstSanadrad.Add(sanadradM);
                    }
                    foreach (CheckDetailModel PM_CheckDetail in PM.lstAllCheckDetail)
                    {
                        if (PM_CheckDetail.PardakhtTypeCode != 2)
                            continue;
                        string sanadradDesc = "چک نقدی " + PM_CheckDetail.CheckSerial.ToString() + " در وجه " + PM_CheckDetail.CheckFor + " بابت " + PM_CheckDetail.CheckSubject + " سررسید " + PM_CheckDetail.CheckDate + subDetailDesc + ": " + PM.Description;

                        AccountNoModel accountNoM = JalnovoAccData.AccountNoDAL.Select(PM_CheckDetail.GAccountId, cn, tr, DatabaseName);

                        sanadradM = new SanadradModel();
                        sanadradM.GSanadID = sanadM.GSanadID;
                        sanadradM.GAccID = accountNoM.GBankID;
                        sanadradM.Debit = 0;
                        sanadradM.Credit = (decimal)PM_CheckDetail.CheckPrice;
                        sanadradM.AccKind = 0;
                        sanadradM.Description = sanadradDesc;
                        sanadradM.SerialId = PM_CheckDetail.SerialId;
                        SumSanadradPrice += (decimal)PM_CheckDetail.CheckPrice;
                        sanadradM.GSubDetailID = accountNoM.GBankSubDetailID4;
                        sanadradM.GSubDetailID5 = accountNoM.GBankSubDetailID5;
                        sanadradM.GSubDetailID6 = accountNoM.GBankSubDetailID6;
                        sanadradM.GCurrencyTypeID = PM_CheckDetail.GCurrencyTypeID;
                        sanadradM.CurrencyPrice = PM_CheckDetail.CurrencyPrice;
                        sanadradM.CurrencyRate = PM_CheckDetail.CurrencyRate;
                        sanadM.lstSanadrad.Add(sanadradM);
                    }
                    #region [ HesaBlarry]
                    // IsHesablary_Only becomes true when at least one check detail has
                    // PardakhtTypeCode 3, wherever it sits in the list. In that case each detail
                    // row is debited to GResponseAccID with its own Price and tafzil ids, and the
                    // regular detail debits at the end are skipped.
                    bool IsHesablary_Only = false;
                    foreach (CheckDetailModel PM_CheckDetail in PM.lstAllCheckDetail)
                        if (PM_CheckDetail.PardakhtTypeCode == 3)
                        {
                            IsHesablary_Only = true;
                            break;
                        }
                    if (IsHesablary_Only)
                    {
                        foreach (PardakhtDetailModel PM_detail in PM.lstPardakhtDetail)
                        {
                            sanadradM = new SanadradModel();
                            sanadradM.GSanadID = sanadM.GSanadID;
                            sanadradM.GAccID = GResponseAccID;
                            sanadradM.Debit = PM_detail.Price;
                            sanadradM.Credit = 0;
                            sanadradM.AccKind = 0;
                            sanadradM.Description = "چک تضمین " + PM_detail.Description;
                            sanadradM.SerialId = 0;
                            sanadradM.GSubDetailID = PM_detail.GTafzilID;
                            sanadradM.GSubDetailID5 = PM_detail.GTafzilID5;
                            sanadradM.GSubDetailID6 = PM_detail.GTafzilID6;
                            sanadradM.GCurrencyTypeID = PM_detail.GCurrencyTypeID;
                            sanadradM.CurrencyPrice = PM_detail.CurrencyPrice;
                            sanadradM.CurrencyRate = PM_detail.CurrencyRate;
                            sanadM.lstSanadrad.Add(sanadradM);
                        }
                    }
                    // Type 3 lines credit GEntezamAccID; only under the Jalnovo system type do
                    // they copy the check detail's three sub-detail ids, otherwise those slots
                    // stay as the new model holds them.
                    foreach (CheckDetailModel PM_CheckDetail in PM.lstAllCheckDetail)
                    {
                        if (PM_CheckDetail.PardakhtTypeCode != 3)
                            continue;
                        string sanadradDesc = "چک تضمینی " + PM_CheckDetail.CheckSerial.ToString() + " در وجه " + PM_CheckDetail.CheckFor + " بابت " + PM_CheckDetail.CheckSubject + " " + PM_CheckDetail.Par_SubDetailName + ": " + PM.Description;

                        SumSanadradPrice += (decimal)PM_CheckDetail.CheckPrice;
                        sanadradM = new SanadradModel();
                        sanadradM = new SanadradModel();
                        sanadradM.GSanadID = sanadM.GSanadID;
                        sanadradM.GAccID = GEntezamAccID;
                        sanadradM.Debit = 0;
                        sanadradM.Credit = (decimal)PM_CheckDetail.CheckPrice;

                        sanadradM.AccKind = 0;
                        sanadradM.Description = sanadradDesc;
                        sanadradM.SerialId = PM_CheckDetail.SerialId;

                        if (AHelper.SystemType == Aplus.Jalnovo)
                        {
                            sanadradM.GSubDetailID = PM_CheckDetail.GSubDetailID;
                            sanadradM.GSubDetailID5 = PM_CheckDetail.GSubDetailID5;
                            sanadradM.GSubDetailID6 = PM_CheckDetail.GSubDetailID6;
                        }

                        sanadradM.GCurrencyTypeID = PM_CheckDetail.GCurrencyTypeID;
                        sanadradM.CurrencyPrice = PM_CheckDetail.CurrencyPrice;
                        sanadradM.CurrencyRate = PM_CheckDetail.CurrencyRate;
                        sanadM.lstSanadrad.Add(sanadradM);
                    }

                    #endregion
                    // Here the gift total sums GiftUnitPrice over LstGiftKardex; a positive total
                    // reads lstPardakhtDetail[0] and the first gift row, and the rate-zero guard
                    // gives CurrencyPrice 0 instead of dividing by zero.
                    decimal GiftPrice = 0;
                    foreach (GiftKardexModel giftM in PM.LstGiftKardex)
                    {
                        GiftPrice += giftM.GiftUnitPrice;
                    }

                    if (GiftPrice > 0)
                    {
                        SanadradModel giftSanadradM = new SanadradModel();
                        string giftSanadradDesc = "پرداخت از محل اعتبار گیفت کارت پرداخت " + PM.PardakhtNo + " طرف مقابل " + PM.lstPardakhtDetail[0].SubDetailName + ": " + PM.Description;
                        if (!PM.RegSanadDateNo)
                            giftSanadradDesc = "پرداخت از محل اعتبار گیفت کارت، طرف مقابل " + PM.lstPardakhtDetail[0].SubDetailName + ": " + PM.Description;
                        giftSanadradM.GSanadID = sanadM.GSanadID;
                        giftSanadradM.GAccID = PM.LstGiftKardex[0].GGiftPayAccID;
                        giftSanadradM.Debit = 0;
                        giftSanadradM.Credit = GiftPrice;
                        giftSanadradM.AccKind = 0;
                        giftSanadradM.Description = giftSanadradDesc;
                        giftSanadradM.SerialId = 0;
                        SumSanadradPrice += GiftPrice;
                        giftSanadradM.GSubDetailID = PM.LstGiftKardex[0].GGiftPayTafzilID;
                        giftSanadradM.GSubDetailID5 = PM.LstGiftKardex[0].GGiftPayTafzilID5;
                        giftSanadradM.GSubDetailID6 = PM.LstGiftKardex[0].GGiftPayTafzilID6;
                        giftSanadradM.GCurrencyTypeID = PM.lstPardakhtDetail[0].GCurrencyTypeID;
                        giftSanadradM.CurrencyPrice = PM.lstPardakhtDetail[0].CurrencyRate == 0 ? 0 : GiftPrice / PM.lstPardakhtDetail[0].CurrencyRate;
                        giftSanadradM.CurrencyRate = PM.lstPardakhtDetail[0].CurrencyRate;
                        sanadM.lstSanadrad.Add(giftSanadradM);
                    }

                    // Deduction credits as in InsertUpdate, with subDetailDesc in place of the
                    // first detail row's name.
                    foreach (KasrDetailModel kasrDetailM in PM.lstKasrDetail)
                    {
                        SanadradModel kasrSanadradM = new SanadradModel();
                        string kasrSanadradDesc = kasrDetailM.Description + " پرداخت " + PM.PardakhtNo + " " + subDetailDesc + ": " + PM.Description;
                        if (!PM.RegSanadDateNo)
                            kasrSanadradDesc = kasrDetailM.Description + " طرف مقابل " + subDetailDesc + ": " + PM.Description;
                        kasrSanadradM.GSanadID = sanadM.GSanadID;
                        kasrSanadradM.GAccID = kasrDetailM.GAccID;
                        kasrSanadradM.Debit = 0;
                        kasrSanadradM.Credit = kasrDetailM.Price;
                        kasrSanadradM.AccKind = 0;
                        kasrSanadradM.Description = kasrSanadradDesc;
                        kasrSanadradM.SerialId = 0;
                        SumSanadradPrice += kasrDetailM.Price;
                        kasrSanadradM.GSubDetailID = kasrDetailM.GTafzilID;
                        kasrSanadradM.GSubDetailID5 = kasrDetailM.GTafzilID5;
                        kasrSanadradM.GSubDetailID6 = kasrDetailM.GTafzilID6;
                        kasrSanadradM.GCurrencyTypeID = kasrDetailM.GCurrencyTypeID;
                        kasrSanadradM.CurrencyPrice = kasrDetailM.CurrencyPrice;
                        kasrSanadradM.CurrencyRate = kasrDetailM.CurrencyRate;
                        sanadM.lstSanadrad.Add(kasrSanadradM);
                    }



                    // The balancing credit is built before the regular debit lines. Currency
                    // values are filled only when CurrencyRateOther is positive and
                    // GCurrencyTypeIDOther is set: a 300 difference at rate 60 gives CurrencyPrice
                    // 5; otherwise the type is empty and both amounts are 0.
                    if (PM.OtherGAccID != new Guid() && sumPardakhtDetailSanad - SumSanadradPrice > 0)
                    {
                        SanadradModel kasrSanadradM = new SanadradModel();
                        string kasrSanadradDesc =
                            PM.Description + " پرداخت " + PM.PardakhtNo + subDetailDesc + ": " + PM.Description;
                        if (!PM.RegSanadDateNo)
                            kasrSanadradDesc = "طرف مقابل " + subDetailDesc + ": " + PM.Description;

                        kasrSanadradM.GSanadID = sanadM.GSanadID;
                        kasrSanadradM.GAccID = PM.OtherGAccID;
                        kasrSanadradM.Debit = 0;
                        kasrSanadradM.Credit = sumPardakhtDetailSanad - SumSanadradPrice;
                        kasrSanadradM.AccKind = 0;
                        kasrSanadradM.Description = kasrSanadradDesc;
                        kasrSanadradM.SerialId = 0;
                        kasrSanadradM.GSubDetailID = PM.OtherGTafzilID;
                        kasrSanadradM.GSubDetailID5 = PM.OtherGTafzilID5;
                        kasrSanadradM.GSubDetailID6 = PM.OtherGTafzilID6;
                        kasrSanadradM.GCurrencyTypeID = default(Guid);
                        kasrSanadradM.CurrencyPrice = 0;
                        kasrSanadradM.CurrencyRate = 0;
                        if (PM.CurrencyRateOther > 0 && PM.GCurrencyTypeIDOther != default(Guid))
                        {
                            kasrSanadradM.GCurrencyTypeID = PM.GCurrencyTypeIDOther;
                            kasrSanadradM.CurrencyPrice = (sumPardakhtDetailSanad - SumSanadradPrice) / PM.CurrencyRateOther;
                            kasrSanadradM.CurrencyRate = PM.CurrencyRateOther;
                        }
                        sanadM.lstSanadrad.Add(kasrSanadradM);
                    }

                    // Regular debit per detail row, skipped entirely when IsHesablary_Only is set
                    // because those rows were already debited to GResponseAccID; ArticleTypeCode
                    // is copied onto each line here.
                    foreach (PardakhtDetailModel kasrM in PM.lstPardakhtDetail)
                    {
                        if (IsHesablary_Only)
                            continue;

                        string kasrSanadradDesc = kasrM.pDescription + " پرداخت " + PM.PardakhtNo;
                        if (!PM.RegSanadDateNo && kasrM.pDescription != string.Empty)
                            kasrSanadradDesc = kasrM.pDescription;
                        SanadradModel kasrSanadradM = new SanadradModel();
                        kasrSanadradM.GSanadID = sanadM.GSanadID;
                        kasrSanadradM.GAccID = kasrM.GAccID;
                        kasrSanadradM.Debit = kasrM.Price;
                        kasrSanadradM.Credit = 0;
                        kasrSanadradM.AccKind = 0;
                        kasrSanadradM.Description = kasrSanadradDesc;
                        kasrSanadradM.SerialId = 0;
                        kasrSanadradM.ArticleTypeCode = kasrM.ArticleTypeCode;
                        kasrSanadradM.GSubDetailID = kasrM.GTafzilID;
                        kasrSanadradM.GSubDetailID5 = kasrM.GTafzilID5;
                        kasrSanadradM.GSubDetailID6 = kasrM.GTafzilID6;
                        kasrSanadradM.GCurrencyTypeID = kasrM.GCurrencyTypeID;
                        kasrSanadradM.CurrencyPrice = kasrM.CurrencyPrice;
                        kasrSanadradM.CurrencyRate = kasrM.CurrencyRate;
                        sanadM.lstSanadrad.Add(kasrSanadradM);
                    }
                    // The same Jalnovo-only CheckCredSanad call as in InsertUpdate, before the
                    // Sanad is inserted and linked to the header.
                    if (AHelper.SystemType == Aplus.Jalnovo)
                        SanadData.CheckCredSanad(sanadM, (byte)FormConstant.SanadRadif.FromDarFirst, cn, tr, DatabaseName);
                    sanadM.GSanadID = SanadData.Insert(sanadM, cn, tr, DatabaseName);
                    PM.sanad = sanadM;
                    PardakhtDAL.InsertSanadID(sanadM.GSanadID, PM.GPardakhtID, cn, tr, DatabaseName);

                    #endregion
                }
                // Commit covers the header, child rows, any created sub-details and, for
                // non-request records, the Sanad.
                tr.Commit();
                tr = null;
                DorsanexConnectionManager.CloseConnection(cn, tr);
            }
            catch
            {
                tr.Rollback();
                tr = null;
                DorsanexConnectionManager.CloseConnection(cn, tr);
                throw;
            }
            // Holds the id read after the insert or update; an exception never reaches this line
            // because the catch rethrows.
            return GPardakhtId;
        }


        /// <summary>
        /// Pass-through to the DAL with the financial year and ParentGuCode.
        /// </summary>
        public List<PardakhtModel> SelectAllByOperKind_FinancialYear(int FinancialYear, Guid ParentGuCode, string DatabaseName = "")
        {
            return PardakhtDAL.SelectAllByOperKind_FinancialYear(FinancialYear, ParentGuCode, null, null, DatabaseName);
        }

        /// <summary>
        /// Returns the DAL's DataSet unchanged for the given OperKind and financial year.
        /// </summary>
        public DataSet SelectAllByOperKind_FinancialYearDataSet(byte OperKind, int FinancialYear, string DatabaseName = "")
        {
            return PardakhtDAL.SelectAllByOperKind_FinancialYearDataSet(OperKind, FinancialYear, null, null, DatabaseName);
        }


        /// <summary>
        /// Pass-through lookup of one header by id.
        /// </summary>
        public PardakhtModel SelectByPardakhtIDForGrid(Guid GPardakhtID, string DatabaseName = "")
        {
            return PardakhtDAL.SelectByPardakhtIDForGrid(GPardakhtID, null, null, DatabaseName);
        }

        /// <summary>
        /// Loads each header for the financial year and SentStatusCode, then fills its detail rows,
        /// checks, cash, account number, deductions, check details and Sanad with one DAL call per
        /// list per record. The Sanad is found by GSanadID only, with no fallback by GPardakhtID
        /// and OperKind as in Select.
        /// </summary>
        public List<PardakhtModel> SelectAllForTransfer(int FinancialYear, int SentStatusCode, string DatabaseName = "")
        {
            List<PardakhtModel> lstPardakhtM = PardakhtDAL.SelectAllForTransfer(FinancialYear, SentStatusCode, null, null, DatabaseName);
            foreach (PardakhtModel pardakhtM in lstPardakhtM)
            {
                pardakhtM.lstPardakhtDetail = PardakhtDetailDAL.SelectAll(pardakhtM.GPardakhtID, pardakhtM.FinancialYear, null, null, DatabaseName);
                pardakhtM.lstChkd = ChkdDAL.SelectAll_Kharj(119, pardakhtM.GPardakhtID, null, null, DatabaseName);
                pardakhtM.cash = CashDAL.Select(pardakhtM.GCashID, null, null, DatabaseName);
                pardakhtM.accountNo = JalnovoAccData.AccountNoDAL.SelectByBankID(pardakhtM.GBankID, null, null, DatabaseName);
                pardakhtM.lstKasrDetail = KasrDetailDAL.SelectByParDarID(pardakhtM.GPardakhtID, pardakhtM.OperKind, null, null, DatabaseName);
                pardakhtM.lstCheckDetail = CheckDetailDAL.SelectByPardakhtID(pardakhtM.GPardakhtID, pardakhtM.OperKind, null, null, DatabaseName);
                pardakhtM.sanad = SanadData.Select(pardakhtM.GSanadID, null, null, DatabaseName);
                // Sanad lines are loaded only when a Sanad was found; the 0 passed to
                // SelectByGSanadID is handed on as given.
                if (pardakhtM.sanad!=null)
                    pardakhtM.sanad.lstSanadrad = SanadradData.SelectByGSanadID(pardakhtM.GSanadID, 0, null, null, DatabaseName);
            }
            return lstPardakhtM;
        }

        /// <summary>
        /// Only the record's id is read from pardakhtM; the new SentStatusCode is written without a
        /// transaction.
        /// </summary>
        public void UpdateSentStatus(PardakhtModel pardakhtM, int SentStatusCode, string DatabaseName = "")
        {
            PardakhtDAL.UpdateSentStatus(pardakhtM.GPardakhtID, SentStatusCode, null, null, DatabaseName);
        }

    }
}
