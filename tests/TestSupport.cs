using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DbToCode.Tests
{
	/// <summary>Starts the SQL Server stand-in (stubs/SqlServer) on a free port and a fresh folder.</summary>
	public sealed class StandIn : IDisposable
	{
		public const string User = "sa", Password = "Test#123";
		public readonly int Port;
		public readonly string DataDir;
		private readonly Process process;

		public StandIn()
		{
			string root = Path.GetDirectoryName(typeof(StandIn).Assembly.Location);
			while (!Directory.Exists(Path.Combine(root, "stubs", "SqlServer")))
				root = Path.GetDirectoryName(root);
			string dll = Path.Combine(root, "stubs", "SqlServer", "bin", "Release", "net10.0", "SqlServer.dll");
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			DataDir = Path.Combine(Path.GetTempPath(), "dbtocode-test-" + Guid.NewGuid().ToString("N"));
			process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port {Port} --data \"{DataDir}\" --user {User} --password {Password}")
			{ UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
			process.OutputDataReceived += (s, e) => { };
			process.ErrorDataReceived += (s, e) => { };
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			for (int i = 0; ; i++)
			{
				try { using (new TcpClient("127.0.0.1", Port)) break; }
				catch (SocketException) { if (i > 300) throw; Thread.Sleep(100); }
			}
		}

		/// <summary>The server name as the login form takes it.</summary>
		public string Server { get { return "127.0.0.1," + Port; } }

		public string ConnectionString(string db = "master")
		{
			return "user id=" + User + ";password=" + Password + ";initial catalog=" + db + ";data source=" + Server + ";Connect Timeout=30";
		}

		/// <summary>Runs a batch in a database, for setting up data.</summary>
		public void Exec(string db, string sql)
		{
			using (SqlConnection c = new SqlConnection(ConnectionString(db)))
			{
				c.Open();
				new SqlCommand(sql, c).ExecuteNonQuery();
			}
		}

		public void Dispose()
		{
			try { process.Kill(); process.WaitForExit(5000); } catch { }
			try { Directory.Delete(DataDir, true); } catch { }
		}
	}

	[CollectionDefinition("db")]
	public class DbCollection : ICollectionFixture<StandIn> { }

	/// <summary>Reaches the forms' private members, and answers the dialogs they open.</summary>
	public static class Ui
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		// Mono's file dialogs fall back to the desktop folder when the folder they remember is gone.
		static Ui() { Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)); }

		public static object Call(object target, string method, params object[] args)
		{
			Type t = target as Type ?? target.GetType();
			MethodInfo m = t.GetMethods(All).First(x => x.Name == method && x.GetParameters().Length == args.Length);
			try { return m.Invoke(target is Type ? null : target, args); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}

		/// <summary>Invokes an event handler (object sender, EventArgs e).</summary>
		public static void Click(object form, string handler) { Call(form, handler, form, EventArgs.Empty); }

		public static T Get<T>(object target, string field)
		{
			Type t = target as Type ?? target.GetType();
			for (; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, All);
				if (f != null) return (T)f.GetValue(target is Type ? null : target);
			}
			throw new MissingFieldException(field);
		}

		public static void Set(object target, string field, object value)
		{
			Type t = target as Type ?? target.GetType();
			t.GetField(field, All).SetValue(target is Type ? null : target, value);
		}

		/// <summary>
		/// While <paramref name="run"/> runs, every modal form that opens (a login form, a message box, a
		/// file dialog's form) is handed to <paramref name="answer"/>, which must close it. Returns the
		/// texts of the forms answered, with the text of their labels.
		/// </summary>
		public static System.Collections.Generic.List<string> Answering(Action<Form> answer, Action run)
		{
			var seen = new System.Collections.Generic.List<string>();
			var known = new System.Collections.Generic.HashSet<Form>(Application.OpenForms.Cast<Form>());
			var timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
				{
					if (known.Contains(f) || !f.Visible || !f.Modal) continue;
					known.Add(f);
					seen.Add(f.Text + "|" + string.Join("|", Texts(f)));
					answer(f);
				}
			};
			timer.Start();
			try { run(); }
			finally { timer.Stop(); timer.Dispose(); }
			return seen;
		}

		static System.Collections.Generic.IEnumerable<string> Texts(Control c)
		{
			foreach (Control child in c.Controls)
			{
				if (!(child is TextBoxBase) && !string.IsNullOrEmpty(child.Text)) yield return child.Text;
				foreach (string s in Texts(child)) yield return s;
			}
		}

		/// <summary>Lets the window process its pending messages.</summary>
		public static void Pump(int milliseconds = 200)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }
		}
	}
}
