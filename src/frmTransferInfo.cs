/*
 * Builds a small fixed tool window titled "Please wait", centered on screen and kept off the
 * taskbar, whose only control is a borderless read-only multiline text box exposed as the public
 * txtInfoBox field.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DbTool
{
	/// <summary>
	/// Modeless status window. The caller writes the current step into txtInfoBox and calls
	/// Refresh while the lists load.
	/// </summary>
	public class frmTransferInfo : Form
	{
		public TextBox txtInfoBox;
		private System.ComponentModel.Container components = null;

		public frmTransferInfo()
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
			this.txtInfoBox = new TextBox();
			this.SuspendLayout();
			// 
			// txtInfoBox
			// 
			this.txtInfoBox.BorderStyle = BorderStyle.None;
			this.txtInfoBox.Location = new Point(8, 8);
			this.txtInfoBox.Multiline = true;
			this.txtInfoBox.Name = "txtInfoBox";
			this.txtInfoBox.ReadOnly = true;
			this.txtInfoBox.Size = new Size(312, 40);
			this.txtInfoBox.TabIndex = 0;
			this.txtInfoBox.TabStop = false;
			// 
			// frmTransferInfo
			// 
			this.AutoScaleBaseSize = new Size(5, 13);
			this.ClientSize = new Size(328, 56);
			this.ControlBox = false;
			this.Controls.Add(this.txtInfoBox);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "frmTransferInfo";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Please wait";
			this.ResumeLayout(false);
		}
	}
}
