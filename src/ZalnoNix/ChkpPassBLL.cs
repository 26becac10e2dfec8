/*
 * Records the collection of a batch of checks as one unit: a pass row, a status change for each
 * check, and an accounting voucher with two lines per check, all written on one connection inside
 * one SqlTransaction. Insert and Update follow the same steps. They save the pass header, mark
 * each check with the pass, and build a debit line on the check's account and a credit line on the
 * bank or alternative account. Then they run the credit check when the system type is standard and
 * insert the voucher. Delete removes the pass and its voucher in the same way, and Select reads
 * the pass, its checks and its voucher. On any failure the write methods roll back and rethrow.
 */
#region USE

using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Transactions;
using JalnovoAccData;
using JalnovoAccModel;
using DORSANEX.CommonLibrary;

#endregion

//Namespace
namespace ZalnoNix
{
    /// <summary>
    /// The class has no fields, so one instance can serve any number of calls.
    /// </summary>
    [DataObject]
    public class ChkpPassBLL
    {
        public ChkpPassBLL()
        {
        }

        #region C

        /// <summary>
        /// Returns the id produced by ChkpPassDAL.Insert, only after commit; on failure the
        /// exception propagates instead. The caller must fill SanadM with an existing lstSanadrad,
        /// lstCheckDetailM and GSanadID, because the voucher and its lines take their ids from the
        /// model. AccKind_Chkp tags every debit line and AccKind_Bank every credit line.
        /// </summary>
        public System.Guid Insert(ChkpPassModel ChkpPass, byte AccKind_Chkp, byte AccKind_Bank, string DatabaseName = "")
        {
            System.Guid returnInsert = new System.Guid();
            SqlConnection conn = DorsanexConnectionManager.GetConnection(DatabaseName);
            // Every data call below receives this connection and transaction, so the pass, the
            // check updates, any new year-month sub detail and the voucher commit or roll back
            // together.
            SqlTransaction trans = conn.BeginTransaction();
            try
            {
                returnInsert = ChkpPassDAL.Insert(ChkpPass, conn, trans, DatabaseName);
                // The new id is written back before use, because GOperID and each per-check call
                // read ChkpPass.GPassID.
                ChkpPass.GPassID = returnInsert;
                ChkpPass.SanadM.GSanadID = ChkpPass.GSanadID;
                // The voucher number is left blank here, while Update carries ChkpPass.SanadNo
                // over.
                ChkpPass.SanadM.SanadNo = "";
                ChkpPass.SanadM.SanadDate = ChkpPass.PassDate;
                // The description joins a fixed text, the number of checks and the pass
                // description; three checks put "3" into it.
                ChkpPass.SanadM.SanadDesc = "وصول " + ChkpPass.lstCheckDetailM.Count.ToString() + " فقره چک // " + ChkpPass.Description;
                ChkpPass.SanadM.GOperID = ChkpPass.GPassID;
                ChkpPass.SanadM.Status = "0";

                foreach (CheckDetailModel item in ChkpPass.lstCheckDetailM)
                {
                    // Each check is marked with this pass id and the pass-level sub details 5 and
                    // 6 before its two voucher lines are built.
                    CheckDetailDAL.ChkpPass(ChkpPass.GPassID, item.GSerialId, item.GPassSubDetailID5, item.GPassSubDetailID6, conn, trans, DatabaseName);

                    SanadradModel SanadradM = new SanadradModel();
                    SanadradM.GSanadID = ChkpPass.GSanadID;
                    // The amount is converted through its text form, so both the ToString and
                    // decimal.Parse steps use the current culture.
                    SanadradM.Debit = decimal.Parse(item.CheckPrice.ToString());
                    SanadradM.Credit = 0;
                    SanadradM.GAccID = item.AccountNo.GAccID;
                    SanadradM.AccKind = AccKind_Chkp;
                    SanadradM.SerialId = item.SerialId;
                    SanadradM.Description = "وصول چک " + item.CheckSerial.ToString() + " سررسید " + item.CheckDate + " // " + ChkpPass.Description;
                    SanadradM.GSubDetailID = item.AccountNo.GAccSubDetailID4;
                    SanadradM.GSubDetailID5 = item.AccountNo.GAccSubDetailID5;
                    SanadradM.GSubDetailID6 = item.AccountNo.GAccSubDetailID6;
                    // When the check's account asks for it, sub detail 5 is replaced by a
                    // year-month sub detail taken from the check date.
                    if (item.AccountNo.YearMonth == true)
                    {
                        System.Guid GDetailIDYearMonth = SubDetailGroupDAL.SelectOrganDesYearMonth(conn, trans, DatabaseName);
                        string[] arrDate = item.CheckDate.Split('/');
                        // The date is split on '/' and its first two parts are joined; parts "10",
                        // "03", "20" give the code "1003". A date with fewer than two parts throws
                        // here, which rolls everything back.
                        string SubDetailCode = arrDate[0] + arrDate[1];
                        System.Guid GSubDetailID = SubDetailGroupDAL.SelectByDetailID_SubDetailCode(GDetailIDYearMonth, SubDetailCode, conn, trans, DatabaseName);
                        // An empty Guid means no sub detail with this code exists yet, so one is
                        // created in the same transaction and is undone with it on rollback.
                        if (GSubDetailID == new System.Guid())
                        {
                            SubDetailGroupModel SubDetailYearMonthM = new SubDetailGroupModel();
                            SubDetailYearMonthM.GDetailID = GDetailIDYearMonth;
                            // The name is the first date part followed by the month name.
                            // byte.Parse turns "03" into 3, and it throws on text that is not a
                            // number from 0 to 255.
                            SubDetailYearMonthM.SubDetailName = arrDate[0] + BaseEntity.GetShamsiMothName(byte.Parse(arrDate[1].ToString()));
                            SubDetailYearMonthM.Description = "";
                            SubDetailYearMonthM.Status = "1";
                            SubDetailYearMonthM.SubDetailCode = SubDetailCode;
                            SubDetailYearMonthM.CostKindID = 7;
                            SubDetailYearMonthM.GCompanyID = ChkpPass.GCompanyID;
                            SubDetailGroupBLL SubDetailM = new SubDetailGroupBLL();
                            // The new sub detail is attributed to CreatedBy; Update uses
                            // LastUpdatedBy instead.
                            GSubDetailID = SubDetailM.Insert(SubDetailYearMonthM, ChkpPass.CreatedBy, conn, trans, DatabaseName);
                        }
                        SanadradM.GSubDetailID5 = GSubDetailID;
                    }
                    // This runs after the year-month step, so when both flags are set the
                    // pass-level sub details 5 and 6 win.
                    if (item.AccountNo.Ask56 == true)
                    {
                        SanadradM.GSubDetailID5 = item.GPassSubDetailID5;
                        SanadradM.GSubDetailID6 = item.GPassSubDetailID6;
                    }
                    SanadradM.GCurrencyTypeID = new System.Guid();
                    SanadradM.CurrencyPrice = 0;
                    SanadradM.CurrencyRate = 0;
                    ChkpPass.SanadM.lstSanadrad.Add(SanadradM);

                    // The credit line repeats the same amount, so each check adds a balanced pair:
                    // a price of 500 gives a debit of 500 and a credit of 500.
                    SanadradM = new SanadradModel();
                    SanadradM.GSanadID = ChkpPass.GSanadID;
                    SanadradM.Debit = 0;
                    SanadradM.Credit = decimal.Parse(item.CheckPrice.ToString());
                    SanadradM.AccKind = AccKind_Bank;
                    // Only the debit line carries the check serial; the credit line gets 0.
                    SanadradM.SerialId = 0;
                    SanadradM.Description = "وصول چک " + item.CheckSerial.ToString() + " سررسید " + item.CheckDate + " // " + ChkpPass.Description;
                    SanadradM.GAccID = item.AccountNo.GBankID;
                    SanadradM.GSubDetailID = item.AccountNo.GBankSubDetailID4;
                    SanadradM.GSubDetailID5 = item.AccountNo.GBankSubDetailID5;
                    SanadradM.GSubDetailID6 = item.AccountNo.GBankSubDetailID6;
                    // When ChkpTamin is 1 and an alternative account is set, that account and its
                    // three sub details replace the bank values.
                    if (ChkpPass.ChkpTamin == 1 && ChkpPass.GTaminAccId != new System.Guid())
                    {
                        SanadradM.GAccID = ChkpPass.GTaminAccId;
                        SanadradM.GSubDetailID = ChkpPass.GTaminSubDetailId4;
                        SanadradM.GSubDetailID5 = ChkpPass.GTaminSubDetailId5;
                        SanadradM.GSubDetailID6 = ChkpPass.GTaminSubDetailId6;
                    }
                    // Checked last, so the pass-level sub details 5 and 6 override both the bank
                    // and the alternative values.
                    if (ChkpPass.Chkp56 == true)
                    {
                        SanadradM.GSubDetailID5 = item.GPassSubDetailID5;
                        SanadradM.GSubDetailID6 = item.GPassSubDetailID6;
                    }
                    SanadradM.GCurrencyTypeID = new System.Guid();
                    SanadradM.CurrencyPrice = 0;
                    SanadradM.CurrencyRate = 0;
                    ChkpPass.SanadM.lstSanadrad.Add(SanadradM);
                }

                // Runs only for the standard system type, on the complete voucher, with the
                // FromDarFirst mode; if it throws, the pass and check updates above are rolled
                // back.
                if (AHelper.SystemType == Aplus.Standard)
                    SanadData.CheckCredSanad(ChkpPass.SanadM, (byte)FormConstant.SanadRadif.FromDarFirst, conn, trans, DatabaseName);

                // The voucher is inserted only after every line pair has been added.
                SanadData.Insert(ChkpPass.SanadM, conn, trans, DatabaseName);

                trans.Commit();
                trans = null;
                DorsanexConnectionManager.CloseConnection(conn, trans);
            }
            catch
            {
                // Undoes all writes made on this transaction, including any created year-month sub
                // detail, then rethrows the original exception.
                trans.Rollback();
                trans = null;
                DorsanexConnectionManager.CloseConnection(conn, trans);
                throw;
            }
            return returnInsert;
        }

