/*
 * Uploads one image file and its metadata to SQL Server through stored procedures, and deletes the
 * partial image again when any step fails. Image drives the flow: pcIMGInsert creates the row and
 * returns a new id, BinaryFileUpload sends the file in fixed-size chunks through pcIMGInsertBlob
 * while reporting progress to the callback, pcIMGUpdate stores dimensions, size and descriptive
 * fields, and AddToAlbums links the id to each named album. Undo removes the image through
 * pcIMGDelete. Errors are caught at each level and shown in a message box while _debugInsert is
 * true; callers only see a false result.
 */
using System;
using System.Drawing;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;

using Microsoft.ApplicationBlocks.Data;

namespace DbTool
{
	/// <summary>
	/// Insert
	/// </summary>
	public class Insert
	{
		/// <summary>
		/// Size of each pcIMGInsertBlob chunk; a 40000-byte file goes up as 15000, 15000 and 10000
		/// bytes.
		/// </summary>
		private const int cMaxBytesPerRead = 15000;
		private string _connectString;
		private Callback.IProgressCallback _callback;
		/// <summary>
		/// Applied as CommandTimeout only to the Phase 1 command; the SqlHelper calls in later
		/// phases are not given it.
		/// </summary>
		private int _timeout;
		/// <summary>
		/// Checked before each chunk is read; once true, BinaryFileUpload stops and returns false,
		/// and Image then deletes the partial record.
		/// </summary>
		public bool CancelUpload = false;
		/// <summary>
		/// Decides only whether caught errors are shown in a message box; failures are returned as
		/// false either way.
		/// </summary>
		private bool _debugInsert = true;

		/// <summary>
		/// Insert constructor
		/// </summary>
		/// <param name="sConnString"></param>
		/// <param name="oCallback"></param>
		/// <param name="iTimeOut"></param>
		public Insert (string sConnString, Callback.IProgressCallback oCallback, int iTimeOut)
		{
			this._callback = oCallback;
			this._connectString = sConnString;
			_timeout = iTimeOut;
		}

