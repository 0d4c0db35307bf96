using System;
using System.IO;
using System.Threading;

namespace Wellevia
{
	/// <summary>
	/// File helpers: temporary files, unique names, exclusive access.
	/// </summary>
	public static class IOHelpers
	{
		#region Public Methods

		/// <summary>
		/// Makes a new file path with the given extension, in the user's temp folder (UserSettings.TempPath)
		/// when useTempPath is set, else in the system's temp folder. The file is not created.
		/// </summary>
		public static string GenerateTempFilePath (string extension, bool useTempPath)
		{
			// When no user settings are loaded, the system temp folder is used even if useTempPath
			// is set.
			string directory = useTempPath && AppDelegate.CurrentUserSettings != null
				? AppDelegate.CurrentUserSettings.TempPath
				: Path.GetTempPath ();
			if (!Directory.Exists (directory))
				Directory.CreateDirectory (directory);

			// Leading dots are trimmed, so ".mp3" and "mp3" both give "<32 hex digits>.mp3". A
			// null or empty extension gives a bare name with no dot.
			extension = (extension ?? string.Empty).TrimStart ('.');
			string fileName = Guid.NewGuid ().ToString ("N") + (string.IsNullOrEmpty (extension) ? string.Empty : "." + extension);
			return Path.Combine (directory, fileName);
		}

		/// <summary>
		/// Deletes the files in the temp folder; files still in use are left.
		/// </summary>
		public static void CleanUpTempFiles (string tempPath)
		{
			if (string.IsNullOrEmpty (tempPath) || !Directory.Exists (tempPath))
				return;

			// Each file is deleted in its own try, so one locked file does not stop the rest. Only
			// top-level files are touched; subfolders stay.
			foreach (var file in Directory.GetFiles (tempPath)) {
				try {
					File.Delete (file);
				} catch (Exception ex) {
					ErrorHandling.LogError (ex);
				}
			}
		}

		/// <summary>
		/// Returns the path when no file has it, else the path with " (n)" added to the file name for the first free n.
		/// </summary>
		public static string CreateUniqueFileNamePath (string path)
		{
			if (string.IsNullOrEmpty (path) || !File.Exists (path))
				return path;

			string directory = Path.GetDirectoryName (path);
			string name = Path.GetFileNameWithoutExtension (path);
			string extension = Path.GetExtension (path);
			string uniquePath = path;
			// Counts up from 1. If "a.mp3" and "a (1).mp3" both exist, the result is "a (2).mp3".
			// The name is not reserved, so it can be taken before the caller writes it.
			for (int i = 1; File.Exists (uniquePath); i++) {
				uniquePath = Path.Combine (directory, string.Format ("{0} ({1}){2}", name, i, extension));
			}
			return uniquePath;
		}

		/// <summary>
		/// Waits until the file can be opened with no sharing, trying the given number of times with the given wait (ms) between.
		/// </summary>
		public static bool GetExclusiveAccess (string path, int tries, int waitMilliseconds)
		{
			// There is always at least one try, even when tries is 0 or negative. A missing file
			// or folder, or no permission, ends at once. Only other IOExceptions, such as the file
			// being in use, wait and retry.
			for (int i = 0; i < Math.Max (1, tries); i++) {
				try {
					using (new FileStream (path, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) {
						return true;
					}
				} catch (FileNotFoundException) {
					return false;
				} catch (DirectoryNotFoundException) {
					return false;
				} catch (IOException) {
					Thread.Sleep (waitMilliseconds);
				} catch (UnauthorizedAccessException) {
					return false;
				}
			}
			return false;
		}

		#endregion
	}
}
