using System;
using System.Windows.Forms;

namespace DbTool
{
	/// <summary>
	/// Starts DbTool: the sign-in window, then the chosen window, and the sign-in window again
	/// when that window closes with Retry ("New App").
	/// </summary>
	public class Program
	{
		/// <summary>
		/// Registry key under HKEY_CURRENT_USER holding the program's settings
		/// </summary>
		public const string RegistryPath = @"Software\DbTool";

		[STAThread]
		static void Main()
		{
			RegistryUtil registry = new RegistryUtil(RegistryPath);
			// Only the first sign-in window may sign in by itself.
			bool bAutoLogin = true;
			DialogResult result = DialogResult.Retry;
			while (result == DialogResult.Retry)
			{
				frmLogin login = new frmLogin(registry, RegistryPath, bAutoLogin);
				bAutoLogin = false;
				if (login.ShowDialog() != DialogResult.OK)
				{
					break;
				}
				Form mainForm;
				if (login.OpenUploadTool)
				{
					mainForm = new frmUploadTool(login.Storage, registry);
				}
				else
				{
					mainForm = new frmUpdateInfo(0, registry);
				}
				login.Dispose();
				result = mainForm.ShowDialog();
				mainForm.Dispose();
			}
		}
	}
}
