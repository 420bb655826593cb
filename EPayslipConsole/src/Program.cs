using System;
using System.Windows.Forms;

namespace EPayslipConsole
{
	static class Program
	{
		/// <summary>
		/// Takes the eight values of the UploadForm constructor in its order: licenseNo,
		/// companyName, username, password, payeRef, documentType, productName, filePath. Returns 0
		/// when the form closes with OK, 1 otherwise.
		/// </summary>
		[STAThread]
		static int Main(string[] args)
		{
			Application.EnableVisualStyles();

			// The form calls the web service synchronously on this thread. Under Mono the client
			// can queue its completion to this thread's Windows Forms synchronization context, where
			// it waits behind the blocked call until the call times out; so none is installed.
			WindowsFormsSynchronizationContext.AutoInstall = false;

			UploadForm form = new UploadForm(args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7]);

			return form.ShowDialog() == DialogResult.OK ? 0 : 1;
		}
	}
}
