// Stand-in for Facebook for running Wellevia without the internet: the OAuth sign-in dialog
// (/www.facebook.com/dialog/oauth, redirecting with an access token), the page it redirects to
// (/www.songapp.example/...) and the Graph API (/graph/me, /graph/me/feed) for the tokens it issued.
// For tests: GET /graph/test/posts lists the posts made; POST /graph/test/deny makes the user deny the next sign-in.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Wellevia.StubServer
{
	public static class FacebookService
	{
		#region State

		class Token
		{
			public string UserId;
			public DateTime Expires;
		}

		class Post
		{
			public string Id;
			public string UserId;
			public string Message;
			public DateTime Created;
		}

		const int _ExpiresInSeconds = 5183999;
		static readonly object _Locker = new object ();
		static readonly Dictionary<string, Token> _Tokens = new Dictionary<string, Token> ();
		static readonly List<Post> _Posts = new List<Post> ();
		static bool _DenyNext;

		/// <summary>
		/// The Facebook account signed in on this machine's browser
		/// </summary>
		static readonly Dictionary<string, string> _User = new Dictionary<string, string> {
			{ "id", "100004321987654" },
			{ "first_name", "Robin" },
			{ "last_name", "Tester" },
			{ "username", "robin.tester" },
			{ "email", "robin.tester@facebook.example" }
		};

		#endregion

		#region Handler

		public static bool Handle (HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			try
			{
				if (path.StartsWith ("/www.facebook.com/", StringComparison.Ordinal))
				{
					if (path == "/www.facebook.com/dialog/oauth")
					{
						Dialog (context);
					}
					else
					{
						Send (context, 404, "text/html", "<html><body>Not found</body></html>");
					}
				}
				else if (path.StartsWith ("/www.songapp.example/", StringComparison.Ordinal))
				{
					Send (context, 200, "text/html", "<html><head><title></title></head><body></body></html>");
				}
				else if (path.StartsWith ("/graph/", StringComparison.Ordinal))
				{
					Graph (context, path.Substring ("/graph/".Length));
				}
				else
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine ("facebook: " + ex);
				try
				{
					Send (context, 500, "text/plain", ex.Message);
				}
				catch (Exception)
				{
				}
			}
			return true;
		}

		#endregion

		#region Answers

		/// <summary>
		/// The sign-in dialog: the user is signed in and grants the app, so it redirects to redirect_uri with a token after the #
		/// </summary>
		static void Dialog (HttpListenerContext context)
		{
			var query = context.Request.QueryString;
			string redirect = query ["redirect_uri"];
			if (string.IsNullOrEmpty (redirect))
			{
				Send (context, 400, "text/html", "<html><body>Error: redirect_uri is missing</body></html>");
				return;
			}
			string location;
			bool deny;
			lock (_Locker)
			{
				deny = _DenyNext;
				_DenyNext = false;
			}
			if (deny)
			{
				location = redirect + (redirect.Contains ("?") ? "&" : "?") + "error=access_denied&error_code=200&error_description=Permissions+error&error_reason=user_denied";
			}
			else if (string.IsNullOrEmpty (query ["client_id"]))
			{
				location = redirect + (redirect.Contains ("?") ? "&" : "?") + "error=invalid_request&error_description=" + Uri.EscapeDataString ("Missing client_id parameter.");
			}
			else
			{
				string token = Guid.NewGuid ().ToString ("N") + Guid.NewGuid ().ToString ("N");
				lock (_Locker)
				{
					_Tokens [token] = new Token { UserId = _User ["id"], Expires = DateTime.UtcNow.AddSeconds (_ExpiresInSeconds) };
				}
				location = redirect + "#access_token=" + token + "&expires_in=" + _ExpiresInSeconds;
			}
			context.Response.AddHeader ("Location", location);
			Send (context, 302, "text/html", string.Empty);
		}

		/// <summary>
		/// me (the user of the token), me/feed (POST: a new post) and test/posts (the posts made)
		/// </summary>
		static void Graph (HttpListenerContext context, string path)
		{
			var form = context.Request.QueryString;
			if (context.Request.HttpMethod == "POST")
			{
				using (var reader = new StreamReader (context.Request.InputStream, Encoding.UTF8))
				{
					form = new NameValueCollection ();
					foreach (var pair in reader.ReadToEnd ().Split ('&').Where (p => p.Length > 0).Select (p => p.Split (new[] { '=' }, 2)))
					{
						form [Unescape (pair [0])] = pair.Length > 1 ? Unescape (pair [1]) : string.Empty;
					}
					foreach (string key in context.Request.QueryString)
					{
						if (key != null && form [key] == null)
						{
							form [key] = context.Request.QueryString [key];
						}
					}
				}
			}
			if (path == "test/posts")
			{
				lock (_Locker)
				{
					Send (context, 200, "application/json", "{\"data\":[" + string.Join (",", _Posts.Select (p => string.Format (
						"{{\"id\":{0},\"from\":{1},\"message\":{2},\"created_time\":{3}}}", Json (p.Id), Json (p.UserId), Json (p.Message),
						Json (p.Created.ToString ("yyyy-MM-ddTHH:mm:ss+0000", CultureInfo.InvariantCulture))))) + "]}");
				}
				return;
			}
			if (path == "test/deny" && context.Request.HttpMethod == "POST")
			{
				lock (_Locker)
				{
					_DenyNext = true;
				}
				Send (context, 200, "application/json", "{}");
				return;
			}
			if (path != "me" && path != "me/feed")
			{
				SendError (context, 404, "Unknown path components: /" + path, "OAuthException", 2500);
				return;
			}
			Token token;
			lock (_Locker)
			{
				string accessToken = form ["access_token"] ?? string.Empty;
				if (!_Tokens.TryGetValue (accessToken, out token) || token.Expires < DateTime.UtcNow)
				{
					token = null;
				}
			}
			if (token == null)
			{
				SendError (context, 400, "Invalid OAuth access token.", "OAuthException", 190);
				return;
			}
			if (path == "me" && context.Request.HttpMethod == "GET")
			{
				Send (context, 200, "application/json", "{" + string.Join (",", _User.Select (p => Json (p.Key) + ":" + Json (p.Value))) + "}");
			}
			else if (path == "me/feed" && context.Request.HttpMethod == "POST")
			{
				if (string.IsNullOrEmpty (form ["message"]) && string.IsNullOrEmpty (form ["link"]))
				{
					SendError (context, 400, "(#100) Missing message or attachment", "OAuthException", 100);
					return;
				}
				var post = new Post { UserId = token.UserId, Message = form ["message"] ?? form ["link"], Created = DateTime.UtcNow };
				lock (_Locker)
				{
					post.Id = token.UserId + "_" + (_Posts.Count + 1);
					_Posts.Add (post);
				}
				Send (context, 200, "application/json", "{\"id\":" + Json (post.Id) + "}");
			}
			else
			{
				SendError (context, 400, "Unsupported " + context.Request.HttpMethod + " request.", "GraphMethodException", 100);
			}
		}

		static void SendError (HttpListenerContext context, int status, string message, string type, int code)
		{
			Send (context, status, "application/json", string.Format ("{{\"error\":{{\"message\":{0},\"type\":{1},\"code\":{2}}}}}", Json (message), Json (type), code));
		}

		static string Unescape (string text)
		{
			return Uri.UnescapeDataString (text.Replace ('+', ' '));
		}

		static string Json (string text)
		{
			var json = new StringBuilder ("\"");
			foreach (char c in text ?? string.Empty)
			{
				if (c == '"' || c == '\\')
				{
					json.Append ('\\').Append (c);
				}
				else if (c < ' ')
				{
					json.AppendFormat ("\\u{0:x4}", (int)c);
				}
				else
				{
					json.Append (c);
				}
			}
			return json.Append ('"').ToString ();
		}

		static void Send (HttpListenerContext context, int status, string contentType, string body)
		{
			var data = Encoding.UTF8.GetBytes (body);
			var response = context.Response;
			response.StatusCode = status;
			response.ContentType = contentType + "; charset=UTF-8";
			response.ContentLength64 = data.Length;
			response.OutputStream.Write (data, 0, data.Length);
			response.Close ();
		}

		#endregion
	}
}
