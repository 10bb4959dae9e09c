// Stand-in for SQL Server (see Program.cs): the TDS tokens it writes, the RPC parameters it reads, and the SQL Server
// types of result columns and parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>SQL-Server-Typ einer Spalte oder eines Parameters, z. B. "decimal(18,2)" oder "nvarchar(max)".</summary>
internal sealed record SqlType(string Name, int Precision = 0, int Scale = 0)
{
    public static readonly SqlType Int = new("int"), BigInt = new("bigint"), Bit = new("bit"), Float = new("float"),
        NVarChar = new("nvarchar"), VarBinary = new("varbinary");

    /// <summary>Liest "decimal(18,2)", "nvarchar(max)" oder die Form "decimal_18_2", unter der die Spalten in SQLite stehen.</summary>
    public static SqlType Parse(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        string[] parts = text.Trim().ToLowerInvariant().Split(['(', ')', ',', '_', ' '], StringSplitOptions.RemoveEmptyEntries);
        // Here varchar, char, nchar and ntext all become nvarchar, smalldatetime becomes datetime
        // and money becomes decimal(19,4), so result metadata reports these mapped types; SQL
        // Server keeps each of them as its own type.
        string name = parts[0] switch
        {
            "integer" => "int",
            "nchar" or "varchar" or "char" or "ntext" => "nvarchar",
            "smalldatetime" => "datetime",
            _ => parts[0]
        };
        return name switch
        {
            "decimal" => new SqlType(name, parts.Length > 1 ? int.Parse(parts[1]) : 18, parts.Length > 2 ? int.Parse(parts[2]) : 0),
            "money" => new SqlType("decimal", 19, 4),
            "int" or "bigint" or "smallint" or "tinyint" or "bit" or "float" or "real" or "nvarchar" or "varbinary" or "datetime" or "datetime2"
                or "date" or "time" or "datetimeoffset" or "uniqueidentifier" => new SqlType(name),
            _ => null
        };
    }

    /// <summary>Die Form, unter der die Spalte in SQLite deklariert wird: der Typ mit seinen Angaben, ohne Klammern.</summary>
    public static string ToDeclared(string text) =>
        string.Join("_", text.Trim().ToLowerInvariant().Split(['(', ')', ',', ' '], StringSplitOptions.RemoveEmptyEntries));

    public bool IsText => Name == "nvarchar";
}

internal sealed record ResultColumn(string Name, SqlType Type);

internal sealed class StatementResult
{
    public List<ResultColumn> Columns { get; set; }
    public List<object[]> Rows { get; set; }
    public int RowsAffected { get; set; } = -1;
    public string Error { get; set; }
    public int ErrorNumber { get; set; } = 50000;
}

internal sealed record SqlParameterValue(string Name, SqlType Type, object Value);

/// <summary>Liest RPC-Anfragen: Namen, Status, TYPE_INFO und Wert der Parameter.</summary>
internal sealed class TdsReader(byte[] data, int position)
{
    private int _position = position;

    public bool End => _position >= data.Length;

    public byte Peek() => data[_position];

    public byte Byte() => data[_position++];

    public ushort UInt16()
    {
        ushort value = BitConverter.ToUInt16(data, _position);
        _position += 2;
        return value;
    }

    private int Int32()
    {
        int value = BitConverter.ToInt32(data, _position);
        _position += 4;
        return value;
    }

    private byte[] Bytes(int count)
    {
        byte[] value = data.AsSpan(_position, count).ToArray();
        _position += count;
        return value;
    }

    public string Unicode(int characters) => Encoding.Unicode.GetString(Bytes(characters * 2));

