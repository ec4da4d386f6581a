// Stand-in for Microsoft SQL Server: a small TDS server (PRELOGIN, LOGIN7, SQL batch, RPC) that hands
// the SQL it is sent on to SQLite, one file per database in the data folder, so that SqlClient and
// FreeTDS clients run against real data on a machine without SQL Server.
// Usage: SqlServer --port 1433 --data <folder> --user sa --password <pw>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

static class Program
{
	public static string Data = "data", User = "sa", Password = "";
	public static readonly object Lock = new object();
	public static readonly List<Session> Sessions = new List<Session>();
	static int spid = 50;

	static void Main(string[] args)
	{
		int port = 1433;
		for (int i = 0; i + 1 < args.Length; i += 2)
			switch (args[i])
			{
				case "--port": port = int.Parse(args[i + 1]); break;
				case "--data": Data = args[i + 1]; break;
				case "--user": User = args[i + 1]; break;
				case "--password": Password = args[i + 1]; break;
			}
		Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		Directory.CreateDirectory(Data);
		Db.Open("master", true).Dispose();
		var l = new TcpListener(IPAddress.Loopback, port);
		l.Start();
		Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port + ", data in " + Path.GetFullPath(Data));
		while (true)
		{
			var c = l.AcceptTcpClient();
			var s = new Session(c, Interlocked.Increment(ref spid));
			new Thread(s.Run) { IsBackground = true }.Start();
		}
	}
}

class SqlErr : Exception
{
	public int N;
	public SqlErr(int n, string m) : base(m) { N = n; }
}

// Token stream writer (little-endian).
class W : MemoryStream
{
	public void B(int v) => WriteByte((byte)v);
	public void S(int v) { B(v); B(v >> 8); }
	public void I(long v) { S((int)v); S((int)(v >> 16)); }
	public void L(long v) { I(v); I(v >> 32); }
	public void U(string s) => Write(Encoding.Unicode.GetBytes(s));
	public void BV(string s) { B(s.Length); U(s); }
	public void UV(string s) { S(s.Length); U(s); }
}

partial class Session
{
	// Chinese_PRC_CI_AS: LCID 0x0804, code page 936 for varchar data.
	static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
	static Encoding Ansi => Encoding.GetEncoding(936);
	readonly TcpClient client;
	readonly Stream net;
	readonly int spid;
	int lastDone;
	bool inProc;
	string loginDb;

	public Session(TcpClient c, int id) { client = c; net = c.GetStream(); spid = id; }

	byte[] Exact(int n)
	{
		var b = new byte[n];
		for (int p = 0; p < n;)
		{
			int k = net.Read(b, p, n - p);
			if (k <= 0) return null;
			p += k;
		}
		return b;
	}

	byte[] Receive(out int type, out int status)
	{
		var ms = new MemoryStream();
		type = status = -1;
		while (true)
		{
			var h = Exact(8);
			if (h == null) return null;
			if (type < 0) { type = h[0]; status = h[1]; }
			var b = Exact((h[2] << 8 | h[3]) - 8);
			if (b == null) return null;
			ms.Write(b);
			if ((h[1] & 1) != 0) return ms.ToArray();
		}
	}