		/// <summary>
		/// public Image
		/// insert the image
		/// </summary>
		/// <param name="infPicInfo"></param>
		/// <returns></returns>
		public bool Image (ImageStruct infPicInfo)
		{
			// Becomes true only after pcIMGUpdate and AddToAlbums both succeed; every other path
			// leaves it false, and the finally block then calls Undo.
			bool Success = false;
			SqlConnection con = null;

			try
			{
				// For "C:\pics\Beach.JPG" this gives ".JPG" for the content type check and "Beach"
				// as the first title sent in Phase 1.
				string sExtension = Path.GetExtension( infPicInfo.sFileName );
				string sName = Path.GetFileNameWithoutExtension( infPicInfo.sFileName );

				int iWidth = -1;
				int iHeight = -1;
				int iResolution = -1;
				int iFileSize = -1;

				// Every extension other than ".gif", in any case, is stored as "image/pjpeg".
				string sContentType;
				if (string.Compare(sExtension, ".gif", true) == 0)
				{
					sContentType = "image/gif";
				}
				else
				{
					sContentType = "image/pjpeg";
				}

				// PHASE 1: We insert metadata for this image
				// ***********************************************

					con = new SqlConnection(_connectString);
					con.Open();

					SqlCommand cmd = new SqlCommand("pcIMGInsert", con);
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.CommandTimeout = _timeout;

					SqlParameter parameter = cmd.Parameters.Add("cmdInsertRetValue", SqlDbType.Int);
					parameter.Direction = ParameterDirection.ReturnValue;

					parameter = cmd.Parameters.Add( "@imgTitle", SqlDbType.VarChar, 255);
					parameter.Value = sName;

					parameter = cmd.Parameters.Add( "@strUserName", SqlDbType.VarChar, 50);
					parameter.Value = infPicInfo.sUserName;

					// The output @imgID receives the id of the new image row, which every later
					// call uses to address this image.
					parameter = cmd.Parameters.Add( "@imgID", SqlDbType.Int);
					parameter.Direction = ParameterDirection.Output;

					cmd.ExecuteNonQuery();

					// infPicInfo is a by-value copy, so the id is stored only in this method's
					// copy and passed from here to the helpers; the caller's struct keeps its old
					// iImageId.
					infPicInfo.iImageId = (int)cmd.Parameters[ "@imgID" ].Value ;
					// Later phases pass the connection string to SqlHelper rather than this
					// connection.
					con.Close();
				try
				{
					// ***********************************************
					// PHASE 2: We insert binary data (photo) for this image
					// ***********************************************

					if (! this.BinaryFileUpload( infPicInfo ))
					{
						// Returning here still runs the outer finally, so Undo deletes the row
						// created in Phase 1.
						return false;
					}

					// ***********************************************
					// PHASE 3: We insert derivatives and other info known only after photo is uploaded
					// ***********************************************

					// Get original dimensions of the photo
					System.Drawing.Image oSourceImage = System.Drawing.Image.FromFile( infPicInfo.sFileName );
					iWidth = oSourceImage.Width;
					iHeight = oSourceImage.Height;
					// HorizontalResolution is a float; the cast drops the fraction, so 71.99
					// becomes 71.
					iResolution =  (int) oSourceImage.HorizontalResolution;
					oSourceImage.Dispose();

					// get the file size in bytes
					FileStream fsFileStream = new FileStream( infPicInfo.sFileName,
															 FileMode.Open,
															 FileAccess.Read );
					// Convert.ToInt32 throws OverflowException for a file longer than int.MaxValue
					// bytes, which the Step 2 handler catches.
					iFileSize = System.Convert.ToInt32( fsFileStream.Length );
					fsFileStream.Close();
					fsFileStream = null;

					// update the the image derivative data
					try
					{
						// The parameters are bound by name, so array positions need not follow the
						// procedure's order; index 21 is filled before index 15.
						SqlParameter[] oParams = new SqlParameter[23];

						oParams[0] = new SqlParameter("cmdUpdateRetValue", SqlDbType.Int);
						oParams[0].Direction = ParameterDirection.ReturnValue;
						oParams[1] = new SqlParameter( "@imageID", SqlDbType.Int );
						oParams[1].Value = infPicInfo.iImageId;
						oParams[2] = new SqlParameter( "@mediaType", SqlDbType.VarChar , 50);
						oParams[2].Value = "Picture";
						oParams[3] = new SqlParameter( "@PixelWidth", SqlDbType.Int);
						oParams[3].Value = iWidth;
						oParams[4] = new SqlParameter( "@PixelHeight", SqlDbType.Int );
						oParams[4].Value = iHeight;
						oParams[5] = new SqlParameter( "@PixelResolution", SqlDbType.Int);
						oParams[5].Value = iResolution;
						oParams[6] = new SqlParameter( "@BlobLength", SqlDbType.Int );
						oParams[6].Value = iFileSize;
						oParams[7] = new SqlParameter( "@FileName", SqlDbType.VarChar, 512 );
						oParams[7].Value = infPicInfo.sFileName;
						oParams[8] = new SqlParameter( "@ContentType", SqlDbType.VarChar, 50 );
						oParams[8].Value = sContentType;
						oParams[9] = new SqlParameter( "@title", SqlDbType.VarChar, 255 );
						// Each optional text field stays null when the struct holds an empty
						// string, so "" is never sent; a null string in the struct also passes the
						// test and is sent as null.
						oParams[9].Value = null;

						if( infPicInfo.sTitle != "" )
						{
							oParams[9].Value = infPicInfo.sTitle;
						}

						oParams[10] = new SqlParameter( "@event", SqlDbType.VarChar, 50 );
						oParams[10].Value = null;

						if( infPicInfo.sEvent != "" )
						{
							oParams[10].Value = infPicInfo.sEvent;
						}

						oParams[11] = new SqlParameter( "@eventGroup", SqlDbType.VarChar, 50 );
						oParams[11].Value = null;
						if( infPicInfo.sEvent2 != "" )
						{
							oParams[11].Value = infPicInfo.sEvent2;
						}

						oParams[12] = new SqlParameter( "@originalSource", SqlDbType.VarChar, 50 );
						oParams[12].Value = null;

						if( infPicInfo.sSource != "" )
						{
							oParams[12].Value = infPicInfo.sSource;
						}

						oParams[13] = new SqlParameter( "@location", SqlDbType.VarChar, 255 );
						oParams[13].Value = null;

						if( infPicInfo.sLocation != "" )
						{
							oParams[13].Value = infPicInfo.sLocation;
						}

						oParams[14] = new SqlParameter( "@LocationPrecision", SqlDbType.VarChar, 255 );
						// The precision fields are passed as they are, with no empty-string check.
						oParams[14].Value = infPicInfo.sLocationPrecision;
						oParams[21] = new SqlParameter( "@locationCountry", SqlDbType.VarChar, 255 );
						oParams[21].Value = null;

						if( infPicInfo.sCountry != "" )
						{
							oParams[21].Value = infPicInfo.sCountry;
						}

						// Day, month and year are strings put into numeric parameters; they are
						// converted when the command runs, so a value such as "Mar" throws and is
						// caught by the Step 3 handler.
						oParams[15] = new SqlParameter( "@acquiredDay", SqlDbType.TinyInt );
						oParams[15].Value = null;

						if( infPicInfo.sDay != "" )
						{
							oParams[15].Value = infPicInfo.sDay;
						}

						oParams[16] = new SqlParameter( "@acquiredMonth", SqlDbType.TinyInt );
						oParams[16].Value = null;

						if( infPicInfo.sMonth != "" )
						{
							oParams[16].Value = infPicInfo.sMonth;
						}

						oParams[17] = new SqlParameter( "@acquiredYear", SqlDbType.SmallInt );
						oParams[17].Value = null;

						if( infPicInfo.sYear != "" )
						{
							oParams[17].Value = infPicInfo.sYear;
						}

						oParams[18] = new SqlParameter( "@acquiredDatePrecision", SqlDbType.VarChar, 50 );
						oParams[18].Value = infPicInfo.sDatePrecision;
						oParams[19] = new SqlParameter( "@people", SqlDbType.VarChar, 255 );
						oParams[19].Value = null;

						if( infPicInfo.sPeople != "" )
						{
							oParams[19].Value = infPicInfo.sPeople;
						}

						oParams[20] = new SqlParameter( "@description", SqlDbType.VarChar, 8000 );
						oParams[20].Value = null;

						if( infPicInfo.sDescription != "" )
						{
							oParams[20].Value = infPicInfo.sDescription;
						}

						oParams[22] = new SqlParameter( "@AcquiredDate", SqlDbType.DateTime );
						oParams[22].Value = infPicInfo.dtCreationDateTime;

						SqlHelper.ExecuteNonQuery(_connectString, CommandType.StoredProcedure,
							"pcIMGUpdate", oParams);

						// Album linking comes last; a false result leaves Success false, so the
						// image is deleted in the finally block.
						if( this.AddToAlbums( infPicInfo ) )
						{
							Success = true;
						}
					}
					catch (System.Exception ex)
					{
						if( this._debugInsert )
						{
							MessageBox.Show( "Step 3: " + ex.Message, "Upload Error", MessageBoxButtons.OK, MessageBoxIcon.Information );
						}
					}
				}
				catch (System.Exception ex)
				{
					if( this._debugInsert )
					{
						MessageBox.Show( "Step 2: " + ex.Message, "Upload Error", MessageBoxButtons.OK, MessageBoxIcon.Information );
					}
				}
			}
			catch (System.Exception ex)
			{
				if( this._debugInsert )
				{
					MessageBox.Show( "Step 1: " + ex.Message, "Upload Error", MessageBoxButtons.OK, MessageBoxIcon.Information );
				}
			}
			finally
			{
				// Phase 1's connection is also closed when its insert throws.
				if( con != null )
				{
					con.Close();
				}
				if( ! Success )
				{
					// Runs after every failure, including a cancel; if Phase 1 failed before the
					// id was read, it runs with the id the caller passed in.
					this.Undo( infPicInfo );
				}
			}
			return Success;
		}