    public SqlParameterValue Parameter()
    {
        string name = Unicode(Byte());
        Byte(); // Status (Ausgabeparameter gibt es hier nicht)
        byte type = Byte();
        switch (type)
        {
            case 0x26: // INTN
            {
                Byte();
                int length = Byte();
                byte[] value = Bytes(length);
                return length switch
                {
                    0 => new(name, SqlType.Int, null),
                    1 => new(name, new SqlType("tinyint"), (long)value[0]),
                    2 => new(name, new SqlType("smallint"), (long)BitConverter.ToInt16(value)),
                    4 => new(name, SqlType.Int, (long)BitConverter.ToInt32(value)),
                    _ => new(name, SqlType.BigInt, BitConverter.ToInt64(value))
                };
            }
            case 0x68: // BITN
                Byte();
                return Byte() == 0 ? new(name, SqlType.Bit, null) : new(name, SqlType.Bit, Byte() != 0 ? 1L : 0L);
            case 0x6A or 0x6C: // DECIMALN, NUMERICN
            {
                Byte();
                byte precision = Byte(), scale = Byte();
                int length = Byte();
                if (length == 0)
                {
                    return new(name, new SqlType("decimal", precision, scale), null);
                }

                bool positive = Byte() == 1;
                var magnitude = new BigInteger(Bytes(length - 1), isUnsigned: true);
                decimal value = (decimal)magnitude / (decimal)BigInteger.Pow(10, scale);
                return new(name, new SqlType("decimal", precision, scale), (double)(positive ? value : -value));
            }
            case 0x6D: // FLTN
            {
                Byte();
                int length = Byte();
                byte[] value = Bytes(length);
                return new(name, SqlType.Float, length == 0 ? null : length == 4 ? (double)BitConverter.ToSingle(value) : BitConverter.ToDouble(value));
            }
            case 0x6E: // MONEYN
            {
                Byte();
                int length = Byte();
                byte[] value = Bytes(length);
                long money = length == 8 ? (long)BitConverter.ToInt32(value, 0) << 32 | BitConverter.ToUInt32(value, 4) : BitConverter.ToInt32(value);
                // Money parameters are likewise passed on as double here, not as the exact value
                // SQL Server keeps.
                return new(name, new SqlType("decimal", 19, 4), length == 0 ? null : money / 10000.0);
            }
            case 0x6F: // DATETIMN
            {
                Byte();
                int length = Byte();
                byte[] value = Bytes(length);
                if (length == 0)
                {
                    return new(name, new SqlType("datetime"), null);
                }

                DateTime date = length == 8
                    ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(value, 0)).AddTicks(BitConverter.ToUInt32(value, 4) * TimeSpan.TicksPerSecond / 300)
                    : new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(value, 0)).AddMinutes(BitConverter.ToUInt16(value, 2));
                return new(name, new SqlType("datetime"), SqlValues.FormatDateTime(date));
            }
            case 0x24: // GUID
            {
                Byte();
                int length = Byte();
                return new(name, new SqlType("uniqueidentifier"), length == 0 ? null : SqlValues.FormatGuid(new Guid(Bytes(16))));
            }
            case 0x28: // DATEN
            {
                int length = Byte();
                return new(name, new SqlType("date"), length == 0 ? null : SqlValues.FormatDate(Date(Bytes(3))));
            }
            case 0x29: // TIMEN
            {
                byte scale = Byte();
                int length = Byte();
                return new(name, new SqlType("time"), length == 0 ? null : new TimeSpan(Time(Bytes(length), scale)).ToString("hh\\:mm\\:ss\\.fffffff", CultureInfo.InvariantCulture));
            }
            case 0x2A or 0x2B: // DATETIME2N, DATETIMEOFFSETN
            {
                byte scale = Byte();
                int length = Byte();
                if (length == 0)
                {
                    return new(name, new SqlType(type == 0x2A ? "datetime2" : "datetimeoffset"), null);
                }

                int timeLength = length - (type == 0x2A ? 3 : 5);
                long ticks = Time(Bytes(timeLength), scale);
                DateTime date = Date(Bytes(3)).AddTicks(ticks);
                if (type == 0x2B)
                {
                    // The offset is added to the stored time and then left out of the formatted
                    // text, whereas SQL Server keeps the offset with a datetimeoffset value.
                    date = date.AddMinutes(BitConverter.ToInt16(Bytes(2)));
                }

                return new(name, new SqlType(type == 0x2A ? "datetime2" : "datetimeoffset"), SqlValues.FormatDateTime(date));
            }
            case 0xE7 or 0xA7 or 0xEF or 0xAF: // NVARCHAR, VARCHAR, NCHAR, CHAR
            {
                ushort maxLength = UInt16();
                Bytes(5); // Kollation
                byte[] value = maxLength == 0xFFFF ? Plp() : Counted();
                string text = value == null ? null : type is 0xE7 or 0xEF ? Encoding.Unicode.GetString(value) : Encoding.Latin1.GetString(value);
                return new(name, SqlType.NVarChar, text);
            }
            case 0xA5 or 0xAD: // VARBINARY, BINARY
            {
                ushort maxLength = UInt16();
                return new(name, SqlType.VarBinary, maxLength == 0xFFFF ? Plp() : Counted());
            }
            case 0x63 or 0x23 or 0x22: // NTEXT, TEXT, IMAGE: Länge 4 Bytes, Kollation bei Text, Wert mit Länge 4 Bytes (-1: NULL)
            {
                Int32();
                if (type != 0x22)
                {
                    Bytes(5);
                }

                int length = Int32();
                byte[] value = length < 0 ? null : Bytes(length);
                return type == 0x22 ? new(name, SqlType.VarBinary, value)
                    : new(name, SqlType.NVarChar, value == null ? null : type == 0x63 ? Encoding.Unicode.GetString(value) : Encoding.Latin1.GetString(value));
            }
            default:
                // Parameter types not listed here, such as xml or sql_variant, end the request
                // with this exception; SQL Server accepts them.
                throw new NotSupportedException($"Parameter type 0x{type:X2} is not supported by the stand-in.");
        }
    }

    private byte[] Counted()
    {
        ushort length = UInt16();
        return length == 0xFFFF ? null : Bytes(length);
    }

    private byte[] Plp()
    {
        ulong total = BitConverter.ToUInt64(data, _position);
        _position += 8;
        if (total == ulong.MaxValue)
        {
            return null;
        }

        var value = new MemoryStream();
        for (int chunk = Int32(); chunk != 0; chunk = Int32())
        {
            value.Write(Bytes(chunk));
        }

        return value.ToArray();
    }

    private static DateTime Date(byte[] value) => DateTime.MinValue.AddDays(value[0] | value[1] << 8 | value[2] << 16);

    private static long Time(byte[] value, int scale)
    {
        long units = 0;
        for (int i = value.Length - 1; i >= 0; i--)
        {
            units = units << 8 | value[i];
        }

        for (; scale < 7; scale++)
        {
            units *= 10;
        }

        return units;
    }
}

