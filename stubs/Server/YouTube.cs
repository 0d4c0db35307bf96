// Stand-in for YouTube (GData video search feed, watch pages, media and thumbnails) for running Wellevia
// without the internet: a small catalogue of short tone recordings kept in media/ (catalogue.txt, ID.mp3, ID.png;
// an entry may name another entry's files in a sixth column).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;

namespace Wellevia.StubServer
{
	public static class YouTubeService
	{
		#region Catalogue

		class Video
		{
			public string Id;
			public string Title;
			public string Artist;
			public int Seconds;
			public double Rating;
			public string Media;
		}

		static readonly string _MediaDirectory = Path.Combine (AppDomain.CurrentDomain.BaseDirectory, "media");
		static List<Video> _Videos;

		static List<Video> Videos
		{
			get
			{
				if (_Videos == null)
				{
					_Videos = File.ReadAllLines (Path.Combine (_MediaDirectory, "catalogue.txt"))
						.Where (l => l.Length > 0 && !l.StartsWith ("#"))
						.Select (l => l.Split ('\t'))
						.Select (f => new Video { Id = f [0], Title = f [1], Artist = f [2], Seconds = int.Parse (f [3]), Rating = double.Parse (f [4], CultureInfo.InvariantCulture), Media = f.Length > 5 ? f [5] : f [0] })
						.ToList ();
				}
				return _Videos;
			}
		}

		#endregion

		#region Handler

		/// <summary>
		/// Answers /youtube/...: feeds/api/videos (search), watch?v=ID, media/ID.mp3, thumb/ID.png
		/// </summary>
		public static bool Handle (HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			if (!path.StartsWith ("/youtube/", StringComparison.Ordinal))
			{
				return false;
			}
			string site = context.Request.Url.GetLeftPart (UriPartial.Authority) + "/youtube/";
			string rest = path.Substring ("/youtube/".Length);
			var query = context.Request.QueryString;
			try
			{
				if (rest == "feeds/api/videos")
				{
					Search (context, site, query ["q"], ParseInt (query ["start-index"], 1), ParseInt (query ["max-results"], 25));
				}
				else if (rest == "watch" && Find (query ["v"]) != null)
				{
					var video = Find (query ["v"]);
					Send (context, 200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes (string.Format (
						"<html><head><title>{0} - YouTube</title></head><body><h1>{0}</h1><audio controls src=\"{1}media/{2}.mp3\"></audio></body></html>",
						SecurityElement.Escape (video.Title), site, video.Id)));
				}
				else if (rest.StartsWith ("media/", StringComparison.Ordinal) && rest.EndsWith (".mp3", StringComparison.Ordinal) && Find (rest.Substring (6, rest.Length - 10)) != null)
				{
					SendFile (context, Path.Combine (_MediaDirectory, Find (rest.Substring (6, rest.Length - 10)).Media + ".mp3"), "audio/mpeg");
				}
				else if (rest.StartsWith ("thumb/", StringComparison.Ordinal) && rest.EndsWith (".png", StringComparison.Ordinal) && Find (rest.Substring (6, rest.Length - 10)) != null)
				{
					SendFile (context, Path.Combine (_MediaDirectory, Find (rest.Substring (6, rest.Length - 10)).Media + ".png"), "image/png");
				}
				else
				{
					Send (context, 404, "text/plain", Encoding.UTF8.GetBytes ("Not found"));
				}
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine ("youtube: " + ex);
				try
				{
					Send (context, 500, "text/plain", Encoding.UTF8.GetBytes (ex.Message));
				}
				catch (Exception)
				{
				}
			}
			return true;
		}

		#endregion

		#region Answers

		static Video Find (string id)
		{
			return Videos.FirstOrDefault (v => v.Id == id);
		}

