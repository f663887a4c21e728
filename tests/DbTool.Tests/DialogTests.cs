/*
 * Tests InteractiveDescription and OptionForm as modal dialogs. ShowAndDo arms a WhenShown timer
 * for the form's type and then calls ShowDialog. Once the form is visible, the timer runs the
 * scripted edits, which end with a button that closes the form. Afterwards the dialog result and
 * the updated image or registry values are checked. Both options tests start from FreshRegistry on
 * one shared key, so their starting values are fixed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DbTool;
using Xunit;
using static DbTool.Tests.TestSupport;

namespace DbTool.Tests
{
	/// <summary>
	/// Drives the dialogs the way frmUploadTool does: ShowDialog, with the user's actions run from
	/// a timer inside the modal loop. Nothing asserts inside the timer, so a failure cannot hang
	/// the modal loop; values are captured and checked afterwards.
	/// </summary>
	public class DialogTests
	{
		private const string TestRegistryPath = RegistryRoot + "Options";

		/// <summary>
		/// ShowDialog returns only when the form closes, so userActions must end with a click that
		/// closes it; the using then disposes the timer whether or not it fired.
		/// </summary>
		private static DialogResult ShowAndDo(Form form, Action userActions)
		{
			using (WhenShown(form.GetType().Name, shown => userActions()))
			{
				return form.ShowDialog();
			}
		}

		/// <summary>
		/// Sets every option the tests check to a known value on the key both options tests share,
		/// so the asserts compare against these values and not against whatever another test left
		/// there.
		/// </summary>
		private static RegistryUtil FreshRegistry()
		{
			RegistryUtil registry = new RegistryUtil(TestRegistryPath);
			registry.UseCreateDate = false;
			registry.UseFileNameAsDesc = false;
			registry.PromptForDelete = true;
			registry.Interactive = true;
			registry.SqlTimeOut = 30;
			registry.RetryAttempts = 3;
			return registry;
		}

		[Fact]
		public void InteractiveEditsCopyAndUploadTickComeBack()
		{
			DataStorage storage = new DataStorage();
			storage.AddToPeopleList("Ann");
			ImageStruct first = new ImageStruct { sFileName = "/nonexistent/a.jpg", sTitle = "a", sYear = "2001", sDatePrecision = "1", bUploadImage = true };
			ImageStruct second = new ImageStruct { sFileName = "/nonexistent/b.jpg", sTitle = "b", sYear = "2002", sDatePrecision = "0", bUploadImage = true };
			using (InteractiveDescription description = new InteractiveDescription(storage))
			{
				description.SetupThisImage(first, 1, 2, second);
				DialogResult firstResult = ShowAndDo(description, () =>
				{
					Field<TextBox>(description, "txtTitle").Text = "Beach";
					Field<ComboBox>(description, "cmbPeople").Text = "Bob";
					Field<TextBox>(description, "txtDescription").Text = "Sunset";
					Field<CheckBox>(description, "chkUploadImage").Checked = false;
					Field<Button>(description, "btnNext").PerformClick();
				});
				// Read after ShowDialog has returned. btnNext closed the dialog with Yes, and the
				// fields the actions did not touch (file name, year, date precision) must come
				// back as they were set up.
				ImageStruct firstUpdated = description.GetUpdatedInfo();
				Assert.Equal(DialogResult.Yes, firstResult);
				Assert.Equal("Beach", firstUpdated.sTitle);
				Assert.Equal("Bob", firstUpdated.sPeople);
				Assert.Equal("Sunset", firstUpdated.sDescription);
				Assert.False(firstUpdated.bUploadImage);
				Assert.Equal("/nonexistent/a.jpg", firstUpdated.sFileName);
				Assert.Equal("2001", firstUpdated.sYear);
				Assert.Equal("1", firstUpdated.sDatePrecision);
				// A name typed into cmbPeople is added to the storage's people list, which is why
				// the second round finds Bob offered in the combo.
				Assert.True(storage.ExistsInPeopleList("Bob"));

				bool bobOffered = false;
				// The same dialog is set up again, now with firstUpdated as the last argument,
				// which is where btnCopyPrevious takes its values from.
				description.SetupThisImage(second, 2, 2, firstUpdated);
				DialogResult secondResult = ShowAndDo(description, () =>
				{
					bobOffered = Field<ComboBox>(description, "cmbPeople").Items.Contains("Bob");
					Field<Button>(description, "btnCopyPrevious").PerformClick();
					Field<Button>(description, "btnUpload").PerformClick();
				});
				ImageStruct secondUpdated = description.GetUpdatedInfo();
				Assert.Equal(DialogResult.OK, secondResult);
				Assert.True(bobOffered);
				// Copy Previous brings the title, people and year from firstUpdated, but the file
				// name and date precision stay the second image's own. The upload tick ends set,
				// although firstUpdated had it cleared.
				Assert.Equal("Beach", secondUpdated.sTitle);
				Assert.Equal("Bob", secondUpdated.sPeople);
				Assert.Equal("2001", secondUpdated.sYear);
				Assert.True(secondUpdated.bUploadImage);
				Assert.Equal("/nonexistent/b.jpg", secondUpdated.sFileName);
				Assert.Equal("0", secondUpdated.sDatePrecision);
			}
		}

		[Fact]
		public void OptionsOkWritesSettings()
		{
			RegistryUtil registry = FreshRegistry();
			using (OptionForm form = new OptionForm(registry))
			{
				DialogResult result = ShowAndDo(form, () =>
				{
					Field<CheckBox>(form, "chkUseCreateDate").Checked = true;
					Field<CheckBox>(form, "chkUseFileNameAsDesc").Checked = true;
					Field<CheckBox>(form, "chkPromptForDelete").Checked = false;
					Field<CheckBox>(form, "chkInteractive").Checked = false;
					Field<TextBox>(form, "txtSqlTimeOut").Text = "45";
					Field<TextBox>(form, "txtRetryAttempts").Text = "5";
					Field<Button>(form, "btnOk").PerformClick();
				});
				Assert.Equal(DialogResult.OK, result);
			}
			// Ticks and texts changed in the dialog reach the RegistryUtil once OK is clicked; the
			// texts 45 and 5 come back as numbers.
			Assert.True(registry.UseCreateDate);
			Assert.True(registry.UseFileNameAsDesc);
			Assert.False(registry.PromptForDelete);
			Assert.False(registry.Interactive);
			Assert.Equal(45, registry.SqlTimeOut);
			Assert.Equal(5, registry.RetryAttempts);
		}

		[Fact]
		public void OptionsRefuseNonNumberTimeOutAndStayOpen()
		{
			RegistryUtil registry = FreshRegistry();
			List<string> messages = null;
			bool stillOpen = false;
			using (OptionForm form = new OptionForm(registry))
			{
				DialogResult result = ShowAndDo(form, () =>
				{
					Field<CheckBox>(form, "chkUseCreateDate").Checked = true;
					Field<TextBox>(form, "txtSqlTimeOut").Text = "abc";
					// The refused OK opens a message box with its own modal loop inside this
					// action; CloseMessageBoxes closes that box and hands back its text.
					messages = CloseMessageBoxes(() => Field<Button>(form, "btnOk").PerformClick());
					// Checked right after the refusal and before Cancel closes the form, so it
					// shows that the refused OK left the form open.
					stillOpen = form.Visible && form.DialogResult == DialogResult.None;
					Field<Button>(form, "btnCancel").PerformClick();
				});
				Assert.Equal(DialogResult.Cancel, result);
			}
			Assert.Single(messages);
			Assert.True(stillOpen);
			// The ticked create-date box was not saved either: after the refusal and Cancel, every
			// value checked is still what FreshRegistry set.
			Assert.False(registry.UseCreateDate);
			Assert.Equal(30, registry.SqlTimeOut);
		}
	}
}
