-- Stand-in for SQL Server, used because SQL Server can't be had here: the rows that
-- stubs/SqlServer puts into a new database file after schema.sql.
INSERT INTO Users (UserID, UserName, Password, DefaultMDFID) VALUES (1, 'photouser', 'photos1', 1);
INSERT INTO BlobLocation (MDFID, ConnStringNoServer) VALUES (1, 'Database=PhotoBlobs;Integrated Security=false');
INSERT INTO Albums (AlbumID, AlbumName, Owner) VALUES (1, 'Holidays', 'photouser');
INSERT INTO Albums (AlbumID, AlbumName, Owner) VALUES (2, 'Family', 'photouser');
INSERT INTO Groups (GroupID, UserID, GroupName) VALUES (1, 1, 'Friends');
INSERT INTO Groups (GroupID, UserID, GroupName) VALUES (2, 1, 'Relatives');
INSERT INTO Images (Title, CreatedUser, MediaType, People, Location, Event, EventGroup, LocationCountry)
  VALUES ('Bonfire by the fjord', 'photouser', 'Picture', 'Anna Berg', 'Bergen', 'Midsummer', 'Summer 2010', 'Norway');
INSERT INTO Images (Title, CreatedUser, MediaType, People, Location, Event, EventGroup, LocationCountry)
  VALUES ('Cutting the cake', 'photouser', 'Picture', 'Jon Berg', 'Oslo', 'Wedding', 'Family events', 'Norway');
