using System;

namespace Telranor.Forms
{
	/// <summary>
	/// The program's settings, kept per user through Properties.Settings.
	/// </summary>
	public static class Settings
	{
		/// <summary>
		/// This program designs forms, so it always runs in design time.
		/// </summary>
		public static ApplicationModes Mode { get; } = ApplicationModes.DesignTime;

		public static bool EnableUpdates
		{
			get { return Properties.Settings.Default.EnableUpdates; }
			set { Properties.Settings.Default.EnableUpdates = value; }
		}

		/// <summary>
		/// The folder the image browser starts in. Setting it stores it at once.
		/// </summary>
		public static string PictureDirectory
		{
			get { return Properties.Settings.Default.PictureDirectory; }
			set
			{
				Properties.Settings.Default.PictureDirectory = value;
				Save();
			}
		}

		/// <summary>
		/// Loads the stored settings; a first run starts the image browser in the user's pictures.
		/// </summary>
		public static void Initialize()
		{
			Load();
			if (string.IsNullOrEmpty(PictureDirectory))
			{
				PictureDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
			}
		}

		/// <summary>
		/// Drops unsaved changes and reads the stored values again.
		/// </summary>
		public static void Load()
		{
			Properties.Settings.Default.Reload();
		}

		public static void Save()
		{
			Properties.Settings.Default.Save();
		}
	}
}
