/*
 * Cancels a payable check and records the reversing voucher, and also edits or removes that
 * cancellation. Each write shares one SqlConnection and SqlTransaction across all its data-layer
 * calls. Insert and Update run ChkpEbtalDAL.EbtalChkp, fill SanadM and append two rows for the
 * check price: the payable-check account debited and the party account credited. When
 * PardakhtTypeCode is below 3 and YearMonth is set, the debit row's fifth subdetail becomes a
 * per-month subdetail, looked up or created from the check date. Delete removes the cancellation,
 * returns the check and deletes the voucher; any exception rolls back, closes and rethrows.
 */
using System;
using System.Collections.Generic;
using JalnovoAccModel;
using JalnovoAccData;
using System.Data;
using System.Data.SqlClient;
using DORSANEX.CommonLibrary;
using System.Transactions;
using System.ComponentModel;

namespace ZalnoNix
{
    /// <summary>
    /// TblChkpEbtalBLL کلاس
    /// TblChkpEbtal جدول
    /// </summary>

    [System.ComponentModel.DataObject()]
    public class ChkpEbtalBLL
    {
        /// <summary>
        /// اضافه کردن
        /// </summary>
        /// <param name="ChkpEbtal">شیء ورودی</param>
        /// <returns>برگشت شناسه درج شده</returns>
        public Guid Insert(ChkpEbtalModel ChkpEbtal, Byte AccKind_Chkp, Byte AccKind_Person, string DatabaseName = "")
        {
            // Returned only after the commit succeeds; every failure path rethrows instead.
            Guid InsetedObjId = Guid.Empty;
            SqlConnection mySqlConnection = DorsanexConnectionManager.GetConnection(DatabaseName);
            // The cancellation, any new monthly subdetail and the voucher are all written through
            // this one transaction.
            SqlTransaction myTransaction = mySqlConnection.BeginTransaction();

            try
            {

                // EbtalChkp receives the whole model and returns the new cancellation id. That id
                // is written back so the voucher's GOperID points at this cancellation.
                InsetedObjId = ChkpEbtalDAL.EbtalChkp(ChkpEbtal, mySqlConnection, myTransaction, DatabaseName);
                ChkpEbtal.GEbtalID = InsetedObjId;

                //------------------------
                // ایجاد سند حسابداری
                //------------------------
                ChkpEbtal.SanadM.GSanadID = ChkpEbtal.GSanadID;
                ChkpEbtal.SanadM.SanadNo = "";
                ChkpEbtal.SanadM.SanadDate = ChkpEbtal.EbtalDate;
                ChkpEbtal.SanadM.SanadDesc = ChkpEbtal.Description;
                ChkpEbtal.SanadM.OperKind = (byte)ChkpEbtal.OperKind;
                ChkpEbtal.SanadM.GOperID = ChkpEbtal.GEbtalID;
                ChkpEbtal.SanadM.Status = "0";
                // Created-by and created-date are copied to the voucher header. Update copies the
                // last-updated pair instead.
                ChkpEbtal.SanadM.CreatedBy = ChkpEbtal.CreatedBy;
                ChkpEbtal.SanadM.CreatedDate = ChkpEbtal.CreatedDate;

                // حساب چکهای پرداختنی
                SanadradModel sanadradModelModel = new SanadradModel();
                // Each row copies the header's GSanadID, so both rows share the caller-supplied
                // voucher id.
                sanadradModelModel.GSanadID = ChkpEbtal.SanadM.GSanadID; ;
                // Debit here and credit on the party row both equal CheckPrice. For example,
                // 800000 debits the payable-check account by 800000 and credits the party account
                // by 800000. The price goes through its string form, so text that fails to parse
                // throws and rolls back.
                sanadradModelModel.Debit = decimal.Parse(ChkpEbtal.CheckPrice.ToString());
                sanadradModelModel.Credit = decimal.Zero;
                sanadradModelModel.GAccID = ChkpEbtal.GAccID;
                sanadradModelModel.AccKind = AccKind_Chkp;
                sanadradModelModel.SerialId = 0;
                // The description is a fixed text followed by CheckSerial; both rows use the same
                // text.
                sanadradModelModel.Description = "ابطال چک " + ChkpEbtal.CheckSerial.ToString();
                sanadradModelModel.GSubDetailID = ChkpEbtal.GAccSubDetailID4;
                sanadradModelModel.GSubDetailID5 = ChkpEbtal.GAccSubDetailID5;
                // GSubDetailID5 is first set from GAccSubDetailID5. The monthly branch below may
                // overwrite it for this debit row only.
                sanadradModelModel.GSubDetailID6 = ChkpEbtal.GAccSubDetailID6;

                //IdKesr گروه تفضیلی چک نقدی برای سند ماهیانه چک نقدی
                Guid GSubDetailIDKesr = Guid.Empty;
                // The monthly subdetail applies only when both conditions hold. Otherwise the
                // debit row keeps the model's own subdetail ids.
                if (ChkpEbtal.PardakhtTypeCode < 3 && ChkpEbtal.YearMonth)
                {
                    // Resolves the parent detail under which the per-month subdetails are kept,
                    // inside the shared transaction.
                    Guid OrganizationIdDesDetail = SubDetailGroupDAL.SelectOrganDesYearMonth(mySqlConnection, myTransaction, DatabaseName);
                    // CheckDate is split on '/', and the first two parts are joined. For example,
                    // "1402/05/17" yields "1402" and "05", and so code "140205". A date without
                    // '/' leaves only one part, so checkDate[1] throws and everything rolls back.
                    string[] checkDate = ChkpEbtal.CheckDate.Split('/');
                    string subDetailCode = checkDate[0] + checkDate[1];
                    // Searches the parent detail for this year-month code. A result of Guid.Empty
                    // means no subdetail exists for it yet.
                    GSubDetailIDKesr = SubDetailGroupDAL.SelectByDetailID_SubDetailCode(OrganizationIdDesDetail, subDetailCode, mySqlConnection, myTransaction, DatabaseName);
                    if (GSubDetailIDKesr == Guid.Empty)
                    {
                        // Created on first use, so later cancellations with the same year-month
                        // code find this subdetail instead of adding another.
                        SubDetailGroupModel _subDetailGroup = new SubDetailGroupModel();
                        _subDetailGroup.GDetailID = OrganizationIdDesDetail;
                        // Name is the year part followed by GetShamsiMothName of the month number.
                        // For "05", byte.Parse gives 5. Status "1" and CostKindID 7 are fixed
                        // values.
                        _subDetailGroup.SubDetailName = checkDate[0] + BaseEntity.GetShamsiMothName(byte.Parse(checkDate[1].ToString()));
                        _subDetailGroup.Description = "";
                        _subDetailGroup.Status = "1";
                        _subDetailGroup.SubDetailCode = subDetailCode;
                        _subDetailGroup.CostKindID = 7;
                        _subDetailGroup.GCompanyID = ChkpEbtal.GCompanyID;
                        // Inserted with the shared connection and transaction, so the new
                        // subdetail is rolled back if a later step fails. It is credited to
                        // CreatedBy.
                        GSubDetailIDKesr = new SubDetailGroupBLL().Insert(_subDetailGroup, ChkpEbtal.CreatedBy, mySqlConnection, myTransaction, DatabaseName);

                    }
                    // Replaces the debit row's fifth subdetail only. The credit row always keeps
                    // the party's GParSubDetailId5.
                    sanadradModelModel.GSubDetailID5 = GSubDetailIDKesr;
                }

                sanadradModelModel.GCurrencyTypeID = Guid.Empty;
                sanadradModelModel.CurrencyPrice = decimal.Zero;
                sanadradModelModel.CurrencyRate = decimal.Zero;
                ChkpEbtal.SanadM.lstSanadrad.Add(sanadradModelModel);

                sanadradModelModel = new SanadradModel();
                sanadradModelModel.GSanadID = ChkpEbtal.SanadM.GSanadID; ;
                sanadradModelModel.Debit = decimal.Zero;
                sanadradModelModel.Credit = decimal.Parse(ChkpEbtal.CheckPrice.ToString());
                // The credit row goes to the party account GParAccID, with its subdetails taken
                // from the GPar fields.
                sanadradModelModel.GAccID = ChkpEbtal.GParAccID;
                sanadradModelModel.AccKind = AccKind_Person;
                sanadradModelModel.SerialId = 0;
                sanadradModelModel.Description = "ابطال چک " + ChkpEbtal.CheckSerial.ToString();
                sanadradModelModel.GSubDetailID = ChkpEbtal.GParSubDetailId;
                sanadradModelModel.GSubDetailID5 = ChkpEbtal.GParSubDetailId5;
                sanadradModelModel.GSubDetailID6 = ChkpEbtal.GParSubDetailId6;
                sanadradModelModel.GCurrencyTypeID = Guid.Empty;
                sanadradModelModel.CurrencyPrice = decimal.Zero;
                sanadradModelModel.CurrencyRate = decimal.Zero;
                ChkpEbtal.SanadM.lstSanadrad.Add(sanadradModelModel);

                // On Artina systems the credit check runs with FromDarFirst before the voucher is
                // written. Any exception it raises also undoes the cancellation and any new
                // subdetail.
                if (AHelper.SystemType == DORSANEX.CommonLibrary.Aplus.Artina)
                    SanadData.CheckCredSanad(ChkpEbtal.SanadM, (byte)FormConstant.SanadRadif.FromDarFirst, mySqlConnection, myTransaction, DatabaseName);

                SanadData.Insert(ChkpEbtal.SanadM, mySqlConnection, myTransaction, DatabaseName);

                myTransaction.Commit();
                // Cleared after Commit, so CloseConnection receives null rather than the finished
                // transaction.
                myTransaction = null;
                DorsanexConnectionManager.CloseConnection(mySqlConnection, myTransaction);
            }
            catch
            {
                // Undoes the cancellation, any created subdetail and any voucher write, then
                // rethrows the original exception.
                myTransaction.Rollback();
                myTransaction = null;
                DorsanexConnectionManager.CloseConnection(mySqlConnection, myTransaction);
                throw;
            }
            return InsetedObjId;
        }

