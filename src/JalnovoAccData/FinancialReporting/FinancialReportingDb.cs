/*
 * Gives the reporting data classes one wrapper that makes a series of statements commit or roll
 * back together.
 */
using System;
using System.Data.SqlClient;

namespace JalnovoAccData.FinancialReporting
{
    // Runs a multi-statement command in the caller's transaction, or in one of its own.
    internal static class FinancialReportingDb
    {
        public static T InTransaction<T>(SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName, Func<SqlConnection, SqlTransaction, T> action)
        {
            // A passed connection means the caller owns commit, rollback and closing; SqlTran is
            // used as given.
            if (SqlCon != null)
                return action(SqlCon, SqlTran);
            SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTran = SqlCon.BeginTransaction();
            try
            {
                T result = action(SqlCon, SqlTran);
                SqlTran.Commit();
                return result;
            }
            catch
            {
                // Rolls back before rethrowing, and the finally closes the connection either way.
                SqlTran.Rollback();
                throw;
            }
            finally
            {
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
            }
        }
    }
}
