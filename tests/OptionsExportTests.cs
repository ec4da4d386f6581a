/*
 * Checks that the options dialog saves each choice to the settings file, and that the export
 * window writes one file per layer for each checked table. Both tests run inside KeepingConfig, so
 * the config file beside the program is restored afterwards. The export test reads each message
 * box to follow the checks made before anything is written.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace DbToCode.Tests
{
	public class OptionsTests
	{
		// ModuleConfig keeps its file beside the program; each test puts back what was there.
		internal static void KeepingConfig(Action run)
		{
			// Whatever run does, the finally block puts the old bytes back, or deletes the file
			// when there was none before.
			string file = Application.StartupPath + "\\config.config";
			byte[] old = File.Exists(file) ? File.ReadAllBytes(file) : null;
			try { run(); }
			finally { if (old != null) File.WriteAllBytes(file, old); else File.Delete(file); }
		}

		[Fact]
		public void OptionFrmOkSavesWhatWasChosen()
		{
			KeepingConfig(() =>
			{
				using (OptionFrm f = new OptionFrm())
				{
					f.Show();
					Ui.Get<ComboBox>(f, "cmbDbType").SelectedItem = "SQLServer2005";
					Ui.Get<TextBox>(f, "txtNameSpace").Text = "Shop";
					Ui.Get<TextBox>(f, "txtFolder").Text = "Sales";
					Ui.Get<RadioButton>(f, "rad_s3").Checked = true;
					Ui.Get<RadioButton>(f, "rad_Proc").Checked = true;
					Ui.Get<ComboBox>(f, "cmbFont").Text = "Monospace";
					Ui.Get<NumericUpDown>(f, "numFontSize").Value = 10.5m;
					Ui.Click(f, "btnOk_Click");
					Assert.Equal(DialogResult.OK, f.DialogResult);
				}
				ModuleSettings s = ModuleConfig.GetSettings();
				// EditFontSize is compared as 10.5f, a float, which holds 10.5 exactly.
				Assert.Equal(new object[] { "SQLServer2005", "Shop", "Sales", "s3", "Proc", "Monospace", 10.5f },
					new object[] { s.DbType, s.StrNameSpace, s.Folder, s.AppFrame, s.DALType, s.EditFont, s.EditFontSize });
			});
		}

	}

	[Collection("db")]
	public class ExportTests
	{
		readonly StandIn db;
		public ExportTests(StandIn db) { this.db = db; }

		[Fact]
		public void CodeExportWritesTheLayerFilesOfTheCheckedTables()
		{
			db.Exec("master", "create database optexport");
			db.Exec("optexport", "create table Goods (GoodsId int IDENTITY(1,1) not null primary key, Name nvarchar(50))");
			db.Exec("optexport", "create table Orders (OrderNo nvarchar(20) not null primary key, Amount decimal(18,2))");
			// main.constr is a static field, set before CodeExport is created.
			main.constr = db.ConnectionString();
			// A new GUID in its 32-digit N form keeps each run's folder separate, and the folder
			// must not exist yet for the first check.
			string dir = Path.Combine(Path.GetTempPath(), "optexport-" + Guid.NewGuid().ToString("N"));
			OptionsTests.KeepingConfig(() =>
			{
				// These saved settings (namespace Shop, frame f3, Param DAL) are the ones
				// KeepingConfig later replaces with the old file.
				ModuleConfig.SaveSettings(new ModuleSettings { StrNameSpace = "Shop", AppFrame = "f3", DALType = "Param" });
				using (CodeExport f = new CodeExport())
				{
					f.Show();
					Ui.Pump();
					Ui.Get<ComboBox>(f, "cmbDB").SelectedItem = "optexport";
					// Mono's message box draws its text: read it from the box.
					string said = null;
					// clickOk returns the text of the box raised by btnOk, read from the box
					// before it is closed.
					Func<string> clickOk = () => { Ui.Answering(m => { said = Ui.Get<string>(m, "msgbox_text"); m.Close(); }, () => Ui.Click(f, "btnOk_Click")); return said; };
					// No table or no folder chosen: it says so and writes nothing.
					Ui.Get<TextBox>(f, "txtFolder").Text = dir;
					// The folder is set but no table is checked, so the window refuses with
					// "choose a table first" and creates no folder.
					Assert.Contains("请先选择数据表", clickOk());
					Assert.False(Directory.Exists(dir));
					CheckedListBox tables = Ui.Get<CheckedListBox>(f, "chkListTable");
					tables.SetItemChecked(0, true);
					tables.SetItemChecked(1, true);
					Ui.Get<TextBox>(f, "txtFolder").Text = "";
					// With tables checked but no folder, the window gives the other refusal,
					// "choose an output folder first".
					Assert.Contains("请先选择输出目录", clickOk());
					Ui.Get<TextBox>(f, "txtFolder").Text = dir;
					Assert.Contains("代码生成成功", clickOk());
				}
			});
			try
			{
				foreach (string t in new[] { "Goods", "Orders" })
				{
					// Each table gets a file of its own name in each of the five layer folders:
					// Model, DAL, IDAL, BLL and DALFactory.
					Assert.Contains("class " + t, File.ReadAllText(Path.Combine(dir, "Model", t + ".cs")));
					Assert.Contains("class " + t, File.ReadAllText(Path.Combine(dir, "DAL", t + ".cs")));
					Assert.Contains("interface I" + t, File.ReadAllText(Path.Combine(dir, "IDAL", t + ".cs")));
					Assert.Contains("class " + t, File.ReadAllText(Path.Combine(dir, "BLL", t + ".cs")));
					Assert.Contains("Create" + t, File.ReadAllText(Path.Combine(dir, "DALFactory", t + ".cs")));
				}
				// The Goods DAL must use the table's own key name, GoodsId.
				Assert.Contains("GoodsId", File.ReadAllText(Path.Combine(dir, "DAL", "Goods.cs")));
			}
			finally { Directory.Delete(dir, true); }
		}
	}
}
