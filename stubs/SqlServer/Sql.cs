// The SQL side of the SQL Server stand-in: T-SQL batches are split and handed to SQLite; the few
// statements SQLite lacks (USE, CREATE/DROP DATABASE, procedures, BACKUP/RESTORE, IF EXISTS, EXEC of
// system procedures) and the system catalog (sysdatabases, sysobjects, syscolumns, systypes,
// syscomments) are done here from the SQLite schema.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

/// <summary>
/// Each database is one SQLite file in Program.Data, and a session opens its current one lazily
/// through Conn. Batch hands a script to Run, which cuts it into statements with Skip, End and Scan
/// and passes each to Do. Guard turns any failure into a SQL Server style error number, and the
/// first failure stops the batch. Results leave through Rows, Done and Err. The side tables created
/// on opening hold declared column types and procedure text, which CreateTable, Proc and Catalog
/// write and read back.
/// </summary>
static class Db
{
	public static string PathOf(string name) => Path.Combine(Program.Data, name + ".db");

	public static List<string> List()
	{
		var l = Directory.GetFiles(Program.Data, "*.db").Select(Path.GetFileNameWithoutExtension)
			.OrderBy(n => n.Equals("master", StringComparison.OrdinalIgnoreCase) ? "" : n.ToLowerInvariant()).ToList();
		return l;
	}

	public static string Find(string name) => List().FirstOrDefault(n => n.Equals(name, StringComparison.OrdinalIgnoreCase));

	public static SqliteConnection Open(string name, bool create) => Open(PathOf(name), create ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadWrite);

	public static SqliteConnection Open(string file, SqliteOpenMode mode)
	{
		var c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Mode = mode, Pooling = false }.ToString());
		c.Open();
		if (mode != SqliteOpenMode.ReadOnly)
			using (var k = c.CreateCommand())
			{
				// Side tables: the declared T-SQL type of each column, and the stored procedures.
				k.CommandText = "pragma temp_store=memory; create table if not exists __tds_cols(tbl text, col text, decl text, ident int, addedpk int);"
					+ " create table if not exists __tds_procs(name text primary key collate nocase, text text)";
				k.ExecuteNonQuery();
			}
		return c;
	}
}

partial class Session
{
	const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.Singleline;
	const string NameRx = @"(\[[^\]]+\]|[^\s;,()=]+)";
	static readonly Regex CatalogRx = new Regex(@"\bsys(databases|objects|columns|types|comments)\b|\bobject_id\b", I);
	static readonly string[] Types = ("image 34 16,text 35 16,uniqueidentifier 36 16,date 40 3 10,time 41 5 16 7,datetime2 42 8 27 7,"
		+ "datetimeoffset 43 10 34 7,tinyint 48 1 3,smallint 52 2 5,int 56 4 10,smalldatetime 58 4 16,real 59 4 24,money 60 8 19 4,"
		+ "datetime 61 8 23 3,float 62 8 53,sql_variant 98 8016,ntext 99 16,bit 104 1 1,decimal 106 9 18,numeric 108 9 18,"
		+ "smallmoney 122 4 10 4,bigint 127 8 19,varbinary 165 1,varchar 167 1,binary 173 1,char 175 1,timestamp 189 8,"
		+ "nvarchar 231 2,nchar 239 2,xml 241 -1,sysname 231 256").Split(',');
	SqliteConnection conn;
	string db;
	readonly Dictionary<string, int> objIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

	SqliteConnection Conn
	{
		get
		{
			if (conn == null)
			{
				conn = Db.Open(db, false);
				conn.CreateFunction("object_id", (string n) => objIds.TryGetValue(Unq(n ?? ""), out int id) ? id : (int?)null);
			}
			return conn;
		}
	}

	static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

	static string Unq(string n)
	{
		n = n.Trim();
		return n.Length > 1 && n[0] == '[' ? n.Substring(1, n.Length - 2) : n;
	}

	static int Id(string s)
	{
		uint h = 2166136261;
		foreach (char c in s.ToLowerInvariant()) h = (h ^ c) * 16777619;
		return (int)(h & 0x3FFFFFFF) + 1000;
	}

