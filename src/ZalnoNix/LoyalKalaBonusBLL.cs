/*
 * Manages LoyalKalaBonus records through LoyalKalaBonusDAL on the default connection. Insert,
 * Update and Delete each open a connection and transaction, make one DAL call, and commit; on
 * failure they roll back and rethrow. Reads return one record by LoyalKalaBonusId, a typed list,
 * or a DataSet, all without a transaction. Delete consults CanDelete before doing anything else.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JalnovoAccModel;
using JalnovoAccData;

namespace ZalnoNix
{
    /// <summary>
    /// Summary description for LoyalKalaBonusBLL
    /// </summary>
    [DataObject]
    public class LoyalKalaBonusBLL
    {
        public LoyalKalaBonusBLL()
        {
        }

        /// <summary>
        /// _ret always ends up as the DAL's result, because a failure rethrows instead of
        /// returning.
        /// </summary>
        public Guid Insert(LoyalKalaBonusModel LoyalKalaBonus)
        {
            Guid _ret = default(Guid);
            System.Data.SqlClient.SqlConnection SqlConn = DorsanexConnectionManager.GetConnection();
            System.Data.SqlClient.SqlTransaction SqlTran = SqlConn.BeginTransaction();

            try
            {
                _ret = LoyalKalaBonusDAL.Insert(LoyalKalaBonus, SqlConn, SqlTran);
                SqlTran.Commit();
                SqlTran = null;

                DorsanexConnectionManager.CloseConnection(SqlConn, SqlTran);
            }
            catch
            {
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlConn, SqlTran);

                throw;
            }
            return _ret;
        }
        public LoyalKalaBonusModel Select(LoyalKalaBonusModel LoyalKalaBonus)
        {
            // Null input returns null instead of calling the DAL.
            if (LoyalKalaBonus != null) return LoyalKalaBonusDAL.Select(LoyalKalaBonus.LoyalKalaBonusId);
            else return null;
        }
        public List<LoyalKalaBonusModel> SelectAll()
        {
            return LoyalKalaBonusDAL.SelectAll();
        }
        public System.Data.DataSet SelectAllByDataSet()
        {
            return LoyalKalaBonusDAL.SelectAllByDataSet();
        }
        public void Update(LoyalKalaBonusModel LoyalKalaBonus)
        {
            System.Data.SqlClient.SqlConnection SqlConn = DorsanexConnectionManager.GetConnection();
            System.Data.SqlClient.SqlTransaction SqlTran = SqlConn.BeginTransaction();

            try
            {
                LoyalKalaBonusDAL.Update(LoyalKalaBonus, SqlConn, SqlTran);
                SqlTran.Commit();
                SqlTran = null;
                
                DorsanexConnectionManager.CloseConnection(SqlConn, SqlTran);
            }
            catch
            {
                // Rollback and CloseConnection run before the rethrow, so the caller gets the
                // original exception only after the connection has been passed to CloseConnection.
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlConn, SqlTran);

                throw;
            }
        }

        /// <summary>
        /// Always true, so Delete always goes on to the DAL; the argument is not inspected.
        /// </summary>
        private bool CanDelete(LoyalKalaBonusModel LoyalKalaBonus)
        {
            return true;
        }
        public void Delete(LoyalKalaBonusModel LoyalKalaBonus)
        {
            // The check comes before GetConnection, so returning here opens no connection or
            // transaction.
            if (!CanDelete(LoyalKalaBonus)) return;

            System.Data.SqlClient.SqlConnection SqlConn = DorsanexConnectionManager.GetConnection();
            System.Data.SqlClient.SqlTransaction SqlTran = SqlConn.BeginTransaction();

            try
            {
                // A null argument throws here, inside try, so the transaction is rolled back and
                // the exception is rethrown.
                LoyalKalaBonusDAL.Delete(LoyalKalaBonus.LoyalKalaBonusId, SqlConn, SqlTran);
                SqlTran.Commit();
                SqlTran = null;
            
                DorsanexConnectionManager.CloseConnection(SqlConn, SqlTran);
            }
            catch
            {
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlConn, SqlTran);

                throw;
            }
        }
    }
}
