// Part of the stand-in for SQL Server: runs SQL text on SQLite and writes the results as TDS tokens.
using System.Globalization;
using System.Numerics;
using System.Text;
using SQLitePCL;

namespace SqlServerStandIn
{
    internal enum ColumnKind
    {
        Guid,
        String,
        Int,
        Bit,
        Decimal,
        Float,
        DateTime,
        Binary,
    }

    internal sealed class Column
    {
        public string Name;
        public ColumnKind Kind;
        public int Size;
        public int Precision;
        public int Scale;
    }

    internal sealed class SqlRunner
    {
        /// <summary>
        /// REAL is described here as an 8-byte float, where SQL Server's real is 4 bytes; DATE and
        /// DATETIME2 go out as 8-byte datetime rather than SQL Server's own date and datetime2
        /// types, and SMALLDATETIME as 8 bytes rather than 4.
        /// </summary>
        private static readonly Dictionary<string, (ColumnKind, int)> DeclaredTypes = new Dictionary<string, (ColumnKind, int)>
        {
            ["UNIQUEIDENTIFIER"] = (ColumnKind.Guid, 16), ["BIT"] = (ColumnKind.Bit, 1), ["BOOLEAN"] = (ColumnKind.Bit, 1),
            ["INT"] = (ColumnKind.Int, 4), ["INTEGER"] = (ColumnKind.Int, 4), ["BIGINT"] = (ColumnKind.Int, 8),
            ["SMALLINT"] = (ColumnKind.Int, 2), ["TINYINT"] = (ColumnKind.Int, 1), ["FLOAT"] = (ColumnKind.Float, 8),
            ["REAL"] = (ColumnKind.Float, 8), ["DOUBLE"] = (ColumnKind.Float, 8), ["DECIMAL"] = (ColumnKind.Decimal, 0),
            ["NUMERIC"] = (ColumnKind.Decimal, 0), ["MONEY"] = (ColumnKind.Decimal, 0), ["SMALLMONEY"] = (ColumnKind.Decimal, 0),
            ["DATETIME"] = (ColumnKind.DateTime, 8), ["DATETIME2"] = (ColumnKind.DateTime, 8), ["SMALLDATETIME"] = (ColumnKind.DateTime, 8),
            ["DATE"] = (ColumnKind.DateTime, 8), ["VARBINARY"] = (ColumnKind.Binary, 0), ["BINARY"] = (ColumnKind.Binary, 0),
            ["BLOB"] = (ColumnKind.Binary, 0), ["IMAGE"] = (ColumnKind.Binary, 0),
        };

        private readonly sqlite3 db;

        public SqlRunner(sqlite3 db)
        {
            this.db = db;
        }

