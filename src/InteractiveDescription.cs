/*
 * Edits one photo's details at a time in a modal dialog. SetupThisImage stores the photo and the
 * one before it, refills the people and location drop-downs from the shared DataStorage, writes
 * the photo's values into the fields and draws a scaled thumbnail. GetUpdatedInfo reads the fields
 * back on top of CurrentImage, so it only gives a meaningful result after SetupThisImage has run,
 * and it grows the DataStorage lists with any new names. The copy button reloads the text fields
 * from PreviousImage.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DbTool
{
	/// <summary>
	/// One-by-one review of the photos before the upload. The caller calls SetupThisImage before
	/// each ShowDialog on the same instance and reads GetUpdatedInfo afterwards. The buttons close
	/// it with Next = Yes, Previous = No, Upload = OK and Cancel = Abort.
	/// </summary>
	public class InteractiveDescription : Form
	{
		private PictureBox pbxThumbnail;
		private TextBox txtFileName;
		private CheckBox chkUploadImage;
		private Button btnCopyPrevious;
		private Label lblTitle;
		private TextBox txtTitle;
		private Label lblEvent;
		private TextBox txtEvent;
		private Label lblEvent2;
		private TextBox txtEvent2;
		private Label lblLocation;
		private ComboBox cmbLocation;
		private Label lblCountry;
		private TextBox txtCountry;
		private Label lblPeople;
		private ComboBox cmbPeople;
		private Label lblSource;
		private TextBox txtSource;
		private Label lblDate;
		private TextBox txtDay;
		private TextBox txtMonth;
		private TextBox txtYear;
		private Label lblDescription;
		private TextBox txtDescription;
		private Button btnPrevious;
		private Button btnNext;
		private Button btnUpload;
		private Button btnCancel;
		private System.ComponentModel.Container components = null;
		private DataStorage Storage;
		/// <summary>
		/// Set by SetupThisImage; GetUpdatedInfo starts from it, so members the dialog never shows,
		/// such as sFileName, go back as they came in.
		/// </summary>
		private ImageStruct CurrentImage;
		/// <summary>
		/// Only its text members reach the fields, through the copy button; its upload tick is
		/// never used.
		/// </summary>
		private ImageStruct PreviousImage;

		public InteractiveDescription(DataStorage StorageObj)
		{
			InitializeComponent();
			Storage = StorageObj;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				// The thumbnail bitmap is made in ShowThumbnail and is not in components, so it
				// needs its own disposal here.
				if (this.pbxThumbnail.Image != null)
				{
					this.pbxThumbnail.Image.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Shows photo _number of _total. _previous is what the copy button puts into the fields.
		/// </summary>
		public void SetupThisImage(ImageStruct _image, int _number, int _total, ImageStruct _previous)
		{
			CurrentImage = _image;
			PreviousImage = _previous;
			// For _number 3 and _total 10 the title reads Photo 3 of 10.
			this.Text = "Photo " + _number + " of " + _total;
			this.txtFileName.Text = Path.GetFileName(_image.sFileName);
			// The drop-downs are refilled each time, so names added for one photo are offered for
			// the next.
			this.cmbPeople.Items.Clear();
			for (int i = 0; i < Storage.PeopleListLength; i++)
			{
				this.cmbPeople.Items.Add(Storage.GetPeopleListItem(i));
			}
			this.cmbLocation.Items.Clear();
			for (int i = 0; i < Storage.LocationListLength; i++)
			{
				this.cmbLocation.Items.Add(Storage.GetLocationListItem(i));
			}
			// The combo texts are set after the lists are refilled, and a ComboBox's Text may hold
			// a name that is not among its items.
			ShowDetails(_image);
			this.chkUploadImage.Checked = _image.bUploadImage;
			ShowThumbnail(_image.sFileName);
		}

		/// <summary>
		/// Returns the shown photo with the edited fields and the upload tick written back. New
		/// people and location names are added to the DataStorage lists.
		/// </summary>
		public ImageStruct GetUpdatedInfo()
		{
			ImageStruct info = CurrentImage;
			info.sTitle = this.txtTitle.Text;
			info.sEvent = this.txtEvent.Text;
			info.sEvent2 = this.txtEvent2.Text;
			info.sSource = this.txtSource.Text;
			info.sLocation = this.cmbLocation.Text;
			info.sCountry = this.txtCountry.Text;
			info.sDay = this.txtDay.Text;
			info.sMonth = this.txtMonth.Text;
			info.sYear = this.txtYear.Text;
			info.sPeople = this.cmbPeople.Text;
			info.sDescription = this.txtDescription.Text;
			info.bUploadImage = this.chkUploadImage.Checked;
			// Blank names are skipped, and a name that ExistsInPeopleList reports is not added
			// again; the location list follows the same rule.
			if (info.sPeople != "" && !Storage.ExistsInPeopleList(info.sPeople))
			{
				Storage.AddToPeopleList(info.sPeople);
			}
			if (info.sLocation != "" && !Storage.ExistsInLocationList(info.sLocation))
			{
				Storage.AddToLocationList(info.sLocation);
			}
			return info;
		}

		/// <summary>
		/// Leaves the upload tick and thumbnail alone, which is why the copy button changes only
		/// the text fields.
		/// </summary>
		private void ShowDetails(ImageStruct _image)
		{
			this.txtTitle.Text = _image.sTitle;
			this.txtEvent.Text = _image.sEvent;
			this.txtEvent2.Text = _image.sEvent2;
			this.txtSource.Text = _image.sSource;
			this.cmbLocation.Text = _image.sLocation;
			this.txtCountry.Text = _image.sCountry;
			this.txtDay.Text = _image.sDay;
			this.txtMonth.Text = _image.sMonth;
			this.txtYear.Text = _image.sYear;
			this.cmbPeople.Text = _image.sPeople;
			this.txtDescription.Text = _image.sDescription;
		}

		/// <summary>
		/// The file is read into memory and closed before decoding, so it is not kept locked for
		/// the upload. A file that cannot be read leaves the box empty.
		/// </summary>
		private void ShowThumbnail(string sFileName)
		{
			// The box is emptied before the old bitmap is disposed, so it never holds a disposed
			// image.
			Image oldImage = this.pbxThumbnail.Image;
			this.pbxThumbnail.Image = null;
			if (oldImage != null)
			{
				oldImage.Dispose();
			}
			try
			{
				using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(sFileName)))
				using (Image img = Image.FromStream(stream))
				{
					// The smaller ratio wins, so the picture fits both ways and keeps its shape: a
					// 2000x1500 photo in the 216x200 box gives min(0.108, 0.133) = 0.108 and a
					// 216x162 thumbnail. Smaller photos are enlarged.
					double scale = Math.Min((double)this.pbxThumbnail.Width / img.Width, (double)this.pbxThumbnail.Height / img.Height);
					// Math.Max keeps each side at least one pixel for very narrow photos; the new
					// Bitmap draws its own pixels, so it outlives img and the stream.
					this.pbxThumbnail.Image = new Bitmap(img, Math.Max(1, (int)(img.Width * scale)), Math.Max(1, (int)(img.Height * scale)));
				}
			}
			catch
			{
			}
		}

		private void btnCopyPrevious_Click(object sender, EventArgs e)
		{
			ShowDetails(PreviousImage);
		}

		private void InitializeComponent()
		{
			this.pbxThumbnail = new PictureBox();
			this.txtFileName = new TextBox();
			this.chkUploadImage = new CheckBox();
			this.btnCopyPrevious = new Button();
			this.lblTitle = new Label();
			this.txtTitle = new TextBox();
			this.lblEvent = new Label();
			this.txtEvent = new TextBox();
			this.lblEvent2 = new Label();
			this.txtEvent2 = new TextBox();
			this.lblLocation = new Label();
			this.cmbLocation = new ComboBox();
			this.lblCountry = new Label();
			this.txtCountry = new TextBox();
			this.lblPeople = new Label();
			this.cmbPeople = new ComboBox();
			this.lblSource = new Label();
			this.txtSource = new TextBox();
			this.lblDate = new Label();
			this.txtDay = new TextBox();
			this.txtMonth = new TextBox();
			this.txtYear = new TextBox();
			this.lblDescription = new Label();
			this.txtDescription = new TextBox();
			this.btnPrevious = new Button();
			this.btnNext = new Button();
			this.btnUpload = new Button();
			this.btnCancel = new Button();
			((System.ComponentModel.ISupportInitialize)(this.pbxThumbnail)).BeginInit();
			this.SuspendLayout();
			// 
			// pbxThumbnail
			// 
			this.pbxThumbnail.BorderStyle = BorderStyle.Fixed3D;
			this.pbxThumbnail.Location = new Point(8, 8);
			this.pbxThumbnail.Name = "pbxThumbnail";
			this.pbxThumbnail.Size = new Size(216, 200);
			this.pbxThumbnail.SizeMode = PictureBoxSizeMode.CenterImage;
			this.pbxThumbnail.TabIndex = 0;
			this.pbxThumbnail.TabStop = false;
			// 
			// txtFileName
			// 
			this.txtFileName.BorderStyle = BorderStyle.None;
			this.txtFileName.Location = new Point(8, 216);
			this.txtFileName.Name = "txtFileName";
			this.txtFileName.ReadOnly = true;
			this.txtFileName.Size = new Size(216, 13);
			this.txtFileName.TabIndex = 1;
			this.txtFileName.TabStop = false;
			// 
			// chkUploadImage
			// 
			this.chkUploadImage.Location = new Point(8, 240);
			this.chkUploadImage.Name = "chkUploadImage";
			this.chkUploadImage.Size = new Size(216, 20);
			this.chkUploadImage.TabIndex = 2;
			this.chkUploadImage.Text = "Upload this photo?";
			// 
			// btnCopyPrevious
			// 
			this.btnCopyPrevious.Location = new Point(8, 268);
			this.btnCopyPrevious.Name = "btnCopyPrevious";
			this.btnCopyPrevious.Size = new Size(216, 23);
			this.btnCopyPrevious.TabIndex = 3;
			this.btnCopyPrevious.Text = "Copy pre&vious photo's details";
			this.btnCopyPrevious.Click += new EventHandler(this.btnCopyPrevious_Click);
			// 
			// lblTitle
			// 
			this.lblTitle.Location = new Point(232, 8);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new Size(360, 20);
			this.lblTitle.TabIndex = 4;
			this.lblTitle.Text = "Title:";
			this.lblTitle.TextAlign = ContentAlignment.BottomLeft;
			// 
			// txtTitle
			// 
			this.txtTitle.Location = new Point(232, 28);
			this.txtTitle.MaxLength = 255;
			this.txtTitle.Name = "txtTitle";
			this.txtTitle.Size = new Size(360, 20);
			this.txtTitle.TabIndex = 5;
			// 
			// lblEvent
			// 
			this.lblEvent.Location = new Point(232, 52);
			this.lblEvent.Name = "lblEvent";
			this.lblEvent.Size = new Size(176, 20);
			this.lblEvent.TabIndex = 6;
			this.lblEvent.Text = "Event:";
			this.lblEvent.TextAlign = ContentAlignment.BottomLeft;
			// 
			// txtEvent
			// 
			this.txtEvent.Location = new Point(232, 72);
			this.txtEvent.Name = "txtEvent";
			this.txtEvent.Size = new Size(176, 20);
			this.txtEvent.TabIndex = 7;
			// 
			// lblEvent2
			// 
			this.lblEvent2.Location = new Point(416, 52);
			this.lblEvent2.Name = "lblEvent2";
			this.lblEvent2.Size = new Size(176, 20);
			this.lblEvent2.TabIndex = 8;
			this.lblEvent2.Text = "Event Group:";
			this.lblEvent2.TextAlign = ContentAlignment.BottomLeft;
			// 
			// txtEvent2
			// 
			this.txtEvent2.Location = new Point(416, 72);
			this.txtEvent2.Name = "txtEvent2";
			this.txtEvent2.Size = new Size(176, 20);
			this.txtEvent2.TabIndex = 9;
			// 
			// lblLocation
			// 
			this.lblLocation.Location = new Point(232, 96);
			this.lblLocation.Name = "lblLocation";
			this.lblLocation.Size = new Size(240, 20);
			this.lblLocation.TabIndex = 10;
			this.lblLocation.Text = "Location:";
			this.lblLocation.TextAlign = ContentAlignment.BottomLeft;
			// 
			// cmbLocation
			// 
			this.cmbLocation.Location = new Point(232, 116);
			this.cmbLocation.Name = "cmbLocation";
			this.cmbLocation.Size = new Size(240, 21);
			this.cmbLocation.Sorted = true;
			this.cmbLocation.TabIndex = 11;
			// 
			// lblCountry
			// 
			this.lblCountry.Location = new Point(480, 96);
			this.lblCountry.Name = "lblCountry";
			this.lblCountry.Size = new Size(112, 20);
			this.lblCountry.TabIndex = 12;
			this.lblCountry.Text = "Country:";
			this.lblCountry.TextAlign = ContentAlignment.BottomLeft;
			// 
			// txtCountry
			// 
			this.txtCountry.Location = new Point(480, 116);
			this.txtCountry.Name = "txtCountry";
			this.txtCountry.Size = new Size(112, 20);
			this.txtCountry.TabIndex = 13;
			// 
			// lblPeople
			// 
			this.lblPeople.Location = new Point(232, 140);
			this.lblPeople.Name = "lblPeople";
			this.lblPeople.Size = new Size(360, 20);
			this.lblPeople.TabIndex = 14;
			this.lblPeople.Text = "People:";
			this.lblPeople.TextAlign = ContentAlignment.BottomLeft;
			// 
			// cmbPeople
			// 
			this.cmbPeople.Location = new Point(232, 160);
			this.cmbPeople.Name = "cmbPeople";
			this.cmbPeople.Size = new Size(360, 21);
			this.cmbPeople.Sorted = true;
			this.cmbPeople.TabIndex = 15;
			// 
			// lblSource
			// 
			this.lblSource.Location = new Point(232, 184);
			this.lblSource.Name = "lblSource";
			this.lblSource.Size = new Size(128, 20);
			this.lblSource.TabIndex = 16;
			this.lblSource.Text = "Source:";
			this.lblSource.TextAlign = ContentAlignment.BottomLeft;
			// 
			// txtSource
			// 
			this.txtSource.Location = new Point(232, 204);
			this.txtSource.Name = "txtSource";
			this.txtSource.Size = new Size(128, 20);
			this.txtSource.TabIndex = 17;
			// 
			// lblDate
			// 
			this.lblDate.Location = new Point(368, 184);
			this.lblDate.Name = "lblDate";
			this.lblDate.Size = new Size(160, 20);
			this.lblDate.TabIndex = 18;
			this.lblDate.Text = "Date (DD MM YYYY):";
			this.lblDate.TextAlign = ContentAlignment.BottomLeft;
			// 
			// txtDay
			// 
			this.txtDay.Location = new Point(368, 204);
			this.txtDay.MaxLength = 2;
			this.txtDay.Name = "txtDay";
			this.txtDay.Size = new Size(24, 20);
			this.txtDay.TabIndex = 19;
			// 
			// txtMonth
			// 
			this.txtMonth.Location = new Point(400, 204);
			this.txtMonth.MaxLength = 2;
			this.txtMonth.Name = "txtMonth";
			this.txtMonth.Size = new Size(24, 20);
			this.txtMonth.TabIndex = 20;
			// 
			// txtYear
			// 
			this.txtYear.Location = new Point(432, 204);
			this.txtYear.MaxLength = 4;
			this.txtYear.Name = "txtYear";
			this.txtYear.Size = new Size(48, 20);
			this.txtYear.TabIndex = 21;
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new Point(232, 228);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new Size(360, 20);
			this.lblDescription.TabIndex = 22;
			this.lblDescription.Text = "Description:";
			this.lblDescription.TextAlign = ContentAlignment.BottomLeft;
			// 
			// txtDescription
			// 
			this.txtDescription.AcceptsReturn = true;
			this.txtDescription.Location = new Point(232, 248);
			this.txtDescription.MaxLength = 8000;
			this.txtDescription.Multiline = true;
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.ScrollBars = ScrollBars.Vertical;
			this.txtDescription.Size = new Size(360, 80);
			this.txtDescription.TabIndex = 23;
			// 
			// btnPrevious
			// 
			this.btnPrevious.DialogResult = DialogResult.No;
			this.btnPrevious.Location = new Point(264, 340);
			this.btnPrevious.Name = "btnPrevious";
			this.btnPrevious.Size = new Size(75, 23);
			this.btnPrevious.TabIndex = 24;
			this.btnPrevious.Text = "< &Previous";
			// 
			// btnNext
			// 
			this.btnNext.DialogResult = DialogResult.Yes;
			this.btnNext.Location = new Point(347, 340);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new Size(75, 23);
			this.btnNext.TabIndex = 25;
			this.btnNext.Text = "&Next >";
			// 
			// btnUpload
			// 
			this.btnUpload.DialogResult = DialogResult.OK;
			this.btnUpload.Location = new Point(434, 340);
			this.btnUpload.Name = "btnUpload";
			this.btnUpload.Size = new Size(75, 23);
			this.btnUpload.TabIndex = 26;
			this.btnUpload.Text = "&Upload";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = DialogResult.Abort;
			this.btnCancel.Location = new Point(517, 340);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 23);
			this.btnCancel.TabIndex = 27;
			this.btnCancel.Text = "&Cancel";
			// 
			// InteractiveDescription
			// 
			this.AutoScaleBaseSize = new Size(5, 13);
			this.ClientSize = new Size(600, 372);
			this.Controls.AddRange(new Control[] {
				this.btnCancel,
				this.btnUpload,
				this.btnNext,
				this.btnPrevious,
				this.txtDescription,
				this.lblDescription,
				this.txtYear,
				this.txtMonth,
				this.txtDay,
				this.lblDate,
				this.txtSource,
				this.lblSource,
				this.cmbPeople,
				this.lblPeople,
				this.txtCountry,
				this.lblCountry,
				this.cmbLocation,
				this.lblLocation,
				this.txtEvent2,
				this.lblEvent2,
				this.txtEvent,
				this.lblEvent,
				this.txtTitle,
				this.lblTitle,
				this.btnCopyPrevious,
				this.chkUploadImage,
				this.txtFileName,
				this.pbxThumbnail});
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InteractiveDescription";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Photo Details";
			((System.ComponentModel.ISupportInitialize)(this.pbxThumbnail)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
