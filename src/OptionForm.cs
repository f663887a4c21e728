/*
 * Edits the program's settings: the constructor copies each RegistryUtil value into a control, and
 * btnOk_Click checks the two number boxes and writes all six values back. Cancel closes through
 * its DialogResult alone and never touches the RegistryUtil.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DbTool
{
	/// <summary>
	/// Options dialog over the settings the program reads. OK writes them to the RegistryUtil and
	/// closes with DialogResult.OK; Cancel changes nothing.
	/// </summary>
	public class OptionForm : Form
	{
		private CheckBox chkUseCreateDate;
		private CheckBox chkUseFileNameAsDesc;
		private CheckBox chkPromptForDelete;
		private CheckBox chkInteractive;
		private Label lblSqlTimeOut;
		private TextBox txtSqlTimeOut;
		private Label lblRetryAttempts;
		private TextBox txtRetryAttempts;
		private Button btnOk;
		private Button btnCancel;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The caller's settings object; OK writes to it directly, so there is nothing to read back
		/// from the form afterwards.
		/// </summary>
		private RegistryUtil Registry;

		public OptionForm(RegistryUtil RegistryObj)
		{
			InitializeComponent();
			Registry = RegistryObj;
			// Number settings are shown as text through ToString and parsed back on OK.
			this.chkUseCreateDate.Checked = Registry.UseCreateDate;
			this.chkUseFileNameAsDesc.Checked = Registry.UseFileNameAsDesc;
			this.chkPromptForDelete.Checked = Registry.PromptForDelete;
			this.chkInteractive.Checked = Registry.Interactive;
			this.txtSqlTimeOut.Text = Registry.SqlTimeOut.ToString();
			this.txtRetryAttempts.Text = Registry.RetryAttempts.ToString();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			// int.TryParse checks only the whole-number form, so values such as 0 or -5 are
			// written as typed.
			int sqlTimeOut;
			int retryAttempts;
			// Nothing is written unless both numbers parse, and the dialog stays open.
			if (!int.TryParse(this.txtSqlTimeOut.Text, out sqlTimeOut) || !int.TryParse(this.txtRetryAttempts.Text, out retryAttempts))
			{
				MessageBox.Show("The time-out and the retry attempts must be whole numbers.", "Invalid Option", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			Registry.UseCreateDate = this.chkUseCreateDate.Checked;
			Registry.UseFileNameAsDesc = this.chkUseFileNameAsDesc.Checked;
			Registry.PromptForDelete = this.chkPromptForDelete.Checked;
			Registry.Interactive = this.chkInteractive.Checked;
			Registry.SqlTimeOut = sqlTimeOut;
			Registry.RetryAttempts = retryAttempts;
			// btnOk has no DialogResult of its own; setting it here is what closes the modal form.
			this.DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.chkUseCreateDate = new CheckBox();
			this.chkUseFileNameAsDesc = new CheckBox();
			this.chkPromptForDelete = new CheckBox();
			this.chkInteractive = new CheckBox();
			this.lblSqlTimeOut = new Label();
			this.txtSqlTimeOut = new TextBox();
			this.lblRetryAttempts = new Label();
			this.txtRetryAttempts = new TextBox();
			this.btnOk = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			// 
			// chkUseCreateDate
			// 
			this.chkUseCreateDate.Location = new Point(8, 8);
			this.chkUseCreateDate.Name = "chkUseCreateDate";
			this.chkUseCreateDate.Size = new Size(280, 20);
			this.chkUseCreateDate.TabIndex = 0;
			this.chkUseCreateDate.Text = "Use the photo's creation date";
			// 
			// chkUseFileNameAsDesc
			// 
			this.chkUseFileNameAsDesc.Location = new Point(8, 32);
			this.chkUseFileNameAsDesc.Name = "chkUseFileNameAsDesc";
			this.chkUseFileNameAsDesc.Size = new Size(280, 20);
			this.chkUseFileNameAsDesc.TabIndex = 1;
			this.chkUseFileNameAsDesc.Text = "Use file name as title";
			// 
			// chkPromptForDelete
			// 
			this.chkPromptForDelete.Location = new Point(8, 56);
			this.chkPromptForDelete.Name = "chkPromptForDelete";
			this.chkPromptForDelete.Size = new Size(280, 20);
			this.chkPromptForDelete.TabIndex = 2;
			this.chkPromptForDelete.Text = "Ask before deleting uploaded files";
			// 
			// chkInteractive
			// 
			this.chkInteractive.Location = new Point(8, 80);
			this.chkInteractive.Name = "chkInteractive";
			this.chkInteractive.Size = new Size(280, 20);
			this.chkInteractive.TabIndex = 3;
			this.chkInteractive.Text = "Review each photo before the upload";
			// 
			// lblSqlTimeOut
			// 
			this.lblSqlTimeOut.Location = new Point(8, 108);
			this.lblSqlTimeOut.Name = "lblSqlTimeOut";
			this.lblSqlTimeOut.Size = new Size(200, 20);
			this.lblSqlTimeOut.TabIndex = 4;
			this.lblSqlTimeOut.Text = "SQL time-out (seconds):";
			this.lblSqlTimeOut.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// txtSqlTimeOut
			// 
			this.txtSqlTimeOut.Location = new Point(216, 108);
			this.txtSqlTimeOut.Name = "txtSqlTimeOut";
			this.txtSqlTimeOut.Size = new Size(72, 20);
			this.txtSqlTimeOut.TabIndex = 5;
			// 
			// lblRetryAttempts
			// 
			this.lblRetryAttempts.Location = new Point(8, 136);
			this.lblRetryAttempts.Name = "lblRetryAttempts";
			this.lblRetryAttempts.Size = new Size(200, 20);
			this.lblRetryAttempts.TabIndex = 6;
			this.lblRetryAttempts.Text = "Upload attempts per photo:";
			this.lblRetryAttempts.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// txtRetryAttempts
			// 
			this.txtRetryAttempts.Location = new Point(216, 136);
			this.txtRetryAttempts.Name = "txtRetryAttempts";
			this.txtRetryAttempts.Size = new Size(72, 20);
			this.txtRetryAttempts.TabIndex = 7;
			// 
			// btnOk
			// 
			this.btnOk.Location = new Point(132, 168);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new Size(75, 23);
			this.btnOk.TabIndex = 8;
			this.btnOk.Text = "&OK";
			this.btnOk.Click += new EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(213, 168);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 23);
			this.btnCancel.TabIndex = 9;
			this.btnCancel.Text = "&Cancel";
			// 
			// OptionForm
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(296, 200);
			this.Controls.AddRange(new Control[] {
				this.btnCancel,
				this.btnOk,
				this.txtRetryAttempts,
				this.lblRetryAttempts,
				this.txtSqlTimeOut,
				this.lblSqlTimeOut,
				this.chkInteractive,
				this.chkPromptForDelete,
				this.chkUseFileNameAsDesc,
				this.chkUseCreateDate});
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Options";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
