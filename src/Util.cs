using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SmtpSendMail
{
	/// <summary>
	/// Defines a test utility class.
	/// </summary>
	public static class Util
	{
		/// <summary>
		/// Saves the parameter to registry.
		/// </summary>
		/// <param name="keyName">Key name.</param>
		/// <param name="value">Value to save.</param>
		public static void SaveProperty(string keyName, object value)
		{
			try
			{
				// CreateSubKey opens the key, creating it when absent; any failure, such as an
				// unsupported value type, is silently dropped.
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\NorraTix\\Samples\\SmtpClient"))
					key.SetValue(keyName, value);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Gets the parameter from registry.
		/// </summary>
		/// <param name="keyName">Key name.</param>
		/// <param name="defaultValue">Default value.</param>
		/// <returns>Parameter.</returns>
		public static object GetProperty(string keyName, object defaultValue)
		{
			try
			{
				// Opening via CreateSubKey means a read also creates the key when it does not
				// exist yet.
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\NorraTix\\Samples\\SmtpClient"))
					return key.GetValue(keyName, defaultValue);
			}
			catch
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Gets the parameter from registry.
		/// </summary>
		/// <param name="keyName">Key name.</param>
		/// <returns>Parameter.</returns>
		public static object GetProperty(string keyName)
		{
			return GetProperty(keyName, null);
		}

		/// <summary>
		/// Gets the parameter from registry.
		/// </summary>
		/// <param name="keyName">Key name.</param>
		/// <param name="defaultValue">Default value.</param>
		/// <returns>Parameter.</returns>
		public static int GetIntProperty(string keyName, int defaultValue)
		{
			try
			{
				// The stored value is read back as text and parsed, so a missing value parses the
				// default, and any non-numeric or out-of-range value falls through to the default.
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\NorraTix\\Samples\\SmtpClient"))
					return int.Parse(key.GetValue(keyName, defaultValue).ToString());
			}
			catch
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Gets the parameter from registry.
		/// </summary>
		/// <param name="keyName">Key name.</param>
		/// <param name="defaultValue">Default value.</param>
		/// <returns>Parameter.</returns>
		public static long GetLongProperty(string keyName, long defaultValue)
		{
			try
			{
				// Same as the int version but with a long range, e.g. 5000000000 parses here yet
				// would fall back to the default there.
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\NorraTix\\Samples\\SmtpClient"))
					return long.Parse(key.GetValue(keyName, defaultValue).ToString());
			}
			catch
			{
				return defaultValue;
			}

		}

		/// <summary>
		/// Shows message with inner exception text when available.
		/// </summary>
		/// <param name="exc">Exception.</param>
		public static void ShowError(Exception exc)
		{
			string s;
			// The inner exception's message is preferred, as it usually names the underlying
			// cause.
			if (exc.InnerException != null)
				s = string.Format("An error occurred: {0}", exc.InnerException.Message);
			else
				s = string.Format("An error occurred: {0}", exc.Message);

			MessageBox.Show(s, "Error");
		}

		/// <summary>
		/// Shows message with inner exception text when available.
		/// </summary>
		/// <param name="exc">Exception.</param>
		/// <param name="msg">Message.</param>
		public static void ShowError(Exception exc, string msg)
		{
			string s;
			if (exc.InnerException != null)
				s = string.Format("{0}. An error occurred: {1}", msg, exc.InnerException.Message);
			else
				s = string.Format("{0}. An error occurred: {1}", msg, exc.Message);

			MessageBox.Show(s, "Error");
		}

		private const int MF_BYCOMMAND = 0x0;
		private const int MF_ENABLED = 0x0;
		private const int MF_GRAYED = 0x1;

		[DllImport("User32")]
		private static extern int RemoveMenu(IntPtr hMenu, Int32 nPosition, Int32 wFlags);

		[DllImport("User32")]
		private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

		[DllImport("User32")]
		private static extern bool EnableMenuItem(IntPtr hMenu, IntPtr hMenuItem, int nEnable);

		[DllImport("User32")]
		private static extern IntPtr GetMenuItemID(IntPtr hMenu, int nPos);

		[DllImport("User32")]
		private static extern int GetMenuItemCount(IntPtr hMenu);

		private static void EnableCloseButtonInt(Form form, bool enable)
		{
            IntPtr menu = GetSystemMenu(form.Handle, false);
            int cnt = GetMenuItemCount(menu);
            // Takes the last system menu item as Close; if the menu holds no items, cnt - 1 is -1
            // and that item lookup will not match anything.
            IntPtr closeItem = GetMenuItemID(menu, cnt - 1);
            EnableMenuItem(menu, closeItem, enable ? MF_ENABLED : MF_GRAYED);
		}

		/// <summary>
		/// Enables/disables Close button for the passed in Form.
		/// </summary>
		/// <param name="form">Form.</param>
		/// <param name="enable">Value indicating whether to enable Close button when the Form is resized.</param>
		public static void EnableCloseButton(Form form, bool enable)
		{
			EnableCloseButtonInt(form, enable);

			// State is keyed by Form.Name, so two forms sharing a name share one entry, and the
			// Resize handler is attached only for the first of them.
			if (!_map.ContainsKey(form.Name))
			{
				lock(_map)
				{
					_map.Add(form.Name, enable);
					form.Resize += form_Resize;
				}
			}
			else
			{
				// A repeat call only updates the stored flag, so the handler is never attached
				// twice to the same form.
				_map[form.Name] = enable;
			}
		}

		private static void form_Resize(object sender, EventArgs e)
		{
			Form f = (Form)sender;
			// The close item is greyed again on every resize only while it is recorded as
			// disabled, because resizing can restore the item's enabled state; an enabled entry
			// needs no action here.
			if (!_map[f.Name])
				EnableCloseButtonInt(f, false);
		}

		private static readonly Dictionary<string, bool> _map = new Dictionary<string, bool>();
	}
}
