/*
 * Shows and edits the properties of one catalog item, which is an XmlNode stored in a TreeNode's
 * Tag. Show(TreeNode) fills the fields from the element's attributes. It also computes a recursive
 * size, a count of contained items and a backslash path built from the element's ancestors. Edits
 * to the name, notes or borrowed fields set DataChanged and enable Apply. ApplyChanges writes
 * those values back into the XML and raises ItemDataChanged. Show must run before any button is
 * used, because XmlItem reads the tree node that Show stores.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Xml;

namespace EzCDManager
{
	public class ItemInfoForm : System.Windows.Forms.Form
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;


		#region Interface Widgets
		private System.Windows.Forms.TabControl			tabControl1;
		private System.Windows.Forms.TabPage			tabPageGeneral;
		private System.Windows.Forms.Button				buttonApply;
		private System.Windows.Forms.Button				buttonCancel;
		private System.Windows.Forms.Button				buttonOK;
		private System.Windows.Forms.TextBox			textBoxItemName;
		private System.Windows.Forms.GroupBox			groupBox1;
		private System.Windows.Forms.PictureBox			pictureBoxTypeIcon;
		private System.Windows.Forms.ImageList			imageListTypeIcon;
		private System.Windows.Forms.Label				labelType;
		private System.Windows.Forms.Label				labelSize;
		private System.Windows.Forms.Label				labelContent;
		private System.Windows.Forms.GroupBox			groupBox2;
		private System.Windows.Forms.Label				labelLocation;
		private System.Windows.Forms.Label				labelTime;
		private System.Windows.Forms.TabPage			tabPageAdvanced;
		private System.Windows.Forms.GroupBox			groupBox4;
		private System.Windows.Forms.CheckBox			checkBoxBorrowed;
		private System.Windows.Forms.TextBox			textBoxBorrowedTo;
		private System.Windows.Forms.GroupBox			groupBox3;
		private System.Windows.Forms.TextBox			textBoxLocation;
		private System.Windows.Forms.TextBox			textBoxTime;
		private System.Windows.Forms.TextBox			textBoxContent;
		private System.Windows.Forms.TextBox			textBoxSize;
		private System.Windows.Forms.TextBox			textBoxType;
		private System.Windows.Forms.RichTextBox		richTextBoxNotes;
		#endregion


		#region Data Members
		/// <summary>
		/// Backing delegate for ItemDataChanged. The add and remove accessors are synchronized on
		/// the form instance.
		/// </summary>
		private EventHandler							eventItemDataChanged;
		private TreeNode								itemTreeNode;
		/// <summary>
		/// Set by every edit handler and cleared at the end of Show. OK writes changes back only
		/// while it is true.
		/// </summary>
		private bool									dataChanged;
		#endregion


		public event EventHandler ItemDataChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				eventItemDataChanged += value;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				eventItemDataChanged -= value;
			}
		}

		#region Properties
		private bool DataChanged
		{
			get
			{
				return this.dataChanged;
			}

			set
			{
				this.dataChanged = value;
			}
		}


		private TreeNode TreeItem
		{
			get
			{
				return this.itemTreeNode;
			}

			set
			{
				this.itemTreeNode = value;
			}
		}


		/// <summary>
		/// Casts the stored tree node's Tag on every read, so TreeItem must already be set.
		/// </summary>
		private XmlNode XmlItem
		{
			get
			{
				return (XmlNode) this.itemTreeNode.Tag;
			}
		}
		#endregion


		#region Construction / Destruction
		public ItemInfoForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// CheckedChanged also fires when Show assigns Checked in code. That keeps the
			// borrowed-to box enabled or disabled to match the stored value, not only after a
			// click.
			this.checkBoxBorrowed.CheckedChanged += new EventHandler(checkBoxBorrowed_CheckedChanged);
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ItemInfoForm));
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPageGeneral = new System.Windows.Forms.TabPage();
			this.textBoxTime = new System.Windows.Forms.TextBox();
			this.textBoxContent = new System.Windows.Forms.TextBox();
			this.textBoxLocation = new System.Windows.Forms.TextBox();
			this.textBoxSize = new System.Windows.Forms.TextBox();
			this.textBoxType = new System.Windows.Forms.TextBox();
			this.labelTime = new System.Windows.Forms.Label();
			this.labelLocation = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.labelContent = new System.Windows.Forms.Label();
			this.labelSize = new System.Windows.Forms.Label();
			this.labelType = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.textBoxItemName = new System.Windows.Forms.TextBox();
			this.pictureBoxTypeIcon = new System.Windows.Forms.PictureBox();
			this.tabPageAdvanced = new System.Windows.Forms.TabPage();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.textBoxBorrowedTo = new System.Windows.Forms.TextBox();
			this.checkBoxBorrowed = new System.Windows.Forms.CheckBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.richTextBoxNotes = new System.Windows.Forms.RichTextBox();
			this.buttonApply = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.imageListTypeIcon = new System.Windows.Forms.ImageList(this.components);
			this.tabControl1.SuspendLayout();
			this.tabPageGeneral.SuspendLayout();
			this.tabPageAdvanced.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.tabPageGeneral,
																					  this.tabPageAdvanced});
			this.tabControl1.ItemSize = new System.Drawing.Size(49, 18);
			this.tabControl1.Location = new System.Drawing.Point(4, 4);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(288, 216);
			this.tabControl1.TabIndex = 0;
			// 
			// tabPageGeneral
			// 
			this.tabPageGeneral.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.textBoxTime,
																						 this.textBoxContent,
																						 this.textBoxLocation,
																						 this.textBoxSize,
																						 this.textBoxType,
																						 this.labelTime,
																						 this.labelLocation,
																						 this.groupBox2,
																						 this.labelContent,
																						 this.labelSize,
																						 this.labelType,
																						 this.groupBox1,
																						 this.textBoxItemName,
																						 this.pictureBoxTypeIcon});
			this.tabPageGeneral.Location = new System.Drawing.Point(4, 22);
			this.tabPageGeneral.Name = "tabPageGeneral";
			this.tabPageGeneral.Size = new System.Drawing.Size(280, 190);
			this.tabPageGeneral.TabIndex = 0;
			this.tabPageGeneral.Text = "General";
			// 
			// textBoxTime
			// 
			this.textBoxTime.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxTime.Cursor = System.Windows.Forms.Cursors.Default;
			this.textBoxTime.Location = new System.Drawing.Point(76, 164);
			this.textBoxTime.Name = "textBoxTime";
			this.textBoxTime.ReadOnly = true;
			this.textBoxTime.Size = new System.Drawing.Size(200, 13);
			this.textBoxTime.TabIndex = 14;
			this.textBoxTime.Text = "Text";
			this.textBoxTime.WordWrap = false;
			// 
			// textBoxContent
			// 
			this.textBoxContent.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxContent.Cursor = System.Windows.Forms.Cursors.Default;
			this.textBoxContent.Location = new System.Drawing.Point(76, 124);
			this.textBoxContent.Name = "textBoxContent";
			this.textBoxContent.ReadOnly = true;
			this.textBoxContent.Size = new System.Drawing.Size(200, 13);
			this.textBoxContent.TabIndex = 13;
			this.textBoxContent.Text = "Text";
			this.textBoxContent.WordWrap = false;
			// 
			// textBoxLocation
			// 
			this.textBoxLocation.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxLocation.Cursor = System.Windows.Forms.Cursors.Default;
			this.textBoxLocation.Location = new System.Drawing.Point(76, 100);
			this.textBoxLocation.Name = "textBoxLocation";
			this.textBoxLocation.ReadOnly = true;
			this.textBoxLocation.Size = new System.Drawing.Size(200, 13);
			this.textBoxLocation.TabIndex = 12;
			this.textBoxLocation.Text = "Text";
			this.textBoxLocation.WordWrap = false;
			// 
			// textBoxSize
			// 
			this.textBoxSize.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxSize.Cursor = System.Windows.Forms.Cursors.Default;
			this.textBoxSize.Location = new System.Drawing.Point(76, 76);
			this.textBoxSize.Name = "textBoxSize";
			this.textBoxSize.ReadOnly = true;
			this.textBoxSize.Size = new System.Drawing.Size(200, 13);
			this.textBoxSize.TabIndex = 11;
			this.textBoxSize.Text = "Text";
			this.textBoxSize.WordWrap = false;
			// 
			// textBoxType
			// 
			this.textBoxType.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxType.Cursor = System.Windows.Forms.Cursors.Default;
			this.textBoxType.Location = new System.Drawing.Point(76, 52);
			this.textBoxType.Name = "textBoxType";
			this.textBoxType.ReadOnly = true;
			this.textBoxType.Size = new System.Drawing.Size(200, 13);
			this.textBoxType.TabIndex = 10;
			this.textBoxType.Text = "Text";
			this.textBoxType.WordWrap = false;
			// 
			// labelTime
			// 
			this.labelTime.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelTime.Location = new System.Drawing.Point(4, 164);
			this.labelTime.Name = "labelTime";
			this.labelTime.Size = new System.Drawing.Size(72, 24);
			this.labelTime.TabIndex = 9;
			this.labelTime.Text = "Time:";
			// 
			// labelLocation
			// 
			this.labelLocation.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelLocation.Location = new System.Drawing.Point(4, 100);
			this.labelLocation.Name = "labelLocation";
			this.labelLocation.Size = new System.Drawing.Size(72, 24);
			this.labelLocation.TabIndex = 7;
			this.labelLocation.Text = "Location:";
			// 
			// groupBox2
			// 
			this.groupBox2.Location = new System.Drawing.Point(4, 148);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(272, 8);
			this.groupBox2.TabIndex = 6;
			this.groupBox2.TabStop = false;
			// 
			// labelContent
			// 
			this.labelContent.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelContent.Location = new System.Drawing.Point(4, 124);
			this.labelContent.Name = "labelContent";
			this.labelContent.Size = new System.Drawing.Size(72, 24);
			this.labelContent.TabIndex = 5;
			this.labelContent.Text = "Content:";
			// 
			// labelSize
			// 
			this.labelSize.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelSize.Location = new System.Drawing.Point(4, 76);
			this.labelSize.Name = "labelSize";
			this.labelSize.Size = new System.Drawing.Size(72, 24);
			this.labelSize.TabIndex = 4;
			this.labelSize.Text = "Size:";
			// 
			// labelType
			// 
			this.labelType.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelType.Location = new System.Drawing.Point(4, 52);
			this.labelType.Name = "labelType";
			this.labelType.Size = new System.Drawing.Size(72, 24);
			this.labelType.TabIndex = 3;
			this.labelType.Text = "Type:";
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new System.Drawing.Point(4, 36);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(272, 8);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			// 
			// textBoxItemName
			// 
			this.textBoxItemName.Location = new System.Drawing.Point(36, 12);
			this.textBoxItemName.Name = "textBoxItemName";
			this.textBoxItemName.Size = new System.Drawing.Size(240, 20);
			this.textBoxItemName.TabIndex = 1;
			this.textBoxItemName.Text = "";
			this.textBoxItemName.TextChanged += new System.EventHandler(this.form_ItemDataChanged);
			// 
			// pictureBoxTypeIcon
			// 
			this.pictureBoxTypeIcon.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.pictureBoxTypeIcon.Location = new System.Drawing.Point(8, 12);
			this.pictureBoxTypeIcon.Name = "pictureBoxTypeIcon";
			this.pictureBoxTypeIcon.Size = new System.Drawing.Size(20, 20);
			this.pictureBoxTypeIcon.TabIndex = 0;
			this.pictureBoxTypeIcon.TabStop = false;
			// 
			// tabPageAdvanced
			// 
			this.tabPageAdvanced.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.groupBox3,
																						  this.textBoxBorrowedTo,
																						  this.checkBoxBorrowed,
																						  this.groupBox4});
			this.tabPageAdvanced.Location = new System.Drawing.Point(4, 22);
			this.tabPageAdvanced.Name = "tabPageAdvanced";
			this.tabPageAdvanced.Size = new System.Drawing.Size(280, 190);
			this.tabPageAdvanced.TabIndex = 1;
			this.tabPageAdvanced.Text = "Advanced";
			// 
			// groupBox3
			// 
			this.groupBox3.Location = new System.Drawing.Point(4, 124);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(272, 8);
			this.groupBox3.TabIndex = 16;
			this.groupBox3.TabStop = false;
			// 
			// textBoxBorrowedTo
			// 
			this.textBoxBorrowedTo.Enabled = false;
			this.textBoxBorrowedTo.Location = new System.Drawing.Point(4, 164);
			this.textBoxBorrowedTo.MaxLength = 150;
			this.textBoxBorrowedTo.Name = "textBoxBorrowedTo";
			this.textBoxBorrowedTo.Size = new System.Drawing.Size(272, 20);
			this.textBoxBorrowedTo.TabIndex = 15;
			this.textBoxBorrowedTo.Text = "";
			this.textBoxBorrowedTo.TextChanged += new System.EventHandler(this.form_ItemDataChanged);
			// 
			// checkBoxBorrowed
			// 
			this.checkBoxBorrowed.Enabled = false;
			this.checkBoxBorrowed.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.checkBoxBorrowed.Location = new System.Drawing.Point(4, 140);
			this.checkBoxBorrowed.Name = "checkBoxBorrowed";
			this.checkBoxBorrowed.Size = new System.Drawing.Size(272, 24);
			this.checkBoxBorrowed.TabIndex = 14;
			this.checkBoxBorrowed.Text = "Borrowed to";
			this.checkBoxBorrowed.Click += new System.EventHandler(this.checkBoxBorrowed_Click);
			this.checkBoxBorrowed.CheckedChanged += new System.EventHandler(this.form_ItemDataChanged);
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.richTextBoxNotes});
			this.groupBox4.Location = new System.Drawing.Point(4, 4);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(272, 112);
			this.groupBox4.TabIndex = 13;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Notes";
			// 
			// richTextBoxNotes
			// 
			this.richTextBoxNotes.Location = new System.Drawing.Point(8, 20);
			this.richTextBoxNotes.MaxLength = 255;
			this.richTextBoxNotes.Name = "richTextBoxNotes";
			this.richTextBoxNotes.Size = new System.Drawing.Size(256, 84);
			this.richTextBoxNotes.TabIndex = 12;
			this.richTextBoxNotes.Text = "";
			this.richTextBoxNotes.TextChanged += new System.EventHandler(this.form_ItemDataChanged);
			// 
			// buttonApply
			// 
			this.buttonApply.Enabled = false;
			this.buttonApply.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonApply.Location = new System.Drawing.Point(216, 228);
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.TabIndex = 1;
			this.buttonApply.Text = "Apply";
			this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonCancel.Location = new System.Drawing.Point(88, 228);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonOK.Location = new System.Drawing.Point(4, 228);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// imageListTypeIcon
			// 
			this.imageListTypeIcon.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageListTypeIcon.ImageSize = new System.Drawing.Size(20, 20);
			this.imageListTypeIcon.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTypeIcon.ImageStream")));
			this.imageListTypeIcon.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// ItemInfoForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(294, 258);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.buttonCancel,
																		  this.buttonApply,
																		  this.tabControl1,
																		  this.buttonOK});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ItemInfoForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Information for";
			this.tabControl1.ResumeLayout(false);
			this.tabPageGeneral.ResumeLayout(false);
			this.tabPageAdvanced.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.ResumeLayout(false);

		}


		/// <summary>
		/// Binds the form to treeItem and fills every field from its XML element. The element name
		/// selects the icon, the time label and the time attribute. A null treeItem, or a node
		/// whose Tag is null, leaves the form hidden.
		/// </summary>
		public void Show(TreeNode treeItem)
		{
			//
			// The tree item cannot be null
			if (treeItem == null)
			{
				return;
			}
			
			
			TreeItem = treeItem;
			if (XmlItem == null)
			{
				return;
			}

			long creationTime = 0;
			StringBuilder title = new StringBuilder("Information for ");
			// Icon indexes 0 to 3 follow database, volume, directory and any other element name.
			// Any name not matched here is handled as a file.
			if (XmlItem.Name == "database")
			{
				pictureBoxTypeIcon.Image = imageListTypeIcon.Images[0];
				textBoxLocation.Text = "\\";
				labelTime.Text = "Created:";
				creationTime = long.Parse(XmlItem.Attributes["creation_time"].Value);
			}
			else if (XmlItem.Name == "volume")
			{
				pictureBoxTypeIcon.Image = imageListTypeIcon.Images[1];
				labelTime.Text = "Scanned:";
				creationTime = long.Parse(XmlItem.Attributes["scan_time"].Value);

				//
				// Get the extra volume stuff
				checkBoxBorrowed.Enabled = true;
				// Setting Checked fires form_ItemDataChanged, just as the text assignments below
				// fire TextChanged. This is why DataChanged is reset at the end.
				checkBoxBorrowed.Checked = bool.Parse(XmlItem.Attributes["is_borrowed"].Value);
				textBoxBorrowedTo.Text = XmlItem.Attributes["borrowed_to"].Value;
			}
			else if (XmlItem.Name == "directory")
			{
				pictureBoxTypeIcon.Image = imageListTypeIcon.Images[2];
				textBoxItemName.ReadOnly = true;
			}
			else
			{
				pictureBoxTypeIcon.Image = imageListTypeIcon.Images[3];
				labelContent.Text = "";
				textBoxContent.Text = "";
				textBoxItemName.ReadOnly = true;
			}
			

			textBoxItemName.Text = XmlItem.Attributes["id"].Value;
			title.Append(textBoxItemName.Text);

			this.Text = title.ToString();
			textBoxType.Text = BrideTec.Text.CaseConverter.FlipCase(XmlItem.Name,BrideTec.Text.CaseConverter.CaseType.CASE_CAPS_TITLE);
			if (XmlItem.Name != "database")
			{
				textBoxLocation.Text = BuildLocationString(XmlItem);
			}


			//
			// If the item is not a root item, then we use the
			// last write time as the creation time
			if (XmlItem.Name != "volume" && XmlItem.Name != "database")
			{
				// Replaces the time label and value for directories and files, whatever the branch
				// above chose.
				labelTime.Text = "Changed:";
				creationTime = long.Parse(XmlItem.Attributes["last_write_time"].Value);
			}
			// The value is read as a Windows file time and converted to local time. The fixed
			// en-US culture keeps the abbreviated day and month names in English, shown with a
			// four-digit year and a 24-hour clock.
			textBoxTime.Text = String.Format(new System.Globalization.CultureInfo("en-US"),
											 "{0:ddd}, {0:MMM} {0:dd}, {0:yyyy} {0:HH:mm:ss}",
											 DateTime.FromFileTime(creationTime));


			//
			// Calculate the size
			textBoxSize.Text = BrideTec.Text.SpecializedStringBuilder.BuildFileSizeString(CalculateSize(XmlItem));


			//
			// Content Info
			if (XmlItem.Name != "file")
			{
				long vols = 0, dirs = 0, files = 0;
				// skipNode true leaves the item itself out of its own counts. For example, a
				// volume holding 2 directories and 3 files gives "0 Volumes, 2 Directories, 3
				// Files".
				CalculateContentCount(XmlItem, ref vols, ref dirs, ref files, true);
				textBoxContent.Text = BuildContentString(vols, dirs, files);
			}

			richTextBoxNotes.Text = XmlItem.Attributes["notes"].Value;

			// Filling the controls above fires their change handlers; only later edits count.
			DataChanged = false;
			buttonApply.Enabled = false;
			base.Show();
		}


		/// <summary>
		/// Uses the singular noun only when a count is exactly 1. Zero and larger counts take the
		/// plural, so (1, 0, 2) gives "1 Volume, 0 Directories, 2 Files".
		/// </summary>
		private string BuildContentString(long vols, long dirs, long files)
		{
			StringBuilder text = new StringBuilder();
			text.Append(vols.ToString());
			if (vols > 1 || vols == 0)
			{
				text.Append(" Volumes, ");
			}
			else
			{
				text.Append(" Volume, ");
			}

			text.Append(dirs.ToString());
			if (dirs > 1 || dirs == 0)
			{
				text.Append(" Directories, ");
			}
			else
			{
				text.Append(" Directory, ");
			}

			text.Append(files.ToString());
			if (files > 1 || files == 0)
			{
				text.Append(" Files");
			}
			else
			{
				text.Append(" File");
			}

			return text.ToString();
		}


		/// <summary>
		/// Walks the subtree depth first and adds one to a counter for each element named volume,
		/// directory or file. Nodes with any other name add nothing, but their children are still
		/// visited.
		/// </summary>
		private void CalculateContentCount(XmlNode node, ref long vols, ref long dirs, ref long files, bool skipNode)
		{
			if (skipNode == false)
			{
				if (node.Name == "volume")
				{
					vols++;
				}
				else if (node.Name == "directory")
				{
					dirs++;
				}
				else if (node.Name == "file")
				{
					files++;
				}
			}

			if (node.HasChildNodes)
			{
				foreach(XmlNode childNode in node.ChildNodes)
				{
					CalculateContentCount(childNode, ref vols, ref dirs, ref files, false);
				}
			}
		}


		/// <summary>
		/// Only nodes without children contribute, through their own size attribute. A node with
		/// children returns the sum of its children and ignores its own size. For example, a
		/// directory holding files of 100 and 250 gives 350.
		/// </summary>
		private long CalculateSize(XmlNode node)
		{
			long rtnVal = 0;
			if (node.HasChildNodes == false)
			{
				rtnVal = long.Parse(node.Attributes["size"].Value);
			}
			else
			{
				foreach(XmlNode childNode in node.ChildNodes)
				{
					rtnVal += CalculateSize(childNode);
				}
			}

			return rtnVal;
		}


		/// <summary>
		/// Climbs from the parent upward and prepends each ancestor's id followed by a backslash,
		/// stopping at the ezcdmanager element. A final backslash is then added at the front. For
		/// example, a file in directory Rock, in volume CD1, in database Music gives
		/// "\Music\CD1\Rock\". The item's own name is not included.
		/// </summary>
		private string BuildLocationString(XmlNode node)
		{
			StringBuilder text = new StringBuilder();
			XmlNode childNode = node.ParentNode;


			//
			// Insert the values into the location
			while(childNode != null)
			{
				//
				// Update the string
				if (childNode.Name == "ezcdmanager")
				{
					break;
				}
				else
				{
					text.Insert(0,"\\");
					text.Insert(0,childNode.Attributes["id"].Value);
				}
			
			
				childNode = childNode.ParentNode;
			}
			text.Insert(0,"\\");

			return text.ToString();
		}


		/// <summary>
		/// Volumes also save their borrowed state. Only databases and volumes save the name, and
		/// the tree text is updated to match. Notes are saved for every kind of item.
		/// </summary>
		private void ApplyChanges()
		{
			if (XmlItem.Name == "volume")
			{
				XmlItem.Attributes["is_borrowed"].Value = checkBoxBorrowed.Checked.ToString();
				XmlItem.Attributes["borrowed_to"].Value = textBoxBorrowedTo.Text;
			}

			// Update Volume or Database id
			if (XmlItem.Name == "database" || XmlItem.Name == "volume")
			{
				TreeItem.Text = textBoxItemName.Text;
				XmlItem.Attributes["id"].Value = textBoxItemName.Text;
			}

			
			XmlItem.Attributes["notes"].Value = richTextBoxNotes.Text;
			
			//
			// Send the event
			eventItemDataChanged(this, new EventArgs());
		}


		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// With no edits since Show, OK closes without touching the XML or raising the event.
			if (DataChanged)
			{
				ApplyChanges();
			}

			Close();
		}


		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}


		private void buttonApply_Click(object sender, System.EventArgs e)
		{
			// Apply disables itself until the next edit.
			ApplyChanges();
			((Button) sender).Enabled = false;
		}


		/// <summary>
		/// Shared TextChanged and CheckedChanged handler for every editable control.
		/// </summary>
		private void form_ItemDataChanged(object sender, System.EventArgs e)
		{
			DataChanged = true;
			this.buttonApply.Enabled = true;
		}


		private void checkBoxBorrowed_CheckedChanged(object sender, System.EventArgs e)
		{
			OnBorrowedChanged();
		}


		/// <summary>
		/// Click and CheckedChanged both route here, so the enabled state follows the check box
		/// either way.
		/// </summary>
		private void checkBoxBorrowed_Click(object sender, System.EventArgs e)
		{
			OnBorrowedChanged();
		}


		private void OnBorrowedChanged()
		{
			textBoxBorrowedTo.Enabled = checkBoxBorrowed.Checked;
		}
	}
}