        #endregion

        #region S

        /// <summary>
        /// Only GPassID is read from the argument; the parameter is replaced by the loaded pass,
        /// which is then filled with its checks and its voucher. Null connection and transaction
        /// are passed, unlike the write methods.
        /// </summary>
        public ChkpPassModel Select(ChkpPassModel ChkpPass, byte OperKind, string DatabaseName = "")
        {
            ChkpPass = ChkpPassDAL.Select(ChkpPass.GPassID, null, null, DatabaseName);
            ChkpPass.lstCheckDetailM = CheckDetailDAL.SelectByPassID(ChkpPass.GPassID, null, null, DatabaseName);
            ChkpPass.SanadM = SanadData.Select(ChkpPass.GSanadID, null, null, DatabaseName);
            return ChkpPass;
        }
        /// <summary>
        /// Lists the passes of one financial year.
        /// </summary>
        public List<ChkpPassModel> SelectAll(int FinancialYear, string DatabaseName = "")
        {
            return ChkpPassDAL.SelectAll(FinancialYear, null, null, DatabaseName);
        }

        #endregion

        #region U

        /// <summary>
        /// Same steps as Insert, except that the header is updated, the checks linked to the pass
        /// are released first and then marked again from the current list, and the voucher keeps
        /// its id and number from the model.
        /// </summary>
        public void Update(ChkpPassModel ChkpPass, byte AccKind_Chkp, byte AccKind_Bank, string DatabaseName = "")
        {
            SqlConnection conn = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction trans = conn.BeginTransaction();
            try
            {
                ChkpPassDAL.Update(ChkpPass, conn, trans, DatabaseName);
                // Must run before the loop so that marking starts from the released state and uses
                // only the checks now in lstCheckDetailM.
                CheckDetailDAL.ReturnBaseFromChkpPass(ChkpPass.GPassID, conn, trans, DatabaseName);
                ChkpPass.SanadM.GSanadID = ChkpPass.GSanadID;
                ChkpPass.SanadM.SanadNo = ChkpPass.SanadNo;
                ChkpPass.SanadM.SanadDate = ChkpPass.PassDate;
                ChkpPass.SanadM.SanadDesc = "وصول " + ChkpPass.lstCheckDetailM.Count.ToString() + " فقره چک  // " + ChkpPass.Description;
                ChkpPass.SanadM.GOperID = ChkpPass.GPassID;
                ChkpPass.SanadM.Status = "0";

                foreach (CheckDetailModel item in ChkpPass.lstCheckDetailM)
                {
                    CheckDetailDAL.ChkpPass(ChkpPass.GPassID, item.GSerialId, item.GPassSubDetailID5, item.GPassSubDetailID6, conn, trans, DatabaseName);

                    SanadradModel SanadradM = new SanadradModel();
                    SanadradM.GSanadID = ChkpPass.GSanadID;
                    SanadradM.Debit = decimal.Parse(item.CheckPrice.ToString());
                    SanadradM.Credit = 0;
                    SanadradM.GAccID = item.AccountNo.GAccID;
                    SanadradM.AccKind = AccKind_Chkp;
                    SanadradM.SerialId = item.SerialId;
                    SanadradM.Description = "وصول چک " + item.CheckSerial.ToString() + " سررسید " + item.CheckDate + " // " + ChkpPass.Description;
                    SanadradM.GSubDetailID = item.AccountNo.GAccSubDetailID4;
                    SanadradM.GSubDetailID5 = item.AccountNo.GAccSubDetailID5;
                    SanadradM.GSubDetailID6 = item.AccountNo.GAccSubDetailID6;
                    if (item.AccountNo.YearMonth == true)
                    {
                        System.Guid GDetailIDYearMonth = SubDetailGroupDAL.SelectOrganDesYearMonth(conn, trans, DatabaseName);
                        string[] arrDate = item.CheckDate.Split('/');
                        string SubDetailCode = arrDate[0] + arrDate[1];
                        System.Guid GSubDetailID = SubDetailGroupDAL.SelectByDetailID_SubDetailCode(GDetailIDYearMonth, SubDetailCode, conn, trans, DatabaseName);
                        if (GSubDetailID == new System.Guid())
                        {
                            SubDetailGroupModel SubDetailYearMonthM = new SubDetailGroupModel();
                            SubDetailYearMonthM.GDetailID = GDetailIDYearMonth;
                            SubDetailYearMonthM.SubDetailName = arrDate[0] + BaseEntity.GetShamsiMothName(byte.Parse(arrDate[1].ToString()));
                            SubDetailYearMonthM.Description = "";
                            SubDetailYearMonthM.Status = "1";
                            SubDetailYearMonthM.SubDetailCode = SubDetailCode;
                            SubDetailYearMonthM.CostKindID = 7;
                            SubDetailYearMonthM.GCompanyID = ChkpPass.GCompanyID;
                            SubDetailGroupBLL SubDetailM = new SubDetailGroupBLL();
                            // Any new year-month sub detail is attributed to LastUpdatedBy.
                            GSubDetailID = SubDetailM.Insert(SubDetailYearMonthM, ChkpPass.LastUpdatedBy, conn, trans, DatabaseName);
                        }
                        SanadradM.GSubDetailID5 = GSubDetailID;
                    }
                    if (item.AccountNo.Ask56 == true)
                    {
                        SanadradM.GSubDetailID5 = item.GPassSubDetailID5;
                        SanadradM.GSubDetailID6 = item.GPassSubDetailID6;
                    }
                    SanadradM.GCurrencyTypeID = new System.Guid();
                    SanadradM.CurrencyPrice = 0;
                    SanadradM.CurrencyRate = 0;
                    ChkpPass.SanadM.lstSanadrad.Add(SanadradM);

                    SanadradM = new SanadradModel();
                    SanadradM.GSanadID = ChkpPass.GSanadID;
                    SanadradM.Debit = 0;
                    SanadradM.Credit = decimal.Parse(item.CheckPrice.ToString());
                    SanadradM.AccKind = AccKind_Bank;
                    SanadradM.SerialId = 0;
                    SanadradM.Description = "وصول چک " + item.CheckSerial.ToString() + " سررسید " + item.CheckDate + " // " + ChkpPass.Description;
                    SanadradM.GAccID = item.AccountNo.GBankID;
                    SanadradM.GSubDetailID = item.AccountNo.GBankSubDetailID4;
                    SanadradM.GSubDetailID5 = item.AccountNo.GBankSubDetailID5;
                    SanadradM.GSubDetailID6 = item.AccountNo.GBankSubDetailID6;
                    if (ChkpPass.ChkpTamin == 1 && ChkpPass.GTaminAccId != new System.Guid())
                    {
                        SanadradM.GAccID = ChkpPass.GTaminAccId;
                        SanadradM.GSubDetailID = ChkpPass.GTaminSubDetailId4;
                        SanadradM.GSubDetailID5 = ChkpPass.GTaminSubDetailId5;
                        SanadradM.GSubDetailID6 = ChkpPass.GTaminSubDetailId6;
                    }
                    if (ChkpPass.Chkp56 == true)
                    {
                        SanadradM.GSubDetailID5 = item.GPassSubDetailID5;
                        SanadradM.GSubDetailID6 = item.GPassSubDetailID6;
                    }
                    SanadradM.GCurrencyTypeID = new System.Guid();
                    SanadradM.CurrencyPrice = 0;
                    SanadradM.CurrencyRate = 0;
                    ChkpPass.SanadM.lstSanadrad.Add(SanadradM);
                }

                if (AHelper.SystemType == Aplus.Standard)
                    SanadData.CheckCredSanad(ChkpPass.SanadM, (byte)FormConstant.SanadRadif.FromDarFirst, conn, trans, DatabaseName);

                SanadData.Insert(ChkpPass.SanadM, conn, trans, DatabaseName);

                trans.Commit();
                trans = null;
                DorsanexConnectionManager.CloseConnection(conn, trans);
            }
            catch
            {
                trans.Rollback();
                trans = null;
                DorsanexConnectionManager.CloseConnection(conn, trans);
                throw;
            }
        }

