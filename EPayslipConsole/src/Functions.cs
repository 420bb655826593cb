using System;

namespace EPayslipConsole
{
	class Functions
	{
		/// <summary>
		/// Trims both parts and joins them with one backslash. For example, (@"C:\Out ", "Run",
		/// true) gives @"C:\Out\Run\". An empty path yields a result starting with a backslash.
		/// </summary>
		public static string BuildFolderPath(string path, string folderName, bool addTrailingBackslash)
		{
			// Default folder path with company name
			string folderPath = path.Trim();

			// Append backslash, if necessary
			if (!folderPath.EndsWith(@"\"))
			{
				folderPath += @"\";
			}

			// Append clean folder name
			folderPath += folderName.Trim();

			// Append backslash, if needed
			if (addTrailingBackslash && !folderPath.EndsWith(@"\"))
			{
				folderPath += @"\";
			}

			// Return folder path
			return folderPath;
		}

		/// <summary>
		/// Joins like BuildFolderPath but never adds a trailing backslash. The file name is
		/// trimmed, not checked.
		/// </summary>
		public static string BuildFilePath(string path, string fileName)
		{
			// Default folder path with company name
			string folderPath = path.Trim();

			// Append backslash, if necessary
			if (!folderPath.EndsWith(@"\"))
			{
				folderPath += @"\";
			}

			// Append clean folder name
			folderPath += fileName.Trim();

			// Return folder path
			return folderPath;
		}
	}
}
