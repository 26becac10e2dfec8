using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using JalnovoAccData;
using JalnovoAccModel;
using System.ComponentModel;
using UserAccessDAL;
using Eval3;

namespace ZalnoNix
{
    [DataObjectAttribute()]
    public class Sanad
    {
        /// <summary>
        /// Builds and saves one currency revaluation voucher. Each account's foreign remainder,
        /// valued at its CurrencyRate, is compared with its booked local balance. The difference is
        /// posted to that account, and the net of all differences goes to GtasirAccID so the
        /// voucher balances. Returns the ID produced by Save.
        /// </summary>
        public System.Guid GenerateSanadTasirArz(CurrencyPriceModel mdl, System.Guid userCode, System.Guid GtasirArzAccID, List<AccountCodeModel> lstCodes, System.Guid GtasirAccID, string DatabaseName = ""/*0.4.0.7*/)
        {
            System.Guid GSanadID = new System.Guid();
            decimal Balance = 0;
            List<SanadradModel> lstData = new List<SanadradModel>();
            List<SanadradModel> lstSanadrad = new List<SanadradModel>();

            // In each row, Debit - Credit is the booked balance and CurrencyPrice * CurrencyRate
            // is what that remainder is now worth.
            lstData = SanadData.GetListRemainOfCurrency(mdl, lstCodes, DatabaseName: DatabaseName /*0.4.0.7*/);

            //ایجاد سند در سطح تفضیل
            foreach (SanadradModel sradM in lstData)
            {
                SanadradModel model = new SanadradModel();

                model.GAccID = sradM.GAccID;
                model.AccCode = sradM.AccCode;
                model.AccKind = sradM.AccKind;
                model.AccName = sradM.AccName;

                // Example: 100 units at rate 50 give 5000. A booked balance of 4200 makes the row
                // debit 800. A balance of 5300 makes it credit 300.
                decimal debitOrder = sradM.CurrencyPrice * sradM.CurrencyRate;
                decimal Balnce = sradM.Debit - sradM.Credit;

                // At most one side is non-zero. When the value already matches the balance, both
                // are 0 and the row still stays in the list.
                model.Debit = debitOrder - Balnce > 0 ? debitOrder - Balnce : 0;
                model.Credit = debitOrder - Balnce < 0 ? Balnce - debitOrder : 0;

                // Adjustment rows are plain local amounts, so the currency fields are cleared.
                model.CurrencyPrice = 0;
                model.CurrencyRate = 0;
                model.GCurrencyTypeID = new Guid();
                model.CurrencyTypeName = "";

                model.Description = "سند تسعير ارز";

                // Guid.Empty here, because the voucher ID only exists once Save has inserted the
                // header.
                model.GSanadID = new Guid();

                // Sub-detail keys are copied so the adjustment lands on the same sub-ledger as the
                // balance it corrects.
                model.GSubDetailID = sradM.GSubDetailID;
                model.GSubDetailID5 = sradM.GSubDetailID5;
                model.GSubDetailID6 = sradM.GSubDetailID6;

                lstSanadrad.Add(model);

                // Running net of debit minus credit over all adjustment rows.
                Balance += model.Debit - model.Credit;
            }

            // The counter row takes the opposite side. A net debit of 800 becomes a credit of 800
            // on GtasirAccID, bringing the voucher total to zero.
            if (Balance != 0)
            {
                SanadradModel tasirArzAccM = new SanadradModel();
                tasirArzAccM.GAccID = GtasirAccID;
                tasirArzAccM.AccCode = "";
                tasirArzAccM.AccKind = 0;
                tasirArzAccM.AccName = "";

                tasirArzAccM.Debit = Balance > 0 ? 0 : Math.Abs(Balance);
                tasirArzAccM.Credit = Balance < 0 ? 0 : Math.Abs(Balance);

                tasirArzAccM.CurrencyPrice = 0;
                tasirArzAccM.CurrencyRate = 0;
                // Unlike the account rows, the counter row keeps the currency being revalued.
                tasirArzAccM.GCurrencyTypeID = mdl.GCurrencyTypeID;
                tasirArzAccM.CurrencyTypeName = "";

                tasirArzAccM.Description = "سند تسعير ارز";

                tasirArzAccM.GSanadID = new Guid();

                tasirArzAccM.GSubDetailID = new Guid();
                tasirArzAccM.GSubDetailID5 = new Guid();
                tasirArzAccM.GSubDetailID6 = new Guid();

                lstSanadrad.Add(tasirArzAccM);
            }
            else if (lstSanadrad.All(r => r.Debit == 0 && r.Credit == 0))
            {
                // When every row is zero there is nothing to adjust. When the net is zero but some
                // rows are not, those rows already offset each other and are kept without a
                // counter row. Save still runs with an empty list, so a header without rows is
                // inserted.
                lstSanadrad.Clear();
            }

            //ایجاد سند در سطح کل
            SanadModel sanadM = new SanadModel();
            sanadM.GSanadID = new Guid();
            sanadM.SanadNo = "";

            sanadM.CreatedBy = userCode;
            // Stored as the string ToShamsi returns for the server's local time, not as a
            // DateTime.
            sanadM.CreatedDate = DORSANEX.CommonLibrary.AHelper.ToShamsi(DateTime.Now);
            sanadM.LastUpdatedBy = new Guid();
            sanadM.LastUpdatedDate = "";

            // Not approved yet, so the approver and approval date are empty.
            sanadM.OkBy = new Guid();
            sanadM.OkDate = "";

            sanadM.GOperID = new Guid();
            sanadM.SanadDate = mdl.EffectiveDate;
            sanadM.SanadDesc = "ثبت سند تسعير ارز تاريخ" + mdl.EffectiveDate;
            sanadM.Status = "0";
            sanadM.lstSanadrad = lstSanadrad;

            // The whole model, rows included, goes to a single insert inside Save's transaction.
            GSanadID = this.Save(sanadM, DatabaseName);

            return GSanadID;
        }
        //-------------------
        /// <summary>
        /// Insert Sanad
        /// </summary>
        /// <param name="sanad"></param>
        /// <returns>GSanadID</returns>
        public System.Guid Save(SanadModel sanad, string DatabaseName = ""/*0.4.0.7*/)
        {
            #region 0.4.0.7
            System.Guid result = System.Guid.Empty;
            System.Data.SqlClient.SqlConnection sqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            // Every call below must use this connection and transaction so that Commit or Rollback
            // covers it.
            System.Data.SqlClient.SqlTransaction sqlTran = sqlCon.BeginTransaction();
            #endregion
            try
            {
                // The model's GSanadID is overwritten with the ID the insert returns, so callers
                // holding the model see the new ID.
                sanad.GSanadID = SanadData.Insert(sanad, sqlCon, sqlTran, DatabaseName);
                result = sanad.GSanadID;
                #region 0.4.0.7
                sqlTran.Commit();
                // The reference is cleared before CloseConnection on both paths, so the finished
                // transaction is never passed to it.
                sqlTran = null;
                DorsanexConnectionManager.CloseConnection(sqlCon, sqlTran);
                #endregion
            }
            catch
            {
                #region 0.4.0.7
                // Any failure rolls back and rethrows, so nothing partial is committed.
                sqlTran.Rollback();
                sqlTran = null;
                DorsanexConnectionManager.CloseConnection(sqlCon, sqlTran);
                #endregion
                throw;
            }
            return result;
        }

