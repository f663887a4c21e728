/*
 * Holds one upload session's settings (user name and id, connection string, registry path,
 * database address and the chosen file names) along with the descriptive fields of an image and
 * four string lists for people, locations, groups and albums. Values are only stored and handed
 * back; nothing here reads the disk or the database. ImageStruct.CopyFrom(DataStorage) reads the
 * descriptive fields, the user name, the photo group and the album list from here to build the
 * record that Insert.Image uploads, so they must be filled before that copy is made.
 */
using System;
using System.Collections;

namespace DbTool
{
	/// <summary>
	/// This class holds the image settings and the according list objects
	/// </summary>
	/// 
	public class DataStorage
	{
		/// ArrayLists used to save the data
		private ArrayList gaPeopleList = new ArrayList();
		/// <summary>
		/// These lists, like the people list above, keep strings in the order they were added, and
		/// their Add methods never check for duplicates, so a caller that wants unique entries
		/// tests with ExistsInPeopleList or ExistsInLocationList first.
		/// </summary>
		private ArrayList gaLocationList = new ArrayList();
		private ArrayList gaGroupList = new ArrayList();
		private ArrayList gaAlbumList = new ArrayList();

		private string gsUserName;

		public DataStorage()
		{
		}

		#region Properties

		/// <summary>
		/// UserName
		/// </summary>
		public string UserName
		{
			get
			{
				return gsUserName;
			}
			set
			{
				gsUserName = value;
			}
		}

		/// <summary>
		/// UserId
		/// </summary>
		private int giUserId;

		public int UserId
		{
			get
			{
				return giUserId;
			}
			set
			{
				giUserId = value;
			}
		}

		/// <summary>
		/// DbConnectString
		/// </summary>
		private string gsDbConnectString;

		public string DbConnectString
		{
			get
			{
				return gsDbConnectString;
			}
			set
			{
				gsDbConnectString = value;
			}
		}

		/// <summary>
		/// FileNames
		/// </summary>
		private string[] gsFileNames;

		/// <summary>
		/// The array is stored and returned as the same reference, so changes a caller makes to its
		/// elements show up here as well.
		/// </summary>
		public string[] FileNames
		{
			get
			{
				return gsFileNames;
			}
			set
			{
				gsFileNames = value;
			}
		}

		/// <summary>
		/// RegistryPath
		/// </summary>
		private string gsRegistryPath;

		public string RegistryPath
		{
			get
			{
				return gsRegistryPath;
			}
			set
			{
				gsRegistryPath = value;
			}
		}

		/// <summary>
		/// DbIpAddress
		/// </summary>
		private string gsDbIpAddress;

		public string DbIpAddress
		{
			get
			{
				return gsDbIpAddress;
			}
			set
			{
				gsDbIpAddress = value;
			}
		}

		#endregion

		#region ImageInfo

		private string gsTitle;

		public string Title
		{
			get
			{
				return gsTitle;
			}
			set
			{
				gsTitle = value;
			}
		}

		private string gsEvent;

		public string Event
		{
			get
			{
				return gsEvent;
			}
			set
			{
				gsEvent = value;
			}
		}

		private string gsEvent2;

		public string Event2
		{
			get
			{
				return gsEvent2;
			}
			set
			{
				gsEvent2 = value;
			}
		}

		private string gsSource;

		public string Source
		{
			get
			{
				return gsSource;
			}
			set
			{
				gsSource = value;
			}
		}

		private string gsLocation;

		public string Location
		{
			get
			{
				return gsLocation;
			}
			set
			{
				gsLocation = value;
			}
		}

		private string gsCountry;

		public string Country
		{
			get
			{
				return gsCountry;
			}
			set
			{
				gsCountry = value;
			}
		}

		private string gsDay;

		public string Day
		{
			get
			{
				return gsDay;
			}
			set
			{
				gsDay = value;
			}
		}

		private string gsMonth;

		public string Month
		{
			get
			{
				return gsMonth;
			}
			set
			{
				gsMonth = value;
			}
		}

		private string gsYear;

		public string Year
		{
			get
			{
				return gsYear;
			}
			set
			{
				gsYear = value;
			}
		}

		private string gsPeople;

		public string People
		{
			get
			{
				return gsPeople;
			}
			set
			{
				gsPeople = value;
			}
		}

		private string gsDescription;

		public string Description
		{
			get
			{
				return gsDescription;
			}
			set
			{
				gsDescription = value;
			}
		}

		#endregion

		#region people and location list management

		public void AddToPeopleList(string sString)
		{
			gaPeopleList.Add(sString);
		}

		/// <summary>
		/// Reads by zero-based position in insertion order; an index outside 0 to PeopleListLength
		/// - 1 makes the ArrayList indexer throw ArgumentOutOfRangeException.
		/// </summary>
		public string GetPeopleListItem(int iId)
		{
			return gaPeopleList[iId].ToString();
		}

		public int PeopleListLength
		{
			get
			{
				return gaPeopleList.Count;
			}
		}

		/// <summary>
		/// Contains compares with each item's Equals, so the match is exact and case-sensitive:
		/// "anna" is not found when only "Anna" was added.
		/// </summary>
		public bool ExistsInPeopleList (string sSearchItem)
		{
			return gaPeopleList.Contains(sSearchItem);
		}

		public void AddToLocationList(string sString)
		{
			gaLocationList.Add(sString);
		}

		/// <summary>
		/// Same positional rule as the people list: valid indexes run from 0 to LocationListLength
		/// - 1.
		/// </summary>
		public string GetLocationListItem(int iId)
		{
			return gaLocationList[iId].ToString();
		}

		public int LocationListLength
		{
			get
			{
				return gaLocationList.Count;
			}
		}

		public bool ExistsInLocationList (string sSearchItem)
		{
			return gaLocationList.Contains(sSearchItem);
		}
		public void PeopleListClear()
		{
			gaPeopleList.Clear();
		}

		public void LocationListClear()
		{
			gaLocationList.Clear();
		}

		
			/// <summary>
			/// The group list has no item getter or search method; its contents are read only
			/// through GetGroupsArray.
			/// </summary>
			public void AddToGroupList(string sString)
			{
				gaGroupList.Add(sString);
			}

			public int GroupListLength
			{
				get
				{
					return gaGroupList.Count;
				}
			}

			public void GroupListClear()
			{
				gaGroupList.Clear();
			}

			/// <summary>
			/// Returns the internal list itself, so adding to or clearing the result changes this
			/// object's group list too.
			/// </summary>
			public ArrayList GetGroupsArray()
			{
				return gaGroupList;
			}

			public void AddToAlbumList(string sString)
			{
				gaAlbumList.Add(sString);
			}

			public int AlbumListLength
			{
				get
				{
					return gaAlbumList.Count;
				}
			}

			public void AlbumListClear()
			{
				gaAlbumList.Clear();
			}

			/// <summary>
			/// Returns the internal album list; ImageStruct.CopyFrom(DataStorage) keeps this
			/// reference, so clearing the list later also empties the albums of a struct built from
			/// it.
			/// </summary>
			public ArrayList GetAlbumArray()
			{
				return gaAlbumList;
			}


		private string gsGroup;

		/// <summary>
		/// A single value kept apart from the group list; ImageStruct.CopyFrom(DataStorage) copies
		/// it into sPhotoGroup.
		/// </summary>
		public string PhotoGroup
		{
			get
			{
				return gsGroup;
			}
			set
			{
				gsGroup = value;
			}
		}

		#endregion

	}
}
