using System;
using System.IO;

namespace EPayslipConsole
{
	class Log
	{
		/// <summary>
		/// Appends one time-stamped line to EPayslipConsole.log beside the program. A failure to
		/// write is ignored, so logging never stops a publish.
		/// </summary>
		public static void LogEvent(string message)
		{
			try
			{
				File.AppendAllText(Functions.BuildFilePath(AppDomain.CurrentDomain.BaseDirectory, "EPayslipConsole.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
			}
			catch (Exception)
			{
				// Silently ignore - the log is only a record
			}
		}
	}
}
