-- Stand-in for SQL Server, used because SQL Server can't be had here: the SQLite schema that
-- stubs/SqlServer creates when its database file is new.
CREATE TABLE Users (UserID INTEGER PRIMARY KEY, UserName TEXT UNIQUE, Password TEXT, DefaultMDFID INTEGER);
CREATE TABLE BlobLocation (MDFID INTEGER PRIMARY KEY, ConnStringNoServer TEXT);
CREATE TABLE Albums (AlbumID INTEGER PRIMARY KEY, AlbumName TEXT, Owner TEXT);
CREATE TABLE Images (ImageID INTEGER PRIMARY KEY AUTOINCREMENT, Title TEXT, CreatedUser TEXT, MediaType TEXT,
  PixelWidth INT, PixelHeight INT, PixelResolution INT, BlobLength INT, FileName TEXT, ContentType TEXT,
  Event TEXT, EventGroup TEXT, OriginalSource TEXT, Location TEXT, LocationPrecision TEXT, LocationCountry TEXT,
  AcquiredDay INT, AcquiredMonth INT, AcquiredYear INT, AcquiredDatePrecision TEXT, People TEXT,
  Description TEXT, AcquiredDate TEXT);
CREATE TABLE ImageBlobs (ImageID INTEGER PRIMARY KEY, BlobData BLOB);
CREATE TABLE AlbumImages (AlbumID INTEGER, ImageID INTEGER);
CREATE TABLE Groups (GroupID INTEGER PRIMARY KEY, UserID INTEGER, GroupName TEXT);
