/*
 * Shows a form for editing the SMTP server, port and largest message size, filled from stored
 * values or defaults and saved through Util. A check box switches the form's close button on and
 * off, and Main runs the form.
 */
using System;
using System.Windows.Forms;

namespace SmtpSendMail
{
	/// <summary>
	/// Defines a small settings form that keeps the SMTP server, port and largest message size.
	/// </summary>
	public class SettingsForm : Form
	{
		private readonly TextBox server = new TextBox();
		private readonly TextBox port = new TextBox();
		private readonly TextBox size = new TextBox();

		/// <summary>
		/// Creates the form with the settings read from registry.
		/// </summary>
		public SettingsForm()
		{
			Name = "SettingsForm";
			Text = "SMTP settings";
			server.Text = (string)Util.GetProperty("Server", "localhost");
			port.Text = Util.GetIntProperty("Port", 25).ToString();
			size.Text = Util.GetLongProperty("MaxMessageSize", 10485760).ToString();

			Button save = new Button { Text = "Save" };
			save.Click += save_Click;
			CheckBox allowClosing = new CheckBox { Text = "Allow closing", Checked = true, AutoSize = true };
			// The box starts checked and this handler runs only on a change, so the close button
			// is left untouched until the box is first unchecked.
			allowClosing.CheckedChanged += (sender, e) => Util.EnableCloseButton(this, allowClosing.Checked);

			FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
			panel.Controls.AddRange(new Control[]
			{
				new Label { Text = "Server", AutoSize = true }, server,
				new Label { Text = "Port", AutoSize = true }, port,
				new Label { Text = "Largest message size (bytes)", AutoSize = true }, size,
				save, allowClosing
			});
			Controls.Add(panel);
		}

		private void save_Click(object sender, EventArgs e)
		{
			try
			{
				// Both numbers are parsed before anything is stored. Text that is empty, not a
				// number or out of range throws here, so nothing is saved, not even the server.
				int portValue = int.Parse(port.Text);
				long sizeValue = long.Parse(size.Text);
				Util.SaveProperty("Server", server.Text);
				Util.SaveProperty("Port", portValue);
				Util.SaveProperty("MaxMessageSize", sizeValue);
			}
			catch (Exception exc)
			{
				Util.ShowError(exc, "The settings were not saved");
			}
		}

		/// <summary>
		/// Starts the example.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			Application.Run(new SettingsForm());
		}
	}
}
