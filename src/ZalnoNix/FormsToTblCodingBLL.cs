/*
 * Business-layer wrapper linking forms to account coding entries, each holding FormsID, GAccID and
 * a description. Insert replaces the mappings for a set of forms in one explicit SqlTransaction.
 * It first deletes the existing rows for each form id, then inserts the new rows. The other writes
 * use a TransactionScope or call the DAL directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Transactions;
using System.Data.SqlClient;
using JalnovoAccData;
using JalnovoAccModel;

namespace ZalnoNix
{
    [DataObject]
    public class FormsToTblCodingBLL
    {
        public FormsToTblCodingBLL() { }

        /// <summary>
        /// LstFormsID and the model list are independent: only forms listed in LstFormsID are
        /// cleared, so a model for an unlisted form is added alongside its existing rows. The
        /// return value is the id of the last inserted row, or the initial value of id when the
        /// model list is empty.
        /// </summary>
        public System.Guid Insert(List<FormsToTblCodingModel> lstFormstotblcodingModel, List<int> LstFormsID, string DatabaseName = "")
        {
            System.Guid id = new System.Guid();
            SqlConnection conn = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction trans = conn.BeginTransaction();
            try
            {
                // Deletes run before inserts, so a form's new rows are not removed by its own
                // clearing step.
                foreach (int item in LstFormsID)
                    FormsToTblCodingDAL.DeleteByFormsID(item, conn, trans, DatabaseName);

                foreach (FormsToTblCodingModel item in lstFormstotblcodingModel)
                    id = FormsToTblCodingDAL.Insert(item.FormsID, item.GAccID, item.Description, conn, trans, DatabaseName);

                trans.Commit();
                trans = null;
                DorsanexConnectionManager.CloseConnection(conn, trans);
            }

            catch
            {
                // A failure on any delete or insert rolls back all of them, including earlier
                // deletions.
                trans.Rollback();
                trans = null;
                DorsanexConnectionManager.CloseConnection(conn, trans);
                throw;
            }

            return id;
        }

        /// <summary>
        /// A null model yields null; otherwise only GFormsToTblCoding is used as the key.
        /// </summary>
        public FormsToTblCodingModel Select(FormsToTblCodingModel formstotblcodingModel, string DatabaseName = "")
        {
            if (formstotblcodingModel != null)
                return FormsToTblCodingDAL.Select(formstotblcodingModel.GFormsToTblCoding, null, null, DatabaseName);
            else
                return null;
        }

        public List<FormsToTblCodingModel> SelectAll(string DatabaseName = "")
        {
            return FormsToTblCodingDAL.SelectAll(null, null, DatabaseName);
        }

        public void Update(FormsToTblCodingModel formstotblcodingModel, string DatabaseName = "")
        {
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    FormsToTblCodingDAL.Update(formstotblcodingModel.GFormsToTblCoding, formstotblcodingModel.FormsID, formstotblcodingModel.GAccID, formstotblcodingModel.Description, null, null, DatabaseName);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// No CanDelete check guards this delete, unlike the property BLL classes.
        /// </summary>
        public void Delete(FormsToTblCodingModel formstotblcodingModel, string DatabaseName = "")
        {
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    FormsToTblCodingDAL.Delete(formstotblcodingModel.GFormsToTblCoding, null, null, DatabaseName);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }
        }

        public List<FormsToTblCodingModel> SelectByFormsID(int formsID, string DatabaseName = "")
        {
            return FormsToTblCodingDAL.SelectByFormsID(formsID, null, null, DatabaseName);
        }

        /// <summary>
        /// Runs without a transaction scope or explicit transaction, unlike the deletes inside
        /// Insert.
        /// </summary>
        public void DeleteByFormsID(int formsID, string DatabaseName = "")
        {
            FormsToTblCodingDAL.DeleteByFormsID(formsID, null, null, DatabaseName);
        }
    }
}
