// Part of the SQL Server stand-in: reading and writing the TDS messages that SqlClient exchanges
// with a server (packets, the login record, RPC parameters, and the result tokens).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// One TDS message: its type and its payload, joined from all of its packets.
    /// </summary>
    internal sealed class TdsMessage
    {
        public const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Login7 = 0x10, PreLogin = 0x12;

        public byte Type;
        public byte[] Data;

        /// <summary>
        /// Reads the packets of one message; null when the client has closed the connection.
        /// </summary>
        public static TdsMessage Read(Stream stream)
        {
            MemoryStream data = new MemoryStream();
            byte type = 0;
            while (true)
            {
                byte[] header = ReadExactly(stream, 8);
                if (header == null)
                {
                    return null;
                }
                type = header[0];
                int length = (header[2] << 8) | header[3];
                byte[] payload = ReadExactly(stream, length - 8);
                if (payload == null)
                {
                    return null;
                }
                data.Write(payload, 0, payload.Length);
                if ((header[1] & 0x01) != 0)
                {
                    return new TdsMessage { Type = type, Data = data.ToArray() };
                }
            }
        }

        /// <summary>
        /// Sends a reply, split into packets of the size agreed at login.
        /// </summary>
        public static void Write(Stream stream, byte type, byte[] data, int packetSize)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int size = Math.Min(packetSize - 8, data.Length - offset);
                bool last = offset + size == data.Length;
                byte[] packet = new byte[size + 8];
                packet[0] = type;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((size + 8) >> 8);
                packet[3] = (byte)(size + 8);
                packet[6] = packetId++;
                Buffer.BlockCopy(data, offset, packet, 8, size);
                stream.Write(packet, 0, packet.Length);
                offset += size;
            }
            while (offset < data.Length);
            stream.Flush();
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }
    }

    /// <summary>
    /// The parts of a LOGIN7 record that the stand-in uses.
    /// </summary>
    internal sealed class Login
    {
        public byte[] TdsVersion;
        public int PacketSize;
        public string UserName;
        public string Password;
        public string Database;

        public static Login Parse(byte[] data)
        {
            Login login = new Login();
            login.TdsVersion = new byte[] { data[7], data[6], data[5], data[4] };
            login.PacketSize = BitConverter.ToInt32(data, 8);
            login.UserName = Field(data, 40, false);
            login.Password = Field(data, 44, true);
            login.Database = Field(data, 68, false);
            return login;
        }

        /// <summary>
        /// A field given by its offset and length in characters; the password's bytes are
        /// scrambled (nibbles swapped, then XOR 0xA5), which is undone here.
        /// </summary>
        private static string Field(byte[] data, int position, bool password)
        {
            int offset = BitConverter.ToUInt16(data, position);
            int length = BitConverter.ToUInt16(data, position + 2) * 2;
            byte[] bytes = new byte[length];
            Buffer.BlockCopy(data, offset, bytes, 0, length);
            if (password)
            {
                for (int i = 0; i < length; i++)
                {
                    int b = bytes[i] ^ 0xA5;
                    bytes[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
                }
            }
            return Encoding.Unicode.GetString(bytes);
        }
    }

    /// <summary>
    /// Reads the request messages: the headers before a batch or an RPC, and RPC parameters.
    /// </summary>
    internal sealed class TdsReader
    {
        private readonly byte[] _data;
        private int _position;

        public TdsReader(byte[] data)
        {
            _data = data;
        }

        public bool AtEnd { get { return _position >= _data.Length; } }

        public void SkipAllHeaders()
        {
            _position += BitConverter.ToInt32(_data, _position);
        }

        public string RestAsText()
        {
            return Encoding.Unicode.GetString(_data, _position, _data.Length - _position);
        }

        public byte Byte() { return _data[_position++]; }
        public ushort UShort() { _position += 2; return BitConverter.ToUInt16(_data, _position - 2); }
        public int Int() { _position += 4; return BitConverter.ToInt32(_data, _position - 4); }

        public byte[] Bytes(int count)
        {
            byte[] bytes = new byte[count];
            Buffer.BlockCopy(_data, _position, bytes, 0, count);
            _position += count;
            return bytes;
        }

        public string Chars(int count)
        {
            return Encoding.Unicode.GetString(Bytes(count * 2));
        }

        /// <summary>
        /// An RPC parameter: its name and its value as a .NET value (DBNull for NULL).
        /// </summary>
        public KeyValuePair<string, object> Parameter()
        {
            string name = Chars(Byte());
            Byte(); // status flags
            byte type = Byte();
            object value;
            switch (type)
            {
                case 0x24: // uniqueidentifier
                    Byte();
                    value = Byte() == 0 ? (object)DBNull.Value : new Guid(Bytes(16));
                    break;
                case 0x26: // int, tinyint, smallint
                    Byte();
                    value = Integer(Byte());
                    break;
                case 0x6D: // float
                    Byte();
                    value = Byte() == 0 ? DBNull.Value : (object)BitConverter.ToDouble(Bytes(8), 0);
                    break;
                case 0x6F: // datetime
                    Byte();
                    if (Byte() == 0)
                    {
                        value = DBNull.Value;
                        break;
                    }
                    int days = Int();
                    uint ticks = (uint)Int();
                    value = new DateTime(1900, 1, 1).AddDays(days).AddMilliseconds(Math.Round(ticks / 0.3));
                    break;
                case 0xE7: // nvarchar
                    ushort maxLength = UShort();
                    Bytes(5); // collation
                    value = maxLength == 0xFFFF ? Plp() : Text(UShort());
                    break;
                default:
                    throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported.");
            }
            return new KeyValuePair<string, object>(name, value);
        }

        private object Integer(int length)
        {
            switch (length)
            {
                case 0: return DBNull.Value;
                case 1: return Byte();
                case 2: return (short)UShort();
                default: return Int();
            }
        }

        private object Text(int length)
        {
            return length == 0xFFFF ? (object)DBNull.Value : Encoding.Unicode.GetString(Bytes(length));
        }

        /// <summary>
        /// A value sent in chunks (nvarchar(max)).
        /// </summary>
        private object Plp()
        {
            long total = BitConverter.ToInt64(Bytes(8), 0);
            if (total == -1)
            {
                return DBNull.Value;
            }
            MemoryStream text = new MemoryStream();
            int chunk;
            while ((chunk = Int()) != 0)
            {
                text.Write(_data, _position, chunk);
                _position += chunk;
            }
            return Encoding.Unicode.GetString(text.ToArray());
        }
    }

    /// <summary>
    /// Builds a reply out of TDS tokens.
    /// </summary>
    internal sealed class TdsWriter
    {
        public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10;
        public const ushort CmdSelect = 0xC1, CmdInsert = 0xC3, CmdDelete = 0xC4, CmdUpdate = 0xC5;

        /// <summary>
        /// Latin1_General_CI_AS, the collation the stand-in reports for all text.
        /// </summary>
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly MemoryStream _stream = new MemoryStream();

        public byte[] ToArray() { return _stream.ToArray(); }
        public int Length { get { return (int)_stream.Length; } }

        public void Byte(int value) { _stream.WriteByte((byte)value); }
        public void UShort(int value) { Bytes(BitConverter.GetBytes((ushort)value)); }
        public void Int(int value) { Bytes(BitConverter.GetBytes(value)); }
        public void Long(long value) { Bytes(BitConverter.GetBytes(value)); }
        public void Bytes(byte[] bytes) { _stream.Write(bytes, 0, bytes.Length); }

        /// <summary>
        /// A string with a one-byte length in characters.
        /// </summary>
        public void BText(string text)
        {
            text = text ?? "";
            Byte(text.Length);
            Bytes(Encoding.Unicode.GetBytes(text));
        }

        /// <summary>
        /// A string with a two-byte length in characters.
        /// </summary>
        public void UsText(string text)
        {
            text = text ?? "";
            UShort(text.Length);
            Bytes(Encoding.Unicode.GetBytes(text));
        }

        /// <summary>
        /// A token with a two-byte length before its body.
        /// </summary>
        public void Token(byte token, Action<TdsWriter> body)
        {
            TdsWriter inner = new TdsWriter();
            body(inner);
            Byte(token);
            UShort(inner.Length);
            Bytes(inner.ToArray());
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            Token(0xE3, w => { w.Byte(type); w.BText(newValue); w.BText(oldValue); });
        }

        public void Done(byte token, ushort status, ushort command, long count)
        {
            Byte(token);
            UShort(status);
            UShort(command);
            Long(count);
        }

        public void Error(int number, byte state, byte severity, string message, string server)
        {
            Token(0xAA, w =>
            {
                w.Int(number);
                w.Byte(state);
                w.Byte(severity);
                w.UsText(message);
                w.BText(server);
                w.BText("");
                w.Int(1);
            });
        }
    }
}
