/*
 * Exercises the main window's code generator on one Users table. The tests cover the settings, key
 * and helper text it fills in; the Model, DAL, IDAL, DALFactory, BLL, ASPX and code-behind output
 * of each button; and the check boxes that leave methods out. Open sets the window's settings and
 * database objects directly, so no login form runs, and then opens the generator with the database
 * and table chosen. The compile test passes the generated layers and the DbHelperSQL source to the
 * C# compiler for two frames and three DAL types. For two of those combinations it also runs the
 * result against the database.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LTP.CodeBuild;
using LTP.TextEditor;
using Xunit;

namespace DbToCode.Tests
{
	[Collection("db")]
	public class CodeBuilderTests
	{
		const string Db = "codegen";
		/// <summary>
		/// xUnit makes a new instance of the class for each test, so this static flag keeps the
		/// database from being created twice, which CREATE DATABASE would refuse.
		/// </summary>
		static bool seeded;
		readonly StandIn db;

		public CodeBuilderTests(StandIn db)
		{
			this.db = db;
			if (seeded) return;
			db.Exec("master", "create database " + Db);
			// Users has an identity key, a required Name, and five nullable columns. These drive
			// the nullable types and the null round trip that the tests check.
			db.Exec(Db, "create table Users (ID int IDENTITY(1,1) primary key, Name nvarchar(50) not null, Age int null, Birth datetime null, Salary decimal(18,2) null, Active bit null)");
			seeded = true;
		}

		/// <summary>The main window with a connection to the stand-in, the code generator open on Users.</summary>
		main Open(string appFrame = "f3", string dalType = "Param")
		{
			main f = new main();
			// The settings supply what the tests later look for: namespace Demo, the given frame
			// (f3 by default), the given DAL type (Param by default), and font size 12.
			ModuleSettings setting = new ModuleSettings();
			setting.StrNameSpace = "Demo";
			setting.AppFrame = appFrame;
			setting.DALType = dalType;
			setting.EditFontSize = 12;
			Ui.Set(f, "setting", setting);
			IDbObject dbobj = new DbObjectSQL(db.ConnectionString());
			Ui.Set(f, "dbobj", dbobj);
			Ui.Set(f, "cb", new CodeBuilder(dbobj));
			// constr is set on the type, not on the instance, because it is a static field.
			Ui.Set(typeof(main), "constr", db.ConnectionString());
			Ui.Click(f, "menuTool_DbToCode_Click");
			ComboBox c1 = Ui.Get<ComboBox>(f, "comboBox1"), c2 = Ui.Get<ComboBox>(f, "comboBox2");
			// The combo boxes are filled only after the generator is opened. Selecting index 0 in
			// each picks codegen and then Users.
			c1.Items.Add(Db);
			c1.SelectedIndex = 0;
			c2.Items.Add("Users");
			c2.SelectedIndex = 0;
			return f;
		}

		static string Text(main f, string editor) { return Ui.Get<TextEditorControl>(f, editor).Text; }
		static void Check(main f, string box, bool on) { Ui.Get<CheckBox>(f, box).Checked = on; }

		[Fact]
		public void CodeGeneratorFillsClassNameKeyAndSettings()
		{
			using (main f = Open())
			{
				// Opening the generator puts the window in the DbToCode state and copies the
				// settings into the generator's fields.
				Assert.Equal(FormState.DbToCode, Ui.Get<FormState>(f, "mainState"));
				Assert.Equal("Demo", Ui.Get<TextBox>(f, "txtNamespace").Text);
				Assert.Equal("Folder", Ui.Get<TextBox>(f, "txtFolder").Text);
				Assert.Equal(12, Ui.Get<TextEditorControl>(f, "richTextBoxBLL").Font.Size);
				Assert.Equal("Users", Ui.Get<TextBox>(f, "txtModelName").Text);
				Assert.Equal("ID", Ui.Get<TextBox>(f, "txtFiledPK").Text);
				Assert.Equal("int", Ui.Get<Label>(f, "lblFiledPKType").Text);
				Assert.Contains("public abstract class DbHelperSQL", Text(f, "richTextDbManager"));
				// Choosing rad_ClassVal swaps the helper class shown from DbHelperSQL to
				// PageValidate.
				Ui.Get<RadioButton>(f, "rad_ClassVal").Checked = true;
				Assert.Contains("public class PageValidate", Text(f, "richTextDbManager"));
			}
		}

		[Fact]
		public void EachButtonWritesItsCodeForTheTable()
		{
			using (main f = Open())
			{
				// Nullable columns come out as nullable value types in the model, such as decimal?
				// for Salary and bool? for Active.
				Ui.Click(f, "btnModelOk_Click");
				string model = Text(f, "richTextModel");
				Assert.Contains("namespace Demo.Model.Folder", model);
				Assert.Contains("private decimal? _salary;", model);
				Assert.Contains("public DateTime? Birth", model);
				Assert.Contains("public bool? Active", model);

				// The default Param DAL lists every column except the identity key ID in its
				// insert, matches the key with a parameter, and calls GetSingle.
				Ui.Click(f, "btnDALOk_Click");
				string dal = Text(f, "richTextDAL");
				Assert.Contains("public class Users : Demo.IDAL.Folder.IUsers", dal);
				Assert.Contains("strSql.Append(\"Name,Age,Birth,Salary,Active\");", dal);
				Assert.Contains("strSql.Append(\" where ID=@ID\");", dal);
				Assert.Contains("new SqlParameter(\"@Name\", SqlDbType.NVarChar,", dal);
				Assert.Contains("public int Add(Demo.Model.Folder.Users model)", dal);
				Assert.Contains("DbHelperSQL.GetSingle(", dal);

				// The SQL type builds statements by joining values into the text. The Proc type
				// calls UP_Users_ADD with the key as an output parameter.
				Ui.Get<RadioButton>(f, "radbtn_DAL_SQL").Checked = true;
				Ui.Click(f, "btnDALOk_Click");
				Assert.Contains("strSql.Append(\"'\"+model.Name+\"',\");", Text(f, "richTextDAL"));
				Assert.Contains("strSql.Append(\" where ID=\"+ID+\" \");", Text(f, "richTextDAL"));

				Ui.Get<RadioButton>(f, "radbtn_DAL_Proc").Checked = true;
				Ui.Click(f, "btnDALOk_Click");
				Assert.Contains("RunProcedure(\"UP_Users_ADD\",parameters,out rowsAffected);", Text(f, "richTextDAL"));
				Assert.Contains("parameters[0].Direction = ParameterDirection.Output;", Text(f, "richTextDAL"));
				Assert.Contains("public DataSet GetList()", Text(f, "richTextDAL"));

				// IDAL, DALFactory and BLL name their types under Demo.<layer>.Folder, and each
				// layer refers to the others by these full names.
				Ui.Click(f, "Btn_IDAL_Click");
				Assert.Contains("public interface IUsers", Text(f, "richTextBoxIDAL"));
				Assert.Contains("Demo.Model.Folder.Users GetModel(int ID);", Text(f, "richTextBoxIDAL"));
				Assert.Contains("DataSet GetList();", Text(f, "richTextBoxIDAL"));

				Ui.Click(f, "btn_DALFactory_Click");
				Assert.Contains("public static Demo.IDAL.Folder.IUsers CreateUsers()", Text(f, "richTextBoxDALFact"));

				Ui.Click(f, "btn_BLL_Click");
				Assert.Contains("dal=Demo.DALFactory.Folder.DataAccess.CreateUsers();", Text(f, "richTextBoxBLL"));
				Assert.Contains("return dal.GetModel(ID);", Text(f, "richTextBoxBLL"));

				// ID is an identity, so the edit form shows it as a label rather than a text box,
				// and the grid is keyed on it.
				Ui.Click(f, "btn_HtmlOk_Click");
				string html = Text(f, "richTextBoxHtml");
				Assert.Contains("<asp:TextBox id=\"txtName\"", html);
				Assert.DoesNotContain("id=\"txtID\"", html);
				Assert.Contains("<asp:Label id=\"lblID\"", html);
				Assert.Contains("DataKeyNames=\"ID\"", html);

				// The code-behind checks that Age is a number, reads the key from the id request
				// parameter, and binds the grid to the first table of GetList.
				Ui.Click(f, "btnWebOK_Click");
				string web = Text(f, "richTextWebcs");
				Assert.Contains("if(!PageValidate.IsNumber(this.txtAge.Text))", web);
				Assert.Contains("model.ID=int.Parse(Request.Params[\"id\"]);", web);
				Assert.Contains("this.lblSalary.Text=model.Salary.ToString();", web);
				Assert.Contains("gridView.DataSource=bll.GetList().Tables[0];", web);
			}
		}

		[Fact]
		public void ClearedCheckBoxLeavesItsMethodOut()
		{
			using (main f = Open())
			{
				// Clearing a check box drops only that method: Delete and GetMaxId go, while
				// Update stays.
				Check(f, "chkDelete", false);
				Check(f, "chkGetMaxId", false);
				Ui.Click(f, "btnDALOk_Click");
				Assert.DoesNotContain("Delete(", Text(f, "richTextDAL"));
				Assert.DoesNotContain("GetMaxId(", Text(f, "richTextDAL"));
				Assert.Contains("public void Update(", Text(f, "richTextDAL"));

				Check(f, "chkAddBLL", false);
				Ui.Click(f, "btn_BLL_Click");
				Assert.DoesNotContain(" Add(", Text(f, "richTextBoxBLL"));

				// Without chkHtmlKeys and chkHtmlShow, the HTML has no labels and no ID field in
				// the grid.
				Check(f, "chkHtmlKeys", false);
				Check(f, "chkHtmlShow", false);
				Ui.Click(f, "btn_HtmlOk_Click");
				Assert.DoesNotContain("<asp:Label", Text(f, "richTextBoxHtml"));
				Assert.DoesNotContain("DataField=\"ID\"", Text(f, "richTextBoxHtml"));

				// 显示页 follows its own check box, not the IDAL tab's.
				Check(f, "chkUpdateIDAL", false);
				Ui.Click(f, "btnWebOK_Click");
				Assert.Contains("显示页", Text(f, "richTextWebcs"));
				// With the show page (显示页) and add page (增加页) cleared, only the edit page (修改页)
				// section is written.
				Check(f, "chkUpdateIDAL", true);
				Check(f, "chkpageShow", false);
				Check(f, "chkpageAdd", false);
				Ui.Click(f, "btnWebOK_Click");
				Assert.DoesNotContain("显示页", Text(f, "richTextWebcs"));
				Assert.DoesNotContain("增加页", Text(f, "richTextWebcs"));
				Assert.Contains("修改页", Text(f, "richTextWebcs"));
			}
		}

		[Fact]
		public void LayersCompileTogetherWithDbHelperSQL()
		{
			// DbHelperSQL.cs is read from the BaseClass folder next to the program's assembly and
			// compiled with the generated layers, so their calls to it resolve.
			string helper = File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(main).Assembly.Location), "BaseClass", "DbHelperSQL.cs"));
			// f3 takes the same path as custom.
			foreach (string frame in new[] { "s3", "custom" })
			{
				foreach (string dalType in new[] { "sql", "Param", "Proc" })
				{
					using (main f = Open(frame, dalType))
					{
						// The DAL tab comes last and must follow the saved DAL type as the IDAL and BLL tabs do.
						foreach (string button in new[] { "btnModelOk_Click", "Btn_IDAL_Click", "btn_DALFactory_Click", "btn_BLL_Click", "btnDALOk_Click" })
							Ui.Click(f, button);
						if (frame != "s3")
							Assert.Contains("public class Users : Demo.IDAL.Folder.IUsers", Text(f, "richTextDAL"));
						// The five generated layers and the helper are compiled into one assembly,
						// so every call from one layer into another must match by name and
						// signature.
						string[] sources = new[] { "richTextModel", "richTextDAL", "richTextBoxIDAL", "richTextBoxDALFact", "richTextBoxBLL" }.Select(e => Text(f, e)).Concat(new[] { helper }).ToArray();
						CompilerParameters p = new CompilerParameters(new[] { "System.dll", "System.Data.dll", "System.Configuration.dll", "System.Xml.dll" });
						p.GenerateInMemory = true;
						CompilerResults r = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(p, sources);
						// The message names the frame and DAL type and lists every compiler error,
						// so a failure shows which of the six combinations broke.
						Assert.True(!r.Errors.HasErrors, frame + " " + dalType + ": " + string.Join("\n", r.Errors.Cast<CompilerError>().Select(e => e.ToString())));
						// The round trip runs only for s3 with the sql and Param DAL types, two of
						// the six compilations.
						if (frame == "s3" && dalType != "Proc")
							AddGetModelUpdateKeepNulls(r.CompiledAssembly);
					}
				}
			}
		}

		/// <summary>A row added without Age, Birth, Salary and Active reads back with nulls and updates unchanged.</summary>
		void AddGetModelUpdateKeepNulls(Assembly a)
		{
			// The compiled helper's static connectionString field is pointed at the codegen
			// database before any layer runs.
			a.GetType("DbHelperSQL").GetField("connectionString").SetValue(null, db.ConnectionString(Db));
			Type bll = a.GetType("Demo.BLL.Folder.Users"), model = a.GetType("Demo.Model.Folder.Users");
			object b = Activator.CreateInstance(bll), m = Activator.CreateInstance(model);
			model.GetProperty("Name").SetValue(m, "nulls");
			// Only Name is set, so Add inserts nulls for Age, Birth, Salary and Active. The id it
			// returns keys both reads.
			object id = bll.GetMethod("Add").Invoke(b, new[] { m });
			m = bll.GetMethod("GetModel").Invoke(b, new[] { id });
			// Updating the model just read must leave the four nullable columns null, which the
			// second GetModel confirms.
			bll.GetMethod("Update").Invoke(b, new[] { m });
			m = bll.GetMethod("GetModel").Invoke(b, new[] { id });
			Assert.Equal("nulls", model.GetProperty("Name").GetValue(m));
			foreach (string col in new[] { "Age", "Birth", "Salary", "Active" })
				Assert.Null(model.GetProperty(col).GetValue(m));
		}

		[Fact]
		public void EmptyClassNameGivesTheWarning()
		{
			using (main f = Open())
			{
				// An empty class name must stop btnModelOk with exactly one warning box and leave
				// the model editor empty.
				Ui.Get<TextBox>(f, "txtModelName").Text = "";
				string msg = null;
				// Mono's message box draws its text itself, so it is read from the form.
				var seen = Ui.Answering(m => { msg = Ui.Get<string>(m, "msgbox_text"); m.Close(); }, () => Ui.Click(f, "btnModelOk_Click"));
				Assert.Single(seen);
				Assert.StartsWith("系统提示", seen[0]);
				// The warning says the Model class name cannot be empty.
				Assert.Equal("Model实体类名不能为空！\r\n", msg);
				Assert.Equal("", Text(f, "richTextModel"));
			}
		}
	}
}