        #endregion

        #region D

        /// <summary>
        /// GuCode is passed only to SanadData.Delete. The order is: credit check, pass removal,
        /// releasing its checks, voucher removal, all in one transaction.
        /// </summary>
        public void Delete(ChkpPassModel chkppassModel, System.Guid GuCode, string DatabaseName = "")
        {
            SqlConnection conn = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction trans = conn.BeginTransaction();
            try
            {
                // For the standard system type, the check runs on the voucher id and pass date
                // with the FromDarLast mode before anything is removed, so a failure here changes
                // nothing.
                if (AHelper.SystemType == Aplus.Standard)
                    SanadData.CheckCredSanad(chkppassModel.GSanadID, chkppassModel.PassDate, (byte)FormConstant.SanadRadif.FromDarLast, conn, trans, DatabaseName);

                ChkpPassDAL.Delete(chkppassModel.GPassID, conn, trans, DatabaseName);
                CheckDetailDAL.ReturnBaseFromChkpPassWhenDelete(chkppassModel.GPassID, conn, trans, DatabaseName);

                SanadData.Delete(chkppassModel.GSanadID, GuCode, conn, trans, DatabaseName);

                trans.Commit();
                trans = null;
                DorsanexConnectionManager.CloseConnection(conn, trans);
            }
            catch
            {
                trans.Rollback();
                trans = null;
                DorsanexConnectionManager.CloseConnection(conn, trans);
                throw;
            }
        }
        #endregion
    }
}
