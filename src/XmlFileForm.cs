/*
 * Lets the user step through a set of photo files, edit a few properties of each, rotate or drop
 * photos, and, in the save mode, write the kept photos' properties to an XML file. Per-photo data
 * lives in completeInfoStruct, indexed in step with fileName, and currentImageId picks the photo
 * on screen. An entry is filled from the public infoToUse defaults the first time SetupImage shows
 * it. After that, SaveInfo copies the edited controls back into the entry before every move, and
 * ResetInfoOnForm copies the entry into the controls. The constructor shows no photo itself, so
 * SetupImage is called once after construction, with infoToUse already set.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace DbTool
{
	public class XmlFileForm : Form
	{
		/// <summary>
		/// The constructor maps its int argument onto these by the default enum values, so 0 is
		/// UpdateForm and 1 is UploadForm.
		/// </summary>
		private enum eFormType {UpdateForm, UploadForm};
		private enum eWhichWay {Next, Prev};
		
		/// <summary>
		/// Properties kept for one photo. bImageEdited means the entry has been filled from
		/// infoToUse, and bUploadImage means the photo stays in the output. Only title, people,
		/// location and description are edited on the form; the other fields keep the infoToUse
		/// values.
		/// </summary>
		public struct infoStruct
		{
			public string sFileName;
			public string sTitle;
			public string sEvent;
			public string sEvent2;
			public string sSource;
			public string sLocation;
			public string sCountry;
			public string sDay;
			public string sMonth;
			public string sYear;
			public string sPeople;
			public string sDescription;
			public bool bPreciseLocation;
			public bool bPreciseDate;
			public bool bUploadImage;
			public bool bImageEdited;
		};
		
		private System.ComponentModel.Container components = null;

		// UI stuff
		private System.Windows.Forms.Button btnResetForm;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancelAll;
		private System.Windows.Forms.GroupBox grpImageProperties;
		private System.Windows.Forms.Button btnRotateClk;
		/// <summary>
		/// Default values copied into each photo's entry on its first showing, so they are set
		/// before SetupImage first runs.
		/// </summary>
		public XmlFileForm.infoStruct infoToUse;
		private System.Windows.Forms.TextBox txtInterFileName;
		private System.Windows.Forms.Label lblInterFileName;
		private System.Windows.Forms.Label lblInterLocation;
		private System.Windows.Forms.ComboBox cmbInterLocation;
		private System.Windows.Forms.ComboBox cmbInterPeople;
		private System.Windows.Forms.PictureBox pbxThumbnail;
		private System.Windows.Forms.Label lblInterDescription;
		private System.Windows.Forms.Label lblInterPeople;
		private System.Windows.Forms.Label lblInterTitle;
		private System.Windows.Forms.TextBox txtInterDescription;
		private System.Windows.Forms.TextBox txtInterTitle;
		private System.Windows.Forms.Button btnPrev;
		private System.Windows.Forms.Button btnRemoveImage;
		/// <summary>
		/// One entry per file, at the same index as fileName. It is sized in the constructor and
		/// never resized, so removed photos keep their slot.
		/// </summary>
		private XmlFileForm.infoStruct[] completeInfoStruct;
		private string[] fileName;
		private int totalFiles;
		/// <summary>
		/// Designer size and left edge of the thumbnail box, captured in the constructor before any
		/// resizing; every thumbnail is scaled and placed against these values.
		/// </summary>
		private int defaultPbxHeight;
		private int defaultPbxWidth;
		private int defaultPbxLeftValue;
		/// <summary>
		/// Photos still marked for output. It starts at totalFiles and drops by one per removal,
		/// and the form closes when it reaches 0.
		/// </summary>
		private int numberOfFilesToUpload;
		private int currentImageId = -1;
		/// <summary>
		/// One-based position of the shown photo, used for the title bar.
		/// </summary>
		private int currentImageNumber;
		private System.Windows.Forms.Button btnNext;
		private XmlFileForm.eFormType eThisFormType;

		public XmlFileForm(int iFormType, string[] sFileNames)
		{
			InitializeComponent();
			fileName = sFileNames;
			// Any value other than 0 gives the upload labels below.
			eThisFormType = ((XmlFileForm.eFormType)iFormType);
			if(eThisFormType==XmlFileForm.eFormType.UpdateForm)
			{
				btnOk.Text = "&Save";
				btnCancelAll.Text = "&Exit";
			}
			else
			{
				btnOk.Text = "&Upload";
				btnCancelAll.Text = "&Cancel";
			}
			defaultPbxWidth = pbxThumbnail.Width;
			defaultPbxHeight = pbxThumbnail.Height;
			defaultPbxLeftValue = pbxThumbnail.Left;
			totalFiles = sFileNames.Length;
			numberOfFilesToUpload = totalFiles;
			completeInfoStruct = new infoStruct[totalFiles];
			currentImageId = 0;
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
			base.Dispose( disposing );
		}

		public void SetupImage()
		{
			this.txtInterFileName.Text = Path.GetFileName(fileName[this.currentImageId]);
			
			// Only the first visit fills the entry from the defaults. Later visits keep what
			// SaveInfo stored, so edits survive moving back and forth.
			if(!completeInfoStruct[this.currentImageId].bImageEdited)
			{
				//populate the struct with data from here
				completeInfoStruct[this.currentImageId].sFileName = this.txtInterFileName.Text;
				completeInfoStruct[this.currentImageId].bPreciseLocation = this.infoToUse.bPreciseLocation;
				completeInfoStruct[this.currentImageId].bPreciseDate = this.infoToUse.bPreciseDate;
				completeInfoStruct[this.currentImageId].sTitle = this.infoToUse.sTitle;
				completeInfoStruct[this.currentImageId].sEvent = this.infoToUse.sEvent;
				completeInfoStruct[this.currentImageId].sEvent2 = this.infoToUse.sEvent2;
				completeInfoStruct[this.currentImageId].sSource = this.infoToUse.sSource;
				completeInfoStruct[this.currentImageId].sLocation = this.infoToUse.sLocation;
				completeInfoStruct[this.currentImageId].sCountry = this.infoToUse.sCountry;
				completeInfoStruct[this.currentImageId].sDay = this.infoToUse.sDay;
				completeInfoStruct[this.currentImageId].sMonth = this.infoToUse.sMonth;
				completeInfoStruct[this.currentImageId].sYear = this.infoToUse.sYear;
				completeInfoStruct[this.currentImageId].sPeople = this.infoToUse.sPeople;
				completeInfoStruct[this.currentImageId].sDescription = this.infoToUse.sDescription;
				completeInfoStruct[this.currentImageId].bImageEdited = true;
				completeInfoStruct[this.currentImageId].bUploadImage = true;
			}
			// At index 2 of 5 files the title reads "Image Properties 3 of 5"; the count is the
			// full list, with removed photos included.
			this.currentImageNumber = this.currentImageId+1;
			this.Text = "Image Properties "+this.currentImageNumber+" of "+this.completeInfoStruct.Length;
			ResetInfoOnForm();
			DisplayThumbnailInBox(fileName[this.currentImageId]);
		}

		/// <summary>
		/// Loads the four editable fields of the current entry into the controls, replacing
		/// whatever was typed since the last SaveInfo.
		/// </summary>
		private void ResetInfoOnForm()
		{
			this.txtInterTitle.Text = completeInfoStruct[this.currentImageId].sTitle;
			this.cmbInterPeople.Text = completeInfoStruct[this.currentImageId].sPeople;
			this.cmbInterLocation.Text = completeInfoStruct[this.currentImageId].sLocation;
			this.txtInterDescription.Text = completeInfoStruct[this.currentImageId].sDescription;
		}		

		/// <summary>
		/// Any load or resize error is reported in a message box and not rethrown.
		/// </summary>
		private void DisplayThumbnailInBox(string sFileName)
		{
			try
			{
				// The box is hidden while its image, size and position change, and shown again
				// once all three are set.
				this.pbxThumbnail.Hide();
				int iImgWidth, iImgHeight;
				bool bCentre = false;
				// The using block releases the source file once the thumbnail exists, so Rotate90
				// can later delete and replace that file.
				using (Image img = Image.FromFile(sFileName))
				{
					// Scales the photo, keeping its aspect ratio, until its width or its height
					// meets the default box size. For a 4000x3000 photo in the 216x200 box, the
					// thumbnail is 216 wide and 216*3000/4000 = 162 high. A photo at least as wide
					// for its height as the box is treated as landscape.
					if(img.Width*defaultPbxHeight>=img.Height*defaultPbxWidth) // landscape
					{
						iImgWidth = defaultPbxWidth;
						// The multiplication happens before the integer division, so precision is
						// not lost. Wide images therefore end up no taller than the box.
						iImgHeight = Convert.ToInt32(defaultPbxWidth * img.Height/img.Width);
					}
					else //portrait
					{
						// Portrait case: a 3000x4000 photo gives 200*3000/4000 = 150 wide and 200
						// high. Because the photo is narrower for its height than the box, the
						// width always stays below the box width.
						iImgWidth = Convert.ToInt32(defaultPbxHeight * img.Width/img.Height);
						iImgHeight = defaultPbxHeight;
						bCentre=true;
					}

					Image imgThumb = img.GetThumbnailImage(iImgWidth, iImgHeight, null, System.IntPtr.Zero);
					// The previous thumbnail is released once the new one has replaced it.
					Image imgOld = this.pbxThumbnail.Image;
					this.pbxThumbnail.Image = imgThumb;
					if(imgOld != null) imgOld.Dispose();
					this.pbxThumbnail.Width = iImgWidth;
					this.pbxThumbnail.Height = iImgHeight;
				}
				// The file name box follows the thumbnail width so that it spans the picture.
				this.txtInterFileName.Size = new Size(this.pbxThumbnail.Width,13);
				if(bCentre)
				{

					// Centres a portrait thumbnail within the box width. For the 150-wide example,
					// (216-150)/2 = 33 pixels are added to the left edge.
					int iSpare = (this.defaultPbxWidth - this.pbxThumbnail.Width)/2;
					this.pbxThumbnail.Left = this.defaultPbxLeftValue + iSpare;
				}
				else
				{
					// Landscape thumbnails fill the box width, so they sit at the default left
					// edge.
					this.pbxThumbnail.Left = this.defaultPbxLeftValue;
				}
				
				this.pbxThumbnail.Show();
			}
			catch(Exception ex)
			{
				MessageBox.Show("Not so good: "+ex.Message,"ERROR 15");
			}
		
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnResetForm = new System.Windows.Forms.Button();
			this.btnRemoveImage = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancelAll = new System.Windows.Forms.Button();
			this.grpImageProperties = new System.Windows.Forms.GroupBox();
			this.btnNext = new System.Windows.Forms.Button();
			this.btnPrev = new System.Windows.Forms.Button();
			this.btnRotateClk = new System.Windows.Forms.Button();
			this.txtInterFileName = new System.Windows.Forms.TextBox();
			this.lblInterFileName = new System.Windows.Forms.Label();
			this.lblInterLocation = new System.Windows.Forms.Label();
			this.cmbInterLocation = new System.Windows.Forms.ComboBox();
			this.cmbInterPeople = new System.Windows.Forms.ComboBox();
			this.pbxThumbnail = new System.Windows.Forms.PictureBox();
			this.lblInterDescription = new System.Windows.Forms.Label();
			this.lblInterPeople = new System.Windows.Forms.Label();
			this.lblInterTitle = new System.Windows.Forms.Label();
			this.txtInterDescription = new System.Windows.Forms.TextBox();
			this.txtInterTitle = new System.Windows.Forms.TextBox();
			this.grpImageProperties.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnResetForm
			// 
			this.btnResetForm.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnResetForm.Location = new System.Drawing.Point(784, 54);
			this.btnResetForm.Name = "btnResetForm";
			this.btnResetForm.Size = new System.Drawing.Size(96, 23);
			this.btnResetForm.TabIndex = 7;
			this.btnResetForm.Text = "&Default Form";
			this.btnResetForm.Click += new System.EventHandler(this.btnResetForm_Click);
			// 
			// btnRemoveImage
			// 
			this.btnRemoveImage.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnRemoveImage.Location = new System.Drawing.Point(784, 86);
			this.btnRemoveImage.Name = "btnRemoveImage";
			this.btnRemoveImage.Size = new System.Drawing.Size(96, 24);
			this.btnRemoveImage.TabIndex = 8;
			this.btnRemoveImage.Text = "&Remove Image";
			this.btnRemoveImage.Click += new System.EventHandler(this.btnRemoveImage_Click);
			// 
			// btnOk
			// 
			this.btnOk.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnOk.Location = new System.Drawing.Point(784, 22);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(96, 24);
			this.btnOk.TabIndex = 6;
			this.btnOk.Text = "&Upload";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancelAll
			// 
			this.btnCancelAll.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnCancelAll.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.btnCancelAll.Location = new System.Drawing.Point(784, 118);
			this.btnCancelAll.Name = "btnCancelAll";
			this.btnCancelAll.Size = new System.Drawing.Size(96, 24);
			this.btnCancelAll.TabIndex = 9;
			this.btnCancelAll.Text = "&Cancel";
			this.btnCancelAll.Click += new System.EventHandler(this.btnCancelAll_Click);
			// 
			// grpImageProperties
			// 
			this.grpImageProperties.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.grpImageProperties.Controls.Add(this.btnNext);
			this.grpImageProperties.Controls.Add(this.btnPrev);
			this.grpImageProperties.Controls.Add(this.btnRotateClk);
			this.grpImageProperties.Controls.Add(this.txtInterFileName);
			this.grpImageProperties.Controls.Add(this.lblInterFileName);
			this.grpImageProperties.Controls.Add(this.lblInterLocation);
			this.grpImageProperties.Controls.Add(this.cmbInterLocation);
			this.grpImageProperties.Controls.Add(this.cmbInterPeople);
			this.grpImageProperties.Controls.Add(this.pbxThumbnail);
			this.grpImageProperties.Controls.Add(this.lblInterDescription);
			this.grpImageProperties.Controls.Add(this.lblInterPeople);
			this.grpImageProperties.Controls.Add(this.lblInterTitle);
			this.grpImageProperties.Controls.Add(this.txtInterDescription);
			this.grpImageProperties.Controls.Add(this.txtInterTitle);
			this.grpImageProperties.Location = new System.Drawing.Point(8, 6);
			this.grpImageProperties.Name = "grpImageProperties";
			this.grpImageProperties.Size = new System.Drawing.Size(768, 296);
			this.grpImageProperties.TabIndex = 5;
			this.grpImageProperties.TabStop = false;
			this.grpImageProperties.Text = "Edit image properties";
			// 
			// btnNext
			// 
			this.btnNext.Location = new System.Drawing.Point(160, 264);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(72, 24);
			this.btnNext.TabIndex = 39;
			this.btnNext.Text = "&Next";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// btnPrev
			// 
			this.btnPrev.Location = new System.Drawing.Point(16, 264);
			this.btnPrev.Name = "btnPrev";
			this.btnPrev.Size = new System.Drawing.Size(72, 24);
			this.btnPrev.TabIndex = 38;
			this.btnPrev.Text = "&Previous";
			this.btnPrev.Click += new System.EventHandler(this.btnPrev_Click);
			// 
			// btnRotateClk
			// 
			this.btnRotateClk.Location = new System.Drawing.Point(88, 264);
			this.btnRotateClk.Name = "btnRotateClk";
			this.btnRotateClk.Size = new System.Drawing.Size(72, 24);
			this.btnRotateClk.TabIndex = 37;
			this.btnRotateClk.Text = "Rotate 90°";
			this.btnRotateClk.Click += new System.EventHandler(this.btnRotateClk_Click);
			// 
			// txtInterFileName
			// 
			this.txtInterFileName.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtInterFileName.Location = new System.Drawing.Point(16, 40);
			this.txtInterFileName.MaxLength = 255;
			this.txtInterFileName.Name = "txtInterFileName";
			this.txtInterFileName.ReadOnly = true;
			this.txtInterFileName.Size = new System.Drawing.Size(208, 13);
			this.txtInterFileName.TabIndex = 36;
			this.txtInterFileName.Text = "";
			// 
			// lblInterFileName
			// 
			this.lblInterFileName.Location = new System.Drawing.Point(16, 24);
			this.lblInterFileName.Name = "lblInterFileName";
			this.lblInterFileName.Size = new System.Drawing.Size(64, 13);
			this.lblInterFileName.TabIndex = 35;
			this.lblInterFileName.Text = "File Name:";
			this.lblInterFileName.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// lblInterLocation
			// 
			this.lblInterLocation.Location = new System.Drawing.Point(240, 104);
			this.lblInterLocation.Name = "lblInterLocation";
			this.lblInterLocation.Size = new System.Drawing.Size(96, 16);
			this.lblInterLocation.TabIndex = 31;
			this.lblInterLocation.Text = "Location";
			// 
			// cmbInterLocation
			// 
			this.cmbInterLocation.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right) | System.Windows.Forms.AnchorStyles.Left);
			this.cmbInterLocation.Location = new System.Drawing.Point(240, 120);
			this.cmbInterLocation.Name = "cmbInterLocation";
			this.cmbInterLocation.Size = new System.Drawing.Size(520, 21);
			this.cmbInterLocation.Sorted = true;
			this.cmbInterLocation.TabIndex = 3;
			// 
			// cmbInterPeople
			// 
			this.cmbInterPeople.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right) | System.Windows.Forms.AnchorStyles.Left);
			this.cmbInterPeople.Location = new System.Drawing.Point(240, 80);
			this.cmbInterPeople.Name = "cmbInterPeople";
			this.cmbInterPeople.Size = new System.Drawing.Size(520, 21);
			this.cmbInterPeople.Sorted = true;
			this.cmbInterPeople.TabIndex = 2;
			// 
			// pbxThumbnail
			// 
			this.pbxThumbnail.BackColor = System.Drawing.SystemColors.Control;
			this.pbxThumbnail.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pbxThumbnail.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbxThumbnail.Location = new System.Drawing.Point(16, 56);
			this.pbxThumbnail.Name = "pbxThumbnail";
			this.pbxThumbnail.Size = new System.Drawing.Size(216, 200);
			this.pbxThumbnail.TabIndex = 26;
			this.pbxThumbnail.TabStop = false;
			// 
			// lblInterDescription
			// 
			this.lblInterDescription.Location = new System.Drawing.Point(240, 144);
			this.lblInterDescription.Name = "lblInterDescription";
			this.lblInterDescription.Size = new System.Drawing.Size(96, 16);
			this.lblInterDescription.TabIndex = 18;
			this.lblInterDescription.Text = "Description";
			// 
			// lblInterPeople
			// 
			this.lblInterPeople.Location = new System.Drawing.Point(240, 64);
			this.lblInterPeople.Name = "lblInterPeople";
			this.lblInterPeople.Size = new System.Drawing.Size(96, 16);
			this.lblInterPeople.TabIndex = 17;
			this.lblInterPeople.Text = "People";
			// 
			// lblInterTitle
			// 
			this.lblInterTitle.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.lblInterTitle.Location = new System.Drawing.Point(240, 24);
			this.lblInterTitle.Name = "lblInterTitle";
			this.lblInterTitle.Size = new System.Drawing.Size(96, 16);
			this.lblInterTitle.TabIndex = 16;
			this.lblInterTitle.Text = "Title";
			// 
			// txtInterDescription
			// 
			this.txtInterDescription.AcceptsReturn = true;
			this.txtInterDescription.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Right) 
				| System.Windows.Forms.AnchorStyles.Left);
			this.txtInterDescription.Location = new System.Drawing.Point(240, 160);
			this.txtInterDescription.MaxLength = 8000;
			this.txtInterDescription.Multiline = true;
			this.txtInterDescription.Name = "txtInterDescription";
			this.txtInterDescription.Size = new System.Drawing.Size(520, 128);
			this.txtInterDescription.TabIndex = 4;
			this.txtInterDescription.Text = "";
			// 
			// txtInterTitle
			// 
			this.txtInterTitle.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right) | System.Windows.Forms.AnchorStyles.Left);
			this.txtInterTitle.Location = new System.Drawing.Point(240, 40);
			this.txtInterTitle.MaxLength = 255;
			this.txtInterTitle.Name = "txtInterTitle";
			this.txtInterTitle.Size = new System.Drawing.Size(520, 20);
			this.txtInterTitle.TabIndex = 1;
			this.txtInterTitle.Text = "";
			// 
			// XmlFileForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(888, 309);
			this.Controls.Add(this.btnResetForm);
			this.Controls.Add(this.btnRemoveImage);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancelAll);
			this.Controls.Add(this.grpImageProperties);
			this.Name = "XmlFileForm";
			this.Text = "Image Properties";
			this.grpImageProperties.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Only the save mode is handled here: the current edits are stored, a file is chosen, and
		/// the XML is built and written.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			if(this.eThisFormType==XmlFileForm.eFormType.UpdateForm)
			{
				// Stores the on-screen edits first; otherwise the photo being shown would be
				// written with its older values.
				SaveInfo();
				SaveFileDialog saveDialog = new SaveFileDialog();
				saveDialog.Filter = "Image Files(*.xml)|*.XML";
				saveDialog.FileName = "Picture Info.xml";
				saveDialog.FilterIndex = 2;
				saveDialog.RestoreDirectory = true;
				if(saveDialog.ShowDialog()==DialogResult.OK)
				{	
					// we create the newly element
					System.Xml.XmlDocument xmlDoc = new XmlDocument();
					// This writer produces a short file with a Root element. xmlDoc.Save then
					// writes the same path again, so the saved file ends with a pictures root
					// holding one file element per kept photo.
					System.Xml.XmlTextWriter writer = new XmlTextWriter(saveDialog.FileName, System.Text.Encoding.UTF8);
					writer.Formatting = System.Xml.Formatting.Indented;
					// Write the Xml declaration. 
					writer.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'"); 
					// Write the root element
					writer.WriteStartElement("Root"); 
					writer.Close();
					// we load the info into the document
					xmlDoc.LoadXml("<pictures></pictures>");
					// we create the new node
					createXmlFile(xmlDoc); 
					// we load save the document
					xmlDoc.Save(saveDialog.FileName);
					saveDialog.Dispose();
					saveDialog = null;
				} 
			} 
		}	

		/// <summary>
		/// Copies the four controls into the current entry and marks that photo for output again.
		/// </summary>
		private void SaveInfo()
		{
			this.completeInfoStruct[this.currentImageId].sTitle = this.txtInterTitle.Text;
			this.completeInfoStruct[this.currentImageId].sPeople = this.cmbInterPeople.Text;
			this.completeInfoStruct[this.currentImageId].sLocation = this.cmbInterLocation.Text;
			this.completeInfoStruct[this.currentImageId].sDescription = this.txtInterDescription.Text;
			this.completeInfoStruct[this.currentImageId].bUploadImage = true;
		}

		/// <summary>
		/// Moves currentImageId one step in the given direction until it lands on a photo that is
		/// either unvisited or still marked for output, so removed photos are skipped. With 3 files
		/// and photo 1 removed, Next from 0 goes to 2, and Next from 2 wraps to 0.
		/// </summary>
		private void GetNextImageId(XmlFileForm.eWhichWay eNextPrev)
		{
			bool bContinue = true;
			bool bUploadFile = false;
			while(bContinue && !bUploadFile)
			{
				if(eNextPrev==XmlFileForm.eWhichWay.Next)
				{
					this.currentImageId++;
				}
				else
				{
					this.currentImageId--;
				}
				// Wraps from past the last index to 0 and from below 0 to the last index.
				if(this.currentImageId>=totalFiles)
				{
					this.currentImageId=0;
				}
				else if(this.currentImageId<0)
				{
					this.currentImageId = this.totalFiles-1;
				}
				// An unvisited photo has bImageEdited false, which ends the loop just as a kept
				// photo does.
				bContinue = this.completeInfoStruct[currentImageId].bImageEdited;
				bUploadFile = this.completeInfoStruct[currentImageId].bUploadImage;
			}
		}
		
		
		/// <summary>
		/// Saving before the move keeps the current photo's edits; SetupImage then shows the photo
		/// that GetNextImageId picked.
		/// </summary>
		private void btnNext_Click(object sender, System.EventArgs e)
		{
			//save image info
			SaveInfo();
			GetNextImageId(XmlFileForm.eWhichWay.Next);
			SetupImage();
		}

		/// <summary>
		/// Same steps as Next, but moving backwards with wrap-around.
		/// </summary>
		private void btnPrev_Click(object sender, System.EventArgs e)
		{
			//save image info
			SaveInfo();
			GetNextImageId(XmlFileForm.eWhichWay.Prev);
			SetupImage();
		}

		/// <summary>
		/// Discards unsaved typing by reloading the stored entry; it does not go back to the
		/// infoToUse defaults.
		/// </summary>
		private void btnResetForm_Click(object sender, System.EventArgs e)
		{
			ResetInfoOnForm();
		}

		private void btnRemoveImage_Click(object sender, System.EventArgs e)
		{
			// The photo is only flagged and stays in completeInfoStruct; createXmlFile leaves it
			// out of the XML.
			this.completeInfoStruct[this.currentImageId].bUploadImage = false;			
			numberOfFilesToUpload--;
			// The title keeps the removed photo's number and the full list length.
			this.Text = "Image Properties "+this.currentImageNumber+" of "+this.completeInfoStruct.Length;
			// With photos left, the next kept or unvisited one is shown. SaveInfo is not called
			// here, so the removed photo's flag stays false.
			if(numberOfFilesToUpload>0)
			{
				GetNextImageId(XmlFileForm.eWhichWay.Next);
				SetupImage();
			}
			else
			{
				// close
				Close();
			}
		}

		/// <summary>
		/// Rotates the file on disk, then redraws the thumbnail from it; errors from either step
		/// are shown in a message box.
		/// </summary>
		private void btnRotateClk_Click(object sender, System.EventArgs e)
		{
			try
			{
				Rotate90(fileName[this.currentImageId]);
				DisplayThumbnailInBox(fileName[this.currentImageId]);
			}
			catch(Exception ex)
			{
				MessageBox.Show("Rotate fail: "+ex.Message,"ERROR 20");			
			}
			
		}

		/// <summary>
		/// Rewrites the file rotated by 90 degrees. The image is saved as JPEG with the rotate
		/// transformation to the same path with .temp appended; then the original is deleted and
		/// the temp file takes its name. The output is JPEG whatever the source format.
		/// </summary>
		public static void Rotate90(string fileName)
		{        			
			using (Image img = Image.FromFile(fileName))
			{
				string stemp = fileName + ".temp";
				System.Drawing.Imaging.ImageCodecInfo myImageCodecInfo;
				System.Drawing.Imaging.Encoder myEncoder;
				System.Drawing.Imaging.EncoderParameter myEncoderParameter;
				System.Drawing.Imaging.EncoderParameters myEncoderParameters;
								
				myImageCodecInfo = GetEncoderInfo("image/jpeg");

				// Create an Encoder object based on the GUID
				myEncoder = System.Drawing.Imaging.Encoder.Transformation;				
				// Create an EncoderParameters object
				myEncoderParameters = new EncoderParameters(1);				
				// Rotate by 90 degrees
				myEncoderParameter = new EncoderParameter(myEncoder, (long)EncoderValue.TransformRotate90);
				myEncoderParameters.Param[0] = myEncoderParameter;
				// Saving happens inside the using block while the source is still open, which is
				// why the result goes to the temp path rather than over the source.
				img.Save(stemp, myImageCodecInfo, myEncoderParameters);

			}			
						
			// Runs only after the using block has disposed the image, because Image.FromFile keeps
			// the file open until then.
			File.Delete(fileName);
			File.Move(fileName + ".temp", fileName);
			GC.Collect();			
		}

		/// <summary>
		/// Returns the first installed GDI+ encoder whose MIME type matches exactly, or null if
		/// none does.
		/// </summary>
		private static ImageCodecInfo GetEncoderInfo(string mimeType)
		{
			int j;
			ImageCodecInfo[] encoders;
			encoders = ImageCodecInfo.GetImageEncoders();
			for(j = 0; j < encoders.Length; ++j)
			{
				if(encoders[j].MimeType == mimeType)
				{
					return encoders[j];
				}
			}
			return null;
		}
		
		/// <summary>
		/// The button carries DialogResult.Abort. When the form is shown as a dialog, the click
		/// closes it with that result without any code here.
		/// </summary>
		private void btnCancelAll_Click(object sender, System.EventArgs e)
		{		
		}

		/// <summary>
		/// Adds one file element per photo still marked (bUploadImage), in list order, with children
		/// in a fixed order. A photo not stepped to yet is written with the defaults in infoToUse
		/// and its own file name, as SetupImage would have filled it.
		/// </summary>
		private void createXmlFile(XmlDocument xmlDoc)
		{
			//retrieve the site element
			XmlElement root = xmlDoc.DocumentElement;

			// First pass: photos never shown get their entry filled now, so every entry is marked
			// edited before the output loop.
			for(int i = 0; i < this.completeInfoStruct.Length; i++)
			{
				if(!this.completeInfoStruct[i].bImageEdited)
				{
					// Struct assignment copies all of infoToUse; then the file name is set from
					// this index's path.
					this.completeInfoStruct[i] = this.infoToUse;
					this.completeInfoStruct[i].sFileName = Path.GetFileName(fileName[i]);
					this.completeInfoStruct[i].bImageEdited = true;
					this.completeInfoStruct[i].bUploadImage = true;
				}
			}
		
			//we create a new node called entry that will be added to the root node
			foreach(XmlFileForm.infoStruct info in this.completeInfoStruct)
			{
				// Removed photos are left out of the XML, though their slot stays in the array.
				if(!info.bUploadImage)
				{
					continue;
				}
				// The filename child comes first, and the remaining children follow in
				// alphabetical order of tag.
				XmlElement entry = xmlDoc.CreateElement("file");
				root.AppendChild(entry);
				//we create all the childs nodes to the "entry" node
				XmlElement xmlFilename = xmlDoc.CreateElement("filename");
				xmlFilename.InnerText = info.sFileName.ToString();
				entry.AppendChild(xmlFilename);

				XmlElement xmlCountry = xmlDoc.CreateElement("country");
				xmlCountry.InnerText = info.sCountry.ToString();
				entry.AppendChild(xmlCountry);

				XmlElement xmlDay = xmlDoc.CreateElement("day");
				xmlDay.InnerText = info.sDay.ToString();
				entry.AppendChild(xmlDay);

				XmlElement xmlDescription = xmlDoc.CreateElement("description");
				xmlDescription.InnerText = info.sDescription.ToString();
				entry.AppendChild(xmlDescription);

				XmlElement xmlEvent = xmlDoc.CreateElement("event");
				xmlEvent.InnerText = info.sEvent.ToString();
				entry.AppendChild(xmlEvent);

				XmlElement xmlEvent2 = xmlDoc.CreateElement("event2");
				xmlEvent2.InnerText = info.sEvent2.ToString();
				entry.AppendChild(xmlEvent2);

				XmlElement xmlLocation = xmlDoc.CreateElement("location");
				xmlLocation.InnerText = info.sLocation.ToString();
				entry.AppendChild(xmlLocation);

				XmlElement xmlMonth = xmlDoc.CreateElement("month");
				xmlMonth.InnerText = info.sMonth.ToString();
				entry.AppendChild(xmlMonth);

				XmlElement xmlPeople = xmlDoc.CreateElement("people");
				xmlPeople.InnerText = info.sPeople.ToString();
				entry.AppendChild(xmlPeople);

				XmlElement xmlSource = xmlDoc.CreateElement("source");
				xmlSource.InnerText = info.sSource.ToString();
				entry.AppendChild(xmlSource);

				XmlElement xmlTitle = xmlDoc.CreateElement("title");
				xmlTitle.InnerText = info.sTitle.ToString();
				entry.AppendChild(xmlTitle);

				XmlElement xmlYear = xmlDoc.CreateElement("year");
				xmlYear.InnerText = info.sYear.ToString();
				entry.AppendChild(xmlYear);
			}
		}
	}
}
