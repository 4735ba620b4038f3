// Stand-in for SQL Server: serves the part of TDS that System.Data.SqlClient uses to call stored procedures,
// and hands the work to an in-memory SQLite database loaded from a T-SQL script.
using Microsoft.Data.Sqlite;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServer
{
    public static class Program
    {
        public static SqliteConnection Database { get; private set; }

        private static readonly Dictionary<string, string> procedures = new();

        // TYPE_INFO of a column by the start of its declared type
        private static readonly (string Declared, byte[] Info)[] columnTypes =
        {
            ("TINYINT", [0x26, 1]), ("SMALLINT", [0x26, 2]), ("INT", [0x26, 4]),
            ("DEC", [0x6E, 8]), ("DATE", [0x6F, 8]),
            ("", [0xE7, 0x40, 0x1F, 9, 4, 0xD0, 0, 0x34])
        };

        public static void Main(string[] args)
        {
            Start(File.ReadAllText(args[0]), int.Parse(args[1]));
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(string script, int port)
        {
            Database = new SqliteConnection("Data Source=:memory:");
            Database.Open();
            // NEWID gives a 36-character string here. In SQL Server it returns the
            // uniqueidentifier type instead.
            Database.CreateFunction("GETDATE", () => DateTime.Now);
            Database.CreateFunction("NEWID", () => Guid.NewGuid().ToString());
            foreach(string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline))
            {
                // Each procedure is kept as raw text and later run by SQLite, so its body must be
                // SQL that SQLite accepts. The declared parameter list before AS is skipped,
                // unlike SQL Server, which compiles the T-SQL and checks the declared parameters.
                Match procedure = Regex.Match(batch, @"CREATE PROCEDURE (\w+)[\s\S]*?\bAS\b([\s\S]*)");
                if(procedure.Success)
                {
                    procedures[procedure.Groups[1].Value] = procedure.Groups[2].Value;
                }
                else
                {
                    new SqliteCommand(batch.Replace("INT IDENTITY(1,1)", "INTEGER"), Database).ExecuteNonQuery();
                }
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while(true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private static void Serve(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] header = new byte[8];
                while(true)
                {
                    MemoryStream request = new MemoryStream();
                    do
                    {
                        stream.ReadExactly(header);
                        byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
                        stream.ReadExactly(body);
                        request.Write(body);
                    }
                    while((header[1] & 1) == 0);

                    MemoryStream data = new MemoryStream();
                    BinaryWriter reply = new BinaryWriter(data);
                    // Both handshake requests get fixed replies whatever they contain, so any user
                    // name and password are accepted. SQL Server, by contrast, checks the
                    // credentials and can refuse the login.
                    if(header[0] == 0x12)
                    {
                        reply.Write(new byte[] { 0, 0, 0x0B, 0, 6, 1, 0, 0x11, 0, 1, 0xFF, 0x0E, 0, 0, 0, 0, 0, 2 });
                    }
                    else if(header[0] == 0x10)
                    {
                        reply.Write(new byte[] { 0xAD, 0x0C, 0, 1, 0x74, 0, 0, 4, 1, (byte)'S', 0, 1, 0, 0, 0, 0xE3, 8, 0, 7, 5, 9, 4, 0xD0, 0, 0x34, 0 });
                        WriteDone(reply, 0xFD, 0, 0);
                    }
                    else
                    {
                        request.Position = 0;
                        lock(Database)
                        {
                            Execute(new BinaryReader(request), reply);
                        }
                    }
                    for(int offset = 0; offset < data.Length; offset += 4088)
                    {
                        int length = (int)Math.Min(4088, data.Length - offset);
                        stream.Write(new byte[] { 4, (byte)(offset + length == data.Length ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, 1, 0 });
                        stream.Write(data.GetBuffer(), offset, length);
                    }
                }
            }
            catch(Exception)
            {
                client.Dispose(); // the client has closed the connection
            }
        }

        private static void Execute(BinaryReader request, BinaryWriter reply)
        {
            try
            {
                request.BaseStream.Position = request.ReadInt32();
                string name = Encoding.Unicode.GetString(request.ReadBytes(request.ReadUInt16() * 2));
                request.ReadUInt16();
                using(SqliteCommand cmd = new SqliteCommand(procedures[name], Database))
                {
                    while(request.BaseStream.Position < request.BaseStream.Length)
                    {
                        string parameter = Encoding.Unicode.GetString(request.ReadBytes(request.ReadByte() * 2));
                        request.ReadByte();
                        cmd.Parameters.AddWithValue(parameter, ReadValue(request));
                    }
                    using(SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        WriteResult(reader, reply);
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure, from an unknown procedure name to a SQLite error, drops the partial
                // result and sends one error with the same fixed number and the exception text.
                // SQL Server instead gives each error its own number.
                reply.BaseStream.SetLength(0);
                reply.Write((byte)0xAA);
                reply.Write((ushort)(14 + ex.Message.Length * 2));
                reply.Write(new byte[] { 0x50, 0xC3, 0, 0, 1, 16 });
                reply.Write((ushort)ex.Message.Length);
                reply.Write(Encoding.Unicode.GetBytes(ex.Message));
                reply.Write(new byte[6]);
                WriteDone(reply, 0xFE, 2, 0);
            }
        }

        private static void WriteResult(SqliteDataReader reader, BinaryWriter reply)
        {
            byte[][] types = new byte[reader.FieldCount][];
            if(types.Length > 0)
            {
                reply.Write(new byte[] { 0x81, (byte)types.Length, 0 });
            }
            for(int i = 0; i < types.Length; i++)
            {
                types[i] = columnTypes.First(t => reader.GetDataTypeName(i).ToUpperInvariant().StartsWith(t.Declared)).Info;
                reply.Write(new byte[] { 0, 0, 0, 0, 1, 0 });
                reply.Write(types[i]);
                reply.Write((byte)reader.GetName(i).Length);
                reply.Write(Encoding.Unicode.GetBytes(reader.GetName(i)));
            }
            while(reader.Read())
            {
                reply.Write((byte)0xD1);
                for(int i = 0; i < types.Length; i++)
                {
                    WriteValue(reply, types[i], reader, i);
                }
            }
            WriteDone(reply, 0xFE, (ushort)(reader.RecordsAffected < 0 ? 0 : 0x10), Math.Max(reader.RecordsAffected, 0));
        }

        private static object ReadValue(BinaryReader request)
        {
            byte type = request.ReadByte();
            if(type == 0xE7)
            {
                request.ReadBytes(7);
                return Encoding.Unicode.GetString(request.ReadBytes(request.ReadUInt16()));
            }
            byte scale = request.ReadBytes(type == 0x6C ? 3 : 1).Last();
            int size = request.ReadByte();
            return type switch
            {
                0x6C => (request.ReadByte() == 1 ? 1 : -1) * (decimal)new BigInteger(request.ReadBytes(size - 1), true) / (decimal)Math.Pow(10, scale),
                0x6F => new DateTime(1900, 1, 1).AddDays(request.ReadInt32()).AddTicks(request.ReadUInt32() * 100000L / 3),
                _ => size == 1 ? request.ReadByte() : size == 2 ? request.ReadInt16() : size == 4 ? request.ReadInt32() : request.ReadInt64()
            };
        }

        private static void WriteValue(BinaryWriter reply, byte[] type, SqliteDataReader reader, int i)
        {
            if(type[0] == 0xE7)
            {
                byte[] text = Encoding.Unicode.GetBytes(reader.GetString(i));
                reply.Write((ushort)text.Length);
                reply.Write(text);
                return;
            }
            reply.Write(type[1]);
            if(type[0] == 0x6E)
            {
                long money = (long)Math.Round(reader.GetDecimal(i) * 10000);
                reply.Write((int)(money >> 32));
                reply.Write((int)money);
            }
            else if(type[0] == 0x6F)
            {
                DateTime date = reader.GetDateTime(i);
                reply.Write((date.Date - new DateTime(1900, 1, 1)).Days);
                reply.Write((int)(date.TimeOfDay.Ticks * 3 / 100000));
            }
            else
            {
                reply.Write(BitConverter.GetBytes(reader.GetInt64(i)), 0, type[1]);
            }
        }

        private static void WriteDone(BinaryWriter reply, byte token, ushort status, long count)
        {
            reply.Write(token);
            reply.Write(status);
            reply.Write((ushort)0);
            reply.Write(count);
        }
    }
}
