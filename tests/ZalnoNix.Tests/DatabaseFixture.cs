/*
 * Gives each test class its own database on one server, which is started lazily on first use. Each
 * fixture builds a connection string with a unique catalog name and runs every .sql script from
 * the output Database folder. DatabaseTest copies that string into the static
 * DorsanexConnectionManager.ConnectionString. Because that value is global, parallel runs are
 * disabled for the assembly.
 */
using System.Data.SqlClient;
using JalnovoAccData;
using SqlServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalnoNix.Tests
{
    // Starts the stand-in SQL Server once, and makes a fresh database from src/Database/*.sql for each test class.
    public sealed class DatabaseFixture
    {
        /// <summary>
        /// Lazy starts a single StandInServer in a new temporary folder on first access, shared by
        /// every fixture.
        /// </summary>
        private static readonly Lazy<StandInServer> Server = new Lazy<StandInServer>(() =>
        {
            StandInServer server = new StandInServer(Directory.CreateTempSubdirectory("zalnonix-").FullName);
            server.Start();
            return server;
        });

        public string ConnectionString { get; }

        public DatabaseFixture()
        {
            ConnectionString = $"Data Source=127.0.0.1,{Server.Value.Port};Initial Catalog=T{Guid.NewGuid():N};User ID=sa;Password=sa;Encrypt=False";
            using SqlConnection connection = new SqlConnection(ConnectionString);
            connection.Open();
            // Ordinal sorting gives the scripts the same order on every machine.
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Database"), "*.sql").OrderBy(f => f, StringComparer.Ordinal))
                new SqlCommand(File.ReadAllText(file), connection).ExecuteNonQuery();
        }
    }

    public abstract class DatabaseTest : IClassFixture<DatabaseFixture>
    {
        protected DatabaseTest(DatabaseFixture fixture)
        {
            // Set in every test class constructor, so all later calls go to this class's database.
            DorsanexConnectionManager.ConnectionString = fixture.ConnectionString;
        }

        protected static void Sql(string sql, object args = null) => DbHelper.Execute(sql, args, null, null, "");

        protected static object Value(string sql, object args = null) => DbHelper.Scalar(sql, args, null, null, "");

        // the name of another fresh database on the same server
        protected static string OtherDatabase() => new SqlConnectionStringBuilder(new DatabaseFixture().ConnectionString).InitialCatalog;
    }
}