		private bool AddToAlbums(ImageStruct infPicInfo)
		{
			// True only when every album was found and linked; an empty list gives true, while a
			// null list makes foreach throw and gives false.
			bool Success = false;
			try
			{
				foreach (string lstItem in infPicInfo.alAlbums)
				{
					string sSqlstr = "Select AlbumId from Albums Where [AlbumName] = @albumName";

					SqlParameter oAlbumName = new SqlParameter( "@albumName", SqlDbType.VarChar, 255 );
					oAlbumName.Value = lstItem;

					// ExecuteScalar returns the first column of the first row, so a duplicated
					// album name yields the first match's id; a name with no match returns null,
					// the cast throws, the remaining albums are skipped and false is returned.
					int iAlbumId = (int)SqlHelper.ExecuteScalar(this._connectString,
						CommandType.Text, sSqlstr, oAlbumName);

					//Add to album (image id, album id)
					SqlParameter[] wrkParams = new SqlParameter[3];
					wrkParams[0] = new SqlParameter( "@imageID", SqlDbType.Int);
					wrkParams[0].Value = infPicInfo.iImageId;
					wrkParams[1] = new SqlParameter( "@albumID", SqlDbType.Int);
					wrkParams[1].Value = iAlbumId;
					wrkParams[2] = new SqlParameter( "@strUserName", SqlDbType.VarChar, 50);
					wrkParams[2].Value = infPicInfo.sUserName;

					SqlHelper.ExecuteNonQuery(_connectString, CommandType.StoredProcedure, "pcALBaddImg", wrkParams);

				}
				Success = true;
			}
			catch (Exception ex)
			{
				if( this._debugInsert )
				{
					MessageBox.Show( "Add to album: " + ex.Message, "Upload Error", MessageBoxButtons.OK, MessageBoxIcon.Information );
				}
			}
			return Success;
		}

