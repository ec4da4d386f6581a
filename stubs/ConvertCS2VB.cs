// Stand-in for the outside C#-to-VB.NET converter library (LTP.ConvertCS2VB). A plain line-based
// converter for the code this program generates: usings, namespaces, classes, interfaces, fields,
// properties, methods, if/else, for, foreach, while, try, return, assignments, comments, strings, `new`,
// nullable types, the conditional operator and the interface methods of a class.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace LTP.ConvertCS2VB
{
	public class Converter
	{
		const string Mods = @"(?:(?:public|private|protected|internal|static|readonly|const|override|virtual|abstract|sealed|partial)\s+)*";
		const string Type = @"[A-Za-z_][\w.]*(?:<[\w.,\s<>?]*>)?\??(?:\[\])*";
		static readonly Dictionary<string, string> Words = new Dictionary<string, string> {
			{"public","Public"}, {"private","Private"}, {"protected","Protected"}, {"internal","Friend"}, {"static","Shared"},
			{"readonly","ReadOnly"}, {"const","Const"}, {"override","Overrides"}, {"virtual","Overridable"}, {"abstract","MustInherit"},
			{"sealed","NotInheritable"}, {"partial","Partial"}, {"int","Integer"}, {"string","String"}, {"bool","Boolean"},
			{"decimal","Decimal"}, {"double","Double"}, {"float","Single"}, {"long","Long"}, {"object","Object"}, {"char","Char"} };
		// Type: a property's type, or the interface that a class implements.
		class Block { public string Kind, Type; public bool Single; }

		List<Block> stack;
		StringBuilder vb;
		string type;

		/// <summary>Converts C# source text to VB.NET.</summary>
		public string Convert(string cs)
		{
			List<string[]> items = Split(cs.Replace("\r\n", "\n"));
			stack = new List<Block>();
			vb = new StringBuilder();
			for (int i = 0; i < items.Count; i++)
			{
				string code = items[i][0], note = items[i][1], next = i + 1 < items.Count ? items[i + 1][0] : "";
				if (code == "}" || code == "{" || code == "")
				{
					if (code == "{") stack.Add(new Block { Kind = "block" });
					else if (code == "") Emit("", note);
					else if (!Close(next)) PopSingles(next);
					continue;
				}
				// "if(a) b;" and "else b;": the statement goes on a line of its own.
				Match m = Regex.Match(code, @"^(if|for|foreach|while|catch|else\s+if)\s*\(");
				int end = m.Success ? Closing(code, m.Length - 1) : code.StartsWith("else ") && !code.StartsWith("else if") ? 3 : -1;
				if (end >= 0 && end < code.Length - 1)
				{
					items.Insert(i + 1, new[] { code.Substring(end + 1).Trim(), null });
					code = code.Substring(0, end + 1);
					next = items[i + 1][0];
				}
				bool braced = next == "{";
				string kind = Header(code, note, braced && !code.EndsWith(";"));
				if (kind == null)
				{
					Statement(code.TrimEnd(';').Trim(), note);
					PopSingles(next);
					continue;
				}
				if (braced) i++;
				stack.Add(new Block { Kind = kind, Type = type, Single = !braced });
			}
			return vb.ToString();
		}

		// Ends the blocks whose one statement (without braces) is done.
		void PopSingles(string next)
		{
			while (stack.Count > 0 && stack[stack.Count - 1].Single && !Close(next)) { }
		}

		// A header line opens a block: returns its kind, or null for a plain statement.
		string Header(string code, string note, bool braced)
		{
			Match m;
			string top = stack.Count > 0 ? stack[stack.Count - 1].Kind : "";
			type = null;
			if ((m = Regex.Match(code, @"^namespace\s+([\w.]+)$")).Success)
				return Emit("Namespace " + m.Groups[1].Value, note, "namespace");
			if ((m = Regex.Match(code, @"^(" + Mods + @")(class|interface)\s+(\w+)\s*(?::\s*(.+))?$")).Success)
			{
				string kind = m.Groups[2].Value;
				Emit(Modifiers(m.Groups[1].Value) + (kind == "class" ? "Class " : "Interface ") + m.Groups[3].Value, note);
				foreach (string b in m.Groups[4].Value.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
				{
					bool iface = Regex.IsMatch(b.Trim(), @"(^|\.)I[A-Z]") && kind == "class";
					Emit("\t" + (iface ? "Implements " : "Inherits ") + VbType(b), null);
					type = iface && type == null ? VbType(b) : type;
				}
				return kind;
			}
			if (top == "property" && (code == "get" || code == "set"))
				return Emit(code == "get" ? "Get" : "Set(ByVal Value As " + stack[stack.Count - 1].Type + ")", note, code);
			if ((m = Regex.Match(code, @"^(else\s+)?if\s*\((.*)\)$")).Success)
				return Emit((m.Groups[1].Success ? "ElseIf " : "If ") + Expr(m.Groups[2].Value) + " Then", note, "if");
			if (code == "else")
				return Emit("Else", note, "if");
			if (code == "try" || code == "finally")
				return Emit(code == "try" ? "Try" : "Finally", note, "try");
			if ((m = Regex.Match(code, @"^catch\s*(?:\((" + Type + @")\s*(\w*)\))?$")).Success)
				return Emit("Catch" + (m.Groups[2].Value != "" ? " " + m.Groups[2].Value + " As " + VbType(m.Groups[1].Value) : ""), note, "try");
			if ((m = Regex.Match(code, @"^foreach\s*\(\s*(" + Type + @")\s+(\w+)\s+in\s+(.+)\)$")).Success)
				return Emit("For Each " + m.Groups[2].Value + " As " + VbType(m.Groups[1].Value) + " In " + Expr(m.Groups[3].Value), note, "next");
			if ((m = Regex.Match(code, @"^for\s*\(\s*(" + Type + @")\s+(\w+)\s*=\s*(.+);\s*\2\s*(<=?)\s*(.+);\s*\2\s*\+\+\s*\)$")).Success)
				return Emit("For " + m.Groups[2].Value + " As " + VbType(m.Groups[1].Value) + " = " + Expr(m.Groups[3].Value) + " To " + Expr(m.Groups[5].Value) + (m.Groups[4].Value == "<" ? " - 1" : ""), note, "next");
			if ((m = Regex.Match(code, @"^while\s*\((.*)\)$")).Success)
				return Emit("While " + Expr(m.Groups[1].Value), note, "while");
			if (!braced) return null;
			if ((top == "class" || top == "interface" || top == "") && (m = Regex.Match(code, @"^(" + Mods + @")(?:(" + Type + @")\s+)?(\w+)\s*\((.*)\)$")).Success)
				return Method(m, note);
			if ((top == "class" || top == "interface") && (m = Regex.Match(code, @"^(" + Mods + @")(" + Type + @")\s+(\w+)$")).Success)
			{
				type = VbType(m.Groups[2].Value);
				return Emit(Modifiers(m.Groups[1].Value) + "Property " + m.Groups[3].Value + "() As " + type, note, "property");
			}
			return Emit(Expr(code), note, "block");
		}

		// A method header or an interface member: Sub or Function, a constructor is Sub New.
		string Method(Match m, string note)
		{
			string ps = "", mods = Modifiers(m.Groups[1].Value).Replace("MustInherit", "MustOverride"), t = m.Groups[2].Value;
			Block top = stack.Count > 0 ? stack[stack.Count - 1] : new Block();
			string impl = top.Kind == "class" && top.Type != null && mods.StartsWith("Public") ? " Implements " + top.Type + "." + m.Groups[3].Value : "";
			foreach (string p in Args(m.Groups[4].Value))
			{
				Match pm = Regex.Match(p.Trim(), @"^(" + Type + @")\s+(\w+)$");
				ps += (ps == "" ? "" : ", ") + "ByVal " + pm.Groups[2].Value + " As " + VbType(pm.Groups[1].Value);
			}
			if (t == "" || t == "void")
				return Emit(mods + "Sub " + (t == "" ? "New" : m.Groups[3].Value) + "(" + ps + ")" + (t == "" ? "" : impl), note, "sub");
			return Emit(mods + "Function " + m.Groups[3].Value + "(" + ps + ") As " + VbType(t) + impl, note, "function");
		}

		void Statement(string code, string note)
		{
			Match m;
			string top = stack.Count > 0 ? stack[stack.Count - 1].Kind : "";
			if ((top == "" || top == "namespace") && (m = Regex.Match(code, @"^using\s+([\w.]+)$")).Success)
				Emit("Imports " + m.Groups[1].Value, note);
			else if ((m = Regex.Match(code, @"^#(end)?region\s*(.*)$")).Success)
				Emit(m.Groups[1].Success ? "#End Region" : "#Region \"" + m.Groups[2].Value + "\"", note);
			else if ((m = Regex.Match(code, @"^\[(\w+)\]$")).Success)
				Emit("<" + m.Groups[1].Value + "()> _", note);
			else if ((top == "interface" || top == "class") && (m = Regex.Match(code, @"^(" + Mods + @")(" + Type + @")\s+(\w+)\s*\((.*)\)$")).Success)
				Method(m, note);
			else if (top == "class" && (m = Regex.Match(code, @"^(" + Mods + @")(" + Type + @"\s+\w+.*)$")).Success)
				Emit((m.Groups[1].Value == "" ? "Private " : Modifiers(m.Groups[1].Value)) + Declare(m.Groups[2].Value), note);
			else if ((m = Regex.Match(code, @"^([\w.]+)\s*(\+\+|--)$")).Success)
				Emit(m.Groups[1].Value + (m.Groups[2].Value == "++" ? " += 1" : " -= 1"), note);
			else if ((m = Regex.Match(code, @"^(return|throw)\b\s*(.*)$")).Success)
				Emit(((m.Groups[1].Value == "return" ? "Return " : "Throw ") + Expr(m.Groups[2].Value)).Trim(), note);
			else if ((m = Regex.Match(code, @"^(" + Type + @")\s+\w+\s*(=.+)?$")).Success && !Regex.IsMatch(m.Groups[1].Value, @"^(return|throw|new|else)$"))
				Emit("Dim " + Declare(code), note);
			else
				Emit(Expr(code), note);
		}

		// "T x = e" -> "x As T = e", or "x As New T(...)".
		string Declare(string decl)
		{
			Match m = Regex.Match(decl.Trim(), @"^(" + Type + @")\s+(\w+)\s*(?:=\s*(.+))?$");
			string t = m.Groups[1].Value, v = m.Groups[3].Value.Trim();
			if (v.StartsWith("new " + t + "(") && Closing(v, 4 + t.Length) == v.Length - 1)
				return m.Groups[2].Value + " As " + Expr(v);
			return m.Groups[2].Value + " As " + VbType(t) + (v != "" ? " = " + Expr(v) : "");
		}

		static string VbType(string t)
		{
			t = t.Trim();
			Match m = Regex.Match(t, @"^([\w.]+)<(.+)>$");
			string vb;
			if (t.EndsWith("?")) return VbType(t.Substring(0, t.Length - 1)) + "?";
			if (t.EndsWith("[]")) return VbType(t.Substring(0, t.Length - 2)) + "()";
			if (m.Success) return m.Groups[1].Value + "(Of " + string.Join(", ", Args(m.Groups[2].Value).ConvertAll(VbType).ToArray()) + ")";
			return Words.TryGetValue(t, out vb) ? vb : t;
		}

		static string Modifiers(string mods)
		{
			string s = "";
			foreach (string w in mods.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries)) s += Words[w] + " ";
			return s;
		}

		// C# expression -> VB; string and char literals are set aside while the operators change.
		static string Expr(string e)
		{
			Match cast = Regex.Match(e.Trim(), @"^\((" + Type + @")\)\s*(\w.*)$");
			if (cast.Success)
				return "CType(" + Expr(cast.Groups[2].Value) + ", " + VbType(cast.Groups[1].Value) + ")";
			List<string> lits = new List<string>();
			StringBuilder code = new StringBuilder();
			for (int i = 0; i < e.Length; i++)
			{
				if (e[i] != '"' && e[i] != '\'') { code.Append(e[i]); continue; }
				bool verbatim = code.Length > 0 && code[code.Length - 1] == '@';
				int j = System.Math.Min(LiteralEnd(e, i, verbatim), e.Length);
				string body = e.Substring(i + 1, j - i - 1);
				lits.Add(verbatim ? "\"" + body + "\"" : Literal(body, e[i] == '\''));
				code.Length -= verbatim ? 1 : 0;
				code.Append("\u0001" + (lits.Count - 1) + "\u0002");
				i = j;
			}
			string s = Conditional(code.ToString());
			s = Regex.Replace(s, @"(\w)<([\w.,\s?]+)>", mm => mm.Groups[1].Value + "(Of " + VbType(mm.Groups[2].Value) + ")");
			s = Regex.Replace(s, @"\b(int|string|decimal|bool|double|long|object)\.", mm => VbType(mm.Groups[1].Value) + ".");
			s = Regex.Replace(s, @"\u0002\s*\+\s*", "\u0002 & ");
			s = Regex.Replace(s, @"\s*(\+=?)\s*\u0001", mm => mm.Groups[1].Value == "+" ? " & \u0001" : " &= \u0001");
			s = Regex.Replace(s, @"\s*(==|!=)\s*null\b", mm => mm.Groups[1].Value == "==" ? " Is Nothing" : " IsNot Nothing");
			s = s.Replace("==", " = ").Replace("!=", " <> ").Replace("&&", " AndAlso ").Replace("||", " OrElse ").Replace("[", "(").Replace("]", ")");
			s = Regex.Replace(s, @"!", "Not ");
			s = Regex.Replace(s, @"\bthis\b", "Me");
			s = Regex.Replace(s, @"\bnull\b", "Nothing");
			s = Regex.Replace(s, @"\b(out|ref)\s+", "");
			s = Regex.Replace(s, @"\b(true|false|new)\b", mm => char.ToUpper(mm.Value[0]) + mm.Value.Substring(1));
			s = Regex.Replace(s, @"  +", " ");
			return Regex.Replace(s, @"\u0001(\d+)\u0002", mm => lits[int.Parse(mm.Groups[1].Value)]).Trim();
		}

		// "c ? a : b" -> "If(c, a, b)", the brackets' contents first; s holds no literals.
		static string Conditional(string s)
		{
			StringBuilder r = new StringBuilder();
			int depth = 0, start = 0;
			for (int i = 0; i < s.Length; i++)
			{
				if ("([".IndexOf(s[i]) >= 0 && depth++ == 0) { r.Append(s, start, i + 1 - start); start = i + 1; }
				else if (")]".IndexOf(s[i]) >= 0 && --depth == 0) { r.Append(Conditional(s.Substring(start, i - start))); start = i; }
			}
			s = r.Append(s.Substring(start)).ToString();
			// Outside brackets: the condition begins after an assignment or a comma, each "?" pairs with a ":",
			// and the last branch ends at a comma.
			int from = 0, q = -1, colon = -1, open = 0, to = s.Length;
			depth = 0;
			for (int i = 0; i < s.Length; i++)
			{
				depth += "([".IndexOf(s[i]) >= 0 ? 1 : ")]".IndexOf(s[i]) >= 0 ? -1 : 0;
				bool assign = s[i] == '=' && (i == 0 || "=!<>".IndexOf(s[i - 1]) < 0) && (i + 1 == s.Length || s[i + 1] != '=');
				if (depth != 0) continue;
				if (q < 0 && (s[i] == ',' || assign)) from = i + 1;
				else if (s[i] == '?' && q < 0) q = i;
				else if (s[i] == '?') open++;
				else if (s[i] == ':' && q >= 0 && colon < 0 && open-- == 0) colon = i;
				else if (s[i] == ',' && colon >= 0) { to = i; break; }
			}
			if (colon < 0) return s;
			string cond = s.Substring(from, q - from).Trim(), whenTrue = s.Substring(q + 1, colon - q - 1).Trim();
			return s.Substring(0, from) + (from > 0 ? " " : "") + "If(" + cond + ", " + whenTrue + ", "
				+ Conditional(s.Substring(colon + 1, to - colon - 1)).Trim() + ")" + Conditional(s.Substring(to));
		}

		// The body of a C# string (or char) literal as a VB literal: escapes become "" and vbCrLf etc.
		static string Literal(string body, bool isChar)
		{
			List<string> parts = new List<string>();
			StringBuilder cur = new StringBuilder();
			for (int i = 0; i < body.Length; i++)
			{
				char c = body[i], n = i + 1 < body.Length ? body[i + 1] : ' ';
				string named = c != '\\' ? null : body.Substring(i).StartsWith("\\r\\n") ? "vbCrLf" : n == 'r' ? "vbCr" : n == 'n' ? "vbLf" : n == 't' ? "vbTab" : null;
				if (c == '\\' && named == null) c = body[++i];
				if (named == null) { cur.Append(c == '"' ? "\"\"" : c.ToString()); continue; }
				i += named == "vbCrLf" ? 3 : 1;
				if (cur.Length > 0) parts.Add("\"" + cur + "\"");
				parts.Add(named);
				cur.Length = 0;
			}
			if (cur.Length > 0 || parts.Count == 0) parts.Add("\"" + cur + "\"" + (isChar ? "c" : ""));
			return string.Join(" & ", parts.ToArray());
		}

		// Closes the innermost block; an if or try goes on (returns true) when its else or catch follows.
		bool Close(string next)
		{
			if (stack.Count == 0) return false;
			Block b = stack[stack.Count - 1];
			stack.RemoveAt(stack.Count - 1);
			if ((b.Kind == "if" && Regex.IsMatch(next, @"^else\b")) || (b.Kind == "try" && Regex.IsMatch(next, @"^(catch|finally)\b")))
				return true;
			if (b.Kind != "block") Emit(b.Kind == "next" ? "Next" : "End " + char.ToUpper(b.Kind[0]) + b.Kind.Substring(1), null);
			return false;
		}

		string Emit(string line, string note, string kind = null)
		{
			if (note != null) line += (line == "" ? "'" : " '") + (note.StartsWith("/") ? "''" + note.Substring(1) : note);
			vb.Append(new string('\t', stack.Count) + line + "\r\n");
			return kind;
		}

		// Index of the quote that ends the literal opened at i ("..." with escapes, @"..." with "", '.').
		static int LiteralEnd(string s, int i, bool verbatim)
		{
			int j;
			for (j = i + 1; j < s.Length; j++)
			{
				if (!verbatim && s[j] == '\\') j++;
				else if (s[j] == s[i] && verbatim && j + 1 < s.Length && s[j + 1] == '"') j++;
				else if (s[j] == s[i]) break;
			}
			return j;
		}

		static int Closing(string s, int open)
		{
			int depth = 0;
			for (int i = open; i < s.Length; i++)
			{
				if (s[i] == '"' || s[i] == '\'') i = LiteralEnd(s, i, i > 0 && s[i - 1] == '@');
				else if (s[i] == '(') depth++;
				else if (s[i] == ')' && --depth == 0) return i;
			}
			return s.Length - 1;
		}

		static List<string> Args(string s)
		{
			List<string> r = new List<string>();
			int depth = 0, start = 0;
			for (int i = 0; i < s.Length; i++)
			{
				if ("(<".IndexOf(s[i]) >= 0) depth++;
				else if (")>".IndexOf(s[i]) >= 0) depth--;
				else if (s[i] == ',' && depth == 0) { r.Add(s.Substring(start, i - start)); start = i + 1; }
			}
			if (s.Trim() != "") r.Add(s.Substring(start));
			return r;
		}

		// Splits the text into lines of code and their comments: one per statement, each brace on a
		// line of its own; an array initializer "= { ... }" stays in its statement.
		static List<string[]> Split(string cs)
		{
			List<string[]> r = new List<string[]>();
			StringBuilder buf = new StringBuilder();
			string note = null;
			int parens = 0, init = 0;
			bool sameLine = false;
			System.Action flush = () =>
			{
				string code = Regex.Replace(buf.ToString(), @"\s*\n\s*", " ").Trim();
				if (code != "" || note != null) r.Add(new[] { code, note });
				sameLine = code != "";
				buf.Length = 0;
				note = null;
			};
			for (int i = 0; i < cs.Length; i++)
			{
				char c = cs[i];
				if (c == '"' || c == '\'')
				{
					int j = System.Math.Min(LiteralEnd(cs, i, i > 0 && cs[i - 1] == '@'), cs.Length - 1);
					buf.Append(cs, i, j - i + 1);
					i = j;
				}
				else if (c == '/' && i + 1 < cs.Length && (cs[i + 1] == '/' || cs[i + 1] == '*'))
				{
					bool line = cs[i + 1] == '/';
					int end = line ? cs.IndexOf('\n', i) : cs.IndexOf("*/", i);
					end = end < 0 ? cs.Length : end;
					string text = cs.Substring(i + 2, end - i - 2);
					i = line ? end - 1 : end + 1;
					if (!line)
						foreach (string t in text.Split('\n')) r.Add(new[] { "", " " + t.Trim() });
					else if (buf.ToString().Trim() == "" && sameLine && r[r.Count - 1][1] == null && r[r.Count - 1][0].Length > 1)
						r[r.Count - 1][1] = text;
					else
						note = note == null ? text : note + " " + text;
				}
				else if (c == '{' && parens == 0 && (init > 0 || Regex.IsMatch(buf.ToString(), @"(=|\])\s*$")))
					init += buf.Append(c).Length > 0 ? 1 : 0;
				else if (c == '}' && init > 0)
					init -= buf.Append(c).Length > 0 ? 1 : 0;
				else if ((c == '{' || c == '}') && parens == 0)
				{
					flush();
					buf.Append(c);
					flush();
				}
				else if (c == ';' && parens == 0 && init == 0)
				{
					buf.Append(c);
					flush();
				}
				else if (c == '\n' && parens == 0 && init == 0 && !Regex.IsMatch(buf.ToString(), @"[-+*/=,&|(.?]\s*$"))
				{
					flush();
					sameLine = false;
				}
				else
				{
					parens += c == '(' ? 1 : c == ')' ? -1 : 0;
					buf.Append(c);
				}
			}
			flush();
			return r;
		}
	}
}
