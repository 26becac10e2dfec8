/*
 * Business-layer wrapper over BankTemplateDAL. Insert, Update and Delete each open a connection
 * and a SqlTransaction around a single DAL call, then commit and close, or roll back, close and
 * rethrow. Select, SelectAll and SelectAllByDataSet call the DAL directly with null connection and
 * transaction. Delete first consults CanDelete, and the class keeps no state between calls.
 */
using System;

using System.Collections.Generic;

using System.ComponentModel;


using System.Transactions;

using System.Data.SqlClient;

using System.Data;

using JalnovoAccModel;
using JalnovoAccData;

namespace ZalnoNix
{
    [DataObject]
    public class BankTemplateBLL
    {
        public BankTemplateBLL()
        {
        }

        public Guid Insert(BankTemplateModel BankTemplate)
        {

            // Guid.Empty until the DAL returns; any failure rethrows, so the empty value never
            // reaches the caller.
            Guid retVal = new Guid();

            SqlConnection Conn = DorsanexConnectionManager.GetConnection();
            SqlTransaction Trans = Conn.BeginTransaction();
            try
            {

                retVal = BankTemplateDAL.Insert(BankTemplate, Conn, Trans);

                Trans.Commit();
                Trans = null;
                DorsanexConnectionManager.CloseConnection(Conn, Trans);

            }
            catch
            {

                // The rollback undoes the insert before the connection is released, and the bare
                // throw hands the original exception on unchanged.
                Trans.Rollback();
                Trans = null;
                DorsanexConnectionManager.CloseConnection(Conn, Trans);

                throw;

            }
            return retVal;
        }
        public BankTemplateModel Select(BankTemplateModel BankTemplate)
        {
            // Returns null for a null model rather than dereferencing BankTemplateId.
            if (BankTemplate != null)
                return BankTemplateDAL.Select(BankTemplate.BankTemplateId, null, null );
            else
                return null;
        }

        public List<BankTemplateModel> SelectAll()
        {

            return BankTemplateDAL.SelectAll(null, null);
        }
        /// <summary>
        /// Returns the DAL's result as a DataSet rather than as a list of models.
        /// </summary>
        public DataSet SelectAllByDataSet()
        {

            return BankTemplateDAL.SelectAllByDataSet(null, null);
        }
        public void Update(BankTemplateModel BankTemplate)
        {

            SqlConnection Conn = DorsanexConnectionManager.GetConnection();
            SqlTransaction Trans = Conn.BeginTransaction();

            try
            {

                BankTemplateDAL.Update(BankTemplate, Conn, Trans);

                Trans.Commit();
                Trans = null;
                DorsanexConnectionManager.CloseConnection(Conn, Trans);
            }
            catch
            {
                Trans.Rollback();
                Trans = null;
                DorsanexConnectionManager.CloseConnection(Conn, Trans);
                throw;
            }
        }

        /// <summary>
        /// Returns true for every input, so Delete always goes on to open its transaction.
        /// </summary>
        private bool CanDelete(BankTemplateModel BankTemplate)
        {
            return true;
        }
        public void Delete(BankTemplateModel BankTemplate)
        {

            if (!CanDelete(BankTemplate))
                return;

            // Reads BankTemplateId from the model, so the model must be non-null.
            SqlConnection Conn = DorsanexConnectionManager.GetConnection();
            SqlTransaction Trans = Conn.BeginTransaction();
            try
            {

                BankTemplateDAL.Delete(BankTemplate.BankTemplateId, Conn, Trans);

                Trans.Commit();
                Trans = null;
                DorsanexConnectionManager.CloseConnection(Conn, Trans);

            }
            catch
            {

                Trans.Rollback();
                Trans = null;
                DorsanexConnectionManager.CloseConnection(Conn, Trans);
                throw;

            }
        }
    }


}
