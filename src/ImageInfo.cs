/*
 * Holds one ImageStruct per file name in a DataStorage and fills the records for upload. The
 * constructor sizes the array from Storage.FileNames. PreciseLocation, PreciseDate and
 * UseCreateDate must be called before ProcessNewRecords, which reads their flags while filling
 * each record. Each record copies shared fields from the storage, is marked for upload and not yet
 * successful, and gets a date from the EXIF tag in DateTimeId or else the file's creation time.
 * GetFailureList and GetCancelledList then turn the bUploadImage and bSuccess flags into quoted
 * lists of file names.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Text;

namespace DbTool
{
	public class ImageInfo
	{
		public ImageStruct[] ImageData;
		/// <summary>
		/// Read from Storage.FileNames once; it sizes ImageData and bounds the filling loop.
		/// </summary>
		private int giNumberOfRecords;
		private DataStorage Storage;
		private bool bPreciseLocation;
		private bool bPreciseDate;
		private bool bUseCreationDate;

		public ImageInfo(DataStorage StorageObj)
		{
			Storage = StorageObj;
			giNumberOfRecords = Storage.FileNames.Length;
			ImageData = new ImageStruct[giNumberOfRecords];
		}

		public int NumberOfRecords
		{
			get
			{
				return giNumberOfRecords;
			}
		}

		public void ProcessNewRecords()
		{
			try
			{
				for (int i = 0; i < giNumberOfRecords; i++)
				{
					// CopyFrom runs first, so the flags, file name and precisions set after it
					// replace anything it may have put in those fields.
					this.ImageData[i].CopyFrom(Storage);
					this.ImageData[i].bUploadImage = true;
					this.ImageData[i].bSuccess = false;
					this.ImageData[i].sFileName = Storage.FileNames[i];
					if (bPreciseDate) {this.ImageData[i].sDatePrecision = "1";}
					else {this.ImageData[i].sDatePrecision = "0";}
					if (bPreciseLocation) {this.ImageData[i].sLocationPrecision = "1";}
					else {this.ImageData[i].sLocationPrecision = "0";}
					// Runs last because it opens the file through the sFileName just set.
					GetImageCreationDate(i);
				}

			}
			catch
			{
				MessageBox.Show("Problem with getting image info", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void GetImageCreationDate(int iId)
		{
			try
			{
				//try to read EXIF data, or get file creation date
				int DateTimeId = 0x9003;
				Image img = null;
				
				try
				{
					img = Image.FromFile(ImageData[iId].sFileName);
					System.DateTime FileTime = File.GetCreationTime(Storage.FileNames[iId]);
					int[] ids = img.PropertyIdList;
					// The file's creation time is stored first, so it stays when the image has no
					// tag with this id.
					ImageData[iId].dtCreationDateTime = FileTime;

					foreach (int v in ids) 
					{
						if (v == DateTimeId) 
						{
							System.Text.ASCIIEncoding asciiEncoding = new ASCIIEncoding();
							PropertyItem p = img.GetPropertyItem(DateTimeId);
							string dateString = asciiEncoding.GetString(p.Value);

							// EXIF gives "yyyy:MM:dd HH:mm:ss". Example: "2010:07:15 14:30:00"
							// becomes "2010/07/15 14:30:00" before DateTime.Parse. A missing
							// space, a bad date or a parse failure drops to the catch below.
							string[] dateStringArray = dateString.Split(' ');
							string dateFileString = dateStringArray[0];
							dateFileString = dateFileString.Replace(":","/");
							dateString = dateFileString + " " + dateStringArray[1];
							ImageData[iId].dtCreationDateTime = System.DateTime.Parse(dateString);
							break;
						}
					}					
					                          
				}
				catch
				{
					// A file that is not an image, cannot be opened, or has a malformed tag lands
					// here and keeps the file creation time.
					System.DateTime FileTime = File.GetCreationTime(Storage.FileNames[iId]);
					ImageData[iId].dtCreationDateTime = FileTime;
				}
				finally
				{
					// The image is only opened for its date tag, so it is released here.
					if (img != null) img.Dispose();
				}

				// With UseCreateDate, all three parts are replaced; otherwise only empty ones are
				// filled. Example: sYear "2008", sMonth "" and a date of 15 July 2010 give sYear
				// "2008" and sMonth "7", with no leading zero.
				if (bUseCreationDate)
				{
					ImageData[iId].sYear = ImageData[iId].dtCreationDateTime.Year.ToString();
					ImageData[iId].sMonth = ImageData[iId].dtCreationDateTime.Month.ToString();
					ImageData[iId].sDay = ImageData[iId].dtCreationDateTime.Day.ToString();
				}
				else
				{
					if (ImageData[iId].sYear == "") ImageData[iId].sYear = ImageData[iId].dtCreationDateTime.Year.ToString();
					if (ImageData[iId].sMonth == "") ImageData[iId].sMonth = ImageData[iId].dtCreationDateTime.Month.ToString();
					if (ImageData[iId].sDay == "") ImageData[iId].sDay = ImageData[iId].dtCreationDateTime.Day.ToString();
				}

			}
			catch
			{
				MessageBox.Show("Problem with getting image date", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public void PreciseLocation()
		{
			bPreciseLocation = true;
		}

		public void PreciseDate()
		{
			bPreciseDate = true;
		}

		public void UseCreateDate()
		{
			bUseCreationDate = true;
		}

		/// <summary>
		/// Lists records still marked for upload whose bSuccess is false. With a.jpg and b.jpg
		/// failing, the result is a newline, then " "a.jpg" , "b.jpg" "; with none it is empty.
		/// </summary>
		public string GetFailureList()
		{
			string sOut = "";

			try
			{
				foreach (ImageStruct image in this.ImageData)
				{
					if ((!image.bSuccess)&&(image.bUploadImage))
					{
						if (sOut == "")
							sOut += Environment.NewLine + " \"" + Path.GetFileName(image.sFileName) + "\" ";
						else
							sOut += ", \"" + Path.GetFileName(image.sFileName) + "\" ";
					}
				}
			}
			catch (Exception Exp)
			{
				MessageBox.Show("Unable to get failure list: " + Exp.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return sOut;
		}
        
		public string GetCancelledList()
		{
			string sOut = "";

			try
			{
				foreach (ImageStruct image in this.ImageData)
				{
					// Lists every record excluded from upload, whatever its bSuccess flag, in the
					// same format as GetFailureList.
					if (!image.bUploadImage)
					{
						if (sOut == "")
							sOut += Environment.NewLine + " \"" + Path.GetFileName(image.sFileName) + "\" ";
						else
							sOut += ", \"" + Path.GetFileName(image.sFileName) + "\" ";
					}
				}
			}
			catch (Exception Exp)
			{
				MessageBox.Show("Unable to get cancelled list: " + Exp.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return sOut;
		}
        
	}
}
