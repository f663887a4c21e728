/*
 * The constructor fills the fields from the RegistryUtil, the Shown handler may press Log In by
 * itself, and btnLogin_Click signs in when the Upload Tool is chosen, saves the fields back to the
 * RegistryUtil and closes with OK. SignIn builds a SQL Server connection string from the four text
 * boxes, looks the user up in the Users table and builds the DataStorage that Program hands to
 * frmUploadTool.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DbTool
{
	/// <summary>
	/// The sign-in window. Signing in for the Upload Tool checks the login on the database and
	/// fills Storage; Update Info needs no database.
	/// </summary>
	public class frmLogin : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblServer;
		private System.Windows.Forms.TextBox txtServer;
		private System.Windows.Forms.Label lblDatabase;
		private System.Windows.Forms.TextBox txtDatabase;
		private System.Windows.Forms.Label lblUserName;
		private System.Windows.Forms.TextBox txtUserName;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.CheckBox chkRememberPassword;
		private System.Windows.Forms.CheckBox chkLoginAutomatically;
		private System.Windows.Forms.GroupBox grpApplication;
		private System.Windows.Forms.RadioButton rdoUploadTool;
		private System.Windows.Forms.RadioButton rdoUpdateInfo;
		private System.Windows.Forms.Button btnLogin;
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Null until SignIn succeeds; with Update Info chosen it stays null, and Program reads it
		/// only for the Upload Tool.
		/// </summary>
		public DataStorage Storage = null;
		public RegistryUtil Registry = null;
		private string sRegistryPath;
		/// <summary>
		/// Read only in frmLogin_Shown; Program passes true just for its first window, so a return
		/// through Retry waits for a manual log in.
		/// </summary>
		private bool bAutoLogin;

		/// <summary>
		/// With bAutoLoginDef set, the window signs in by itself once when Log in automatically
		/// and Remember password are on.
		/// </summary>
		public frmLogin(RegistryUtil RegistryObj, string sRegistryPathDef, bool bAutoLoginDef)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Registry = RegistryObj;
			sRegistryPath = sRegistryPathDef;
			bAutoLogin = bAutoLoginDef;
			txtServer.Text = Registry.DefaultSystem;
			txtDatabase.Text = Registry.DatabaseName;
			txtUserName.Text = Registry.UserName;
			chkRememberPassword.Checked = Registry.RememberPassword;
			// Without Remember password the box stays empty, whatever DatabasePwd holds.
			if (Registry.RememberPassword)
			{
				txtPassword.Text = Registry.DatabasePwd;
			}
			chkLoginAutomatically.Checked = Registry.LoginAutomatically;
		}

		/// <summary>
		/// True when the Upload Tool was chosen, false for Update Info.
		/// </summary>
		public bool OpenUploadTool
		{
			get
			{
				return rdoUploadTool.Checked;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblServer = new System.Windows.Forms.Label();
			this.txtServer = new System.Windows.Forms.TextBox();
			this.lblDatabase = new System.Windows.Forms.Label();
			this.txtDatabase = new System.Windows.Forms.TextBox();
			this.lblUserName = new System.Windows.Forms.Label();
			this.txtUserName = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.chkRememberPassword = new System.Windows.Forms.CheckBox();
			this.chkLoginAutomatically = new System.Windows.Forms.CheckBox();
			this.grpApplication = new System.Windows.Forms.GroupBox();
			this.rdoUploadTool = new System.Windows.Forms.RadioButton();
			this.rdoUpdateInfo = new System.Windows.Forms.RadioButton();
			this.btnLogin = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.grpApplication.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblServer
			// 
			this.lblServer.Location = new System.Drawing.Point(8, 16);
			this.lblServer.Name = "lblServer";
			this.lblServer.Size = new System.Drawing.Size(80, 20);
			this.lblServer.TabIndex = 10;
			this.lblServer.Text = "Server:";
			this.lblServer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtServer
			// 
			this.txtServer.Location = new System.Drawing.Point(96, 16);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new System.Drawing.Size(200, 20);
			this.txtServer.TabIndex = 0;
			// 
			// lblDatabase
			// 
			this.lblDatabase.Location = new System.Drawing.Point(8, 44);
			this.lblDatabase.Name = "lblDatabase";
			this.lblDatabase.Size = new System.Drawing.Size(80, 20);
			this.lblDatabase.TabIndex = 11;
			this.lblDatabase.Text = "Database:";
			this.lblDatabase.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtDatabase
			// 
			this.txtDatabase.Location = new System.Drawing.Point(96, 44);
			this.txtDatabase.Name = "txtDatabase";
			this.txtDatabase.Size = new System.Drawing.Size(200, 20);
			this.txtDatabase.TabIndex = 1;
			// 
			// lblUserName
			// 
			this.lblUserName.Location = new System.Drawing.Point(8, 72);
			this.lblUserName.Name = "lblUserName";
			this.lblUserName.Size = new System.Drawing.Size(80, 20);
			this.lblUserName.TabIndex = 12;
			this.lblUserName.Text = "User name:";
			this.lblUserName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtUserName
			// 
			this.txtUserName.Location = new System.Drawing.Point(96, 72);
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.Size = new System.Drawing.Size(200, 20);
			this.txtUserName.TabIndex = 2;
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(8, 100);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(80, 20);
			this.lblPassword.TabIndex = 13;
			this.lblPassword.Text = "Password:";
			this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(96, 100);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(200, 20);
			this.txtPassword.TabIndex = 3;
			// 
			// chkRememberPassword
			// 
			this.chkRememberPassword.Location = new System.Drawing.Point(96, 128);
			this.chkRememberPassword.Name = "chkRememberPassword";
			this.chkRememberPassword.Size = new System.Drawing.Size(200, 20);
			this.chkRememberPassword.TabIndex = 4;
			this.chkRememberPassword.Text = "Remember password";
			// 
			// chkLoginAutomatically
			// 
			this.chkLoginAutomatically.Location = new System.Drawing.Point(96, 152);
			this.chkLoginAutomatically.Name = "chkLoginAutomatically";
			this.chkLoginAutomatically.Size = new System.Drawing.Size(200, 20);
			this.chkLoginAutomatically.TabIndex = 5;
			this.chkLoginAutomatically.Text = "Log in automatically";
			// 
			// grpApplication
			// 
			this.grpApplication.Controls.Add(this.rdoUploadTool);
			this.grpApplication.Controls.Add(this.rdoUpdateInfo);
			this.grpApplication.Location = new System.Drawing.Point(8, 180);
			this.grpApplication.Name = "grpApplication";
			this.grpApplication.Size = new System.Drawing.Size(288, 48);
			this.grpApplication.TabIndex = 6;
			this.grpApplication.TabStop = false;
			this.grpApplication.Text = "Open";
			// 
			// rdoUploadTool
			// 
			this.rdoUploadTool.Checked = true;
			this.rdoUploadTool.Location = new System.Drawing.Point(16, 18);
			this.rdoUploadTool.Name = "rdoUploadTool";
			this.rdoUploadTool.Size = new System.Drawing.Size(120, 20);
			this.rdoUploadTool.TabIndex = 0;
			this.rdoUploadTool.TabStop = true;
			this.rdoUploadTool.Text = "Upload Tool";
			// 
			// rdoUpdateInfo
			// 
			this.rdoUpdateInfo.Location = new System.Drawing.Point(152, 18);
			this.rdoUpdateInfo.Name = "rdoUpdateInfo";
			this.rdoUpdateInfo.Size = new System.Drawing.Size(120, 20);
			this.rdoUpdateInfo.TabIndex = 1;
			this.rdoUpdateInfo.Text = "Update Info";
			// 
			// btnLogin
			// 
			this.btnLogin.Location = new System.Drawing.Point(136, 240);
			this.btnLogin.Name = "btnLogin";
			this.btnLogin.Size = new System.Drawing.Size(75, 23);
			this.btnLogin.TabIndex = 7;
			this.btnLogin.Text = "&Log In";
			this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(221, 240);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 8;
			this.btnCancel.Text = "&Cancel";
			// 
			// frmLogin
			// 
			this.AcceptButton = this.btnLogin;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(304, 272);
			this.Controls.Add(this.lblServer);
			this.Controls.Add(this.txtServer);
			this.Controls.Add(this.lblDatabase);
			this.Controls.Add(this.txtDatabase);
			this.Controls.Add(this.lblUserName);
			this.Controls.Add(this.txtUserName);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.chkRememberPassword);
			this.Controls.Add(this.chkLoginAutomatically);
			this.Controls.Add(this.grpApplication);
			this.Controls.Add(this.btnLogin);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmLogin";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "DbTool Sign In";
			this.Shown += new System.EventHandler(this.frmLogin_Shown);
			this.grpApplication.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void frmLogin_Shown(object sender, System.EventArgs e)
		{
			// PerformClick runs the same btnLogin_Click path, so a failed automatic sign-in leaves
			// the window open for manual entry.
			if (bAutoLogin && Registry.LoginAutomatically && Registry.RememberPassword)
			{
				btnLogin.PerformClick();
			}
		}

		private void btnLogin_Click(object sender, System.EventArgs e)
		{
			// Update Info works on local files only, so only the Upload Tool signs in.
			if (rdoUploadTool.Checked && !SignIn())
			{
				return;
			}
			// Reached only after a successful sign-in or for Update Info, so a failed attempt
			// leaves the stored values unchanged.
			Registry.DefaultSystem = txtServer.Text;
			Registry.DatabaseName = txtDatabase.Text;
			Registry.UserName = txtUserName.Text;
			Registry.RememberPassword = chkRememberPassword.Checked;
			// With Remember password off, the stored password is overwritten with an empty string.
			Registry.DatabasePwd = chkRememberPassword.Checked ? txtPassword.Text : "";
			Registry.LoginAutomatically = chkLoginAutomatically.Checked;
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Opens a connection with SQL Server authentication and looks up the user's UserID. A
		/// refused login, an unreachable server or an unknown user is shown and leaves Storage
		/// unset.
		/// </summary>
		private bool SignIn()
		{
			try
			{
				// The builder quotes each value, so a ';' typed in a field stays part of that
				// value.
				SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
				builder.DataSource = txtServer.Text;
				builder.InitialCatalog = txtDatabase.Text;
				builder.UserID = txtUserName.Text;
				builder.Password = txtPassword.Text;
				using (SqlConnection con = new SqlConnection(builder.ConnectionString))
				{
					con.Open();
					SqlCommand cmd = new SqlCommand("Select UserID from Users where UserName = @UserName", con);
					cmd.Parameters.Add("@UserName", SqlDbType.VarChar, 50).Value = txtUserName.Text;
					// ExecuteScalar returns the first column of the first row, or null when no
					// user matches.
					object userId = cmd.ExecuteScalar();
					if (userId == null)
					{
						MessageBox.Show("Unknown user " + txtUserName.Text + ".", "Sign In Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}
					DataStorage StorageObj = new DataStorage();
					StorageObj.UserName = txtUserName.Text;
					// The unboxing cast needs UserID to be an int; any other type throws and lands
					// in the catch below.
					StorageObj.UserId = (int)userId;
					// The saved string carries the password along with the server, database and
					// user.
					StorageObj.DbConnectString = builder.ConnectionString;
					StorageObj.DbIpAddress = txtServer.Text;
					StorageObj.RegistryPath = sRegistryPath;
					Storage = StorageObj;
				}
				return true;
			}
			catch (Exception ex)
			{
				MessageBox.Show("Unable to sign in: " + ex.Message, "Sign In Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}
	}
}
