/*
 * Inserts, reads, updates and deletes Holidays records through HolidaysDAL on the default
 * connection. Every write opens its own connection and transaction, makes a single DAL call with
 * them, and then commits; on any exception it rolls back and rethrows. Each write therefore
 * succeeds or fails on its own, and nothing here groups several writes. Reads go to HolidaysDAL
 * without a transaction.
 */
using System;
using System.ComponentModel;
using JalnovoAccModel;
using JalnovoAccData;

namespace ZalnoNix
{
    [DataObject]
    public class HolidaysBLL
    {
        public HolidaysBLL()
        {
        }

        /// <summary>
        /// Returns the id from HolidaysDAL.Insert. The default Guid is only the starting value and
        /// is replaced on success, since a failure rethrows instead of returning.
        /// </summary>
        public Guid Insert(HolidaysModel Holidays)
        {
            Guid _ret = default(Guid);
            System.Data.SqlClient.SqlConnection SqlConn = DorsanexConnectionManager.GetConnection();
            System.Data.SqlClient.SqlTransaction SqlTran = SqlConn.BeginTransaction();

            try
            {
                _ret = HolidaysDAL.Insert(Holidays, SqlConn, SqlTran);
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

        public HolidaysModel Select(HolidaysModel Holidays)
        {
            // Null input returns null; otherwise the record is reloaded by HolidaysID.
            if (Holidays != null) return HolidaysDAL.Select(Holidays.HolidaysID);
            else return null;
        }

        public void Update(HolidaysModel Holidays)
        {
            System.Data.SqlClient.SqlConnection SqlConn = DorsanexConnectionManager.GetConnection();
            System.Data.SqlClient.SqlTransaction SqlTran = SqlConn.BeginTransaction();

            try
            {
                // The whole model is handed to the DAL, which decides which fields get written.
                HolidaysDAL.Update(Holidays, SqlConn, SqlTran);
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

        public void Delete(HolidaysModel Holidays)
        {
            System.Data.SqlClient.SqlConnection SqlConn = DorsanexConnectionManager.GetConnection();
            System.Data.SqlClient.SqlTransaction SqlTran = SqlConn.BeginTransaction();

            try
            {
                // A null argument throws when HolidaysID is read inside try, so the transaction is
                // rolled back and the exception reaches the caller.
                HolidaysDAL.Delete(Holidays.HolidaysID, SqlConn, SqlTran);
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