        // Runs each statement of sql; every DONE (DONEINPROC when inProc) carries DONE_MORE but the last of a batch.
        public void Run(string sql, Dictionary<string, object> arguments, TdsWriter writer, bool inProc)
        {
            // ISNULL is an operator word in SQLite, so T-SQL's ISNULL(value, replacement) runs as COALESCE.
            sql = System.Text.RegularExpressions.Regex.Replace(sql, @"\bISNULL\s*\(", "COALESCE(", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            byte[] text = Encoding.UTF8.GetBytes(sql);
            int offset = 0;
            int lastDone = -1;
            while (offset < text.Length)
            {
                int rc = raw.sqlite3_prepare_v2(db, text.AsSpan(offset), out sqlite3_stmt statement, out ReadOnlySpan<byte> tail);
                if (rc != raw.SQLITE_OK)
                {
                    statement?.Dispose();
                    throw Failure();
                }

                offset = text.Length - tail.Length;
                using (statement)
                {
                    if (statement == null || statement.IsInvalid)
                    {
                        continue;
                    }

                    RunStatement(statement, arguments, writer, inProc ? 0xFF : 0xFD);
                    lastDone = writer.Length - 13;
                }
            }

            if (!inProc)
            {
                if (lastDone < 0)
                {
                    writer.Done(0xFD, 0, 0, 0);
                }
                else
                {
                    writer.ClearMore(lastDone);
                }
            }
        }

        private void RunStatement(sqlite3_stmt statement, Dictionary<string, object> arguments, TdsWriter writer, int doneToken)
        {
            Bind(statement, arguments);
            int count = raw.sqlite3_column_count(statement);
            var rows = new List<object[]>();
            int rc;
            while ((rc = raw.sqlite3_step(statement)) == raw.SQLITE_ROW)
            {
                if (count == 0)
                {
                    continue;
                }

                var row = new object[count];
                for (int i = 0; i < count; i++)
                {
                    row[i] = raw.sqlite3_column_type(statement, i) switch
                    {
                        raw.SQLITE_INTEGER => raw.sqlite3_column_int64(statement, i),
                        raw.SQLITE_FLOAT => raw.sqlite3_column_double(statement, i),
                        raw.SQLITE_TEXT => raw.sqlite3_column_text(statement, i).utf8_to_string(),
                        raw.SQLITE_BLOB => raw.sqlite3_column_blob(statement, i).ToArray(),
                        _ => null,
                    };
                }

                rows.Add(row);
            }

            if (rc != raw.SQLITE_DONE)
            {
                throw Failure();
            }

            if (count == 0)
            {
                string verb = FirstWord(raw.sqlite3_sql(statement).utf8_to_string());
                bool changes = verb is "INSERT" or "UPDATE" or "DELETE" or "REPLACE" or "WITH";
                writer.Done(doneToken, TdsWriter.DoneMore | (changes ? TdsWriter.DoneCount : 0), changes ? 0xC3 : 0, changes ? raw.sqlite3_changes(db) : 0);
                return;
            }

            var columns = new Column[count];
            for (int i = 0; i < count; i++)
            {
                columns[i] = Describe(statement, i, rows);
            }

            WriteMetadata(columns, writer);
            foreach (object[] row in rows)
            {
                writer.Byte(0xD1);
                for (int i = 0; i < count; i++)
                {
                    WriteValue(columns[i], row[i] == null ? null : Convert(row[i], columns[i]), writer);
                }
            }

            writer.Done(doneToken, TdsWriter.DoneMore | TdsWriter.DoneCount, 0xC1, rows.Count);
        }

        private void Bind(sqlite3_stmt statement, Dictionary<string, object> arguments)
        {
            int count = raw.sqlite3_bind_parameter_count(statement);
            for (int i = 1; i <= count; i++)
            {
                string name = raw.sqlite3_bind_parameter_name(statement, i).utf8_to_string();
                if (name == null || arguments == null || !arguments.TryGetValue(name, out object value))
                {
                    throw new SqlFailure(137, $"Must declare the scalar variable \"{name ?? "?"}\".");
                }

                int rc = value switch
                {
                    null => raw.sqlite3_bind_null(statement, i),
                    long number => raw.sqlite3_bind_int64(statement, i, number),
                    double number => raw.sqlite3_bind_double(statement, i, number),
                    string text => raw.sqlite3_bind_text(statement, i, text),
                    byte[] { Length: 0 } => raw.sqlite3_bind_zeroblob(statement, i, 0),
                    byte[] bytes => raw.sqlite3_bind_blob(statement, i, bytes),
                    _ => raw.sqlite3_bind_text(statement, i, value.ToString()),
                };
                if (rc != raw.SQLITE_OK)
                {
                    throw Failure();
                }
            }
        }

        private SqlFailure Failure()
        {
            int code = raw.sqlite3_extended_errcode(db);
            string message = raw.sqlite3_errmsg(db).utf8_to_string();
            // Only these SQLite codes and a missing table map to SQL Server numbers; every other
            // error, syntax errors included, is reported as 50000, where SQL Server gives its own
            // number, such as 102 for a syntax error.
            int number = code switch
            {
                1555 or 2067 => 2627, // primary key, unique
                787 => 547, // foreign key
                1299 => 515, // not null
                _ => message.StartsWith("no such table", StringComparison.Ordinal) ? 208 : 50000,
            };
            return new SqlFailure(number, message);
        }

        private static string FirstWord(string sql)
        {
            sql = (sql ?? string.Empty).TrimStart();
            int end = 0;
            while (end < sql.Length && char.IsLetter(sql[end]))
            {
                end++;
            }

            return sql.Substring(0, end).ToUpperInvariant();
        }

        // The column's TDS type: from the declared type when every value fits it, else from the values.
        private static Column Describe(sqlite3_stmt statement, int index, List<object[]> rows)
        {
            string name = raw.sqlite3_column_name(statement, index).utf8_to_string() ?? string.Empty;
            var column = new Column { Name = name.Length > 128 ? name.Substring(0, 128) : name, Size = 8 };
            string declared = raw.sqlite3_column_decltype(statement, index).utf8_to_string()?.ToUpperInvariant();
            if (declared != null && FromDeclared(declared, column) && rows.All(row => row[index] == null || Convert(row[index], column) != null))
            {
                return column;
            }

            // Because the type falls back to the values, the same query can report different
            // column types on different data, which SQL Server does not do, since it reports the
            // declared type.
            var values = rows.Select(row => row[index]).Where(value => value != null).ToList();
            column.Size = 8;
            column.Kind = values.Count == 0 ? ColumnKind.String
                : values.All(value => value is long) ? ColumnKind.Int
                : values.All(value => value is long || value is double) ? ColumnKind.Float
                : values.All(value => value is byte[]) ? ColumnKind.Binary
                : ColumnKind.String;
            return column;
        }

        private static bool FromDeclared(string declared, Column column)
        {
            int open = declared.IndexOf('(');
            string baseName = (open < 0 ? declared : declared.Substring(0, open)).Trim();
            if (!DeclaredTypes.TryGetValue(baseName, out var type))
            {
                column.Kind = ColumnKind.String;
                return baseName.Contains("CHAR", StringComparison.Ordinal) || baseName.Contains("TEXT", StringComparison.Ordinal);
            }

            (column.Kind, column.Size) = type;
            if (column.Kind == ColumnKind.Decimal)
            {
                int[] numbers = open < 0 ? Array.Empty<int>() : declared.Substring(open + 1).TrimEnd(')', ' ').Split(',')
                    .Select(part => int.TryParse(part, out int n) ? n : -1).ToArray();
                bool money = baseName.EndsWith("MONEY", StringComparison.Ordinal);
                bool valid = numbers.Length > 0 && numbers[0] is >= 1 and <= 38;
                // A DECIMAL or NUMERIC declared without a valid precision gets precision 18 and
                // scale 4 here, where SQL Server's default is decimal(18,0); MONEY and SMALLMONEY
                // go out as decimal(19,4) and decimal(10,4), not as SQL Server's money types.
                column.Precision = valid ? numbers[0] : baseName == "MONEY" ? 19 : baseName == "SMALLMONEY" ? 10 : 18;
                column.Scale = valid ? (numbers.Length > 1 && numbers[1] >= 0 && numbers[1] <= numbers[0] ? numbers[1] : 0) : 4;
            }

            return true;
        }

        // Converts a non-null SQLite value (long, double, string, byte[]) to what the column's TDS type carries; null if it does not fit.
        private static object Convert(object value, Column column)
        {
            var invariant = CultureInfo.InvariantCulture;
            string text = value as string;
            double? real = value is long whole ? whole : value is double d ? d : double.TryParse(text, NumberStyles.Float, invariant, out double parsed) ? parsed : null;
            try
            {
                switch (column.Kind)
                {
                    case ColumnKind.Guid:
                        return Guid.TryParse(text, out Guid guid) ? guid : value is byte[] { Length: 16 } bytes ? new Guid(bytes) : null;
                    case ColumnKind.String:
                        return value is byte[] blob ? System.Convert.ToHexString(blob) : System.Convert.ToString(value, invariant);
                    case ColumnKind.Int:
                        long? number = value is long exact ? exact : real == Math.Floor(real ?? 0.5) && Math.Abs(real.Value) < 9e18 ? (long)real.Value : null;
                        long max = column.Size == 1 ? byte.MaxValue : column.Size == 2 ? short.MaxValue : column.Size == 4 ? int.MaxValue : long.MaxValue;
                        return number <= max && number >= (column.Size == 1 ? 0 : -max - 1) ? number : null;
                    case ColumnKind.Bit:
                        return real != null ? real != 0 : bool.TryParse(text, out bool flag) ? flag : null;
                    case ColumnKind.Float:
                        return real;
                    case ColumnKind.Decimal:
                        decimal? amount = value is long integer ? integer
                            : decimal.TryParse(text ?? real?.ToString("R", invariant), NumberStyles.Float, invariant, out decimal exactAmount) ? exactAmount : null;
                        decimal? rounded = amount == null ? null : Math.Round(amount.Value, column.Scale, MidpointRounding.AwayFromZero);
                        return column.Precision - column.Scale >= 28 || Math.Abs(rounded ?? 0) < Pow10(column.Precision - column.Scale) ? rounded : null;
                    case ColumnKind.DateTime:
                        return DateTime.TryParse(text, invariant, DateTimeStyles.None, out DateTime date) && date.Year >= 1753 ? date : null;
                    default:
                        return value as byte[];
                }
            }
            catch (OverflowException)
            {
                return null;
            }
        }

        private static decimal Pow10(int exponent) => exponent <= 0 ? 1 : 10 * Pow10(exponent - 1);

        private static int DecimalLength(int precision) => precision <= 9 ? 5 : precision <= 19 ? 9 : precision <= 28 ? 13 : 17;

        private static void WriteMetadata(Column[] columns, TdsWriter writer)
        {
            writer.Byte(0x81);
            writer.UShort(columns.Length);
            foreach (Column column in columns)
            {
                writer.Int(0);
                writer.UShort(0x0001);
                // Every text column is described as nvarchar(max) and every binary column as
                // varbinary(max), whatever length was declared, where SQL Server reports the
                // declared type and length.
                writer.Bytes(column.Kind switch
                {
                    ColumnKind.Guid => new byte[] { 0x24, 16 },
                    ColumnKind.String => new byte[] { 0xE7, 0xFF, 0xFF }.Concat(TdsWriter.Collation).ToArray(),
                    ColumnKind.Int => new byte[] { 0x26, (byte)column.Size },
                    ColumnKind.Bit => new byte[] { 0x68, 1 },
                    ColumnKind.Decimal => new byte[] { 0x6A, (byte)DecimalLength(column.Precision), (byte)column.Precision, (byte)column.Scale },
                    ColumnKind.Float => new byte[] { 0x6D, 8 },
                    ColumnKind.DateTime => new byte[] { 0x6F, 8 },
                    _ => new byte[] { 0xA5, 0xFF, 0xFF },
                });
                writer.BVarChar(column.Name);
            }
        }

        private static void WriteValue(Column column, object value, TdsWriter writer)
        {
            switch (value)
            {
                case null when column.Kind == ColumnKind.String || column.Kind == ColumnKind.Binary:
                    writer.Long(-1);
                    break;
                case null:
                    writer.Byte(0);
                    break;
                case Guid guid:
                    writer.Byte(16);
                    writer.Bytes(guid.ToByteArray());
                    break;
                case string text:
                    writer.Plp(Encoding.Unicode.GetBytes(text));
                    break;
                case byte[] bytes:
                    writer.Plp(bytes);
                    break;
                case long number:
                    writer.Byte(column.Size);
                    writer.Bytes(BitConverter.GetBytes(number).AsSpan(0, column.Size).ToArray());
                    break;
                case bool flag:
                    writer.Byte(1);
                    writer.Byte(flag ? 1 : 0);
                    break;
                case double real:
                    writer.Byte(8);
                    writer.Long(BitConverter.DoubleToInt64Bits(real));
                    break;
                case decimal amount:
                    int length = DecimalLength(column.Precision);
                    byte[] digits = new BigInteger(decimal.Truncate(Math.Abs(amount) * Pow10(column.Scale))).ToByteArray(true);
                    writer.Byte(length);
                    writer.Byte(amount < 0 ? 0 : 1);
                    writer.Bytes(digits.Concat(new byte[length - 1 - digits.Length]).ToArray());
                    break;
                case DateTime date:
                    long ticks300 = (long)Math.Round(date.TimeOfDay.Ticks * 3 / 100000.0);
                    writer.Byte(8);
                    writer.Int((date.Date - new DateTime(1900, 1, 1)).Days + (ticks300 >= 25920000 ? 1 : 0));
                    writer.Int(ticks300 >= 25920000 ? 0 : (int)ticks300);
                    break;
            }
        }
    }
}
