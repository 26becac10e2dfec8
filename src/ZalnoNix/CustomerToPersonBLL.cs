/*
 * Stores and reads records that pair a customer ID with a person type ID through
 * CustomerToPersonDAL. Insert is the only method that holds its own connection and SqlTransaction.
 * The lookup and the delete pass null for both.
 */
using System;
using System.Collections.Generic;
using JalnovoAccModel;
using System.Transactions;
using JalnovoAccData;
using System.Data.SqlClient;
using System.ComponentModel;

namespace ZalnoNix
{
    [DataObject]
    public class CustomerToPersonBLL
    {
        public Guid Insert(CustomerToPersoModel CustomerToPersoM, string DatabaseName = "")
        {
            Guid result = new Guid();

            SqlConnection conn = DorsanexConnectionManager.GetConnection(DatabaseName);
            // SqlConnection.BeginTransaction throws unless the connection is open, so this relies
            // on GetConnection returning an already opened connection.
            SqlTransaction tran = conn.BeginTransaction();
            try
            {

                result = CustomerToPersonDAL.Insert(CustomerToPersoM.PersonTypeID, CustomerToPersoM.GCustomerID, conn, tran, DatabaseName);
                tran.Commit();
                // The transaction is cleared after Commit, so CloseConnection gets a null
                // transaction on both the success path and the failure path.
                tran = null;
                DorsanexConnectionManager.CloseConnection(conn, tran);
            }
            catch
            {
                // Rolls back the uncommitted insert before closing the connection and rethrowing.
                tran.Rollback();
                tran = null;
                DorsanexConnectionManager.CloseConnection(conn, tran);
                throw;
            }
            
            return result;
        }

        public List<CustomerToPersoModel> SelectByCustomerID(Guid GCustomerID,string DatabaseName="")
        {
            return CustomerToPersonDAL.SelectByCustomerID(GCustomerID, null, null, DatabaseName);
        }
        public void Delete(Guid GCustomerID, string DatabaseName = "")
        {
            try
            {
                // Runs outside any transaction and is keyed by customer ID rather than by one
                // link's ID.
                CustomerToPersonDAL.Delete(GCustomerID, null, null, DatabaseName);
            }
            catch
            {
                throw;
            }
        }
    }
}
