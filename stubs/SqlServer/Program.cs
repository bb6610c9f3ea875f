// Stand-in for SQL Server used by ReportSuper's runs and tests; it is not SQL Server: it speaks enough TDS for Mono's System.Data.SqlClient and runs the T-SQL on a SQLite file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: dotnet SqlServer.dll <port> <sqlite-db-file> <schema.sql>");
                return 2;
            }
            Database database;
            try { database = new Database(args[1], args[2]); }
            catch (Exception e)
            {
                Console.Error.WriteLine("SqlServer stand-in: " + e.Message);
                return 1;
            }
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"SqlServer stand-in listening on 127.0.0.1:{port} (database file {args[1]})");
            while (true)
            {
                try
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => new TdsConnection(client, database).Serve()) { IsBackground = true }.Start();
                }
                catch (Exception e) { Console.Error.WriteLine("accept: " + e.Message); }
            }
        }
    }

    // One client connection: reads TDS messages, answers each one.
    sealed class TdsConnection
    {
        const byte PreLogin = 0x12, Login7 = 0x10, SqlBatch = 0x01, Rpc = 0x03, Attention = 0x06, Reply = 0x04;
        const byte TokenDone = 0xFD, TokenDoneProc = 0xFE, TokenDoneInProc = 0xFF;
        const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS

        readonly TcpClient client;
        readonly Database database;
        NetworkStream stream;
        int packetSize = 4096;

        public TdsConnection(TcpClient client, Database database)
        {
            this.client = client;
            this.database = database;
        }

        public void Serve()
        {
            try
            {
                using (client)
                using (Session session = database.OpenSession())
                {
                    stream = client.GetStream();
                    while (ReadMessage(out byte type, out byte[] data))
                    {
                        bool rpc = type == Rpc;
                        byte[] answer;
                        try { answer = Answer(type, data, session); }
                        catch (Exception e) { answer = ErrorAnswer(e.Message, rpc); }
                        Send(answer);
                        if (type == Login7) packetSize = pendingPacketSize;
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException) { }
            catch (Exception e) { Console.Error.WriteLine("connection: " + e); }
        }

        bool ReadMessage(out byte type, out byte[] data)
        {
            type = 0;
            var message = new MemoryStream();
            var header = new byte[8];
            while (true)
            {
                if (!ReadExactly(header, 8)) { data = null; return false; }
                type = header[0];
                int length = header[2] << 8 | header[3];
                var body = new byte[Math.Max(length - 8, 0)];
                if (!ReadExactly(body, body.Length)) { data = null; return false; }
                message.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0) break;
            }
            data = message.ToArray();
            return true;
        }

        bool ReadExactly(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0) return false;
                read += n;
            }
            return true;
        }

        void Send(byte[] payload)
        {
            int max = packetSize - 8, offset = 0;
            byte packetId = 1;
            do
            {
                int n = Math.Min(max, payload.Length - offset);
                bool last = offset + n == payload.Length;
                byte[] header = { Reply, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, packetId++, 0 };
                stream.Write(header, 0, 8);
                stream.Write(payload, offset, n);
                offset += n;
            } while (offset < payload.Length);
            stream.Flush();
        }

        byte[] Answer(byte type, byte[] data, Session session)
        {
            switch (type)
            {
                case PreLogin:
                    return PreLoginAnswer();
                case Login7:
                    return LoginAnswer(data);
                case SqlBatch:
                {
                    int headers = BitConverter.ToInt32(data, 0);
                    string sql = Encoding.Unicode.GetString(data, headers, data.Length - headers);
                    return ResultAnswer(session.RunBatch(sql, null), false);
                }
                case Rpc:
                    return RpcAnswer(data, session);
                case Attention:
                {
                    var w = new TokenWriter();
                    // An attention gets only a done-attention token. Because messages are handled
                    // one at a time, a batch that is running is not cancelled, whereas SQL Server
                    // stops the running request.
                    w.Done(TokenDone, DoneAttention, 0, 0);
                    return w.ToArray();
                }
                default:
                    throw new NotSupportedException($"TDS message type 0x{type:X2} is not supported by the stand-in");
            }
        }

        // PRELOGIN: version, no encryption, so the client sends LOGIN7 in the clear.
        static byte[] PreLoginAnswer()
        {
            var options = new List<(byte Token, byte[] Data)>
            {
                (0x00, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), // VERSION 15.0.2000
                (0x01, new byte[] { 0x02 }),                    // ENCRYPTION: not supported
                (0x02, new byte[] { 0x00 }),                    // INSTOPT
                (0x03, new byte[0]),                            // THREADID
                (0x04, new byte[] { 0x00 }),                    // MARS off
            };
            var w = new TokenWriter();
            int offset = options.Count * 5 + 1;
            foreach (var option in options)
            {
                w.Byte(option.Token);
                w.UShortBigEndian(offset);
                w.UShortBigEndian(option.Data.Length);
                offset += option.Data.Length;
            }
            w.Byte(0xFF);
            foreach (var option in options) w.Bytes(option.Data);
            return w.ToArray();
        }

        int pendingPacketSize = 4096;

        byte[] LoginAnswer(byte[] data)
        {
            // Credentials are never checked and the requested database name is echoed back without
            // being verified, so every login succeeds here, whereas SQL Server authenticates the
            // user and fails the login for an unknown database.
            int requested = BitConverter.ToInt32(data, 8);
            pendingPacketSize = requested >= 512 && requested <= 32767 ? requested : 4096;
            int dbOffset = BitConverter.ToUInt16(data, 68), dbLength = BitConverter.ToUInt16(data, 70);
            string db = dbLength > 0 ? Encoding.Unicode.GetString(data, dbOffset, dbLength * 2) : "master";

            var w = new TokenWriter();
            w.EnvChange(1, b => { b.BVarChar(db); b.BVarChar("master"); });
            w.EnvChange(7, b => { b.Byte((byte)Collation.Length); b.Bytes(Collation); b.Byte(0); });
            w.EnvChange(2, b => { b.BVarChar("us_english"); b.BVarChar(""); });
            w.EnvChange(4, b => { b.BVarChar(pendingPacketSize.ToString()); b.BVarChar("4096"); });
            w.Token(0xAD, b =>
            {
                b.Byte(1);                          // interface: SQL
                b.Bytes(new byte[] { 0x74, 0, 0, 4 }); // TDS 7.4
                b.BVarChar("ReportSuper SqlServer stand-in");
                b.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
            });
            w.Done(TokenDone, 0, 0, 0);
            return w.ToArray();
        }

        // RPC: sp_executesql (by id 10 or by name) or a stored procedure by name; parameters carry typed values.
        byte[] RpcAnswer(byte[] data, Session session)
        {
            var r = new PayloadReader(data) { Position = BitConverter.ToInt32(data, 0) };
            ushort nameLength = r.UShort();
            string name = nameLength == 0xFFFF ? ProcedureById(r.UShort()) : r.Utf16(nameLength);
            r.UShort(); // option flags
            var args = new List<KeyValuePair<string, object>>();
            while (r.Position < data.Length && data[r.Position] != 0x80 && data[r.Position] != 0xFF)
            {
                string paramName = r.Utf16(r.Byte());
                r.Byte(); // status flags
                object value = r.TypedValue();
                args.Add(new KeyValuePair<string, object>(paramName.Length == 0 ? null : paramName, value));
            }
            Outcome outcome;
            if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || name.EndsWith(".sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                if (args.Count == 0) throw new InvalidOperationException("sp_executesql expects the parameter '@statement'.");
                // The second argument, the parameter declarations, is skipped and values keep the
                // types they arrived with, whereas SQL Server converts each value to the type
                // declared there.
                var variables = args.Skip(2).Where(a => a.Key != null).ToDictionary(a => a.Key, a => a.Value, StringComparer.OrdinalIgnoreCase);
                outcome = session.RunBatch(Convert.ToString(args[0].Value), variables);
            }
            else
                outcome = session.RunProcedure(name, args);
            return ResultAnswer(outcome, true);
        }

        /// <summary>
        /// Only procedure id 10 is accepted; SQL Server also serves the other well-known procedure
        /// ids, such as those for prepared statements and cursors, which this stub rejects with an
        /// error.
        /// </summary>
        static string ProcedureById(ushort id) =>
            id == 10 ? "sp_executesql" : throw new NotSupportedException($"RPC procedure id {id} is not supported by the stand-in (only sp_executesql, id 10)");

        static byte[] ErrorAnswer(string message, bool rpc)
        {
            var w = new TokenWriter();
            w.Error(message);
            w.Done(rpc ? TokenDoneProc : TokenDone, DoneError, 0, 0);
            return w.ToArray();
        }

        static byte[] ResultAnswer(Outcome outcome, bool rpc)
        {
            var w = new TokenWriter();
            for (int i = 0; i < outcome.Results.Count; i++)
            {
                ResultSet result = outcome.Results[i];
                bool more = rpc || i < outcome.Results.Count - 1 || outcome.Error != null;
                ushort status = more ? DoneMore : (ushort)0;
                long count = result.RowsAffected;
                ushort command = 0;
                if (result.Columns != null)
                {
                    WriteResultSet(w, result);
                    count = result.Rows.Count;
                    command = 0xC1; // SELECT
                }
                if (count >= 0) status |= DoneCount;
                w.Done(rpc ? TokenDoneInProc : TokenDone, status, command, Math.Max(count, 0));
            }
            if (outcome.Error != null)
            {
                w.Error(outcome.Error);
                w.Done(rpc ? TokenDoneProc : TokenDone, DoneError, 0, 0);
            }
            else if (rpc)
            {
                // The return status is always 0 here, whereas SQL Server returns the value the
                // procedure itself returned.
                w.Byte(0x79); // RETURNSTATUS
                w.Int(0);
                w.Done(TokenDoneProc, 0, 0, 0);
            }
            else if (outcome.Results.Count == 0)
                w.Done(TokenDone, 0, 0, 0);
            return w.ToArray();
        }

        // COLMETADATA then one ROW per row; strings longer than 4000 characters make their column nvarchar(max).
        static void WriteResultSet(TokenWriter w, ResultSet result)
        {
            var columns = result.Columns;
            // Every column is flagged nullable, and text columns are declared with an 8000-byte
            // length, or max only when some value exceeds 4000 characters, whereas SQL Server
            // describes each column with its declared type, length and nullability.
            var isMax = columns.Select((c, i) => c.Kind == ColumnKind.String && result.Rows.Any(row => row[i] is string s && s.Length > 4000)).ToArray();
            w.Byte(0x81);
            w.UShort(columns.Count);
            for (int i = 0; i < columns.Count; i++)
            {
                ResultColumn c = columns[i];
                w.Int(0);       // user type
                w.UShort(0x01); // flags: nullable
                switch (c.Kind)
                {
                    case ColumnKind.TinyInt: w.Byte(0x26); w.Byte(1); break;
                    case ColumnKind.SmallInt: w.Byte(0x26); w.Byte(2); break;
                    case ColumnKind.Int: w.Byte(0x26); w.Byte(4); break;
                    case ColumnKind.BigInt: w.Byte(0x26); w.Byte(8); break;
                    case ColumnKind.Decimal: w.Byte(0x6A); w.Byte(17); w.Byte(c.Precision); w.Byte(c.Scale); break;
                    case ColumnKind.Float: w.Byte(0x6D); w.Byte(8); break;
                    case ColumnKind.DateTime: w.Byte(0x6F); w.Byte(8); break;
                    case ColumnKind.Bit: w.Byte(0x68); w.Byte(1); break;
                    case ColumnKind.Guid: w.Byte(0x24); w.Byte(16); break;
                    case ColumnKind.Binary: w.Byte(0xA5); w.UShort(0xFFFF); break;
                    default: w.Byte(0xE7); w.UShort(isMax[i] ? 0xFFFF : 8000); w.Bytes(Collation); break;
                }
                w.BVarChar(c.Name.Length > 128 ? c.Name.Substring(0, 128) : c.Name);
            }
            foreach (object[] row in result.Rows)
            {
                w.Byte(0xD1);
                for (int i = 0; i < columns.Count; i++)
                    WriteValue(w, columns[i], isMax[i], row[i]);
            }
        }

        static void WriteValue(TokenWriter w, ResultColumn c, bool isMax, object value)
        {
            switch (c.Kind)
            {
                case ColumnKind.String when isMax:
                    w.Plp(value == null ? null : Encoding.Unicode.GetBytes((string)value));
                    return;
                case ColumnKind.String:
                    if (value == null) { w.UShort(0xFFFF); return; }
                    byte[] text = Encoding.Unicode.GetBytes((string)value);
                    w.UShort(text.Length);
                    w.Bytes(text);
                    return;
                case ColumnKind.Binary:
                    w.Plp((byte[])value);
                    return;
            }
            if (value == null) { w.Byte(0); return; }
            switch (c.Kind)
            {
                case ColumnKind.TinyInt: w.Byte(1); w.Byte((byte)value); break;
                case ColumnKind.SmallInt: w.Byte(2); w.Bytes(BitConverter.GetBytes((short)value)); break;
                case ColumnKind.Int: w.Byte(4); w.Int((int)value); break;
                case ColumnKind.BigInt: w.Byte(8); w.Bytes(BitConverter.GetBytes((long)value)); break;
                case ColumnKind.Float: w.Byte(8); w.Bytes(BitConverter.GetBytes((double)value)); break;
                case ColumnKind.Bit: w.Byte(1); w.Byte((bool)value ? (byte)1 : (byte)0); break;
                case ColumnKind.Guid: w.Byte(16); w.Bytes(((Guid)value).ToByteArray()); break;
                case ColumnKind.DateTime:
                {
                    var d = (DateTime)value;
                    int days = (int)(d.Date - new DateTime(1900, 1, 1)).TotalDays;
                    long ticks = (long)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3);
                    w.Byte(8);
                    w.Int(days);
                    w.Int((int)Math.Min(ticks, 25919999));
                    break;
                }
                case ColumnKind.Decimal:
                {
                    var m = (decimal)value;
                    string digits = Math.Abs(m).ToString("F" + c.Scale, System.Globalization.CultureInfo.InvariantCulture).Replace(".", "");
                    byte[] magnitude = BigInteger.Parse(digits).ToByteArray(isUnsigned: true, isBigEndian: false);
                    w.Byte(17);
                    w.Byte(m < 0 ? (byte)0 : (byte)1);
                    w.Bytes(magnitude);
                    w.Bytes(new byte[16 - magnitude.Length]);
                    break;
                }
            }
        }
    }

    // Builds the payload of an answer (little-endian, as TDS tokens are).
    sealed class TokenWriter
    {
        readonly MemoryStream buffer = new MemoryStream();

        public byte[] ToArray() => buffer.ToArray();
        public void Byte(byte b) => buffer.WriteByte(b);
        public void Bytes(byte[] bytes) => buffer.Write(bytes, 0, bytes.Length);
        public void UShort(int v) { Byte((byte)v); Byte((byte)(v >> 8)); }
        public void UShortBigEndian(int v) { Byte((byte)(v >> 8)); Byte((byte)v); }
        public void Int(int v) => Bytes(BitConverter.GetBytes(v));
        public void Long(long v) => Bytes(BitConverter.GetBytes(v));

        public void BVarChar(string s)
        {
            Byte((byte)s.Length);
            Bytes(Encoding.Unicode.GetBytes(s));
        }

        public void UsVarChar(string s)
        {
            UShort(s.Length);
            Bytes(Encoding.Unicode.GetBytes(s));
        }

        // A token with a 2-byte length before its body.
        public void Token(byte token, Action<TokenWriter> body)
        {
            var inner = new TokenWriter();
            body(inner);
            byte[] bytes = inner.ToArray();
            Byte(token);
            UShort(bytes.Length);
            Bytes(bytes);
        }

        public void EnvChange(byte type, Action<TokenWriter> values) => Token(0xE3, b => { b.Byte(type); values(b); });

        public void Done(byte token, ushort status, ushort command, long count)
        {
            Byte(token);
            UShort(status);
            UShort(command);
            Long(count);
        }

        public void Error(string message)
        {
            if (message.Length > 4000) message = message.Substring(0, 4000);
            Token(0xAA, b =>
            {
                b.Int(50000); // number
                b.Byte(1);    // state
                b.Byte(16);   // class
                b.UsVarChar(message);
                b.BVarChar("SqlServer stand-in");
                b.BVarChar("");
                b.Int(1);     // line
            });
        }

        // Partially length-prefixed value: total length, one chunk, terminator; null is all ones.
        public void Plp(byte[] bytes)
        {
            if (bytes == null) { Long(-1); return; }
            Long(bytes.Length);
            if (bytes.Length > 0) { Int(bytes.Length); Bytes(bytes); }
            Int(0);
        }
    }

    // Reads an RPC request's parameters: TYPE_INFO then the value.
    sealed class PayloadReader
    {
        readonly byte[] data;
        public int Position;

        public PayloadReader(byte[] data) { this.data = data; }

        public byte Byte() => data[Position++];
        public ushort UShort() { ushort v = BitConverter.ToUInt16(data, Position); Position += 2; return v; }
        public int Int() { int v = BitConverter.ToInt32(data, Position); Position += 4; return v; }
        public byte[] Bytes(int n) { var b = new byte[n]; Array.Copy(data, Position, b, 0, n); Position += n; return b; }
        public string Utf16(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));

        public object TypedValue()
        {
            byte type = Byte();
            switch (type)
            {
                case 0x1F: return null;                                       // NULLTYPE
                case 0x30: return Byte();                                     // TINYINT
                case 0x32: return Byte() != 0;                                // BIT
                case 0x34: return BitConverter.ToInt16(Bytes(2), 0);          // SMALLINT
                case 0x38: return Int();                                      // INT
                case 0x7F: return BitConverter.ToInt64(Bytes(8), 0);          // BIGINT
                case 0x3B: return (double)BitConverter.ToSingle(Bytes(4), 0); // REAL
                case 0x3E: return BitConverter.ToDouble(Bytes(8), 0);         // FLOAT
                case 0x3D: return DateTimeValue(8);                           // DATETIME
                case 0x3A: return DateTimeValue(4);                           // SMALLDATETIME
                case 0x3C: return MoneyValue(8);                              // MONEY
                case 0x7A: return MoneyValue(4);                              // SMALLMONEY
                case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F:
                {
                    Byte(); // max length
                    int length = Byte();
                    if (length == 0) return null;
                    switch (type)
                    {
                        case 0x24: return new Guid(Bytes(16));
                        case 0x26: return length == 1 ? Byte() : length == 2 ? BitConverter.ToInt16(Bytes(2), 0) : length == 4 ? Int() : (object)BitConverter.ToInt64(Bytes(8), 0);
                        case 0x68: return Byte() != 0;
                        case 0x6D: return length == 4 ? BitConverter.ToSingle(Bytes(4), 0) : BitConverter.ToDouble(Bytes(8), 0);
                        case 0x6E: return MoneyValue(length);
                        default: return DateTimeValue(length);
                    }
                }
                case 0x37: case 0x3F: case 0x6A: case 0x6C: // DECIMAL / NUMERIC
                {
                    Byte(); // max length
                    Byte(); // precision
                    byte scale = Byte();
                    int length = Byte();
                    if (length == 0) return null;
                    bool positive = Byte() == 1;
                    var magnitude = new BigInteger(Bytes(length - 1), isUnsigned: true, isBigEndian: false);
                    decimal value = (decimal)magnitude / (decimal)BigInteger.Pow(10, scale);
                    return positive ? value : -value;
                }
                case 0x28: // DATE
                {
                    int length = Byte();
                    return length == 0 ? null : (object)new DateTime(1, 1, 1).AddDays(Days3());
                }
                case 0x29: case 0x2A: case 0x2B: // TIME, DATETIME2, DATETIMEOFFSET
                {
                    byte scale = Byte();
                    int length = Byte();
                    if (length == 0) return null;
                    int timeLength = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                    byte[] timeBytes = Bytes(timeLength);
                    long units = 0;
                    for (int k = timeLength - 1; k >= 0; k--) units = units << 8 | timeBytes[k];
                    var time = TimeSpan.FromTicks(units * (long)Math.Pow(10, 7 - scale));
                    if (type == 0x29) return time;
                    DateTime value = new DateTime(1, 1, 1).AddDays(Days3()) + time;
                    if (type == 0x2B) value = value.AddMinutes(BitConverter.ToInt16(Bytes(2), 0)); // stored as UTC plus offset
                    return value;
                }
                case 0xA5: case 0xA7: case 0xAD: case 0xAF: case 0xE7: case 0xEF: // (VAR)BINARY, (VAR)CHAR, N(VAR)CHAR
                {
                    int maxLength = UShort();
                    bool isText = type != 0xA5 && type != 0xAD;
                    if (isText) Bytes(5); // collation
                    byte[] bytes;
                    if (maxLength == 0xFFFF) bytes = PlpValue();
                    else
                    {
                        int length = UShort();
                        bytes = length == 0xFFFF ? null : Bytes(length);
                    }
                    if (bytes == null) return null;
                    if (!isText) return bytes;
                    return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
                }
                case 0x22: case 0x23: case 0x63: // IMAGE, TEXT, NTEXT
                {
                    Int(); // max length
                    if (type != 0x22) Bytes(5);
                    int length = Int();
                    if (length == -1) return null;
                    byte[] bytes = Bytes(length);
                    return type == 0x22 ? bytes : type == 0x63 ? Encoding.Unicode.GetString(bytes) : (object)Encoding.Latin1.GetString(bytes);
                }
                default:
                    throw new NotSupportedException($"parameter type 0x{type:X2} is not supported by the stand-in");
            }
        }

        int Days3() { byte[] b = Bytes(3); return b[0] | b[1] << 8 | b[2] << 16; }

        object DateTimeValue(int length)
        {
            if (length == 4)
            {
                int days = UShort(), minutes = UShort();
                return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(minutes);
            }
            int day = Int();
            uint ticks = (uint)Int();
            return new DateTime(1900, 1, 1).AddDays(day).AddMilliseconds(Math.Round(ticks * 10 / 3.0));
        }

        object MoneyValue(int length)
        {
            long units = length == 4 ? Int() : (long)Int() << 32 | (uint)Int();
            return units / 10000m;
        }

        // Partially length-prefixed: 8-byte total (all ones for NULL), then chunks with 4-byte lengths until a 0.
        byte[] PlpValue()
        {
            ulong total = BitConverter.ToUInt64(Bytes(8), 0);
            if (total == ulong.MaxValue) return null;
            var result = new MemoryStream();
            for (int chunk = Int(); chunk != 0; chunk = Int())
                result.Write(Bytes(chunk), 0, chunk);
            return result.ToArray();
        }
    }
}
