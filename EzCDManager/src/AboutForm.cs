/*
 * Shows a small fixed-size About dialog whose label takes its text from the owner window's trimmed
 * title when the form loads. The single OK button is both the accept and the cancel button, so
 * Enter, Escape and a click all close it with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EzCDManager
{
	public class AboutForm : System.Windows.Forms.Form
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;


		#region Interface Widgets
		private System.Windows.Forms.Label				labelProduct;
		private System.Windows.Forms.Button				buttonOK;
		#endregion


		#region Construction / Destruction
		public AboutForm()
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
			this.labelProduct = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelProduct
			// 
			this.labelProduct.Location = new System.Drawing.Point(8, 12);
			this.labelProduct.Name = "labelProduct";
			this.labelProduct.Size = new System.Drawing.Size(232, 24);
			this.labelProduct.TabIndex = 1;
			this.labelProduct.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(86, 48);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "OK";
			// 
			// AboutForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonOK;
			this.ClientSize = new System.Drawing.Size(248, 80);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.labelProduct,
																		  this.buttonOK});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "AboutForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About";
			this.Load += new System.EventHandler(this.AboutForm_Load);
			this.ResumeLayout(false);

		}


		/// <summary>
		/// Reads Owner.Text, so the dialog must be shown with an owner set, as in
		/// ShowDialog(owner). Load runs before the dialog first appears, so the label is filled
		/// before the user sees it.
		/// </summary>
		private void AboutForm_Load(object sender, System.EventArgs e)
		{
			//
			// The main window's title holds the program's name and version
			labelProduct.Text = Owner.Text.Trim();
		}
	}
}