/// <summary>Schreibt die Antwort-Tokens.</summary>
internal sealed class TdsWriter
{
    /// <summary>
    /// All text here uses this one fixed collation; SQL Server reports the collation of the
    /// database or column.
    /// </summary>
    private static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34]; // SQL_Latin1_General_CP1_CI_AS
    private readonly MemoryStream _data = new();
    private readonly BinaryWriter _writer;

    public TdsWriter() => _writer = new BinaryWriter(_data, Encoding.Unicode);

    public byte[] ToArray() => _data.ToArray();

    private void BVarChar(string text)
    {
        _writer.Write((byte)text.Length);
        _writer.Write(Encoding.Unicode.GetBytes(text));
    }

    private void UsVarChar(string text)
    {
        _writer.Write((ushort)text.Length);
        _writer.Write(Encoding.Unicode.GetBytes(text));
    }

    private void Token(byte token, Action<BinaryWriter> body)
    {
        var content = new MemoryStream();
        body(new BinaryWriter(content, Encoding.Unicode));
        _writer.Write(token);
        _writer.Write((ushort)content.Length);
        _writer.Write(content.ToArray());
    }

    public void EnvChange(byte type, string newValue, string oldValue) => Token(0xE3, w =>
    {
        w.Write(type);
        w.Write((byte)newValue.Length);
        w.Write(Encoding.Unicode.GetBytes(newValue));
        w.Write((byte)oldValue.Length);
        w.Write(Encoding.Unicode.GetBytes(oldValue));
    });

    public void CollationChange() => Token(0xE3, w =>
    {
        w.Write((byte)7);
        w.Write((byte)Collation.Length);
        w.Write(Collation);
        w.Write((byte)0);
    });

    /// <summary>ENVCHANGE 8/9/10: Transaktion begonnen, bestätigt, zurückgerollt (Deskriptor 8 Bytes).</summary>
    public void TransactionChange(byte type, long newDescriptor, long oldDescriptor) => Token(0xE3, w =>
    {
        w.Write(type);
        foreach (long descriptor in new[] { newDescriptor, oldDescriptor })
        {
            if (descriptor == 0)
            {
                w.Write((byte)0);
            }
            else
            {
                w.Write((byte)8);
                w.Write(descriptor);
            }
        }
    });

    public void LoginAck() => Token(0xAD, w =>
    {
        // The login acknowledgement carries fixed interface and version bytes whatever the client
        // sent; SQL Server answers with the protocol version it negotiated.
        w.Write((byte)1);
        w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        const string program = "Microsoft SQL Server";
        w.Write((byte)program.Length);
        w.Write(Encoding.Unicode.GetBytes(program));
        w.Write(new byte[] { 16, 0, 0x03, 0xE8 });
    });

    /// <summary>
    /// No feature is acknowledged, only the terminator byte is sent; SQL Server acknowledges
    /// requested features it supports.
    /// </summary>
    public void FeatureExtAck() => _writer.Write(new byte[] { 0xAE, 0xFF });

    public void Error(int number, string message, byte severity = 16) => Token(0xAA, w =>
    {
        w.Write(number);
        // Error state is always 1, server and procedure names are empty and the line number is 1
        // here; SQL Server fills these from the failing statement.
        w.Write((byte)1);
        w.Write(severity);
        w.Write((ushort)message.Length);
        w.Write(Encoding.Unicode.GetBytes(message));
        w.Write((byte)0);
        w.Write((byte)0);
        w.Write(1);
    });

    public void Done(ushort status, ulong rows, bool inProcedure = false)
    {
        _writer.Write(inProcedure ? (byte)0xFF : (byte)0xFD);
        _writer.Write(status);
        // The current-command code is always the SELECT code, even for updates; SQL Server reports
        // the kind of statement that finished.
        _writer.Write((ushort)0xC1);
        _writer.Write(rows);
    }

    public void DoneProc(ushort status)
    {
        _writer.Write((byte)0xFE);
        _writer.Write(status);
        _writer.Write((ushort)0xE0);
        _writer.Write(0UL);
    }

    public void ReturnStatus(int value)
    {
        _writer.Write((byte)0x79);
        _writer.Write(value);
    }

    public void ColumnMetadata(List<ResultColumn> columns)
    {
        _writer.Write((byte)0x81);
        _writer.Write((ushort)columns.Count);
        foreach (ResultColumn column in columns)
        {
            _writer.Write(0u);
            // Every column is marked nullable with user type 0, whatever its declaration; SQL
            // Server reports the column's real nullability.
            _writer.Write((ushort)0x0009); // nullable, updateable unknown
            SqlType type = column.Type;
            switch (type.Name)
            {
                case "tinyint" or "smallint" or "int" or "bigint":
                    _writer.Write((byte)0x26);
                    _writer.Write((byte)IntegerLength(type.Name));
                    break;
                case "bit":
                    _writer.Write(new byte[] { 0x68, 1 });
                    break;
                case "decimal":
                    _writer.Write(new byte[] { 0x6A, (byte)DecimalLength(type.Precision), (byte)type.Precision, (byte)type.Scale });
                    break;
                case "float" or "real":
                    _writer.Write(new byte[] { 0x6D, type.Name == "real" ? (byte)4 : (byte)8 });
                    break;
                case "datetime":
                    _writer.Write(new byte[] { 0x6F, 8 });
                    break;
                case "datetime2" or "time" or "datetimeoffset":
                    // Fractional-second scale is always 7 here, and Row writes time values in the
                    // sizes for scale 7, whatever the declared precision; SQL Server uses the
                    // column's own scale.
                    _writer.Write(new byte[] { type.Name == "datetime2" ? (byte)0x2A : type.Name == "time" ? (byte)0x29 : (byte)0x2B, 7 });
                    break;
                case "date":
                    _writer.Write((byte)0x28);
                    break;
                case "uniqueidentifier":
                    _writer.Write(new byte[] { 0x24, 16 });
                    break;
                case "varbinary":
                    _writer.Write((byte)0xA5);
                    _writer.Write((ushort)0xFFFF);
                    break;
                // Any other type, text included, is sent as nvarchar(max) with the fixed
                // collation.
                default: // nvarchar(max)
                    _writer.Write((byte)0xE7);
                    _writer.Write((ushort)0xFFFF);
                    _writer.Write(Collation);
                    break;
            }

            BVarChar(column.Name);
        }
    }

    public void Row(List<ResultColumn> columns, object[] row)
    {
        _writer.Write((byte)0xD1);
        for (int i = 0; i < columns.Count; i++)
        {
            SqlType type = columns[i].Type;
            object value = row[i];
            if (value == null || value is DBNull)
            {
                if (type.Name is "nvarchar" or "varbinary")
                {
                    _writer.Write(ulong.MaxValue); // PLP NULL
                }
                else
                {
                    _writer.Write((byte)0);
                }

                continue;
            }

            switch (type.Name)
            {
                case "tinyint" or "smallint" or "int" or "bigint":
                {
                    long number = SqlValues.ToInt64(value);
                    int length = IntegerLength(type.Name);
                    _writer.Write((byte)length);
                    _writer.Write(BitConverter.GetBytes(number).AsSpan(0, length));
                    break;
                }
                case "bit":
                    _writer.Write((byte)1);
                    _writer.Write(SqlValues.ToInt64(value) != 0 ? (byte)1 : (byte)0);
                    break;
                case "decimal":
                {
                    decimal number = Math.Round(SqlValues.ToDecimal(value), type.Scale);
                    int length = DecimalLength(type.Precision);
                    _writer.Write((byte)length);
                    _writer.Write(number >= 0 ? (byte)1 : (byte)0);
                    var magnitude = new BigInteger(Math.Abs(number) * (decimal)Math.Pow(10, type.Scale));
                    var bytes = new byte[length - 1];
                    magnitude.ToByteArray(isUnsigned: true).CopyTo(bytes, 0);
                    _writer.Write(bytes);
                    break;
                }
                case "float":
                    _writer.Write((byte)8);
                    _writer.Write(SqlValues.ToDouble(value));
                    break;
                case "real":
                    _writer.Write((byte)4);
                    _writer.Write((float)SqlValues.ToDouble(value));
                    break;
                case "datetime":
                {
                    DateTime date = SqlValues.ToDateTime(value);
                    _writer.Write((byte)8);
                    _writer.Write((int)(date.Date - new DateTime(1900, 1, 1)).TotalDays);
                    _writer.Write((uint)Math.Round(date.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond));
                    break;
                }
                case "datetime2" or "datetimeoffset":
                {
                    DateTime date = SqlValues.ToDateTime(value);
                    _writer.Write(type.Name == "datetime2" ? (byte)8 : (byte)10);
                    _writer.Write(BitConverter.GetBytes(date.TimeOfDay.Ticks).AsSpan(0, 5));
                    _writer.Write(BitConverter.GetBytes((int)(date.Date - DateTime.MinValue).TotalDays).AsSpan(0, 3));
                    if (type.Name == "datetimeoffset")
                    {
                        // The offset is always written as zero here, unlike SQL Server, which
                        // sends the stored offset.
                        _writer.Write((short)0);
                    }

                    break;
                }
                case "date":
                    _writer.Write((byte)3);
                    _writer.Write(BitConverter.GetBytes((int)(SqlValues.ToDateTime(value).Date - DateTime.MinValue).TotalDays).AsSpan(0, 3));
                    break;
                case "time":
                    _writer.Write((byte)5);
                    _writer.Write(BitConverter.GetBytes(SqlValues.ToTime(value).Ticks).AsSpan(0, 5));
                    break;
                case "uniqueidentifier":
                    _writer.Write((byte)16);
                    _writer.Write(SqlValues.ToGuid(value).ToByteArray());
                    break;
                case "varbinary":
                    Plp(value is byte[] binary ? binary : Encoding.UTF8.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture)));
                    break;
                default:
                    Plp(Encoding.Unicode.GetBytes(SqlValues.ToText(value)));
                    break;
            }
        }
    }

    private void Plp(byte[] data)
    {
        _writer.Write((ulong)data.Length);
        if (data.Length > 0)
        {
            _writer.Write(data.Length);
            _writer.Write(data);
        }

        _writer.Write(0);
    }

    private static int IntegerLength(string name) => name switch { "tinyint" => 1, "smallint" => 2, "int" => 4, _ => 8 };

    private static int DecimalLength(int precision) => precision <= 9 ? 5 : precision <= 19 ? 9 : precision <= 28 ? 13 : 17;
}

