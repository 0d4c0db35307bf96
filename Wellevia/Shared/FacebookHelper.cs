using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Wellevia.Shared
{
	/// <summary>
	/// The Facebook session of the user (Graph API at the FacebookGraphUrl setting): sign-in, the user's names and posts to the feed
	/// </summary>
	public static class FacebookHelper
	{
		#region Fields

		/// <summary>
		/// Guards Login and ResumeSession, which replace the whole session at once.
		/// </summary>
		static readonly object _Locker = new object ();
		/// <summary>
		/// Every Nth automatic share is posted. ResumeSession keeps this at least 1, so the modulus
		/// in Post never divides by zero.
		/// </summary>
		static int _AutoShareEvery = 1;
		static int _AutoShareCount;

		#endregion

		#region Properties

		public static string AccessToken { get; private set; }

		public static DateTime? Expires { get; private set; }

		public static string FacebookId { get; private set; }

		public static string FirstName { get; private set; }

		public static string LastName { get; private set; }

		/// <summary>
		/// The user's e-mail address (the Facebook user name when there is none)
		/// </summary>
		public static string Username { get; private set; }

		static string GraphUrl
		{
			get { return ConfigurationManager.AppSettings ["FacebookGraphUrl"]; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Starts a session with the token the sign-in dialog gave and reads the user from the Graph API
		/// </summary>
		public static void Login (string accessToken, int expiresInSeconds)
		{
			lock (_Locker)
			{
				// A non-positive expiry leaves Expires null, and IsValidSession treats such a
				// token as never expiring.
				SetSession (accessToken, expiresInSeconds > 0 ? DateTime.Now.AddSeconds (expiresInSeconds) : (DateTime?)null);
				// An empty token stops here with the session cleared and no request made.
				if (!IsValidSession ())
				{
					return;
				}
				try
				{
					var me = GetJson (GraphUrl + "me?access_token=" + Uri.EscapeDataString (AccessToken));
					FacebookId = (string)me.Element ("id");
					FirstName = (string)me.Element ("first_name") ?? string.Empty;
					LastName = (string)me.Element ("last_name") ?? string.Empty;
					// The e-mail is preferred, then the user name, then empty.
					Username = (string)me.Element ("email") ?? (string)me.Element ("username") ?? string.Empty;
				}
				catch (Exception ex)
				{
					ErrorHandling.LogError (ex);
					// If the user cannot be read, the token is dropped too, leaving no session.
					SetSession (null, null);
				}
			}
		}

		/// <summary>
		/// Resumes the session kept with the user's account
		/// </summary>
		public static void ResumeSession (string accessToken, DateTime? expires, int autoShareEvery)
		{
			lock (_Locker)
			{
				SetSession (accessToken, expires);
				_AutoShareEvery = Math.Max (1, autoShareEvery);
			}
		}

		/// <summary>
		/// True when there is a token that has not expired (a token without expiry lasts)
		/// </summary>
		public static bool IsValidSession ()
		{
			// Compared against local time, because Expires is set from DateTime.Now.
			return !string.IsNullOrEmpty (AccessToken) && (!Expires.HasValue || Expires.Value > DateTime.Now);
		}

		/// <summary>
		/// Posts the song to the user's feed; an automatic share is posted once every AutoShareEvery times. True when posted.
		/// </summary>
		public static bool Post (string title, string artist, bool isFound, bool autoShare)
		{
			if (!IsValidSession ())
			{
				return false;
			}
			// The counter rises only for automatic shares on a valid session. With every = 3,
			// counts 0, 3 and 6 post, so the 1st, 4th and 7th shares are posted.
			if (autoShare && (_AutoShareCount++ % _AutoShareEvery) != 0)
			{
				return false;
			}
			// For example "Title by Artist", or just "Title" when there is no artist.
			var song = string.IsNullOrEmpty (artist) ? title : string.Format ("{0} by {1}", title, artist);
			var form = new NameValueCollection {
				{ "access_token", AccessToken },
				{ "message", string.Format (isFound ? "found {0} with Wellevia" : "downloaded {0} with Wellevia", song) }
			};
			try
			{
				using (var client = new WebClient ())
				{
					var result = ParseJson (client.UploadValues (GraphUrl + "me/feed", "POST", form));
					// Counted as posted only when the response carries a non-empty id.
					return !string.IsNullOrEmpty ((string)result.Element ("id"));
				}
			}
			catch (Exception ex)
			{
				ErrorHandling.LogError (ex);
				return false;
			}
		}

		static void SetSession (string accessToken, DateTime? expires)
		{
			AccessToken = accessToken;
			Expires = expires;
			// The user fields are cleared on every session change, so they never belong to an
			// earlier token.
			FacebookId = null;
			FirstName = null;
			LastName = null;
			Username = null;
		}

		static XElement GetJson (string url)
		{
			using (var client = new WebClient ())
			{
				return ParseJson (client.DownloadData (url));
			}
		}

		/// <summary>
		/// JSON as XML: an object is an element whose children are named by its keys
		/// </summary>
		static XElement ParseJson (byte[] json)
		{
			using (var reader = JsonReaderWriterFactory.CreateJsonReader (json, XmlDictionaryReaderQuotas.Max))
			{
				return XElement.Load (reader);
			}
		}

		#endregion
	}
}
