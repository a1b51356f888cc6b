// Stand-in for SQL Server, which can't be had here; not the real server. It listens on 127.0.0.1:1433,
// speaks the part of the TDS protocol that the data layer's SqlClient calls use (pre-login, login,
// SQL batches, sp_executesql, and a transaction's begin, commit and rollback), and runs every
// statement in SQLite on a database file, creating the schema from the data layer's script when the
// file is new.
// Usage: dotnet run --project stubs -- <database file> <schema script>
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
var gbk = Encoding.GetEncoding(936);
byte[] collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 }; // Chinese_PRC_CI_AS, code page 936
bool created = !File.Exists(args[0]);
var db = new SqliteConnection("Data Source=" + args[0]);
db.Open();
if (created)
    RunSql(Regex.Replace(File.ReadAllText(args[1]), @"int\s+identity\(1,1\)", "integer", RegexOptions.IgnoreCase));
var listener = new TcpListener(IPAddress.Loopback, 1433);
listener.Start();
Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:1433, database " + args[0]);
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => Serve(client)).Start();
}

void Serve(TcpClient client)
{
    using var stream = client.GetStream();
    bool inTransaction = false;
    try
    {
        while (true)
        {
            var (type, msg) = Receive(stream);
            var o = new MemoryStream();
            var w = new BinaryWriter(o);
            if (type == 0x12) // pre-login: encryption not supported
                w.Write(new byte[] { 0x01, 0, 6, 0, 1, 0xFF, 0x02 });
            else if (type == 0x10) // login
            {
                // Any login is accepted without reading the user name or password, unlike SQL
                // Server, which rejects wrong credentials.
                Token(w, 0xE3, b => { b.Write((byte)7); b.Write((byte)5); b.Write(collation); b.Write((byte)0); });
                Token(w, 0xAD, b => { b.Write((byte)1); b.Write(new byte[] { 0x74, 0, 0, 4 }); BVarChar(b, "SQL Server stand-in"); b.Write(0x10000000); });
                Done(w, 0, 0, 0);
            }
            else
            {
                int headers = BitConverter.ToInt32(msg, 0);
                if (type == 0x01)
                    Execute(w, Encoding.Unicode.GetString(msg, headers, msg.Length - headers), new());
                else if (type == 0x03)
                    Rpc(w, new BinaryReader(new MemoryStream(msg, headers, msg.Length - headers)));
                else if (type == 0x0E)
                    inTransaction = Transaction(w, msg[headers], inTransaction); // request type's low byte
            }
            Send(stream, o.ToArray());
        }
    }
    catch (IOException) { }
    finally
    {
        if (inTransaction) // the client went away mid-transaction
            EndTransaction("rollback");
    }
}

// Transaction manager request: begin (5) holds the database for this session alone until commit (7)
// or rollback (8), as SQL Server's locks would hold back the other sessions.
bool Transaction(BinaryWriter w, byte request, bool open)
{
    bool begin = request == 5;
    if (begin && !open)
    {
        Monitor.Enter(db);
        RunSql("begin");
    }
    else if (!begin && open)
        EndTransaction(request == 7 ? "commit" : "rollback");
    byte[] descriptor = { 8, 1, 0, 0, 0, 0, 0, 0, 0 };
    Token(w, 0xE3, b =>
    {
        b.Write((byte)(begin ? 8 : request == 7 ? 9 : 10)); // ENVCHANGE begin, commit or rollback
        b.Write(begin ? descriptor : new byte[] { 0 });
        b.Write(begin ? new byte[] { 0 } : descriptor);
    });
    Done(w, 0, 0, 0);
    return begin;
}

// Commits or rolls back this session's transaction and lets the other sessions at the database again.
void EndTransaction(string how)
{
    RunSql(how);
    Monitor.Exit(db);
}

void RunSql(string sql)
{
    using var cmd = db.CreateCommand();
    cmd.CommandText = sql;
    cmd.ExecuteNonQuery();
}

(byte, byte[]) Receive(Stream stream)
{
    var msg = new MemoryStream();
    var header = new byte[8];
    do
    {
        stream.ReadExactly(header);
        var body = new byte[(header[2] << 8 | header[3]) - 8];
        stream.ReadExactly(body);
        msg.Write(body);
    } while ((header[1] & 1) == 0); // status bit 0: end of message; the reset bit (0x08) needs nothing here
    return (header[0], msg.ToArray());
}

void Send(Stream stream, byte[] data)
{
    const int size = 4096 - 8;
    for (int at = 0, id = 1; ; at += size, id++)
    {
        int n = Math.Min(size, data.Length - at);
        bool last = at + n == data.Length;
        stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, (byte)id, 0 });
        stream.Write(data, at, n);
        if (last) return;
    }
}

