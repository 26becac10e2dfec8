/*
 * Builds connections from one connection string, read from an environment variable with a local
 * fallback and replaceable at run time, switching only the database when a name is given.
 */
using System;
using System.Data.SqlClient;

namespace JalnovoAccData
{
    public static class DorsanexConnectionManager
    {
        public static string ConnectionString { get; set; } =
            Environment.GetEnvironmentVariable("ZALNONIX_CONNECTION_STRING") ?? "Data Source=localhost;Initial Catalog=ZalnoNix;Integrated Security=True;Encrypt=True";

        public static SqlConnection GetConnection(string DatabaseName = "")
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(ConnectionString);
            if (!string.IsNullOrEmpty(DatabaseName))
                builder.InitialCatalog = DatabaseName;
            SqlConnection SqlCon = new SqlConnection(builder.ConnectionString);
            // The connection is returned open; the caller closes it, as DbHelper.Run does through
            // CloseConnection.
            SqlCon.Open();
            return SqlCon;
        }

        public static void CloseConnection(SqlConnection SqlCon, SqlTransaction SqlTran = null)
        {
            // The transaction is disposed before the connection is closed; either may be null.
            if (SqlTran != null)
                SqlTran.Dispose();
            if (SqlCon != null)
                SqlCon.Close();
        }
    }
}