		static string[] Words (string text)
		{
			return (text ?? string.Empty).ToLowerInvariant ().Split (" \t,.;:!?-()[]\"'/&+".ToCharArray (), StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// The videos whose title has every word searched for, as an Atom feed page
		/// </summary>
		static void Search (HttpListenerContext context, string site, string q, int startIndex, int maxResults)
		{
			var words = Words (q);
			var found = Videos.Where (v => words.All (w => Words (v.Title).Contains (w))).ToList ();
			startIndex = Math.Max (1, startIndex);
			maxResults = Math.Max (1, Math.Min (50, maxResults));
			var xml = new StringBuilder ();
			xml.Append ("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
			xml.Append ("<feed xmlns=\"http://www.w3.org/2005/Atom\" xmlns:openSearch=\"http://a9.com/-/spec/opensearch/1.1/\" xmlns:media=\"http://search.yahoo.com/mrss/\" xmlns:yt=\"http://gdata.youtube.com/schemas/2007\" xmlns:gd=\"http://schemas.google.com/g/2005\">\n");
			xml.AppendFormat ("<title>YouTube Videos matching query: {0}</title>\n", SecurityElement.Escape (q ?? string.Empty));
			xml.AppendFormat ("<openSearch:totalResults>{0}</openSearch:totalResults>\n<openSearch:startIndex>{1}</openSearch:startIndex>\n<openSearch:itemsPerPage>{2}</openSearch:itemsPerPage>\n",
				found.Count, startIndex, maxResults);
			foreach (var v in found.Skip (startIndex - 1).Take (maxResults))
			{
				xml.AppendFormat (CultureInfo.InvariantCulture,
					"<entry><id>tag:youtube.com,2008:video:{0}</id><title>{1}</title><author><name>{2}</name></author>" +
					"<link rel=\"alternate\" type=\"text/html\" href=\"{3}watch?v={0}\"/>" +
					"<media:group><media:title>{1}</media:title><media:thumbnail url=\"{3}thumb/{0}.png\" height=\"90\" width=\"120\"/>" +
					"<yt:duration seconds=\"{4}\"/><yt:videoid>{0}</yt:videoid></media:group>" +
					"<gd:rating average=\"{5}\" max=\"5\" min=\"1\" rel=\"http://schemas.google.com/g/2005#overall\"/></entry>\n",
					v.Id, SecurityElement.Escape (v.Title), SecurityElement.Escape (v.Artist), site, v.Seconds, v.Rating);
			}
			xml.Append ("</feed>\n");
			Send (context, 200, "application/atom+xml; charset=UTF-8", Encoding.UTF8.GetBytes (xml.ToString ()));
		}

		/// <summary>
		/// Sends the file, or the part asked for by a "Range: bytes=a-b" header
		/// </summary>
		static void SendFile (HttpListenerContext context, string path, string contentType)
		{
			var data = File.ReadAllBytes (path);
			var response = context.Response;
			response.AddHeader ("Accept-Ranges", "bytes");
			string range = context.Request.Headers ["Range"];
			if (!string.IsNullOrEmpty (range) && range.StartsWith ("bytes=", StringComparison.Ordinal))
			{
				var parts = range.Substring (6).Split ('-');
				long from, to;
				if (!long.TryParse (parts [0], out from) || from >= data.Length)
				{
					response.AddHeader ("Content-Range", "bytes */" + data.Length);
					Send (context, 416, "text/plain", new byte[0]);
					return;
				}
				if (parts.Length < 2 || !long.TryParse (parts [1], out to) || to >= data.Length)
				{
					to = data.Length - 1;
				}
				response.AddHeader ("Content-Range", string.Format ("bytes {0}-{1}/{2}", from, to, data.Length));
				Send (context, 206, contentType, data.Skip ((int)from).Take ((int)(to - from + 1)).ToArray ());
				return;
			}
			Send (context, 200, contentType, data);
		}

		static void Send (HttpListenerContext context, int status, string contentType, byte[] body)
		{
			var response = context.Response;
			response.StatusCode = status;
			response.ContentType = contentType;
			response.ContentLength64 = body.Length;
			if (context.Request.HttpMethod != "HEAD")
			{
				response.OutputStream.Write (body, 0, body.Length);
			}
			response.Close ();
		}

		static int ParseInt (string text, int defaultValue)
		{
			int value;
			return int.TryParse (text, out value) ? value : defaultValue;
		}

		#endregion
	}
}
