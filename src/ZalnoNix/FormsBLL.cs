/*
 * Business-layer wrapper for form records: code, name, first number, counter-reset setting and
 * operation kind. Insert uses a TransactionScope. Update takes a whole list and runs every row
 * through one explicit SqlConnection and SqlTransaction, so the batch commits or rolls back as a
 * unit.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Transactions;
using System.Data.SqlClient;
using JalnovoAccData;
using JalnovoAccModel;

namespace ZalnoNix
{
    [DataObject]
    public class FormsBLL
    {
        public FormsBLL() { }

        public int Insert(FormsModel formsModel, string DatabaseName = "")
        {
            int id = 0;
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    id = FormsDAL.Insert(formsModel.FormCode, formsModel.FormName, formsModel.FirstNo, formsModel.ResetCounter, formsModel.OperKind, null, null, DatabaseName);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }
            return id;
        }

        /// <summary>
        /// Unlike the sibling BLL classes, a null argument returns a new empty FormsModel instead
        /// of null.
        /// </summary>
        public FormsModel Select(FormsModel formsModel, string DatabaseName = "")
        {
            if (formsModel != null)
                return FormsDAL.Select(formsModel.FormsID, null, null, DatabaseName);
            else
                return new FormsModel();
        }

        public List<FormsModel> SelectAll(string DatabaseName = "")
        {
            return FormsDAL.SelectAll(null, null, DatabaseName);
        }

        public void Update(List<FormsModel> LstFormsModel, string DatabaseName = "")
        {
            // The connection and transaction are obtained before the try, so a failure here
            // propagates without reaching the rollback branch; BeginTransaction also requires the
            // returned connection to be open.
            SqlConnection conn = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction trans = conn.BeginTransaction();
            try
            {
                foreach (var item in LstFormsModel)
                    FormsDAL.Update(item.FormsID, item.FormCode, item.FormName, item.FirstNo, item.ResetCounter, item.OperKind, conn, trans, DatabaseName);

                trans.Commit();
                // trans is cleared after Commit so CloseConnection receives null rather than a
                // finished transaction.
                trans = null;
                DorsanexConnectionManager.CloseConnection(conn, trans);
            }

            catch
            {
                // Any failing update rolls back the rows already updated in this batch; an empty
                // list simply commits nothing.
                trans.Rollback();
                trans = null;
                DorsanexConnectionManager.CloseConnection(conn, trans);
                throw;
            }
        }
    }
}
