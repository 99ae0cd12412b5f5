// Stand-in for SQL Server, for tries and tests on machines that have none. It is not a database
// server: it speaks the part of TDS 7.4 that System.Data.SqlClient uses (PRELOGIN without
// encryption, LOGIN7, SQL batches, sp_executesql calls and MARS sessions) on 127.0.0.1 and hands
// every statement to SQLite. Every column goes back as nvarchar(max); every value comes from SQLite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public class StandInServer
    {
        private readonly string dbFile, user, password;
        private TcpListener listener;

        public StandInServer(string dbFile, string user, string password)
        {
            this.dbFile = dbFile;
            this.user = user;
            this.password = password;
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public static void Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("Usage: SqlServerStandIn <port> <sqlite file> <user> <password> [<sql file to run first>]");
                return;
            }
            StandInServer server = new StandInServer(args[1], args[2], args[3]);
            if (args.Length > 4)
                server.RunSql(File.ReadAllText(args[4]));
            server.Start(int.Parse(args[0]));
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        public void RunSql(string sql)
        {
            using (SqliteConnection db = Open())
            using (SqliteCommand command = db.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        internal SqliteConnection Open()
        {
            SqliteConnection db = new SqliteConnection("Data Source=" + dbFile);
            db.Open();
            return db;
        }

        internal bool Accepts(string loginUser, string loginPassword)
        {
            return loginUser == user && loginPassword == password;
        }

        /// <summary>
        /// Port 0 takes a free port; Port tells which.
        /// </summary>
        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = listener.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    new Thread(() => new TdsConnection(this, client).Run()) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }
    }

    /// <summary>
    /// One client connection. Requests are read and answered on one thread, one message at a
    /// time; with MARS each session keeps its own message buffer, sequence numbers and window.
    /// </summary>
    internal class TdsConnection
    {
        private const byte SMP_SYN = 0x01, SMP_ACK = 0x02, SMP_FIN = 0x04, SMP_DATA = 0x08;
        private const byte TDS_BATCH = 0x01, TDS_RPC = 0x03, TDS_REPLY = 0x04, TDS_LOGIN7 = 0x10, TDS_PRELOGIN = 0x12;
        private const ushort DONE_MORE = 0x01, DONE_ERROR = 0x02, DONE_COUNT = 0x10;
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private class Session
        {
            public ushort Id;
            public bool Mars;
            public MemoryStream Message = new MemoryStream();
            public uint Sent, Received, Window = 4;
            public Queue<byte[]> Pending = new Queue<byte[]>();
        }

        private readonly StandInServer server;
        private readonly TcpClient client;
        private readonly Stream stream;
        private readonly Dictionary<ushort, Session> sessions = new Dictionary<ushort, Session>();
        private SqliteConnection db;
        private int packetSize = 4096;
        private bool closeAfterReply;

        public TdsConnection(StandInServer server, TcpClient client)
        {
            this.server = server;
            this.client = client;
            stream = client.GetStream();
        }

        public void Run()
        {
            Session plain = new Session();
            byte[] head = new byte[16];
            try
            {
                while (!closeAfterReply)
                {
                    stream.ReadExactly(head, 0, 1);
                    if (head[0] == 0x53)
                    {
                        stream.ReadExactly(head, 1, 15);
                        ushort id = BitConverter.ToUInt16(head, 2);
                        byte[] payload = new byte[BitConverter.ToUInt32(head, 4) - 16];
                        stream.ReadExactly(payload);
                        if (head[1] == SMP_SYN)
                            sessions[id] = new Session { Id = id, Mars = true };
                        else if (head[1] == SMP_FIN)
                            sessions.Remove(id);
                        else if (sessions.TryGetValue(id, out Session session))
                        {
                            session.Window = BitConverter.ToUInt32(head, 12);
                            if (head[1] == SMP_DATA)
                            {
                                session.Received = BitConverter.ToUInt32(head, 8);
                                // A message that is not complete yet gets an ACK, so the client
                                // may go on sending its packets.
                                if (!TakePackets(session, payload))
                                    WriteSmp(SMP_ACK, session, Array.Empty<byte>());
                            }
                            Flush(session);
                        }
                    }
                    else
                    {
                        stream.ReadExactly(head, 1, 7);
                        byte[] packet = new byte[(head[2] << 8) | head[3]];
                        Array.Copy(head, packet, 8);
                        stream.ReadExactly(packet, 8, packet.Length - 8);
                        TakePackets(plain, packet);
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                db?.Dispose();
                client.Close();
            }
        }

        /// <summary>
        /// Adds the TDS packets of one read to the session's message; true when one was answered.
        /// </summary>
        private bool TakePackets(Session session, byte[] data)
        {
            bool answered = false;
            for (int pos = 0; pos < data.Length;)
            {
                byte type = data[pos];
                bool last = (data[pos + 1] & 0x01) != 0;
                int length = (data[pos + 2] << 8) | data[pos + 3];
                session.Message.Write(data, pos + 8, length - 8);
                pos += length;
                if (last)
                {
                    byte[] message = session.Message.ToArray();
                    session.Message.SetLength(0);
                    Send(session, Answer(type, message));
                    answered = true;
                }
            }
            return answered;
        }

        private byte[] Answer(byte type, byte[] message)
        {
            switch (type)
            {
                case TDS_PRELOGIN:
                    return PreLogin();
                case TDS_LOGIN7:
                    return Login(message);
                case TDS_BATCH:
                    int headers = BitConverter.ToInt32(message, 0);
                    return Execute(Encoding.Unicode.GetString(message, headers, message.Length - headers), new List<KeyValuePair<string, object>>());
                case TDS_RPC:
                    return Rpc(message);
                default:
                    return Reply(w => { Error(w, 1, 16, "Request type " + type + " is not supported by the stand-in."); Done(w, DONE_ERROR, 0); });
            }
        }

        private static byte[] PreLogin()
        {
            // Options VERSION, ENCRYPTION (not supported), INSTOPT (instance matches) and MARS (on),
            // each as token, big-endian offset and length, then the terminator and the data.
            byte[][] data = { new byte[6], new byte[] { 0x02 }, new byte[] { 0x00 }, new byte[] { 0x01 } };
            // VERSION goes out as six zero bytes, where SQL Server sends its own version number.
            byte[] tokens = { 0x00, 0x01, 0x02, 0x04 };
            MemoryStream reply = new MemoryStream();
            int offset = tokens.Length * 5 + 1;
            for (int i = 0; i < tokens.Length; i++)
            {
                reply.Write(new byte[] { tokens[i], (byte)(offset >> 8), (byte)offset, 0, (byte)data[i].Length });
                offset += data[i].Length;
            }
            reply.WriteByte(0xFF);
            foreach (byte[] option in data)
                reply.Write(option);
            return reply.ToArray();
        }

        private byte[] Login(byte[] message)
        {
            string loginUser = Encoding.Unicode.GetString(message, BitConverter.ToUInt16(message, 40), BitConverter.ToUInt16(message, 42) * 2);
            byte[] secret = new byte[BitConverter.ToUInt16(message, 46) * 2];
            Array.Copy(message, BitConverter.ToUInt16(message, 44), secret, 0, secret.Length);
            // LOGIN7 sends each password byte with its nibbles swapped and XORed with 0xA5.
            for (int i = 0; i < secret.Length; i++)
            {
                int b = secret[i] ^ 0xA5;
                secret[i] = (byte)(((b << 4) | (b >> 4)) & 0xFF);
            }
            if (!server.Accepts(loginUser, Encoding.Unicode.GetString(secret)))
            {
                closeAfterReply = true;
                return Reply(w => { Error(w, 18456, 14, "Login failed for user '" + loginUser + "'."); Done(w, DONE_ERROR, 0); });
            }
            db = server.Open();
            // Any positive packet size the client asks for is taken as it is, whereas SQL Server
            // keeps it within 512 to 32767 bytes.
            int requested = BitConverter.ToInt32(message, 8);
            string oldSize = packetSize.ToString();
            byte[] reply = Reply(w =>
            {
                // The database is always reported as main, SQLite's name for the opened file,
                // whatever database LOGIN7 named; SQL Server reports the requested or default
                // database.
                EnvChange(w, 1, e => { BVarchar(e, "main"); BVarchar(e, ""); });
                EnvChange(w, 7, e => { e.Write((byte)Collation.Length); e.Write(Collation); e.Write((byte)0); });
                Version sqlite = new Version(db.ServerVersion);
                Token(w, 0xAD, t =>
                {
                    t.Write((byte)1);
                    t.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                    BVarchar(t, "SqlServerStandIn (SQLite)");
                    // The login acknowledgement carries SQLite's version where SQL Server puts its
                    // own, so a client reading the server version from the login sees SQLite's
                    // numbers.
                    t.Write(new byte[] { (byte)sqlite.Major, (byte)sqlite.Minor, 0, (byte)Math.Max(sqlite.Build, 0) });
                });
                if (requested > 0)
                    EnvChange(w, 4, e => { BVarchar(e, requested.ToString()); BVarchar(e, oldSize); });
                Done(w, 0, 0);
            });
            if (requested > 0)
                packetSize = requested;
            return reply;
        }

        /// <summary>
        /// sp_executesql: the statement, the parameter list (not needed by SQLite), then the values,
        /// which are bound to SQLite by their names.
        /// </summary>
        private byte[] Rpc(byte[] message)
        {
            try
            {
                int pos = BitConverter.ToInt32(message, 0);
                int nameLength = BitConverter.ToUInt16(message, pos);
                pos += 2;
                string procedure = "sp_executesql";
                if (nameLength == 0xFFFF)
                {
                    if (BitConverter.ToUInt16(message, pos) != 10)
                        procedure = "procedure " + BitConverter.ToUInt16(message, pos);
                    pos += 2;
                }
                else
                {
                    procedure = Encoding.Unicode.GetString(message, pos, nameLength * 2);
                    pos += nameLength * 2;
                }
                // Only sp_executesql is run; any other procedure, given by name or by number,
                // comes back as an error, where SQL Server would run it.
                if (!procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                    throw new NotSupportedException(procedure + " is not supported by the stand-in.");
                pos += 2;
                List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>();
                while (pos < message.Length)
                {
                    string name = Encoding.Unicode.GetString(message, pos + 1, message[pos] * 2);
                    pos += 1 + message[pos] * 2 + 1;
                    values.Add(new KeyValuePair<string, object>(name, ReadValue(message, ref pos)));
                }
                return Execute((string)values[0].Value, values.GetRange(2, values.Count - 2));
            }
            catch (Exception ex) when (ex is NotSupportedException || ex is ArgumentException || ex is IndexOutOfRangeException)
            {
                return Reply(w => { Error(w, 1, 16, ex.Message); Done(w, DONE_ERROR, 0); });
            }
        }

        /// <summary>
        /// Reads one RPC parameter value: INTN (the bigint time values) or NVARCHAR (the statement).
        /// </summary>
        private static object ReadValue(byte[] message, ref int pos)
        {
            byte type = message[pos++];
            if (type == 0x26)
            {
                int length = message[pos + 1];
                pos += 2 + length;
                switch (length)
                {
                    case 0: return null;
                    case 1: return (long)message[pos - 1];
                    case 2: return (long)BitConverter.ToInt16(message, pos - 2);
                    case 4: return (long)BitConverter.ToInt32(message, pos - 4);
                    default: return BitConverter.ToInt64(message, pos - 8);
                }
            }
            // Only INTN and NVARCHAR parameters are read; any other TDS type becomes an error,
            // where SQL Server takes them all.
            if (type != 0xE7)
                throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported by the stand-in.");
            int maxLength = BitConverter.ToUInt16(message, pos);
            pos += 2 + Collation.Length;
            if (maxLength != 0xFFFF)
            {
                int length = BitConverter.ToUInt16(message, pos);
                pos += 2;
                if (length == 0xFFFF)
                    return null;
                pos += length;
                return Encoding.Unicode.GetString(message, pos - length, length);
            }
            ulong total = BitConverter.ToUInt64(message, pos);
            pos += 8;
            if (total == ulong.MaxValue)
                return null;
            MemoryStream text = new MemoryStream();
            for (int chunk = BitConverter.ToInt32(message, pos); chunk > 0; chunk = BitConverter.ToInt32(message, pos))
            {
                text.Write(message, pos + 4, chunk);
                pos += 4 + chunk;
            }
            pos += 4;
            return Encoding.Unicode.GetString(text.ToArray());
        }

        /// <summary>
        /// Runs the text on SQLite: each result as COLMETADATA, one ROW a row and DONE with the
        /// count; a SQLite error as an ERROR token with SQLite's message.
        /// </summary>
        private byte[] Execute(string sql, List<KeyValuePair<string, object>> parameters)
        {
            try
            {
                return Reply(w =>
                {
                    using (SqliteCommand command = db.CreateCommand())
                    {
                        command.CommandText = sql;
                        foreach (KeyValuePair<string, object> parameter in parameters)
                            command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
                        using (SqliteDataReader reader = command.ExecuteReader())
                        {
                            do
                            {
                                // A statement with no result columns gets no DONE with a count, so
                                // an INSERT or UPDATE reports no affected rows, unlike SQL Server,
                                // which sends a count unless NOCOUNT is on.
                                if (reader.FieldCount == 0)
                                    continue;
                                w.Write((byte)0x81);
                                w.Write((ushort)reader.FieldCount);
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    w.Write(0u);
                                    w.Write((ushort)0x0001);
                                    w.Write((byte)0xE7);
                                    w.Write((ushort)0xFFFF);
                                    w.Write(Collation);
                                    BVarchar(w, reader.GetName(i));
                                }
                                long rows = 0;
                                while (reader.Read())
                                {
                                    rows++;
                                    w.Write((byte)0xD1);
                                    for (int i = 0; i < reader.FieldCount; i++)
                                        Plp(w, reader.IsDBNull(i) ? null : reader.GetString(i));
                                }
                                Done(w, DONE_MORE | DONE_COUNT, rows);
                            } while (reader.NextResult());
                        }
                    }
                    Done(w, 0, 0);
                });
            }
            catch (SqliteException ex)
            {
                // The error number is SQLite's own result code, not a SQL Server error number, and
                // the severity is always 16.
                return Reply(w => { Error(w, ex.SqliteErrorCode, 16, ex.Message); Done(w, DONE_ERROR, 0); });
            }
        }

        private static byte[] Reply(Action<BinaryWriter> write)
        {
            MemoryStream body = new MemoryStream();
            using (BinaryWriter w = new BinaryWriter(body))
                write(w);
            return body.ToArray();
        }

        private static void Token(BinaryWriter w, byte token, Action<BinaryWriter> write)
        {
            byte[] body = Reply(write);
            w.Write(token);
            w.Write((ushort)body.Length);
            w.Write(body);
        }

        private static void EnvChange(BinaryWriter w, byte type, Action<BinaryWriter> values)
        {
            Token(w, 0xE3, e => { e.Write(type); values(e); });
        }

        private static void Error(BinaryWriter w, int number, byte severity, string text)
        {
            Token(w, 0xAA, e =>
            {
                e.Write(number);
                e.Write((byte)1);
                e.Write(severity);
                e.Write((ushort)text.Length);
                e.Write(Encoding.Unicode.GetBytes(text));
                BVarchar(e, "SqlServerStandIn");
                BVarchar(e, "");
                e.Write(1);
            });
        }

        private static void Done(BinaryWriter w, ushort status, long rows)
        {
            w.Write((byte)0xFD);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(rows);
        }

        private static void BVarchar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }

        private static void Plp(BinaryWriter w, string value)
        {
            if (value == null)
            {
                w.Write(ulong.MaxValue);
                return;
            }
            byte[] bytes = Encoding.Unicode.GetBytes(value);
            w.Write((ulong)bytes.Length);
            if (bytes.Length > 0)
            {
                w.Write(bytes.Length);
                w.Write(bytes);
            }
            w.Write(0);
        }

        /// <summary>
        /// Splits a reply into TDS packets of the negotiated size; on a MARS session they wait in
        /// its queue for the client's window.
        /// </summary>
        private void Send(Session session, byte[] body)
        {
            int pos = 0, id = 1;
            do
            {
                int length = Math.Min(packetSize - 8, body.Length - pos);
                byte[] packet = new byte[length + 8];
                packet[0] = TDS_REPLY;
                packet[1] = (byte)(pos + length == body.Length ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = (byte)id++;
                Array.Copy(body, pos, packet, 8, length);
                pos += length;
                if (session.Mars)
                    session.Pending.Enqueue(packet);
                else
                    stream.Write(packet);
            } while (pos < body.Length);
            Flush(session);
        }

        private void Flush(Session session)
        {
            while (session.Pending.Count > 0 && session.Sent + 1 < session.Window)
            {
                session.Sent++;
                WriteSmp(SMP_DATA, session, session.Pending.Dequeue());
            }
        }

        private void WriteSmp(byte flags, Session session, byte[] payload)
        {
            byte[] packet = new byte[16 + payload.Length];
            packet[0] = 0x53;
            packet[1] = flags;
            BitConverter.TryWriteBytes(packet.AsSpan(2), session.Id);
            BitConverter.TryWriteBytes(packet.AsSpan(4), (uint)packet.Length);
            BitConverter.TryWriteBytes(packet.AsSpan(8), session.Sent);
            // The client may send up to three packets past the last one received.
            BitConverter.TryWriteBytes(packet.AsSpan(12), session.Received + 4);
            payload.CopyTo(packet, 16);
            stream.Write(packet);
        }
    }
}
