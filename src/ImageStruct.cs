/*
 * Carries all the data for one image upload as public fields, filled from another ImageStruct or
 * from a DataStorage and then handed by value to Insert.Image.
 */
using System;
using System.Collections;

namespace DbTool
{
	/// <summary>
	/// This is the struct for the image properties
	/// </summary>
	public struct ImageStruct
	{
		/// <summary>
		/// Copies the structure into this one
		/// </summary>
		/// <param name="newInfo"></param>
		public void CopyFrom (ImageStruct newInfo)
		{
			// Copies every field; alAlbums is a reference, so both structs then share one
			// ArrayList.
			bSuccess = newInfo.bSuccess;
			bUploadImage = newInfo.bUploadImage;
			iImageId = newInfo.iImageId;
			sCountry = newInfo.sCountry;
			sDatePrecision = newInfo.sDatePrecision;
			sDay = newInfo.sDay;
			sDescription = newInfo.sDescription;
			sEvent = newInfo.sEvent;
			sEvent2 = newInfo.sEvent2;
			sFileName = newInfo.sFileName;
			sLocation = newInfo.sLocation;
			sLocationPrecision = newInfo.sLocationPrecision;
			sMonth = newInfo.sMonth;
			sPeople = newInfo.sPeople;
			sSource = newInfo.sSource;
			sTitle = newInfo.sTitle;
			sUserName = newInfo.sUserName;
			sYear = newInfo.sYear;
			sPhotoGroup = newInfo.sPhotoGroup;
			alAlbums = newInfo.alAlbums;
			dtCreationDateTime = newInfo.dtCreationDateTime;
		}

		public void CopyFrom(DataStorage Storage)
		{
			// Only the descriptive fields, user name, photo group and albums come from the
			// storage; sFileName, sLocationPrecision, sDatePrecision, bUploadImage, iImageId,
			// bSuccess and dtCreationDateTime keep their earlier values.
			sTitle = Storage.Title ;
			sEvent = Storage.Event;
			sEvent2 = Storage.Event2;
			sLocation = Storage.Location;
			sCountry = Storage.Country;
			sPeople = Storage.People;
			sSource = Storage.Source;
			sDay = Storage.Day;
			sMonth = Storage.Month;
			sYear = Storage.Year;
			sDescription = Storage.Description;
			sUserName = Storage.UserName;
			sPhotoGroup = Storage.PhotoGroup;
			// This is the storage's own list, not a copy.
			alAlbums = Storage.GetAlbumArray();
		}

		public string sFileName;
		public string sTitle;
		public string sEvent;
		public string sEvent2;
		public string sSource;
		public string sLocation;
		public string sLocationPrecision;
		public string sCountry;
		public string sDay;
		public string sMonth;
		public string sYear;
		public string sDatePrecision;
		public string sPeople;
		public string sDescription;
		public bool bUploadImage;
		public string sUserName;
		public int iImageId;
		public bool bSuccess;
		public DateTime dtCreationDateTime;
		public string sPhotoGroup;
		public ArrayList alAlbums;
	}
}
