// Part of the stand-in for SQL Server: reading request payloads and writing TDS tokens.
using System.Buffers.Binary;
using System.Text;

namespace SqlServerStandIn
{
    internal sealed class TdsReader
    {
        private readonly byte[] data;

        public TdsReader(byte[] data)
        {
            this.data = data;
        }

        public int Position { get; set; }

        public int Remaining => data.Length - Position;

        public byte Byte() => data[Position++];

        public int UShort()
        {
            int value = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(Position));
            Position += 2;
            return value;
        }

        public int Int()
        {
            int value = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(Position));
            Position += 4;
            return value;
        }

        public long Long()
        {
            long value = BinaryPrimitives.ReadInt64LittleEndian(data.AsSpan(Position));
            Position += 8;
            return value;
        }

        public byte[] Bytes(int count)
        {
            byte[] value = data.AsSpan(Position, count).ToArray();
            Position += count;
            return value;
        }

        public string Chars(int count) => Encoding.Unicode.GetString(Bytes(count * 2));

        public string BVarChar() => Chars(Byte());

        public void SkipAllHeaders()
        {
            int start = Position;
            Position = start + Int();
        }

        // Partially length-prefixed value: 8-byte total length, then chunks ended by a zero-length chunk.
        public byte[] Plp()
        {
            if ((ulong)Long() == ulong.MaxValue)
            {
                return null;
            }

            using var buffer = new MemoryStream();
            for (int length = Int(); length != 0; length = Int())
            {
                buffer.Write(data, Position, length);
                Position += length;
            }

            return buffer.ToArray();
        }
    }

    internal sealed class TdsWriter
    {
        public const int DoneMore = 0x01;
        public const int DoneError = 0x02;
        public const int DoneCount = 0x10;
        public const int DoneAttention = 0x20;

        // Latin1_General_CI_AS.
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly MemoryStream buffer = new MemoryStream();

        public int Length => (int)buffer.Length;

        public void Byte(int value) => buffer.WriteByte((byte)value);

        public void UShort(int value)
        {
            Byte(value);
            Byte(value >> 8);
        }

        public void Int(int value)
        {
            UShort(value);
            UShort(value >> 16);
        }

        public void Long(long value)
        {
            Int((int)value);
            Int((int)(value >> 32));
        }

        public void Bytes(byte[] value) => buffer.Write(value);

        public void BVarChar(string value)
        {
            Byte(value.Length);
            Bytes(Encoding.Unicode.GetBytes(value));
        }

        public void Plp(byte[] value)
        {
            Long(value.Length);
            if (value.Length > 0)
            {
                Int(value.Length);
                Bytes(value);
            }

            Int(0);
        }

        public void Done(int token, int status, int command, long count)
        {
            Byte(token);
            UShort(status);
            UShort(command);
            Long(count);
        }

        // Clears DONE_MORE on the DONE token that starts at offset (the last one of a response).
        public void ClearMore(int offset)
        {
            byte[] raw = buffer.GetBuffer();
            raw[offset + 1] &= unchecked((byte)~DoneMore);
        }

        public void Error(int number, string message, string server)
        {
            message = message.Length > 4000 ? message.Substring(0, 4000) : message;
            Byte(0xAA);
            UShort(4 + 1 + 1 + 2 + (message.Length * 2) + 1 + (server.Length * 2) + 1 + 4);
            Int(number);
            // Every error gets state 1, severity 16, an empty procedure name and line number 1 in
            // this stub, whereas SQL Server sends each error's own state, severity, procedure and
            // line.
            Byte(1);
            Byte(16);
            UShort(message.Length);
            Bytes(Encoding.Unicode.GetBytes(message));
            BVarChar(server);
            BVarChar(string.Empty);
            Int(1);
        }

        public void EnvChange(int type, string newValue, string oldValue)
        {
            Byte(0xE3);
            UShort(1 + 1 + (newValue.Length * 2) + 1 + (oldValue.Length * 2));
            Byte(type);
            BVarChar(newValue);
            BVarChar(oldValue);
        }

        public void EnvChange(int type, byte[] newValue, byte[] oldValue)
        {
            newValue ??= Array.Empty<byte>();
            oldValue ??= Array.Empty<byte>();
            Byte(0xE3);
            UShort(1 + 1 + newValue.Length + 1 + oldValue.Length);
            Byte(type);
            Byte(newValue.Length);
            Bytes(newValue);
            Byte(oldValue.Length);
            Bytes(oldValue);
        }

        public byte[] ToArray() => buffer.ToArray();
    }
}
