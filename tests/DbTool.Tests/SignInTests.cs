using System.Windows.Forms;
using Xunit;
using static DbTool.Tests.TestSupport;

namespace DbTool.Tests
{
	/// <summary>
	/// The sign-in window at program start, signing in by itself with the remembered settings.
	/// </summary>
	public class SignInTests
	{
		[Fact]
		public void SeedUserSignsInAndFillsTheStorage()
		{
			RegistryUtil settings = LoginSettings("SignIn", "photos1");
			frmLogin login = new frmLogin(settings, RegistryRoot + "SignIn", true);
			DialogResult result = DialogResult.None;

			// Passing login as closeAfter makes the timer close the sign-in window once a message
			// box has appeared, so ShowDialog returns even when sign-in fails.
			var messages = CloseMessageBoxes(() => result = login.ShowDialog(), login);

			Assert.Empty(messages);
			Assert.Equal(DialogResult.OK, result);
			Assert.True(login.OpenUploadTool);
			// UserId 1 and the name photouser are those of the seed user that LoginSettings signs
			// in as.
			Assert.Equal(1, login.Storage.UserId);
			Assert.Equal("photouser", login.Storage.UserName);
			Assert.Equal(Server, login.Storage.DbIpAddress);
			Assert.Equal(RegistryRoot + "SignIn", login.Storage.RegistryPath);
			// The remembered password that signed in is not stored as typed.
			Assert.NotEqual("photos1", settings.gkKey.GetValue("DatabasePwd"));
		}

		[Fact]
		public void WrongPasswordIsRefusedWithTheLoginError()
		{
			frmLogin login = new frmLogin(LoginSettings("Refused", "wrong"), RegistryRoot + "Refused", true);
			DialogResult result = DialogResult.None;

			var messages = CloseMessageBoxes(() => result = login.ShowDialog(), login);

			Assert.NotEqual(DialogResult.OK, result);
			Assert.Single(messages);
			Assert.StartsWith("Unable to sign in: Login failed for user 'photouser'.", messages[0]);
			Assert.Null(login.Storage);
		}
	}
}
