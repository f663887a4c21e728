using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.Data;
using Xunit;
using static DbTool.Tests.TestSupport;

namespace DbTool.Tests
{
	/// <summary>
	/// The Upload Tool against the SQL Server stand-in, signed in through the sign-in window.
	/// </summary>
	public class UploadToolTests
	{
		static object Scalar(DataStorage storage, string sql, object value)
		{
			return SqlHelper.ExecuteScalar(storage.DbConnectString, CommandType.Text, sql, new SqlParameter("@v", value));
		}

		static object[] Items(Form form, string name)
		{
			// Copies the combo's items into a plain array so that Assert.Contains can search them.
			return new ArrayList(Field<ComboBox>(form, name).Items).ToArray();
		}

		[Fact]
		public void UploadSendsTypedFileWithItsDetailsIntoTheAlbum()
		{
			DataStorage storage = SignIn("Upload");
			RegistryUtil registry = new RegistryUtil(RegistryRoot + "Upload");
			registry.UseFileNameAsDesc = true;
			string file = NoiseGif(NewFolder(), "Harbour.GIF");
			// The file must be over two upload chunks and not a whole number of 15000-byte chunks,
			// so its last chunk is a partial one.
			Assert.True(new FileInfo(file).Length > 30000 && new FileInfo(file).Length % 15000 != 0);
			frmUploadTool form = new frmUploadTool(storage, registry);
			form.Show();
			// This typed title is expected to be replaced: with UseFileNameAsDesc set, the stored
			// title is Harbour, the file name without its extension.
			Field<TextBox>(form, "txtTitle").Text = "typed title";
			Field<ComboBox>(form, "cmbEvent").Text = "Regatta";
			// Typed by hand in the box's own format, with the trailing ';'.
			Field<TextBox>(form, "txtSelectFiles").Text = file + ";";
			// The album list opens modally from btnSelectAlbums, so the timer ticks Family and
			// clicks OK inside that click.
			using (WhenShown("SelectableList", list =>
			{
				CheckedListBox albums = Field<CheckedListBox>(list, "lstGroups");
				albums.SetItemChecked(albums.Items.IndexOf("Family"), true);
				Field<Button>(list, "btnOk").PerformClick();
			}))
			{
				Field<Button>(form, "btnSelectAlbums").PerformClick();
			}

			var messages = CloseMessageBoxes(() => Field<Button>(form, "btnUpload").PerformClick());
			form.Close();

			Assert.Equal(new[] { "Number of files uploaded successfully: 1" }, messages.ToArray());
			long imageId = Convert.ToInt64(Scalar(storage, "Select ImageID from Images where FileName = @v", file));
			Assert.Equal("Harbour", Scalar(storage, "Select Title from Images where ImageID = @v", imageId));
			// The content type is image/gif even though the extension is upper case.
			Assert.Equal("image/gif", Scalar(storage, "Select ContentType from Images where ImageID = @v", imageId));
			Assert.Equal("Regatta", Scalar(storage, "Select Event from Images where ImageID = @v", imageId));
			// Empty fields arrive as NULL.
			Assert.Equal(DBNull.Value, Scalar(storage, "Select Description from Images where ImageID = @v", imageId));
			// The stored blob must equal the whole file byte for byte, so the chunks, including
			// the partial last one, are joined in order.
			Assert.Equal(File.ReadAllBytes(file), (byte[])Scalar(storage, "Select BlobData from ImageBlobs where ImageID = @v", imageId));
			Assert.Equal("Family", Scalar(storage, "Select AlbumName from Albums B, AlbumImages A where A.AlbumID = B.AlbumID and A.ImageID = @v", imageId));
		}

		[Fact]
		public void CancelledUploadLeavesNoRowAndKeepsTheFile()
		{
			DataStorage storage = SignIn("Cancel");
			string file = NoiseGif(NewFolder(), "Cancelled.gif");
			// Trailing bytes after the GIF give the file many chunks to upload.
			using (FileStream stream = new FileStream(file, FileMode.Append))
			{
				// 300000 zero bytes added after the GIF make the upload long enough to be
				// cancelled partway through.
				stream.Write(new byte[300000], 0, 300000);
			}
			frmUploadTool form = new frmUploadTool(storage, new RegistryUtil(RegistryRoot + "Cancel"));
			form.Show();
			Field<TextBox>(form, "txtSelectFiles").Text = file + ";";
			bool pressed = false;
			// Cancel is pressed from inside the worker's first progress step after a chunk, so the
			// worker waits until the question is answered.
			Timer watch = WhenShown("DualProgressForm", progress =>
			{
				ProgressBar bar = Field<ProgressBar>(progress, "pbrCurrentProgress");
				// Invalidated fires each time the bar repaints. The pressed flag makes Cancel be
				// clicked only once, at the first repaint after Value has left 0.
				bar.Invalidated += delegate
				{
					if (!pressed && bar.Value > 0)
					{
						pressed = true;
						Field<Button>(progress, "btnCancelUpload").PerformClick();
					}
				};
			});

			// Answering Yes to every message box confirms the cancel question; the second message
			// only reports the cancel.
			var messages = CloseMessageBoxes(() => Field<Button>(form, "btnUpload").PerformClick(), null, DialogResult.Yes);
			watch.Dispose();
			form.Close();

			Assert.Equal(new[] { "Are you sure you want to cancel uploading photos?", "The upload was cancelled." }, messages.ToArray());
			Assert.Equal(0L, Convert.ToInt64(Scalar(storage, "Select count(*) from Images where FileName = @v", file)));
			// No blob row is left without its image, so the chunks already sent before the cancel
			// were removed as well.
			Assert.Equal(0L, Convert.ToInt64(SqlHelper.ExecuteScalar(storage.DbConnectString, CommandType.Text, "Select count(*) from ImageBlobs where ImageID not in (Select ImageID from Images)")));
			Assert.True(File.Exists(file));
		}

