/*
 * Implements the main window of a catalogue of disc volumes, kept as one XML document that is
 * shown in a tree on the left and a file list on the right. Opening a database decompresses a
 * BZip2 file into a per-user temp file and loads it into the tree. Saving writes the tree's
 * document to the same temp file and compresses it into the target. A single dirty flag,
 * DocumentNeedSave, is raised by the tree's change event and the item info form, and is cleared by
 * open and save. CheckForDataLoss reads that flag before new, open and exit. A toggled search
 * panel walks the tree nodes recursively and lists the matches; double-clicking a match brings
 * that node back into the tree selection.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections.Specialized;

namespace EzCDManager {
	/// <summary>
	/// Toolbar buttons are told apart by their string Tag (OPEN, SAVE, SAVE_AS, NEW, ADD, SEARCH),
	/// not by field; ButtonClick and SetToolBarButtonEnabled both depend on those Tag values.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form {
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.MenuItem menuFileExit;
		internal System.Windows.Forms.ToolBar mainToolBar;
		internal System.Windows.Forms.ToolBarButton buttonLoadDatabase;
		internal XmlControls.XmlTreeView treeViewDatabase;
		private System.Windows.Forms.ImageList imageListToolBar;
		internal System.Windows.Forms.ToolBarButton buttonNewDatabase;
		internal System.Windows.Forms.ToolBarButton buttonSaveDatatbase;
		internal System.Windows.Forms.ToolBarButton buttonAddVolume;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		// Hold the UserApplication Temporary path

		private string TempDataFilePath
		{
			// Returns the first non-empty base path among UserAppDataPath, LocalUserAppDataPath
			// and CommonAppDataPath, with a separator and "data.tmp" appended. The result is the
			// same fixed path on every call, and both open and save use it.
			get
			{
				StringBuilder tempFile = new StringBuilder();

				if(Application.UserAppDataPath != null && Application.UserAppDataPath.Length > 0)
				{
					tempFile.Append(Application.UserAppDataPath);
				}
				else if(Application.LocalUserAppDataPath != null && Application.LocalUserAppDataPath.Length > 0)
				{
					tempFile.Append(Application.LocalUserAppDataPath);
				}
				else 
				{
					tempFile.Append(Application.CommonAppDataPath);
				}
				tempFile.Append(Path.DirectorySeparatorChar + "data.tmp");

				return tempFile.ToString();
			}
		}
		// Hold the current state of the Database
		bool doc_need_save = false;
		/// <summary>
		/// True while the document in the tree has changes that are not written to a file;
		/// CheckForDataLoss reads it before the document is replaced or the window closes.
		/// </summary>
		public bool DocumentNeedSave
		{
			get
			{
				return doc_need_save;
			}
			set
			{
				doc_need_save = value;
			}
		}
		// Template of the VolumeDatabase
		public string VolumeDBXmlTemplate
		{
			// Builds a new document: an ezcdmanager root holding one database element with id "New
			// Database", size 0, empty notes and version 1.0. The getter runs again on each read,
			// so every read stamps a fresh creation_time.
			get
			{
				StringBuilder template = new StringBuilder();
				template.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
				template.Append("<ezcdmanager>");
				
				// Database
				template.Append("<database ");
				template.Append("id=\"New Database\" ");
				template.Append("creation_time=\"");
				// ToFileTime gives the current local time as a Windows file time, a count of
				// 100-nanosecond ticks since 1601 UTC. That is the same numeric form
				// BuildFileListItem reads back from last_write_time.
				template.Append(DateTime.Now.ToFileTime().ToString());
				template.Append("\" ");
				template.Append("version=\"1.0\" ");
				template.Append("size=\"0\" ");
				template.Append("notes=\"\">");
				
				// EndDatabase
				template.Append("</database>");

				template.Append("</ezcdmanager>");


				return template.ToString();
			}
		}

		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuFileOpenDB;
		private System.Windows.Forms.MenuItem menuFileSaveDB;
		private System.Windows.Forms.MenuItem menuHelp;
		private System.Windows.Forms.MenuItem menuHelpAbout;
		internal System.Windows.Forms.ListView listViewVolumeItemInfo;
		private System.Windows.Forms.ImageList imageListDatabaseItems;
		private System.ComponentModel.IContainer components;

		internal EV.Windows.Forms.ListViewSortManager itemListSortManager;
		internal EV.Windows.Forms.ListViewSortManager searchResultsListSortManager;
		private AddVolumeForm addVolumeForm;
		internal System.Windows.Forms.ToolBarButton buttonSearch;
		internal System.Windows.Forms.Panel panelSearch;
		internal System.Windows.Forms.ToolBarButton buttonSaveAs;
		internal System.Windows.Forms.Splitter splitterSearch;
		private System.Windows.Forms.GroupBox groupBoxSearchPanel;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox checkBoxSearchNotes;
		private System.Windows.Forms.CheckBox checkBoxSearchDirectory;
		private System.Windows.Forms.CheckBox checkBoxSearchFilenames;
		internal System.Windows.Forms.ListView listViewSearchResults;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonStartSearch;
		private System.Windows.Forms.TextBox textBoxSearchString;
		private System.Windows.Forms.CheckBox checkBoxMatchWholeWord;
		private System.Windows.Forms.MenuItem menuItemEditLabel;
		private System.Windows.Forms.MenuItem menuItemShowInfo;
		private System.Windows.Forms.MenuItem menuItemDeleteEntry;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.ToolBarButton seperator1;
		private System.Windows.Forms.ToolBarButton seperator2;
		internal System.Windows.Forms.StatusBarPanel statusBarPanelMessage;
		private System.Windows.Forms.ContextMenu contextMenuItemOperations;
		private System.Windows.Forms.MenuItem menuFileNewDB;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuFileSaveAsDB;
		private AboutForm aboutForm;
		internal System.Windows.Forms.Splitter splitterDBView;
		internal System.Windows.Forms.ColumnHeader columnItemFileName;
		internal System.Windows.Forms.ColumnHeader columnItemFileSize;
		internal System.Windows.Forms.ColumnHeader columnItemFileChangedDateTime;
		internal System.Windows.Forms.ColumnHeader columnFoundItemName;
		private AppConfig appConfig;

		/// <summary>
		/// The child forms and AppConfig are created before InitializeComponent. LoadConfig is
		/// called last, after the controls exist and, when there is no stored configuration, after
		/// the default sort managers have been made.
		/// </summary>
		public MainForm() {
			aboutForm = new AboutForm();
			addVolumeForm = new AddVolumeForm();
			appConfig = new AppConfig(this);

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The default sort managers are created here only when no configuration exists;
			// SelectTreeNode and the search both call Sort on them, so they have to be set before
			// either runs.
			if(!appConfig.ConfigExist)
			{		
				// The three sorter types map in order to the Filename, Filesize and Changed
				// columns, so sizes and dates are compared as values rather than as text.
				itemListSortManager = new EV.Windows.Forms.ListViewSortManager(this.listViewVolumeItemInfo,
					new Type[] {
								   typeof(EV.Windows.Forms.ListViewTextSort),
								   typeof(EV.Windows.Forms.ListViewFileSizeSort),
								   typeof(EV.Windows.Forms.ListViewDateSort)
							   });
				itemListSortManager.Sort(0, SortOrder.Ascending);
				searchResultsListSortManager = new EV.Windows.Forms.ListViewSortManager(this.listViewSearchResults,
					new Type[] {
								   typeof(EV.Windows.Forms.ListViewTextSort)
							   });
				searchResultsListSortManager.Sort(0, SortOrder.Ascending);
			}

			appConfig.LoadConfig();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose; the finalizer path goes
			// straight to the base class.
			if( disposing )
			{
				if(components != null)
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
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuFileNewDB = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuFileOpenDB = new System.Windows.Forms.MenuItem();
			this.menuFileSaveDB = new System.Windows.Forms.MenuItem();
			this.menuFileSaveAsDB = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuFileExit = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.menuHelpAbout = new System.Windows.Forms.MenuItem();
			this.mainToolBar = new System.Windows.Forms.ToolBar();
			this.buttonLoadDatabase = new System.Windows.Forms.ToolBarButton();
			this.buttonSaveDatatbase = new System.Windows.Forms.ToolBarButton();
			this.buttonSaveAs = new System.Windows.Forms.ToolBarButton();
			this.seperator1 = new System.Windows.Forms.ToolBarButton();
			this.buttonNewDatabase = new System.Windows.Forms.ToolBarButton();
			this.buttonAddVolume = new System.Windows.Forms.ToolBarButton();
			this.seperator2 = new System.Windows.Forms.ToolBarButton();
			this.buttonSearch = new System.Windows.Forms.ToolBarButton();
			this.imageListToolBar = new System.Windows.Forms.ImageList(this.components);
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.statusBarPanelMessage = new System.Windows.Forms.StatusBarPanel();
			this.treeViewDatabase = new XmlControls.XmlTreeView();
			this.imageListDatabaseItems = new System.Windows.Forms.ImageList(this.components);
			this.splitterDBView = new System.Windows.Forms.Splitter();
			this.listViewVolumeItemInfo = new System.Windows.Forms.ListView();
			this.columnItemFileName = new System.Windows.Forms.ColumnHeader();
			this.columnItemFileSize = new System.Windows.Forms.ColumnHeader();
			this.columnItemFileChangedDateTime = new System.Windows.Forms.ColumnHeader();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.panelSearch = new System.Windows.Forms.Panel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.checkBoxSearchNotes = new System.Windows.Forms.CheckBox();
			this.checkBoxSearchDirectory = new System.Windows.Forms.CheckBox();
			this.checkBoxSearchFilenames = new System.Windows.Forms.CheckBox();
			this.listViewSearchResults = new System.Windows.Forms.ListView();
			this.columnFoundItemName = new System.Windows.Forms.ColumnHeader();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonStartSearch = new System.Windows.Forms.Button();
			this.textBoxSearchString = new System.Windows.Forms.TextBox();
			this.checkBoxMatchWholeWord = new System.Windows.Forms.CheckBox();
			this.splitterSearch = new System.Windows.Forms.Splitter();
			this.groupBoxSearchPanel = new System.Windows.Forms.GroupBox();
			this.contextMenuItemOperations = new System.Windows.Forms.ContextMenu();
			this.menuItemShowInfo = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItemEditLabel = new System.Windows.Forms.MenuItem();
			this.menuItemDeleteEntry = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMessage)).BeginInit();
			this.panelSearch.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuFile,
																					 this.menuHelp});
			// 
			// menuFile
			// 
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuFileNewDB,
																					 this.menuItem2,
																					 this.menuFileOpenDB,
																					 this.menuFileSaveDB,
																					 this.menuFileSaveAsDB,
																					 this.menuItem3,
																					 this.menuFileExit});
			this.menuFile.Text = "&Database";
			// 
			// menuFileNewDB
			// 
			this.menuFileNewDB.Index = 0;
			this.menuFileNewDB.Text = "&New";
			this.menuFileNewDB.Click += new System.EventHandler(this.menuFileNewDB_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "-";
			// 
			// menuFileOpenDB
			// 
			this.menuFileOpenDB.Index = 2;
			this.menuFileOpenDB.Text = "&Open";
			this.menuFileOpenDB.Click += new System.EventHandler(this.menuFileOpenDB_Click);
			// 
			// menuFileSaveDB
			// 
			this.menuFileSaveDB.Index = 3;
			this.menuFileSaveDB.Text = "&Save";
			this.menuFileSaveDB.Click += new System.EventHandler(this.menuFileSaveDB_Click);
			// 
			// menuFileSaveAsDB
			// 
			this.menuFileSaveAsDB.Index = 4;
			this.menuFileSaveAsDB.Text = "Save &As";
			this.menuFileSaveAsDB.Click += new System.EventHandler(this.menuFileSaveAsDB_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 5;
			this.menuItem3.Text = "-";
			// 
			// menuFileExit
			// 
			this.menuFileExit.Index = 6;
			this.menuFileExit.Text = "&Exit";
			this.menuFileExit.Click += new System.EventHandler(this.menuFileExit_Click);
			// 
			// menuHelp
			// 
			this.menuHelp.Index = 1;
			this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuHelpAbout});
			this.menuHelp.Text = "&Help";
			// 
			// menuHelpAbout
			// 
			this.menuHelpAbout.Index = 0;
			this.menuHelpAbout.Text = "&About";
			this.menuHelpAbout.Click += new System.EventHandler(this.menuHelpAbout_Click);
			// 
			// mainToolBar
			// 
			this.mainToolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.mainToolBar.AutoSize = false;
			this.mainToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																							this.buttonLoadDatabase,
																							this.buttonSaveDatatbase,
																							this.buttonSaveAs,
																							this.seperator1,
																							this.buttonNewDatabase,
																							this.buttonAddVolume,
																							this.seperator2,
																							this.buttonSearch});
			this.mainToolBar.ButtonSize = new System.Drawing.Size(27, 26);
			this.mainToolBar.DropDownArrows = true;
			this.mainToolBar.ImageList = this.imageListToolBar;
			this.mainToolBar.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.mainToolBar.Name = "mainToolBar";
			this.mainToolBar.ShowToolTips = true;
			this.mainToolBar.Size = new System.Drawing.Size(792, 30);
			this.mainToolBar.TabIndex = 0;
			this.mainToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.mainToolBar_ButtonClick);
			// 
			// buttonLoadDatabase
			// 
			this.buttonLoadDatabase.ImageIndex = 0;
			this.buttonLoadDatabase.Tag = "OPEN";
			this.buttonLoadDatabase.ToolTipText = "Open volume database";
			// 
			// buttonSaveDatatbase
			// 
			this.buttonSaveDatatbase.Enabled = false;
			this.buttonSaveDatatbase.ImageIndex = 1;
			this.buttonSaveDatatbase.Tag = "SAVE";
			this.buttonSaveDatatbase.ToolTipText = "Save volume database";
			// 
			// buttonSaveAs
			// 
			this.buttonSaveAs.Enabled = false;
			this.buttonSaveAs.ImageIndex = 5;
			this.buttonSaveAs.Tag = "SAVE_AS";
			this.buttonSaveAs.ToolTipText = "Save volume database as";
			// 
			// seperator1
			// 
			this.seperator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// buttonNewDatabase
			// 
			this.buttonNewDatabase.ImageIndex = 2;
			this.buttonNewDatabase.Tag = "NEW";
			this.buttonNewDatabase.ToolTipText = "Create new volume database";
			// 
			// buttonAddVolume
			// 
			this.buttonAddVolume.ImageIndex = 3;
			this.buttonAddVolume.Tag = "ADD";
			this.buttonAddVolume.ToolTipText = "Add volume to the database";
			// 
			// seperator2
			// 
			this.seperator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// buttonSearch
			// 
			this.buttonSearch.ImageIndex = 4;
			this.buttonSearch.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.buttonSearch.Tag = "SEARCH";
			this.buttonSearch.ToolTipText = "Show/hide search panel";
			// 
			// imageListToolBar
			// 
			this.imageListToolBar.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageListToolBar.ImageSize = new System.Drawing.Size(20, 20);
			this.imageListToolBar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolBar.ImageStream")));
			this.imageListToolBar.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// statusBar
			// 
			this.statusBar.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.statusBar.Location = new System.Drawing.Point(0, 551);
			this.statusBar.Name = "statusBar";
			this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						 this.statusBarPanelMessage});
			this.statusBar.ShowPanels = true;
			this.statusBar.Size = new System.Drawing.Size(792, 22);
			this.statusBar.TabIndex = 3;
			this.statusBar.Tag = "";
			this.statusBar.SizeChanged += new System.EventHandler(this.statusBar_SizeChanged);
			// 
			// statusBarPanelMessage
			// 
			this.statusBarPanelMessage.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.statusBarPanelMessage.MinWidth = 100;
			this.statusBarPanelMessage.Text = "Ready";
			this.statusBarPanelMessage.Width = 776;
			// 
			// treeViewDatabase
			// 
			this.treeViewDatabase.ActiveXmlDocumentFileName = null;
			this.treeViewDatabase.AllowDrop = true;
			this.treeViewDatabase.AtInsertState = false;
			this.treeViewDatabase.Dock = System.Windows.Forms.DockStyle.Left;
			this.treeViewDatabase.EnableDeleteNode = true;
			this.treeViewDatabase.EnableEditNode = true;
			this.treeViewDatabase.EnableInsertNode = true;
			this.treeViewDatabase.HideSelection = false;
			this.treeViewDatabase.ImageList = this.imageListDatabaseItems;
			this.treeViewDatabase.Indent = 19;
			this.treeViewDatabase.ItemHeight = 16;
			this.treeViewDatabase.LabelEdit = true;
			this.treeViewDatabase.Location = new System.Drawing.Point(0, 30);
			this.treeViewDatabase.Name = "treeViewDatabase";
			this.treeViewDatabase.SelectedImageIndex = 3;
			this.treeViewDatabase.Size = new System.Drawing.Size(252, 521);
			this.treeViewDatabase.Sorted = true;
			this.treeViewDatabase.TabIndex = 1;
			this.treeViewDatabase.XmlInsertionNode = null;
			this.treeViewDatabase.XPathFilter = "attribute::id";
			this.treeViewDatabase.XmlDocumentChanged += new XmlControls.XmlTreeView.XmlDocumentChangedHandler(this.treeViewDatabase_XmlDocumentChanged);
			this.treeViewDatabase.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewDatabase_AfterSelect);
			this.treeViewDatabase.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewDatabase_AfterLabelEdit);
			this.treeViewDatabase.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeViewDatabase_MouseUp);
			// 
			// imageListDatabaseItems
			// 
			this.imageListDatabaseItems.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageListDatabaseItems.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListDatabaseItems.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListDatabaseItems.ImageStream")));
			this.imageListDatabaseItems.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// splitterDBView
			// 
			this.splitterDBView.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.splitterDBView.Location = new System.Drawing.Point(252, 30);
			this.splitterDBView.Name = "splitterDBView";
			this.splitterDBView.Size = new System.Drawing.Size(3, 521);
			this.splitterDBView.TabIndex = 4;
			this.splitterDBView.TabStop = false;
			// 
			// listViewVolumeItemInfo
			// 
			this.listViewVolumeItemInfo.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																									  this.columnItemFileName,
																									  this.columnItemFileSize,
																									  this.columnItemFileChangedDateTime});
			this.listViewVolumeItemInfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewVolumeItemInfo.GridLines = true;
			this.listViewVolumeItemInfo.Location = new System.Drawing.Point(255, 30);
			this.listViewVolumeItemInfo.Name = "listViewVolumeItemInfo";
			this.listViewVolumeItemInfo.Size = new System.Drawing.Size(537, 521);
			this.listViewVolumeItemInfo.SmallImageList = this.imageListDatabaseItems;
			this.listViewVolumeItemInfo.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listViewVolumeItemInfo.TabIndex = 2;
			this.listViewVolumeItemInfo.View = System.Windows.Forms.View.Details;
			this.listViewVolumeItemInfo.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewVolumeItemInfo_MouseUp);
			this.listViewVolumeItemInfo.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listViewVolumeItemInfo_AfterLabelEdit);
			// 
			// columnItemFileName
			// 
			this.columnItemFileName.Text = "Filename";
			this.columnItemFileName.Width = 307;
			// 
			// columnItemFileSize
			// 
			this.columnItemFileSize.Text = "Filesize";
			this.columnItemFileSize.Width = 80;
			// 
			// columnItemFileChangedDateTime
			// 
			this.columnItemFileChangedDateTime.Text = "Changed";
			this.columnItemFileChangedDateTime.Width = 130;
			// 
			// openFileDialog
			// 
			this.openFileDialog.DefaultExt = "vdb";
			this.openFileDialog.Filter = "Volume-Database|*.vdb";
			this.openFileDialog.RestoreDirectory = true;
			this.openFileDialog.Title = "Open Volume-Database";
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.DefaultExt = "vdb";
			this.saveFileDialog.Filter = "Volume-Database|*.vdb";
			this.saveFileDialog.RestoreDirectory = true;
			this.saveFileDialog.Title = "Save Volume-Database";
			// 
			// panelSearch
			// 
			this.panelSearch.AutoScroll = true;
			this.panelSearch.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelSearch.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.groupBox1,
																					  this.listViewSearchResults,
																					  this.label1,
																					  this.buttonStartSearch,
																					  this.textBoxSearchString,
																					  this.checkBoxMatchWholeWord});
			this.panelSearch.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelSearch.DockPadding.All = 4;
			this.panelSearch.Location = new System.Drawing.Point(255, 287);
			this.panelSearch.Name = "panelSearch";
			this.panelSearch.Size = new System.Drawing.Size(537, 264);
			this.panelSearch.TabIndex = 5;
			this.panelSearch.Visible = false;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.checkBoxSearchNotes,
																					this.checkBoxSearchDirectory,
																					this.checkBoxSearchFilenames});
			this.groupBox1.Location = new System.Drawing.Point(344, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(184, 64);
			this.groupBox1.TabIndex = 14;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Search in";
			// 
			// checkBoxSearchNotes
			// 
			this.checkBoxSearchNotes.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.checkBoxSearchNotes.Location = new System.Drawing.Point(124, 20);
			this.checkBoxSearchNotes.Name = "checkBoxSearchNotes";
			this.checkBoxSearchNotes.Size = new System.Drawing.Size(56, 16);
			this.checkBoxSearchNotes.TabIndex = 8;
			this.checkBoxSearchNotes.Text = "Notes";
			// 
			// checkBoxSearchDirectory
			// 
			this.checkBoxSearchDirectory.Checked = true;
			this.checkBoxSearchDirectory.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxSearchDirectory.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.checkBoxSearchDirectory.Location = new System.Drawing.Point(8, 44);
			this.checkBoxSearchDirectory.Name = "checkBoxSearchDirectory";
			this.checkBoxSearchDirectory.Size = new System.Drawing.Size(172, 16);
			this.checkBoxSearchDirectory.TabIndex = 7;
			this.checkBoxSearchDirectory.Text = "Directory names";
			// 
			// checkBoxSearchFilenames
			// 
			this.checkBoxSearchFilenames.Checked = true;
			this.checkBoxSearchFilenames.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxSearchFilenames.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.checkBoxSearchFilenames.Location = new System.Drawing.Point(8, 20);
			this.checkBoxSearchFilenames.Name = "checkBoxSearchFilenames";
			this.checkBoxSearchFilenames.Size = new System.Drawing.Size(112, 16);
			this.checkBoxSearchFilenames.TabIndex = 6;
			this.checkBoxSearchFilenames.Text = "Filenames";
			// 
			// listViewSearchResults
			// 
			this.listViewSearchResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listViewSearchResults.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																									this.columnFoundItemName});
			this.listViewSearchResults.GridLines = true;
			this.listViewSearchResults.HideSelection = false;
			this.listViewSearchResults.Location = new System.Drawing.Point(8, 84);
			this.listViewSearchResults.MultiSelect = false;
			this.listViewSearchResults.Name = "listViewSearchResults";
			this.listViewSearchResults.Size = new System.Drawing.Size(520, 168);
			this.listViewSearchResults.SmallImageList = this.imageListDatabaseItems;
			this.listViewSearchResults.TabIndex = 13;
			this.listViewSearchResults.View = System.Windows.Forms.View.Details;
			this.listViewSearchResults.DoubleClick += new System.EventHandler(this.listViewSearchResults_DoubleClick);
			// 
			// columnFoundItemName
			// 
			this.columnFoundItemName.Text = "Results";
			this.columnFoundItemName.Width = 488;
			// 
			// label1
			// 
			this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 12;
			this.label1.Text = "Search for";
			// 
			// buttonStartSearch
			// 
			this.buttonStartSearch.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonStartSearch.Location = new System.Drawing.Point(256, 52);
			this.buttonStartSearch.Name = "buttonStartSearch";
			this.buttonStartSearch.TabIndex = 11;
			this.buttonStartSearch.Text = "Search";
			this.buttonStartSearch.Click += new System.EventHandler(this.buttonStartSearch_Click);
			// 
			// textBoxSearchString
			// 
			this.textBoxSearchString.Location = new System.Drawing.Point(8, 24);
			this.textBoxSearchString.Name = "textBoxSearchString";
			this.textBoxSearchString.Size = new System.Drawing.Size(324, 20);
			this.textBoxSearchString.TabIndex = 10;
			this.textBoxSearchString.Text = "";
			this.textBoxSearchString.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxSearchString_KeyUp);
			// 
			// checkBoxMatchWholeWord
			// 
			this.checkBoxMatchWholeWord.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.checkBoxMatchWholeWord.Location = new System.Drawing.Point(8, 52);
			this.checkBoxMatchWholeWord.Name = "checkBoxMatchWholeWord";
			this.checkBoxMatchWholeWord.Size = new System.Drawing.Size(116, 16);
			this.checkBoxMatchWholeWord.TabIndex = 15;
			this.checkBoxMatchWholeWord.Text = "Match whole word";
			// 
			// splitterSearch
			// 
			this.splitterSearch.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitterSearch.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.splitterSearch.Location = new System.Drawing.Point(255, 284);
			this.splitterSearch.Name = "splitterSearch";
			this.splitterSearch.Size = new System.Drawing.Size(537, 3);
			this.splitterSearch.TabIndex = 6;
			this.splitterSearch.TabStop = false;
			// 
			// groupBoxSearchPanel
			// 
			this.groupBoxSearchPanel.Location = new System.Drawing.Point(4, 4);
			this.groupBoxSearchPanel.Name = "groupBoxSearchPanel";
			this.groupBoxSearchPanel.Size = new System.Drawing.Size(525, 252);
			this.groupBoxSearchPanel.TabIndex = 0;
			this.groupBoxSearchPanel.TabStop = false;
			this.groupBoxSearchPanel.Text = "groupBoxSearchPanel";
			// 
			// contextMenuItemOperations
			// 
			this.contextMenuItemOperations.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																									   this.menuItemShowInfo,
																									   this.menuItem5,
																									   this.menuItemEditLabel,
																									   this.menuItemDeleteEntry});
			this.contextMenuItemOperations.RightToLeft = System.Windows.Forms.RightToLeft.No;
			// 
			// menuItemShowInfo
			// 
			this.menuItemShowInfo.Index = 0;
			this.menuItemShowInfo.Text = "Show Information";
			this.menuItemShowInfo.Click += new System.EventHandler(this.menuItemOperationsShowInfo_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 1;
			this.menuItem5.Text = "-";
			// 
			// menuItemEditLabel
			// 
			this.menuItemEditLabel.Index = 2;
			this.menuItemEditLabel.Text = "Edit Label";
			this.menuItemEditLabel.Click += new System.EventHandler(this.menuItemOperationsEditLabel_Click);
			// 
			// menuItemDeleteEntry
			// 
			this.menuItemDeleteEntry.Index = 3;
			this.menuItemDeleteEntry.Text = "Delete";
			this.menuItemDeleteEntry.Click += new System.EventHandler(this.menuItemOperationsDeleteEntry_Click);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(792, 573);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.splitterSearch,
																		  this.panelSearch,
																		  this.listViewVolumeItemInfo,
																		  this.splitterDBView,
																		  this.treeViewDatabase,
																		  this.statusBar,
																		  this.mainToolBar});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = " EzCDManager 1.0";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMessage)).EndInit();
			this.panelSearch.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Runs the message loop on the single-threaded apartment thread that WinForms controls
			// and the common dialogs require.
			Application.Run(new MainForm());
		}

		private void menuFileExit_Click(object sender, System.EventArgs e) 
		{
			Application.Exit();		
		}

		/// <summary>
		/// The first box asks Yes or No; only Yes shows the exception's Message in a second box.
		/// </summary>
		private void ShowSaveErrorMessage(Exception ex)
		{
			StringBuilder msg = new StringBuilder();
			msg.Append("An error occured while saving the Database File!\n\n");
			msg.Append("Do You want to see a detailed System Message?");

			if(MessageBox.Show(msg.ToString(), "Save Error", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
			{
				MessageBox.Show(ex.Message, "Save Error - Detailed System Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void ShowOpenErrorMessage(Exception ex)
		{
			StringBuilder msg = new StringBuilder();
			msg.Append("An error occured while opening the Database File!\n\n");
			msg.Append("Do You want to see a detailed System Message?");

			if(MessageBox.Show(msg.ToString(), "Open Error", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
			{
				MessageBox.Show(ex.Message, "Open Error - Detailed System Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Dispatches on the clicked button's Tag. Open and both save actions are wrapped so that
		/// an exception from file or XML work becomes a message box instead of escaping the event.
		/// </summary>
		private void mainToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if(e.Button.Tag.ToString() == "OPEN")
			{
				try
				{
					OpenVolumeDatabase();
				}
				catch(Exception ex)
				{
					ShowOpenErrorMessage(ex);
				}
			}
			else if(e.Button.Tag.ToString() == "SAVE")
			{
				try
				{
					SaveActiveDatabase(false);
				}
				catch(Exception ex)
				{
					this.ShowSaveErrorMessage(ex);
				}
			}
			else if(e.Button.Tag.ToString() == "SAVE_AS")
			{
				try
				{
					SaveActiveDatabase(true);
				}
				catch(Exception ex)
				{
					this.ShowSaveErrorMessage(ex);
				}
			}
			else if(e.Button.Tag.ToString() == "NEW")
			{
				this.InitNewDatabase(null);
			}
			else if(e.Button.Tag.ToString() == "ADD")
			{
				addVolumeForm.ShowDialog(this);
			}
			else if(e.Button.Tag.ToString() == "SEARCH")
			{
				// SEARCH is a toggle button, so Pushed is its new state; the splitter and the
				// panel are shown or hidden together.
				splitterSearch.Visible = e.Button.Pushed;
				panelSearch.Visible = e.Button.Pushed;
			}	
		}

		/// <summary>
		/// Returns true when the caller may go on and drop the current document. With no pending
		/// changes it returns true at once. Yes returns whatever SaveActiveDatabase returns, so
		/// cancelling the save dialog also stops the caller. No returns true and the changes are
		/// discarded. Cancel returns false.
		/// </summary>
		private bool CheckForDataLoss(string msgTitle)
		{
			if(this.DocumentNeedSave)
			{
				StringBuilder msgBuilder = new StringBuilder();
				msgBuilder.Append("The current Database has been changed.\n");
				msgBuilder.Append("Do You want to save it first?\n");

				DialogResult result = MessageBox.Show(msgBuilder.ToString(), msgTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
				if(result == DialogResult.Yes)
				{
					return this.SaveActiveDatabase(false);
				}
				else if(result == DialogResult.Cancel)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns the new document, or null when the user cancels the data-loss prompt. The file
		/// name is cleared so that the next Save opens the save dialog, and the document is marked
		/// as needing a save even though it holds only the template.
		/// </summary>
		internal XmlDocument InitNewDatabase(string xpathFilter)
		{
			statusBarPanelMessage.Text = "Create new Database";

			if(!CheckForDataLoss("Create new Database"))
			{
				statusBarPanelMessage.Text = "Ready";
				return null;
			}

			XmlDocument newVolumeDatabase = new XmlDocument();
			newVolumeDatabase.LoadXml(this.VolumeDBXmlTemplate);
			this.LoadVolumeDatabase(newVolumeDatabase, xpathFilter, false);
		
			this.treeViewDatabase.ActiveXmlDocumentFileName = null;						

			this.SetToolBarButtonEnabled("SAVE", true);
			this.SetToolBarButtonEnabled("SAVE_AS", true);
			this.DocumentNeedSave = true;

			statusBarPanelMessage.Text = "Ready";

			return newVolumeDatabase;
		}

		/// <summary>
		/// Whatever the tree currently holds; null before any database has been created or opened.
		/// </summary>
		internal XmlDocument GetActiveDatabase()
		{
			return this.treeViewDatabase.ActiveXmlDocument;
		}

		/// <summary>
		/// A null filter falls back to "attribute::id", the same filter the designer sets.
		/// AtInsertState is true only while Load runs and is reset to false right after.
		/// </summary>
		internal void LoadVolumeDatabase(XmlDocument database, string xpathFilter, bool insertState)
		{
			if(xpathFilter != null)
			{
				this.treeViewDatabase.XPathFilter = xpathFilter;
			}
			else
			{
				this.treeViewDatabase.XPathFilter = "attribute::id";
			}
			treeViewDatabase.AtInsertState = insertState;
			this.treeViewDatabase.Load(database);
			treeViewDatabase.AtInsertState = false;
		}
		// Open Volumedatabase
		private void OpenVolumeDatabase()
		{
			statusBarPanelMessage.Text = "Open Database";
			
			if(!CheckForDataLoss("Open Database"))
			{
				statusBarPanelMessage.Text = "Ready";
				return;
			}
			
			if(openFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				XmlDocument volumeDatabase = new XmlDocument();
				// With no resolver, Load fetches no external DTDs or entities named in the file.
				volumeDatabase.XmlResolver = null;
				
				// The compressed file is unpacked to the temp file first and loaded from there.
				// File.Create overwrites any leftover temp file from an earlier run.
				// Both files are closed even when decompression throws.
				using(FileStream dataFile = File.Create(TempDataFilePath))
				using(Stream compressedFile = openFileDialog.OpenFile())
				{
					ICSharpCode.SharpZipLib.BZip2.BZip2.Decompress(compressedFile, dataFile, false);
				}

				// The file on disk is BZip2 compressed, so the XML is loaded from the decompressed
				// temp copy, never from the chosen file itself.
				volumeDatabase.Load(TempDataFilePath);
				LoadVolumeDatabase(volumeDatabase, null, false);

				// The temp copy is removed only after a successful load; if Load throws, the
				// exception reaches the caller's error box first.
				File.Delete(TempDataFilePath);
		
				this.treeViewDatabase.ActiveXmlDocumentFileName = openFileDialog.FileName;

				// A freshly loaded file has nothing to save, so Save stays off until the tree
				// reports a change; Save As is always available.
				this.SetToolBarButtonEnabled("SAVE", false);
				this.SetToolBarButtonEnabled("SAVE_AS", true);
				this.DocumentNeedSave = false;
			}

			statusBarPanelMessage.Text = "Ready";
		}
		// Save Volumedatabase
		private bool SaveActiveDatabase(bool askForPath)
		{
			statusBarPanelMessage.Text = "Save Database"; 

			if(this.treeViewDatabase.ActiveXmlDocument != null)
			{
				string saveFilePath = null;
				if(askForPath || this.treeViewDatabase.ActiveXmlDocumentFileName == null)
				{
					if(this.saveFileDialog.ShowDialog() == DialogResult.OK)
					{
						saveFilePath = saveFileDialog.FileName;
					}
					else 
					{
						statusBarPanelMessage.Text = "Ready";
						return false;
					}
				}
				else
				{
					saveFilePath = this.treeViewDatabase.ActiveXmlDocumentFileName;
				}

				// Save writes the document as plain XML, and that text is what gets compressed.
				treeViewDatabase.ActiveXmlDocument.Save(TempDataFilePath);
				// The XML is first written to the shared temp file and then compressed from it
				// into the target file; a block size above 9 is taken as 9. The target is created
				// before the temp file is opened, so a target that cannot be created leaves no
				// stream open. Both streams are closed by the call and the temp file is deleted
				// afterwards. Opening a database uses the same temp path, so one operation
				// overwrites the other's temp data.
				FileStream saveFile = File.Create(saveFilePath);
				ICSharpCode.SharpZipLib.BZip2.BZip2.Compress(File.OpenRead(TempDataFilePath), saveFile, true, 4096);
				File.Delete(TempDataFilePath);


				// Later plain saves go to this path without asking.
				treeViewDatabase.ActiveXmlDocumentFileName = saveFilePath;
				
				// Save As is left enabled; only Save is switched off until the next change event.
				this.SetToolBarButtonEnabled("SAVE", false);
				this.DocumentNeedSave = false;
				statusBarPanelMessage.Text = "Ready";
				return true;
			}

			statusBarPanelMessage.Text = "Ready";
			return false;
		}

		/// <summary>
		/// Acts on the first button whose Tag matches. Separators have no Tag and are skipped, and
		/// a tag that matches nothing changes no button.
		/// </summary>
		internal void SetToolBarButtonEnabled(string tag, bool state)
		{
			foreach(ToolBarButton b in this.mainToolBar.Buttons)
			{
				if(b.Tag != null && b.Tag.ToString() == tag)
				{
					b.Enabled = state;
					break;
				}
			}
		}

		/// <summary>
		/// Same lookup as SetToolBarButtonEnabled, but sets the Pushed state, which for the SEARCH
		/// toggle decides how the next click is read.
		/// </summary>
		internal void SetToolBarButtonPushed(string tag, bool state)
		{
			foreach(ToolBarButton b in this.mainToolBar.Buttons)
			{
				if(b.Tag != null && b.Tag.ToString() == tag)
				{
					b.Pushed = state;
					break;
				}
			}
		}

		private void menuFileOpenDB_Click(object sender, System.EventArgs e)
		{
			try
			{
				OpenVolumeDatabase();
			}
			catch(Exception ex)
			{
				ShowOpenErrorMessage(ex);
			}
		}

		private void menuFileSaveDB_Click(object sender, System.EventArgs e)
		{
			try
			{
				SaveActiveDatabase(false);
			}
			catch(Exception ex)
			{
				ShowSaveErrorMessage(ex);
			}
		}

		private void treeViewDatabase_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Selection changes raised while a drag is in progress do not rebuild the file list.
			if(treeViewDatabase.DragDropActive)
			{
				return;
			}

			SelectTreeNode(treeViewDatabase.SelectedNode);
		}

		/// <summary>
		/// Finds the tree node whose Tag is this XML node; nothing happens if no tree node carries
		/// it.
		/// </summary>
		public void SelectTreeNode(XmlNode xmlNode)
		{
			System.Windows.Forms.TreeNode treeNode = treeViewDatabase.GetNodeByTag(xmlNode);
			if(treeNode != null)
			{
				SelectTreeNode(treeNode);
			}
		}

		/// <summary>
		/// Fills the file list from the selected node, keyed on the XML element name. Database and
		/// volume nodes clear the list and set their selected icon. A directory lists only its
		/// direct children whose element is "file", so subdirectories and deeper files are left
		/// out. Any other element is shown as a single row.
		/// </summary>
		public void SelectTreeNode(TreeNode treeNode)
		{
			if(treeNode != null)
			{
				XmlNode node = (XmlNode)treeNode.Tag;
				if(node == null) {
					listViewVolumeItemInfo.Items.Clear();
					return;
				}

				if(node.Name == "database") 
				{
					treeNode.SelectedImageIndex = 0;
					listViewVolumeItemInfo.Items.Clear();
				} 
				else if(node.Name == "volume") 
				{
					treeNode.SelectedImageIndex = 1;
					listViewVolumeItemInfo.Items.Clear();
				} 
				else if(node.Name == "directory") 
				{
					listViewVolumeItemInfo.Items.Clear();

					foreach(TreeNode entry in treeNode.Nodes) 
					{
						if(((XmlNode)entry.Tag).Name == "file") 
						{
							listViewVolumeItemInfo.Items.Add(BuildFileListItem(entry));
						}
					}
					// New rows go back to ascending by name, dropping whatever column order was
					// chosen before.
					itemListSortManager.Sort(0, SortOrder.Ascending);
				} 
				else 
				{
					treeNode.SelectedImageIndex = 4;
					listViewVolumeItemInfo.Items.Clear();
					listViewVolumeItemInfo.Items.Add(BuildFileListItem(treeNode));
				}
			}
		}

		/// <summary>
		/// Needs id, size and last_write_time attributes on the node's XML element; Int64.Parse
		/// throws FormatException if either number is not plain digits. For example,
		/// last_write_time 0 becomes 1601-01-01 UTC, shown in local time.
		/// </summary>
		private ListViewItem BuildFileListItem(TreeNode node)
		{
			XmlNode n = (XmlNode)node.Tag;
			ListViewItem item = new ListViewItem(n.Attributes["id"].Value);
			long fileSize = Int64.Parse(n.Attributes["size"].Value);
			item.SubItems.Add(BrideTec.Text.SpecializedStringBuilder.BuildFileSizeString(fileSize, false));
			long fileTime = Int64.Parse(n.Attributes["last_write_time"].Value);
			item.SubItems.Add(DateTime.FromFileTime(fileTime).ToString());
			item.ImageIndex = 4;
			// The row keeps its TreeNode in Tag; the delete, info, context menu and rename
			// handlers cast it back to reach the tree and the XML.
			item.Tag = node;

			return item;
		}

		private ListViewItem BuildSearchResultsListItem(TreeNode foundNode)
		{
			ListViewItem foundItem = new ListViewItem(foundNode.Text);
			// Directories get icon 2; every other match, including a database or volume found
			// through its notes, gets the file icon 4.
			if(((XmlNode)foundNode.Tag).Name == "directory")
			{
				foundItem.ImageIndex = 2;
			}
			else
			{
				foundItem.ImageIndex = 4;
			}
			// The double-click handler reads this tag to bring the match back into the tree.
			foundItem.Tag = foundNode;

			return foundItem;
		}

		/// <summary>
		/// Also wired to ItemInfoForm.ItemDataChanged, so edits made in that form mark the document
		/// dirty too.
		/// </summary>
		private void treeViewDatabase_XmlDocumentChanged(object sender, System.EventArgs e)
		{
			DocumentNeedSave = true;
			SetToolBarButtonEnabled("SAVE", true);
		}

		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			statusBarPanelMessage.Text = "Exit";

			// Closing goes on only when CheckForDataLoss allows it, and the configuration is saved
			// only in that case.
			e.Cancel = !CheckForDataLoss("EzCDManager Exit");

			if (!e.Cancel) {
				appConfig.SaveConfig();
			}
		}

		private void menuHelpAbout_Click(object sender, System.EventArgs e)
		{
			aboutForm.ShowDialog(this);
		}

		/// <summary>
		/// Visits this node and then every descendant depth-first, adding matches to results. All
		/// comparisons are lower-cased. Whole word means the entire text must equal the search
		/// string, not a word inside it: "song" matches a label "Song" but not "song.mp3", while
		/// without whole word both match.
		/// </summary>
		private void SearchTreeNode(TreeNode node, string toFind, bool searchFilenames, bool searchDirectories, bool searchNotes, bool wholeWordMatch, ArrayList results)
		{
			TreeNode foundTreeNode = null;
			TreeNode foundNoteNode = null;
			// Holds the element names the label match may accept: "file" for Filenames and
			// "directory" for Directory names.
			StringCollection selectedNodeTypes = new StringCollection();
			
			if(searchFilenames)
			{
				selectedNodeTypes.Add("file");
			}
			if(searchDirectories)
			{
				selectedNodeTypes.Add("directory");
			}
			// The notes test is made on every visited node, including database and volume nodes,
			// whatever the other two boxes say.
			if(searchNotes)
			{
				XmlNode xmlNode = (XmlNode)node.Tag;
				string notes = xmlNode.Attributes["notes"].Value.ToLower();
				if(wholeWordMatch && notes == toFind.ToLower())
				{
					foundNoteNode = node;
				}
				else if(!wholeWordMatch && notes.IndexOf(toFind.ToLower()) > -1)
				{
					foundNoteNode = node;
				}
			}

			// The label is compared whenever at least one type box is checked, but a label hit is
			// only kept below if the node's element name is in selectedNodeTypes.
			if(selectedNodeTypes.Count > 0)
			{
				if(wholeWordMatch && node.Text.ToLower() == toFind.ToLower())
				{
					foundTreeNode = node;
				}
				else if(!wholeWordMatch && node.Text.ToLower().IndexOf(toFind.ToLower()) > -1)
				{
					foundTreeNode = node;
				}
			}

			// A label hit of an accepted type wins; otherwise a notes hit is added. Each node is
			// visited once per search, so a node appears at most once.
			if(foundTreeNode != null && !results.Contains(foundTreeNode) && selectedNodeTypes.Contains(((XmlNode)node.Tag).Name))
			{
				results.Add(foundTreeNode);
			}
			else if(foundNoteNode != null)
			{
				results.Add(foundNoteNode);
			}
			else if(foundTreeNode != null && foundNoteNode != null && !results.Contains(foundTreeNode))
			{
				if(selectedNodeTypes.Contains(((XmlNode)node.Tag).Name) || foundTreeNode == foundNoteNode)
				{
					results.Add(foundTreeNode);
				}
			}
			foreach(TreeNode subNode in node.Nodes)
			{
				SearchTreeNode(subNode, toFind, searchFilenames, searchDirectories, searchNotes, wholeWordMatch, results);
			}
		}

		/// <summary>
		/// The search runs only with an open document, non-empty trimmed text and at least one of
		/// the three boxes checked; in any other case the earlier results stay on screen.
		/// </summary>
		private void buttonStartSearch_Click(object sender, System.EventArgs e)
		{
			string toFind = textBoxSearchString.Text.Trim();

			if(this.treeViewDatabase.ActiveXmlDocument != null && toFind != null && toFind.Length > 0)
			{
				if(checkBoxSearchFilenames.Checked == false && checkBoxSearchDirectory.Checked == false && checkBoxSearchNotes.Checked == false)
				{
					return;
				}

				ArrayList resultList = new ArrayList();

				// Each root node of the tree starts its own recursive walk, and all walks share
				// one result list.
				foreach(TreeNode node in treeViewDatabase.Nodes)
				{
					SearchTreeNode(node, toFind, checkBoxSearchFilenames.Checked, checkBoxSearchDirectory.Checked, checkBoxSearchNotes.Checked, checkBoxMatchWholeWord.Checked, resultList);
				}

				this.listViewSearchResults.Items.Clear();
				StringBuilder strBuilder = new StringBuilder();
				strBuilder.Append("Results - Found ");
				strBuilder.Append(resultList.Count.ToString());
				strBuilder.Append(" items");
				// The column header shows the count, for example "Results - Found 0 items"; the
				// old rows are cleared even when nothing is found.
				listViewSearchResults.Columns[0].Text = strBuilder.ToString();

				if(resultList.Count > 0)
				{
					foreach(TreeNode foundTreeNode in resultList)
					{
						listViewSearchResults.Items.Add(BuildSearchResultsListItem(foundTreeNode));
					}
					searchResultsListSortManager.Sort(0, SortOrder.Ascending);
				}

			}
		}

		/// <summary>
		/// Right-click picks the node under the cursor only to decide which menu items are enabled;
		/// it does not change the selection, and the menu handlers act on SelectedNode.
		/// </summary>
		private void treeViewDatabase_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Right)
			{
				Point p = new Point(e.X, e.Y);
				TreeNode node = treeViewDatabase.GetNodeAt(p);
				if(node == null)
				{
					return;
				}
				XmlNode xmlNode = (XmlNode)node.Tag;
				if(xmlNode.Name == "database")
				{
					// The database root node cannot be deleted from the menu.
					menuItemDeleteEntry.Enabled = false;
				}
				else
				{
					menuItemDeleteEntry.Enabled = true;
				}
				// Edit Label is disabled for directories and files and enabled for
				// database and volume nodes.
				if(xmlNode.Name == "directory" || xmlNode.Name == "file")
				{
					menuItemEditLabel.Enabled = false;
				}
				else
				{				
					menuItemEditLabel.Enabled = true;
				}
				
				// The menu is shown relative to the tree, so its SourceControl is the tree, and
				// the handlers branch on that.
				contextMenuItemOperations.Show(treeViewDatabase, p);
			}
		}

		/// <summary>
		/// Label editing starts on the selected tree node or on the first selected list row,
		/// depending on which control opened the menu.
		/// </summary>
		private void menuItemOperationsEditLabel_Click(object sender, System.EventArgs e)
		{
			if(contextMenuItemOperations.SourceControl.Equals(treeViewDatabase))
			{
				if(treeViewDatabase.SelectedNode == null)
				{
					return;
				}
				treeViewDatabase.SelectedNode.BeginEdit();
				return;
			}

			if(contextMenuItemOperations.SourceControl.Equals(listViewVolumeItemInfo))
			{
				if(listViewVolumeItemInfo.SelectedItems.Count == 0)
				{
					return;
				}
				listViewVolumeItemInfo.SelectedItems[0].BeginEdit();
			}
		}

		/// <summary>
		/// From the tree it removes the selected node. From the list it removes the tree node
		/// behind each selected row and then the row itself.
		/// </summary>
		private void menuItemOperationsDeleteEntry_Click(object sender, System.EventArgs e)
		{
			if(contextMenuItemOperations.SourceControl.Equals(treeViewDatabase))
			{
				if(treeViewDatabase.SelectedNode == null)
				{
					return;
				}
				treeViewDatabase.DeleteNode(treeViewDatabase.SelectedNode);				
				return;
			}

			if(contextMenuItemOperations.SourceControl.Equals(listViewVolumeItemInfo))
			{
				foreach(ListViewItem i in this.listViewVolumeItemInfo.SelectedItems)
				{
					treeViewDatabase.DeleteNode((TreeNode)i.Tag);
					listViewVolumeItemInfo.Items.Remove(i);
				}
			}
		}

		/// <summary>
		/// Empties the file list and clears the tree selection before passing the found tree node
		/// to the tree view's SelectNode.
		/// </summary>
		private void listViewSearchResults_DoubleClick(object sender, System.EventArgs e)
		{
			if(listViewSearchResults.SelectedItems.Count == 0)
			{
				return;
			}
			ListViewItem item = listViewSearchResults.SelectedItems[0];
			if(item == null)
			{
				return;
			}
			this.listViewVolumeItemInfo.Items.Clear();
			this.treeViewDatabase.SelectedNode = null;
			if(item.Tag == null)
			{
				this.treeViewDatabase.SelectedNode = treeViewDatabase.TopNode;
			}
			this.treeViewDatabase.SelectNode((TreeNode)item.Tag);
		}

		private void textBoxSearchString_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Pressing Enter in the search box runs the search.
			if(e.KeyCode == Keys.Enter)
			{
				this.buttonStartSearch.PerformClick();
			}
		}

		private void menuItemOperationsShowInfo_Click(object sender, System.EventArgs e)
		{
			// A new info form is created on each click, and its change event feeds the same
			// dirty-marking handler as the tree.
			ItemInfoForm itemInfoForm = new ItemInfoForm();
			itemInfoForm.ItemDataChanged += new EventHandler(this.treeViewDatabase_XmlDocumentChanged);
			if(contextMenuItemOperations.SourceControl.Equals(treeViewDatabase))
			{
				if(treeViewDatabase.SelectedNode == null)
				{
					return;
				}
				itemInfoForm.Show(treeViewDatabase.SelectedNode);
				return;
			}

			// From the list, the info form gets the TreeNode stored in the row's Tag, so both
			// sources hand over a tree node.
			if(contextMenuItemOperations.SourceControl.Equals(listViewVolumeItemInfo) && listViewVolumeItemInfo.SelectedItems.Count > 0)
			{
					itemInfoForm.Show((TreeNode)listViewVolumeItemInfo.SelectedItems[0].Tag);
			}
		}

		/// <summary>
		/// Only a rename of the currently selected file node rebuilds the single-row list; other
		/// renames leave the list as it is.
		/// </summary>
		private void treeViewDatabase_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			if(treeViewDatabase.SelectedNode != e.Node)
			{
				return;
			}
			if(((XmlNode)e.Node.Tag).Name == "file")
			{
				listViewVolumeItemInfo.Items.Clear();
				listViewVolumeItemInfo.Items.Add(BuildFileListItem(e.Node));
			}
		}

		/// <summary>
		/// Rows in this list come from BuildFileListItem, so the XML is reached through the row's
		/// TreeNode Tag. Edit Label is turned off for file and directory rows; Delete keeps
		/// whatever state was set last.
		/// </summary>
		private void listViewVolumeItemInfo_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Right)
			{
				Point p = new Point(e.X, e.Y);
				ListViewItem item = listViewVolumeItemInfo.GetItemAt(e.X, e.Y);

				if(item == null)
				{
					return;
				}
				XmlNode xmlNode = (XmlNode)((TreeNode)item.Tag).Tag;

				if(xmlNode.Name == "directory" || xmlNode.Name == "file")
				{
					menuItemEditLabel.Enabled = false;
				}
				else
				{				
					menuItemEditLabel.Enabled = true;
				}
				
				contextMenuItemOperations.Show(listViewVolumeItemInfo, p);
			}
		}

		private void statusBar_SizeChanged(object sender, System.EventArgs e)
		{
		}

		private void listViewVolumeItemInfo_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
		{
			if(e.CancelEdit)
			{
				return;
			}

			ListViewItem node = null;
			node = listViewVolumeItemInfo.Items[e.Item];

			// A null label means the edit ended without a change; that case, an empty name and an
			// unchanged name are all cancelled, so the tree and XML are never updated for them.
			if(e.Label == null || e.Label.Length < 1 || e.Label == node.Text)
			{
				e.CancelEdit = true;
				return;
			}

			((TreeNode)node.Tag).Text = e.Label;
			// The new name is put on the tree node and then handed to SetNodeLabel together with
			// that node.
			treeViewDatabase.SetNodeLabel(e.Label, (TreeNode)node.Tag);	
			// Re-sorts with the column and direction currently in use, so the renamed row moves to
			// its place without resetting the user's sort.
			this.itemListSortManager.Sort(this.itemListSortManager.Column, this.itemListSortManager.SortOrder);
		}

		/// <summary>
		/// Same as the SAVE_AS toolbar button: it always asks for a path and reports failures in
		/// the save error box.
		/// </summary>
		private void menuFileSaveAsDB_Click(object sender, System.EventArgs e)
		{
			try
			{
				SaveActiveDatabase(true);
			}
			catch(Exception ex)
			{
				this.ShowSaveErrorMessage(ex);
			}
		}

		private void menuFileNewDB_Click(object sender, System.EventArgs e)
		{
			// Same as the NEW toolbar button; the returned document is not used here.
			this.InitNewDatabase(null);
		}
	}
}
