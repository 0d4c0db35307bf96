using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Wellevia.Shared.Enums;

namespace Wellevia
{
	/// <summary>
	/// Reads songs from audio files with TagLib.
	/// </summary>
	public static class SongHelper
	{
		#region Fields

		/// <summary>
		/// The extensions of the audio files taken as songs.
		/// </summary>
		public static readonly string[] AudioExtensions = new string[] { ".mp3", ".aac", ".aif", ".aiff", ".flac", ".m4a", ".wav", ".wma" };

		#endregion

		#region Public Methods

		/// <summary>
		/// The songs of the audio files in the directory, sorted by file name.
		/// </summary>
		public static IEnumerable<SongViewModel> GetSongsFromDirectory (string path)
		{
			// A null or empty path or a missing directory gives an empty list, never null.
			if (string.IsNullOrEmpty (path) || !Directory.Exists (path))
				return new List<SongViewModel> ();

			// Extensions match whatever their case. A file CreateSong returns null for (removed
			// since the listing) is dropped. ToList reads every file's tags now rather than on
			// enumeration.
			return Directory.GetFiles (path)
				.Where (file => AudioExtensions.Contains (Path.GetExtension (file).ToLowerInvariant ()))
				.OrderBy (file => file, StringComparer.OrdinalIgnoreCase)
				.Select (file => CreateSong (file))
				.Where (song => song != null)
				.ToList ();
		}

		/// <summary>
		/// Makes the song of a local audio file from its tags; null when the file doesn't exist.
		/// </summary>
		public static SongViewModel CreateSong (string path)
		{
			if (string.IsNullOrEmpty (path) || !File.Exists (path))
				return null;

			var song = new SongViewModel ();
			song.OriginalPath = path;
			song.PlayListPath = Path.GetDirectoryName (path);
			// a file without a url tag (imported) is known by its path in its playlist, as a search result is by its path until it
			// is downloaded; the playlist and file name stay the same in the copy synced to iTunes
			song.Url = Path.Combine (Path.GetFileName (song.PlayListPath), Path.GetFileName (path));
			song.IsLocal = true;
			song.IsCached = true;

			AudioFileTypes audioType;
			// The extension without its dot is parsed case-insensitively. An extension that fails
			// to parse keeps the default type, except .aiff, which becomes aif.
			if (Enum.TryParse<AudioFileTypes> (Path.GetExtension (path).TrimStart ('.'), true, out audioType))
				song.AudioType = audioType;
			else if (Path.GetExtension (path).ToLowerInvariant () == ".aiff")
				song.AudioType = AudioFileTypes.aif;

			try {
				using (var file = TagLib.File.Create (path)) {
					var tag = file.Tag;
					// An empty Title tag falls back to the file name, so "Song.mp3" gets the title
					// "Song".
					song.Title = !string.IsNullOrEmpty (tag.Title) ? tag.Title : Path.GetFileNameWithoutExtension (path);
					// The album artist wins over the performer; with neither, Artist is empty, not
					// null.
					song.Artist = tag.FirstAlbumArtist ?? tag.FirstPerformer ?? string.Empty;
					song.Album = tag.Album ?? string.Empty;
					song.Genre = tag.FirstGenre ?? string.Empty;
					// Lyrics holds the source url, Comment the iTunes sync date, AmazonId the
					// rating and Conductor the shared flag, as the download and edit code write
					// them.
					if (!string.IsNullOrEmpty (tag.Lyrics))
						song.Url = tag.Lyrics;

					if (file.Properties != null) {
						song.Duration = file.Properties.Duration;
						song.Kbps = file.Properties.AudioBitrate.ToString ();
					}

					DateTime syncDate;
					// Parsed with the current culture, matching how DateTime.ToString wrote it; an
					// unparsable value leaves the date null.
					if (!string.IsNullOrEmpty (tag.Comment) && DateTime.TryParse (tag.Comment, out syncDate))
						song.SyncToiTunesLastDate = syncDate;

					double rating;
					if (double.TryParse (tag.AmazonId, NumberStyles.Float, CultureInfo.CurrentCulture, out rating))
						song.Rating = rating;

					bool isFacebookShared;
					if (bool.TryParse (tag.Conductor, out isFacebookShared))
						song.IsFacebookShared = isFacebookShared;
				}
			} catch (Exception ex) {
				// unreadable tags: keep the song with its file name
				ErrorHandling.LogError (ex);
				// Title may already be set if the failure came after the tags were read.
				if (string.IsNullOrEmpty (song.Title))
					song.Title = Path.GetFileNameWithoutExtension (path);
			}

			return song;
		}

		/// <summary>
		/// Opens the TagLib file of the path (key) with the path (value); null when it can't be read.
		/// </summary>
		public static Dictionary<TagLib.File, string> GetTagLibFile (string path)
		{
			// The caller owns the opened TagLib file, which is IDisposable.
			if (string.IsNullOrEmpty (path) || !File.Exists (path))
				return null;

			try {
				var dict = new Dictionary<TagLib.File, string> ();
				// The dictionary always holds exactly one entry.
				dict.Add (TagLib.File.Create (path), path);
				return dict;
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
				return null;
			}
		}

		#endregion
	}
}