		private bool AddToGroups(ImageStruct infPicInfo)
		{
			bool Success = false;
			return Success;
		}


		/// <summary>
		/// Delete the image along with all the other data that was inserted for it
		/// </summary>
		/// <param name="infPicInfo"></param>
		/// <returns></returns>
		private bool Undo(ImageStruct infPicInfo)
		{
			// True when pcIMGDelete runs without error; Image does not check the result.
			bool Success = false;

			try
			{
				SqlParameter[] oParams = new SqlParameter[3];

				oParams[0] = new SqlParameter( "@imageID", SqlDbType.Int);
				oParams[0].Value = infPicInfo.iImageId;
				oParams[1] = new SqlParameter( "@physicalDelete", SqlDbType.Bit );
				oParams[1].Value = 1;
				oParams[2] = new SqlParameter( "@strUserName", SqlDbType.VarChar, 50 );
				oParams[2].Value = infPicInfo.sUserName;

				SqlHelper.ExecuteNonQuery(_connectString, CommandType.StoredProcedure,
						"pcIMGDelete", oParams);

				Success = true;
			}
			catch (Exception ex)
			{
				if( this._debugInsert )
				{
					MessageBox.Show( "Undo: " + ex.Message, "Upload Error", MessageBoxButtons.OK, MessageBoxIcon.Information );
				}
			}
			return Success;
		}

