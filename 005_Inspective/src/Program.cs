/*
 * Starts the WinForms application, applying process-wide display settings before running MainForm
 * until it closes. Any exception that escapes the message loop is shown in an error box, and Main
 * then returns, ending the program.
 */
using System;
using System.Windows.Forms;

namespace Inspective
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			try
			{
				// These settings must be made before the first window is created, so they come
				// before Run.
				Application.SetHighDpiMode(HighDpiMode.SystemAware);
				Application.SetDefaultFont(new System.Drawing.Font("Segoe UI", 9F));
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);
				Application.Run(new MainForm());
			}
			catch (Exception e)
			{
				MessageBox.Show("An unrecoverable error has occurred:" + Environment.NewLine +
					e.Message + Environment.NewLine + Environment.NewLine +
					"Please report any problems to: support@vendor.example" + Environment.NewLine + Environment.NewLine +
					"The program is going to close now.", "Unrecoverable error",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