// sp_executesql arrives as ProcID 10: @stmt, @params, then the statement's own parameters.
void Rpc(BinaryWriter w, BinaryReader r)
{
    int nameLength = r.ReadUInt16();
    r.ReadBytes(nameLength == 0xFFFF ? 2 : nameLength * 2);
    r.ReadUInt16();
    var values = new List<(string Name, bool Default, object Value)>();
    while (r.BaseStream.Position < r.BaseStream.Length)
    {
        string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
        bool isDefault = (r.ReadByte() & 0x02) != 0;
        byte type = r.ReadByte();
        object value;
        // Only INT and VARCHAR/NVARCHAR parameters are decoded; any other type is read as if it
        // were text, while SQL Server accepts every parameter type.
        if (type == 0x26) // INTN
        {
            r.ReadByte();
            value = r.ReadByte() == 0 ? null : r.ReadInt32();
        }
        else // NVARCHAR (0xE7) or VARCHAR (0xA7)
        {
            r.ReadBytes(2 + 5);
            int length = r.ReadUInt16();
            value = length == 0xFFFF ? null : (type == 0xE7 ? Encoding.Unicode : gbk).GetString(r.ReadBytes(length));
        }
        values.Add((name, isDefault, value));
    }
    var missing = values.Skip(2).FirstOrDefault(v => v.Default);
    if (missing.Name != null)
    {
        Error(w, 8178, $"The parameterized query '({values[1].Value}){values[0].Value}' expects the parameter '{missing.Name}', which was not supplied.");
        return;
    }
    Execute(w, (string)values[0].Value, values.Skip(2).Select(v => (v.Name, v.Value)).ToList());
}

void Execute(BinaryWriter w, string sql, List<(string Name, object Value)> parameters)
{
    try
    {
        lock (db)
        {
            using var cmd = db.CreateCommand();
            // SQL Server's INSERT without a column list skips the identity column; SQLite's needs it named.
            var insert = Regex.Match(sql, @"^\s*insert\s+into\s+(\w+)\s+values", RegexOptions.IgnoreCase);
            if (insert.Success)
            {
                cmd.CommandText = "select group_concat(name) from pragma_table_info(@table) where not (pk = 1 and type = 'INTEGER')";
                cmd.Parameters.AddWithValue("@table", insert.Groups[1].Value);
                if (cmd.ExecuteScalar() is string columns)
                    sql = $"insert into {insert.Groups[1].Value}({columns}) values" + sql.Substring(insert.Length);
                cmd.Parameters.Clear();
            }
            cmd.CommandText = sql;
            foreach (var (name, value) in parameters)
                cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
            using var reader = cmd.ExecuteReader();
            if (reader.FieldCount > 0)
            {
                // Every column whose type name lacks "int" is described and sent as NVARCHAR, so
                // VARCHAR columns come back as Unicode text, unlike SQL Server, which reports each
                // column's declared type.
                var isInt = Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetDataTypeName(i).Contains("int", StringComparison.OrdinalIgnoreCase)).ToArray();
                w.Write((byte)0x81);
                w.Write((ushort)isInt.Length);
                for (int i = 0; i < isInt.Length; i++)
                {
                    w.Write(0);
                    w.Write((ushort)1);
                    if (isInt[i])
                        w.Write(new byte[] { 0x26, 4 });
                    else
                    {
                        w.Write(new byte[] { 0xE7, 0x40, 0x1F });
                        w.Write(collation);
                    }
                    BVarChar(w, reader.GetName(i));
                }
                long rows = 0;
                for (; reader.Read(); rows++)
                {
                    w.Write((byte)0xD1);
                    for (int i = 0; i < isInt.Length; i++)
                    {
                        if (isInt[i])
                        {
                            w.Write((byte)(reader.IsDBNull(i) ? 0 : 4));
                            if (!reader.IsDBNull(i)) w.Write(reader.GetInt32(i));
                        }
                        else if (reader.IsDBNull(i))
                            w.Write((ushort)0xFFFF);
                        else
                        {
                            var text = Encoding.Unicode.GetBytes(reader.GetString(i));
                            w.Write((ushort)text.Length);
                            w.Write(text);
                        }
                    }
                }
                Done(w, 0x11, 0xC1, rows);
            }
            reader.Close();
            Done(w, 0x10, 0, Math.Max(reader.RecordsAffected, 0));
        }
    }
    catch (SqliteException e)
    {
        // The error number is SQLite's error code rather than a SQL Server error number, so a
        // caller that checks SqlException.Number sees different values than from SQL Server.
        Error(w, e.SqliteErrorCode, e.Message);
    }
}

void Error(BinaryWriter w, int number, string message)
{
    Token(w, 0xAA, b =>
    {
        b.Write(number);
        b.Write((byte)1);
        b.Write((byte)16);
        b.Write((ushort)message.Length);
        b.Write(Encoding.Unicode.GetBytes(message));
        BVarChar(b, "stand-in");
        BVarChar(b, "");
        b.Write(1);
    });
    Done(w, 0x02, 0, 0);
}

void Token(BinaryWriter w, byte token, Action<BinaryWriter> body)
{
    var o = new MemoryStream();
    body(new BinaryWriter(o));
    w.Write(token);
    w.Write((ushort)o.Length);
    w.Write(o.ToArray());
}

void Done(BinaryWriter w, int status, int command, long count)
{
    w.Write((byte)0xFD);
    w.Write((ushort)status);
    w.Write((ushort)command);
    w.Write(count);
}

void BVarChar(BinaryWriter w, string text)
{
    w.Write((byte)text.Length);
    w.Write(Encoding.Unicode.GetBytes(text));
}
