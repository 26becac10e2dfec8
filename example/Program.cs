/*
 * Sets the shared connection string before any connection is taken, then runs each .sql script
 * from the Database folder beside the executable on one connection, and only after that works
 * through BankBLL, so the tables exist first.
 */
using System.Data.SqlClient;
using JalnovoAccData;
using JalnovoAccModel;
using ZalnoNix;

// Applies the schema to a new database on a running server (the stand-in, by default on 127.0.0.1,14330),
// then registers two banks, edits one, lists them and deletes one.
string server = args.Length > 0 ? args[0] : "127.0.0.1,14330";
DorsanexConnectionManager.ConnectionString = new SqlConnectionStringBuilder
{
    DataSource = server,
    InitialCatalog = "Example" + DateTime.Now.ToString("yyyyMMddHHmmss"),
    UserID = "sa",
    Password = "sa",
    Encrypt = false
}.ConnectionString;

using (SqlConnection connection = DorsanexConnectionManager.GetConnection())
{
    // Ordinal order compares names character by character, so 10_x.sql runs before 2_x.sql;
    // scripts that depend on one another need prefixes of equal width.
    foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Database"), "*.sql").OrderBy(f => f, StringComparer.Ordinal))
        new SqlCommand(File.ReadAllText(file), connection).ExecuteNonQuery();
}

BankBLL banks = new BankBLL();
Guid mellat = banks.Insert(new BankModel { BankName = "Mellat", ReportFileName = "mellat.rpt" });
Guid tejarat = banks.Insert(new BankModel { BankName = "Tejarat" });
Console.WriteLine("registered: " + mellat + ", " + tejarat);

BankModel bank = banks.Select(new BankModel { BankId = tejarat });
bank.BankName = "Tejarat Bank";
banks.Update(bank);

foreach (BankModel item in banks.SelectAll())
    Console.WriteLine("bank: " + item.BankName + " (" + item.BankId + ")");

banks.Delete(new BankModel { BankId = mellat });
Console.WriteLine("after delete: " + string.Join(", ", banks.SelectAll().Select(b => b.BankName)));
