/*
 * Checks Util with xUnit. Stored settings read back as text and as numbers, and missing or
 * unparsable ones give the caller's default. ShowError builds its text from the inner exception
 * and an optional lead. EnableCloseButton keeps the close item greyed through resizes. The error
 * test reads the open message box from a timer, and the close-button test asks the window's system
 * menu through User32.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace SmtpSendMail
{
	/// <summary>
	/// Defines the tests of Util's jobs and the branches they rest on.
	/// </summary>
	public class UtilTests
	{
		[Fact]
		public void SavedSettingIsReadBack()
		{
			Util.SaveProperty("Test.Server", "mail.example.org");
			Assert.Equal("mail.example.org", Util.GetProperty("Test.Server"));
			Assert.Equal("mail.example.org", Util.GetProperty("Test.Server", "localhost"));
		}

		[Fact]
		public void NumberSettingsAreReadBack()
		{
			Util.SaveProperty("Test.Port", 587);
			Util.SaveProperty("Test.Size", 5000000000L);
			Assert.Equal(587, Util.GetIntProperty("Test.Port", 25));
			Assert.Equal(5000000000L, Util.GetLongProperty("Test.Size", 1));
		}

		[Fact]
		public void SettingsFallBackToTheDefault()
		{
			// The fresh Guid gives a name that no earlier run can have stored.
			string never = "Test.Never." + Guid.NewGuid();
			Assert.Equal("localhost", Util.GetProperty(never, "localhost"));
			Assert.Null(Util.GetProperty(never));
			Assert.Equal(25, Util.GetIntProperty(never, 25));
			Assert.Equal(1L, Util.GetLongProperty(never, 1));

			// Stored text that is not a number makes both number readers give their default.
			Util.SaveProperty("Test.NotANumber", "abc");
			Assert.Equal(25, Util.GetIntProperty("Test.NotANumber", 25));
			Assert.Equal(1L, Util.GetLongProperty("Test.NotANumber", 1));
		}

		[Theory]
		[InlineData(false, null, "An error occurred: outer")]
		[InlineData(true, null, "An error occurred: inner")]
		[InlineData(false, "Not saved", "Not saved. An error occurred: outer")]
		[InlineData(true, "Not saved", "Not saved. An error occurred: inner")]
		public void ShowErrorShowsTheInnerMessageFirst(bool withInner, string lead, string expected)
		{
			Exception exc = new Exception("outer", withInner ? new Exception("inner") : null);
			string[] box = null;
			Timer timer = new Timer { Interval = 50 };
			// This Windows Forms timer ticks on the test's own thread. It can reach the box only
			// while ShowError is still running a message loop, and it polls every 50 ms until a
			// form is open.
			timer.Tick += (sender, e) =>
			{
				Form open = Application.OpenForms.Cast<Form>().LastOrDefault();
				if (open == null)
					return;
				// Stopping first keeps a later tick from grabbing another form.
				timer.Stop();
				FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
				box = new[] { open.Text, (string)text.GetValue(open) };
				open.Close();
			};
			timer.Start();
			if (lead == null)
				Util.ShowError(exc);
			else
				Util.ShowError(exc, lead);
			timer.Dispose();
			// box stays null if no form ever opened, so the assert then fails.
			Assert.Equal(new[] { "Error", expected }, box);
		}

		[DllImport("User32")]
		private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

		[DllImport("User32")]
		private static extern int EnableMenuItem(IntPtr hMenu, IntPtr hMenuItem, int nEnable);

		/// <summary>
		/// Enables the form's Close item through the stand-in and gives back whether it was greyed.
		/// </summary>
		private static bool WasGreyed(Form form)
		{
			return EnableMenuItem(GetSystemMenu(form.Handle, false), (IntPtr)0xF060, 0) == 1;
		}

		[Fact]
		public void CloseButtonStaysGreyedAcrossResizes()
		{
			using (Form form = new Form { Name = "Test.CloseButton" })
			{
				Util.EnableCloseButton(form, false);
				Assert.True(WasGreyed(form));
				// WasGreyed re-enables the item, so the next check passes only if the resize puts
				// the grey back.
				form.Width += 10;
				Assert.True(WasGreyed(form));

				Util.EnableCloseButton(form, true);
				form.Width += 10;
				Assert.False(WasGreyed(form));
			}
		}
	}
}
