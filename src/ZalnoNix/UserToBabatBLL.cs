/*
 * Adds, lists and deletes UserToBabat link rows through UserToBabatDAL. No method takes a
 * DatabaseName, so writes use the connection GetConnection gives for an empty name. Each write
 * runs in its own transaction, committed on success or rolled back and rethrown on failure. Reads
 * pass the DAL no connection or transaction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using JalnovoAccData;
using JalnovoAccModel;
using DORSANEX.CommonLibrary;

namespace ZalnoNix
{
    [DataObject]
    public class UserToBabatBLL
    {
        public UserToBabatBLL()
        { }

        /// <summary>
        /// Returns the ID the DAL assigns. On failure the insert is rolled back and the exception
        /// rethrown, so the initial Guid.Empty is never returned.
        /// </summary>
        public Guid Insert(UserToBabatModel UserToBabat)
        {
            Guid retVal = new Guid();
            System.Data.SqlClient.SqlConnection SqlCon = DorsanexConnectionManager.GetConnection("");
            System.Data.SqlClient.SqlTransaction SqlTran = SqlCon.BeginTransaction();
            try
            {
                retVal = UserToBabatDAL.Insert(UserToBabat, SqlCon, SqlTran);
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
            return retVal;
        }

        public List<UserToBabatModel> SelectAll(Guid GBabatGroupID)
        {
            return UserToBabatDAL.SelectAll(GBabatGroupID, null, null);
        }
        public DataSet SelectAllByDataSet()
        {
            return UserToBabatDAL.SelectAllByDataSet(null, null);
        }

        /// <summary>
        /// Only GUserToBabatID is read from the model; the row is removed in its own transaction.
        /// </summary>
        public void Delete(UserToBabatModel UserToBabat)
        {
            System.Data.SqlClient.SqlConnection SqlCon = DorsanexConnectionManager.GetConnection("");
            System.Data.SqlClient.SqlTransaction SqlTran = SqlCon.BeginTransaction();
            try
            {
                UserToBabatDAL.Delete(UserToBabat.GUserToBabatID , SqlCon, SqlTran);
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
