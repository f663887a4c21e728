using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DbTool;

namespace DbTool.Tests
{
	/// <summary>
	/// Shared steps of the tests: signing in through the program's own sign-in window against
	/// the SQL Server stand-in that the test command starts, closing message boxes, reaching
	/// private controls, and making photo files.
	/// </summary>
	static class TestSupport
	{
		public const string RegistryRoot = @"Software\DbToolTests\";

		public static string Server
		{
			get { return Environment.GetEnvironmentVariable("DBTOOL_TEST_SERVER") ?? "127.0.0.1,14333"; }
		}

		/// <summary>Settings for the sign-in window, on a registry key of the test's own.</summary>
		public static RegistryUtil LoginSettings(string name, string password)
		{
			RegistryUtil registry = new RegistryUtil(RegistryRoot + name);
			registry.DefaultSystem = Server;
			registry.DatabaseName = "PhotoDb";
			registry.UserName = "photouser";
			registry.DatabasePwd = password;
			registry.RememberPassword = true;
			registry.LoginAutomatically = true;
			return registry;
		}

		/// <summary>Signs in with the seed's user as the program does at start.</summary>
		public static DataStorage SignIn(string name)
		{
			frmLogin login = new frmLogin(LoginSettings(name, "photos1"), RegistryRoot + name, true);
			DialogResult result = DialogResult.None;
			List<string> messages = CloseMessageBoxes(() => result = login.ShowDialog(), login);
			if (result != DialogResult.OK)
			{
				throw new InvalidOperationException("sign-in failed: " + string.Join(" ", messages));
			}
			return login.Storage;
		}

		/// <summary>
		/// Runs body while a timer closes every message box, or answers it with answer, and
		/// returns their texts. With closeAfter given, that form is closed too once a message box
		/// was seen.
		/// </summary>
		public static List<string> CloseMessageBoxes(Action body, Form closeAfter = null, DialogResult answer = DialogResult.None)
		{
			List<string> messages = new List<string>();
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				List<Form> forms = new List<Form>();
				foreach (Form form in Application.OpenForms)
				{
					forms.Add(form);
				}
				foreach (Form form in forms)
				{
					if (form.GetType().Name == "MessageBoxForm")
					{
						messages.Add(Field<string>(form, "msgbox_text"));
						if (answer == DialogResult.None)
							form.Close();
						else
							form.DialogResult = answer;
					}
					else if (form == closeAfter && messages.Count > 0)
					{
						form.Close();
					}
				}
			};
			timer.Start();
			try
			{
				body();
			}
			finally
			{
				timer.Dispose();
			}
			return messages;
		}

		/// <summary>
		/// Runs act once on the first visible form whose type has the given name. The timer keeps
		/// looking inside any modal loop until then; dispose it when done.
		/// </summary>
		public static Timer WhenShown(string typeName, Action<Form> act)
		{
			Timer timer = new Timer();
			timer.Interval = 10;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form.GetType().Name == typeName && form.Visible)
					{
						timer.Stop();
						act(form);
						return;
					}
				}
			};
			timer.Start();
			return timer;
		}

		public static T Field<T>(object o, string name)
		{
			Type type = o.GetType();
			FieldInfo field = null;
			while (field == null && type != null)
			{
				field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				type = type.BaseType;
			}
			return (T)field.GetValue(o);
		}

		public static object Call(object o, string name, params object[] args)
		{
			return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
		}

		public static string NewFolder()
		{
			string dir = Path.Combine(Path.GetTempPath(), "dbtool-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>
		/// A GIF of random pixels, larger than two upload chunks and not a multiple of one.
		/// </summary>
		public static string NoiseGif(string dir, string name)
		{
			Random random = new Random(7);
			using (Bitmap bitmap = new Bitmap(200, 200))
			{
				for (int x = 0; x < 200; x++)
					for (int y = 0; y < 200; y++)
						bitmap.SetPixel(x, y, Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
				string path = Path.Combine(dir, name);
				bitmap.Save(path, ImageFormat.Gif);
				return path;
			}
		}

		/// <summary>
		/// A small JPEG whose EXIF block holds the given original date ("yyyy:MM:dd HH:mm:ss").
		/// </summary>
		public static string JpegWithExifDate(string dir, string name, string exifDate)
		{
			byte[] jpeg;
			using (Bitmap bitmap = new Bitmap(16, 16))
			using (MemoryStream stream = new MemoryStream())
			{
				bitmap.Save(stream, ImageFormat.Jpeg);
				jpeg = stream.ToArray();
			}
			// TIFF header, IFD0 with a pointer to the Exif IFD, the Exif IFD with DateTimeOriginal
			// (0x9003, ASCII, 20 bytes) and the date itself.
			MemoryStream tiff = new MemoryStream();
			BinaryWriter w = new BinaryWriter(tiff);
			w.Write(new byte[] { 0x49, 0x49, 0x2A, 0x00 }); w.Write(8);
			w.Write((short)1); w.Write(unchecked((short)0x8769)); w.Write((short)4); w.Write(1); w.Write(26); w.Write(0);
			w.Write((short)1); w.Write(unchecked((short)0x9003)); w.Write((short)2); w.Write(20); w.Write(44); w.Write(0);
			w.Write(System.Text.Encoding.ASCII.GetBytes(exifDate + "\0"));
			byte[] body = tiff.ToArray();
			int length = 2 + 6 + body.Length;
			string path = Path.Combine(dir, name);
			using (FileStream file = File.Create(path))
			{
				file.Write(jpeg, 0, 2);
				file.Write(new byte[] { 0xFF, 0xE1, (byte)(length >> 8), (byte)length }, 0, 4);
				file.Write(System.Text.Encoding.ASCII.GetBytes("Exif\0\0"), 0, 6);
				file.Write(body, 0, body.Length);
				file.Write(jpeg, 2, jpeg.Length - 2);
			}
			return path;
		}
	}
}
