using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Wellevia.Searchers
{
	/// <summary>
	/// Searches YouTube videos (GData feed API at the YouTubeBaseUrl setting), a page of 25 at a time
	/// </summary>
	public class YoutubeSearch
	{
		#region Fields

		/// <summary>
		/// Used both for the request's max-results and start-index and for the page count in
		/// SearchController.
		/// </summary>
		public const int PageSize = 25;

		static readonly XNamespace _Atom = "http://www.w3.org/2005/Atom";
		static readonly XNamespace _OpenSearch = "http://a9.com/-/spec/opensearch/1.1/";
		static readonly XNamespace _Media = "http://search.yahoo.com/mrss/";
		static readonly XNamespace _YouTube = "http://gdata.youtube.com/schemas/2007";
		static readonly XNamespace _GData = "http://schemas.google.com/g/2005";

		readonly List<SongViewModel> _SongsFound = new List<SongViewModel> ();

		#endregion

		#region Events

		/// <summary>
		/// Raised when the search is over (SongsFound and ItemCount are set)
		/// </summary>
		public event EventHandler Finished;

		#endregion

		#region Constructors

		public YoutubeSearch (string searchFor, int pageIndex)
		{
			// A null term becomes empty; SearchController compares against SearchFor ??
			// string.Empty for this reason.
			SearchFor = searchFor ?? string.Empty;
			PageIndex = pageIndex;
		}

		#endregion

		#region Properties

		public string SearchFor { get; private set; }

		public int PageIndex { get; private set; }

		/// <summary>
		/// The songs of the page
		/// </summary>
		public IEnumerable<SongViewModel> SongsFound
		{
			get { return _SongsFound; }
		}

		/// <summary>
		/// The count of all the videos found
		/// </summary>
		public int ItemCount { get; private set; }

		#endregion

		#region Methods

		/// <summary>
		/// Starts the search in the background; Finished is raised when it is over
		/// </summary>
		public void Start ()
		{
			var bw = new BackgroundWorker ();
			// Search runs on the worker thread. Finished is raised from RunWorkerCompleted, on the
			// starting thread's synchronization context when it has one.
			bw.DoWork += (s, args) => Search ();
			bw.RunWorkerCompleted += (s, args) => {
				bw.Dispose ();
				var handler = Finished;
				if (handler != null)
				{
					handler (this, EventArgs.Empty);
				}
			};
			bw.RunWorkerAsync ();
		}

		/// <summary>
		/// Reads the page of the feed into SongsFound and ItemCount
		/// </summary>
		public void Search ()
		{
			try
			{
				// start-index is 1-based, so page 2 starts at 2 * 25 + 1 = 51.
				string url = string.Format ("{0}feeds/api/videos?q={1}&start-index={2}&max-results={3}&v=2",
					ConfigurationManager.AppSettings ["YouTubeBaseUrl"], Uri.EscapeDataString (SearchFor), PageIndex * PageSize + 1, PageSize);
				string xml;
				using (var client = new WebClient ())
				{
					client.Encoding = System.Text.Encoding.UTF8;
					xml = client.DownloadString (url);
				}
				var feed = XDocument.Parse (xml).Root;
				// A feed without totalResults counts as 0 results.
				ItemCount = (int?)feed.Element (_OpenSearch + "totalResults") ?? 0;
				foreach (var entry in feed.Elements (_Atom + "entry"))
				{
					_SongsFound.Add (CreateSong (entry));
				}
			}
			catch (Exception ex)
			{
				// On failure the error is logged and ItemCount and SongsFound keep what was read
				// so far. Finished is still raised.
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// A song from a feed entry
		/// </summary>
		static SongViewModel CreateSong (XElement entry)
		{
			// Without a media group, the videoid, duration and thumbnails are looked up on the
			// entry itself.
			var group = entry.Element (_Media + "group") ?? entry;
			var song = new SongViewModel ();
			song.Title = (string)entry.Element (_Atom + "title") ?? string.Empty;
			// Url is the href of the first "alternate" link, or null if there is none.
			song.Url = entry.Elements (_Atom + "link").Where (l => (string)l.Attribute ("rel") == "alternate").Select (l => (string)l.Attribute ("href")).FirstOrDefault ();
			song.VideoId = (string)group.Element (_YouTube + "videoid");
			song.OriginalPath = song.Url;
			var duration = group.Element (_YouTube + "duration");
			if (duration != null)
			{
				song.Duration = TimeSpan.FromSeconds ((int)duration.Attribute ("seconds"));
			}
			var thumbnail = group.Elements (_Media + "thumbnail").Select (t => (string)t.Attribute ("url")).FirstOrDefault ();
			if (!string.IsNullOrEmpty (thumbnail))
			{
				song.ThumbnailSource = new Uri (thumbnail);
			}
			var rating = entry.Element (_GData + "rating");
			if (rating != null)
			{
				// Invariant culture, so a decimal point parses the same under every user locale.
				song.Rating = double.Parse ((string)rating.Attribute ("average"), CultureInfo.InvariantCulture);
			}
			return song;
		}

		#endregion
	}
}
