using System;
using System.IO;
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
		public void XmlFileHoldsEveryPhotoWithDefaultsForThoseNotSteppedTo()
		{
			string dir = NewFolder();
			string first = NoiseGif(dir, "first.gif");
			string second = NoiseGif(dir, "second.gif");
			XmlFileForm form = new XmlFileForm(0, new string[] { first, second });
			form.infoToUse = new XmlFileForm.infoStruct { sTitle = "Fjord", sEvent = "Trip", sEvent2 = "", sSource = "camera", sLocation = "Bergen", sCountry = "Norway", sDay = "1", sMonth = "2", sYear = "2003", sPeople = "Anna", sDescription = "" };
			form.SetupImage();
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml("<pictures></pictures>");

			Call(form, "createXmlFile", xmlDoc);

			XmlNodeList files = xmlDoc.SelectNodes("/pictures/file");
			Assert.Equal(2, files.Count);
			Assert.Equal("first.gif", files[0]["filename"].InnerText);
			Assert.Equal("second.gif", files[1]["filename"].InnerText);
			Assert.Equal("Fjord", files[1]["title"].InnerText);
			Assert.Equal("2003", files[1]["year"].InnerText);
			form.Dispose();
		}
	}
}
