/*
 * Saves, reads and removes a treasury-auto record with its income and outgo child rows, and keeps
 * a SanadModel document in step with it. Insert and Update write the parent and the children, then
 * call SaveDocument, all on one connection and transaction from DorsanexConnectionManager. The
 * document is therefore committed or rolled back together with the rows, and any exception undoes
 * all of it and is rethrown. Reads go straight to the DAL with no connection or transaction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JalnovoAccData;
using JalnovoAccModel;
using DORSANEX.CommonLibrary;

namespace ZalnoNix
{
    /// <summary>
    /// The class holds no fields, so each method works only from its arguments; [DataObject] marks
    /// the class for data-source designers.
    /// </summary>
    [DataObject]
    public class TreasuryAutoBLL
    {
        public TreasuryAutoBLL()
        { }

        /// <summary>
        /// Returns the ID that TreasuryAutoDAL.Insert gives the new parent. Children and the
        /// document are written only after that ID exists, since each child's GTreasuryAutoID and
        /// the document's GOperID are copied from it; empty lists just add no rows.
        /// </summary>
        public Guid Insert(TreasuryAutoModel TreasuryAuto, string DatabaseName = "")
        {
            Guid retVal = new Guid();
            System.Data.SqlClient.SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            System.Data.SqlClient.SqlTransaction SqlTran = SqlCon.BeginTransaction();
            try
            {
                retVal = TreasuryAutoDAL.Insert(TreasuryAuto, SqlCon, SqlTran, DatabaseName);
                // Writing the ID back onto the model lets SaveDocument set GOperID and lets
                // UpdateSanad find this row later in the same call.
                TreasuryAuto.GTreasuryAutoID = retVal;
                foreach (TreasuryAutoIncomeModel treasuryAutoIncome in TreasuryAuto.LstTreasuryAutoIncome)
                {
                    treasuryAutoIncome.GTreasuryAutoID = retVal;
                    TreasuryAutoIncomeDAL.Insert(treasuryAutoIncome, SqlCon, SqlTran, DatabaseName);
                }
                foreach (TreasuryAutoOutgoModel treasuryAutoOutgo in TreasuryAuto.LstTreasuryAutoOutgo)
                {
                    treasuryAutoOutgo.GTreasuryAutoID = retVal;
                     TreasuryAutoOutgoDAL.Insert(treasuryAutoOutgo, SqlCon, SqlTran, DatabaseName);
                }
                // Runs before Commit on the same transaction, so a failed lookup or document
                // insert also undoes the parent and child rows.
                SaveDocument(TreasuryAuto, SqlCon, SqlTran, DatabaseName);
                SqlTran.Commit();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
            }
            catch (Exception)
            {
                // Undoes every write on this transaction, including those made in SaveDocument;
                // throw; keeps the original stack trace.
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                throw;
            }
            return retVal;
        }

        /// <summary>
        /// Uses only GTreasuryAutoID from the argument and returns a freshly loaded model, or null
        /// for a null argument.
        /// </summary>
        public TreasuryAutoModel Select(TreasuryAutoModel TreasuryAuto, string DatabaseName = "")
        {
            if (TreasuryAuto != null)
                return TreasuryAutoDAL.Select(TreasuryAuto.GTreasuryAutoID, null, null, DatabaseName);
            else
                return null;
        }

        public List<TreasuryAutoModel> SelectAll(int year, string DatabaseName = "")
        {
            return TreasuryAutoDAL.SelectAll(year, null, null, DatabaseName);
        }

        /// <summary>
        /// Replaces the children rather than merging them: all income and outgo rows of this ID are
        /// deleted, the parent is updated and the current lists are inserted again. An empty list
        /// therefore leaves no children of that kind. The document is then rebuilt from the same
        /// lists.
        /// </summary>
        public void Update(TreasuryAutoModel TreasuryAuto, string DatabaseName = "")
        {
            System.Data.SqlClient.SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            System.Data.SqlClient.SqlTransaction SqlTran = SqlCon.BeginTransaction();
            try
            {
                TreasuryAutoIncomeDAL.DeleteByGTreasuryAutoID(TreasuryAuto.GTreasuryAutoID, SqlCon, SqlTran, DatabaseName);
                TreasuryAutoOutgoDAL.DeleteByGTreasuryAutoID(TreasuryAuto.GTreasuryAutoID, SqlCon, SqlTran, DatabaseName);
                
                TreasuryAutoDAL.Update(TreasuryAuto, SqlCon, SqlTran, DatabaseName);
                foreach (TreasuryAutoIncomeModel treasuryAutoIncome in TreasuryAuto.LstTreasuryAutoIncome)
                {
                    treasuryAutoIncome.GTreasuryAutoID = TreasuryAuto.GTreasuryAutoID;
                    TreasuryAutoIncomeDAL.Insert(treasuryAutoIncome, SqlCon, SqlTran, DatabaseName);
                }
                foreach (TreasuryAutoOutgoModel treasuryAutoOutgo in TreasuryAuto.LstTreasuryAutoOutgo)
                {
                    treasuryAutoOutgo.GTreasuryAutoID = TreasuryAuto.GTreasuryAutoID;
                    TreasuryAutoOutgoDAL.Insert(treasuryAutoOutgo, SqlCon, SqlTran, DatabaseName);
                }
                SaveDocument(TreasuryAuto, SqlCon, SqlTran, DatabaseName);
                SqlTran.Commit();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
            }
            catch (Exception)
            {
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                throw;
            }
        }

        /// <summary>
        /// Builds the document from the record's in-memory income and outgo lists, stores it and
        /// links it back to the record; the caller owns the connection and transaction and does the
        /// commit or rollback. An existing document found by GSanadID keeps the fields not set
        /// below; otherwise a new one starts with an empty SanadNo.
        /// </summary>
        private void SaveDocument(TreasuryAutoModel TreasuryAuto, System.Data.SqlClient.SqlConnection SqlCon, System.Data.SqlClient.SqlTransaction SqlTran, string DatabaseName = "")
        {
            SanadModel sanadModel;
            sanadModel = SanadData.Select(TreasuryAuto.GSanadID, SqlCon, SqlTran, DatabaseName);
            if (sanadModel == null)
            {
                sanadModel = new SanadModel();
                sanadModel.SanadNo = "";
            }
            // The header is reset on each save, whether loaded or new: Count 0, OkDate empty,
            // Status "0", with users, dates, description and GOperID copied from the record.
            sanadModel.Count = 0;
            sanadModel.CreatedBy = TreasuryAuto.GCreatedBy;
            sanadModel.CreatedDate = TreasuryAuto.CreatedDate;
            sanadModel.FinancialYear = TreasuryAuto.FinancialYear;
            sanadModel.GOperID = TreasuryAuto.GTreasuryAutoID;
            sanadModel.LastUpdatedBy = TreasuryAuto.GLastUpdateBy;
            sanadModel.LastUpdatedDate = TreasuryAuto.LastUpdateDate;
            sanadModel.OkDate = "";
            sanadModel.OperKind = (byte)DORSANEX.CommonLibrary.OperationKind.دریافت_پرداخت_خودکار;
            sanadModel.SanadDate = TreasuryAuto.TreasuryAutoDate;
            sanadModel.SanadDesc = TreasuryAuto.TreasuryAutoDesc;
            sanadModel.Status = "0";

            // A fresh list drops any lines the loaded document held, so the lines match the
            // current income and outgo lists exactly.
            sanadModel.lstSanadrad = new List<SanadradModel>();

            // Each income row becomes one debit line. TreasuryAutoTypeCode 1 takes account and
            // sub-detail IDs from the cash record named by TreasuryAutoTypeID, code 2 takes them
            // from the bank account record, and any other code adds no line. A code-1 income of
            // 500 gives Debit 500, Credit 0.
            foreach (TreasuryAutoIncomeModel treasuryAutoincome in TreasuryAuto.LstTreasuryAutoIncome)
            {
                SanadradModel sanadradmodel = new SanadradModel();
                if (treasuryAutoincome.TreasuryAutoTypeCode == 1)
                {
                    CashModel cashModel = CashDAL.Select(treasuryAutoincome.TreasuryAutoTypeID, SqlCon, SqlTran, DatabaseName);
                    sanadradmodel.GAccID = cashModel.GAccID;
                    sanadradmodel.GSubDetailID = cashModel.GTafzilID;
                    sanadradmodel.GSubDetailID5 = cashModel.GTafzilID5;
                    sanadradmodel.GSubDetailID6 = cashModel.GTafzilID6;
                    sanadradmodel.Credit = 0;
                    sanadradmodel.Debit = treasuryAutoincome.TreasuryAutoIncomePrice;
                    sanadradmodel.Description = treasuryAutoincome.TreasuryAutoIncomeDesc;
                    sanadModel.lstSanadrad.Add(sanadradmodel);
                }
                if (treasuryAutoincome.TreasuryAutoTypeCode == 2)
                {
                    AccountNoModel AccountNoModel = AccountNoDAL.Select(treasuryAutoincome.TreasuryAutoTypeID, SqlCon, SqlTran, DatabaseName);
                    sanadradmodel.GAccID = AccountNoModel.GBankID;
                    sanadradmodel.GSubDetailID = AccountNoModel.GBankSubDetailID4;
                    sanadradmodel.GSubDetailID5 = AccountNoModel.GBankSubDetailID5;
                    sanadradmodel.GSubDetailID6 = AccountNoModel.GBankSubDetailID6;
                    sanadradmodel.Credit = 0;
                    sanadradmodel.Debit = treasuryAutoincome.TreasuryAutoIncomePrice;
                    sanadradmodel.Description = treasuryAutoincome.TreasuryAutoIncomeDesc;
                    sanadModel.lstSanadrad.Add(sanadradmodel);
                }
            }
            // Outgo rows mirror income rows with the sides swapped, so a code-2 outgo of 500 gives
            // Credit 500, Debit 0 on the bank account's IDs.
            foreach (TreasuryAutoOutgoModel treasuryAutoOutgo in TreasuryAuto.LstTreasuryAutoOutgo)
            {
                SanadradModel sanadradmodel = new SanadradModel();
                if (treasuryAutoOutgo.TreasuryAutoTypeCode == 1)
                {
                   CashModel cashModel = CashDAL.Select(treasuryAutoOutgo.TreasuryAutoTypeID , SqlCon, SqlTran, DatabaseName);
                    sanadradmodel.GAccID = cashModel.GAccID;
                    sanadradmodel.GSubDetailID = cashModel.GTafzilID;
                    sanadradmodel.GSubDetailID5 = cashModel.GTafzilID5;
                    sanadradmodel.GSubDetailID6 = cashModel.GTafzilID6;
                    sanadradmodel.Credit = treasuryAutoOutgo.TreasuryAutoOutgoPrice;
                    sanadradmodel.Debit = 0;
                    sanadradmodel.Description = treasuryAutoOutgo.TreasuryAutoOutgoDesc;
                    sanadModel.lstSanadrad.Add(sanadradmodel);
                }
                if (treasuryAutoOutgo.TreasuryAutoTypeCode == 2)
                {
                   AccountNoModel AccountNoModel = AccountNoDAL.Select(treasuryAutoOutgo.TreasuryAutoTypeID , SqlCon, SqlTran, DatabaseName);
                    sanadradmodel.GAccID = AccountNoModel.GBankID;
                    sanadradmodel.GSubDetailID = AccountNoModel.GBankSubDetailID4;
                    sanadradmodel.GSubDetailID5 = AccountNoModel.GBankSubDetailID5;
                    sanadradmodel.GSubDetailID6 = AccountNoModel.GBankSubDetailID6;
                    sanadradmodel.Credit = treasuryAutoOutgo.TreasuryAutoOutgoPrice;
                    sanadradmodel.Debit = 0;
                    sanadradmodel.Description = treasuryAutoOutgo.TreasuryAutoOutgoDesc;
                    sanadModel.lstSanadrad.Add(sanadradmodel);
                }
            }
            // The finished document is checked before insert only when AHelper.SystemType is
            // Aplus.Debit; an exception here rolls back the caller's whole save.
            if(AHelper.SystemType==Aplus.Debit)
               SanadData.CheckCredSanad(sanadModel, (byte)SanadKind.MoavaghApplyImmediately, SqlCon, SqlTran, DatabaseName);
            // The new ID is kept on the document and written to the treasury-auto row by
            // UpdateSanad, so the record points at the document just saved.
            sanadModel.GSanadID = SanadData.Insert(sanadModel, SqlCon, SqlTran, DatabaseName);
            TreasuryAutoDAL.UpdateSanad(TreasuryAuto, sanadModel.GSanadID, SqlCon, SqlTran, DatabaseName);
        }


        /// <summary>
        /// Removes the record and its document in one transaction, children before the rows they
        /// belong to: document lines, document, income and outgo rows, then the parent. GuCode is
        /// passed only to SanadData.Delete. Under Aplus.Debit the document is checked first, and an
        /// exception there deletes nothing.
        /// </summary>
        public void Delete(TreasuryAutoModel TreasuryAuto,Guid GuCode,  string DatabaseName = "")
        {
            System.Data.SqlClient.SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            System.Data.SqlClient.SqlTransaction SqlTran = SqlCon.BeginTransaction();
            try
            {
                if (AHelper.SystemType == Aplus.Debit)
                    SanadData.CheckCredSanad(TreasuryAuto.GSanadID, TreasuryAuto.TreasuryAutoDate, (byte)FormConstant.SanadRadif.FromDarLast, SqlCon, SqlTran, DatabaseName);
                SanadradData.DeleteBySanadID(TreasuryAuto.GSanadID, SqlCon, SqlTran, DatabaseName);
                SanadData.Delete(TreasuryAuto.GSanadID,GuCode,  SqlCon, SqlTran, DatabaseName);
                TreasuryAutoIncomeDAL.DeleteByGTreasuryAutoID(TreasuryAuto.GTreasuryAutoID, SqlCon, SqlTran, DatabaseName);
                TreasuryAutoOutgoDAL.DeleteByGTreasuryAutoID(TreasuryAuto.GTreasuryAutoID, SqlCon, SqlTran, DatabaseName);
                TreasuryAutoDAL.Delete(TreasuryAuto.GTreasuryAutoID, SqlCon, SqlTran, DatabaseName);
                SqlTran.Commit();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
            }
            catch (Exception)
            {
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                throw;
            }
        }
    }
}
