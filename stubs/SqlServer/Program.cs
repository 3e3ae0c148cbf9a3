// Replacement for the SQL Server instance (local)\TabsMailer4, which these machines cannot have.
// A TDS listener on 127.0.0.1 that answers the SQL Browser request (UDP 1434) for the instance with
// its TCP port, takes any login, and runs what it receives on PostgreSQL: one PostgreSQL session per
// client connection, "master" being PostgreSQL's postgres database. It accepts the T-SQL that the
// project sends and no more (see Translator.cs).
// Settings: TDS_PORT (default 14330), PG (Npgsql connection string without a database).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Npgsql;

static class Program
{
    public static int Port = int.Parse(Environment.GetEnvironmentVariable("TDS_PORT") ?? "14330");
    public static string Pg = Environment.GetEnvironmentVariable("PG") ?? "Host=127.0.0.1;Port=55432;Username=postgres";

    static void Main()
    {
        new Thread(Browser) { IsBackground = true }.Start();
        var listener = new TcpListener(IPAddress.Loopback, Port);
        listener.Start();
        Console.WriteLine("SQL Server stand-in: instance TABSMAILER4 on 127.0.0.1:{0}", Port);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
        }
    }

    /// <summary>SQL Browser: answers an instance request with the instance's TCP port.</summary>
    static void Browser()
    {
        using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434));
        while (true)
        {
            IPEndPoint from = null;
            byte[] req = udp.Receive(ref from);
            // SQL Server's Browser answers only for instances it hosts, but this replies to every
            // request of types 2 to 4 with TABSMAILER4, whatever instance name was asked for.
            if (req.Length == 0 || req[0] < 2 || req[0] > 4) continue;
            byte[] text = Encoding.ASCII.GetBytes(string.Format(
                "ServerName;{0};InstanceName;TABSMAILER4;IsClustered;No;Version;15.0.2000.5;tcp;{1};;", Dns.GetHostName(), Port));
            var resp = new byte[text.Length + 3];
            resp[0] = 0x05;
            BitConverter.GetBytes((ushort)text.Length).CopyTo(resp, 1);
            text.CopyTo(resp, 3);
            udp.Send(resp, resp.Length, from);
        }
    }
}

/// <summary>Tokens of one TDS response, little-endian as the protocol wants.</summary>
class Tokens
{
    public readonly MemoryStream Buffer = new MemoryStream();
    readonly BinaryWriter w;
    public Tokens() { w = new BinaryWriter(Buffer, Encoding.Unicode); }

