/*
 * Copies accounting data from a source database into a destination database that is given by
 * connection string. TransferBasicInfo copies reference data section by section, and each section
 * runs in its own transaction. TransferSanad copies the selected documents and then their rows.
 * TransferSanad_Operation copies the operation record behind each document according to its
 * OperKind. The private Transfer_* helpers load an operation from the source, push the cash,
 * account and cheque rows it uses through CheckExistAccountNo or CheckExistChkd, and then insert
 * the operation and its detail lists. CanSendBasicInfo looks for codes that carry different IDs in
 * the two databases.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JalnovoAccModel;
using JalnovoAccData;
using System.Transactions;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using DORSANEX.CommonLibrary;
using UserAccessDAL;
using UserAccessModel;

namespace ZalnoNix
{
    /// <summary>
    /// DataObjectAttribute lets design-time data source tools list this class as a source of data
    /// methods.
    /// </summary>
    [DataObject]
    public class TransferSanadBLL
    {
        public TransferSanadBLL()
        {
        }

        /// <summary>
        /// Reads companies through the caller-supplied connection string instead of DatabaseName
        /// alone, so the caller picks the server and database that are queried.
        /// </summary>
        public List<CompanyModel> SelectCompany(string sqlconectionString, int CompanyID, string DatabaseName = "")
        {
            return TransferSanadDAL.SelectCompany(sqlconectionString, CompanyID, null, null, DatabaseName);
        }

        /// <summary>
        /// Takes no DatabaseName. The connection string alone decides where the years are read.
        /// </summary>
        public List<YearModel> SelectYear(int CompanyID, string sqlconectionString)
        {
            return TransferSanadDAL.SelectYear(CompanyID, sqlconectionString);
        }

        /// <summary>
        /// اطلاعات پایه برای انتقال اسناد از دیتابیس مبدا به دیتابیس مقصد.
        /// </summary>
        /// <param name="DestinationSqlConnectionString">رشته اتصال مقصد</param>
        /// <param name="GuCode">آیدی تفصیل کاربر</param>
        public void TransferBasicInfo(Guid GuCode, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            #region CC.کل شناور

            // Each section reads its list from the source before it opens a scope, and writes
            // inside that scope. Because every section has its own TransactionScope, a failure in
            // a later section leaves the earlier sections committed, and the rethrow stops all the
            // sections after it.
            try
            {
                List<AccountCodeView> LstAccountCode = AccountCodeData.SelectAll(DatabaseName: DatabaseName);

                // The default constructor uses TransactionScopeOption.Required, so it joins an
                // ambient transaction if the caller already has one. Disposing the scope without
                // Complete rolls back the destination inserts.
                using (TransactionScope scope = new TransactionScope())
                {
                    AccountCodeData.InsertToOtherDB(LstAccountCode, DestinationSqlConnectionString);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }

            #endregion

            #region C1.گروه معین

            try
            {
                // This is the only section that also passes DatabaseName to its InsertToOtherDB
                // call.
                List<DetailGroupModel> LstDetailGroup = DetailGroupData.SelectAll(DatabaseName: DatabaseName);

                using (TransactionScope scope = new TransactionScope())
                {
                    DetailGroupData.InsertToOtherDB(LstDetailGroup, DestinationSqlConnectionString, DatabaseName: DatabaseName);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }


            #endregion

            #region C2.تفصیلی

            try
            {
                // GuCode narrows which sub-detail rows are read from the source. The destination
                // insert takes the whole list.
                List<SubDetailGroupModel> LstSubDetailGroup = SubDetailGroupDAL.SelectAll(GuCode, DatabaseName: DatabaseName);
                using (TransactionScope scope = new TransactionScope())
                {
                    SubDetailGroupDAL.InsertToOtherDB(LstSubDetailGroup, DestinationSqlConnectionString);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }


            #endregion

            #region CN.اشخاص

            try
            {
                // Customers are read with GuCode and the fixed arguments "3", 0 and 0 as written
                // here.
                List<TblCustomerModel> LstCustomer = TblCustomerDAL.SelectAll(GuCode, "3", 0, 0, DatabaseName: DatabaseName);
                using (TransactionScope scope = new TransactionScope())
                {
                    TblCustomerDAL.InsertToOtherDB(LstCustomer, DestinationSqlConnectionString);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }


            #endregion
            #region C2C1.تفصیلی و معین

            try
            {
                // This read takes no DatabaseName, and neither do the user and child-user reads
                // below, so the DatabaseName argument of this method does not decide which
                // database they read.
                List<Coding2DetailGroupModel> LstCoding2DetailGroup = AccountCodeData.SelectAllCoding2DetailGroup();

                using (TransactionScope scope = new TransactionScope())
                {
                    AccountCodeData.InsertToOtherDB_Coding2Detail(LstCoding2DetailGroup, DestinationSqlConnectionString);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }


            #endregion
            #region TUA_User.کاربران

            try
            {
                // Users are read through TUA_UserDAL but written through AccountCodeData, like the
                // child users below.
                List<TUA_UserModel> LstTUA_User = TUA_UserDAL.SelectAll();

                using (TransactionScope scope = new TransactionScope())
                {
                    AccountCodeData.InsertToOtherDB_TUA_User(LstTUA_User, DestinationSqlConnectionString);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }


            #endregion
            #region TUA_ChildUser.تفصیلی کاربر

            try
            {
                List<TUA_ChildUserModel> LstTUA_ChildUser = TUA_UserDAL.SelectAllChildUser();
                using (TransactionScope scope = new TransactionScope())
                {
                    AccountCodeData.InsertToOtherDB_TUA_ChildUser(LstTUA_ChildUser, DestinationSqlConnectionString);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }
            #endregion
        }

        /// <summary>
        /// ذخیره سانت در دیتابیس مقصد
        /// </summary>
        /// <param name="LstSanad">لیست سند های انتخاب شده برای انتقال</param>
        /// <param name="DestinationSqlConnectionString">رشته اتصال مقصد</param>
        public string TransferSanad(List<SanadModel> LstSanad, string DestinationSqlConnectionString)
        {
            // Builds a list of quoted GUIDs. For IDs a and b the loop gives ", 'a', 'b'", and
            // Substring(1) drops only the leading comma, leaving " 'a', 'b'" for the DAL.
            string strLstID = "";
            foreach (var item in LstSanad)
            {
                strLstID += ", '" + item.GSanadID.ToString() + "'";
            }
            // An empty input list returns the zero-count message at once, without touching either
            // database.
            if (strLstID == string.Empty)
                return "تعداد 0 سند انتقال داده شد.";
            strLstID = strLstID.Substring(1);

            #region TransferSanad

            try
            {
                // The source documents are read before the scope below is opened, so this read is
                // outside the transaction that wraps the destination insert.
                List<SanadModel> LstSanadSrc = SanadData.SelectAllByListID(strLstID);

                // Sets an explicit 15-minute timeout in place of the default, so a large batch is
                // not aborted by the scope timer while it inserts.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new TimeSpan(0, 15, 0)))
                {
                    // strLstID is replaced by the string that InsertToOtherDB returns. The row
                    // transfer and the final count work only on that returned list, not on the
                    // caller's selection.
                    strLstID = SanadData.InsertToOtherDB(LstSanadSrc, DestinationSqlConnectionString);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }

            #endregion


            #region TransferSanadRadif

            // An empty returned list ends the method with a message. No rows are copied, and the
            // documents from the previous step stay committed.
            if (strLstID == "")
                return "اسناد انتخاب شده در مقصد موجود بودند.";

            try
            {
                // Document rows are read from the source by the returned list. They are written in
                // a second, separate scope, so a failure here does not undo the documents already
                // inserted.
                List<SanadradModel> LstSanadRadif = SanadradData.SelectAllByListID(strLstID);

                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new TimeSpan(0, 15, 0)))
                {
                    SanadradData.InsertToOtherDB(LstSanadRadif, DestinationSqlConnectionString);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }

            #endregion

            // Counts the documents as commas plus one. For " 'a', 'b', 'c'" there are two commas,
            // so the message reports 3. This relies on the returned list being comma-separated.
            return "تعداد " + (strLstID.Where(c => c == ',').Count() + 1) + " سند انتقال داده شد.";
        }

        /// <summary>
        /// Handles the documents one by one and opens no TransactionScope of its own. An exception
        /// from any helper stops the loop at that document.
        /// </summary>
        public void TransferSanad_Operation(List<SanadModel> LstSanad, string DestinationSqlConnectionString)
        {
            foreach (var item in LstSanad)
            {
                // For each handled kind, the Transfer_* helper runs first and
                // UpdateOperKindInOtherDB runs after it. A helper that finds no source record
                // returns quietly, and the OperKind update still runs. Values with no case label
                // match nothing, and the document is skipped.
                switch (item.OperKind)
                {
                    case 100: // دریافت
                        Transfer_Daryaft(item, DestinationSqlConnectionString);
                        SanadData.UpdateOperKindInOtherDB(item, DestinationSqlConnectionString);
                        break;

                    case 101: // پرداخت
                        Transfer_Pardakht(item, DestinationSqlConnectionString);
                        SanadData.UpdateOperKindInOtherDB(item, DestinationSqlConnectionString);
                        break;

                    case 102: // تنخواه
                        Transfer_Tankhah(item, DestinationSqlConnectionString);
                        SanadData.UpdateOperKindInOtherDB(item, DestinationSqlConnectionString);
                        break;

                    case 103: // چک پاس
                        Transfer_ChkpPass(item, DestinationSqlConnectionString);
                        SanadData.UpdateOperKindInOtherDB(item, DestinationSqlConnectionString);
                        break;

                    case 104: // چک ابطال
                        Transfer_ChkpEbtal(item, DestinationSqlConnectionString);
                        SanadData.UpdateOperKindInOtherDB(item, DestinationSqlConnectionString);
                        break;

                    case 119: // تسویه
                        break;

                    // The OperationKind cases are cast to byte so they can sit in the same switch
                    // as the numeric labels. They follow the same helper-then-update pattern.
                    case (byte)OperationKind.واگذاری_چک:
                        Transfer_Vagozari(item, DestinationSqlConnectionString);
                        SanadData.UpdateOperKindInOtherDB(item, DestinationSqlConnectionString);
                        break;

                    case (byte)OperationKind.پاس_چکدهنده:
                        Transfer_ChkdNaghd(item, DestinationSqlConnectionString);
                        SanadData.UpdateOperKindInOtherDB(item, DestinationSqlConnectionString);
                        break;

                    case (byte)OperationKind.وصول_چک:
                        Transfer_Vosool(item, DestinationSqlConnectionString);
                        SanadData.UpdateOperKindInOtherDB(item, DestinationSqlConnectionString);
                        break;

                    #region موجودی انبار ها

                    // Every case from here to the end of the switch only breaks, as the 119 case
                    // does. Those documents get neither an operation copy nor an OperKind update
                    // in the destination.
                    case 124: // موجودی انبار - ورود جانبی
                        break;

                    case 125: // موجودی انبار - خروج جانبی
                        break;

                    case 126: // برگشت موجودی پروژه کشاورزی
                        break;

                    case 127: // برگشت موجودی کارخانه
                        break;

                    case 128: // برگشت موجودی کارگاه
                        break;

                    #endregion

                    #region حقوق و مزایای پرسنل

                    case 107: // صدور فیش حقوق پرسنل
                        break;

                    case 111:// پرداخت فیش حقوق پرسنل
                        break;

                    #endregion
                    #region دارایی های ثابت

                    case 130: // کاهش ارزش دارایی های متمرکز
                        break;

                    case 131: // خرید دارایی متمرکز
                        break;

                    case 132: // تحویل خرید دارایی متمرکز
                        break;

                    case 133: // کاهش ارزش دارایی متمرکز ویرایش در انتقال
                        break;

                    case 134: // خرید دارایی متمرکز ویرایش در انتقال
                        break;

                    case 135: // تحویل خرید دارایی متمرکز ویرایش در انتقال
                        break;

                    case 136: // بازگشت خرید دارایی متمرکز 
                        break;

                    case 137: // بازگشت خرید دارایی متمرکز 
                        break;

                    case 138: // خرید دارایی غیر متمرکز 
                        break;

                    case 139: // خرید دارایی غیر متمرکز 
                        break;

                    case 140: // خرید دارایی غیر متمرکز 
                        break;

                    case 141: // خرید دارایی غیرمتمرکز 
                        break;

                    case 142: // خرید دارایی غیر متمرکز 
                        break;

                    case 145: // خرید دارایی غیر متمرکز 
                        break;

                    case 150: // کسر هزینه های جانبی استاندارد دارایی های ثابت
                        break;

                    case 151: // کسر هزینه های جانبی استاندارد دارایی های ثابت
                        break;

                    case 155: // ارزیابی مجدد دارایی ها
                        break;

                    #endregion
                    #region خرید خدمات

                    case 160: // هزینه خدمات پس از تایید تسویه فاکتور خرید خدمات - در حال تسویه
                        break;

                    case 161: // هزینه خدمات پس از تایید تسویه فاکتور خرید خدمات - تسویه نهایی
                        break;

                    case 162: // هزینه خدمات پس از تایید تسویه فاکتور خرید خدمات - بدهکار شرکت
                        break;

                    case 163: // هزینه خدمات پس از تایید تسویه فاکتور خرید خدمات - طلبکار شرکت
                        break;

                    #endregion
                    #region مصرف داخلی

                    case 171: // معکوس حواله های مصرف داخلى
                        break;

                    case 172: // معکوس حواله مصرف توليد
                        break;

                    case 173: // معکوس حواله هاى موجودى پروژه کشاورزی
                        break;

                    case 174: // معکوس حواله های مصرف دامی
                        break;

                    #endregion
                    #region مزارع

                    case 200: // وصول منابع پروژه کشاورزی
                        break;

                    #endregion
                    #region دامپروري صنعتی و کشتارگاهی

                    case 210: // وصول منابع پروژه دامی
                        break;

                    #endregion
                    #region خودرو

                    case 250: // صدور سند استاندارد سند خودرو
                        break;

                    case 251: // صدور سند خودرو بین 2 فروشگاه
                        break;

                    case 252: // صدور سند فروش خودرو
                        break;

                    #endregion
                }
            }
        }

        #region Transfer_Daryaft

        /// <summary>
        /// دریافت
        /// </summary>
        private void Transfer_Daryaft(SanadModel SanadMdl, string DestinationSqlConnectionString)
        {
            // The model is built with only its key, because DaryaftBLL.Select takes a model. Its
            // result replaces the model, and null means the source holds no matching record.
            DaryaftModel DaryaftMdl = new DaryaftModel();
            DaryaftMdl.GDaryaftID = SanadMdl.GOperID;

            DaryaftMdl = new DaryaftBLL().Select(DaryaftMdl);

            // Returning early skips all the inserts. The caller still updates OperKind for this
            // document.
            if (DaryaftMdl == null)
                return;

            List<AccountNoModel> lstAccountNoMdl = new List<AccountNoModel>();
            // The bank and cash look-ups add a row only when found. A missing one leaves its list
            // empty, so InsertInOtherDB always gets a list and never null.
            AccountNoModel AccountNoMdl = AccountNoDAL.Select(DaryaftMdl.GBankID);
            if (AccountNoMdl != null)
                lstAccountNoMdl.Add(AccountNoMdl);

            List<CashModel> lstCashMdl = new List<CashModel>();
            CashModel CashMdl = CashDAL.Select(DaryaftMdl.GCashID);
            if (CashMdl != null)
                lstCashMdl.Add(CashMdl);

            #region Check Exist

            // The cheques in lstChkd, with their cash rows, are pushed to the destination before
            // any Daryaft row is written.
            CheckExistChkd(DaryaftMdl.lstChkd, DestinationSqlConnectionString);

            #endregion

            #region ذخیره

            // The cash and account rows named by GCashID and GBankID go in first, then the Daryaft
            // record, then its detail and deduction lists.
            CashDAL.InsertInOtherDB(lstCashMdl, DestinationSqlConnectionString);
            AccountNoDAL.InsertInOtherDB(lstAccountNoMdl, DestinationSqlConnectionString);
            DaryaftDAL.InsertInOtherDB(DaryaftMdl, DestinationSqlConnectionString);
            DaryaftDetailDAL.InsertInOtherDB(DaryaftMdl.lstDaryaftDetail, DestinationSqlConnectionString);
            KasrDetailDAL.InsertInOtherDB(DaryaftMdl.lstKasrDetail, DestinationSqlConnectionString);

            #endregion
        }

        #endregion
        #region Transfer_Tankhah

        /// <summary>
        /// تنخواه
        /// </summary>
        private void Transfer_Tankhah(SanadModel SanadMdl, string DestinationSqlConnectionString)
        {
            // Uses the same key-only model pattern as Transfer_Daryaft. Select returns the loaded
            // record, or null when none exists.
            TankhahCostModel TankhahCostMdl = new TankhahCostModel();
            TankhahCostMdl.GTankhahCostID = SanadMdl.GOperID;
            TankhahCostMdl = new TankhahCostBLL().Select(TankhahCostMdl);

            if (TankhahCostMdl == null)
                return;

            // The parent TanKhah record is found through the cost record's GTankhahID.
            TanKhahModel TanKhahMdl = TanKhahDAL.Select(TankhahCostMdl.GTankhahID);

            #region ذخیره

            // The parent TanKhah record is inserted before the cost record that references it, and
            // the cost details are inserted last.
            TanKhahDAL.InsertInOtherDB(TanKhahMdl, DestinationSqlConnectionString);
            TankhahCostDAL.InsertInOtherDB(TankhahCostMdl, DestinationSqlConnectionString);
            TankhahCostDetailDAL.InsertInOtherDB(TankhahCostMdl.lstTankhahCostDetail, DestinationSqlConnectionString);

            #endregion
        }

        #endregion

        #region Transfer_ChkdNaghd

        /// <summary>
        /// پاس چکدهنده
        /// </summary>
        private void Transfer_ChkdNaghd(SanadModel SanadMdl, string DestinationSqlConnectionString)
        {
            // GOperID is used as the TransChkdMaster ID for the master read, the PassChkd read and
            // the cheque read.
            TransChkdMasterModel TransChkdMasterMdl = TransChkdMasterDAL.Select(SanadMdl.GOperID);

            if (TransChkdMasterMdl == null)
                return;

            PassChkdModel PassChkdMdl = PassChkdDAL.SelectByTransChkdMasterId(SanadMdl.GOperID);
            // Only the cheques under this master that are tagged with the pass kind are loaded.
            List<ChkdModel> lstChkd = ChkdDAL.SelectAllByTransChkdMasterId(SanadMdl.GOperID, (byte)OperationKind.پاس_چکدهنده);

            #region Check Exist

            // The cheques and their cash rows are copied before the master that lists them.
            CheckExistChkd(lstChkd, DestinationSqlConnectionString);

            #endregion

            #region ذخیره

            TransChkdMasterDAL.InsertInOtherDB(TransChkdMasterMdl, DestinationSqlConnectionString);
            // The cheque transfer receives the master model together with the cheque list.
            TransChkdDAL.InsertInOtherDB(lstChkd, TransChkdMasterMdl, DestinationSqlConnectionString);
            PassChkdDAL.InsertInOtherDB(PassChkdMdl, DestinationSqlConnectionString);

            #endregion
        }

        #endregion

        #region Transfer_Vagozari

        /// <summary>
        /// واگذاری چک
        /// </summary>
        private void Transfer_Vagozari(SanadModel SanadMdl, string DestinationSqlConnectionString)
        {
            // Follows Transfer_ChkdNaghd, but filters the cheques by the assignment kind and also
            // copies the bank account that the master names in GBankId.
            TransChkdMasterModel TransChkdMasterMdl = TransChkdMasterDAL.Select(SanadMdl.GOperID);

            if (TransChkdMasterMdl == null)
                return;

            List<ChkdModel> lstChkd = ChkdDAL.SelectAllByTransChkdMasterId(SanadMdl.GOperID, (byte)OperationKind.واگذاری_چک);

            List<AccountNoModel> lstAccountNoMdl = new List<AccountNoModel>();
            AccountNoModel AccountNoMdl = AccountNoDAL.Select(TransChkdMasterMdl.GBankId);
            lstAccountNoMdl.Add(AccountNoMdl);

            #region Check Exist

            CheckExistChkd(lstChkd, DestinationSqlConnectionString);

            #endregion

            #region ذخیره

            // The account row is inserted before the master that references it, and the master
            // before its cheque links.
            AccountNoDAL.InsertInOtherDB(lstAccountNoMdl, DestinationSqlConnectionString);
            TransChkdMasterDAL.InsertInOtherDB(TransChkdMasterMdl, DestinationSqlConnectionString);
            TransChkdDAL.InsertInOtherDB(lstChkd, TransChkdMasterMdl, DestinationSqlConnectionString);

            #endregion
        }

        #endregion

        #region Transfer_Vosool

        /// <summary>
        /// وصول چک
        /// </summary>
        private void Transfer_Vosool(SanadModel SanadMdl, string DestinationSqlConnectionString)
        {
            // Loads the master and its cheques the same way as the other TransChkd transfers,
            // filtered by the collection kind.
            TransChkdMasterModel TransChkdMasterMdl = TransChkdMasterDAL.Select(SanadMdl.GOperID);

            if (TransChkdMasterMdl == null)
                return;

            List<ChkdModel> lstChkd = ChkdDAL.SelectAllByTransChkdMasterId(SanadMdl.GOperID, (byte)OperationKind.وصول_چک);

            List<AccountNoModel> lstAccountNoMdl = new List<AccountNoModel>();
            // Only cheques whose GAccountId is not Guid.Empty add their AccountNo model. With no
            // such cheques, an empty list is sent.
            foreach (var item in lstChkd)
            {
                if (item.GAccountId != Guid.Empty)
                    lstAccountNoMdl.Add(item.AccountNo);
            }

            #region Check Exist

            CheckExistChkd(lstChkd, DestinationSqlConnectionString);

            #endregion

            #region ذخیره

            AccountNoDAL.InsertInOtherDB(lstAccountNoMdl, DestinationSqlConnectionString);
            TransChkdMasterDAL.InsertInOtherDB(TransChkdMasterMdl, DestinationSqlConnectionString);
            TransChkdDAL.InsertInOtherDB(lstChkd, TransChkdMasterMdl, DestinationSqlConnectionString);

            #endregion
        }

        #endregion

        #region Transfer_ChkpEbtal

        /// <summary>
        /// ابطال چک
        /// </summary>
        private void Transfer_ChkpEbtal(SanadModel SanadMdl, string DestinationSqlConnectionString)
        {
            // The Ebtal record is read by GOperID, and a null result skips the transfer.
            ChkpEbtalModel ChkpEbtalMdl = ChkpEbtalDAL.Select(SanadMdl.GOperID);
            
            if (ChkpEbtalMdl == null)
                return;

            // Wraps the record's GSanadID as the GSerialId of a one-item list, so
            // CheckExistAccountNo copies the account, cheque-book and check-detail rows for that
            // ID.
            List<CheckDetailModel> LstChkp = new List<CheckDetailModel>()
            {
                new CheckDetailModel() { GSerialId = ChkpEbtalMdl.GSanadID }
            };

            #region Check Exist

            CheckExistAccountNo(LstChkp, DestinationSqlConnectionString);

            #endregion

            #region ذخیره

            ChkpEbtalDAL.InsertInOtherDB(ChkpEbtalMdl, DestinationSqlConnectionString);

            #endregion
        }

        #endregion
        #region Transfer_ChkpPass

        /// <summary>
        /// پاس چک
        /// </summary>
        private void Transfer_ChkpPass(SanadModel SanadMdl, string DestinationSqlConnectionString)
        {
            // Only the ChkpPass record itself is inserted below. Its check details reach the
            // destination through CheckExistAccountNo.
            ChkpPassModel ChkpPassMdl = ChkpPassDAL.Select(SanadMdl.GOperID);

            if (ChkpPassMdl == null)
                return;

            // Check details are found by the pass record's GPassID, not by GOperID.
            List<CheckDetailModel> LstChkp = CheckDetailDAL.SelectByPassID(ChkpPassMdl.GPassID);

            #region Check Exist

            CheckExistAccountNo(LstChkp, DestinationSqlConnectionString);

            #endregion

            #region ذخیره

            ChkpPassDAL.InsertInOtherDB(ChkpPassMdl, DestinationSqlConnectionString);

            #endregion
        }

        #endregion

        #region Transfer_Pardakht

        /// <summary>
        /// پرداخت
        /// </summary>
        private void Transfer_Pardakht(SanadModel SanadMdl, string DestinationSqlConnectionString)
        {
            // Follows Transfer_Daryaft, and also pushes the check-detail rows of lstCheckDetail
            // besides the received cheques of lstChkd.
            PardakhtModel PardakhtMdl = new PardakhtModel();
            PardakhtMdl.GPardakhtID = SanadMdl.GOperID;
            PardakhtMdl = new PardakhtBLL().Select(PardakhtMdl);

            if (PardakhtMdl == null)
                return;

            List<AccountNoModel> lstAccountNoMdl = new List<AccountNoModel>();
            AccountNoModel AccountNoMdl = AccountNoDAL.Select(PardakhtMdl.GBankID);
            if (AccountNoMdl != null)
                lstAccountNoMdl.Add(AccountNoMdl);

            List<CashModel> lstCashMdl = new List<CashModel>();
            CashModel CashMdl = CashDAL.Select(PardakhtMdl.GCashID);
            if (CashMdl != null)
                lstCashMdl.Add(CashMdl);

            #region Check Exist

            // Both check lists are pushed before any Pardakht row, so the rows they relate to are
            // already present when the payment and its details are inserted.
            CheckExistAccountNo(PardakhtMdl.lstCheckDetail, DestinationSqlConnectionString);
            CheckExistChkd(PardakhtMdl.lstChkd, DestinationSqlConnectionString);

            #endregion

            #region ذخیره

            // Cash and account come first, then the Pardakht record, then its detail and deduction
            // lists, in the same order as Transfer_Daryaft.
            CashDAL.InsertInOtherDB(lstCashMdl, DestinationSqlConnectionString);
            AccountNoDAL.InsertInOtherDB(lstAccountNoMdl, DestinationSqlConnectionString);
            PardakhtDAL.InsertInOtherDB(PardakhtMdl, DestinationSqlConnectionString);
            PardakhtDetailDAL.InsertInOtherDB(PardakhtMdl.lstPardakhtDetail, DestinationSqlConnectionString);
            KasrDetailDAL.InsertInOtherDB(PardakhtMdl.lstKasrDetail, DestinationSqlConnectionString);

            #endregion
        }

        #endregion


        #region Private Function

        /// <summary>
        /// تست می کند که حساب های چک ارسالی به مقصد وجود دارند یا خیر .
        /// در صورتی که موجود نباشد آن را ثبت می کنیم.
        /// </summary>
        /// <param name="LstChkp"></param>
        /// <param name="DestinationSqlConnectionString"></param>
        private void CheckExistAccountNo(List<CheckDetailModel> LstChkp, string DestinationSqlConnectionString)
        {
            // Builds the same quoted list as TransferSanad, here from GSerialId. For serials x and
            // y, the DAL receives " 'x', 'y'".
            string strLstId = "";
            foreach (var item in LstChkp)
            {
                strLstId += ", '" + item.GSerialId.ToString() + "'";
            }
            // An empty list makes no reads and no inserts.
            if (strLstId == string.Empty)
                return;

            strLstId = strLstId.Substring(1);

            // All three reads use the same ID list, so the accounts, cheque books and check
            // details all belong to the same checks.
            List<AccountNoModel> LstAccountNoMdl = AccountNoDAL.SelectAllByChkps(strLstId);

            List<DastehCheckModel> LstDastehCheckMdl = DastehCheckDAL.SelectAllByChkps(strLstId);

            List<CheckDetailModel> LstCheckDetailMdl = CheckDetailDAL.SelectAllByChkps(strLstId);

            // Accounts are inserted first, then cheque books, then check details.
            AccountNoDAL.InsertInOtherDB(LstAccountNoMdl, DestinationSqlConnectionString);
            DastehCheckDAL.InsertInOtherDB(LstDastehCheckMdl, DestinationSqlConnectionString);
            CheckDetailDAL.InsertInOtherDB(LstCheckDetailMdl, DestinationSqlConnectionString);
        }

        /// <summary>
        /// Builds the quoted list from GChkdID, then copies the cash rows followed by the cheque
        /// rows found by that list. An empty list does nothing.
        /// </summary>
        private void CheckExistChkd(List<ChkdModel> LstChkd, string DestinationSqlConnectionString)
        {
            string strLstId = "";
            foreach (var item in LstChkd)
            {
                strLstId += ", '" + item.GChkdID.ToString() + "'";
            }
            if (strLstId == string.Empty)
                return;

            strLstId = strLstId.Substring(1);

            // The cheque rows are read again from the source by ID, instead of using the models
            // that were passed in, so the destination gets the current source rows.
            List<CashModel> LstCashMdl = CashDAL.SelectAllByChkds(strLstId);

            List<ChkdModel> LstChkdMdl = ChkdDAL.SelectAllByChkds(strLstId);

            CashDAL.InsertInOtherDB(LstCashMdl, DestinationSqlConnectionString);
            ChkdDAL.InsertInOtherDB(LstChkdMdl, DestinationSqlConnectionString);
        }

        #endregion

        /// <summary>
        /// Returns a list whose first entry holds column captions, so the result always has at
        /// least one element. A check that finds no clash returns just that entry.
        /// </summary>
        public List<ErrorEntity> CanSendBasicInfo(Guid GuCode, string DstSqlCnnStr)
        {
            List<ErrorEntity> ReturnValue = new List<ErrorEntity>() { 
                new ErrorEntity() { ECode = "کد حساب", EName = "نوع کد", EDesc="شرح خطا" }
            };

            #region CC.کل شناور

            // The destination is read through a new SqlConnection built from DstSqlCnnStr, and the
            // source through the parameterless overload. The nested loops compare every pair. For
            // example, destination code 1101 with ID A and source code 1101 with ID B add one
            // entry with ECode 1101. A destination code that matches under two different source
            // IDs adds two entries.
            List<AccountCodeView> DescLstAccountCode = AccountCodeData.SelectAll(new SqlConnection(DstSqlCnnStr));
            List<AccountCodeView> SrcLstAccountCode = AccountCodeData.SelectAll();


            foreach (var item in DescLstAccountCode)
            {
                foreach (var item2 in SrcLstAccountCode)
                if (item.AccCode == item2.AccCode && item.GAccID != item2.GAccID)
                    ReturnValue.Add(new ErrorEntity() { 
                        ECode = item.AccCode, EName="کدینگ حسابداری"  , EDesc="در دیتابیس مقصد این کد با آیدی دیگری وجود دارد. و خطای کد تکراری مشاهده میشود."
                    });
            }
            #endregion

            #region C2.تفصیلی

            // Sub-detail codes are compared the same way, with both sides filtered by GuCode.
            List<SubDetailGroupModel> DescLstSubDetailGroup = SubDetailGroupDAL.SelectAll(GuCode, new SqlConnection(DstSqlCnnStr));
            List<SubDetailGroupModel> SrcLstSubDetailGroup = SubDetailGroupDAL.SelectAll(GuCode);

            foreach (var item in DescLstSubDetailGroup)
            {
                foreach (var item2 in SrcLstSubDetailGroup)
                    if (item.SubDetailCode == item2.SubDetailCode && item.GSubDetailID != item2.GSubDetailID)
                        ReturnValue.Add(new ErrorEntity()
                        {
                            ECode = item.SubDetailCode,
                            EName = "تفصیلی",
                            EDesc = "در دیتابیس مقصد این کد با آیدی دیگری وجود دارد. و خطای کد تکراری مشاهده میشود."
                        });
            }

            #endregion

            // Only account codes and sub-detail codes are checked. The detail groups, customers
            // and users that TransferBasicInfo also copies are not compared.
            return ReturnValue;
        }
    }
}
