/*
 * Collects upload details for a set of image files and hands them to an XmlFileForm dialog. The
 * constructor stores the RegistryUtil and form type, then fills the Source list. Browse writes the
 * chosen paths into txtSelectFiles as one semicolon-joined string and saves their folder in the
 * registry. Editing that text enables or disables the Update button. Update splits the paths,
 * copies every field into the dialog's infoToUse, shows it modally, and then closes or re-shows
 * this form depending on the result.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace DbTool
{
	public class frmUpdateInfo : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox grpUploadInfo;
		public System.Windows.Forms.ComboBox cmbPeople;
		private System.Windows.Forms.ComboBox cmbLocation;
		private System.Windows.Forms.ComboBox cmbCountry;
		private System.Windows.Forms.ComboBox cmbEvent2;
		private System.Windows.Forms.ComboBox cmbEvent;
		private System.Windows.Forms.CheckBox chkDeleteAfterUpload;
		private System.Windows.Forms.CheckBox chkUseFileNameAsTitle;
		private System.Windows.Forms.CheckBox chkDateExact;
		private System.Windows.Forms.Label lblDate;
		private System.Windows.Forms.Label lblDateFormat;
		private System.Windows.Forms.CheckBox chkLocationExact;
		private System.Windows.Forms.ComboBox cmbSource;
		private System.Windows.Forms.Label lblSource;
		private System.Windows.Forms.TextBox txtYear;
		private System.Windows.Forms.TextBox txtMonth;
		private System.Windows.Forms.TextBox txtDay;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.Label lblPeople;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.TextBox txtTitle;
		private System.Windows.Forms.Label lblCountry;
		private System.Windows.Forms.Label lblLocation;
		private System.Windows.Forms.Label lblEvent2;
		private System.Windows.Forms.Label lblEvent;
		private System.Windows.Forms.Button btnFileBrowse;
		private System.Windows.Forms.TextBox txtSelectFiles;
		private System.Windows.Forms.Label lblSelectFile;
		private System.Windows.Forms.Button btnResetInfo;
		private System.Windows.Forms.Button btnOptions;
		private System.Windows.Forms.Button btnQuit;
		private System.Windows.Forms.Button btnSignOut;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button btnAction;
		/// <summary>
		/// Passed unchanged to each XmlFileForm that btnAction_Click creates.
		/// </summary>
		private int iFormType;
		/// <summary>
		/// Shared with OptionForm, and read and written by Browse to remember the last folder.
		/// </summary>
		public RegistryUtil Registry = null;

		public frmUpdateInfo(int iFormTypeDef, RegistryUtil RegistryObj)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// InitializeComponent has to run first, because the reset handler called below fills
			// cmbSource, which it creates.
			Registry = RegistryObj;
			iFormType = iFormTypeDef;
			// Fills the Source list as Refresh Info does.
			btnResetInfo_Click(this, EventArgs.Empty);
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
			this.grpUploadInfo = new System.Windows.Forms.GroupBox();
			this.cmbPeople = new System.Windows.Forms.ComboBox();
			this.cmbLocation = new System.Windows.Forms.ComboBox();
			this.cmbCountry = new System.Windows.Forms.ComboBox();
			this.cmbEvent2 = new System.Windows.Forms.ComboBox();
			this.cmbEvent = new System.Windows.Forms.ComboBox();
			this.chkDeleteAfterUpload = new System.Windows.Forms.CheckBox();
			this.chkUseFileNameAsTitle = new System.Windows.Forms.CheckBox();
			this.chkDateExact = new System.Windows.Forms.CheckBox();
			this.lblDate = new System.Windows.Forms.Label();
			this.lblDateFormat = new System.Windows.Forms.Label();
			this.chkLocationExact = new System.Windows.Forms.CheckBox();
			this.cmbSource = new System.Windows.Forms.ComboBox();
			this.lblSource = new System.Windows.Forms.Label();
			this.txtYear = new System.Windows.Forms.TextBox();
			this.txtMonth = new System.Windows.Forms.TextBox();
			this.txtDay = new System.Windows.Forms.TextBox();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.lblDescription = new System.Windows.Forms.Label();
			this.lblPeople = new System.Windows.Forms.Label();
			this.lblTitle = new System.Windows.Forms.Label();
			this.txtTitle = new System.Windows.Forms.TextBox();
			this.lblCountry = new System.Windows.Forms.Label();
			this.lblLocation = new System.Windows.Forms.Label();
			this.lblEvent2 = new System.Windows.Forms.Label();
			this.lblEvent = new System.Windows.Forms.Label();
			this.btnFileBrowse = new System.Windows.Forms.Button();
			this.txtSelectFiles = new System.Windows.Forms.TextBox();
			this.lblSelectFile = new System.Windows.Forms.Label();
			this.btnResetInfo = new System.Windows.Forms.Button();
			this.btnOptions = new System.Windows.Forms.Button();
			this.btnAction = new System.Windows.Forms.Button();
			this.btnQuit = new System.Windows.Forms.Button();
			this.btnSignOut = new System.Windows.Forms.Button();
			this.grpUploadInfo.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpUploadInfo
			// 
			this.grpUploadInfo.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.grpUploadInfo.Controls.Add(this.cmbPeople);
			this.grpUploadInfo.Controls.Add(this.cmbLocation);
			this.grpUploadInfo.Controls.Add(this.cmbCountry);
			this.grpUploadInfo.Controls.Add(this.cmbEvent2);
			this.grpUploadInfo.Controls.Add(this.cmbEvent);
			this.grpUploadInfo.Controls.Add(this.chkDeleteAfterUpload);
			this.grpUploadInfo.Controls.Add(this.chkUseFileNameAsTitle);
			this.grpUploadInfo.Controls.Add(this.chkDateExact);
			this.grpUploadInfo.Controls.Add(this.lblDate);
			this.grpUploadInfo.Controls.Add(this.lblDateFormat);
			this.grpUploadInfo.Controls.Add(this.chkLocationExact);
			this.grpUploadInfo.Controls.Add(this.cmbSource);
			this.grpUploadInfo.Controls.Add(this.lblSource);
			this.grpUploadInfo.Controls.Add(this.txtYear);
			this.grpUploadInfo.Controls.Add(this.txtMonth);
			this.grpUploadInfo.Controls.Add(this.txtDay);
			this.grpUploadInfo.Controls.Add(this.txtDescription);
			this.grpUploadInfo.Controls.Add(this.lblDescription);
			this.grpUploadInfo.Controls.Add(this.lblPeople);
			this.grpUploadInfo.Controls.Add(this.lblTitle);
			this.grpUploadInfo.Controls.Add(this.txtTitle);
			this.grpUploadInfo.Controls.Add(this.lblCountry);
			this.grpUploadInfo.Controls.Add(this.lblLocation);
			this.grpUploadInfo.Controls.Add(this.lblEvent2);
			this.grpUploadInfo.Controls.Add(this.lblEvent);
			this.grpUploadInfo.Controls.Add(this.btnFileBrowse);
			this.grpUploadInfo.Controls.Add(this.txtSelectFiles);
			this.grpUploadInfo.Controls.Add(this.lblSelectFile);
			this.grpUploadInfo.Location = new System.Drawing.Point(0, 8);
			this.grpUploadInfo.Name = "grpUploadInfo";
			this.grpUploadInfo.Size = new System.Drawing.Size(600, 512);
			this.grpUploadInfo.TabIndex = 12;
			this.grpUploadInfo.TabStop = false;
			this.grpUploadInfo.Text = "File Upload Information";
			// 
			// cmbPeople
			// 
			this.cmbPeople.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.cmbPeople.Location = new System.Drawing.Point(8, 264);
			this.cmbPeople.Name = "cmbPeople";
			this.cmbPeople.Size = new System.Drawing.Size(584, 21);
			this.cmbPeople.Sorted = true;
			this.cmbPeople.TabIndex = 12;
			// 
			// cmbLocation
			// 
			this.cmbLocation.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.cmbLocation.Location = new System.Drawing.Point(8, 216);
			this.cmbLocation.Name = "cmbLocation";
			this.cmbLocation.Size = new System.Drawing.Size(456, 21);
			this.cmbLocation.Sorted = true;
			this.cmbLocation.TabIndex = 9;
			// 
			// cmbCountry
			// 
			this.cmbCountry.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cmbCountry.Location = new System.Drawing.Point(472, 216);
			this.cmbCountry.Name = "cmbCountry";
			this.cmbCountry.Size = new System.Drawing.Size(120, 21);
			this.cmbCountry.Sorted = true;
			this.cmbCountry.TabIndex = 11;
			// 
			// cmbEvent2
			// 
			this.cmbEvent2.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cmbEvent2.Location = new System.Drawing.Point(173, 119);
			this.cmbEvent2.Name = "cmbEvent2";
			this.cmbEvent2.Size = new System.Drawing.Size(168, 21);
			this.cmbEvent2.Sorted = true;
			this.cmbEvent2.TabIndex = 8;
			// 
			// cmbEvent
			// 
			this.cmbEvent.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cmbEvent.Location = new System.Drawing.Point(5, 119);
			this.cmbEvent.Name = "cmbEvent";
			this.cmbEvent.Size = new System.Drawing.Size(168, 21);
			this.cmbEvent.Sorted = true;
			this.cmbEvent.TabIndex = 7;
			// 
			// chkDeleteAfterUpload
			// 
			this.chkDeleteAfterUpload.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.chkDeleteAfterUpload.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chkDeleteAfterUpload.Location = new System.Drawing.Point(512, 24);
			this.chkDeleteAfterUpload.Name = "chkDeleteAfterUpload";
			this.chkDeleteAfterUpload.Size = new System.Drawing.Size(80, 24);
			this.chkDeleteAfterUpload.TabIndex = 2;
			this.chkDeleteAfterUpload.Text = "Delete file after upload?";
			// 
			// chkUseFileNameAsTitle
			// 
			this.chkUseFileNameAsTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chkUseFileNameAsTitle.Location = new System.Drawing.Point(40, 48);
			this.chkUseFileNameAsTitle.Name = "chkUseFileNameAsTitle";
			this.chkUseFileNameAsTitle.Size = new System.Drawing.Size(120, 24);
			this.chkUseFileNameAsTitle.TabIndex = 4;
			this.chkUseFileNameAsTitle.Text = "Use file name as title?";
			// 
			// chkDateExact
			// 
			this.chkDateExact.Enabled = false;
			this.chkDateExact.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chkDateExact.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.chkDateExact.Location = new System.Drawing.Point(184, 288);
			this.chkDateExact.Name = "chkDateExact";
			this.chkDateExact.Size = new System.Drawing.Size(56, 16);
			this.chkDateExact.TabIndex = 17;
			this.chkDateExact.Text = "Exact?";
			// 
			// lblDate
			// 
			this.lblDate.Location = new System.Drawing.Point(144, 288);
			this.lblDate.Name = "lblDate";
			this.lblDate.Size = new System.Drawing.Size(32, 16);
			this.lblDate.TabIndex = 37;
			this.lblDate.Text = "Date: ";
			this.lblDate.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// lblDateFormat
			// 
			this.lblDateFormat.Location = new System.Drawing.Point(144, 304);
			this.lblDateFormat.Name = "lblDateFormat";
			this.lblDateFormat.Size = new System.Drawing.Size(100, 16);
			this.lblDateFormat.TabIndex = 25;
			this.lblDateFormat.Text = "DD     MM     YYYY";
			this.lblDateFormat.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// chkLocationExact
			// 
			this.chkLocationExact.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.chkLocationExact.Enabled = false;
			this.chkLocationExact.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chkLocationExact.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.chkLocationExact.Location = new System.Drawing.Point(64, 192);
			this.chkLocationExact.Name = "chkLocationExact";
			this.chkLocationExact.Size = new System.Drawing.Size(176, 24);
			this.chkLocationExact.TabIndex = 10;
			this.chkLocationExact.Text = "Exact?";
			// 
			// cmbSource
			// 
			this.cmbSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSource.Location = new System.Drawing.Point(8, 320);
			this.cmbSource.Name = "cmbSource";
			this.cmbSource.Size = new System.Drawing.Size(128, 21);
			this.cmbSource.TabIndex = 13;
			// 
			// lblSource
			// 
			this.lblSource.Location = new System.Drawing.Point(8, 296);
			this.lblSource.Name = "lblSource";
			this.lblSource.Size = new System.Drawing.Size(80, 20);
			this.lblSource.TabIndex = 32;
			this.lblSource.Text = "Source:";
			this.lblSource.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// txtYear
			// 
			this.txtYear.Location = new System.Drawing.Point(208, 320);
			this.txtYear.MaxLength = 4;
			this.txtYear.Name = "txtYear";
			this.txtYear.Size = new System.Drawing.Size(48, 20);
			this.txtYear.TabIndex = 16;
			// 
			// txtMonth
			// 
			this.txtMonth.Location = new System.Drawing.Point(176, 320);
			this.txtMonth.MaxLength = 2;
			this.txtMonth.Name = "txtMonth";
			this.txtMonth.Size = new System.Drawing.Size(24, 20);
			this.txtMonth.TabIndex = 15;
			// 
			// txtDay
			// 
			this.txtDay.Location = new System.Drawing.Point(144, 320);
			this.txtDay.MaxLength = 2;
			this.txtDay.Name = "txtDay";
			this.txtDay.Size = new System.Drawing.Size(24, 20);
			this.txtDay.TabIndex = 14;
			// 
			// txtDescription
			// 
			this.txtDescription.AcceptsReturn = true;
			this.txtDescription.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.txtDescription.Location = new System.Drawing.Point(8, 368);
			this.txtDescription.MaxLength = 8000;
			this.txtDescription.Multiline = true;
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.Size = new System.Drawing.Size(584, 136);
			this.txtDescription.TabIndex = 18;
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(8, 344);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(88, 20);
			this.lblDescription.TabIndex = 0;
			this.lblDescription.Text = "Description:";
			this.lblDescription.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// lblPeople
			// 
			this.lblPeople.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.lblPeople.Location = new System.Drawing.Point(8, 240);
			this.lblPeople.Name = "lblPeople";
			this.lblPeople.Size = new System.Drawing.Size(80, 20);
			this.lblPeople.TabIndex = 18;
			this.lblPeople.Text = "People:";
			this.lblPeople.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// lblTitle
			// 
			this.lblTitle.Location = new System.Drawing.Point(8, 48);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(32, 20);
			this.lblTitle.TabIndex = 17;
			this.lblTitle.Text = "Title:";
			this.lblTitle.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// txtTitle
			// 
			this.txtTitle.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.txtTitle.Location = new System.Drawing.Point(8, 72);
			this.txtTitle.MaxLength = 255;
			this.txtTitle.Name = "txtTitle";
			this.txtTitle.Size = new System.Drawing.Size(584, 20);
			this.txtTitle.TabIndex = 3;
			// 
			// lblCountry
			// 
			this.lblCountry.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.lblCountry.Location = new System.Drawing.Point(472, 192);
			this.lblCountry.Name = "lblCountry";
			this.lblCountry.Size = new System.Drawing.Size(80, 20);
			this.lblCountry.TabIndex = 12;
			this.lblCountry.Text = "Country:";
			this.lblCountry.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// lblLocation
			// 
			this.lblLocation.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.lblLocation.Location = new System.Drawing.Point(8, 192);
			this.lblLocation.Name = "lblLocation";
			this.lblLocation.Size = new System.Drawing.Size(122, 20);
			this.lblLocation.TabIndex = 11;
			this.lblLocation.Text = "Location:";
			this.lblLocation.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// lblEvent2
			// 
			this.lblEvent2.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.lblEvent2.Location = new System.Drawing.Point(173, 95);
			this.lblEvent2.Name = "lblEvent2";
			this.lblEvent2.Size = new System.Drawing.Size(80, 20);
			this.lblEvent2.TabIndex = 8;
			this.lblEvent2.Text = "Event Group:";
			this.lblEvent2.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// lblEvent
			// 
			this.lblEvent.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.lblEvent.Location = new System.Drawing.Point(5, 95);
			this.lblEvent.Name = "lblEvent";
			this.lblEvent.Size = new System.Drawing.Size(80, 20);
			this.lblEvent.TabIndex = 0;
			this.lblEvent.Text = "Event:";
			this.lblEvent.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// btnFileBrowse
			// 
			this.btnFileBrowse.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnFileBrowse.Location = new System.Drawing.Point(432, 24);
			this.btnFileBrowse.Name = "btnFileBrowse";
			this.btnFileBrowse.Size = new System.Drawing.Size(75, 20);
			this.btnFileBrowse.TabIndex = 1;
			this.btnFileBrowse.Text = "Browse";
			this.btnFileBrowse.Click += new System.EventHandler(this.btnFileBrowse_Click);
			// 
			// txtSelectFiles
			// 
			this.txtSelectFiles.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.txtSelectFiles.Location = new System.Drawing.Point(104, 24);
			this.txtSelectFiles.Name = "txtSelectFiles";
			this.txtSelectFiles.Size = new System.Drawing.Size(320, 20);
			this.txtSelectFiles.TabIndex = 0;
			this.txtSelectFiles.TextChanged += new System.EventHandler(this.txtSelectFiles_TextChanged);
			// 
			// lblSelectFile
			// 
			this.lblSelectFile.Location = new System.Drawing.Point(8, 24);
			this.lblSelectFile.Name = "lblSelectFile";
			this.lblSelectFile.Size = new System.Drawing.Size(90, 20);
			this.lblSelectFile.TabIndex = 9;
			this.lblSelectFile.Text = "Files to upload:";
			this.lblSelectFile.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// btnResetInfo
			// 
			this.btnResetInfo.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnResetInfo.Location = new System.Drawing.Point(608, 128);
			this.btnResetInfo.Name = "btnResetInfo";
			this.btnResetInfo.Size = new System.Drawing.Size(75, 23);
			this.btnResetInfo.TabIndex = 17;
			this.btnResetInfo.Text = "&Refresh Info";
			this.btnResetInfo.Click += new System.EventHandler(this.btnResetInfo_Click);
			// 
			// btnOptions
			// 
			this.btnOptions.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnOptions.Location = new System.Drawing.Point(608, 280);
			this.btnOptions.Name = "btnOptions";
			this.btnOptions.Size = new System.Drawing.Size(75, 23);
			this.btnOptions.TabIndex = 16;
			this.btnOptions.Text = "&Options";
			this.btnOptions.Click += new System.EventHandler(this.btnOptions_Click);
			// 
			// btnAction
			// 
			this.btnAction.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnAction.Enabled = false;
			this.btnAction.Location = new System.Drawing.Point(608, 16);
			this.btnAction.Name = "btnAction";
			this.btnAction.Size = new System.Drawing.Size(75, 23);
			this.btnAction.TabIndex = 13;
			this.btnAction.Text = "&Update!";
			this.btnAction.Click += new System.EventHandler(this.btnAction_Click);
			// 
			// btnQuit
			// 
			this.btnQuit.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnQuit.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.btnQuit.Location = new System.Drawing.Point(608, 80);
			this.btnQuit.Name = "btnQuit";
			this.btnQuit.Size = new System.Drawing.Size(75, 23);
			this.btnQuit.TabIndex = 15;
			this.btnQuit.Text = "&Quit";
			// 
			// btnSignOut
			// 
			this.btnSignOut.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnSignOut.DialogResult = System.Windows.Forms.DialogResult.Retry;
			this.btnSignOut.Location = new System.Drawing.Point(608, 48);
			this.btnSignOut.Name = "btnSignOut";
			this.btnSignOut.Size = new System.Drawing.Size(75, 24);
			this.btnSignOut.TabIndex = 14;
			this.btnSignOut.Text = "&New App";
			this.btnSignOut.Click += new System.EventHandler(this.btnSignOut_Click);
			// 
			// frmUpdateInfo
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(688, 525);
			this.Controls.Add(this.btnResetInfo);
			this.Controls.Add(this.btnOptions);
			this.Controls.Add(this.btnAction);
			this.Controls.Add(this.btnQuit);
			this.Controls.Add(this.btnSignOut);
			this.Controls.Add(this.grpUploadInfo);
			this.Name = "frmUpdateInfo";
			this.Text = "Photo Upload Template";
			this.grpUploadInfo.ResumeLayout(false);
			this.grpUploadInfo.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private void btnAction_Click(object sender, System.EventArgs e) 
		{
			string szSelectedFiles = txtSelectFiles.Text;
			// TrimEnd removes the trailing separator that Browse appends, so Split does not
			// produce an empty last entry. For example, "a.jpg;b.gif;" becomes ["a.jpg", "b.gif"].
			string[] szFileList = szSelectedFiles.TrimEnd(new char[]{';'}).Split(new char[]{';'});
			XmlFileForm imageInf = new XmlFileForm(iFormType, szFileList);
			// Copies this form's field values into imageInf before its images are set up and the
			// dialog is shown.
			SetupDefaultInfo(imageInf);

			// Setup Images
			imageInf.SetupImage();

			// Blocks until the dialog closes; the result is read before the dialog is disposed.
			// Abort closes this form, and any other result keeps it shown.
			DialogResult result = imageInf.ShowDialog();
			imageInf.Dispose();

			if(result == DialogResult.Abort)
			{
				// Quit
				this.Close();
			}
			else
			{
				this.Show();
			}
		}

		/// <summary>
		/// Copies each control's text as typed, without parsing. Day, month and year stay separate
		/// strings of at most 2, 2 and 4 characters, limited by their MaxLength.
		/// </summary>
		private void SetupDefaultInfo(XmlFileForm imageInf)
		{
			imageInf.infoToUse.bPreciseLocation = true; 
			imageInf.infoToUse.bPreciseDate = true;
			imageInf.infoToUse.sTitle = txtTitle.Text;
			imageInf.infoToUse.sEvent = cmbEvent.Text;
			imageInf.infoToUse.sEvent2 = cmbEvent2.Text;
			imageInf.infoToUse.sSource = cmbSource.Text;
			imageInf.infoToUse.sLocation = cmbLocation.Text;
			imageInf.infoToUse.sCountry = cmbCountry.Text;
			imageInf.infoToUse.sDay = txtDay.Text;
			imageInf.infoToUse.sMonth = txtMonth.Text;
			imageInf.infoToUse.sYear = txtYear.Text;
			imageInf.infoToUse.sPeople = cmbPeople.Text;
			imageInf.infoToUse.sDescription = txtDescription.Text;

			if(chkLocationExact.Checked)
			{
				imageInf.infoToUse.bPreciseLocation = true; 
			}

			if(chkDateExact.Checked)
			{
				imageInf.infoToUse.bPreciseDate = true; 
			}
		}

		private void btnSignOut_Click(object sender, System.EventArgs e) 
		{
		}

		/// <summary>
		/// Update Info has no database, so only the Source list is filled, with the Upload Tool's
		/// entries. The leading empty item lets the drop-down-only list have no source selected.
		/// </summary>
		private void btnResetInfo_Click(object sender, System.EventArgs e) 
		{
			this.cmbSource.Items.Clear();
			this.cmbSource.Items.AddRange(new object[]{"", "camera", "emailed", "internet", "Newspaper", "scanned"});
		}

		private void btnOptions_Click(object sender, System.EventArgs e) 
		{
			// Receives the same RegistryUtil instance, so options it saves go to the store this
			// form uses.
			OptionForm options = new OptionForm(this.Registry);
			options.ShowDialog();
			options.Dispose();
		}

		private void btnFileBrowse_Click(object sender, System.EventArgs e) 
		{
			try
			{
				// Create and set the dialog properties
				OpenFileDialog openFileDialog = new OpenFileDialog();
				openFileDialog.Title = "Open file to upload";
				openFileDialog.Filter = "Image Files(*.JPG;*.GIF)|*.JPG;*.GIF";
				openFileDialog.RestoreDirectory = false;
				openFileDialog.Multiselect = true;

				// Select start dir
				string dir = Registry.FileBrowseDirectory;

				// With no saved folder, browsing starts at the root of the current directory. For
				// example, a current directory of C:\Work\Tool gives C:\.
				if (dir == null)
				{
					openFileDialog.InitialDirectory = Directory.GetDirectoryRoot(Directory.GetCurrentDirectory());
				}
				else
				{
					openFileDialog.InitialDirectory = dir;
				}

				if (openFileDialog.ShowDialog() == DialogResult.OK)
				{
					// Cleared first so a new selection replaces the old one. Each path is followed
					// by ';', which btnAction_Click trims again.
					txtSelectFiles.Text = "";

					for(int fileCount = 0; fileCount < openFileDialog.FileNames.Length; fileCount++)
					{
						txtSelectFiles.Text += openFileDialog.FileNames[fileCount] + ";";
					}

					// Set new directory
					dir = Path.GetDirectoryName(openFileDialog.FileNames[0]);
					// Saves the folder of the first selected file, so the next Browse opens there.
					Registry.FileBrowseDirectory = dir;

				}

				// Clean up
				openFileDialog.Dispose();

			}
			catch
			{
				// No-op
			}
		}

		private void txtSelectFiles_TextChanged(object sender, System.EventArgs e) 
		{
			// Only an empty string disables Update. Any other text, even spaces, enables it.
			if(txtSelectFiles.Text == "")
			{
				btnAction.Enabled = false;
				return;
			}

			btnAction.Enabled = true;
		}
	}
}
