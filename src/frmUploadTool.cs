/*
 * Collects photo files and shared metadata on a Windows Forms window, checks them, and uploads
 * them to SQL Server on a thread-pool worker while a progress dialog is shown. On construction and
 * on Refresh Info, the combo boxes and the Storage lists are refilled with the current user's
 * distinct earlier values. Upload runs in order: CheckFileNames settles the file list,
 * GetFileAttributes copies the form into Storage and builds ImageInfo from it, an optional
 * per-image edit loop runs, then StartUpload inserts each marked image. The UI thread and the
 * worker share gbCancelUpload, CurrentInsertObject and ImageData, and DoCancel uses the first two
 * to stop a running upload. Storage carries the files, metadata and lists, and Registry keeps the
 * user's options between runs.
 */
using Microsoft.ApplicationBlocks.Data;
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using Callback;
namespace DbTool
{
    public class frmUploadTool : Form
    {
        private Button btnOptions;
        private Button btnUpload;
        private Button btnQuit;
        private Button btnSignOut;
        private Container components;
        private GroupBox grpUploadInfo;
        public ComboBox cmbPeople;
        private ComboBox cmbLocation;
        private ComboBox cmbCountry;
        private ComboBox cmbEvent2;
        private ComboBox cmbEvent;
        private CheckBox chkDeleteAfterUpload;
        private CheckBox chkUseFileNameAsTitle;
        private CheckBox chkDateExact;
        private Label lblDate;
        private Label lblDateFormat;
        private CheckBox chkLocationExact;
        private ComboBox cmbSource;
        private Label lblSource;
        private TextBox txtYear;
        private TextBox txtMonth;
        private TextBox txtDay;
        private TextBox txtDescription;
        private Label lblDescription;
        private Label lblPeople;
        private Label lblTitle;
        private TextBox txtTitle;
        private Label lblCountry;
        private Label lblLocation;
        private Label lblEvent2;
        private Label lblEvent;
        private Button btnFileBrowse;
        private TextBox txtSelectFiles;
        private Label lblSelectFile;
        /// <summary>
        /// Holds the file list, the metadata copied from the form, the connection string and the
        /// user's identity. Every query and the upload read from it.
        /// </summary>
        public DataStorage Storage;
        /// <summary>
        /// Persisted user options: create-date use, file-name titles, browse folder, timeout, retry
        /// count, interactive mode and delete prompting.
        /// </summary>
        public RegistryUtil Registry;
        private RestoreFormState.PersistWindowState UploadWindowState;
        /// <summary>
        /// Per-file records built by GetFileAttributes for each upload. The interactive loop edits
        /// them, the worker marks them, and DeleteUploadedFiles reads them afterwards.
        /// </summary>
        private ImageInfo ImageData;
        /// <summary>
        /// Written by the UI thread in btnUpload_Click and DoCancel, and read by the worker between
        /// files to stop the loop.
        /// </summary>
        private bool gbCancelUpload;
        private Button btnResetInfo;
        private Label lblPhotoGroup;
        private ComboBox cmbPhotoGroup;
        private Button btnSelectAlbums;
        /// <summary>
        /// Insert object for the file currently uploading. It is set per file so DoCancel can reach
        /// it, and it is null between files.
        /// </summary>
        private Insert CurrentInsertObject;
        /// <summary>
        /// Value persisted under the name "m_data" in the window-state registry key.
        /// </summary>
        private int m_data = 34;
        /// <summary>
        /// One selection dialog shared by the album and group buttons. GetAlbumInfo fills it with
        /// the user's album names.
        /// </summary>
        private SelectableList selectGroups = new SelectableList();

