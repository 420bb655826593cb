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

			UploadForm form = new UploadForm(args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7]);

			return form.ShowDialog() == DialogResult.OK ? 0 : 1;
		}
	}
}
