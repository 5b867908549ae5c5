/*
 * Lets the user pick a mounted volume and records its whole directory tree in the main window's
 * active database. Each time the dialog is shown, it lists every volume root with its label, and
 * choosing one copies the label into the editable name. Add builds a volume element, walks the
 * chosen root depth first with ScanDirectory and AppendItem, and appends the result to the active
 * database. If no database is open, it asks the main form to create one first. It then hands the
 * new element to the main form's tree in insert state and selects it. The dialog must be owned by
 * a MainForm.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using BrideTec.Win32API.Wrapper.FileIO;

namespace EzCDManager
{
	public class AddVolumeForm : System.Windows.Forms.Form
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;


		#region Interface Widgets
		private System.Windows.Forms.ListView			listViewVolumes;
		private System.Windows.Forms.ColumnHeader		columnVolumeRoot;
		private System.Windows.Forms.ColumnHeader		columnVolumeLabel;
		private System.Windows.Forms.Label				labelVolumeName;
		private System.Windows.Forms.TextBox			textBoxVolumeName;
		private System.Windows.Forms.Button				buttonAdd;
		private System.Windows.Forms.Button				buttonCancel;
		#endregion


		#region Construction / Destruction
		public AddVolumeForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}


		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion


		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listViewVolumes = new System.Windows.Forms.ListView();
			this.columnVolumeRoot = new System.Windows.Forms.ColumnHeader();
			this.columnVolumeLabel = new System.Windows.Forms.ColumnHeader();
			this.labelVolumeName = new System.Windows.Forms.Label();
			this.textBoxVolumeName = new System.Windows.Forms.TextBox();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listViewVolumes
			// 
			this.listViewVolumes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							  this.columnVolumeRoot,
																							  this.columnVolumeLabel});
			this.listViewVolumes.FullRowSelect = true;
			this.listViewVolumes.HideSelection = false;
			this.listViewVolumes.Location = new System.Drawing.Point(4, 4);
			this.listViewVolumes.MultiSelect = false;
			this.listViewVolumes.Name = "listViewVolumes";
			this.listViewVolumes.Size = new System.Drawing.Size(280, 140);
			this.listViewVolumes.TabIndex = 0;
			this.listViewVolumes.View = System.Windows.Forms.View.Details;
			this.listViewVolumes.SelectedIndexChanged += new System.EventHandler(this.listViewVolumes_SelectedIndexChanged);
			// 
			// columnVolumeRoot
			// 
			this.columnVolumeRoot.Text = "Volume";
			this.columnVolumeRoot.Width = 80;
			// 
			// columnVolumeLabel
			// 
			this.columnVolumeLabel.Text = "Label";
			this.columnVolumeLabel.Width = 180;
			// 
			// labelVolumeName
			// 
			this.labelVolumeName.Location = new System.Drawing.Point(4, 156);
			this.labelVolumeName.Name = "labelVolumeName";
			this.labelVolumeName.Size = new System.Drawing.Size(48, 20);
			this.labelVolumeName.TabIndex = 1;
			this.labelVolumeName.Text = "Name:";
			// 
			// textBoxVolumeName
			// 
			this.textBoxVolumeName.Location = new System.Drawing.Point(56, 152);
			this.textBoxVolumeName.Name = "textBoxVolumeName";
			this.textBoxVolumeName.Size = new System.Drawing.Size(228, 20);
			this.textBoxVolumeName.TabIndex = 2;
			this.textBoxVolumeName.Text = "";
			// 
			// buttonAdd
			// 
			this.buttonAdd.Location = new System.Drawing.Point(4, 184);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.TabIndex = 3;
			this.buttonAdd.Text = "Add";
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(88, 184);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "Cancel";
			// 
			// AddVolumeForm
			// 
			this.AcceptButton = this.buttonAdd;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(288, 214);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.listViewVolumes,
																		  this.labelVolumeName,
																		  this.textBoxVolumeName,
																		  this.buttonAdd,
																		  this.buttonCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "AddVolumeForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Volume";
			this.VisibleChanged += new System.EventHandler(this.AddVolumeForm_VisibleChanged);
			this.ResumeLayout(false);

		}


		/// <summary>
		/// VisibleChanged fires both when the dialog is shown and when it is hidden, so the hide
		/// case returns at once and keeps the list as it was.
		/// </summary>
		private void AddVolumeForm_VisibleChanged(object sender, System.EventArgs e)
		{
			if (!Visible)
			{
				return;
			}

			//
			// The volumes are listed anew each time the dialog is shown
			listViewVolumes.Items.Clear();
			foreach(string rootPath in VolumeInfo.ListVolumeRootPathStrings())
			{
				ListViewItem item = new ListViewItem(rootPath);
				item.SubItems.Add(VolumeInfo.GetVolumeLabel(rootPath));
				listViewVolumes.Items.Add(item);
			}
			if (listViewVolumes.Items.Count > 0)
			{
				// Selecting the first row raises SelectedIndexChanged, which puts that volume's
				// label into the name box, so Add works without any further input.
				listViewVolumes.Items[0].Selected = true;
			}
		}


		private void listViewVolumes_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (listViewVolumes.SelectedItems.Count > 0)
			{
				// SubItems[1] is the label column added when the list is filled. When the
				// selection is cleared, Count is 0 and the name box keeps its last text.
				textBoxVolumeName.Text = listViewVolumes.SelectedItems[0].SubItems[1].Text;
			}
		}


		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			string name = textBoxVolumeName.Text.Trim();
			// A blank or all-space name, or no selected volume, leaves the dialog open and adds
			// nothing.
			if (listViewVolumes.SelectedItems.Count == 0 || name.Length == 0)
			{
				return;
			}

			// The cast throws if the owner is not a MainForm.
			MainForm mainForm = (MainForm) Owner;
			XmlDocument database = mainForm.GetActiveDatabase();
			if (database == null)
			{
				database = mainForm.InitNewDatabase(null);
			}
			// This second check covers the case where InitNewDatabase also returns null; then
			// nothing is added and the dialog stays open.
			if (database == null)
			{
				return;
			}

			XmlElement volume = database.CreateElement("volume");
			volume.SetAttribute("id", name);
			// ToFileTime gives a long count of 100-nanosecond ticks in UTC, stored as decimal
			// text. AppendItem stores last_write_time the same way.
			volume.SetAttribute("scan_time", DateTime.Now.ToFileTime().ToString());
			volume.SetAttribute("is_borrowed", "False");
			volume.SetAttribute("borrowed_to", "");
			volume.SetAttribute("notes", "");
			// The selected row's first column is the root path. The returned size is the byte
			// total of every file below that root; for example, a 5-byte file at the root plus a
			// 3000-byte file in a subdirectory gives 3005.
			long size = ScanDirectory(new DirectoryInfo(listViewVolumes.SelectedItems[0].Text), volume);
			volume.SetAttribute("size", size.ToString());
			// The indexer returns the first child element named "database", and the volume becomes
			// its last child.
			database.DocumentElement["database"].AppendChild(volume);

			//
			// In insert state the tree adds only the new volume and raises XmlDocumentChanged
			mainForm.treeViewDatabase.XmlInsertionNode = volume;
			mainForm.LoadVolumeDatabase(database, null, true);
			mainForm.SelectTreeNode(volume);

			// Setting DialogResult closes the modal dialog and returns OK to the caller.
			DialogResult = DialogResult.OK;
		}


		/// <summary>
		/// Adds the directories and files below the directory to the element, all the way down,
		/// and returns the total size of the files.
		/// </summary>
		private long ScanDirectory(DirectoryInfo directory, XmlElement element)
		{
			long size = 0;
			// Subdirectories are added before files, so in each element the directory children
			// precede the file children.
			foreach(DirectoryInfo subDirectory in directory.GetDirectories())
			{
				XmlElement child = AppendItem(element, "directory", subDirectory.Name, subDirectory.LastWriteTime);
				long directorySize = ScanDirectory(subDirectory, child);
				// A directory's size is only known after its recursive scan, so the attribute is
				// set afterwards. An empty directory gets "0".
				child.SetAttribute("size", directorySize.ToString());
				size += directorySize;
			}
			foreach(FileInfo file in directory.GetFiles())
			{
				XmlElement child = AppendItem(element, "file", file.Name, file.LastWriteTime);
				child.SetAttribute("size", file.Length.ToString());
				size += file.Length;
			}

			return size;
		}


		/// <summary>
		/// Creates an element whose name is the item type ("directory" or "file"), with id,
		/// last_write_time and empty notes. It appends the element as the parent's last child and
		/// returns it so the caller can add the size. Using the parent's OwnerDocument keeps the
		/// new element in the same document.
		/// </summary>
		private XmlElement AppendItem(XmlElement parent, string type, string name, DateTime lastWriteTime)
		{
			XmlElement item = parent.OwnerDocument.CreateElement(type);
			item.SetAttribute("id", name);
			item.SetAttribute("last_write_time", lastWriteTime.ToFileTime().ToString());
			item.SetAttribute("notes", "");
			parent.AppendChild(item);

			return item;
		}
	}
}
