/*
 * Shows one fixed message in a small tool window with no control box, so it offers no close button
 * and closing it is left to the code that shows it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DbTool
{
	/// <summary>
	/// Modeless status window shown while the photos' information is read before the upload.
	/// </summary>
	public class UploadInfo : Form
	{
		private Label lblInfo;
		private System.ComponentModel.Container components = null;

		public UploadInfo()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.lblInfo = new Label();
			this.SuspendLayout();
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new Point(8, 8);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new Size(312, 40);
			this.lblInfo.TabIndex = 0;
			this.lblInfo.Text = "Reading the photos' information, please wait...";
			this.lblInfo.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// UploadInfo
			// 
			this.AutoScaleBaseSize = new Size(5, 13);
			this.ClientSize = new Size(328, 56);
			this.ControlBox = false;
			this.Controls.Add(this.lblInfo);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "UploadInfo";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Preparing Upload";
			this.ResumeLayout(false);
		}
	}
}
