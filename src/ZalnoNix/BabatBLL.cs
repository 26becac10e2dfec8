/*
 * Business-layer wrapper over BabatDAL for one record type. Insert, Update and Delete each get a
 * connection from DorsanexConnectionManager and start a SqlTransaction. Each runs one DAL call
 * inside it, then commits and closes; on any exception it rolls back, closes and rethrows. Reads
 * skip the transaction and give the DAL null connection and transaction. No state is kept between
 * calls.
 */
using System;

using System.Collections.Generic;

using System.ComponentModel;


using System.Transactions;

using System.Data.SqlClient;
using JalnovoAccModel;
using JalnovoAccData;

namespace ZalnoNix
{
    /// <summary>
    /// DataObject lets design-time data-source tools offer this class and its public methods as a
    /// bindable data source.
    /// </summary>
    [DataObject]
    public class BabatBLL
    {
        public BabatBLL()
        {
        }

        public Guid Insert(BabatModel Babat)
        {

            // Starts as Guid.Empty, but any failure rethrows, so the method returns only after the
            // DAL's id has replaced it.
            Guid retVal = new Guid();

            SqlConnection Conn = DorsanexConnectionManager.GetConnection();
            SqlTransaction Trans = Conn.BeginTransaction();
            try
            {

                retVal = BabatDAL.Insert(Babat, Conn, Trans);

                Trans.Commit();
                Trans = null;
                DorsanexConnectionManager.CloseConnection(Conn, Trans);

            }
            catch
            {

                // Rolling back before closing leaves nothing of the failed insert behind; the bare
                // throw then passes the original exception, with its stack trace, to the caller.
                Trans.Rollback();
                Trans = null;
                DorsanexConnectionManager.CloseConnection(Conn, Trans);

                throw;

            }
            return retVal;
        }
        public BabatModel Select(BabatModel Babat)
        {
            // A null argument yields null instead of dereferencing GBabatID.
            if (Babat != null)
                return BabatDAL.Select(Babat.GBabatID, null, null );
            else
                return null;
        }

        public List<BabatModel> SelectAll()
        {

            return BabatDAL.SelectAll(null, null);
        }
        public void Update(BabatModel Babat)
        {
      
            SqlConnection Conn = DorsanexConnectionManager.GetConnection();
            SqlTransaction Trans = Conn.BeginTransaction();

            try
            {

                BabatDAL.Update(Babat, Conn, Trans);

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
        /// Returns true for every input, so the guard in Delete never stops a deletion.
        /// </summary>
        private bool CanDelete(BabatModel Babat)
        {
            return true;
        }
        public void Delete(BabatModel Babat)
        {

            if (!CanDelete(Babat))
                return;

            SqlConnection Conn = DorsanexConnectionManager.GetConnection();
            SqlTransaction Trans = Conn.BeginTransaction();
            try
            {

                BabatDAL.Delete(Babat.GBabatID, Conn, Trans);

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