        //-------------------

        /// <summary>
        /// Update Sanad
        /// </summary>
        /// <param name="sanad"></param>
        public void Update(SanadModel sanad, string DatabaseName = "")
        {
            System.Data.SqlClient.SqlConnection sqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            System.Data.SqlClient.SqlTransaction sqlTran = sqlCon.BeginTransaction();
            try
            {
                SanadData.Insert(sanad, sqlCon, sqlTran, DatabaseName);
                sqlTran.Commit();
                sqlTran = null;
                DorsanexConnectionManager.CloseConnection(sqlCon, sqlTran);
            }
            catch
            {
                sqlTran.Rollback();
                sqlTran = null;
                DorsanexConnectionManager.CloseConnection(sqlCon, sqlTran);
                throw;
            }
        }

        //-------------------

        /// <summary>
        /// دريافت آخرين شماره سند
        /// </summary>
        /// <param name="FinancialYear"></param>
        /// <returns></returns>
        public string MaxSanadNo(int FinancialYear, System.Guid gCompanyID, string DatabaseName = ""/*0.4.0.7*/)
        {
            try
            {
                return SanadData.MaxSanadNo(FinancialYear,gCompanyID, DatabaseName: DatabaseName);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// حذف يک سند
        /// </summary>
        /// <param name="SanadM"></param>
        public void Delete(SanadModel SanadM, System.Guid GuCode, string DatabaseName = ""/*0.4.0.7*/)
        {
            try
            {
                // Complete must run before the scope is disposed. If Delete throws, the scope ends
                // uncompleted and any enlisted work is rolled back.
                using (TransactionScope transactionScope = new TransactionScope())
                {
                    SanadData.Delete(SanadM.GSanadID, GuCode, DatabaseName: DatabaseName);
                    transactionScope.Complete();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Insert Sanad & Edgham
        /// </summary>
        /// <param name="Sanad"></param>
        public void InsertEdghamSanad(SanadModel Sanad, /*0.4.0.7*/List<SanadModel> lstSanads, string DatabaseName = ""/*0.4.0.7*/)
        {
            #region 0.4.0.7
            System.Data.SqlClient.SqlConnection sqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            System.Data.SqlClient.SqlTransaction sqlTran = sqlCon.BeginTransaction();
            #endregion
            try
            {
                // The merged voucher is inserted first because InsertEdgham receives it with the
                // new GSanadID set. Both calls share one transaction, so a failure in either keeps
                // neither.
                Sanad.GSanadID = SanadData.Insert(Sanad, sqlCon, sqlTran, DatabaseName);
                SanadData.InsertEdgham(Sanad, lstSanads, sqlCon, sqlTran, DatabaseName);

                #region 0.4.0.7
                sqlTran.Commit();
                sqlTran = null;
                DorsanexConnectionManager.CloseConnection(sqlCon, sqlTran);
                #endregion
            }
            catch
            {
                #region 0.4.0.7
                sqlTran.Rollback();
                sqlTran = null;
                DorsanexConnectionManager.CloseConnection(sqlCon, sqlTran);
                #endregion
                throw;
            }
        }

        /// <summary>
        /// Get Sanad with specific SanadID
        /// </summary>
        /// <param name="GSanadID"></param>
        /// <returns></returns>
        public SanadModel Select(Guid GSanadID, string DatabaseName = ""/*0.4.0.7*/)
        {
            return SanadData.Select(GSanadID, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// Get deleted Sanad with specific SanadID
        /// </summary>
        /// <param name="GSanadID"></param>
        /// <returns></returns>
        public SanadModel SelectDeleted(Guid GSanadID, string DatabaseName = ""/*0.4.0.7*/)
        {
            return SanadData.SelectDeleted(GSanadID, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// Update Sanad Status
        /// </summary>
        /// <param name="mdl"></param>
        /// <param name="status"></param>
        public void UpdateStatus(SanadModel mdl, string status, string DatabaseName = ""/*0.4.0.7*/)
        {
            SanadData.UpdateStatus(mdl, status, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// Get All Sanad with selected Financial Year
        /// </summary>
        /// <param name="FinancialYear"></param>
        /// <returns>List<SanadModel></returns>
        public List<SanadModel> SelectByDate(int FinancialYear, string DatabaseName = ""/*0.4.0.7*/)
        {
            return SanadData.SelectByDate(FinancialYear, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// Get All Sanad with list of selected SanadIDs
        /// </summary>
        /// <param name="strListGSanadID"></param>
        /// <returns></returns>
        public List<SanadModel> SelectByListSanadID(string strListGSanadID, string DatabaseName = ""/*0.4.0.7*/)
        {
            return SanadData.SelectByListSanadID(strListGSanadID, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// تاييد سند و متحول دار شدن اسناد
        /// </summary>
        /// <param name="SanadM">اطلاعات سند</param>
        public void OkSanad(SanadModel SanadM, string DatabaseName = ""/*0.4.0.7*/)
        {
            SanadData.OkSanad(SanadM, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// کاريس سالو
        /// </summary>
        /// <param name="FinancialYear"></param>
        /// <returns></returns>
        public System.Data.DataSet SelectbyFinancialYear(int FinancialYear, string DatabaseName = ""/*0.4.0.7*/)
        {
            return SanadData.SelectbyFinancialYear(FinancialYear, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// تعويض اسناد
        /// </summary>
        /// <param name="SanadNoFrom"> شماره سند مبدا</param>
        /// <param name="SanadNoTo"> شماره سند مقصد</param>
        /// <param name="SanadDate">تاريخ سند</param>
        /// <param name="FinancialYear">سال مالي سند</param>
        /// <returns></returns>
        public Boolean ReplaceSanad(string SanadNoFrom, string SanadNoTo, string SanadDate, int FinancialYear, string DatabaseName = ""/*0.4.0.7*/)
        {
            #region 0.4.0.7
            System.Data.SqlClient.SqlConnection sqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            System.Data.SqlClient.SqlTransaction sqlTran = sqlCon.BeginTransaction();
            #endregion
            // The three steps run in one transaction. SanadNoFrom is first parked on the
            // placeholder "******" so that number is out of the way while IncreaseSanadNo works
            // with both numbers. The parked voucher then takes SanadNoTo and SanadDate. The
            // placeholder must never be a real voucher number.
            try
            {
                //‫دو‬ شماره را موقتا عوض ميکنيم
                SanadData.UpdateSanadNo(SanadNoFrom, "******", FinancialYear, sqlCon, sqlTran, DatabaseName);
                SanadData.IncreaseSanadNo(SanadNoTo, SanadNoFrom, FinancialYear, sqlCon, sqlTran, DatabaseName);
                SanadData.UpdateSanadNo("******", SanadNoTo, FinancialYear, SanadDate, sqlCon, sqlTran, DatabaseName);

                #region 0.4.0.7
                //Commit Transaction
                sqlTran.Commit();
                sqlTran = null;
                DorsanexConnectionManager.CloseConnection(sqlCon, sqlTran);
                #endregion
            }
            catch
            {
                #region 0.4.0.7
                //RollBack Transaction
                sqlTran.Rollback();
                sqlTran = null;
                DorsanexConnectionManager.CloseConnection(sqlCon, sqlTran);
                #endregion
                throw;
            }
            // Always true; a failure shows up only as the rethrown exception.
            return true;
        }

        /// <summary>
        /// کاريس
        /// </summary>
        /// <param name="FinancialYear"></param>
        /// <returns></returns>
        public System.Collections.Generic.List<SanadModel> SelectbyFinancialYearList(int FinancialYear, string DatabaseName = ""/*0.4.0.7*/)
        {
            return SanadData.SelectbyFinancialYearList(FinancialYear, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// سند مجدد
        /// </summary>
        /// <param name="FromSanadNo"></param>
        /// <param name="Year"></param>
        public void ReSanadNo(string FromSanadNo, int Year, string DatabaseName = ""/*0.4.0.7*/)
        {
            SanadData.ReSanadNo(FromSanadNo, Year, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// گرفتن شماره سند بعدي
        /// </summary>
        /// <param name="lcNo"> اخرین شماره سند</param>
        /// <returns></returns>
        private string GetNextNo(string lcNo)
        {
            // Example: "000041" gives "000042". Non-numeric input throws. Results longer than six
            // digits are not cut, so "999999" gives "1000000".
            lcNo = System.Convert.ToString(int.Parse(lcNo) + 1);
            return lcNo.PadLeft(6, '0');
        }

        /// <summary>
        /// </summary>
        /// <param name="accYear"></param>
        public SanadCriteria GetCriteria(int accYear, string DatabaseName = ""/*0.4.0.7*/)
        {
            return SanadData.GetCriteria(accYear, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// </summary>
        /// <param name="sanadNo"></param>
        /// <param name="accYear"></param>
        /// <returns></returns>
        public SanadModel Exists(string sanadNo, int accYear, string DatabaseName = ""/*0.4.0.7*/)
        {
            return SanadData.Exists(sanadNo, accYear, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// </summary>
        /// <param name="fromSanadNo"></param>
        /// <param name="toSanadNo"></param>
        /// <param name="accYear"></param>
        public void UpdateSanadNo(string fromSanadNo, string toSanadNo, int accYear, string DatabaseName = ""/*0.4.0.7*/)
        {
            SanadData.UpdateSanadNo(fromSanadNo, toSanadNo, accYear, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// دريافت تمامي اسناد غير از اسناد حذف شده
        /// </summary>
        /// <param name="year">سال مالي</param>
        /// <param name="GuCode">كاربر جاري سيستم</param>
        public System.Collections.Generic.List<SanadModel> SelectAll(int year, Guid GuCode, string DatabaseName = ""/*0.4.0.7*/)
        {
            return SanadData.SelectAll(year, GuCode, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// دريافت تمامي هر دو نوع سند با نوع عمليات
        /// </summary>
        /// <param name="year">سال مالي</param>
        /// <param name="GuCode">كاربر جاري سيستم</param>
        public System.Collections.Generic.List<SanadModel> SelectAllWithOperKindName(int year, Guid GuCode, string DatabaseName = ""/*0.4.0.7*/)
        {
            return SanadData.SelectAllWithOperKindName(year, GuCode, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// دريافت تمامي اسناد حذف شده
        /// </summary>
        /// <param name="year">سال مالي</param>
        /// <param name="GuCode">كاربر جاري سيستم</param>
        public System.Collections.Generic.List<SanadModel> SelectAllDeleted(int year, Guid GuCode, string DatabaseName = ""/*0.4.0.7*/)
        {
            return SanadData.SelectAllDeleted(year, GuCode, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// دريافت تمامي اسناد غير از اسناد حذف شده بر اساس تاريخ اسناد و ترتيب همان اسناد
        /// </summary>
        /// <param name="year">سال مالي</param>
        /// <param name="fromDate">تاريخ دريافت از</param>
        /// <param name="toDate">تاريخ دريافت تا</param>
        /// <param name="GuCode">كاربر جاري سيستم</param>
        public System.Collections.Generic.List<SanadModel> SelectAllWithOperKindNameAndFasl(int year, string fromDate, string toDate, Guid GuCode, string DatabaseName = ""/*0.4.0.7*/)
        {
            return SanadData.SelectAllWithOperKindNameAndFasl(year, fromDate, toDate, GuCode, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// </summary>
        /// <param name="FinancialYear"></param>
        /// <returns></returns>
        public System.Object SelectbyFinancialYear_Status(int FinancialYear, string DatabaseName = ""/*0.4.0.7*/)
        {
            return SanadData.SelectbyFinancialYear_Status(FinancialYear, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// دريافت تمامي اسناد  در سال جاري جهت تجميع
        /// </summary>
        /// <param name="year">سال مالي</param>
        public System.Collections.Generic.List<SanadModel> SelectAllForTajmi(int year, string DatabaseName = ""/*0.4.0.7*/)
        {
            return SanadData.SelectAllForTajmi(year, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// دريافت تمامي اسناد2 در سال جاري جهت تجميع
        /// </summary>
        /// <param name="year">سال مالي</param>
        public System.Collections.Generic.List<SanadModel> SelectAllSanad2(int year, string DatabaseName = ""/*0.4.0.7*/)
        {
            return SanadData.SelectAllSanad2(year, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// ثبت سند در جدول سند2 جهت تجميع
        /// </summary>
        /// <param name="CurrentSanad">سند مورد نظر</param>
        public System.Guid Insert_Sanad2(SanadModel CurrentSanad, string DatabaseName = ""/*0.4.0.7*/)
        {
            return SanadData.Insert_Sanad2(CurrentSanad, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// تغيير شماره هاي اسناد2 از شماره سند تجميع مجدد
        /// </summary>
        /// <param name="lcNo">شماره آخرين سند تجمیع شده قبل از تجميع مجدد</param>
        /// <param name="Year">سال جاري</param>
        public void ReSanad2No(string lcNo, int Year, string DatabaseName = ""/*0.4.0.7*/)
        {
            // Numbering starts at lcNo itself, not after it. The first Sanad2 row gets lcNo and
            // each later row one more, in the order SelectAllSanad2 returns them. Example:
            // "000120" gives 000120, 000121, 000122.
            string lastNo = lcNo;            
            #region 0.4.0.7
            System.Data.SqlClient.SqlConnection sqlCon = null;
            System.Data.SqlClient.SqlTransaction sqlTran = null;
            #endregion
            try
            {
                List<SanadModel> lcr = new List<SanadModel>();
                lcr = SanadData.SelectAllSanad2(Year, sqlCon, sqlTran, DatabaseName);
                foreach (SanadModel sm in lcr)
                {
                    SanadData.ReSanad2No(sm.GSanadID, lastNo, sqlCon, sqlTran, DatabaseName);
                    // Parsed as Int64 and left-padded to six digits. A non-numeric lcNo throws
                    // only after the first row has already been sent to ReSanad2No.
                    lastNo = System.Convert.ToString(Int64.Parse(lastNo) + 1).PadLeft(6, '0');
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// محاسبه اسناد موقت
        /// </summary>
        /// <param name="FromDate">از تاریخ</param>
        /// <param name="ToDate">تا تاریخ</param>
        /// <param name="year">سال مالی جاری</param>
        /// <returns></returns>
        public System.Collections.Generic.List<SMTarazModel> Calculate_SMSodZian(string FromDate, string ToDate, int year, string DatabaseName = ""/*0.4.0.7*/)
        {
            #region 0.4.0.7
            // Each formula is evaluated twice. EndPrice comes from the period balances, FirstPrice
            // from the Avaldore balances. The transaction only groups these reads on one
            // connection.
            System.Data.SqlClient.SqlConnection sqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            System.Data.SqlClient.SqlTransaction sqlTran = sqlCon.BeginTransaction();
            #endregion
            try
            {
                // vl holds every account code. Any code still in a formula after the balance pass
                // is set to 0.
                List<AccountCodeView> vl = JalnovoAccData.AccountCodeData.SelectAllMoinCode(sqlCon, sqlTran, DatabaseName);
                List<SMTarazModel> lst = JalnovoAccData.SMData.SelectSZ(sqlCon, sqlTran, DatabaseName);
                // lst holds the formulas to evaluate; lstSanadkol holds per-account sums for
                // FromDate to ToDate in year.
                List<SMTarazModel> lstSanadkol = JalnovoAccData.SMData.SelectSmSodZian(FromDate, ToDate, year, sqlCon, sqlTran, DatabaseName);

                Eval3.Evaluator eval = new Eval3.Evaluator(Eval3.eParserSyntax.Normal);
                foreach (SMTarazModel m in lst)
                {
                    // References are inlined first so that only C-prefixed account terms and
                    // numbers remain. The expanded text is also written back to the returned
                    // models.
                    m.TFormulaEng = SolveFormula(m.TFormulaEng, sqlCon, sqlTran, DatabaseName);

                    string frm = m.TFormulaEng;
                    string frmfirst = m.TFormulaEng;
                    foreach (SMTarazModel snd in lstSanadkol)
                    {
                        if (frm.Contains(snd.AccCode))
                        {
                            // Only the absolute balance is used, so the sign is lost. Debit 500
                            // with credit 800 gives 300, exactly as debit 800 with credit 500
                            // does.
                            frm = frm.Replace("C" + snd.AccCode, Math.Abs((snd.Debit - snd.Credit)).ToString());
                            frmfirst = frmfirst.Replace("C" + snd.AccCode, Math.Abs((snd.DebitAvaldore - snd.CreditAvaldore)).ToString());
                        }
                    }
                    // This pass runs after the balance pass so that real values are substituted
                    // first. Any account left in the formula becomes 0, leaving the evaluator only
                    // numbers.
                    foreach (AccountCodeView AC in vl)
                    {
                        if (frm.Contains(AC.AccCode))
                        {
                            frm = frm.Replace("C" + AC.AccCode, "0");
                            frmfirst = frmfirst.Replace("C" + AC.AccCode, "0");
                        }
                    }
                    if (frm.Length > 0)
                    {
                        try
                        {
                            // -1 marks a formula the evaluator rejected or whose result did not
                            // parse as a decimal; an empty formula gives 0. Both ToString and
                            // decimal.Parse use the current culture.
                            m.EndPrice = decimal.Parse(eval.Parse(frm.ToString()).value.ToString(), System.Globalization.NumberStyles.Number);
                        }
                        catch
                        {
                            m.EndPrice = -1;
                        }
                    }
                    else m.EndPrice = 0;

                    if (frmfirst.Length > 0)
                    {
                        try
                        {
                            m.FirstPrice = decimal.Parse(eval.Parse(frmfirst.ToString()).value.ToString(), System.Globalization.NumberStyles.Number);
                        }
                        catch
                        {
                            m.FirstPrice = -1;
                        }
                    }
                    else m.FirstPrice = 0;
                }
                #region 0.4.0.7
                //Commit Transaction
                sqlTran.Commit();
                sqlTran = null;
                DorsanexConnectionManager.CloseConnection(sqlCon, sqlTran);
                #endregion
                return lst;
            }
            catch
            {
                #region 0.4.0.7
                //RollBack Transaction
                sqlTran.Rollback();
                sqlTran = null;
                DorsanexConnectionManager.CloseConnection(sqlCon, sqlTran);
                #endregion
                throw;
            }
        }

        /// <summary>
        /// Inlines referenced formulas until no SZ, TB, TD or TS text remains. Each operand not
        /// starting with C is looked up, and a hit replaces its code with its formula in
        /// parentheses. Example: "SZ1+C101", with SZ1 = "C201-C202", becomes "(C201-C202)+C101".
        /// </summary>
        private string SolveFormula(string EngFormula, System.Data.SqlClient.SqlConnection SqlCon, System.Data.SqlClient.SqlTransaction SqlTran, string DatabaseName)
        {
            string FF = EngFormula;
            while (FF.Contains("SZ") || FF.Contains("TB") || FF.Contains("TD") || FF.Contains("TS"))
            {
                string last = FF;
                // Operators become '+' and parentheses are dropped only to split out the operands;
                // FF itself keeps its operators.
                string[] ff = FF.Replace('-', '+').Replace('/', '+').Replace('*', '+').Replace("(", "").Replace(")", "").Split('+');
                foreach (string s in ff)
                {
                    if (!s.Trim().StartsWith("C"))
                    {
                        SMTarazModel eForm = JalnovoAccData.SMData.Select(s.Trim(), SqlCon, SqlTran, DatabaseName);
                        // Operands with no stored formula, such as plain numbers, are left as they
                        // are.
                        if (eForm.TCode != null && eForm.TFormulaEng != null)
                        {
                            FF = FF.Replace(eForm.TCode, "(" + eForm.TFormulaEng + ")");
                        }
                    }
                }
                // A pass that changes nothing ends the loop, so an unresolvable SZ, TB, TD or TS
                // code stops the expansion.
                if (FF == last)
                    break;
            }//-----end while همه اطلاعات همه حسابها اوردخور و جاري شد
            return FF;
        }

        /// <summary>
        /// دريافت مغايرت
        /// </summary>
        /// <param name="levelCode">سطح گزارش</param>
        /// <param name="FinancialYear">سال مالی</param>
        /// <param name="FDate">از تاریخ سند</param>
        /// <param name="TDate">تا تاریخ سند</param>
        /// <param name="GuCode">کاربر فعال سیستم</param>
        /// <param name="IsERP">مشخص می کند که ایا سند اختتامیه نمايش داده شود یا خیر</param>
        /// <param name="GFirstSanadID">شماره سند افتتاحیه که موازنه از ان شروع می شود</param>
        /// <param name="LenCode">طول کد تفصیلی</param>
        /// <param name="FirstPrice">مشخص می کند که مبالغ اخرین سال یا مبالغ سال مورد نظر نمایش داده شود</param>
        /// <param name="ShowZero">مانده صفر نمایش داده شوند یا خیر</param>
        /// <param name="GParentId">موازنه برای کدام شناسه گروه باشد</param>
        /// <param name="GDetailId">موازنه برای کدام شناسه حساب باشد</param>
        /// <returns></returns>
        public List<MorrorModel> SelectMoroor(
            int levelCode, int FinancialYear, string FDate, string TDate, Guid GuCode, bool IsERP, Guid GFirstSanadID, int LenCode,
            bool FirstPrice, bool ShowZero, Guid GParentId, Guid GDetailId,
            bool CloseTempSanad = true, bool CloseYearSanad = true)
        {            
            // The level picks the query. Below 4 uses GParentId, 4 to 6 uses GDetailId, and 7 and
            // up uses neither id.
            if (levelCode < 4)
                return SanadData.SelectAccMoroor(
                    levelCode, FinancialYear, FDate, TDate, GuCode, IsERP, GFirstSanadID, LenCode, FirstPrice, ShowZero,
                    GParentId, CloseTempSanad, CloseYearSanad);
            else if (levelCode < 7)
                return SanadData.SelectTafzilMoroor(
                    levelCode, FinancialYear, FDate, TDate, GuCode, IsERP, GFirstSanadID, LenCode, FirstPrice, ShowZero,
                    GDetailId, CloseTempSanad, CloseYearSanad);
            return SanadData.SelectArziMoroor(
                levelCode, FinancialYear, FDate, TDate, GuCode, IsERP, GFirstSanadID, LenCode, FirstPrice, ShowZero,
                CloseTempSanad, CloseYearSanad);
        }

        /// <summary>
        /// دريافت مغايرت طبقه بندی ريز
        /// </summary>
        /// <param name="levelCode">سطح گزارش</param>
        /// <param name="MainLevelCode"></param>
        /// <param name="GAccId"></param>
        /// <param name="FinancialYear">سال مالی</param>
        /// <param name="FDate">از تاریخ سند</param>
        /// <param name="TDate">تا تاریخ سند</param>
        /// <param name="GuCode">کاربر فعال سیستم</param>
        /// <param name="IsERP">مشخص می کند که ایا سند اختتامیه نمايش داده شود یا خیر</param>
        /// <param name="GFirstSanadID">شماره سند افتتاحیه که موازنه از ان شروع می شود</param>
        /// <param name="LenCode">طول کد تفصیلی</param>
        /// <param name="FirstPrice">مشخص می کند که مبالغ اخرین سال یا مبالغ سال مورد نظر نمایش داده شود</param>
        /// <param name="ShowZero">مانده صفر نمایش داده شوند یا خیر</param>
        /// <returns></returns>
        public List<MorrorModel> SelectMoroorRiz(
            int levelCode, int MainLevelCode, Guid GAccId, int FinancialYear, string FDate, string TDate, Guid GuCode, bool IsERP,
            Guid GFirstSanadID, int LenCode, bool FirstPrice, bool ShowZero, bool CloseTempSanad = true, bool CloseYearSanad = true)
        {
            // Same level ranges as SelectMoroor. The query for levels below 4 gets MainLevelCode
            // but not levelCode.
            if (levelCode < 4)
                return SanadData.SelectMoroorAccRiz(
                    MainLevelCode, GAccId, FinancialYear, FDate, TDate, GuCode, IsERP, GFirstSanadID, LenCode, FirstPrice, ShowZero,
                    CloseTempSanad, CloseYearSanad);
            else if (levelCode < 7)
                return SanadData.SelectMoroorTafzilRiz(
                    levelCode, MainLevelCode, GAccId, FinancialYear, FDate, TDate, GuCode, IsERP, GFirstSanadID, LenCode, FirstPrice, ShowZero,
                    CloseTempSanad, CloseYearSanad);

            return SanadData.SelectMoroorArziRiz(
                levelCode, MainLevelCode, GAccId, FinancialYear, FDate, TDate, GuCode, IsERP, GFirstSanadID, LenCode, FirstPrice, ShowZero,
                CloseTempSanad, CloseYearSanad);
        }
    }
}