		[Fact]
		public void UploadedFilesAreDeletedWithoutAsking()
		{
			DataStorage storage = SignIn("Delete");
			RegistryUtil registry = new RegistryUtil(RegistryRoot + "Delete");
			// With no delete prompt and no interactive step, the only message box expected is the
			// upload count.
			registry.PromptForDelete = false;
			registry.Interactive = false;
			string dir = NewFolder();
			string[] files = { NoiseGif(dir, "first.gif"), NoiseGif(dir, "second.gif") };
			frmUploadTool form = new frmUploadTool(storage, registry);
			form.Show();
			Field<TextBox>(form, "txtSelectFiles").Text = files[0] + ";" + files[1] + ";";
			Field<CheckBox>(form, "chkDeleteAfterUpload").Checked = true;

			var messages = CloseMessageBoxes(() => Field<Button>(form, "btnUpload").PerformClick());
			form.Close();

			Assert.Equal(new[] { "Number of files uploaded successfully: 2" }, messages.ToArray());
			foreach (string file in files)
			{
				Assert.False(File.Exists(file));
				Assert.Equal(1L, Convert.ToInt64(Scalar(storage, "Select count(*) from Images where FileName = @v", file)));
			}
		}

		[Fact]
		public void FailedUploadIsUndone()
		{
			DataStorage storage = SignIn("Undo");
			string file = NoiseGif(NewFolder(), "Undone.gif");
			storage.FileNames = new string[] { file };
			storage.AddToAlbumList("No such album");
			ImageInfo info = new ImageInfo(storage);
			info.ProcessNewRecords();
			// Insert is used without the form: the progress form is only constructed, never shown,
			// and 30 is passed as its last argument.
			Insert insert = new Insert(storage.DbConnectString, new DualProgressForm(null), 30);
			bool success = true;

			var messages = CloseMessageBoxes(() => success = insert.Image(info.ImageData[0]));

			Assert.False(success);
			Assert.Single(messages);
			// The album No such album makes the album step fail; the image row inserted before it
			// must not remain afterwards.
			Assert.StartsWith("Add to album:", messages[0]);
			Assert.Equal(0L, Convert.ToInt64(Scalar(storage, "Select count(*) from Images where FileName = @v", file)));
		}

		[Fact]
		public void UploadToolLoadsTheUsersLists()
		{
			DataStorage storage = SignIn("Lists");
			frmUploadTool form = new frmUploadTool(storage, new RegistryUtil(RegistryRoot + "Lists"));

			Assert.Contains((object)"Anna Berg", Items(form, "cmbPeople"));
			Assert.True(storage.ExistsInPeopleList("Jon Berg"));
			Assert.True(storage.ExistsInLocationList("Bergen"));
			Assert.Contains((object)"Oslo", Items(form, "cmbLocation"));
			Assert.Contains((object)"Midsummer", Items(form, "cmbEvent"));
			Assert.Contains((object)"Family events", Items(form, "cmbEvent2"));
			Assert.Contains((object)"Norway", Items(form, "cmbCountry"));
			Assert.Contains((object)"Relatives", Items(form, "cmbPhotoGroup"));
			// The groups come back as exactly these two, in this order.
			Assert.Equal(new ArrayList { "Friends", "Relatives" }, storage.GetGroupsArray());
			form.Dispose();
		}

		[Fact]
		public void LettersInADateBoxAreInvalid()
		{
			frmUploadTool form = new frmUploadTool(SignIn("Date"), new RegistryUtil(RegistryRoot + "Date"));
			form.Show();
			TextBox day = Field<TextBox>(form, "txtDay");
			day.Text = "ab";

			// OnLeave is protected, so Call invokes it by reflection to raise Leave as if focus
			// had moved away from the day box.
			var messages = CloseMessageBoxes(() => Call(day, "OnLeave", EventArgs.Empty));
			bool exactEnabled = Field<CheckBox>(form, "chkDateExact").Enabled;
			form.Close();

			Assert.Equal(new[] { "Date format is invalid.  Valid range is 1 - 31." }, messages.ToArray());
			// After the refused day, the exact-date box ends disabled.
			Assert.False(exactEnabled);
		}

		[Fact]
		public void UploadToolOpensAgainWhereItWasLeft()
		{
			DataStorage storage = SignIn("Window");
			RegistryUtil registry = new RegistryUtil(RegistryRoot + "Window");
			frmUploadTool form = new frmUploadTool(storage, registry);
			form.Show();
			form.Location = new Point(123, 77);
			// Closing the form with registry stores its position, and a new frmUploadTool on the
			// same registry opens at that position.
			form.Close();

			frmUploadTool again = new frmUploadTool(storage, registry);
			again.Show();
			Point location = again.Location;
			again.Close();

			Assert.Equal(new Point(123, 77), location);
		}
	}

}
