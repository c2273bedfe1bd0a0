// Stand-in for Microsoft SQL Server, which can't run here: not SQL Server itself. It speaks just
// enough TDS (pre-login without encryption, login, SQL batch; replies of column metadata, rows,
// done and error tokens) for System.Data.SqlClient, and runs each batch on SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// A TDS server on a loopback port over one SQLite database file.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        private const byte PreLogin = 0x12, Login7 = 0x10, SqlBatch = 0x01, Reply = 0x04;
        private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10;
        private const int PacketSize = 4096;

        private readonly SqliteConnection db;
        private readonly TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();

        /// <summary>
        /// Opens the database file, made when missing, and binds the port.
        /// </summary>
        /// <param name="port">loopback port; 0 takes a free one</param>
        /// <param name="dbFile">SQLite database file</param>
        public StandInServer(int port, string dbFile)
        {
            db = new SqliteConnection("Data Source=" + dbFile + ";Pooling=False");
            db.Open();
            db.CreateFunction("getdate", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture));
            db.CreateFunction("newid", () => Guid.NewGuid().ToString());
            // A hierarchyid path such as /1/10/ as text that sorts as SQL Server orders the paths:
            // each number with its sign bit flipped, as 20 digits, so a parent sorts before its children.
            db.CreateFunction("hierarchyid", (string path) => path == null ? null : string.Concat(path.Trim('/').Split('/').Where(n => n != "").Select(n => ((ulong)long.Parse(n, CultureInfo.InvariantCulture) ^ 0x8000000000000000).ToString("D20"))));
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
        }

        /// <summary>
        /// The port the server listens on.
        /// </summary>
        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// Runs a T-SQL script whose batches are split by GO lines.
        /// </summary>
        /// <param name="script">script text</param>
        public void RunScript(string script)
        {
            foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                foreach (string statement in TSqlDialect.ToSqlite(batch))
                {
                    lock (db)
                    {
                        using (SqliteCommand cmd = new SqliteCommand(statement, db)) cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Serves clients until disposed.
        /// </summary>
        public void Start()
        {
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = await listener.AcceptTcpClientAsync(); }
                    catch (Exception) { return; }
                    lock (clients) clients.Add(client);
                    _ = Task.Run(() => Serve(client));
                }
            });
        }

        public void Dispose()
        {
            listener.Stop();
            lock (clients) clients.ForEach(c => c.Close());
            lock (db) db.Dispose();
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    while (true)
                    {
                        MemoryStream request = new MemoryStream();
                        byte[] header = new byte[8];
                        do
                        {
                            stream.ReadExactly(header, 0, 8);
                            byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
                            stream.ReadExactly(data, 0, data.Length);
                            request.Write(data, 0, data.Length);
                        }
                        while ((header[1] & 0x01) == 0);
                        byte[] reply;
                        if (header[0] == PreLogin) reply = PreLoginReply();
                        else if (header[0] == Login7) reply = LoginReply();
                        else if (header[0] == SqlBatch) reply = BatchReply(request.ToArray());
                        else return;
                        Send(stream, reply);
                    }
                }
            }
            catch (Exception)
            {
                // The client went away, or the server was disposed.
            }
        }

        /// <summary>
        /// Sends a reply, split into packets; only the last carries the end-of-message status.
        /// </summary>
        private static void Send(Stream stream, byte[] reply)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(PacketSize - 8, reply.Length - offset);
                bool last = offset + length == reply.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = Reply;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = packetId++;
                Array.Copy(reply, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                offset += length;
            }
            while (offset < reply.Length);
        }

        private static byte[] PreLoginReply()
        {
            // Options VERSION (6 bytes) and ENCRYPTION (1 byte: 0x02, not supported), then their data.
            return new byte[]
            {
                0x00, 0x00, 0x0B, 0x00, 0x06,
                0x01, 0x00, 0x11, 0x00, 0x01,
                0xFF,
                0x0F, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x02
            };
        }

        private static byte[] LoginReply()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            WithLength(w, 0xAD, body =>
            {
                body.Write((byte)1);
                body.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                BVarChar(body, "SqlServerStandIn");
                body.Write(new byte[] { 0x0F, 0x00, 0x00, 0x00 });
            });
            Done(w, 0, 0, 0);
            return ms.ToArray();
        }

        /// <summary>
        /// Runs the statements of a batch one by one: a result set for each query, a done token
        /// with the rows affected for each change, and an error token where SQLite refuses one,
        /// which ends the batch.
        /// </summary>
        private byte[] BatchReply(byte[] request)
        {
            int headers = BitConverter.ToInt32(request, 0);
            string batch = Encoding.Unicode.GetString(request, headers, request.Length - headers);
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            lock (db)
            {
                try
                {
                    List<string> statements = TSqlDialect.ToSqlite(batch);
                    for (int s = 0; s < statements.Count; s++)
                    {
                        ushort more = s < statements.Count - 1 ? DoneMore : (ushort)0;
                        using (SqliteCommand cmd = new SqliteCommand(statements[s], db))
                        using (SqliteDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.FieldCount == 0)
                            {
                                bool counted = reader.RecordsAffected >= 0;
                                Done(w, (ushort)(more | (counted ? DoneCount : 0)), 0, Math.Max(reader.RecordsAffected, 0));
                                continue;
                            }
                            WriteColumns(w, reader);
                            long rows = 0;
                            while (reader.Read())
                            {
                                w.Write((byte)0xD1);
                                for (int c = 0; c < reader.FieldCount; c++)
                                {
                                    WriteValue(w, reader.IsDBNull(c) ? null : Convert.ToString(reader.GetValue(c), CultureInfo.InvariantCulture));
                                }
                                rows++;
                            }
                            Done(w, (ushort)(more | DoneCount), 0xC1, rows);
                        }
                    }
                    if (statements.Count == 0) Done(w, 0, 0, 0);
                }
                catch (Exception e)
                {
                    WithLength(w, 0xAA, body =>
                    {
                        body.Write(50000);
                        body.Write((byte)1);
                        body.Write((byte)16);
                        body.Write((ushort)e.Message.Length);
                        body.Write(Encoding.Unicode.GetBytes(e.Message));
                        BVarChar(body, "SqlServerStandIn");
                        BVarChar(body, "");
                        body.Write(1);
                    });
                    Done(w, DoneError, 0, 0);
                }
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Writes column metadata that types every column as nvarchar(max).
        /// </summary>
        private static void WriteColumns(BinaryWriter w, SqliteDataReader reader)
        {
            w.Write((byte)0x81);
            w.Write((ushort)reader.FieldCount);
            for (int c = 0; c < reader.FieldCount; c++)
            {
                w.Write(0);
                w.Write((ushort)0x0001);
                w.Write((byte)0xE7);
                w.Write((ushort)0xFFFF);
                w.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 });
                BVarChar(w, reader.GetName(c));
            }
        }

        /// <summary>
        /// Writes an nvarchar(max) value: its length, one chunk and the terminator, or the NULL length.
        /// </summary>
        private static void WriteValue(BinaryWriter w, string value)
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

        private static void Done(BinaryWriter w, ushort status, ushort command, long count)
        {
            w.Write((byte)0xFD);
            w.Write(status);
            w.Write(command);
            w.Write(count);
        }

        private static void BVarChar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }

        /// <summary>
        /// Writes a token whose body is preceded by its length in bytes.
        /// </summary>
        private static void WithLength(BinaryWriter w, byte token, Action<BinaryWriter> write)
        {
            MemoryStream body = new MemoryStream();
            write(new BinaryWriter(body));
            w.Write(token);
            w.Write((ushort)body.Length);
            w.Write(body.ToArray());
        }
    }
}