	void Send(byte[] d)
	{
		const int max = 4096 - 8;
		for (int p = 0, id = 1; ; id++)
		{
			int n = Math.Min(max, d.Length - p);
			bool last = p + n >= d.Length;
			net.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), (byte)(spid >> 8), (byte)spid, (byte)id, 0 });
			net.Write(d, p, n);
			p += n;
			if (last) break;
		}
		net.Flush();
	}

	// Sends a response; its last DONE loses the "more" bit.
	void Reply(W o)
	{
		if (lastDone < 0) Done(o, 0, 0, 0);
		var d = o.ToArray();
		d[lastDone] &= 0xFE;
		Send(d);
	}

	public void Run()
	{
		string who = client.Client.RemoteEndPoint?.ToString();
		try
		{
			while (true)
			{
				var m = Receive(out int type, out int status);
				if (m == null) break;
				var o = new W();
				if (type == 0x12)
				{
					// PRELOGIN reply: VERSION, ENCRYPTION = not supported, INSTOPT, MARS off.
					Send(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 9, 0, 5, 0x77, 0, 0, 2, 0, 0 });
					continue;
				}
				lastDone = -1;
				if (type == 0x10)
				{
					bool ok = Login(m, o, who);
					Reply(o);
					if (!ok) break;
					continue;
				}
				// Every session's requests run one at a time under this shared lock, whereas SQL
				// Server runs sessions side by side.
				lock (Program.Lock)
				{
					// Status 0x08: the client reuses a pooled connection, which goes back to its login database.
					if ((status & 8) != 0 && !Same(db, loginDb)) Switch(loginDb);
					inProc = false;
					if (type == 1)
					{
						int skip = BitConverter.ToInt32(m, 0);
						Batch(Encoding.Unicode.GetString(m, skip, m.Length - skip), o);
					}
					else if (type == 3) Rpc(m, o);
					Reply(o);
				}
			}
		}
		catch (IOException) { }
		catch (Exception e) { Console.WriteLine("#" + spid + " closed: " + e.Message); }
		finally
		{
			lock (Program.Lock) { Program.Sessions.Remove(this); conn?.Dispose(); conn = null; }
			client.Close();
		}
	}

	bool Login(byte[] m, W o, string who)
	{
		uint v = BitConverter.ToUInt32(m, 4);
		string F(int at) => Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, at), BitConverter.ToUInt16(m, at + 2) * 2);
		string user = F(40), want = F(68);
		var pw = new byte[BitConverter.ToUInt16(m, 46) * 2];
		for (int i = 0; i < pw.Length; i++)
		{
			int b = m[BitConverter.ToUInt16(m, 44) + i] ^ 0xA5;
			pw[i] = (byte)((b >> 4) | (b << 4));
		}
		string dbn = want.Length == 0 ? "master" : Db.Find(want);
		string fail = null;
		// Only the single user and password given on the command line are accepted, with the user
		// name matched in any case. SQL Server checks its own stored logins and can also take
		// Windows authentication, which is not handled here.
		if (!string.Equals(user, Program.User, StringComparison.OrdinalIgnoreCase) || Encoding.Unicode.GetString(pw) != Program.Password)
		{
			fail = "Login failed for user '" + user + "'.";
			Err(o, 18456, fail, 14);
		}
		else if (dbn == null)
		{
			fail = "Cannot open database \"" + want + "\" requested by the login. The login failed.";
			Err(o, 4060, fail, 11);
		}
		Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " #" + spid + " " + who + " user '" + user + "' " + (fail ?? "logged in, database " + dbn));
		if (fail != null) { Done(o, 2, 0, 0); return false; }
		db = loginDb = dbn;
		lock (Program.Lock) Program.Sessions.Add(this);
		Env(o, 1, db, "master");
		o.B(0xE3); o.S(8); o.B(7); o.B(5); o.Write(Collation); o.B(0);
		// LOGINACK: the TDS version as the spec writes it for each level, then the server program and version 9.0.1399.
		uint ack = v >= 0x74000000 ? 0x730B0003 : v;
		var a = new W();
		a.B(1);
		a.B((int)(ack >> 24)); a.B((int)(ack >> 16)); a.B((int)(ack >> 8)); a.B((int)ack);
		a.BV("Microsoft SQL Server");
		a.B(9); a.B(0); a.B(5); a.B(0x77);
		o.B(0xAD); o.S((int)a.Length); a.WriteTo(o);
		Done(o, 0, 0, 0);
		return true;
	}

	void Env(W o, int type, string nv, string old)
	{
		var e = new W();
		e.B(type); e.BV(nv); e.BV(old);
		o.B(0xE3); o.S((int)e.Length); e.WriteTo(o);
	}

	void Err(W o, int num, string msg, int cls = 16)
	{
		var e = new W();
		e.I(num); e.B(1); e.B(cls); e.UV(msg); e.BV(Environment.MachineName); e.BV("");
		e.I(1);
		o.B(0xAA); o.S((int)e.Length); e.WriteTo(o);
	}

	// DONE (or DONEINPROC inside an RPC); every one says "more" until the last is patched before sending.
	void Done(W o, int status, int cmd, long count, int token = 0)
	{
		o.B(token != 0 ? token : inProc ? 0xFF : 0xFD);
		lastDone = (int)o.Position;
		o.S(status | 1); o.S(cmd);
		o.L(count);
	}

	// One result set: column kinds are chosen from the values (int/bigint, float, nvarchar/ntext, varbinary/image).
	void Rows(W o, string[] names, string[] hints, List<object[]> rows)
	{
		int n = names.Length;
		var k = new int[n];
		for (int i = 0; i < n; i++)
		{
			bool s = false, b = false, d = false, l = false, big = false;
			foreach (var r in rows)
				switch (r[i])
				{
					case string _: s = true; break;
					case byte[] _: b = true; break;
					case double _: d = true; break;
					case long x: l = true; big |= x < int.MinValue || x > int.MaxValue; break;
				}
			// SQL Server reports each column's declared type, but here the type comes from the
			// values. A column holding both text and numbers is sent as nvarchar, and only a
			// column with no values falls back to its declared type.
			k[i] = s || b && (d || l) ? 3 : b ? 5 : d ? 2 : l ? (big ? 1 : 0) : Kind(hints[i]);
			int max = 0;
			foreach (var r in rows)
			{
				if (k[i] == 3 && r[i] != null && !(r[i] is string))
					r[i] = r[i] is byte[] y ? "0x" + Convert.ToHexString(y) : Convert.ToString(r[i], System.Globalization.CultureInfo.InvariantCulture);
				max = Math.Max(max, r[i] is string t ? t.Length * 2 : r[i] is byte[] y2 ? y2.Length : 0);
			}
			if (max > 8000) k[i]++;
		}
		o.B(0x81); o.S(n);
		for (int i = 0; i < n; i++)
		{
			// Every column goes out marked nullable with no other flags, whatever the table
			// declares.
			o.I(0);
			o.S(1);
			switch (k[i])
			{
				case 0: case 1: o.B(0x26); o.B(k[i] == 0 ? 4 : 8); break;
				case 2: o.B(0x6D); o.B(8); break;
				// Character and binary columns always declare a length of 8000, not the length
				// declared in their table.
				case 3: case 5: o.B(k[i] == 3 ? 0xE7 : 0xA5); o.S(8000); if (k[i] == 3) o.Write(Collation); break;
				default:
					o.B(k[i] == 4 ? 0x63 : 0x22); o.I(0x7FFFFFFE);
					if (k[i] == 4) o.Write(Collation);
					o.B(1);
					o.UV("t");
					break;
			}
			o.BV(names[i]);
		}
		foreach (var r in rows)
		{
			o.B(0xD1);
			for (int i = 0; i < n; i++)
			{
				object v = r[i];
				byte[] bytes = v is string t ? Encoding.Unicode.GetBytes(t) : v as byte[];
				switch (k[i])
				{
					case 0: case 1: if (v == null) o.B(0); else { o.B(k[i] == 0 ? 4 : 8); if (k[i] == 0) o.I((long)v); else o.L((long)v); } break;
					case 2: if (v == null) o.B(0); else { o.B(8); o.L(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v))); } break;
					case 3: case 5: if (v == null) o.S(0xFFFF); else { o.S(bytes.Length); o.Write(bytes); } break;
					default: if (v == null) o.B(0); else { o.B(16); o.Write(new byte[24]); o.I(bytes.Length); o.Write(bytes); } break;
				}
			}
		}
	}

	static int Kind(string decl)
	{
		string u = (decl ?? "").ToUpperInvariant();
		if (decl == "BLOB") return 3; // what Microsoft.Data.Sqlite names a column with neither declared type nor value
		if (u.Contains("INT") || u.Contains("BIT")) return 0;
		if (u.Contains("CHAR") || u.Contains("TEXT") || u.Contains("CLOB") || u.Contains("DATE") || u.Contains("TIME")) return 3;
		if (u.Contains("BINARY") || u.Contains("IMAGE") || u.Contains("BLOB")) return 5;
		if (u.Contains("REAL") || u.Contains("FLOA") || u.Contains("DOUB") || u.Contains("DEC") || u.Contains("NUM") || u.Contains("MONEY")) return 2;
		return 3;
	}

	// RPC request: sp_executesql (by id 10 or name) and the few system procedures the stand-in knows.
	void Rpc(byte[] m, W o)
	{
		int p = BitConverter.ToInt32(m, 0);
		while (p < m.Length)
		{
			int nl = BitConverter.ToUInt16(m, p); p += 2;
			string name;
			if (nl == 0xFFFF) { int id = BitConverter.ToUInt16(m, p); p += 2; name = id == 10 ? "sp_executesql" : "#" + id; }
			else { name = Encoding.Unicode.GetString(m, p, nl * 2); p += nl * 2; }
			p += 2;
			var args = new List<KeyValuePair<string, object>>();
			while (p < m.Length && m[p] != 0x80 && m[p] != 0xFF && m[p] != 0xFE)
			{
				int l = m[p++];
				string pn = Encoding.Unicode.GetString(m, p, l * 2);
				p += l * 2 + 1;
				args.Add(new KeyValuePair<string, object>(pn, Value(m, ref p)));
			}
			p++;
			inProc = true;
			bool ok = Guard(o, () => Proc(name, args, o));
			inProc = false;
			o.B(0x79); o.I(ok ? 0 : -6);
			Done(o, 0, 0, 0, 0xFE);
		}
	}

	// Reads one parameter value (TYPE_INFO then data) as a SQLite value: long, double, string, byte[] or null.
	object Value(byte[] m, ref int p)
	{
		int t = m[p++];
		int len = 0;
		switch (t)
		{
			case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F:
				p++; len = m[p++];
				if (len == 0) return null;
				t = t == 0x26 || t == 0x68 ? (len == 1 ? 0x30 : len == 2 ? 0x34 : len == 4 ? 0x38 : 0x7F)
					: t == 0x6D ? (len == 4 ? 0x3B : 0x3E) : t == 0x6E ? (len == 4 ? 0x7A : 0x3C) : (len == 4 ? 0x3A : 0x3D);
				break;
			case 0x24:
				p++; len = m[p++]; p += len;
				return len == 0 ? null : new Guid(m.AsSpan(p - len, 16)).ToString();
			case 0x6C:
				{
					p += 3; len = m[p++];
					if (len == 0) return null;
					int scale = m[p - 2];
					var mag = new System.Numerics.BigInteger(m.AsSpan(p + 1, len - 1), true);
					// A decimal or numeric parameter becomes a double, so digits beyond double
					// precision are lost, whereas SQL Server keeps the exact value.
					double dv = (double)mag / Math.Pow(10, scale) * (m[p] == 0 ? -1 : 1);
					p += len;
					return dv;
				}
			case 0x28: case 0x29: case 0x2A: case 0x2B:
				{
					int scale = t == 0x28 ? 0 : m[p++];
					len = m[p++];
					if (len == 0) return null;
					int tl = t == 0x28 ? 0 : scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
					long ticks = 0;
					for (int i = tl - 1; i >= 0; i--) ticks = ticks << 8 | m[p + i];
					var dt = new DateTime(0);
					if (t != 0x29) dt = dt.AddDays(m[p + tl] | m[p + tl + 1] << 8 | m[p + tl + 2] << 16);
					dt = dt.AddTicks(ticks * (long)Math.Pow(10, 7 - scale));
					p += len;
					return dt.ToString(t == 0x28 ? "yyyy-MM-dd" : t == 0x29 ? "HH:mm:ss.fffffff" : "yyyy-MM-dd HH:mm:ss.fffffff");
				}
			case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
				{
					int max = BitConverter.ToUInt16(m, p); p += 2;
					bool chars = t != 0xA5 && t != 0xAD;
					// The collation sent with a character parameter is skipped. Varchar text is
					// always decoded with code page 936, whereas SQL Server would follow that
					// collation.
					if (chars) p += 5;
					byte[] b;
					if (max == 0xFFFF)
					{
						if (BitConverter.ToInt64(m, p) == -1) { p += 8; return null; }
						p += 8;
						var ms = new MemoryStream();
						for (int c; (c = BitConverter.ToInt32(m, p)) != 0; p += c) { p += 4; ms.Write(m, p, c); }
						p += 4;
						b = ms.ToArray();
					}
					else
					{
						len = BitConverter.ToUInt16(m, p); p += 2;
						if (len == 0xFFFF) return null;
						b = m.AsSpan(p, len).ToArray(); p += len;
					}
					return !chars ? b : t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(b) : Ansi.GetString(b);
				}
			case 0x23: case 0x63: case 0x22:
				{
					p += 4;
					if (t != 0x22) p += 5;
					len = BitConverter.ToInt32(m, p); p += 4;
					if (len < 0) return null;
					p += len;
					return t == 0x22 ? m.AsSpan(p - len, len).ToArray() : t == 0x63 ? Encoding.Unicode.GetString(m, p - len, len) : Ansi.GetString(m, p - len, len);
				}
			// SQL Server accepts further parameter types, such as sql_variant, xml and
			// table-valued parameters. Here any type not listed above fails with error 8016.
			default: throw new SqlErr(8016, "Parameter data type 0x" + t.ToString("X2") + " is not supported.");
		}
		var s = m.AsSpan(p, len);
		p += len;
		switch (t)
		{
			case 0x30: return (long)s[0];
			case 0x34: return (long)BitConverter.ToInt16(s);
			case 0x38: return (long)BitConverter.ToInt32(s);
			case 0x7F: return BitConverter.ToInt64(s);
			case 0x3B: return (double)BitConverter.ToSingle(s);
			case 0x3E: return BitConverter.ToDouble(s);
			case 0x7A: return BitConverter.ToInt32(s) / 10000.0;
			case 0x3C: return ((long)BitConverter.ToInt32(s) << 32 | BitConverter.ToUInt32(s.Slice(4))) / 10000.0;
			case 0x3A: return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(s)).AddMinutes(BitConverter.ToUInt16(s.Slice(2))).ToString("yyyy-MM-dd HH:mm:ss");
			default: return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(s)).AddMilliseconds(BitConverter.ToUInt32(s.Slice(4)) * 10 / 3.0).ToString("yyyy-MM-dd HH:mm:ss.fff");
		}
	}
}