	void Switch(string name)
	{
		conn?.Dispose();
		conn = null;
		db = name;
	}

	// GO is no T-SQL: client tools split a script at it, and a command holding it fails as a whole.
	void Batch(string sql, W o)
	{
		if (Regex.IsMatch(sql, @"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
			Guard(o, () => throw new SqlErr(102, "Incorrect syntax near 'GO'."));
		else
			Run(sql, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), o);
	}

	// Runs the statements of one batch in turn; the first error ends the batch.
	void Run(string s, Dictionary<string, object> prms, W o)
	{
		for (int p = Skip(s, 0); p < s.Length; p = Skip(s, p))
		{
			int e = End(s, p);
			if (!Guard(o, () => Do(s.Substring(p, e - p).Trim(), prms, o))) break;
			p = e;
		}
	}

	bool Guard(W o, Action a)
	{
		try { a(); return true; }
		catch (SqlErr e) { Err(o, e.N, e.Message); }
		catch (SqliteException e)
		{
			string m = Regex.Match(e.Message, @"'(.*)'\.?$", I) is var x && x.Success ? x.Groups[1].Value : e.Message;
			int n = m.Contains("syntax error") || m.Contains("incomplete input") ? 102 : m.Contains("no such table") ? 208 : m.Contains("no such column") ? 207
				: m.Contains("UNIQUE") ? 2627 : m.Contains("NOT NULL") ? 515 : m.Contains("already exists") ? 2714 : 50000;
			Err(o, n, m);
		}
		catch (Exception e) { Err(o, e.Message.StartsWith("Must add values") ? 137 : 50000, e.Message); }
		Done(o, 2, 0, 0);
		return false;
	}

	static int Skip(string s, int p)
	{
		while (p < s.Length)
		{
			if (char.IsWhiteSpace(s[p]) || s[p] == ';') p++;
			else if (string.CompareOrdinal(s, p, "--", 0, 2) == 0) { p = s.IndexOf('\n', p); if (p < 0) p = s.Length; }
			else if (string.CompareOrdinal(s, p, "/*", 0, 2) == 0) { p = s.IndexOf("*/", p + 2, StringComparison.Ordinal); p = p < 0 ? s.Length : p + 2; }
			else break;
		}
		return p;
	}

	static readonly Regex NextRx = new Regex(@"\G\s*(insert|update|delete|drop|create|alter|exec|use|if|declare|backup|restore|truncate|begin|commit|rollback|set)\b", I);

	// Index after a statement starting at i: up to ';' or a line that starts another statement (mode 0),
	// ';' or line end (mode 1), or the ')' matching s[i] (mode 2). SET on a new line goes on an UPDATE.
	static int Scan(string s, int i, int mode, bool update = false)
	{
		for (int d = 0; i < s.Length; i++)
		{
			char c = s[i];
			if (c == '\'' || c == '"' || c == '[') { i = s.IndexOf(c == '[' ? ']' : c, i + 1); if (i < 0) return s.Length; }
			else if (c == '-' && i + 1 < s.Length && s[i + 1] == '-') { i = s.IndexOf('\n', i); if (i < 0) return s.Length; if (mode == 1 && d == 0) return i; }
			else if (c == '/' && i + 1 < s.Length && s[i + 1] == '*') { i = s.IndexOf("*/", i + 2, StringComparison.Ordinal); if (i < 0) return s.Length; i++; }
			else if (c == '(') d++;
			else if (c == ')' && --d == 0 && mode == 2) return i;
			else if (d <= 0 && (c == ';' || mode == 1 && c == '\n')) return i;
			else if (d <= 0 && mode == 0 && c == '\n' && NextRx.Match(s, i + 1) is var m && m.Success && !(update && Same(m.Groups[1].Value, "set"))) return i;
		}
		return s.Length;
	}

	static int End(string s, int p)
	{
		if (new Regex(@"\Gcreate\s+(proc|procedure|view)\b", I).IsMatch(s, p)) return s.Length;
		var m = new Regex(@"\Gif\s+exists\s*\(", I).Match(s, p);
		if (m.Success) return End(s, Skip(s, Math.Min(s.Length, Scan(s, m.Index + m.Length - 1, 2) + 1)));
		return Scan(s, p, new Regex(@"\G(use|set|drop|exec|backup|restore|create\s+database)\b", I).IsMatch(s, p) ? 1 : 0, new Regex(@"\Gupdate\b", I).IsMatch(s, p));
	}

	void Do(string st, Dictionary<string, object> prms, W o)
	{
		if (st.Length == 0) return;
		Match m;
		if ((m = Regex.Match(st, @"^if\s+exists\s*\(", I)).Success)
		{
			int q = Scan(st, m.Length - 1, 2);
			if (q >= st.Length) throw new SqlErr(102, "Incorrect syntax near 'exists'.");
			bool has = Query("select 1 where exists (" + Translate(st.Substring(m.Length, q - m.Length)) + ")", prms).Count > 0;
			if (has) Do(st.Substring(q + 1).Trim(), prms, o);
			return;
		}
		if ((m = Regex.Match(st, @"^create\s+proc(edure)?\s+" + NameRx, I)).Success)
		{
			string n = Unq(m.Groups[2].Value);
			if (Query("select 1 from __tds_procs where name = @p0", null, n).Count > 0 || Query("select 1 from sqlite_master where name = @p0 collate nocase", null, n).Count > 0)
				throw new SqlErr(2714, "There is already an object named '" + n + "' in the database.");
			Exec("insert into __tds_procs values(@p0, @p1)", n, st);
			Done(o, 0, 0, 0);
			return;
		}
		st = Translate(st);
		// From here on, a statement that begins with SET gets only an empty done reply, so session
		// options and variable assignments change nothing, whereas SQL Server applies them.
		if ((m = Regex.Match(st, @"^use\s+" + NameRx, I)).Success)
		{
			string n = Db.Find(Unq(m.Groups[1].Value)) ?? throw new SqlErr(911, "Database '" + Unq(m.Groups[1].Value) + "' does not exist. Make sure that the name is entered correctly.");
			string old = db;
			Switch(n);
			Env(o, 1, n, old);
			Done(o, 0, 0, 0);
		}
		else if (Regex.IsMatch(st, @"^set\s", I)) Done(o, 0, 0, 0);
		else if ((m = Regex.Match(st, @"^create\s+database\s+" + NameRx, I)).Success)
		{
			string n = Unq(m.Groups[1].Value);
			if (Db.Find(n) != null) throw new SqlErr(1801, "Database '" + n + "' already exists. Choose a different database name.");
			Db.Open(n, true).Dispose();
			Done(o, 0, 0, 0);
		}
		else if ((m = Regex.Match(st, @"^drop\s+database\s+" + NameRx, I)).Success)
		{
			string n = Db.Find(Unq(m.Groups[1].Value)) ?? throw new SqlErr(3701, "Cannot drop the database '" + Unq(m.Groups[1].Value) + "', because it does not exist or you do not have permission.");
			if (Same(n, "master")) throw new SqlErr(3708, "Cannot drop the database 'master' because it is a system database.");
			if (Same(n, db)) throw new SqlErr(3702, "Cannot drop database \"" + n + "\" because it is currently in use.");
			// Other sessions on this database are moved to master and the file is deleted, whereas
			// SQL Server refuses the drop with error 3702 while any other connection uses the
			// database.
			foreach (var s in Program.Sessions)
				if (Same(s.db, n)) s.Switch("master");
			File.Delete(Db.PathOf(n));
			Done(o, 0, 0, 0);
		}
		else if ((m = Regex.Match(st, @"^drop\s+procedure\s+" + NameRx, I)).Success)
		{
			string n = Unq(m.Groups[1].Value);
			if (Exec("delete from __tds_procs where name = @p0", n) == 0)
				throw new SqlErr(3701, "Cannot drop the procedure '" + n + "', because it does not exist or you do not have permission.");
			Done(o, 0, 0, 0);
		}
		else if ((m = Regex.Match(st, @"^(backup|restore)\s+database\s+" + NameRx + @"\s+(to|from)\s+disk\s*=\s*(@\w+)", I)).Success)
			Backup(m.Groups[1].Value.ToLowerInvariant() == "backup", Unq(m.Groups[2].Value), m.Groups[4].Value, prms, o);
		else if ((m = Regex.Match(st, @"^exec\s+" + NameRx, I)).Success)
			Proc(m.Groups[1].Value, Args(st.Substring(m.Length), prms), o);
		else if (Regex.IsMatch(st, @"^create\s+table\s", I)) CreateTable(st, prms, o);
		else Sql(st, prms, o);
	}

	// Everything SQLite runs itself; a statement that mentions the catalog gets it rebuilt first.
	void Sql(string st, Dictionary<string, object> prms, W o)
	{
		if (CatalogRx.IsMatch(st)) Catalog();
		using (var k = Command(st, prms))
		using (var r = k.ExecuteReader())
		{
			if (r.FieldCount > 0)
			{
				var names = new string[r.FieldCount];
				var hints = new string[r.FieldCount];
				for (int i = 0; i < names.Length; i++)
				{
					names[i] = r.GetName(i);
					try { hints[i] = r.GetDataTypeName(i); } catch (Exception) { hints[i] = ""; }
				}
				var rows = new List<object[]>();
				while (r.Read()) rows.Add(Row(r));
				Rows(o, names, hints, rows);
				Done(o, 0x10, 0xC1, rows.Count);
			}
			else if (Regex.IsMatch(st, @"^(insert|update|delete)\b", I)) Done(o, 0x10, 0xC3, r.RecordsAffected);
			else Done(o, 0, 0, 0);
		}
	}

	static object[] Row(SqliteDataReader r)
	{
		var v = new object[r.FieldCount];
		r.GetValues(v);
		for (int i = 0; i < v.Length; i++)
			if (v[i] is DBNull) v[i] = null;
		return v;
	}

	SqliteCommand Command(string sql, Dictionary<string, object> prms, params object[] pos)
	{
		var k = Conn.CreateCommand();
		k.CommandText = sql;
		for (int i = 0; i < pos.Length; i++) k.Parameters.AddWithValue("@p" + i, pos[i] ?? DBNull.Value);
		if (prms != null)
			foreach (Match m in Regex.Matches(sql, @"@\w+"))
				if (prms.TryGetValue(m.Value, out object v) && !k.Parameters.Contains(m.Value))
					k.Parameters.AddWithValue(m.Value, v ?? DBNull.Value);
		return k;
	}

	List<object[]> Query(string sql, Dictionary<string, object> prms, params object[] pos)
	{
		if (CatalogRx.IsMatch(sql)) Catalog();
		var l = new List<object[]>();
		using (var k = Command(sql, prms, pos))
		using (var r = k.ExecuteReader())
			while (r.Read()) l.Add(Row(r));
		return l;
	}

	int Exec(string sql, params object[] pos)
	{
		using (var k = Command(sql, null, pos)) return k.ExecuteNonQuery();
	}

	// T-SQL forms SQLite lacks, outside string literals: N'..', @@IDENTITY.
	string Translate(string s)
	{
		var sb = new StringBuilder();
		for (int i = 0; i < s.Length;)
		{
			int q = s.IndexOf('\'', i);
			if (q < 0) q = s.Length;
			string u = s.Substring(i, q - i);
			if (q < s.Length && u.Length > 0 && (u[^1] == 'N' || u[^1] == 'n') && (u.Length == 1 || !char.IsLetterOrDigit(u[^2]) && u[^2] != '_'))
				u = u.Substring(0, u.Length - 1);
			u = Regex.Replace(u, @"@@identity\b", "last_insert_rowid()", I);
			sb.Append(u);
			if (q >= s.Length) break;
			int e = q + 1;
			while ((e = s.IndexOf('\'', e)) >= 0 && e + 1 < s.Length && s[e + 1] == '\'') e += 2;
			e = e < 0 ? s.Length : e + 1;
			sb.Append(s, q, e - q);
			i = e;
		}
		return sb.ToString();
	}

	// Arguments of EXEC: @var, positional or @name = @var.
	static List<KeyValuePair<string, object>> Args(string s, Dictionary<string, object> prms)
	{
		var l = new List<KeyValuePair<string, object>>();
		var rx = new Regex(@"\G\s*(?:(@\w+)\s*=\s*)?(@\w+)\s*(?:,|;|$)", I);
		for (Match m; (m = rx.Match(s, 0)).Success;)
		{
			object val = prms.TryGetValue(m.Groups[2].Value, out object pv) ? pv : null;
			l.Add(new KeyValuePair<string, object>(m.Groups[1].Success ? m.Groups[1].Value : null, val));
			s = s.Substring(m.Length);
		}
		return l;
	}

	void Proc(string name, List<KeyValuePair<string, object>> a, W o)
	{
		string n = Unq(name);
		object Arg(int i, string key) => a.Any(x => Same(x.Key, key)) ? a.First(x => Same(x.Key, key)).Value : i < a.Count ? a[i].Value : null;
		// Parameter values after the first skip arguments; unnamed ones take the names of the definitions (@P1 int, ...) in turn.
		Dictionary<string, object> Prms(int skip, string defs)
		{
			var d = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			var names = Regex.Matches(defs ?? "", @"@\w+").Select(x => x.Value).ToList();
			for (int i = skip; i < a.Count; i++)
			{
				string k = string.IsNullOrEmpty(a[i].Key) ? (i - skip < names.Count ? names[i - skip] : null) : a[i].Key;
				if (k != null) d[k] = a[i].Value;
			}
			return d;
		}
		// Only these three system procedures run here. Any other name gets error 2812, including a
		// procedure stored by CREATE PROCEDURE, whereas SQL Server executes stored procedures.
		if (Same(n, "sp_executesql")) Run(Arg(0, "@stmt") as string ?? "", Prms(2, Arg(1, "@params") as string), o);
		else if (Same(n, "sp_pkeys"))
		{
			string t = Unq(Convert.ToString(Arg(0, "@table_name")) ?? "");
			// Only COLUMN_NAME and KEY_SEQ are returned, whereas SQL Server's sp_pkeys also
			// returns TABLE_QUALIFIER, TABLE_OWNER, TABLE_NAME and PK_NAME.
			var rows = Query("select name, pk from pragma_table_info(@p0) where pk > 0"
				+ " and name not in (select col from __tds_cols where tbl = @p0 collate nocase and addedpk = 1) order by pk", null, t);
			Rows(o, new[] { "COLUMN_NAME", "KEY_SEQ" }, new string[2], rows);
			Done(o, 0x10, 0xC1, rows.Count);
		}
		else if (Same(n, "sp_rename"))
		{
			string from = Unq(Convert.ToString(Arg(0, "@objname")) ?? ""), to = Unq(Convert.ToString(Arg(1, "@newname")) ?? "");
			// Every rename is treated as a table rename and any @objtype argument is ignored,
			// whereas SQL Server's sp_rename can also rename columns, indexes and other objects.
			Exec("alter table [" + from + "] rename to [" + to + "]");
			Exec("update __tds_cols set tbl = @p1 where tbl = @p0 collate nocase", from, to);
			Done(o, 0, 0, 0);
		}
		else throw new SqlErr(2812, "Could not find stored procedure '" + n + "'.");
	}

	void Backup(bool backup, string name, string dest, Dictionary<string, object> prms, W o)
	{
		string path = prms.TryGetValue(dest, out object v) ? Convert.ToString(v) : "";
		string n = Db.Find(name);
		if (backup)
		{
			if (n == null) throw new SqlErr(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
			// The backup is a SQLite copy of the database file, not a SQL Server backup set, and
			// RESTORE here reads only such copies.
			File.Delete(path);
			using (var src = Same(n, db) ? null : Db.Open(n, false))
			using (var dst = Db.Open(path, SqliteOpenMode.ReadWriteCreate))
				(src ?? Conn).BackupDatabase(dst);
		}
		else
		{
			if (!File.Exists(path)) throw new SqlErr(3201, "Cannot open backup device '" + path + "'. Operating system error 2(The system cannot find the file specified.).");
			using (var src = Db.Open(path, SqliteOpenMode.ReadOnly))
			using (var dst = n != null && Same(n, db) ? null : Db.Open(n ?? name, true))
				src.BackupDatabase(dst ?? Conn);
		}
		Done(o, 0, 0, 0);
	}

	// CREATE TABLE: the declared types are kept in __tds_cols; SQLite gets them without IDENTITY and (max);
	// an IDENTITY column becomes the INTEGER PRIMARY KEY (rowid).
	void CreateTable(string st, Dictionary<string, object> prms, W o)
	{
		var m = Regex.Match(st, @"^create\s+table\s+" + NameRx + @"\s*\(", I);
		if (!m.Success) { Sql(st, prms, o); return; }
		string tbl = Unq(m.Groups[1].Value);
		int q = Scan(st, m.Length - 1, 2);
		string body = st.Substring(m.Length, Math.Max(0, q - m.Length));
		bool hasPk = Regex.IsMatch(body, @"\bprimary\s+key\b", I);
		var parts = new List<string>();
		var cols = new List<object[]>();
		for (int p = 0; p < body.Length;)
		{
			int e = p;
			for (int d = 0; e < body.Length; e++)
			{
				char c = body[e];
				if (c == '\'' || c == '[' || c == '"') { e = body.IndexOf(c == '[' ? ']' : c, e + 1); if (e < 0) e = body.Length - 1; }
				else if (c == '(') d++;
				else if (c == ')') d--;
				else if (c == ',' && d == 0) break;
			}
			string it = body.Substring(p, e - p);
			p = e + 1;
			var c2 = Regex.Match(it, @"^\s*(\[[^\]]+\]|\w+)\s+(\w+)(\s*\([^)]*\))?", I);
			if (!c2.Success || Regex.IsMatch(it, @"^\s*primary\b", I)) { parts.Add(it); continue; }
			string rest = it.Substring(c2.Length), decl = (c2.Groups[2].Value + c2.Groups[3].Value).Trim();
			// The seed and increment are dropped and the column becomes the rowid, so values
			// follow SQLite's rowid numbering, whereas SQL Server starts at the seed and steps by
			// the increment.
			var im = Regex.Match(rest, @"\bidentity\s*\(\s*\d+\s*,\s*\d+\s*\)", I);
			int added = 0;
			if (im.Success)
			{
				rest = rest.Remove(im.Index, im.Length);
				if (!hasPk) { rest += " PRIMARY KEY"; added = 1; hasPk = true; }
			}
			parts.Add(c2.Groups[1].Value + " " + (im.Success ? "INTEGER" : Regex.Replace(decl, @"\(\s*max\s*\)", "", I)) + rest);
			cols.Add(new object[] { tbl, Unq(c2.Groups[1].Value), decl, im.Success ? 1 : 0, added });
		}
		Sql("CREATE TABLE [" + tbl + "] (" + string.Join(",", parts) + ")", prms, o);
		Exec("delete from __tds_cols where tbl = @p0 collate nocase", tbl);
		foreach (var c in cols) Exec("insert into __tds_cols values(@p0, @p1, @p2, @p3, @p4)", c);
	}

	// The system catalog as TEMP tables, filled from sqlite_master, pragma_table_info and the side tables.
	void Catalog()
	{
		// Names compare and sort without regard to case, as under SQL Server's default collation.
		Exec("create temp table if not exists sysdatabases(name nvarchar collate nocase);"
			+ " create temp table if not exists sysobjects(id int, name nvarchar collate nocase, xtype nvarchar);"
			+ " create temp table if not exists syscolumns(id int, name nvarchar collate nocase, colid int, colorder int, xtype int, xusertype int, length int,"
			+ " xprec int, xscale int, isnullable int, colstat int, cdefault int);"
			+ " create temp table if not exists systypes(name nvarchar collate nocase, xtype int, xusertype int);"
			+ " create temp table if not exists syscomments(id int, text nvarchar);"
			+ " savepoint cat; delete from temp.sysdatabases; delete from temp.sysobjects; delete from temp.syscolumns;"
			+ " delete from temp.systypes; delete from temp.syscomments");
		try
		{
			objIds.Clear();
			foreach (var d in Db.List()) Exec("insert into temp.sysdatabases values(@p0)", d);
			foreach (var t in Types)
			{
				var f = t.Split(' ');
				Exec("insert into temp.systypes values(@p0, @p1, @p2)", f[0], int.Parse(f[1]), f[0] == "sysname" ? 256 : int.Parse(f[1]));
			}
			var decl = Query("select tbl, col, decl, ident from __tds_cols", null).GroupBy(r => ((string)r[0] + "." + (string)r[1]).ToLowerInvariant()).ToDictionary(g => g.Key, g => g.Last());
			foreach (var t in Query("select name, type from main.sqlite_master where type in ('table', 'view') and name not like 'sqlite%' and substr(name, 1, 5) <> '__tds'", null))
			{
				string tn = (string)t[0];
				int id = objIds[tn] = Id(tn);
				Exec("insert into temp.sysobjects values(@p0, @p1, @p2)", id, tn, (string)t[1] == "table" ? "U" : "V");
				foreach (var c in Query("select cid, name, type, \"notnull\", dflt_value, pk from pragma_table_info(@p0)", null, tn))
				{
					string cn = (string)c[1];
					decl.TryGetValue((tn + "." + cn).ToLowerInvariant(), out object[] d);
					var (xt, len, prec, scale) = TypeOf(d != null ? (string)d[2] : (string)c[2]);
					int cd = 0;
					if (c[4] is string df)
					{
						cd = Id(tn + "." + cn + ".default");
						Exec("insert into temp.syscomments values(@p0, @p1)", cd, df.StartsWith("(") ? df : "(" + df + ")");
					}
					Exec("insert into temp.syscolumns values(@p0, @p1, @p2, @p2, @p3, @p3, @p4, @p5, @p6, @p7, @p8, @p9)", id, cn, (long)c[0] + 1, xt, len, prec, scale,
						(long)c[3] == 0 && (long)c[5] == 0 ? 1 : 0, d != null && (long)d[3] == 1 ? 1 : 0, cd);
				}
			}
			foreach (var p in Query("select name from __tds_procs", null))
			{
				int id = objIds[(string)p[0]] = Id((string)p[0]);
				Exec("insert into temp.sysobjects values(@p0, @p1, 'P')", id, p[0]);
			}
		}
		finally { Exec("release cat"); }
	}

	// xtype, length (bytes), precision and scale of a declared T-SQL type; other SQLite types by affinity.
	static (int, int, int, int) TypeOf(string decl)
	{
		var m = Regex.Match(decl ?? "", @"^\s*\[?(\w+)\]?\s*(?:\(\s*(\w+)\s*(?:,\s*(\d+)\s*)?\))?", I);
		string n = m.Groups[1].Value.ToLowerInvariant(), a = m.Groups[2].Value;
		int.TryParse(a, out int a1);
		int.TryParse(m.Groups[3].Value, out int a2);
		var f = Types.Select(t => t.Split(' ')).FirstOrDefault(t => t[0] == n && n != "sysname");
		if (f == null)
		{
			string k = n.Contains("int") ? "int" : n.Contains("char") || n.Contains("clob") || n.Contains("text") ? "nvarchar"
				: n.Contains("blob") ? "varbinary" : n.Contains("real") || n.Contains("floa") || n.Contains("doub") ? "float" : "nvarchar";
			return TypeOf(k + (k == "nvarchar" ? "(4000)" : k == "varbinary" ? "(max)" : ""));
		}
		int xt = int.Parse(f[1]), len = int.Parse(f[2]), prec = f.Length > 3 ? int.Parse(f[3]) : 0, scale = f.Length > 4 ? int.Parse(f[4]) : 0;
		if (xt == 106 || xt == 108)
		{
			prec = a1 > 0 ? a1 : 18;
			scale = a2;
			len = prec <= 9 ? 5 : prec <= 19 ? 9 : prec <= 28 ? 13 : 17;
		}
		else if (xt == 165 || xt == 167 || xt == 173 || xt == 175 || xt == 231 || xt == 239)
			len = Same(a, "max") ? -1 : (a1 > 0 ? a1 : 1) * len;
		return (xt, len, prec, scale);
	}
}
