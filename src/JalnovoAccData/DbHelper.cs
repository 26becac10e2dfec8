/*
 * Sends every query of the data classes through Run, which opens a connection of its own when none
 * is given, opens a given one only if it is closed, and closes only what it opened, so a caller's
 * open connection and transaction can span several calls. Parameters come from scanning the SQL
 * for @names and reading same-named properties of Args; rows are mapped back onto new objects by
 * column name through ConvertTo. CopyToOtherDB builds on SelectDataSet to move rows between
 * databases.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Transactions;

namespace JalnovoAccData
{
    // Runs a command on the given connection and transaction, or on a connection of its own,
    // taking @parameters from the like-named properties of Args and mapping result columns to properties by name.
    public static class DbHelper
    {
        public static int Execute(string Sql, object Args, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            return Run(Sql, Args, SqlCon, SqlTran, DatabaseName, cmd => cmd.ExecuteNonQuery());
        }

        public static object Scalar(string Sql, object Args, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            return Run(Sql, Args, SqlCon, SqlTran, DatabaseName, cmd =>
            {
                object value = cmd.ExecuteScalar();
                // A NULL value or no row at all both become null, so callers test for null instead
                // of DBNull.
                return value == DBNull.Value ? null : value;
            });
        }

        public static List<T> Select<T>(string Sql, object Args, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName) where T : new()
        {
            return Run(Sql, Args, SqlCon, SqlTran, DatabaseName, cmd =>
            {
                List<T> list = new List<T>();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    // Each column's property is looked up once per result, ignoring case; a column
                    // with no writable property of that name is skipped, and when two columns
                    // share a name the later one is set last and its value stays.
                    PropertyInfo[] columns = Enumerable.Range(0, reader.FieldCount)
                        .Select(i => typeof(T).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase))
                        .ToArray();
                    while (reader.Read())
                    {
                        T item = new T();
                        for (int i = 0; i < columns.Length; i++)
                            if (columns[i] != null && columns[i].CanWrite)
                                columns[i].SetValue(item, ConvertTo(reader.GetValue(i), columns[i].PropertyType));
                        list.Add(item);
                    }
                }
                return list;
            });
        }

        public static T SelectOne<T>(string Sql, object Args, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName) where T : class, new()
        {
            // All rows are read and the first is kept; no row gives null.
            return Select<T>(Sql, Args, SqlCon, SqlTran, DatabaseName).FirstOrDefault();
        }

        public static DataSet SelectDataSet(string Sql, object Args, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            return Run(Sql, Args, SqlCon, SqlTran, DatabaseName, cmd =>
            {
                DataSet ds = new DataSet();
                new SqlDataAdapter(cmd).Fill(ds);
                return ds;
            });
        }

        public static object ConvertTo(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            // NULL becomes the default of a plain value type (0 for int, Guid.Empty for Guid) and
            // null for a reference or nullable type, so DBNull into int? gives null.
            if (value == null || value == DBNull.Value)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (target.IsInstanceOfType(value))
                return value;
            // A byte array must be 16 bytes long for the Guid constructor; any other value is
            // parsed from its text.
            if (target == typeof(Guid))
                return value is byte[] bytes ? new Guid(bytes) : Guid.Parse(value.ToString());
            if (target.IsEnum)
                return Enum.ToObject(target, Convert.ToInt64(value));
            if (target == typeof(string))
                return Convert.ToString(value);
            // Remaining changes go through Convert, e.g. a long 5 into int gives 5, while a value
            // outside the target's range throws OverflowException.
            return Convert.ChangeType(value, target);
        }

        private static TResult Run<TResult>(string Sql, object Args, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName, Func<SqlCommand, TResult> action)
        {
            // opened is true only for a given connection that is closed, so a caller's open
            // connection is left open after the call.
            bool ownConnection = SqlCon == null, opened = !ownConnection && SqlCon.State == ConnectionState.Closed;
            if (ownConnection)
                SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            else if (opened)
                SqlCon.Open();
            try
            {
                using (SqlCommand cmd = new SqlCommand(Sql, SqlCon, SqlTran))
                {
                    AddParameters(cmd, Args);
                    return action(cmd);
                }
            }
            finally
            {
                // Closing in finally releases a connection this method opened even when the
                // command throws.
                if (ownConnection || opened)
                    DorsanexConnectionManager.CloseConnection(SqlCon);
            }
        }

        // "'id1', 'id2'" for an IN list; "NULL" for none.
        public static string InList<T>(IEnumerable<T> Ids)
        {
            string list = string.Join(", ", Ids.Select(id => "'" + id + "'"));
            // An empty sequence would otherwise leave "IN ()", which SQL Server rejects; "IN
            // (NULL)" matches no row.
            return list == "" ? "NULL" : list;
        }

        // Copies the rows of Table that meet Where from this database into the one at DestinationSqlConnectionString, with their values
        // unchanged except the columns given in Set ("Column = sql expression"); a row whose Key is already there is left out.
        // Returns the keys of the rows it inserted.
        public static List<string> CopyToOtherDB(string Table, string Key, string Where, string DestinationSqlConnectionString, string DatabaseName = "", params string[] Set)
        {
            DataTable rows;
            // The read stays out of any ambient transaction and runs on a connection of its own,
            // since no connection is passed.
            using (new TransactionScope(TransactionScopeOption.Suppress))
                rows = SelectDataSet("SELECT * FROM " + Table + " WHERE " + Where, null, null, null, DatabaseName).Tables[0];
            List<string> inserted = new List<string>();
            if (rows.Rows.Count == 0)
                return inserted;
            // Each Set entry splits at its first "=", so "IsSent = 1" maps IsSent to "1"; naming a
            // column twice makes ToDictionary throw.
            Dictionary<string, string> set = Set.ToDictionary(x => x.Split('=')[0].Trim(), x => x.Substring(x.IndexOf('=') + 1).Trim(), StringComparer.OrdinalIgnoreCase);
            List<DataColumn> columns = rows.Columns.Cast<DataColumn>().ToList();
            // For columns A and Id, with Id as Key, this reads "INSERT INTO T (A, Id) SELECT @A,
            // @Id WHERE NOT EXISTS (SELECT 1 FROM T WHERE Id = @Id)"; when Key is itself in Set,
            // the existence test is left out and every row is inserted.
            string sql = "INSERT INTO " + Table + " (" + string.Join(", ", columns.Select(c => c.ColumnName)) + ") SELECT " +
                string.Join(", ", columns.Select(c => set.ContainsKey(c.ColumnName) ? set[c.ColumnName] : "@" + c.ColumnName)) +
                (set.ContainsKey(Key) ? "" : " WHERE NOT EXISTS (SELECT 1 FROM " + Table + " WHERE " + Key + " = @" + Key + ")");
            using (SqlConnection SqlCon = new SqlConnection(DestinationSqlConnectionString))
            {
                SqlCon.Open();
                // Each row is its own command on one destination connection with no transaction,
                // so a failure part way keeps the rows already inserted.
                foreach (DataRow row in rows.Rows)
                    using (SqlCommand cmd = new SqlCommand(sql, SqlCon))
                    {
                        foreach (DataColumn c in columns)
                            AddParameter(cmd, c.ColumnName, row[c], c.DataType);
                        // A row stopped by NOT EXISTS affects 0 rows and so is left out of the
                        // returned keys.
                        if (cmd.ExecuteNonQuery() > 0)
                            inserted.Add(row[Key].ToString());
                    }
            }
            return inserted;
        }

        private static void AddParameters(SqlCommand cmd, object Args)
        {
            if (Args == null)
                return;
            // Each @name is taken once, whatever its case; a name with no matching property adds
            // no parameter.
            foreach (string name in Regex.Matches(cmd.CommandText, @"@(\w+)").Cast<Match>().Select(m => m.Groups[1].Value).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                PropertyInfo property = Args.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property == null)
                    continue;
                // A null property value goes as DBNull, and the declared type is passed so that
                // byte[] can be marked varbinary.
                AddParameter(cmd, name, property.GetValue(Args) ?? DBNull.Value, property.PropertyType);
            }
        }

        private static void AddParameter(SqlCommand cmd, string name, object value, Type type)
        {
            // AddWithValue infers the SQL type from the value itself.
            SqlParameter parameter = cmd.Parameters.AddWithValue("@" + name, value);
            // A null parameter would go as nvarchar, which SQL Server does not turn into varbinary.
            if (type == typeof(byte[]))
                parameter.SqlDbType = SqlDbType.VarBinary;
        }
    }
}
