/*
 * Main window of a Windows Forms tool that holds the editors, trees and menus for database
 * browsing and code generation, and also keeps the process to a single instance and listens for a
 * global hotkey. The constructor takes a named mutex. Main then runs the form only if that mutex
 * was acquired, and otherwise shows a notice and exits. LoadSetting reads the hotkey settings from
 * an XML file and registers the hotkey with id 1001 against the form's window handle, so it must
 * run once that handle exists. When the hotkey fires, WndProc brings the form back and hides the
 * tray icon. UnRegHotKey releases the registrations by id.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.OracleClient;
using System.Data.OleDb;
using System.Data.Common;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Xml.Serialization;
using System.Resources;

using LTP.CodeBuild;

using LTP.TextEditor;
using LTP.ConvertCS2VB;
using LTP.SplashScrForm;
namespace DbToCode
{
	/// <summary>
	/// main 的摘要说明。
	/// </summary>
	public partial class main : System.Windows.Forms.Form
	{
		/// <summary>
		/// A relative name, so File.Exists and XmlTextReader resolve it against the process's
		/// current directory, which is not necessarily Application.StartupPath.
		/// </summary>
		protected const string m_sFilename = "hotkey.config";
	
		/// <summary>
		/// Static, so this value and ip below are shared by every instance of the form and can be
		/// read without a reference to it.
		/// </summary>
		public static string constr;				//当前数据连接文字串
		public static string ip ;	//公用可替换IP名称或地址
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;					//表（图标）的个数
		private System.Windows.Forms.StatusBarPanel statusBarPanel2;
		private System.Windows.Forms.StatusBarPanel statusBarPanel3;
		private System.Windows.Forms.Panel panelLeft;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.TabControl tabControlLeft;
		private System.Windows.Forms.Panel panelRight;
		private System.Windows.Forms.TabControl tabControlmain;
		private System.Windows.Forms.TabPage tabPageTree;
		private System.Windows.Forms.TabPage tabPageModel;
		private System.Windows.Forms.TabPage tabPageDAL;
		private System.Windows.Forms.TreeView treeView1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private LTP.TextEditor.TextEditorControl richTextModel;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.ComboBox comboBox2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.GroupBox groupBox3;
		private LTP.TextEditor.TextEditorControl richTextDAL;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.ImageList imageList2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox chkGetMaxId;
		private System.Windows.Forms.CheckBox chkIsHas;
		private System.Windows.Forms.CheckBox chkAdd;
		private System.Windows.Forms.CheckBox chkUpdate;
		private System.Windows.Forms.CheckBox chkDelete;
		private System.Windows.Forms.CheckBox chkGetModel;
		private System.Windows.Forms.CheckBox chkGetList;
		private WiB.Pinkie.Controls.ButtonXP btnModelOk;
		private WiB.Pinkie.Controls.ButtonXP btnDALOk;
		private System.Windows.Forms.TextBox txtModelName;
		private System.Windows.Forms.MenuItem mnuItem_Exit;
		private System.Windows.Forms.MenuItem mItem_Sys;
		private System.Windows.Forms.MenuItem mItem_Sys_Con;
		private System.Windows.Forms.MenuItem mItem_Sys_Set;
		private System.Windows.Forms.MenuItem mItem_Sys_Save;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem mItem_Help;
		private System.Windows.Forms.MenuItem mItem_Help_h;
		private System.Windows.Forms.MenuItem mItem_Help_about;
		private System.Windows.Forms.GroupBox groupBox5;
		private LTP.TextEditor.TextEditorControl richTextWebcs;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.CheckBox checkBox2;							//设置CheckBox全选
		private System.Windows.Forms.CheckBox checkBox3;							//批次设置CheckBox全选
		private System.Windows.Forms.CheckBox chkpageShow;
		private System.Windows.Forms.CheckBox chkpageUpdate;
		private System.Windows.Forms.CheckBox chkpageAdd;
		private System.Windows.Forms.CheckBox chkPKeys;
		private WiB.Pinkie.Controls.ButtonXP btnWebOK;						//生成Web代码
		private System.Windows.Forms.TabPage tabPageWeb;
		private System.Windows.Forms.TabPage tabPageIDAL;
		private System.Windows.Forms.GroupBox groupBox7;
		private System.Windows.Forms.GroupBox groupBox8;
		private WiB.Pinkie.Controls.ButtonXP Btn_IDAL;
		private LTP.TextEditor.TextEditorControl richTextBoxIDAL;
		private System.Windows.Forms.ImageList imageList3;
		private System.Windows.Forms.TabPage tabPageBLL;
		private System.Windows.Forms.GroupBox groupBox9;
		private System.Windows.Forms.GroupBox groupBox10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.TextBox txtNamespace;
		private System.Windows.Forms.TextBox txtFolder;
		private System.Windows.Forms.Label label13;
		private LTP.TextEditor.TextEditorControl richTextBoxBLL;
		private WiB.Pinkie.Controls.ButtonXP btn_BLL;
		private System.Windows.Forms.CheckBox chkGetListIDAL;
		private System.Windows.Forms.CheckBox chkGetModelIDAL;
		private System.Windows.Forms.CheckBox chkDeleteIDAL;
		private System.Windows.Forms.CheckBox chkUpdateIDAL;
		private System.Windows.Forms.CheckBox chkAddIDAL;
		private System.Windows.Forms.CheckBox chkIsHasIDAL;
		private System.Windows.Forms.CheckBox chkGetMaxIdIDAL;
		private System.Windows.Forms.CheckBox chkGetListBLL;
		private System.Windows.Forms.CheckBox chkGetModelBLL;
		private System.Windows.Forms.CheckBox chkDeleteBLL;
		private System.Windows.Forms.CheckBox chkUpdateBLL;
		private System.Windows.Forms.CheckBox chkAddBLL;
		private System.Windows.Forms.CheckBox chkIsHasBLL;
		private System.Windows.Forms.CheckBox chkGetMaxIdBLL;
		private System.Windows.Forms.TabPage tabPageDALFactory;
		private System.Windows.Forms.GroupBox groupBox11;
		private LTP.TextEditor.TextEditorControl richTextBoxDALFact;
		private WiB.Pinkie.Controls.ButtonXP btn_DALFactory;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem meuShowMain;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem mnuAbout;
		private System.Windows.Forms.MenuItem mnuEXIT;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.Button btn_Tootip;
		private System.Windows.Forms.ImageList tablarimglist;
		private System.Windows.Forms.ImageList dblarimageList;
		private System.Windows.Forms.ContextMenu contextMenu2;
		private System.Windows.Forms.MenuItem 大图标;
		private System.Windows.Forms.MenuItem 小图标;
		private System.Windows.Forms.MenuItem 列表;
		private System.Windows.Forms.MenuItem 详细资料;
		private System.Windows.Forms.ImageList imglist_fild;
		private System.Windows.Forms.StatusBar statusBar2;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.StatusBarPanel queryBarPanel1;						//表（图标）的个数
		private System.Windows.Forms.StatusBarPanel querybarserverPanel2;
		private System.Windows.Forms.StatusBarPanel querybardbPanel3;
		private System.Windows.Forms.StatusBarPanel querybartimePanel4;
		private System.Windows.Forms.StatusBarPanel querybarpositionPanel5;
		private LTP.TextEditor.TextEditorControl richTextSql;
		private System.Windows.Forms.TextBox txtSqlResult;
		private System.Windows.Forms.TabControl tabControlSql;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.MenuItem menuTool;
		private System.Windows.Forms.MenuItem menuTool_SqlMana;
		private System.Windows.Forms.MenuItem menuTool_SqlQuer;
		private System.Windows.Forms.MenuItem menuTool_DbToCode;
		private System.Windows.Forms.MenuItem menuWindow;
		private System.Windows.Forms.MenuItem menuWindow_show;
		private System.Windows.Forms.MenuItem menuQuery;
		private System.Windows.Forms.MenuItem menuQuery_Open;
		private System.Windows.Forms.MenuItem menuQuery_Save;
		private System.Windows.Forms.MenuItem menuQuery_Exec;
		private System.Windows.Forms.ToolBarButton toolBarBtn_connect;
		private System.Windows.Forms.ToolBarButton toolBarBtn_SqlMana;
		private System.Windows.Forms.ToolBarButton toolBarBtn_Query;
		private System.Windows.Forms.ToolBarButton toolBarBtn_DbToCode;
		private System.Windows.Forms.ToolBarButton toolBarBtn_ExecSql;
		private System.Windows.Forms.ToolBarButton toolBarBtn_Exit;
		private System.Windows.Forms.MenuItem menuTool_DbToWord;
		private System.Windows.Forms.ToolBarButton toolBarBtn_word;
		private System.Windows.Forms.TabPage tabPageDbManager;
		private System.Windows.Forms.GroupBox groupBox12;
		private LTP.TextEditor.TextEditorControl richTextDbManager;
		private System.Windows.Forms.MenuItem menuTool_ProExp;
		private System.Windows.Forms.ToolBarButton toolBarBtn_ProExp;
		private System.Windows.Forms.MenuItem menuTool_CodeExp;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.TabPage tabPageHtml;
		private System.Windows.Forms.GroupBox groupBox13;
		private System.Windows.Forms.GroupBox groupBox14;
		private LTP.TextEditor.TextEditorControl richTextBoxHtml;
		private WiB.Pinkie.Controls.ButtonXP btn_HtmlOk;
		private System.Windows.Forms.CheckBox chkHtmlKeys;
		private System.Windows.Forms.CheckBox chkHtmlAdd;
		private System.Windows.Forms.CheckBox chkHtmlShow;
		private System.Windows.Forms.GroupBox groupBox15;
		private System.Windows.Forms.RadioButton rad_ClassDb;
		private System.Windows.Forms.RadioButton rad_ClassVal;
		private System.Windows.Forms.RadioButton rad_Msgbox;
		private System.Windows.Forms.TextBox txtFiledPK;
		private System.Windows.Forms.Label lblFiledPKType;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem mnuCode_option;
		private System.Windows.Forms.Panel panel_SqlQuery;
		private System.Windows.Forms.ImageList img_dbsmall;
		private System.Windows.Forms.ImageList img_tabsmall;
		private System.Windows.Forms.TabPage tabPagePROC;
		private System.Windows.Forms.GroupBox groupBox16;
		private System.Windows.Forms.GroupBox groupBox17;
		private LTP.TextEditor.TextEditorControl richtxt_CreatProc;
		private System.Windows.Forms.CheckBox chk_Proc_Getlist;
		private System.Windows.Forms.CheckBox chk_Proc_GetModel;
		private System.Windows.Forms.CheckBox chk_Proc_Delete;
		private System.Windows.Forms.CheckBox chk_Proc_Update;
		private System.Windows.Forms.CheckBox chk_Proc_Add;
		private System.Windows.Forms.CheckBox chk_Proc_IsHas;
		private System.Windows.Forms.CheckBox chk_Proc_MaxID;
		private WiB.Pinkie.Controls.ButtonXP btn_Proc_Creat;
		private WiB.Pinkie.Controls.ButtonXP btn_Proc_Exec;
		private System.Windows.Forms.ContextMenu contxtMenu_LeftTree;
		private System.Windows.Forms.MenuItem Treemnu_Script;
		private System.Windows.Forms.MenuItem Treemnu_Proc;
		private System.Windows.Forms.MenuItem Treemnu_Rename;
		private System.Windows.Forms.MenuItem Treemnu_Del;
		private System.Windows.Forms.MenuItem Treemnu_Bak;
		private System.Windows.Forms.MenuItem Treemnu_Restore;
		private System.Windows.Forms.MenuItem Treemnu_split1;
		private System.Windows.Forms.MenuItem Treemnu_split2;
		private System.Windows.Forms.MenuItem Treemnu_File;
		private System.Windows.Forms.MenuItem Treemnu_File_Scrip;
		private System.Windows.Forms.MenuItem Treemnu_File_Proc;
		private System.Windows.Forms.MenuItem Treemnu_File_Tabdata;
		private System.Windows.Forms.MenuItem menuTool_Scrip;
		private System.Windows.Forms.MenuItem menuTool_Proc;
		private System.Windows.Forms.MenuItem menuTool_File;
		private System.Windows.Forms.MenuItem menuTool_File_Scrip;
		private System.Windows.Forms.MenuItem menuTool_File_Proc;
		private System.Windows.Forms.MenuItem menuTool_File_Tabdata;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem mnuLview_Scrip;
		private System.Windows.Forms.MenuItem mnuLview_Proc;
		private System.Windows.Forms.MenuItem mnuLview_File;
		private System.Windows.Forms.MenuItem mnuLview_File_Scrip;
		private System.Windows.Forms.MenuItem mnuLview_File_Proc;
		private System.Windows.Forms.MenuItem mnuLview_File_TabData;
		private System.Windows.Forms.MenuItem mnuLview_Rename;
		private System.Windows.Forms.MenuItem mnuLview_Deltab;
		private System.Windows.Forms.MenuItem mnuLview_split2;
		private System.Windows.Forms.MenuItem mnuLview_split1;
		private WiB.Pinkie.Controls.ButtonXP btn_ClassSave;
		private System.Windows.Forms.MenuItem menuTool_CS2VB;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.RadioButton radbtn_DAL_SQL;
		private System.Windows.Forms.RadioButton radbtn_DAL_Param;
		private System.Windows.Forms.RadioButton radbtn_DAL_Proc;
		private System.Windows.Forms.MenuItem mItem_Help_Advice;

		/// <summary>
		/// Non-null only while this instance owns the named mutex; the constructor sets it back to
		/// null when another process already holds it, and Main uses that null as its signal.
		/// </summary>
		private System.Threading.Mutex mutex ;				//检测是否开启多次
		private IDbObject dbobj;
		private CodeBuilder cb;
		private IDbScriptBuilder dsb;


		/// <summary>
		/// Filled in by LoadSetting; until then the key is Keys.None and every modifier flag is
		/// false.
		/// </summary>
		protected Keys m_hotkey1 ;
		protected bool m_ctrlhotkey1 ;			//ctrl键
		protected bool m_shifthotkey1 ;			//shift键
		protected bool m_althotkey1 ;			//Alt键
		protected bool m_winhotkey1 ;			//windows键

		private TreeNode TreeClickNode;

		/// <summary>
		/// Reacts to any WM_HOTKEY message, whatever its id, by showing the form and hiding the
		/// tray icon. The message is still passed to base.WndProc afterwards, so default handling
		/// of every message, including this one, goes on unchanged.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg ==  DbToCode.Components.NativeWIN32.WM_HOTKEY  )
			{
				this.Show();
				notifyIcon1.Visible = false;
			}
			base.WndProc (ref m);
		}

		/// <summary>
		/// Builds the modifier flags by OR-ing one bit per true argument; for example bCtrl and
		/// bAlt true with the others false gives Control|Alt. The result is then passed with the
		/// key and id to RegisterHotKey for the given window handle.
		/// </summary>
		public void SetHotKey(IntPtr handle,Keys key,bool bCtrl,bool bShift,bool bAlt,bool bWindows, int id) 
		{ 
			DbToCode.Components.NativeWIN32.KeyModifiers modifier= DbToCode.Components.NativeWIN32.KeyModifiers.None; 
			if(bCtrl) modifier|=  DbToCode.Components.NativeWIN32.KeyModifiers.Control; 
			if(bShift) modifier|=  DbToCode.Components.NativeWIN32.KeyModifiers.Shift; 
			if(bAlt) modifier|=  DbToCode.Components.NativeWIN32.KeyModifiers.Alt; 
			if(bWindows)  modifier|=  DbToCode.Components.NativeWIN32.KeyModifiers.Windows; 
			DbToCode.Components.NativeWIN32.RegisterHotKey(handle,id,modifier,key); 
		} 

		/// <summary>
		/// Streams the config file node by node and returns at once if the file does not exist. A
		/// hotkey1 element supplies the modifiers through its attributes, and the text node after
		/// it supplies the key code. For example, &lt;hotkey1 ctrl="true"
		/// alt="true"&gt;N&lt;/hotkey1&gt; sets the Ctrl and Alt flags, casts the integer N to Keys
		/// and registers it.
		/// </summary>
		public void LoadSetting()
		{
			XmlTextReader reader = null;
			if(!File.Exists(m_sFilename)) 
				return;

			try
			{
				reader = new XmlTextReader(m_sFilename);
				// Whitespace nodes are not reported, so the text node inside hotkey1 is the first
				// node read after the start tag.
				reader.WhitespaceHandling = WhitespaceHandling.None;
				bool bHotKey1 = false ;

				while(reader.Read()) 
				{
					switch(reader.NodeType) 
					{
						case XmlNodeType.Element:
							// Every element start recomputes the flag, so an element other than
							// hotkey1 clears it before any text of its own is read.
							bHotKey1 = ( reader.Name == "hotkey1" );
							
							if( bHotKey1 ) 
							{
								// Only the exact lowercase string "true" counts as true; "True" or
								// "1" give false. An absent attribute leaves the field at its
								// previous value.
								if( reader["ctrl"] != null )
									m_ctrlhotkey1 = reader["ctrl"] == "true" ? true : false ;
								if( reader["shift"] != null )
									m_shifthotkey1 = reader["shift"] == "true" ? true : false ;
								if( reader["alt"] != null )
									m_althotkey1 = reader["alt"] == "true" ? true : false ;
								if( reader["windows"] != null )
									m_winhotkey1 = reader["windows"] == "true" ? true : false ;
							}

							break;
						case XmlNodeType.Text :
							if( bHotKey1 ) 
							{
								// int.Parse throws FormatException on non-numeric text. That
								// exception is not caught by the XmlException handler below, so it
								// leaves LoadSetting, although the finally block still closes the
								// reader. The id 1001 is the same id UnRegHotKey releases.
								m_hotkey1 = (Keys) int.Parse( reader.Value ) ;
								SetHotKey( this.Handle , this.m_hotkey1 , this.m_ctrlhotkey1 , this.m_shifthotkey1 , this.m_althotkey1 , this.m_winhotkey1 , 1001 ) ;
							}
							
							// Cleared after any text node, so later text in the file cannot
							// register the hotkey a second time.
							bHotKey1 = false ;
							break;
						}
					}
				}
			catch(System.Xml.XmlException ex) 
			{
				// Malformed XML is swallowed here. Any values read before the error stay in the
				// fields, and a hotkey already registered stays registered.
				ex.ToString();
			}
			finally 
			{
				// Runs on normal completion, on the caught XML error and on any exception that
				// propagates, so the file handle is always released.
				if(reader != null) 
					reader.Close();
			}
		}

		/// <summary>
		/// Releases ids 1001 and 1002 for this window. Only 1001 is registered by LoadSetting.
		/// </summary>
		private void UnRegHotKey()
		{
			DbToCode.Components.NativeWIN32.UnregisterHotKey( this.Handle , 1001 ) ;
			DbToCode.Components.NativeWIN32.UnregisterHotKey( this.Handle , 1002 ) ;
		}

		public main()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			// A named mutex is visible to other processes, so a second copy of the program opens
			// the same object. WaitOne(0, false) tries to take it without blocking and returns
			// false when another holder already owns it.
			mutex = new System.Threading.Mutex(false,"SINGLE_INSTANCE_MUTEX");			  //当前程序是否有一个实例在运行
			if(!mutex.WaitOne(0,false))
			{
				// Drops this handle so the field becomes null, which Main reads as "another
				// instance is running".
				mutex.Close();
				mutex = null;
			}
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components holds designer-created objects such as the image lists and tray icon;
			// they are disposed only on an explicit Dispose, not when called from a finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Must come before any form or control is created, or the controls keep the classic
			// unthemed look.
			Application.EnableVisualStyles();
			Application.DoEvents();
			// Creating the form runs InitializeComponent and the mutex check in the constructor,
			// so the mutex result is known before the form is run.
			main bi = new main();

			// A second instance shows the notice with the unshown form as owner and returns, so
			// Application.Run is never entered and the process ends.
			if (bi.mutex != null)
			{
				//以下是主程序,本例里只有一个窗体		
				Application.Run(bi);
			}
			else
			{
				MessageBox.Show(bi,"程序已经有一个实例在运行！", "系统提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
		}
		/// <summary>
		/// Field initializers like this one and those below run before the constructor body, so
		/// these objects exist before InitializeComponent runs and are created even in an instance
		/// that exits at once.
		/// </summary>
		private DbToCode.Components.Assistant assistant=new DbToCode.Components.Assistant();
		
		/// <summary>
		/// The executable's directory, independent of the current directory that the relative
		/// hotkey.config name depends on.
		/// </summary>
		string path = Application.StartupPath;
		//用户登录
		private String  CurrUser="";
		/// <summary>
		/// One instance of each login form is created with the main window and kept for its
		/// lifetime.
		/// </summary>
		LoginForm login = new LoginForm();
		LoginOra loginOra = new LoginOra();
		LoginOledb loginOledb = new LoginOledb();

		/// <summary>
		/// The form starts in the DBManage state.
		/// </summary>
		private FormState mainState=FormState.DBManage;
		/// <summary>
		/// Starts false for each new form instance.
		/// </summary>
		private bool m_bLayoutCalled = false;
		public SplashForm sf;
	}
}