		/// <summary>
		/// Insert binary data for the image, i.e call the relevant stored procedure repeatedly to
		/// upload the image bits in chunks
		/// </summary>
		/// <param name="infPicInfo"></param>
		/// <returns></returns>
		private bool BinaryFileUpload (ImageStruct infPicInfo)
		{
			// Set true only when a read returns zero bytes, after the whole file was sent; a
			// cancel, a nonzero procedure return value or an exception leave it false.
			bool Success = false;
			try
			{
				// Open file for binary reading
				FileStream fsFileStream = new FileStream( infPicInfo.sFileName,
														 FileMode.Open,
														 FileAccess.Read );
				BinaryReader brFile = new BinaryReader( fsFileStream );

				try
				{
					// Go to the beginning of the stream
					brFile.BaseStream.Position = 0;

					// Get file size
					int iFileSize = System.Convert.ToInt32( fsFileStream.Length );

					// Get parameters to the stored procedure
					SqlParameter[] oParams = new SqlParameter[6];

					oParams[0] = new SqlParameter( "@UserName", SqlDbType.VarChar, 50 );
					oParams[0].Value = infPicInfo.sUserName;
					oParams[1] = new SqlParameter( "@ImageID", SqlDbType.Int );
					oParams[1].Value = infPicInfo.iImageId;
					oParams[2] = new SqlParameter( "@IsStart", SqlDbType.Bit );
					oParams[3] = new SqlParameter( "@IsComplete", SqlDbType.Bit );
					oParams[4] = new SqlParameter( "@BlobPartial", SqlDbType.Image );
					oParams[5] = new SqlParameter("cmdInsertBlobRetValue", SqlDbType.Int);
					oParams[5].Direction = ParameterDirection.ReturnValue;

					// Read the file and store in the database
					byte[] ayBuffer = new byte[cMaxBytesPerRead];
					// IsStart is true only for the first chunk and IsComplete turns true once a
					// read returns fewer than 15000 bytes; a 40000-byte file reads 15000 (start),
					// 15000, 10000 (complete), then 0, which ends the loop with success.
					bool IsStart = true;
					bool IsComplete = false;
					// Starts above zero so the loop body runs at least once.
					int iBytesRead =1;

					// The progress range is the file size in bytes.
					this._callback.SetCurrentMinMax(0,iFileSize);
					this._callback.SetCurrentValue( 0 );
					this._callback.SetCurrentText("Uploading file " + infPicInfo.sFileName);

					while ( iBytesRead > 0 )
					{
						if (this.CancelUpload)
						{
							// Returning here still runs the inner finally that closes the reader.
							return false;
						}
						iBytesRead = brFile.Read( ayBuffer, 0, cMaxBytesPerRead );

                        if (iBytesRead == 0)
                        {
                            Success = true;
                            break;
                        }

						if ( iBytesRead < cMaxBytesPerRead )
						{
							IsComplete = true;
						}

						// Only the bytes read are sent, so a 10000-byte final chunk goes up as 10000
						// bytes and not with the rest of the previous read behind it.
						oParams[4].Value = ayBuffer;
						oParams[4].Size = iBytesRead;
						oParams[2].Value = IsStart;
						oParams[3].Value = IsComplete;

						SqlHelper.ExecuteNonQuery(_connectString, CommandType.StoredProcedure,
							"pcIMGInsertBlob", oParams);

						// A nonzero return value from pcIMGInsertBlob counts as failure; Undo
						// deletes the image here before false is returned to Image.
						if( (int)oParams[5].Value != 0 )
						{
							Undo( infPicInfo );
							return false;
						}

						IsStart = false;

						this._callback.IncrementCurrentProgress( cMaxBytesPerRead );
					}
				}
				catch (Exception ex)
				{
					if( this._debugInsert )
					{
						MessageBox.Show( "Binary upload file open: " + ex.Message, "Upload Error", MessageBoxButtons.OK, MessageBoxIcon.Information );
					}
				}
				finally
				{
					// Also reached when a cancel or a failed chunk returns early from the try block.
					brFile.Close();
				}
			}
			catch (Exception ex)
			{
				if( this._debugInsert )
				{
					MessageBox.Show( "Binary upload: " + ex.Message, "Upload Error", MessageBoxButtons.OK, MessageBoxIcon.Information );
				}
			}
			return Success;
		}
	}
}