        /// <summary>
        /// Runs EbtalChkp again with the edited model and ignores its return value. It keeps the
        /// stored voucher id and number, removes the old rows and rebuilds the balanced pair.
        /// Last-updated user and date go to the header and to any monthly subdetail it creates.
        /// </summary>
        public void Update(ChkpEbtalModel ChkpEbtal, Byte AccKind_Chkp, Byte AccKind_Person, string DatabaseName = "")
        {
            SqlConnection mySqlConnection = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction myTransaction = mySqlConnection.BeginTransaction();

            try
            {

                ChkpEbtalDAL.EbtalChkp(ChkpEbtal, mySqlConnection, myTransaction, DatabaseName);

                //------------------------
                // ایجاد سند حسابداری
                //------------------------
                SanadradData.DeleteBySanadID(ChkpEbtal.GSanadID, mySqlConnection, myTransaction, DatabaseName);
                // DeleteBySanadID just above removed every earlier row of this voucher.
                // SanadData.Insert therefore writes only the two rows rebuilt here, under the same
                // GSanadID and SanadNo.
                ChkpEbtal.SanadM.GSanadID = ChkpEbtal.GSanadID;
                ChkpEbtal.SanadM.SanadNo = ChkpEbtal.SanadNo;
                ChkpEbtal.SanadM.SanadDate = ChkpEbtal.EbtalDate;
                ChkpEbtal.SanadM.SanadDesc = ChkpEbtal.Description;
                ChkpEbtal.SanadM.OperKind = (byte)ChkpEbtal.OperKind;
                // GOperID comes from the model's GEbtalID, because the id EbtalChkp returns is not
                // kept in Update.
                ChkpEbtal.SanadM.GOperID = ChkpEbtal.GEbtalID;
                ChkpEbtal.SanadM.Status = "0";
                ChkpEbtal.SanadM.LastUpdatedBy = ChkpEbtal.LastUpdatedBy;
                ChkpEbtal.SanadM.LastUpdatedDate = ChkpEbtal.LastUpdatedDate;
                SanadradModel sanadradModelModel = new SanadradModel();
                sanadradModelModel.GSanadID = ChkpEbtal.SanadM.GSanadID; ;
                sanadradModelModel.Debit = decimal.Parse(ChkpEbtal.CheckPrice.ToString());
                sanadradModelModel.Credit = decimal.Zero;
                sanadradModelModel.GAccID = ChkpEbtal.GAccID;
                sanadradModelModel.AccKind = AccKind_Chkp;
                sanadradModelModel.SerialId = 0;
                sanadradModelModel.Description = "ابطال چک " + ChkpEbtal.CheckSerial.ToString();
                // Unlike Insert, GSubDetailID5 is not set here. It is assigned below by either the
                // monthly branch or its else branch.
                sanadradModelModel.GSubDetailID = ChkpEbtal.GAccSubDetailID4;

                //IdKesr گروه تفضیلی چک نقدی برای سند ماهیانه چک نقدی
                Guid GSubDetailIDKesr = Guid.Empty;
                // Same monthly rule and date split as Insert. For example, "1402/05/17" again maps
                // to code "140205".
                if (ChkpEbtal.PardakhtTypeCode < 3 && ChkpEbtal.YearMonth)
                {
                    Guid OrganizationIdDesDetail = SubDetailGroupDAL.SelectOrganDesYearMonth(mySqlConnection, myTransaction, DatabaseName);
                    string[] checkDate = ChkpEbtal.CheckDate.Split('/');
                    string subDetailCode = checkDate[0] + checkDate[1];
                    GSubDetailIDKesr = SubDetailGroupDAL.SelectByDetailID_SubDetailCode(OrganizationIdDesDetail, subDetailCode, mySqlConnection, myTransaction, DatabaseName);
                    if (GSubDetailIDKesr == Guid.Empty)
                    {
                        SubDetailGroupModel _subDetailGroup = new SubDetailGroupModel();
                        _subDetailGroup.GDetailID = OrganizationIdDesDetail;
                        _subDetailGroup.SubDetailName = checkDate[0] + BaseEntity.GetShamsiMothName(byte.Parse(checkDate[1].ToString()));
                        _subDetailGroup.Description = "";
                        _subDetailGroup.Status = "1";
                        _subDetailGroup.SubDetailCode = subDetailCode;
                        _subDetailGroup.CostKindID = 7;
                        _subDetailGroup.GCompanyID = ChkpEbtal.GCompanyID;
                        // A subdetail created during an edit is credited to LastUpdatedBy rather
                        // than CreatedBy.
                        GSubDetailIDKesr = new SubDetailGroupBLL().Insert(_subDetailGroup, ChkpEbtal.LastUpdatedBy, mySqlConnection, myTransaction, DatabaseName);

                    }
                    sanadradModelModel.GSubDetailID5 = GSubDetailIDKesr;
                }
                else
                    sanadradModelModel.GSubDetailID5 = ChkpEbtal.GAccSubDetailID5;

                // Set after the branch, so the sixth subdetail always comes from GAccSubDetailID6
                // whichever path was taken.
                sanadradModelModel.GSubDetailID6 = ChkpEbtal.GAccSubDetailID6;
                sanadradModelModel.GCurrencyTypeID = Guid.Empty;
                sanadradModelModel.CurrencyPrice = decimal.Zero;
                sanadradModelModel.CurrencyRate = decimal.Zero;
                ChkpEbtal.SanadM.lstSanadrad.Add(sanadradModelModel);

                sanadradModelModel = new SanadradModel();
                sanadradModelModel.GSanadID = ChkpEbtal.SanadM.GSanadID; ;
                sanadradModelModel.Debit = decimal.Zero;
                sanadradModelModel.Credit = decimal.Parse(ChkpEbtal.CheckPrice.ToString());
                sanadradModelModel.GAccID = ChkpEbtal.GParAccID;
                sanadradModelModel.AccKind = AccKind_Person;
                sanadradModelModel.SerialId = 0;
                sanadradModelModel.Description = "ابطال چک " + ChkpEbtal.CheckSerial.ToString();
                sanadradModelModel.GSubDetailID = ChkpEbtal.GParSubDetailId;
                sanadradModelModel.GSubDetailID5 = ChkpEbtal.GParSubDetailId5;
                sanadradModelModel.GSubDetailID6 = ChkpEbtal.GParSubDetailId6;
                sanadradModelModel.GCurrencyTypeID = Guid.Empty;
                sanadradModelModel.CurrencyPrice = decimal.Zero;
                sanadradModelModel.CurrencyRate = decimal.Zero;
                ChkpEbtal.SanadM.lstSanadrad.Add(sanadradModelModel);

                // Same Artina-only FromDarFirst check as Insert, run on the rebuilt header and
                // rows.
                if (AHelper.SystemType == DORSANEX.CommonLibrary.Aplus.Artina)
                    SanadData.CheckCredSanad(ChkpEbtal.SanadM, (byte)FormConstant.SanadRadif.FromDarFirst, mySqlConnection, myTransaction, DatabaseName);

                SanadData.Insert(ChkpEbtal.SanadM, mySqlConnection, myTransaction, DatabaseName);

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
        /// Checks the voucher (Artina only, by id and cancellation date with FromDarLast) and
        /// deletes the cancellation row. It then calls ReturnEbtalChkp with that same GEbtalID and
        /// finally deletes the voucher with GuCode.
        /// </summary>
        public void Delete(ChkpEbtalModel chkpebtalModel, Guid GuCode, string DatabaseName = "")
        {
            SqlConnection mySqlConnection = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction myTransaction = mySqlConnection.BeginTransaction();
            // All four steps share the transaction, so a failure in any of them leaves the
            // cancellation, the check and the voucher as they were.
            try
            {
                //------------------------
                // حذف سند
                //------------------------
                if (AHelper.SystemType == DORSANEX.CommonLibrary.Aplus.Artina)
                    SanadData.CheckCredSanad(chkpebtalModel.GSanadID, chkpebtalModel.EbtalDate, 
                        (byte)FormConstant.SanadRadif.FromDarLast, mySqlConnection, myTransaction, DatabaseName);
                // حذف ابطال
                ChkpEbtalDAL.Delete(chkpebtalModel.GEbtalID, mySqlConnection, myTransaction, DatabaseName);

                // برگشت چک
                CheckDetailDAL.ReturnEbtalChkp(chkpebtalModel.GEbtalID, mySqlConnection, myTransaction, DatabaseName);

                // حذف سند 
                SanadData.Delete(chkpebtalModel.GSanadID, GuCode, mySqlConnection, myTransaction, DatabaseName);


                myTransaction.Commit();
                // Cleared after Commit so CloseConnection receives null, as in Insert and Update.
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
        public List<ChkpEbtalModel> SelectAllFull(byte OperKind, string DatabaseName = "")
        {

            // Passes OperKind straight through as the filter, with null connection and
            // transaction, so the list is read outside any transaction.
            return ChkpEbtalDAL.SelectAll(OperKind, null, null, DatabaseName);
        }

        /// <summary>
        /// گرفتن با کلید 
        /// </summary>
        /// <returns>برگشت شیء با مشخصات داده شده</returns>
        public ChkpEbtalModel SelectNew(Guid GEbtalID, string DatabaseName = "")
        {

            // Looks up one cancellation by GEbtalID, again without a shared transaction.
            return ChkpEbtalDAL.Select(GEbtalID, null, null, DatabaseName);
        }
    }
}
