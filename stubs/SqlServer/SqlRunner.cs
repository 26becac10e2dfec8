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
        private readonly sqlite3 db;

        public SqlRunner(sqlite3 db)
        {
            this.db = db;
        }

        // Runs each statement of sql; every DONE (DONEINPROC when inProc) carries DONE_MORE but the last of a batch.
        public void Run(string sql, Dictionary<string, object> arguments, TdsWriter writer, bool inProc)
        {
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
                    TryConvert(row[i], columns[i], out object value);
                    WriteValue(columns[i], value, writer);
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
                    _ => raw.sqlite3_bind_text(statement, i, Convert.ToString(value, CultureInfo.InvariantCulture)),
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
            var column = new Column { Name = name.Length > 128 ? name.Substring(0, 128) : name };
            string declared = raw.sqlite3_column_decltype(statement, index).utf8_to_string();
            if (declared != null && FromDeclared(declared.ToUpperInvariant(), column) && rows.All(row => TryConvert(row[index], column, out _)))
            {
                return column;
            }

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
            int[] numbers = open < 0 ? Array.Empty<int>() : declared.Substring(open + 1).TrimEnd(')', ' ').Split(',')
                .Select(part => int.TryParse(part.Trim(), out int n) ? n : -1).ToArray();
            column.Size = 8;
            switch (baseName)
            {
                case "UNIQUEIDENTIFIER":
                    column.Kind = ColumnKind.Guid;
                    return true;
                case "INT":
                case "INTEGER":
                    column.Kind = ColumnKind.Int;
                    column.Size = 4;
                    return true;
                case "BIGINT":
                    column.Kind = ColumnKind.Int;
                    return true;
                case "SMALLINT":
                case "TINYINT":
                    column.Kind = ColumnKind.Int;
                    column.Size = baseName == "SMALLINT" ? 2 : 1;
                    return true;
                case "BIT":
                case "BOOLEAN":
                    column.Kind = ColumnKind.Bit;
                    return true;
                case "DECIMAL":
                case "NUMERIC":
                case "MONEY":
                case "SMALLMONEY":
                    column.Kind = ColumnKind.Decimal;
                    column.Precision = baseName == "MONEY" ? 19 : baseName == "SMALLMONEY" ? 10 : 18;
                    column.Scale = baseName.EndsWith("MONEY", StringComparison.Ordinal) || numbers.Length == 0 ? 4 : 0;
                    if (numbers.Length > 0 && numbers[0] is >= 1 and <= 38)
                    {
                        column.Precision = numbers[0];
                        column.Scale = numbers.Length > 1 && numbers[1] >= 0 && numbers[1] <= numbers[0] ? numbers[1] : 0;
                    }

                    return true;
                case "FLOAT":
                case "REAL":
                case "DOUBLE":
                    column.Kind = ColumnKind.Float;
                    return true;
                case "DATETIME":
                case "DATETIME2":
                case "SMALLDATETIME":
                case "DATE":
                    column.Kind = ColumnKind.DateTime;
                    return true;
                case "VARBINARY":
                case "BINARY":
                case "BLOB":
                case "IMAGE":
                    column.Kind = ColumnKind.Binary;
                    return true;
                default:
                    column.Kind = ColumnKind.String;
                    return baseName.Contains("CHAR", StringComparison.Ordinal) || baseName.Contains("TEXT", StringComparison.Ordinal)
                        || baseName == "CLOB" || baseName == "XML";
            }
        }

        // Converts a SQLite value (null, long, double, string, byte[]) to what the column's TDS type carries.
        private static bool TryConvert(object value, Column column, out object result)
        {
            result = null;
            if (value == null)
            {
                return true;
            }

            var invariant = CultureInfo.InvariantCulture;
            try
            {
                switch (column.Kind)
                {
                    case ColumnKind.Guid:
                        result = value is string guidText && Guid.TryParse(guidText, out Guid guid) ? guid
                            : value is byte[] { Length: 16 } bytes ? new Guid(bytes) : null;
                        break;
                    case ColumnKind.String:
                        result = value is byte[] blob ? Convert.ToHexString(blob) : Convert.ToString(value, invariant);
                        break;
                    case ColumnKind.Int:
                        long? number = value switch
                        {
                            long whole => whole,
                            double real when real == Math.Floor(real) && Math.Abs(real) < 9.2e18 => (long)real,
                            string intText when long.TryParse(intText, NumberStyles.Integer, invariant, out long parsed) => parsed,
                            _ => null,
                        };
                        long max = column.Size == 1 ? byte.MaxValue : column.Size == 2 ? short.MaxValue : column.Size == 4 ? int.MaxValue : long.MaxValue;
                        long min = column.Size == 1 ? 0 : -max - 1;
                        result = number >= min && number <= max ? number : null;
                        break;
                    case ColumnKind.Bit:
                        result = value switch
                        {
                            long whole => whole != 0,
                            double real => real != 0,
                            string bitText when bitText == "1" || bitText == "0" => bitText == "1",
                            string boolText when bool.TryParse(boolText, out bool flag) => flag,
                            _ => null,
                        };
                        break;
                    case ColumnKind.Float:
                        result = value switch
                        {
                            long whole => (double)whole,
                            double real => real,
                            string floatText when double.TryParse(floatText, NumberStyles.Float, invariant, out double parsed) => parsed,
                            _ => null,
                        };
                        break;
                    case ColumnKind.Decimal:
                        decimal? amount = value switch
                        {
                            long whole => whole,
                            double real => (decimal)real,
                            string decimalText when decimal.TryParse(decimalText, NumberStyles.Float, invariant, out decimal parsed) => parsed,
                            _ => null,
                        };
                        if (amount != null)
                        {
                            decimal rounded = Math.Round(amount.Value, column.Scale, MidpointRounding.AwayFromZero);
                            decimal limit = column.Precision - column.Scale >= 28 ? decimal.MaxValue : Pow10(column.Precision - column.Scale);
                            result = Math.Abs(rounded) < limit ? rounded : null;
                        }

                        break;
                    case ColumnKind.DateTime:
                        result = value is string stamp && DateTime.TryParse(stamp, invariant, DateTimeStyles.None, out DateTime date)
                            && date.Year >= 1753 ? date : null;
                        break;
                    case ColumnKind.Binary:
                        result = value as byte[];
                        break;
                }
            }
            catch (OverflowException)
            {
                result = null;
            }

            return result != null;
        }

        private static decimal Pow10(int exponent)
        {
            decimal value = 1;
            for (int i = 0; i < exponent; i++)
            {
                value *= 10;
            }

            return value;
        }

        private static int DecimalLength(int precision) => precision <= 9 ? 5 : precision <= 19 ? 9 : precision <= 28 ? 13 : 17;

        private static void WriteMetadata(Column[] columns, TdsWriter writer)
        {
            writer.Byte(0x81);
            writer.UShort(columns.Length);
            foreach (Column column in columns)
            {
                writer.Int(0);
                writer.UShort(0x0001);
                switch (column.Kind)
                {
                    case ColumnKind.Guid:
                        writer.Byte(0x24);
                        writer.Byte(16);
                        break;
                    case ColumnKind.String:
                        writer.Byte(0xE7);
                        writer.UShort(0xFFFF);
                        writer.Bytes(TdsWriter.Collation);
                        break;
                    case ColumnKind.Int:
                        writer.Byte(0x26);
                        writer.Byte(column.Size);
                        break;
                    case ColumnKind.Bit:
                        writer.Byte(0x68);
                        writer.Byte(1);
                        break;
                    case ColumnKind.Decimal:
                        writer.Byte(0x6A);
                        writer.Byte(DecimalLength(column.Precision));
                        writer.Byte(column.Precision);
                        writer.Byte(column.Scale);
                        break;
                    case ColumnKind.Float:
                        writer.Byte(0x6D);
                        writer.Byte(8);
                        break;
                    case ColumnKind.DateTime:
                        writer.Byte(0x6F);
                        writer.Byte(8);
                        break;
                    case ColumnKind.Binary:
                        writer.Byte(0xA5);
                        writer.UShort(0xFFFF);
                        break;
                }

                writer.BVarChar(column.Name);
            }
        }

        private static void WriteValue(Column column, object value, TdsWriter writer)
        {
            bool plp = column.Kind == ColumnKind.String || column.Kind == ColumnKind.Binary;
            if (value == null)
            {
                if (plp)
                {
                    writer.Long(-1);
                }
                else
                {
                    writer.Byte(0);
                }

                return;
            }

            switch (value)
            {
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
                    for (int i = 0; i < column.Size; i++)
                    {
                        writer.Byte((int)(number >> (8 * i)));
                    }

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
                    var magnitude = new BigInteger(decimal.Truncate(Math.Abs(amount) * Pow10(column.Scale)));
                    byte[] digits = magnitude.ToByteArray(true);
                    writer.Byte(length);
                    writer.Byte(amount < 0 ? 0 : 1);
                    writer.Bytes(digits);
                    writer.Bytes(new byte[length - 1 - digits.Length]);
                    break;
                case DateTime date:
                    long ticks300 = (long)Math.Round(date.TimeOfDay.Ticks * 3 / 100000.0);
                    int days = (date.Date - new DateTime(1900, 1, 1)).Days;
                    if (ticks300 >= 25920000)
                    {
                        days++;
                        ticks300 = 0;
                    }

                    writer.Byte(8);
                    writer.Int(days);
                    writer.Int((int)ticks300);
                    break;
            }
        }
    }
}