/// <summary>Werte zwischen SQLite und SQL Server: Datum als Text "yyyy-MM-ddTHH:mm:ss.fffffff", GUIDs als Text, bit als 0/1.</summary>
internal static class SqlValues
{
    public static string FormatDateTime(DateTime value) => value.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff", CultureInfo.InvariantCulture);

    public static string FormatDate(DateTime value) => value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    public static string FormatGuid(Guid value) => value.ToString("D").ToUpperInvariant();

    public static long ToInt64(object value) => value switch
    {
        long l => l,
        double d => (long)d,
        string s when long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l) => l,
        string s when double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) => (long)d,
        string s when bool.TryParse(s, out bool b) => b ? 1 : 0,
        _ => Convert.ToInt64(value, CultureInfo.InvariantCulture)
    };

    public static double ToDouble(object value) => value is string s ? double.Parse(s, CultureInfo.InvariantCulture) : Convert.ToDouble(value, CultureInfo.InvariantCulture);

    public static decimal ToDecimal(object value) => value switch
    {
        double d => (decimal)d,
        string s => decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture),
        _ => Convert.ToDecimal(value, CultureInfo.InvariantCulture)
    };

    public static DateTime ToDateTime(object value) => value switch
    {
        string s => DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.None),
        double d => DateTime.FromOADate(d - 2415018.5),
        _ => throw new InvalidCastException($"{value} is no date")
    };

    public static TimeSpan ToTime(object value) => value is string s ? TimeSpan.Parse(s.Contains('T') || s.Contains('-') ? ToDateTime(s).TimeOfDay.ToString() : s, CultureInfo.InvariantCulture) : TimeSpan.Zero;

    public static Guid ToGuid(object value) => value is byte[] bytes ? new Guid(bytes) : Guid.Parse(Convert.ToString(value, CultureInfo.InvariantCulture));

    public static string ToText(object value) => value switch
    {
        string s => s,
        double d => d.ToString(CultureInfo.InvariantCulture),
        byte[] b => Encoding.UTF8.GetString(b),
        _ => Convert.ToString(value, CultureInfo.InvariantCulture)
    };
}
