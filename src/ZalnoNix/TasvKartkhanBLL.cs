/*
 * Saves, reads and deletes a card-reader settlement record (TasvKartkhan) together with its detail
 * lines and the accounting Sanad generated from them. Upsert and Delete run each of their DAL and
 * SanadData calls on one connection and one transaction, committing only after the last step and
 * rolling back and rethrowing on any exception. Upsert writes the header, replaces the details,
 * then builds one Sanad whose single debit row, on the card reader's bank account, balances one
 * credit row per detail. Select, SelectAll and GetTasvKartkhanAtfNo pass null for connection and
 * transaction and return whatever the DAL returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JalnovoAccModel;
using JalnovoAccData;
using System.Data.SqlClient;

namespace ZalnoNix
{
    /// <summary>
    /// The System.ComponentModel DataObject attribute lets design-time data-source tools list this
    /// class as a data object.
    /// </summary>
    [DataObject]
    public class TasvKartkhanBLL
    {
        public TasvKartkhanBLL()
        {
        }

        /// <summary>
        /// Returns the header ID, which is new when the record is new; on failure nothing from the
        /// header, details or Sanad stays written.
        /// </summary>
        public Guid Upsert(TasvKartkhanModel TasvKartkhan, string DatabaseName = "")
        {
            SqlConnection cnn = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction trn = cnn.BeginTransaction();
            try
            {
                // The ID returned by the DAL is written back onto the model so the detail rows and
                // the Sanad's GOperID point to this record.
                TasvKartkhan.GTasvID = TasvKartkhanDAL.Upsert(TasvKartkhan, cnn, trn, DatabaseName);
                // Details are replaced wholesale rather than merged: every stored line is deleted
                // and the list is inserted again as given.
                TasvKartkhanDetailDAL.DeleteByTasvKartkhanID(TasvKartkhan.GTasvID, cnn, trn, DatabaseName);
                foreach (TasvKartkhanDetailModel TasvKartkhanDetail in TasvKartkhan.LstTasvKartkhanDetail)
                {
                    // Null descriptions are stored as empty strings.
                    if (TasvKartkhanDetail.Description == null)
                    {
                        TasvKartkhanDetail.Description = "";
                    }
                    TasvKartkhanDetail.TasvKartkhanID = TasvKartkhan.GTasvID;
                    TasvKartkhanDetailDAL.Insert(TasvKartkhanDetail, cnn, trn, DatabaseName);
                }
                // The card reader is loaded only to reach its account, whose bank fields supply
                // the debit row.
                KartkhanModel KartkhanM = KartkhanDAL.Select(TasvKartkhan.GKartkhanID, cnn, trn, DatabaseName);
                AccountNoModel AccountM = AccountNoDAL.Select(KartkhanM.GAccountID, cnn, trn, DatabaseName);
                #region --Sanad

                SanadModel SanadM = new SanadModel();
                // A non-empty GSanadID means the Sanad already exists, so its ID and number are
                // reused; otherwise an empty Guid and empty number go to SanadData.Insert, and the
                // ID it returns is used from then on.
                if (TasvKartkhan.GSanadID != new Guid())
                {
                    SanadM.GSanadID = TasvKartkhan.GSanadID;
                    SanadM.SanadNo = TasvKartkhan.SanadNo;
                }
                else
                {
                    SanadM.GSanadID = new Guid();
                    SanadM.SanadNo = "";
                }
                SanadM.SanadDate = TasvKartkhan.TasvDate;
                SanadM.SanadDesc = "تسویه کارت خوان " + TasvKartkhan.KartkhanName + " تاریخ " + TasvKartkhan.TasvDate + " شرح " + TasvKartkhan.TasvDescription;
                SanadM.OperKind = 109;
                // GOperID carries this record's ID so the Sanad can be traced back to it.
                SanadM.GOperID = TasvKartkhan.GTasvID;
                SanadM.Status = "0";
                SanadM.FinancialYear = TasvKartkhan.FinancialYear;
                SanadM.CreatedBy = TasvKartkhan.TasvCreatedBy;
                SanadM.CreatedDate = TasvKartkhan.TasvCreatedDate;
                SanadM.LastUpdatedBy = TasvKartkhan.TasvUpdatedBy;
                if (TasvKartkhan.TasvUpdatedDate != null)
                {
                    SanadM.LastUpdatedDate = TasvKartkhan.TasvUpdatedDate;
                }
                else
                {
                    SanadM.LastUpdatedDate = String.Empty;
                }
                SanadM.OkBy = new Guid();
                SanadM.OkDate = "";
                // The debit is the sum of the detail prices, so the Sanad balances; for example,
                // details of 300 and 200 give one debit of 500 and credits of 300 and 200. With an
                // empty list the only row has a debit of 0.
                decimal TotalPrice = 0;
                foreach (var TasvKartkhanDetailTemp in TasvKartkhan.LstTasvKartkhanDetail)
                {
                    TotalPrice += TasvKartkhanDetailTemp.Price;
                }
                SanadradModel SanadradM = new SanadradModel();
                SanadradM.GSanadID = SanadM.GSanadID;
                SanadradM.GAccID = AccountM.GBankID;
                SanadradM.Debit = TotalPrice;
                SanadradM.Credit = 0;
                SanadradM.AccKind = 0;
                SanadradM.SerialId = 0;
                SanadradM.GSubDetailID = AccountM.GBankSubDetailID4;
                SanadradM.GSubDetailID5 = AccountM.GBankSubDetailID5;
                SanadradM.GSubDetailID6 = AccountM.GBankSubDetailID6;
                SanadradM.Description = SanadM.SanadDesc;
                SanadM.lstSanadrad.Add(SanadradM);
                // Each detail becomes a credit row on its own account and sub-details, in list
                // order.
                foreach (TasvKartkhanDetailModel TasvKartkhanDetail in TasvKartkhan.LstTasvKartkhanDetail)
                {
                    SanadradM = new SanadradModel();
                    SanadradM.GSanadID = SanadM.GSanadID;
                    SanadradM.GAccID = TasvKartkhanDetail.GAccID;
                    SanadradM.Credit = TasvKartkhanDetail.Price;
                    SanadradM.Description = SanadM.SanadDesc;
                    SanadradM.Debit = 0;
                    SanadradM.AccKind = 0;
                    SanadradM.SerialId = 0;
                    SanadradM.GSubDetailID = TasvKartkhanDetail.GSubDetailID;
                    SanadradM.GSubDetailID5 = TasvKartkhanDetail.GSubDetailID5;
                    SanadradM.GSubDetailID6 = TasvKartkhanDetail.GSubDetailID6;
                    SanadradM.GCurrencyTypeID = new Guid();
                    SanadradM.CurrencyPrice = 0;
                    SanadradM.CurrencyRate = 0;
                    SanadM.lstSanadrad.Add(SanadradM);
                }
                #endregion

                // The credit check runs only when SystemType is ARGESS. Because it runs inside the
                // transaction, anything it throws undoes the writes already made.
                if (DORSANEX.CommonLibrary.AHelper.SystemType == DORSANEX.CommonLibrary.Aplus.ARGESS)
                {
                    SanadData.CheckCredSanad(SanadM, (byte)DORSANEX.CommonLibrary.FormConstant.SanadRadif.FromDarFirst, cnn, trn, DatabaseName);
                }
                // The ID returned by Insert replaces the one set earlier and is then stored on the
                // header.
                SanadM.GSanadID = SanadData.Insert(SanadM, cnn, trn, DatabaseName);
                TasvKartkhanDAL.UpdateSanadID(TasvKartkhan.GTasvID, SanadM.GSanadID, cnn, trn, DatabaseName);

                // The commit comes only after the header is linked to its Sanad, so the link is
                // written in the same transaction.
                trn.Commit();
                trn = null;
                DorsanexConnectionManager.CloseConnection(cnn, trn);

            }
            catch
            {
                // A bare throw rethrows the original exception after the rollback.
                trn.Rollback();
                trn = null;
                DorsanexConnectionManager.CloseConnection(cnn, trn);
                throw;
            }
            return TasvKartkhan.GTasvID;
        }

        /// <summary>
        /// Loads the header again using only the GTasvID of the passed model, then attaches its
        /// details. A null argument is returned as null.
        /// </summary>
        public TasvKartkhanModel Select(TasvKartkhanModel TasvKartkhan, string DatabaseName = "")
        {
            if (TasvKartkhan != null)
            {
                TasvKartkhan = TasvKartkhanDAL.Select(TasvKartkhan.GTasvID, null, null, DatabaseName);
                TasvKartkhan.LstTasvKartkhanDetail = TasvKartkhanDetailDAL.SelectByTasvKartkhanId(TasvKartkhan.GTasvID, null, null, DatabaseName);
            }
            return TasvKartkhan;
        }

        /// <summary>
        /// Lists headers for one financial year filtered by GuCode, without details.
        /// </summary>
        public List<TasvKartkhanModel> SelectAll(int FinancialYear, Guid GuCode, string DatabaseName = "")
        {
            return TasvKartkhanDAL.SelectAll(FinancialYear, GuCode, null, null, DatabaseName);
        }

        /// <summary>
        /// In ARGESS mode the credit check runs before any row is removed. Deletion then goes
        /// detail lines, header, Sanad rows and finally the Sanad, all in one transaction.
        /// </summary>
        public void Delete(TasvKartkhanModel TasvKartkhanM, Guid GuCode, string DatabaseName = "")
        {
            SqlConnection cnn = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction trn = cnn.BeginTransaction();
            try
            {
                if (DORSANEX.CommonLibrary.AHelper.SystemType == DORSANEX.CommonLibrary.Aplus.ARGESS)
                {
                    SanadData.CheckCredSanad(TasvKartkhanM.GSanadID, TasvKartkhanM.TasvCreatedDate, (byte)DORSANEX.CommonLibrary.FormConstant.SanadRadif.FromDarLast, cnn, trn, DatabaseName);
                }
                TasvKartkhanDetailDAL.DeleteByTasvKartkhanID(TasvKartkhanM.GTasvID, cnn, trn, DatabaseName);
                TasvKartkhanDAL.Delete(TasvKartkhanM.GTasvID, cnn, trn, DatabaseName);
                SanadradData.DeleteBySanadID(TasvKartkhanM.GSanadID, cnn, trn, DatabaseName);
                SanadData.Delete(TasvKartkhanM.GSanadID, GuCode, cnn, trn, DatabaseName);

                trn.Commit();
                trn = null;
                DorsanexConnectionManager.CloseConnection(cnn, trn);
            }
            catch
            {
                trn.Rollback();
                trn = null;
                DorsanexConnectionManager.CloseConnection(cnn, trn);
                throw;
            }
        }
        /// <summary>
        /// Returns the value from the DAL as is, read outside any transaction.
        /// </summary>
        public string GetTasvKartkhanAtfNo(string DatabaseName="")
        {
            return TasvKartkhanDAL.GetTasvKartkhanAtfNo(null, null, DatabaseName);
        }
    }
}
