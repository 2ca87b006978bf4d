/*
 * Builds and runs the main window of a shell front end, with a folder tree, a command input box,
 * an output tab, a batch-file editor tab, a toolbar and a selector between cmd.exe and PowerShell.
 * The constructor picks a start directory from the first argument, publishes the app-data,
 * documents and start directories through EnvVars, registers the form and three controls as shell
 * users with both handlers, and gives the input box its suggestors. Changing the selector calls
 * switchShell, which activates one handler and mounts that handler's output box in the Output tab.
 * Toolbar, menu, drag-drop and history handlers send their work to the shell held by the Shell
 * setter. tb_LastFocused records whether the input box or the editor had focus last, so Execute,
 * Insert Path and reactivation act on that control.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Resources;

namespace Midafen.Tmd
{
	/// <summary>
	/// The main GUI
	/// </summary>
	public class MainForm : System.Windows.Forms.Form, IShellUser
	{
		/// <summary>
		/// Null until the Shell setter is first called; the handlers below use it without a null
		/// check.
		/// </summary>
		private Shell shell;
		/// <summary>
		/// Always tb_Input or tb_Editor, switched by their Enter handlers.
		/// </summary>
		private IExecutableTextBox tb_LastFocused;
		/// <summary>
		/// Not created by InitializeComponent; switchShell takes it from the active handler, so it
		/// stays null until the first shell switch.
		/// </summary>
		private OutputTextBox tb_Output;
		private System.ComponentModel.IContainer components;
		private Midafen.Tmd.InputTextBox tb_Input;
		private System.Windows.Forms.Panel p_InputOutput;
		private System.Windows.Forms.Splitter spl_InputOutput;
		private System.Windows.Forms.Panel p_FoldersInputOutput;
		private Midafen.Tmd.FolderView tv_Folders;
		private System.Windows.Forms.Splitter spl_FoldersInputOutput;
		private System.Windows.Forms.ContextMenu cm_Folders;
		private System.Windows.Forms.MenuItem mi_InsertPath;
		private System.Windows.Forms.MenuItem mi_CopyPath;
		private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.ToolBarButton tbb_Back;
		private System.Windows.Forms.ToolBarButton tbb_Forward;
		private System.Windows.Forms.ContextMenu cm_Back;
		private System.Windows.Forms.ContextMenu cm_Forward;
		private System.Windows.Forms.TabPage tp_Output;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tp_Editor;
		private Midafen.Tmd.BatchEditor tb_Editor;
		private System.Windows.Forms.ToolBarButton tbb_New;
		private System.Windows.Forms.ToolBarButton tbb_Open;
		private System.Windows.Forms.ToolBarButton tbb_Save;
		private System.Windows.Forms.ImageList il_Icons;
		private System.Windows.Forms.ToolBarButton tbb_SaveAs;
		private System.Windows.Forms.ToolBarButton tbs_Seperator1;
		private System.Windows.Forms.ToolBarButton tbs_Seperator2;
		private System.Windows.Forms.ToolBarButton tbb_Execute;
		private System.Windows.Forms.ToolBarButton tbs_Seperator3;
		private System.Windows.Forms.ToolBarButton tbb_Help;
		private System.Windows.Forms.MenuItem mi_ShowContents;
		private System.Windows.Forms.MenuItem mi_Seperator1;
		private System.Windows.Forms.ComboBox cb_ShellSelector;
		private System.Windows.Forms.Panel p_ToolbarShellSelector;
		private System.Windows.Forms.MenuItem mi_OpenExplorer;

		/// <summary>
		/// Both handlers live for the whole form; switchShell picks which one is active.
		/// </summary>
		CmdShellHandler cmdShellHandler = new CmdShellHandler();
		PowerShellHandler powerShellHandler = new PowerShellHandler();
        
        public MainForm(string[] args)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// The Personal folder is the fallback start directory when there is no argument or its
			// directory does not exist.
			string myDocsDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			string appDataDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
			appDataDir = System.IO.Path.Combine(appDataDir, @"Midafen\Tmd");
			// The histories and startup.bat live there.
			System.IO.Directory.CreateDirectory(appDataDir);

			// get the directory to start with
			string startDir = "";
			// Example: if args[0] is C:\work\build.bat and GetDirectoryName returns C:\work, n is
			// 7, so "\build.bat" is appended to the input box. Math.Min keeps Substring in range
			// if the directory name is longer than the argument.
			if (args.Length > 0) {
				startDir = FileSystemHandler.GetDirectoryName(args[0]);
				if (!System.IO.Directory.Exists(startDir)) {
					startDir = myDocsDir;
				}
				else {
					int n = Math.Min(startDir.Length, args[0].Length);
					string s = args[0].Substring(n);
					tb_Input.AppendText(s);
				}
			}
			else {
				startDir = myDocsDir;
			}

			// MainForm_Load reads StartDir, so these must be set before the form is shown.
			EnvVars.AppDataDir = appDataDir;
			EnvVars.MyDocsDir = myDocsDir;
			EnvVars.StartDir = startDir;


			// Register the IShellUser interfaces. 
			// Order matters (FileViews before InputTextBox) so that when 
			// current directory is changed, fileview nodes are clean (RemoveAll)
			// before trying to add new nodes.

			cmdShellHandler.AddShellUser(this);
			cmdShellHandler.AddShellUser(tb_Input);
			cmdShellHandler.AddShellUser(tb_Editor);
			cmdShellHandler.AddShellUser(tv_Folders);

			// Every user is registered with both handlers, so the same controls receive events
			// from whichever shell is active.
			powerShellHandler.AddShellUser(this);
			powerShellHandler.AddShellUser(tb_Input);
			powerShellHandler.AddShellUser(tb_Editor);
			powerShellHandler.AddShellUser(tv_Folders);

			// Each suggestor is built around tb_Input and then handed back to it; the designer
			// leaves these properties null.
			CmdSuggestor cmdSuggestor = new CmdSuggestor(tb_Input);
			ChdirSuggestor chdirSuggestor = new ChdirSuggestor(tb_Input);
			FileSuggestor fileSuggestor = new FileSuggestor(tb_Input);

			tb_Input.CmdSuggestor = cmdSuggestor;
			tb_Input.ChdirSuggestor = chdirSuggestor;
			tb_Input.FileSuggestor = fileSuggestor;

			tv_Folders.GetDriveNodes();
			// Gives MainForm_Activated a target before any Enter event has fired.
			tb_LastFocused = tb_Input;

			// name main thread for debugging 
			System.Threading.Thread.CurrentThread.Name = "Main";

			// Init Shell
			cb_ShellSelector.SelectedIndex = 0; //cmd.exe is default
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// disposing is false when called from a finalizer, where managed components must not
			// be touched.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.tb_Input = new Midafen.Tmd.InputTextBox();
			this.p_InputOutput = new System.Windows.Forms.Panel();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tp_Output = new System.Windows.Forms.TabPage();
			this.tp_Editor = new System.Windows.Forms.TabPage();
			this.tb_Editor = new Midafen.Tmd.BatchEditor();
			this.spl_InputOutput = new System.Windows.Forms.Splitter();
			this.p_FoldersInputOutput = new System.Windows.Forms.Panel();
			this.spl_FoldersInputOutput = new System.Windows.Forms.Splitter();
			this.tv_Folders = new Midafen.Tmd.FolderView();
			this.cm_Folders = new System.Windows.Forms.ContextMenu();
			this.mi_InsertPath = new System.Windows.Forms.MenuItem();
			this.mi_CopyPath = new System.Windows.Forms.MenuItem();
			this.mi_Seperator1 = new System.Windows.Forms.MenuItem();
			this.mi_ShowContents = new System.Windows.Forms.MenuItem();
			this.mi_OpenExplorer = new System.Windows.Forms.MenuItem();
			this.il_Icons = new System.Windows.Forms.ImageList(this.components);
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.tbb_Back = new System.Windows.Forms.ToolBarButton();
			this.cm_Back = new System.Windows.Forms.ContextMenu();
			this.tbb_Forward = new System.Windows.Forms.ToolBarButton();
			this.cm_Forward = new System.Windows.Forms.ContextMenu();
			this.tbs_Seperator1 = new System.Windows.Forms.ToolBarButton();
			this.tbb_New = new System.Windows.Forms.ToolBarButton();
			this.tbb_Open = new System.Windows.Forms.ToolBarButton();
			this.tbb_Save = new System.Windows.Forms.ToolBarButton();
			this.tbb_SaveAs = new System.Windows.Forms.ToolBarButton();
			this.tbs_Seperator2 = new System.Windows.Forms.ToolBarButton();
			this.tbb_Execute = new System.Windows.Forms.ToolBarButton();
			this.tbs_Seperator3 = new System.Windows.Forms.ToolBarButton();
			this.tbb_Help = new System.Windows.Forms.ToolBarButton();
			this.p_ToolbarShellSelector = new System.Windows.Forms.Panel();
			this.cb_ShellSelector = new System.Windows.Forms.ComboBox();
			this.p_InputOutput.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tp_Editor.SuspendLayout();
			this.p_FoldersInputOutput.SuspendLayout();
			this.p_ToolbarShellSelector.SuspendLayout();
			this.SuspendLayout();
			// 
			// tb_Input
			// 
			this.tb_Input.ChdirSuggestor = null;
			this.tb_Input.CmdSuggestor = null;
			this.tb_Input.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.tb_Input.FileSuggestor = null;
			this.tb_Input.Font = new System.Drawing.Font("Lucida Console", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tb_Input.HideSelection = false;
			this.tb_Input.Location = new System.Drawing.Point(0, 448);
			this.tb_Input.Multiline = true;
			this.tb_Input.Name = "tb_Input";
			this.tb_Input.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tb_Input.Size = new System.Drawing.Size(667, 88);
			this.tb_Input.TabIndex = 1;
			this.tb_Input.Text = "";
			this.tb_Input.WordWrap = false;
			this.tb_Input.Enter += new System.EventHandler(this.tb_Input_Enter);
			// 
			// p_InputOutput
			// 
			this.p_InputOutput.Controls.Add(this.tabControl);
			this.p_InputOutput.Controls.Add(this.spl_InputOutput);
			this.p_InputOutput.Controls.Add(this.tb_Input);
			this.p_InputOutput.Dock = System.Windows.Forms.DockStyle.Fill;
			this.p_InputOutput.Location = new System.Drawing.Point(243, 0);
			this.p_InputOutput.Name = "p_InputOutput";
			this.p_InputOutput.Size = new System.Drawing.Size(667, 536);
			this.p_InputOutput.TabIndex = 1;
			// 
			// tabControl
			// 
			this.tabControl.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
			this.tabControl.Controls.Add(this.tp_Output);
			this.tabControl.Controls.Add(this.tp_Editor);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Location = new System.Drawing.Point(0, 0);
			this.tabControl.Multiline = true;
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(667, 445);
			this.tabControl.TabIndex = 0;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// tp_Output
			// 
			this.tp_Output.Location = new System.Drawing.Point(4, 25);
			this.tp_Output.Name = "tp_Output";
			this.tp_Output.Size = new System.Drawing.Size(659, 416);
			this.tp_Output.TabIndex = 0;
			this.tp_Output.Text = "Output";
			// 
			// tp_Editor
			// 
			this.tp_Editor.Controls.Add(this.tb_Editor);
			this.tp_Editor.Location = new System.Drawing.Point(4, 25);
			this.tp_Editor.Name = "tp_Editor";
			this.tp_Editor.Size = new System.Drawing.Size(659, 443);
			this.tp_Editor.TabIndex = 1;
			this.tp_Editor.Text = "Batch Editor";
			// 
			// tb_Editor
			// 
			this.tb_Editor.AcceptsReturn = true;
			this.tb_Editor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tb_Editor.Font = new System.Drawing.Font("Lucida Console", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tb_Editor.HideSelection = false;
			this.tb_Editor.Location = new System.Drawing.Point(0, 0);
			this.tb_Editor.Multiline = true;
			this.tb_Editor.Name = "tb_Editor";
			this.tb_Editor.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tb_Editor.Size = new System.Drawing.Size(659, 443);
			this.tb_Editor.TabIndex = 0;
			this.tb_Editor.Text = "";
			this.tb_Editor.WordWrap = false;
			this.tb_Editor.FilePathChanged += new Midafen.Tmd.PathHandler(this.tb_Editor_FilePathChanged);
			this.tb_Editor.TextChanged += new System.EventHandler(this.tb_Editor_TextChanged);
			this.tb_Editor.Enter += new System.EventHandler(this.tb_Editor_Enter);
			// 
			// spl_InputOutput
			// 
			this.spl_InputOutput.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.spl_InputOutput.Location = new System.Drawing.Point(0, 445);
			this.spl_InputOutput.Name = "spl_InputOutput";
			this.spl_InputOutput.Size = new System.Drawing.Size(667, 3);
			this.spl_InputOutput.TabIndex = 1;
			this.spl_InputOutput.TabStop = false;
			// 
			// p_FoldersInputOutput
			// 
			this.p_FoldersInputOutput.Controls.Add(this.p_InputOutput);
			this.p_FoldersInputOutput.Controls.Add(this.spl_FoldersInputOutput);
			this.p_FoldersInputOutput.Controls.Add(this.tv_Folders);
			this.p_FoldersInputOutput.Dock = System.Windows.Forms.DockStyle.Fill;
			this.p_FoldersInputOutput.Location = new System.Drawing.Point(5, 32);
			this.p_FoldersInputOutput.Name = "p_FoldersInputOutput";
			this.p_FoldersInputOutput.Size = new System.Drawing.Size(910, 536);
			this.p_FoldersInputOutput.TabIndex = 0;
			// 
			// spl_FoldersInputOutput
			// 
			this.spl_FoldersInputOutput.Location = new System.Drawing.Point(240, 0);
			this.spl_FoldersInputOutput.Name = "spl_FoldersInputOutput";
			this.spl_FoldersInputOutput.Size = new System.Drawing.Size(3, 536);
			this.spl_FoldersInputOutput.TabIndex = 1;
			this.spl_FoldersInputOutput.TabStop = false;
			// 
			// tv_Folders
			// 
			this.tv_Folders.ContextMenu = this.cm_Folders;
			this.tv_Folders.Dock = System.Windows.Forms.DockStyle.Left;
			this.tv_Folders.HideSelection = false;
			this.tv_Folders.HotTracking = true;
			this.tv_Folders.ImageList = this.il_Icons;
			this.tv_Folders.IsNodeSelected = false;
			this.tv_Folders.LabelEdit = true;
			this.tv_Folders.Location = new System.Drawing.Point(0, 0);
			this.tv_Folders.Name = "tv_Folders";
			this.tv_Folders.SelectedImageIndex = 1;
			this.tv_Folders.ShowLines = false;
			this.tv_Folders.Size = new System.Drawing.Size(240, 536);
			this.tv_Folders.TabIndex = 0;
			this.tv_Folders.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tv_Folders_KeyDown);
			this.tv_Folders.Enter += new System.EventHandler(this.tv_Folders_Enter);
			// 
			// cm_Folders
			// 
			this.cm_Folders.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.mi_InsertPath,
																					   this.mi_CopyPath,
																					   this.mi_Seperator1,
																					   this.mi_ShowContents,
																					   this.mi_OpenExplorer});
			// 
			// mi_InsertPath
			// 
			this.mi_InsertPath.Index = 0;
			this.mi_InsertPath.Text = "Insert Path";
			this.mi_InsertPath.Click += new System.EventHandler(this.mi_InsertPath_Click);
			// 
			// mi_CopyPath
			// 
			this.mi_CopyPath.Index = 1;
			this.mi_CopyPath.Text = "Copy Path";
			this.mi_CopyPath.Click += new System.EventHandler(this.mi_CopyPath_Click);
			// 
			// mi_Seperator1
			// 
			this.mi_Seperator1.Index = 2;
			this.mi_Seperator1.Text = "-";
			// 
			// mi_ShowContents
			// 
			this.mi_ShowContents.Index = 3;
			this.mi_ShowContents.Text = "Show Contents";
			this.mi_ShowContents.Click += new System.EventHandler(this.mi_ShowContents_Click);
			// 
			// mi_OpenExplorer
			// 
			this.mi_OpenExplorer.Index = 4;
			this.mi_OpenExplorer.Text = "Open Explorer";
			this.mi_OpenExplorer.Click += new System.EventHandler(this.mi_OpenExplorer_Click);
			// 
			// il_Icons
			// 
			this.il_Icons.ImageSize = new System.Drawing.Size(16, 16);
			this.il_Icons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Icons.ImageStream")));
			this.il_Icons.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// toolBar
			// 
			this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.tbb_Back,
																					   this.tbb_Forward,
																					   this.tbs_Seperator1,
																					   this.tbb_New,
																					   this.tbb_Open,
																					   this.tbb_Save,
																					   this.tbb_SaveAs,
																					   this.tbs_Seperator2,
																					   this.tbb_Execute,
																					   this.tbs_Seperator3,
																					   this.tbb_Help});
			this.toolBar.ButtonSize = new System.Drawing.Size(16, 16);
			this.toolBar.Divider = false;
			this.toolBar.Dock = System.Windows.Forms.DockStyle.None;
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.il_Icons;
			this.toolBar.Location = new System.Drawing.Point(0, 0);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(240, 26);
			this.toolBar.TabIndex = 1;
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// tbb_Back
			// 
			this.tbb_Back.DropDownMenu = this.cm_Back;
			this.tbb_Back.ImageIndex = 5;
			this.tbb_Back.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.tbb_Back.ToolTipText = "Back";
			// 
			// cm_Back
			// 
			this.cm_Back.Popup += new System.EventHandler(this.cm_Back_Popup);
			// 
			// tbb_Forward
			// 
			this.tbb_Forward.DropDownMenu = this.cm_Forward;
			this.tbb_Forward.ImageIndex = 6;
			this.tbb_Forward.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.tbb_Forward.ToolTipText = "Forward";
			// 
			// cm_Forward
			// 
			this.cm_Forward.Popup += new System.EventHandler(this.cm_Forward_Popup);
			// 
			// tbs_Seperator1
			// 
			this.tbs_Seperator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbb_New
			// 
			this.tbb_New.ImageIndex = 7;
			this.tbb_New.ToolTipText = "New Batch File (Ctrl+N)";
			// 
			// tbb_Open
			// 
			this.tbb_Open.ImageIndex = 8;
			this.tbb_Open.ToolTipText = "Open Batch File (Ctrl+O)";
			// 
			// tbb_Save
			// 
			this.tbb_Save.Enabled = false;
			this.tbb_Save.ImageIndex = 9;
			this.tbb_Save.ToolTipText = "Save Batch File (Ctrl+S)";
			// 
			// tbb_SaveAs
			// 
			this.tbb_SaveAs.ImageIndex = 10;
			this.tbb_SaveAs.ToolTipText = "Save As... (Ctrl+Shift+S)";
			// 
			// tbs_Seperator2
			// 
			this.tbs_Seperator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbb_Execute
			// 
			this.tbb_Execute.ImageIndex = 11;
			this.tbb_Execute.ToolTipText = "Execute";
			// 
			// tbs_Seperator3
			// 
			this.tbs_Seperator3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbb_Help
			// 
			this.tbb_Help.ImageIndex = 12;
			this.tbb_Help.ToolTipText = "Help (F1)";
			// 
			// p_ToolbarShellSelector
			// 
			this.p_ToolbarShellSelector.Controls.Add(this.cb_ShellSelector);
			this.p_ToolbarShellSelector.Controls.Add(this.toolBar);
			this.p_ToolbarShellSelector.Dock = System.Windows.Forms.DockStyle.Top;
			this.p_ToolbarShellSelector.Location = new System.Drawing.Point(5, 5);
			this.p_ToolbarShellSelector.Name = "p_ToolbarShellSelector";
			this.p_ToolbarShellSelector.Size = new System.Drawing.Size(910, 27);
			this.p_ToolbarShellSelector.TabIndex = 1;
			// 
			// cb_ShellSelector
			// 
			this.cb_ShellSelector.Dock = System.Windows.Forms.DockStyle.Right;
			this.cb_ShellSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_ShellSelector.Items.AddRange(new object[] {
																  "Cmd.exe",
																  "PowerShell"});
			this.cb_ShellSelector.Location = new System.Drawing.Point(789, 0);
			this.cb_ShellSelector.MaxDropDownItems = 2;
			this.cb_ShellSelector.Name = "cb_ShellSelector";
			this.cb_ShellSelector.Size = new System.Drawing.Size(121, 21);
			this.cb_ShellSelector.TabIndex = 2;
			this.cb_ShellSelector.SelectedIndexChanged += new System.EventHandler(this.cb_ShellSelector_SelectedIndexChanged);
			// 
			// MainForm
			// 
			this.AllowDrop = true;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(920, 573);
			this.Controls.Add(this.p_FoldersInputOutput);
			this.Controls.Add(this.p_ToolbarShellSelector);
			this.DockPadding.All = 5;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Name = "MainForm";
			this.Text = "Tmd";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.MainForm_DragDrop);
			this.Activated += new System.EventHandler(this.MainForm_Activated);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.MainForm_DragEnter);
			this.Enter += new System.EventHandler(this.tb_Editor_Enter);
			this.p_InputOutput.ResumeLayout(false);
			this.tabControl.ResumeLayout(false);
			this.tp_Editor.ResumeLayout(false);
			this.p_FoldersInputOutput.ResumeLayout(false);
			this.p_ToolbarShellSelector.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args) 
		{
			// Blocks on the message loop until the form closes.
			Application.Run(new MainForm(args));
		}

		

		/* 
		 * IShellUser impl
		 */

		public Shell Shell
		{
			// Unhooking Exit from the previous shell means only the current shell can close the
			// form. value must not be null, because Exit is subscribed without a check.
			set {
				if (shell != null) {
					shell.Exit -= new EventHandler(shell_Exit);
				}
				shell = value;
				shell.Exit += new EventHandler(shell_Exit);
			}
		}

		/// <summary>
		/// index follows cb_ShellSelector's item order: 0 is cmd.exe, 1 is PowerShell.
		/// </summary>
		private void switchShell(int index) {
			// first detach output control
			tp_Output.Controls.Remove(tb_Output);
			// tb_Output is null on the first call, so there is no handler to remove.
			if (tb_Output != null) {
				tb_Output.TextChanged -= new EventHandler(tb_Output_TextChanged);
			}
			
			switch (index) {
				case 0: //cmd.exe
					cmdShellHandler.ActivateShell();
					tb_Output = cmdShellHandler.Tb_Output;
					break;
				case 1: // PowerShell
					powerShellHandler.ActivateShell();
					tb_Output = powerShellHandler.Tb_Output;
					break;
			}
			// From here on, any output change brings the Output tab forward. The folder tree is
			// then expanded to the new shell's current location.
			tb_Output.TextChanged += new EventHandler(tb_Output_TextChanged);
			tp_Output.Controls.Add(tb_Output);
			
			// refresh foldertree
			tv_Folders.ExpandDir((string)shell.Location.Data);
			tb_Input.Focus();
		}
		
		
		/// <summary>
		/// Also runs after the constructor's selector change has mounted tb_Output, which the shell
		/// header below needs.
		/// </summary>
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// this is a hack, because somehow on load is too early, and the current
			// node is not expanded (but with F5 it's ok)
			  
			tv_Folders.ExpandDir(EnvVars.StartDir);

			// shell header
			ResourceManager resourceManager = new ResourceManager("Midafen.Tmd.Resources", typeof(MainForm).Assembly);
			// The ShellHeader text comes from the Midafen.Tmd.Resources resource set.
			string shellHeader = resourceManager.GetString("ShellHeader");
			tb_Output.AppendText(shellHeader);

		}

		// Raised by the exit command from Shell.Execute, on the UI thread
		private void shell_Exit(object sender, EventArgs e) {
			// Close raises MainForm_Closing, which can still cancel the exit if the editor refuses
			// to close.
			Close();
		}

		private void MainForm_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// KeyState bit 8 is the Ctrl key. Ctrl shows a link cursor and a plain drag shows a
			// copy cursor; any data other than files is refused.
			if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
				int CTRL = 8; //ctrl key
				if ((e.KeyState & CTRL) == CTRL) {
					e.Effect = DragDropEffects.Link;
				}
				else {
					e.Effect = DragDropEffects.Copy;
				}

			} 
			else {
				e.Effect = DragDropEffects.None;
			}
		}

		private void MainForm_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
				// Only the first dropped file is used; any others are ignored. FileDrop holds the
				// paths as an array everywhere; Mono's drop gives FileNameW as a single string.
				string dropped = ((string[])e.Data.GetData(DataFormats.FileDrop))[0];
				// With Ctrl held, the shell changes to the file's directory and only the remaining
				// name is put in the cleared input box. The remainder is computed as in the
				// constructor.
				int CTRL = 8; //ctrl key
				if ((e.KeyState & CTRL) == CTRL) {
					// cd + command line
					tb_Input.Clear();
					string dirName = FileSystemHandler.GetDirectoryName(dropped);
					shell.ChangeDirectory(dirName);
					
					int n = Math.Min(dirName.Length, dropped.Length);
					string s = dropped.Substring(n);
					tb_Input.AppendText(s);
				}
				else {
					// Without Ctrl, the quoted full path replaces the current selection at the
					// caret.
					tb_Input.SelectedText = String.Format("\"{0}\"", dropped);
				}
				tb_Input.Focus();
			}
		}


		/// <summary>
		/// TreeView lost focus
		/// Hack to keep focus on textbox if the mouse for a click is in TreeView area
		/// </summary>
		private void tv_Folders_Enter(object sender, System.EventArgs e)
		{
			// The flag is cleared on every Enter, so only the Enter that follows a node selection
			// sends focus back to the input box.
			if (tv_Folders.IsNodeSelected) {
				tb_Input.Focus();
			}
			tv_Folders.IsNodeSelected = false;
		}

		private void MainForm_Activated(object sender, System.EventArgs e)
		{
			// Returns focus to whichever of input or editor was used last when the window is
			// reactivated.
			tb_LastFocused.Focus();
		}

		private void mi_InsertPath_Click(object sender, System.EventArgs e)
		{
			// Each context-menu action works on the node that was right-clicked and does nothing
			// if there is none.
			if (tv_Folders.RightClickedNode != null) {
				FileSystemNode node = (FileSystemNode)tv_Folders.RightClickedNode;
				tb_LastFocused.SelectedText = String.Format("\"{0}\"", node.FSInfo.FullName);
				tb_LastFocused.Focus();
			}
		}

		private void mi_CopyPath_Click(object sender, System.EventArgs e)
		{
			if (tv_Folders.RightClickedNode != null) {
				FileSystemNode node = (FileSystemNode)tv_Folders.RightClickedNode;
				try {
					// Passing true keeps the path on the clipboard after the application exits.
					// Clipboard failures are reported, not thrown.
					Clipboard.SetDataObject(String.Format("\"{0}\"", node.FSInfo.FullName), true);
				}
				catch (Exception exc) {
					ErrorBox.Show("Error writing path to clipboard: " + exc.Message);
				}
				tb_Input.Focus();
			}
		}

		private void mi_OpenExplorer_Click(object sender, System.EventArgs e)
		{
			if (tv_Folders.RightClickedNode != null) {
				FileSystemNode node = (FileSystemNode)tv_Folders.RightClickedNode;
				string cmd = String.Format("explorer \"{0}\"", node.FSInfo.FullName);
				// Explorer is started by running a command through the active shell, not by
				// starting a process directly.
				shell.Execute(cmd);
				tb_Input.Focus();
			}
		}

		private void mi_ShowContents_Click(object sender, System.EventArgs e)
		{
			if (tv_Folders.RightClickedNode != null) {
				FileSystemNode node = (FileSystemNode)tv_Folders.RightClickedNode;
				shell.ShowContents(node.FSInfo.FullName);
			}
		}

		private void tv_Folders_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter) {
				// TextBox.Focus() calls tv_Folders.Enter, where a hack is done to determine
				// if node is selected or mouse click is in folderview area (see also there)
				tb_Input.Focus();
				e.Handled = true;
			}
		}

		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Cases follow button positions in toolBar.Buttons. Separators at 2, 7 and 9 fall
			// through to default, so reordering the buttons requires renumbering these cases.
			switch (toolBar.Buttons.IndexOf(e.Button)) {
				case 0:
					shell.GoBack();
					break;
				case 1:
					shell.GoForward();
					break;
				// toolbar 2 is a seperator
				case 3:
					tb_Editor.StartNew();
					tabControl.SelectedTab = tp_Editor;
					tb_Editor.Focus();
					break;
				case 4:
					tb_Editor.OpenFile();
					tabControl.SelectedTab = tp_Editor;
					tb_Editor.Focus();
					break;
				case 5:
					tb_Editor.SaveFile();
					tabControl.SelectedTab = tp_Editor;
					tb_Editor.Focus();
					break;
				case 6:
					tb_Editor.SaveFileAs();
					tabControl.SelectedTab = tp_Editor;
					tb_Editor.Focus();
					break;
				// toolbar 7 is a seperator
				case 8:
					// Executes the input line or the editor contents, whichever had focus last.
					tb_LastFocused.Execute();
					break;
				// toolbar 9 is a seperator
				case 10:
					showHelp();
					break;
				default:
					break;
			}
			
			
		}

		private void cm_Back_Popup(object sender, System.EventArgs e)
		{
			// The menu is rebuilt on each popup, so it reflects the history at that moment.
			cm_Back.MenuItems.Clear();
			
			Link tmp = shell.Location;
			int cnt = 0;
			// The count is checked only after a previous link exists, so at most 10 entries are
			// listed. With cnt running 0 to 9, ten items are added, and the check fails at 10.
			while ((tmp = tmp.Previous) != null && cnt++ < 10) {
				LocationMenuItem item = new LocationMenuItem(tmp, new EventHandler(dirHistory_Click));
				cm_Back.MenuItems.Add(item);
			}
		}

		private void cm_Forward_Popup(object sender, System.EventArgs e)
		{
			cm_Forward.MenuItems.Clear();
			
			Link tmp = shell.Location;
			int cnt = 0;
			while ((tmp = tmp.Next) != null && (cnt++ < 10)) {
				LocationMenuItem item = new LocationMenuItem(tmp, new EventHandler(dirHistory_Click));
				cm_Forward.MenuItems.Add(item);
			}
		}

		private void dirHistory_Click(object sender, System.EventArgs e)
		{
			// Each LocationMenuItem carries the history link it was built from, so jumping to it
			// needs no index lookup.
			LocationMenuItem mi = (LocationMenuItem)sender;
			shell.GoTo(mi.Location);
		}

		private void tb_Output_TextChanged(object sender, System.EventArgs e)
		{
			// Any shell output switches to the Output tab and returns the cursor to the input box.
			tabControl.SelectedTab = tp_Output;
			tb_Input.Focus();
		}

		private void tb_Input_Enter(object sender, System.EventArgs e)
		{
			tb_LastFocused = tb_Input;
		}

		private void tb_Editor_Enter(object sender, System.EventArgs e)
		{
			tb_LastFocused = tb_Editor;
		}

		private void tb_Editor_TextChanged(object sender, System.EventArgs e)
		{
			tbb_Save.Enabled = tb_Editor.UnsavedChanges;
			// An editor with no file path gets a fixed title before the marker is added.
			if (tb_Editor.FilePath == "") {
				Text = "Tmd - [New Batch File]";
			}
			string s = " *UNSAVED CHANGES*";
			// The EndsWith check keeps repeated edits from stacking the marker on the title.
			if (!Text.EndsWith(s)) {
				Text += s;
			}
		}

		private void tb_Editor_FilePathChanged(object sender, PathEventArgs e)
		{
			// Rewriting the whole title drops the unsaved marker, and Save stays disabled until
			// the next edit.
			Text = "Tmd - " + (e.Path == "" ? "[New Batch File]" : e.Path);
			tbb_Save.Enabled = false; 
			tabControl.SelectedTab = tp_Editor;
			tb_Editor.Focus();
		}

		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// History is saved only when the editor agrees to close; a false result cancels the
			// shutdown.
			if (tb_Editor.CloseFile()) {
				shell.History.Save();
			}
			else {
				e.Cancel = true;
			}
		}

		private void tabControl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Tab index 0 is Output, whose keyboard partner is the input box; index 1 is the
			// editor.
			switch (tabControl.SelectedIndex) {
				case 0:
					tb_Input.Focus();
					break;
				case 1:
					tb_Editor.Focus();
					break;
				default:
					break;
			}
		}

		private void MainForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// KeyPreview is set, so the form sees these keys before the focused control does.
			switch (e.KeyCode) {
				case Keys.F1: 
					showHelp();
					e.Handled = true;
					break;
				case Keys.N:
				case Keys.O:
				case Keys.S:
					// The keys that the toolbar's tooltips name do what their buttons do.
					ToolBarButton button = null;
					// KeyData includes the modifiers, so a plain N, O or S matches none of these
					// and is left for the focused control.
					if (e.KeyData == (Keys.Control | Keys.N)) {
						button = tbb_New;
					}
					else if (e.KeyData == (Keys.Control | Keys.O)) {
						button = tbb_Open;
					}
					else if (e.KeyData == (Keys.Control | Keys.S)) {
						button = tbb_Save;
					}
					else if (e.KeyData == (Keys.Control | Keys.Shift | Keys.S)) {
						button = tbb_SaveAs;
					}
					if (button != null) {
						// Reuses the toolbar handler, so the shortcut and the button stay in step.
						toolBar_ButtonClick(toolBar, new ToolBarButtonClickEventArgs(button));
						e.Handled = true;
					}
					break;
				default:
					break;
			}
		}

		private void showHelp() {
			// tmd.chm is looked up next to the executable, and any failure to open it shows an
			// error box.
			string helpFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tmd.chm");
			try {
				System.Windows.Forms.Help.ShowHelp(this, helpFilePath);
			}
			catch {
				ErrorBox.Show("Error loading help.");
			}
		}

		private void cb_ShellSelector_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Also fires when the constructor sets the default index, which is what mounts the
			// first output box.
			switchShell(cb_ShellSelector.SelectedIndex);
		}

	}
}
