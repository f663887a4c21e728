/*
 * Tests two things. First, ImageInfo reading a JPEG's EXIF original date. Second, frmUpdateInfo
 * writing an XML file for three GIFs, while its file dialog and its per-image editor are answered
 * by WhenShown timers.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using static DbTool.Tests.TestSupport;

namespace DbTool.Tests
{
	/// <summary>
	/// A photo's details as read from its file, and as written into the XML file.
	/// </summary>
	public class PhotoInfoTests
	{
		[Fact]
		public void PhotoTakesItsExifDate()
		{
			DataStorage storage = new DataStorage();
			// With Year, Month and Day empty, the date asserted below is the one written into the
			// file's EXIF block; the month comes back as 7, with no leading zero.
			storage.Year = "";
			storage.Month = "";
			storage.Day = "";
			storage.FileNames = new string[] { JpegWithExifDate(NewFolder(), "exif.jpg", "2010:07:15 14:30:00") };
			ImageInfo info = new ImageInfo(storage);

			info.ProcessNewRecords();

			Assert.Equal(new DateTime(2010, 7, 15, 14, 30, 0), info.ImageData[0].dtCreationDateTime);
			Assert.Equal("2010", info.ImageData[0].sYear);
			Assert.Equal("7", info.ImageData[0].sMonth);
		}

		[Fact]
		public void UpdateInfoSavesThePhotosNotRemovedWithTheChosenSource()
		{
			string dir = NewFolder();
			string[] files = { NoiseGif(dir, "a.gif"), NoiseGif(dir, "b.gif"), NoiseGif(dir, "c.gif") };
			string xmlFile = Path.Combine(dir, "info.xml");
			frmUpdateInfo form = new frmUpdateInfo(0, new RegistryUtil(RegistryRoot + "Update"));
			form.Show();
			Field<ComboBox>(form, "cmbSource").SelectedItem = "scanned";
			Field<TextBox>(form, "txtTitle").Text = "Fjord";
			Field<TextBox>(form, "txtSelectFiles").Text = string.Join(";", files) + ";";

			// Both timers are armed before btnAction is clicked, because the save dialog and then
			// the editor open from inside that click. The dialog form that is found holds the file
			// dialog in its owner field.
			using (WhenShown("DialogForm", dialog =>
			{
				object saveDialog = Field<object>(dialog, "owner");
				Field<ComboBox>(saveDialog, "fileNameComboBox").Text = xmlFile;
				Field<Button>(saveDialog, "openSaveButton").PerformClick();
			}))
			using (WhenShown("XmlFileForm", editor =>
			{
				// Removes a.gif and steps to b.gif; c.gif is never shown.
				Field<Button>(editor, "btnRemoveImage").PerformClick();
				Field<Button>(editor, "btnOk").PerformClick();
				Field<Button>(editor, "btnCancelAll").PerformClick();
			}))
			{
				Field<Button>(form, "btnAction").PerformClick();
			}

			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.Load(xmlFile);
			XmlNodeList entries = xmlDoc.SelectNodes("/pictures/file");
			// a.gif was removed in the editor, so two entries remain. c.gif, skipped by Cancel
			// All, still gets the form's title and source.
			Assert.Equal(2, entries.Count);
			Assert.Equal("b.gif", entries[0]["filename"].InnerText);
			Assert.Equal("c.gif", entries[1]["filename"].InnerText);
			Assert.Equal("Fjord", entries[1]["title"].InnerText);
			foreach (XmlNode entry in entries)
			{
				Assert.Equal("scanned", entry["source"].InnerText);
			}
		}
	}
}