        /// <summary>
        /// The order matters: Storage and Registry must be set before DefaultAllUserInfo, because
        /// its queries use the connection string and user name. CheckFormAffectingOptions reads
        /// Registry, and the Leave handlers validate the date boxes each time focus leaves one.
        /// </summary>
        public frmUploadTool(DataStorage StorageObj, RegistryUtil RegistryObj)
        {
            this.InitializeComponent();
            try
            {
                this.Storage = StorageObj;
                this.Registry = RegistryObj;
                this.DefaultAllUserInfo("Login successful.  ");
                this.CheckFormAffectingOptions();
                this.UploadWindowState = new RestoreFormState.PersistWindowState();
                this.UploadWindowState.Parent = this;
                this.UploadWindowState.RegistryPath = this.Storage.RegistryPath + @"\uploadtool";
                this.UploadWindowState.LoadStateEvent += new RestoreFormState.PersistWindowState.WindowStateDelegate(this.LoadState);
                this.UploadWindowState.SaveStateEvent += new RestoreFormState.PersistWindowState.WindowStateDelegate(this.SaveState);
                this.txtDay.Leave += new EventHandler(this.CheckDateFormat);
                this.txtMonth.Leave += new EventHandler(this.CheckDateFormat);
                this.txtYear.Leave += new EventHandler(this.CheckDateFormat);
            }
            catch
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads "m_data" from the key and keeps the current value when the name is absent. The
        /// cast assumes the stored value is an integer.
        /// </summary>
        private void LoadState(object sender, Microsoft.Win32.RegistryKey key) { m_data = (int)key.GetValue("m_data", m_data); }

        /// <summary>
        /// Writes the current m_data back under the same name that LoadState reads.
        /// </summary>
        private void SaveState(object sender, Microsoft.Win32.RegistryKey key) { key.SetValue("m_data", m_data); }


        /// <summary>
        /// Applies the options that change the form. While UseCreateDate is on, the day, month and
        /// year boxes and their Exact box are disabled, and GetFileAttributes then calls
        /// ImageData.UseCreateDate. Setting the title check box raises its CheckedChanged handler,
        /// which enables or disables txtTitle and writes the value back to Registry.
        /// </summary>
        private void CheckFormAffectingOptions()
        {
            this.txtDay.Enabled = !this.Registry.UseCreateDate;
            this.txtMonth.Enabled = !this.Registry.UseCreateDate;
            this.txtYear.Enabled = !this.Registry.UseCreateDate;
            this.chkDateExact.Enabled = !this.Registry.UseCreateDate;
            this.chkUseFileNameAsTitle.Checked = this.Registry.UseFileNameAsDesc;
        }

        /// <summary>
        /// Refills every list from the database in a fixed order, updating a small status window
        /// before each query. Refresh is called so the new text paints while this UI thread is busy
        /// querying. The prefix lets the constructor and Refresh Info show different lead-in text.
        /// The finally block closes the status window even when a query fails part-way, which
        /// leaves the later lists unfilled.
        /// </summary>
        private bool DefaultAllUserInfo(string _prefixString)
        {
            bool result = false;
            frmTransferInfo info = new frmTransferInfo();
            info.Show();
            try
            {
                this.ResetSpecifiedComboBox((int)eComboBoxes.Source);
                info.txtInfoBox.Text = _prefixString + "Getting album information.";
                info.Refresh();
                this.ResetSpecifiedComboBox((int)eComboBoxes.Album);
                this.ResetSpecifiedComboBox((int)eComboBoxes.Album2);
                info.txtInfoBox.Text = _prefixString + "Getting event information.";
                info.Refresh();
                this.ResetSpecifiedComboBox((int)eComboBoxes.Event);
                info.txtInfoBox.Text = _prefixString + "Getting event group information.";
                info.Refresh();
                this.ResetSpecifiedComboBox((int)eComboBoxes.Event2);
                info.txtInfoBox.Text = _prefixString + "Getting country information.";
                info.Refresh();
                this.ResetSpecifiedComboBox((int)eComboBoxes.Country);
                info.txtInfoBox.Text = _prefixString + "Getting location information.";
                info.Refresh();
                this.ResetSpecifiedComboBox((int)eComboBoxes.Location);
                info.txtInfoBox.Text = _prefixString + "Getting people information.";
                info.Refresh();
                this.ResetSpecifiedComboBox((int)eComboBoxes.People);
                info.txtInfoBox.Text = _prefixString + "Getting photo group information.";
                info.Refresh();
                this.ResetSpecifiedComboBox((int)eComboBoxes.PhotoGroup);
                // Runs after the photo group combo is refilled, adding the same stored-procedure
                // groups to Storage's group list.
                this.GetGroupInfo();
                // Loads the album names into selectGroups for the Select Albums dialog.
                this.GetAlbumInfo();
            }
            catch (Exception exception)
            {
                // A failed list query is reported here, so the constructor still sets up the
                // window and Refresh Info does not end in an unhandled exception.
                MessageBox.Show("Unable to update all database information" + exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                info.Close();
                info.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Builds and lays out the controls. Upload starts disabled. Enter triggers Upload and
        /// Escape triggers Quit. Quit and New App carry the Abort and Retry dialog results, which
        /// close the form with those results when it is shown as a dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOptions = new Button();
            this.btnUpload = new Button();
            this.btnQuit = new Button();
            this.btnSignOut = new Button();
            this.grpUploadInfo = new GroupBox();
            this.btnSelectAlbums = new Button();
            this.lblPhotoGroup = new Label();
            this.cmbPhotoGroup = new ComboBox();
            this.cmbPeople = new ComboBox();
            this.cmbLocation = new ComboBox();
            this.cmbCountry = new ComboBox();
            this.cmbEvent2 = new ComboBox();
            this.cmbEvent = new ComboBox();
            this.chkDeleteAfterUpload = new CheckBox();
            this.chkUseFileNameAsTitle = new CheckBox();
            this.chkDateExact = new CheckBox();
            this.lblDate = new Label();
            this.lblDateFormat = new Label();
            this.chkLocationExact = new CheckBox();
            this.cmbSource = new ComboBox();
            this.lblSource = new Label();
            this.txtYear = new TextBox();
            this.txtMonth = new TextBox();
            this.txtDay = new TextBox();
            this.txtDescription = new TextBox();
            this.lblDescription = new Label();
            this.lblPeople = new Label();
            this.lblTitle = new Label();
            this.txtTitle = new TextBox();
            this.lblCountry = new Label();
            this.lblLocation = new Label();
            this.lblEvent2 = new Label();
            this.lblEvent = new Label();
            this.btnFileBrowse = new Button();
            this.txtSelectFiles = new TextBox();
            this.lblSelectFile = new Label();
            this.btnResetInfo = new Button();
            this.grpUploadInfo.SuspendLayout();
            this.SuspendLayout();
            this.btnOptions.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnOptions.Location = new Point(608, 272);
            this.btnOptions.Name = "btnOptions";
            this.btnOptions.Size = new Size(75, 23);
            this.btnOptions.TabIndex = 23;
            this.btnOptions.Text = "&Options";
            this.btnOptions.Click += new EventHandler(this.btnOptions_Click);
            this.btnUpload.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnUpload.Enabled = false;
            this.btnUpload.Location = new Point(608, 8);
            this.btnUpload.Name = "btnUpload";
            this.btnUpload.Size = new Size(75, 23);
            this.btnUpload.TabIndex = 19;
            this.btnUpload.Text = "&Upload!";
            this.btnUpload.Click += new EventHandler(this.btnUpload_Click);
            this.btnQuit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnQuit.DialogResult = DialogResult.Abort;
            this.btnQuit.Location = new Point(608, 72);
            this.btnQuit.Name = "btnQuit";
            this.btnQuit.Size = new Size(75, 23);
            this.btnQuit.TabIndex = 21;
            this.btnQuit.Text = "&Quit";
            this.btnSignOut.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnSignOut.DialogResult = DialogResult.Retry;
            this.btnSignOut.Location = new Point(608, 40);
            this.btnSignOut.Name = "btnSignOut";
            this.btnSignOut.Size = new Size(75, 24);
            this.btnSignOut.TabIndex = 20;
            this.btnSignOut.Text = "&New App";
            this.grpUploadInfo.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.grpUploadInfo.Controls.Add(this.btnSelectAlbums);
            this.grpUploadInfo.Controls.Add(this.lblPhotoGroup);
            this.grpUploadInfo.Controls.Add(this.cmbPhotoGroup);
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
            this.grpUploadInfo.Location = new Point(0, 8);
            this.grpUploadInfo.Name = "grpUploadInfo";
            this.grpUploadInfo.Size = new Size(600, 512);
            this.grpUploadInfo.TabIndex = 11;
            this.grpUploadInfo.TabStop = false;
            this.grpUploadInfo.Text = "File Upload Information";
            this.btnSelectAlbums.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnSelectAlbums.Location = new Point(436, 270);
            this.btnSelectAlbums.Name = "btnSelectAlbums";
            this.btnSelectAlbums.Size = new Size(155, 23);
            this.btnSelectAlbums.TabIndex = 17;
            this.btnSelectAlbums.Text = "Select Albums";
            this.btnSelectAlbums.UseVisualStyleBackColor = true;
            this.btnSelectAlbums.Click += new EventHandler(this.btnSelectAlbums_Click);
            this.lblPhotoGroup.Location = new Point(402, 95);
            this.lblPhotoGroup.Name = "lblPhotoGroup";
            this.lblPhotoGroup.Size = new Size(157, 20);
            this.lblPhotoGroup.TabIndex = 42;
            this.lblPhotoGroup.Text = "Photo Group:";
            this.lblPhotoGroup.TextAlign = ContentAlignment.BottomLeft;
            this.cmbPhotoGroup.Location = new Point(405, 119);
            this.cmbPhotoGroup.Name = "cmbPhotoGroup";
            this.cmbPhotoGroup.Size = new Size(185, 21);
            this.cmbPhotoGroup.Sorted = true;
            this.cmbPhotoGroup.TabIndex = 7;
            this.cmbPeople.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            this.cmbPeople.Location = new Point(8, 216);
            this.cmbPeople.Name = "cmbPeople";
            this.cmbPeople.Size = new Size(584, 21);
            this.cmbPeople.Sorted = true;
            this.cmbPeople.TabIndex = 11;
            this.cmbLocation.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            this.cmbLocation.Location = new Point(8, 168);
            this.cmbLocation.Name = "cmbLocation";
            this.cmbLocation.Size = new Size(456, 21);
            this.cmbLocation.Sorted = true;
            this.cmbLocation.TabIndex = 8;
            this.cmbLocation.SelectedIndexChanged += new EventHandler(this.cmbLocation_Changed);
            this.cmbLocation.TextChanged += new EventHandler(this.cmbLocation_Changed);
            this.cmbCountry.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cmbCountry.Location = new Point(472, 168);
            this.cmbCountry.Name = "cmbCountry";
            this.cmbCountry.Size = new Size(120, 21);
            this.cmbCountry.Sorted = true;
            this.cmbCountry.TabIndex = 10;
            this.cmbEvent2.Location = new Point(207, 119);
            this.cmbEvent2.Name = "cmbEvent2";
            this.cmbEvent2.Size = new Size(185, 21);
            this.cmbEvent2.Sorted = true;
            this.cmbEvent2.TabIndex = 6;
            this.cmbEvent.Location = new Point(8, 119);
            this.cmbEvent.Name = "cmbEvent";
            this.cmbEvent.Size = new Size(185, 21);
            this.cmbEvent.Sorted = true;
            this.cmbEvent.TabIndex = 5;
            this.chkDeleteAfterUpload.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.chkDeleteAfterUpload.Font = new System.Drawing.Font("Microsoft Sans Serif", 7f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.chkDeleteAfterUpload.Location = new Point(512, 24);
            this.chkDeleteAfterUpload.Name = "chkDeleteAfterUpload";
            this.chkDeleteAfterUpload.Size = new Size(80, 24);
            this.chkDeleteAfterUpload.TabIndex = 2;
            this.chkDeleteAfterUpload.TabStop = false;
            this.chkDeleteAfterUpload.Text = "Delete file after upload?";
            this.chkUseFileNameAsTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 7f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.chkUseFileNameAsTitle.Location = new Point(40, 48);
            this.chkUseFileNameAsTitle.Name = "chkUseFileNameAsTitle";
            this.chkUseFileNameAsTitle.Size = new Size(120, 24);
            this.chkUseFileNameAsTitle.TabIndex = 4;
            this.chkUseFileNameAsTitle.TabStop = false;
            this.chkUseFileNameAsTitle.Text = "Use file name as title?";
            this.chkUseFileNameAsTitle.CheckedChanged += new EventHandler(this.chkUseFileNameAsTitle_CheckedChanged);
            this.chkDateExact.Enabled = false;
            this.chkDateExact.Font = new System.Drawing.Font("Microsoft Sans Serif", 7f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.chkDateExact.ImageAlign = ContentAlignment.BottomLeft;
            this.chkDateExact.Location = new Point(184, 240);
            this.chkDateExact.Name = "chkDateExact";
            this.chkDateExact.Size = new Size(56, 16);
            this.chkDateExact.TabIndex = 16;
            this.chkDateExact.Text = "Exact?";
            this.lblDate.Location = new Point(144, 240);
            this.lblDate.Name = "lblDate";
            this.lblDate.Size = new Size(32, 16);
            this.lblDate.TabIndex = 37;
            this.lblDate.Text = "Date: ";
            this.lblDate.TextAlign = ContentAlignment.BottomLeft;
            this.lblDateFormat.Location = new Point(144, 256);
            this.lblDateFormat.Name = "lblDateFormat";
            this.lblDateFormat.Size = new Size(100, 16);
            this.lblDateFormat.TabIndex = 25;
            this.lblDateFormat.Text = "DD     MM     YYYY";
            this.lblDateFormat.TextAlign = ContentAlignment.BottomLeft;
            this.chkLocationExact.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            this.chkLocationExact.Enabled = false;
            this.chkLocationExact.Font = new System.Drawing.Font("Microsoft Sans Serif", 7f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.chkLocationExact.ImageAlign = ContentAlignment.BottomLeft;
            this.chkLocationExact.Location = new Point(64, 144);
            this.chkLocationExact.Name = "chkLocationExact";
            this.chkLocationExact.Size = new Size(176, 24);
            this.chkLocationExact.TabIndex = 9;
            this.chkLocationExact.Text = "Exact?";
            this.cmbSource.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbSource.Location = new Point(8, 272);
            this.cmbSource.Name = "cmbSource";
            this.cmbSource.Size = new Size(128, 21);
            this.cmbSource.TabIndex = 12;
            this.lblSource.Location = new Point(8, 248);
            this.lblSource.Name = "lblSource";
            this.lblSource.Size = new Size(80, 20);
            this.lblSource.TabIndex = 32;
            this.lblSource.Text = "Source:";
            this.lblSource.TextAlign = ContentAlignment.BottomLeft;
            this.txtYear.Location = new Point(208, 272);
            this.txtYear.MaxLength = 4;
            this.txtYear.Name = "txtYear";
            this.txtYear.Size = new Size(48, 20);
            this.txtYear.TabIndex = 15;
            this.txtMonth.Location = new Point(176, 272);
            this.txtMonth.MaxLength = 2;
            this.txtMonth.Name = "txtMonth";
            this.txtMonth.Size = new Size(24, 20);
            this.txtMonth.TabIndex = 14;
            this.txtDay.Location = new Point(144, 272);
            this.txtDay.MaxLength = 2;
            this.txtDay.Name = "txtDay";
            this.txtDay.Size = new Size(24, 20);
            this.txtDay.TabIndex = 13;
            this.txtDescription.AcceptsReturn = true;
            this.txtDescription.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.txtDescription.Location = new Point(8, 320);
            this.txtDescription.MaxLength = 8000;
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Size = new Size(584, 186);
            this.txtDescription.TabIndex = 18;
            this.lblDescription.Location = new Point(8, 296);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new Size(88, 20);
            this.lblDescription.TabIndex = 0;
            this.lblDescription.Text = "Description:";
            this.lblDescription.TextAlign = ContentAlignment.BottomLeft;
            this.lblPeople.ImageAlign = ContentAlignment.BottomLeft;
            this.lblPeople.Location = new Point(8, 192);
            this.lblPeople.Name = "lblPeople";
            this.lblPeople.Size = new Size(80, 20);
            this.lblPeople.TabIndex = 18;
            this.lblPeople.Text = "People:";
            this.lblPeople.TextAlign = ContentAlignment.BottomLeft;
            this.lblTitle.Location = new Point(8, 48);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(32, 20);
            this.lblTitle.TabIndex = 17;
            this.lblTitle.Text = "Title:";
            this.lblTitle.TextAlign = ContentAlignment.BottomLeft;
            this.txtTitle.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            this.txtTitle.Location = new Point(8, 72);
            this.txtTitle.MaxLength = 255;
            this.txtTitle.Name = "txtTitle";
            this.txtTitle.Size = new Size(584, 20);
            this.txtTitle.TabIndex = 3;
            this.lblCountry.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.lblCountry.Location = new Point(472, 144);
            this.lblCountry.Name = "lblCountry";
            this.lblCountry.Size = new Size(80, 20);
            this.lblCountry.TabIndex = 12;
            this.lblCountry.Text = "Country:";
            this.lblCountry.TextAlign = ContentAlignment.BottomLeft;
            this.lblLocation.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            this.lblLocation.Location = new Point(8, 144);
            this.lblLocation.Name = "lblLocation";
            this.lblLocation.Size = new Size(122, 20);
            this.lblLocation.TabIndex = 11;
            this.lblLocation.Text = "Location:";
            this.lblLocation.TextAlign = ContentAlignment.BottomLeft;
            this.lblEvent2.Location = new Point(204, 95);
            this.lblEvent2.Name = "lblEvent2";
            this.lblEvent2.Size = new Size(80, 20);
            this.lblEvent2.TabIndex = 8;
            this.lblEvent2.Text = "Event Group:";
            this.lblEvent2.TextAlign = ContentAlignment.BottomLeft;
            this.lblEvent.Location = new Point(8, 95);
            this.lblEvent.Name = "lblEvent";
            this.lblEvent.Size = new Size(80, 20);
            this.lblEvent.TabIndex = 0;
            this.lblEvent.Text = "Event:";
            this.lblEvent.TextAlign = ContentAlignment.BottomLeft;
            this.btnFileBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnFileBrowse.Location = new Point(432, 24);
            this.btnFileBrowse.Name = "btnFileBrowse";
            this.btnFileBrowse.Size = new Size(75, 20);
            this.btnFileBrowse.TabIndex = 1;
            this.btnFileBrowse.Text = "Browse";
            this.btnFileBrowse.Click += new EventHandler(this.btnFileBrowse_Click);
            this.txtSelectFiles.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            this.txtSelectFiles.Location = new Point(104, 24);
            this.txtSelectFiles.Name = "txtSelectFiles";
            this.txtSelectFiles.Size = new Size(320, 20);
            this.txtSelectFiles.TabIndex = 0;
            this.txtSelectFiles.TextChanged += new EventHandler(this.txtSelectFiles_TextChanged);
            this.lblSelectFile.Location = new Point(8, 24);
            this.lblSelectFile.Name = "lblSelectFile";
            this.lblSelectFile.Size = new Size(90, 20);
            this.lblSelectFile.TabIndex = 9;
            this.lblSelectFile.Text = "Files to upload:";
            this.lblSelectFile.TextAlign = ContentAlignment.MiddleRight;
            this.btnResetInfo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnResetInfo.Location = new Point(608, 120);
            this.btnResetInfo.Name = "btnResetInfo";
            this.btnResetInfo.Size = new Size(75, 23);
            this.btnResetInfo.TabIndex = 22;
            this.btnResetInfo.Text = "&Refresh Info";
            this.btnResetInfo.Click += new EventHandler(this.btnResetInfo_Click);
            this.AcceptButton = this.btnUpload;
            this.AutoScaleBaseSize = new Size(5, 13);
            this.CancelButton = this.btnQuit;
            this.ClientSize = new Size(688, 525);
            this.Controls.Add(this.btnResetInfo);
            this.Controls.Add(this.grpUploadInfo);
            this.Controls.Add(this.btnOptions);
            this.Controls.Add(this.btnUpload);
            this.Controls.Add(this.btnQuit);
            this.Controls.Add(this.btnSignOut);
            this.MinimumSize = new Size(650, 500);
            this.Name = "frmUploadTool";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Text = "Upload Tool";
            this.grpUploadInfo.ResumeLayout(false);
            this.grpUploadInfo.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Lets the user pick several JPG or GIF files and writes them into the text box as a
        /// ';'-terminated list. When no folder is stored, the dialog opens at the root of the
        /// current directory's drive.
        /// </summary>
        private void btnFileBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Title = "Open file to upload";
                dialog.Filter = "Image Files(*.JPG;*.GIF)|*.JPG;*.GIF";
                dialog.RestoreDirectory = false;
                dialog.Multiselect = true;
                string fileBrowseDirectory = this.Registry.FileBrowseDirectory;
                if (fileBrowseDirectory == null)
                {
                    dialog.InitialDirectory = Directory.GetDirectoryRoot(Directory.GetCurrentDirectory());
                }
                else
                {
                    dialog.InitialDirectory = fileBrowseDirectory;
                }
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Changing the text raises txtSelectFiles_TextChanged, which clears
                    // Storage.FileNames. The dialog's array is therefore assigned after the loop
                    // so it survives.
                    this.txtSelectFiles.Text = "";
                    for (int i = 0; i < dialog.FileNames.Length; i++)
                    {
                        // Each name is followed by ';', so two files give "C:\a.jpg;C:\b.gif;",
                        // the form CheckFileNames strips and splits.
                        this.txtSelectFiles.Text = this.txtSelectFiles.Text + dialog.FileNames[i] + ";";
                    }
                    this.Storage.FileNames = dialog.FileNames;
                    // Only the first file's folder is remembered as the next starting folder,
                    // because all selected files come from one dialog folder.
                    fileBrowseDirectory = Path.GetDirectoryName(dialog.FileNames[0]);
                    this.Registry.FileBrowseDirectory = fileBrowseDirectory;
                }
                dialog.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Any edit to the box, typed or set by the dialog, discards the dialog's list, so a typed
        /// path list is reparsed later. Upload is enabled only while the box holds text.
        /// </summary>
        private void txtSelectFiles_TextChanged(object sender, EventArgs e)
        {
            this.Storage.FileNames = null;
            if (this.txtSelectFiles.Text != "")
            {
                this.btnUpload.Enabled = true;
            }
            else
            {
                this.btnUpload.Enabled = false;
            }
        }

        /// <summary>
        /// Returns true only when a file list exists, every entry exists on disk, and every
        /// extension is .gif or .jpg. The extension test ignores case, so "A.JPG" passes and
        /// ".jpeg" fails.
        /// </summary>
        private bool CheckFileNames()
        {
            bool valid = false;
            // A list set by the dialog is used as is. Otherwise the typed text is split. Empty
            // text leaves the selection invalid and the method returns false.
            if (this.Storage.FileNames == null)
            {
                if (this.txtSelectFiles.Text != "")
                {
                    // The box's own format ends in ';', which is dropped so no entry is empty.
                    this.Storage.FileNames = this.txtSelectFiles.Text.TrimEnd(new char[] { ';' }).Split(';');
                    valid = true;
                }
            }
            else
            {
                valid = true;
            }
            if (valid)
            {
                // Stops at the first missing file, so one bad path rejects the whole list.
                foreach (string fileName in this.Storage.FileNames)
                {
                    FileInfo info = new FileInfo(fileName);
                    if (!info.Exists)
                    {
                        valid = false;
                        break;
                    }
                }
            }
            if (valid)
            {
                foreach (string fileName in this.Storage.FileNames)
                {
                    string extension = Path.GetExtension(fileName).ToLower();
                    if ((extension != ".gif") && (extension != ".jpg"))
                    {
                        valid = false;
                        break;
                    }
                }
            }
            return valid;
        }

        /// <summary>
        /// Returns true for empty text without any message, so a blank date part is allowed.
        /// Otherwise the text must be all digits and within the inclusive range, as with "31" for 1
        /// to 31. "00" gives 0 and fails. A failure shows its own message box.
        /// </summary>
        private bool CheckStringForNumRange(string sString, int iMinRange, int iMaxRange)
        {
            bool valid = true;
            if (sString != "")
            {
                // Text that is not all digits is invalid; all-digit text is checked against the
                // range.
                valid = IsNumeric(sString);
                if (valid)
                {
                    // Int16 can hold every value these boxes allow, because the day and month
                    // boxes take at most 2 characters and the year box at most 4.
                    int value = Convert.ToInt16(sString);
                    if ((value < iMinRange) || (value > iMaxRange))
                    {
                        valid = false;
                    }
                }
                if (!valid)
                {
                    MessageBox.Show("Date format is invalid.  Valid range is " + iMinRange + " - " + iMaxRange + ".", "Invalid Date", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            return valid;
        }

        /// <summary>
        /// Returns false at the first non-numeric character. An empty string returns true, which
        /// callers avoid by testing for empty text first.
        /// </summary>
        private static bool IsNumeric(string Source)
        {
            foreach (char ch in Source.ToCharArray())
            {
                if (!char.IsNumber(ch))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs when focus leaves any date box. All three checks run, so each bad part shows a
        /// message. Focus ends on the last bad one: with day "32" and month "13", two messages
        /// appear and month keeps focus.
        /// </summary>
        private void CheckDateFormat(object sender, EventArgs e)
        {
            try
            {
                bool valid = true;
                if (!this.CheckStringForNumRange(this.txtDay.Text, 1, 31))
                {
                    this.txtDay.Focus();
                    this.txtDay.SelectAll();
                    valid = false;
                }
                if (!this.CheckStringForNumRange(this.txtMonth.Text, 1, 12))
                {
                    this.txtMonth.Focus();
                    this.txtMonth.SelectAll();
                    valid = false;
                }
                if (!this.CheckStringForNumRange(this.txtYear.Text, 1000, 3000))
                {
                    this.txtYear.Focus();
                    this.txtYear.SelectAll();
                    valid = false;
                }
                // Exact? is enabled only when at least one part is filled and all parts are valid.
                // Otherwise it is cleared so no stale exact flag reaches GetFileAttributes.
                if ((((this.txtDay.Text != "") || (this.txtMonth.Text != "")) || (this.txtYear.Text != "")) && valid)
                {
                    this.chkDateExact.Enabled = true;
                }
                else
                {
                    this.chkDateExact.Checked = false;
                    this.chkDateExact.Enabled = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles both selection and typing. Exact? for location is enabled only while a location
        /// is present, and it is unticked when the text is cleared.
        /// </summary>
        private void cmbLocation_Changed(object sender, EventArgs e)
        {
            if (this.cmbLocation.Text != "")
            {
                this.chkLocationExact.Enabled = true;
            }
            else
            {
                this.chkLocationExact.Checked = false;
                this.chkLocationExact.Enabled = false;
            }
        }

        /// <summary>
        /// Disables the title box while file names are used as titles and saves the choice to
        /// Registry as the new default.
        /// </summary>
        private void chkUseFileNameAsTitle_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkUseFileNameAsTitle.Checked)
            {
                this.txtTitle.Enabled = false;
            }
            else
            {
                this.txtTitle.Enabled = true;
            }
            this.Registry.UseFileNameAsDesc = this.chkUseFileNameAsTitle.Checked;
        }

        /// <summary>
        /// Drives one full upload: file checks, metadata capture, optional per-image editing, the
        /// background upload with a modal progress dialog, a result summary, optional deletion and
        /// a partial list refresh. The window is shown again and the file box selected on every
        /// path except an exception.
        /// </summary>
        private void btnUpload_Click(object sender, EventArgs e)
        {
            try
            {
                bool cancelled = false;
                // Cleared on each run so a cancel from an earlier upload does not stop this one.
                this.gbCancelUpload = false;
                if (this.CheckFileNames())
                {
                    UploadInfo info = new UploadInfo();
                    info.Show();
                    info.Refresh();
                    this.GetFileAttributes();
                    info.Dispose();
                    // The per-image editor is used only for more than one file. With a single
                    // file, the shared form values apply as entered.
                    if (this.Registry.Interactive && (this.Storage.FileNames.Length > 1))
                    {
                        InteractiveDescription description = new InteractiveDescription(this.Storage);
                        int currentIndex = 0;
                        while (true)
                        {
                            int imageNumber = currentIndex + 1;
                            int previousIndex = currentIndex - 1;
                            if (currentIndex == 0)
                            {
                                // Wraps the previous image to the last one, so with 3 files, image
                                // 1 shows image 3 as its predecessor.
                                previousIndex = this.Storage.FileNames.Length - 1;
                            }
                            description.SetupThisImage(this.ImageData.ImageData[currentIndex], imageNumber, this.Storage.FileNames.Length, this.ImageData.ImageData[previousIndex]);
                            DialogResult result = description.ShowDialog();
                            this.Refresh();
                            // Yes saves and moves forward, No saves and moves back, OK saves and
                            // ends the loop, and Abort ends it without saving. Any other result
                            // leaves currentIndex unchanged and shows the same image again.
                            if (result == DialogResult.Yes)
                            {
                                this.ImageData.ImageData[currentIndex].CopyFrom(description.GetUpdatedInfo());
                                currentIndex++;
                            }
                            else if (result == DialogResult.No)
                            {
                                this.ImageData.ImageData[currentIndex].CopyFrom(description.GetUpdatedInfo());
                                currentIndex--;
                            }
                            else if (result == DialogResult.OK)
                            {
                                this.ImageData.ImageData[currentIndex].CopyFrom(description.GetUpdatedInfo());
                                break;
                            }
                            else if (result == DialogResult.Abort)
                            {
                                cancelled = true;
                                break;
                            }
                            // Wraps in both directions: with 3 records, Yes on the third returns
                            // to the first, and No on the first goes to the third.
                            if (currentIndex >= this.ImageData.NumberOfRecords)
                            {
                                currentIndex = 0;
                            }
                            else if (currentIndex < 0)
                            {
                                currentIndex = this.ImageData.NumberOfRecords - 1;
                            }
                        }
                        description.Dispose();
                        description = null;
                    }
                    // The main window is hidden while the upload and its dialogs run, then shown
                    // again at the end of the handler.
                    this.Hide();
                    this.Refresh();
                    if (cancelled)
                    {
                        MessageBox.Show("No files were uploaded", "Upload Cancelled", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        DualProgressForm status = new DualProgressForm(this);
                        // StartUpload runs on a pool thread and receives the progress form as its
                        // callback. ShowDialog blocks here, so the result lists below are read
                        // after it returns.
                        ThreadPool.QueueUserWorkItem(new WaitCallback(this.StartUpload), status);
                        status.ShowDialog();
                        string failureList = this.ImageData.GetFailureList();
                        string cancelledList = this.ImageData.GetCancelledList();
                        int uploadCount = status.UploadCount;
                        // Messages are chosen by priority: cancelled, then any failures, then
                        // successes with skipped files, then plain successes, then nothing
                        // uploaded.
                        if (this.gbCancelUpload)
                        {
                            MessageBox.Show("The upload was cancelled.", "Upload Cancelled", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                        else if (failureList != "")
                        {
                            MessageBox.Show("Number of files uploaded successfully: " + uploadCount + "\n\nThe following file(s) incurred errors while uploading: " + failureList, "Upload Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                        else if ((uploadCount > 0) && (cancelledList != ""))
                        {
                            MessageBox.Show("Number of files uploaded successfully: " + uploadCount + "\n\nThe following file(s) were not uploaded as requested: " + cancelledList, "Upload Successful", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        else if (uploadCount > 0)
                        {
                            MessageBox.Show("Number of files uploaded successfully: " + uploadCount.ToString(), "Upload Successful", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        else
                        {
                            MessageBox.Show("No files uploaded", "No Uploads", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        status.Dispose();
                        status = null;
                        GC.Collect();
                        if (this.chkDeleteAfterUpload.Checked && !this.gbCancelUpload)
                        {
                            // Clearing the box raises TextChanged, which drops the file list and
                            // disables Upload before the files themselves are deleted.
                            this.txtSelectFiles.Text = null;
                            this.DeleteUploadedFiles();
                        }
                    }
                    // The upload may have added new people or location values, so only those two
                    // lists are reloaded, even after a cancel in the edit loop.
                    this.ResetComboBoxesAfterUpload();
                }
                else
                {
                    MessageBox.Show("Not valid files to upload.", "File Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                this.Show();
                this.txtSelectFiles.Focus();
                this.txtSelectFiles.SelectAll();
            }
            catch
            {
                MessageBox.Show("Problem with upload.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Copies every form value into Storage before ImageInfo is built from it, so the records
        /// take these values. The exact, create-date and processing calls follow in that order.
        /// </summary>
        private void GetFileAttributes()
        {
            // With "Use file name as title?" ticked no title is sent, so each photo keeps its file
            // name as the title.
            this.Storage.Title = this.chkUseFileNameAsTitle.Checked ? "" : this.txtTitle.Text;
            this.Storage.Location = this.cmbLocation.Text;
            this.Storage.Event = this.cmbEvent.Text;
            this.Storage.Event2 = this.cmbEvent2.Text;
            this.Storage.Source = this.cmbSource.Text;
            this.Storage.Country = this.cmbCountry.Text;
            this.Storage.Day = this.txtDay.Text;
            this.Storage.Month = this.txtMonth.Text;
            this.Storage.Year = this.txtYear.Text;
            this.Storage.People = this.cmbPeople.Text;
            this.Storage.Description = this.txtDescription.Text;
            this.Storage.PhotoGroup = this.cmbPhotoGroup.Text;
            this.ImageData = new ImageInfo(this.Storage);
            if (this.chkLocationExact.Checked)
            {
                // The exact flags are applied only when their boxes are ticked. Each box is
                // enabled only by valid input in its fields.
                this.ImageData.PreciseLocation();
            }
            if (this.chkDateExact.Checked)
            {
                this.ImageData.PreciseDate();
            }
            if (this.Registry.UseCreateDate)
            {
                this.ImageData.UseCreateDate();
            }
            this.ImageData.ProcessNewRecords();
        }

        /// <summary>
        /// Opens the options dialog and reapplies the options that affect the form only when the
        /// user confirms with OK.
        /// </summary>
        private void btnOptions_Click(object sender, EventArgs e)
        {
            OptionForm options = new OptionForm(this.Registry);
            DialogResult result = options.ShowDialog();
            options.Dispose();
            if (result == DialogResult.OK)
            {
                this.CheckFormAffectingOptions();
            }
        }

        /// <summary>
        /// Adds the third column of each stored-procedure row to Storage's group list. Errors are
        /// shown to the user rather than thrown.
        /// </summary>
        private void GetGroupInfo()
        {
            SqlDataReader reader = null;
            try
            {
                SqlParameter[] parameters = new SqlParameter[] { new SqlParameter("@CurrentUserId", SqlDbType.Int) };
                parameters[0].Value = this.Storage.UserId;
                reader = SqlHelper.ExecuteReader(this.Storage.DbConnectString, CommandType.StoredProcedure, "Groups_GetGroupsByUserId", parameters);
                while (reader.Read())
                {
                    string item = reader.GetString(2);
                    this.Storage.AddToGroupList(item);
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show("Can't get group info" + exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                // Closes the reader, and so its connection, also when reading a row throws.
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// A new parameter is made per query because a SqlParameter can belong to only one
        /// command's collection. A null user name is sent as an empty string.
        /// </summary>
        private SqlParameter CreateUserNameParameter()
        {
            return new SqlParameter("@UserName", this.Storage.UserName ?? "");
        }

        /// <summary>
        /// Clears the shared selection list first so repeated refreshes do not duplicate album
        /// names.
        /// </summary>
        private void GetAlbumInfo()
        {
            string cmdText = "Select distinct AlbumName from Albums where ([Owner] = @UserName) order by AlbumName";
            SqlDataReader reader = SqlHelper.ExecuteReader(this.Storage.DbConnectString, CommandType.Text, cmdText, this.CreateUserNameParameter());
            this.selectGroups.ClearAll();
            while (reader.Read())
            {
                this.selectGroups.Add(reader.GetString(0));
            }
            reader.Close();
        }

        /// <summary>
        /// Reloads only the people and location lists while a status window shows progress. Errors
        /// are reported rather than thrown to btnUpload_Click.
        /// </summary>
        private void ResetComboBoxesAfterUpload()
        {
            try
            {
                frmTransferInfo info = new frmTransferInfo();
                info.Show();
                info.txtInfoBox.Text = "Getting people information.";
                info.Refresh();
                this.ResetSpecifiedComboBox((int)eComboBoxes.People);
                info.txtInfoBox.Text = "Getting location information.";
                info.Refresh();
                this.ResetSpecifiedComboBox((int)eComboBoxes.Location);
                info.Close();
                info.Dispose();
            }
            catch (Exception exception)
            {
                MessageBox.Show("Unable to update all database information" + exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Refills the combo box named by an eComboBoxes value. Each branch clears before adding,
        /// so repeated calls do not duplicate entries. The database branches select distinct
        /// non-null values for the current user, and the People and Location branches also rebuild
        /// Storage's matching lists.
        /// </summary>
        public void ResetSpecifiedComboBox(int _box)
        {
            SqlDataReader reader;
            string cmdText;
            if (_box == (int)eComboBoxes.People)
            {
                this.cmbPeople.Items.Clear();
                this.Storage.PeopleListClear();
                cmdText = "Select distinct People from Images where ([People] is not null) AND ([CreatedUser] = @UserName)";
                reader = SqlHelper.ExecuteReader(this.Storage.DbConnectString, CommandType.Text, cmdText, this.CreateUserNameParameter());
                while (reader.Read())
                {
                    string item = reader.GetString(0);
                    this.cmbPeople.Items.Add(item);
                    this.Storage.AddToPeopleList(item);
                }
                reader.Close();
            }
            if (_box == (int)eComboBoxes.Location)
            {
                this.cmbLocation.Items.Clear();
                this.Storage.LocationListClear();
                cmdText = "Select distinct Location from Images where ([Location] is not null) AND ([CreatedUser] = @UserName)";
                reader = SqlHelper.ExecuteReader(this.Storage.DbConnectString, CommandType.Text, cmdText, this.CreateUserNameParameter());
                while (reader.Read())
                {
                    string item = reader.GetString(0);
                    this.cmbLocation.Items.Add(item);
                    this.Storage.AddToLocationList(item);
                }
                reader.Close();
            }
            if (_box == (int)eComboBoxes.Event)
            {
                this.cmbEvent.Items.Clear();
                cmdText = "Select distinct Event from Images where ([Event] is not null) AND ([CreatedUser] = @UserName)";
                reader = SqlHelper.ExecuteReader(this.Storage.DbConnectString, CommandType.Text, cmdText, this.CreateUserNameParameter());
                while (reader.Read())
                {
                    this.cmbEvent.Items.Add(reader.GetString(0));
                }
                reader.Close();
            }
            if (_box == (int)eComboBoxes.Event2)
            {
                this.cmbEvent2.Items.Clear();
                cmdText = "Select distinct EventGroup from Images where ([EventGroup] is not null) AND ([CreatedUser] = @UserName)";
                reader = SqlHelper.ExecuteReader(this.Storage.DbConnectString, CommandType.Text, cmdText, this.CreateUserNameParameter());
                while (reader.Read())
                {
                    this.cmbEvent2.Items.Add(reader.GetString(0));
                }
                reader.Close();
            }
            if (_box == (int)eComboBoxes.Country)
            {
                this.cmbCountry.Items.Clear();
                cmdText = "Select distinct LocationCountry from Images where ([LocationCountry] is not null) AND ([CreatedUser] = @UserName)";
                reader = SqlHelper.ExecuteReader(this.Storage.DbConnectString, CommandType.Text, cmdText, this.CreateUserNameParameter());
                while (reader.Read())
                {
                    this.cmbCountry.Items.Add(reader.GetString(0));
                }
                reader.Close();
            }
            if (_box == (int)eComboBoxes.Source)
            {
                this.cmbSource.Items.Clear();
                // The fixed list starts with an empty entry so a blank source can still be picked
                // in this drop-down-only box.
                this.cmbSource.Items.Add("");
                this.cmbSource.Items.Add("camera");
                this.cmbSource.Items.Add("emailed");
                this.cmbSource.Items.Add("internet");
                this.cmbSource.Items.Add("Newspaper");
                this.cmbSource.Items.Add("scanned");
            }
            if (_box == (int)eComboBoxes.PhotoGroup)
            {
                this.cmbPhotoGroup.Items.Clear();
                // An empty first entry lets the user leave the photo group blank. Both lists are
                // sorted, so the empty entry stays first.
                this.cmbPhotoGroup.Items.Add("");
                SqlParameter[] parameters = new SqlParameter[] { new SqlParameter("@CurrentUserId", SqlDbType.Int) };
                parameters[0].Value = this.Storage.UserId;
                SqlDataReader groupReader = SqlHelper.ExecuteReader(this.Storage.DbConnectString, CommandType.StoredProcedure, "Groups_GetGroupsByUserId", parameters);
                while (groupReader.Read())
                {
                    this.cmbPhotoGroup.Items.Add(groupReader.GetString(2));
                }
                groupReader.Close();
            }
        }

        /// <summary>
        /// Runs on a pool thread with the progress form as callback. It first checks that the user
        /// has a blob database row, then uploads each record marked for upload, retrying up to
        /// RetryAttempts times. End is called in finally so the modal progress dialog is signalled
        /// on every path.
        /// </summary>
        private void StartUpload(object status)
        {
            IProgressCallback callback = status as IProgressCallback;
            Thread.Sleep(0);
            try
            {
                string blobQuery = "Select 'Server=' + @ServerAddress + ';' + [ConnStringNoServer] from BlobLocation B, Users U Where U.DefaultMDFID = B.MDFID and U.UserID = @UserId";
                SqlParameter[] blobParameters = new SqlParameter[] { new SqlParameter("@ServerAddress", SqlDbType.NVarChar), new SqlParameter("@UserId", SqlDbType.Int) };
                blobParameters[0].Value = this.Storage.DbIpAddress ?? "";
                blobParameters[1].Value = this.Storage.UserId;
                string sBlob = (string)SqlHelper.ExecuteScalar(this.Storage.DbConnectString, CommandType.Text, blobQuery, blobParameters);
                // When the query finds no row, the exception goes to the catch below, which shows
                // the message, and no file is uploaded.
                if (sBlob == null)
                {
                    throw new ArgumentNullException("sBlob", "No Blob database defined for user " + this.Storage.UserName + ". Refer to BlobLocation and make sure user has an IsActive mdf. (strSQL=" + blobQuery);
                }
                int length = this.Storage.FileNames.Length;
                callback.SetTotalMinMax(0, length);
                callback.SetTotalValue(0);
                int progress = 0;
                int sqlTimeOut = this.Registry.SqlTimeOut;
                int retryAttempts = this.Registry.RetryAttempts;
                string format = "";
                for (int i = 0; i < length; i++)
                {
                    // Cancellation is checked only between files. A file in progress is stopped
                    // through CurrentInsertObject by DoCancel.
                    if (this.gbCancelUpload)
                    {
                        break;
                    }
                    // Records not marked for upload are skipped. They do not advance the title
                    // count or the total progress.
                    if (this.ImageData.ImageData[i].bUploadImage)
                    {
                        progress++;
                        callback.SetTitleCount(progress, length);
                        format = "Total progress - Uploading " + progress + " of " + length;
                        callback.SetTotalText(format);
                        this.CurrentInsertObject = new Insert(this.Storage.DbConnectString, callback, sqlTimeOut);
                        // With RetryAttempts at 3, two failures show "(Retry 1)" and "(Retry 2)",
                        // and a third success stops the loop. When all tries fail, bSuccess stays
                        // unset and the file counts as not uploaded.
                        for (int j = 1; j <= retryAttempts; j++)
                        {
                            if (this.CurrentInsertObject.Image(this.ImageData.ImageData[i]))
                            {
                                this.ImageData.ImageData[i].bSuccess = true;
                                callback.UploadCount++;
                                break;
                            }
                            callback.SetTotalText(format + " (Retry " + j + ")");
                        }
                        this.CurrentInsertObject = null;
                        callback.IncrementTotalProgress(1);
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show("Problem starting upload: " + exception.Message, "Error in StartUpload", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                callback.End();
            }
        }

        /// <summary>
        /// Called to stop an upload. The field is copied to a local first, so the worker setting it
        /// to null between the test and the use cannot cause a null access.
        /// </summary>
        public void DoCancel()
        {
            this.gbCancelUpload = true;
            Insert currentInsert = this.CurrentInsertObject;
            if (currentInsert != null)
            {
                currentInsert.CancelUpload = true;
            }
        }

        /// <summary>
        /// Deletes only the files whose upload succeeded and that still exist, after confirmation
        /// when PromptForDelete is set. Without the prompt, deletion goes ahead.
        /// </summary>
        private void DeleteUploadedFiles()
        {
            try
            {
                DialogResult result = DialogResult.Yes;
                if (this.Registry.PromptForDelete)
                {
                    result = MessageBox.Show("Are you sure you want to delete your files?", "Delete Files?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                }
                if (result == DialogResult.Yes)
                {
                    foreach (ImageStruct image in this.ImageData.ImageData)
                    {
                        if (image.bSuccess && File.Exists(image.sFileName))
                        {
                            File.Delete(image.sFileName);
                        }
                    }
                    this.txtSelectFiles.Text = "";
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show("Problem deleting files: " + exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Reloads every list so values added elsewhere since login appear.
        /// </summary>
        private void btnResetInfo_Click(object sender, EventArgs e)
        {
            this.DefaultAllUserInfo("Resetting database information.  ");
        }

        /// <summary>
        /// Adds the chosen groups to Storage without clearing it first, so repeated use can add the
        /// same group again.
        /// </summary>
        private void btnConfigGroups_Click(object sender, EventArgs e)
        {
            this.selectGroups.SetTitle("Select your groups:");
            this.selectGroups.ShowDialog();
            ArrayList selectedGroups = this.selectGroups.GetSelectedGroups();
            foreach (string group in selectedGroups)
            {
                this.Storage.AddToGroupList(group);
            }
        }

        /// <summary>
        /// Replaces Storage's album list with the current selection each time the dialog closes.
        /// </summary>
        private void btnSelectAlbums_Click(object sender, EventArgs e)
        {
            this.selectGroups.SetTitle("Select your albums:");
            this.selectGroups.ShowDialog();
            ArrayList selectedGroups = this.selectGroups.GetSelectedGroups();
            this.Storage.AlbumListClear();
            foreach (string album in selectedGroups)
            {
                this.Storage.AddToAlbumList(album);
            }
        }

        /// <summary>
        /// Passed as int to ResetSpecifiedComboBox to name the list to reload. Values run from
        /// People = 0 to PhotoGroup = 8 in declaration order.
        /// </summary>
        public enum eComboBoxes
        {
            People,
            Location,
            Album,
            Album2,
            Country,
            Event,
            Event2,
            Source,
            PhotoGroup
        }
    }
}
