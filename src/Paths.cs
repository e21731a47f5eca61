using System;
using System.IO;

namespace Telranor.Forms
{
	public static class Paths
	{
		/// <summary>
		/// The per-user folder for the program's data files (log, update settings, sequences),
		/// created when missing.
		/// </summary>
		public static string GetDataDirectory()
		{
			string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Telranor", "FormBuilder");
			Directory.CreateDirectory(directory);
			return directory;
		}
	}
}
