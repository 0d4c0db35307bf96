using System;
using System.IO;
using MonoMac.Foundation;

namespace Wellevia
{
	/// <summary>
	/// Logs errors to the console and to ~/Library/Logs/Wellevia/Wellevia.log.
	/// </summary>
	public static class ErrorHandling
	{
		private static readonly object _Locker = new object ();

		public static string LogFilePath {
			get {
				return Path.Combine (Path.Combine (Path.Combine (Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.Personal), "Library"), "Logs"), "Wellevia"), "Wellevia.log");
			}
		}

		public static void LogError (Exception exception)
		{
			// A null exception or NSError logs nothing and shows nothing.
			if (exception == null)
				return;
			LogError (exception.ToString ());
		}

		public static void LogError (NSError error)
		{
			if (error == null)
				return;
			LogError ("NSError: " + error.LocalizedDescription);
		}

		public static void LogError (string message)
		{
			var line = string.Format ("{0:yyyy-MM-dd HH:mm:ss} {1}", DateTime.Now, message);
			// The lock keeps console and file lines from interleaving when several threads log. A
			// failed file write is reported on stderr and never thrown.
			lock (_Locker) {
				Console.Error.WriteLine (line);
				try {
					var path = LogFilePath;
					Directory.CreateDirectory (Path.GetDirectoryName (path));
					File.AppendAllText (path, line + Environment.NewLine);
				} catch (Exception ex) {
					Console.Error.WriteLine ("Could not write the log file: " + ex.Message);
				}
			}
			// Every message is also passed to AppDelegate.ShowUnhandledError, outside the lock,
			// including messages logged from background threads.
			AppDelegate.ShowUnhandledError (message);
		}
	}
}
