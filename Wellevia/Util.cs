using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MonoMac.Foundation;
using Wellevia.Shared.Enums;

namespace Wellevia
{
	public static class Util
	{
		#region Properties

		/// <summary>
		/// The folder of the program's images, ending with a separator.
		/// </summary>
		public static string DirectoryImages
		{
			get
			{
				// Path.Combine adds no trailing separator, so one is appended and callers can add
				// a file name directly, e.g. "…/Resources" becomes "…/Resources/Images/".
				return Path.Combine (NSBundle.MainBundle.ResourcePath, "Images") + Path.DirectorySeparatorChar;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// True when the address in the InternetCheckUrl setting answers.
		/// </summary>
		public static bool CheckForInternetConnection ()
		{
			string url = ConfigurationManager.AppSettings ["InternetCheckUrl"];
			if (string.IsNullOrEmpty (url))
				return false;

			try {
				var request = (HttpWebRequest)WebRequest.Create (url);
				request.Method = "GET";
				// Timeout bounds getting the response and ReadWriteTimeout bounds stream reads and
				// writes, at 5000 ms each.
				request.Timeout = 5000;
				request.ReadWriteTimeout = 5000;
				// Disposing the response releases its connection even though only reaching this
				// line matters.
				using (request.GetResponse ()) {
					return true;
				}
			} catch (WebException ex) {
				// an answer with an error status still means the connection works
				if (ex.Response != null) {
					ex.Response.Close ();
					return true;
				}
				// No response at all, such as a timeout or a failed name lookup, means no
				// connection.
				return false;
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
				return false;
			}
		}

		/// <summary>
		/// The file extension of the audio format chosen in the Options menu (e.g. "mp3").
		/// </summary>
		public static string GetFileExtensionFromUserSettings ()
		{
			var audioFileType = AudioFileTypes.mp3;
			// A stored number that is no member of AudioFileTypes falls back to mp3, as does
			// missing settings.
			if (AppDelegate.CurrentUserSettings != null && Enum.IsDefined (typeof(AudioFileTypes), AppDelegate.CurrentUserSettings.AudioFileType))
				audioFileType = (AudioFileTypes)AppDelegate.CurrentUserSettings.AudioFileType;
			return audioFileType.ToString ();
		}

		/// <summary>
		/// This machine's IPv4 address (the loopback address when it has no other).
		/// </summary>
		public static string GetIPAddress ()
		{
			try {
				var address = Dns.GetHostAddresses (Dns.GetHostName ())
					.FirstOrDefault (a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback (a));
				if (address != null)
					return address.ToString ();
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
			return IPAddress.Loopback.ToString ();
		}

		/// <summary>
		/// Checks that iTunes is installed (its helper process runs) and keeps the answer in the user settings.
		/// </summary>
		public static bool IsiTunesInstalled ()
		{
			bool isInstalled = RegistryHelper.IsiTunesInstalled ();
			// Without settings the answer is still returned but not kept.
			if (AppDelegate.CurrentUserSettings != null)
				AppDelegate.CurrentUserSettings.iTunesIsInstalled = isInstalled;
			if (!isInstalled)
				ErrorHandling.LogError ("iTunes is not installed or not running - nothing synced.");
			return isInstalled;
		}

		#endregion
	}
}