    public void Byte(int b) => w.Write((byte)b);
    public void UShort(int v) => w.Write((ushort)v);
    public void Int(int v) => w.Write(v);
    public void Long(long v) => w.Write(v);
    public void Bytes(byte[] b) => w.Write(b);
    public void BVarchar(string s) { s ??= ""; Byte(s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
    public void UsVarchar(string s) { UShort(s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

    public void Done(int token, int status, long count)
    {
        Byte(token); UShort(status | (count >= 0 ? 0x10 : 0)); UShort(0xC1); Long(Math.Max(count, 0));
    }

    public void Error(int number, string message)
    {
        var body = new Tokens();
        // Every error carries state 1 and class 16 whatever its number, while SQL Server raises
        // its errors at various severities.
        body.Int(number); body.Byte(1); body.Byte(16); body.UsVarchar(message);
        body.BVarchar("TABSMAILER4"); body.BVarchar(""); body.Int(1);
        Byte(0xAA); UShort((int)body.Buffer.Length); Bytes(body.Buffer.ToArray());
    }

    public void EnvChange(int type, byte[] newValue, byte[] oldValue)
    {
        Byte(0xE3); UShort(3 + newValue.Length + oldValue.Length); Byte(type);
        Byte(type == 7 || type >= 8 ? newValue.Length : newValue.Length / 2); Bytes(newValue);
        Byte(type == 7 || type >= 8 ? oldValue.Length : oldValue.Length / 2); Bytes(oldValue);
    }

    public void EnvChange(int type, string newValue, string oldValue) =>
        EnvChange(type, Encoding.Unicode.GetBytes(newValue), Encoding.Unicode.GetBytes(oldValue));
}

/// <summary>An error that reaches the client as an ERROR token, so as a SqlException.</summary>
class SqlError : Exception
{
    public int Number;
    public SqlError(int number, string message) : base(message) { Number = number; }
}

partial class Session
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly TcpClient client;
    readonly Stream stream;
    int packetSize = 4096;
    NpgsqlConnection pg;
    NpgsqlTransaction tx;
    long txId;
    string database = "master", loginDatabase = "master";

    public Session(TcpClient c) { client = c; stream = c.GetStream(); }

    public void Run()
    {
        try
        {
            while (true)
            {
                int type, status;
                byte[] msg = Read(out type, out status);
                if (msg == null) break;
                var t = new Tokens();
                if ((status & 0x18) != 0) Reset();
                switch (type)
                {
                    case 0x12: PreLogin(t); break;
                    case 0x10: Login(msg, t); break;
                    case 0x01: Guard(t, 0xFD, () => Batch(Encoding.Unicode.GetString(msg, Headers(msg), msg.Length - Headers(msg)), t)); break;
                    case 0x03: Guard(t, 0xFE, () => Rpc(msg, Headers(msg), t)); break;
                    case 0x0E: Guard(t, 0xFD, () => Transaction(msg, Headers(msg), t)); break;
                    // An attention only gets its acknowledging DONE. Requests run to completion
                    // before the next packet is read, so nothing gets cancelled the way SQL Server
                    // cancels a running batch.
                    case 0x06: t.Done(0xFD, 0x20, -1); break;
                }
                Send(t);
            }
        }
        catch (IOException) { }
        catch (SocketException) { }
        finally
        {
            pg?.Dispose();
            client.Dispose();
        }
    }

    /// <summary>SQL Server's numbers for the PostgreSQL errors that the Initializer tells apart: no such table, database exists.</summary>
    static readonly Dictionary<string, int> Numbers = new Dictionary<string, int> { ["42P01"] = 208, ["42P04"] = 1801 };

    /// <summary>Runs a request; a failure becomes an ERROR token and an error DONE.</summary>
    void Guard(Tokens t, int doneToken, Action action)
    {
        try { action(); }
        catch (Exception e) when (!(e is IOException))
        {
            var pe = e as Npgsql.PostgresException;
            // A PostgreSQL error outside Numbers goes out as 50000 with PostgreSQL's message text,
            // so its number and wording differ from what SQL Server would send for the same
            // failure.
            t.Error(e is SqlError s ? s.Number : pe != null && Numbers.TryGetValue(pe.SqlState, out int n) ? n : 50000, pe != null ? pe.MessageText : e.Message);
            t.Done(doneToken, 0x02, -1);
        }
    }

    static int Headers(byte[] msg) => BitConverter.ToInt32(msg, 0);

    byte[] Read(out int type, out int status)
    {
        var all = new MemoryStream();
        type = status = 0;
        var header = new byte[8];
        bool first = true;
        while (true)
        {
            if (!Fill(header)) return null;
            if (first) { type = header[0]; status = header[1]; first = false; }
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            if (!Fill(body)) return null;
            all.Write(body);
            if ((header[1] & 1) != 0) return all.ToArray();
        }
    }

    bool Fill(byte[] buf)
    {
        for (int n = 0, r; n < buf.Length; n += r)
            if ((r = stream.Read(buf, n, buf.Length - n)) <= 0) return false;
        return true;
    }

    void Send(Tokens t)
    {
        byte[] data = t.Buffer.ToArray();
        int max = packetSize - 8, id = 1;
        for (int off = 0; off < data.Length || off == 0; off += max)
        {
            int len = Math.Min(max, data.Length - off);
            var p = new byte[len + 8];
            p[0] = 0x04; p[1] = (byte)(off + len >= data.Length ? 1 : 0);
            p[2] = (byte)((len + 8) >> 8); p[3] = (byte)(len + 8); p[6] = (byte)id++;
            Array.Copy(data, off, p, 8, len);
            stream.Write(p);
            if (data.Length == 0) break;
        }
    }

    void PreLogin(Tokens t)
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS
        byte[][] opts = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        int off = opts.Length * 5 + 1;
        for (int i = 0; i < opts.Length; i++)
        {
            t.Byte(i); t.Byte(off >> 8); t.Byte(off); t.Byte(0); t.Byte(opts[i].Length);
            off += opts[i].Length;
        }
        t.Byte(0xFF);
        foreach (var o in opts) t.Bytes(o);
    }

    void Login(byte[] msg, Tokens t)
    {
        // The login's user name and password are never read, so every login succeeds, whereas SQL
        // Server refuses a bad login with error 18456.
        packetSize = Math.Max(512, Math.Min(32767, BitConverter.ToInt32(msg, 8)));
        int ib = BitConverter.ToUInt16(msg, 68), cch = BitConverter.ToUInt16(msg, 70);
        string db = cch > 0 ? Encoding.Unicode.GetString(msg, ib, cch * 2) : "master";
        try
        {
            pg = Open(db);
        }
        catch (SqlError e)
        {
            t.Error(4060, string.Format("Cannot open database \"{0}\" requested by the login. {1}", db, e.Message));
            t.Done(0xFD, 0x02, -1);
            return;
        }
        database = loginDatabase = db;
        t.EnvChange(1, db, "master");
        t.EnvChange(7, Collation, new byte[0]);
        t.EnvChange(4, packetSize.ToString(), "4096");
        var ack = new Tokens();
        ack.Byte(1); ack.Bytes(new byte[] { 0x74, 0, 0, 4 }); ack.BVarchar("Microsoft SQL Server"); ack.Bytes(new byte[] { 15, 0, 7, 0xD0 });
        t.Byte(0xAD); t.UShort((int)ack.Buffer.Length); t.Bytes(ack.Buffer.ToArray());
        t.Done(0xFD, 0, -1);
    }

    /// <summary>The reset flag of a pooled connection: back to the login's database, no transaction.</summary>
    void Reset()
    {
        // Only the database and the transaction are reset. SQL Server's connection reset also
        // drops temporary tables and restores SET options, but here those stay as they were in the
        // PostgreSQL session.
        tx?.Dispose(); tx = null;
        if (!string.Equals(database, loginDatabase, StringComparison.OrdinalIgnoreCase) || pg.FullState != System.Data.ConnectionState.Open)
        {
            pg?.Dispose();
            pg = Open(loginDatabase);
            database = loginDatabase;
        }
    }

    static NpgsqlConnection Open(string db)
    {
        string name = db.ToLowerInvariant() == "master" ? "postgres" : db.ToLowerInvariant();
        var c = new NpgsqlConnection(Program.Pg + ";Database=" + name + ";Pooling=false");
        try { c.Open(); }
        catch (Npgsql.PostgresException e) when (e.SqlState == "3D000")
        {
            c.Dispose();
            throw new SqlError(911, string.Format("Database '{0}' does not exist. Make sure that the name is entered correctly.", db));
        }
        return c;
    }

    void Use(string db, Tokens t)
    {
        if (tx != null) throw new SqlError(226, "USE is not allowed in a transaction.");
        NpgsqlConnection c = Open(db);
        pg.Dispose();
        pg = c;
        t.EnvChange(1, db, database);
        database = db;
    }

    void Transaction(byte[] msg, int pos, Tokens t)
    {
        int type = BitConverter.ToUInt16(msg, pos);
        byte[] id = BitConverter.GetBytes(txId);
        switch (type)
        {
            case 5:
                tx = pg.BeginTransaction();
                t.EnvChange(8, BitConverter.GetBytes(++txId), new byte[0]);
                break;
            case 7:
            case 8:
                if (tx != null) { if (type == 7) tx.Commit(); else tx.Rollback(); tx.Dispose(); tx = null; }
                t.EnvChange(type == 7 ? 9 : 10, new byte[0], id);
                int flags = pos + 3 + msg[pos + 2] * 2;
                if (flags < msg.Length && (msg[flags] & 1) != 0)
                {
                    tx = pg.BeginTransaction();
                    t.EnvChange(8, BitConverter.GetBytes(++txId), new byte[0]);
                }
                break;
        }
        t.Done(0xFD, 0, -1);
    }
}
