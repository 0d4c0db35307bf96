// Stand-in for AppleScript/iTunes (MonoDevelop.MacInterop.AppleScript) for running Wellevia on Mono: it answers the
// iTunes scripts the program sends (make a playlist, add a file to a playlist, count playlists, count tracks of a
// playlist) from a small iTunes library kept in an XML file ($WELLEVIA_ITUNES or ~/.wellevia-itunes.xml).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace MonoDevelop.MacInterop
{
	public static class AppleScript
	{
		#region Fields

		private const string _Literal = "\"((?:[^\"\\\\]|\\\\.)*)\"";
		private static readonly Regex _TellITunes = new Regex ("tell\\s+application\\s+\"iTunes\"(.*?)end\\s+tell", RegexOptions.Singleline);
		private static readonly Regex _MakePlaylist = new Regex ("^\\s*make\\s+new\\s+user\\s+playlist\\s+with\\s+properties\\s*\\{\\s*name\\s*:\\s*" + _Literal + "\\s*\\}\\s*$", RegexOptions.Singleline);
		private static readonly Regex _AddFile = new Regex ("^\\s*set\\s+(\\w+)\\s+to\\s+\\(\\s*add\\s+(\\w+)\\s+to\\s+playlist\\s+" + _Literal + "\\s*\\)\\s*$", RegexOptions.Singleline);
		private static readonly Regex _CountPlaylists = new Regex ("^\\s*count\\s+\\(\\s*playlists\\s+whose\\s+name\\s+is\\s+" + _Literal + "\\s*\\)\\s*$", RegexOptions.Singleline);
		private static readonly Regex _CountTracks = new Regex ("^\\s*count\\s+\\(\\s*tracks\\s+of\\s+playlist\\s+" + _Literal + "\\s+whose\\s+name\\s+is\\s+" + _Literal + "\\s*\\)\\s*$", RegexOptions.Singleline);
		private static readonly Regex _SetString = new Regex ("set\\s+(\\w+)\\s+to\\s+" + _Literal);
		private static readonly Regex _RepeatPosixFile = new Regex ("repeat\\s+with\\s+(\\w+)\\s+in\\s+paragraphs\\s+of\\s+(\\w+)\\s+set\\s+(\\w+)\\s+to\\s+POSIX\\s+file\\s+(\\w+)\\s+end\\s+repeat");
		private static readonly object _Lock = new object ();

		#endregion

		#region Public Methods

		/// <summary>
		/// Runs the script against the iTunes library model and returns its result as AppleScript would print it.
		/// </summary>
		public static string Run (string script)
		{
			if (script == null)
				throw new ArgumentNullException ("script");

			lock (_Lock) {
				var tell = _TellITunes.Match (script);
				if (!tell.Success)
					throw new InvalidOperationException ("AppleScript error: the iTunes stand-in only runs scripts that tell application \"iTunes\"");

				var before = script.Substring (0, tell.Index);
				var body = tell.Groups [1].Value;
				var library = Load ();
				string result;
				bool changed = false;

				Match match;
				if ((match = _MakePlaylist.Match (body)).Success) {
					result = MakePlaylist (library, Unescape (match.Groups [1].Value));
					changed = true;
				} else if ((match = _AddFile.Match (body)).Success) {
					var path = ResolvePosixFile (before, match.Groups [2].Value);
					result = AddFile (library, path, Unescape (match.Groups [3].Value));
					changed = true;
				} else if ((match = _CountPlaylists.Match (body)).Success) {
					var name = Unescape (match.Groups [1].Value);
					result = Playlists (library).Count (p => (string)p.Attribute ("name") == name).ToString ();
				} else if ((match = _CountTracks.Match (body)).Success) {
					var playlist = FindPlaylist (library, Unescape (match.Groups [1].Value));
					var name = Unescape (match.Groups [2].Value);
					result = playlist.Elements ("track").Count (t => (string)t.Attribute ("name") == name).ToString ();
				} else {
					throw new InvalidOperationException ("AppleScript error: the iTunes stand-in does not understand: " + body.Trim ());
				}

				if (changed)
					Save (library);
				return result;
			}
		}

		#endregion

		#region Script Parts

		private static string MakePlaylist (XElement library, string name)
		{
			var id = NextId (library);
			library.Add (new XElement ("playlist", new XAttribute ("id", id), new XAttribute ("name", name)));
			return "user playlist id " + id;
		}

		private static string AddFile (XElement library, string path, string playlistName)
		{
			var playlist = FindPlaylist (library, playlistName);
			if (string.IsNullOrEmpty (path) || !File.Exists (path))
				throw new InvalidOperationException ("AppleScript error: iTunes can't add the file \"" + path + "\" because it does not exist");

			var id = NextId (library);
			playlist.Add (new XElement ("track", new XAttribute ("id", id), new XAttribute ("name", TrackName (path)), new XAttribute ("location", path)));
			return "file track id " + id + " of user playlist id " + (string)playlist.Attribute ("id");
		}

		// The file the script points at: "set input to "path"" split into paragraphs, the last one made a POSIX file.
		private static string ResolvePosixFile (string script, string variable)
		{
			var values = new Dictionary<string, string> ();
			foreach (Match set in _SetString.Matches (script))
				values [set.Groups [1].Value] = Unescape (set.Groups [2].Value);

			foreach (Match repeat in _RepeatPosixFile.Matches (script)) {
				string input;
				if (repeat.Groups [3].Value != variable || repeat.Groups [1].Value != repeat.Groups [4].Value || !values.TryGetValue (repeat.Groups [2].Value, out input))
					continue;
				var paragraphs = input.Split (new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
				values [variable] = paragraphs [paragraphs.Length - 1];
			}

			string path;
			return values.TryGetValue (variable, out path) ? path : null;
		}

		// iTunes names a track by its title tag, else by its file name.
		private static string TrackName (string path)
		{
			try {
				using (var file = TagLib.File.Create (path)) {
					if (!string.IsNullOrEmpty (file.Tag.Title))
						return file.Tag.Title;
				}
			} catch (Exception) {
			}
			return Path.GetFileNameWithoutExtension (path);
		}

		private static XElement FindPlaylist (XElement library, string name)
		{
			var playlist = Playlists (library).FirstOrDefault (p => (string)p.Attribute ("name") == name);
			if (playlist == null)
				throw new InvalidOperationException ("AppleScript error: iTunes got an error: Can't get playlist \"" + name + "\"");
			return playlist;
		}

		private static IEnumerable<XElement> Playlists (XElement library)
		{
			return library.Elements ("playlist");
		}

		private static int NextId (XElement library)
		{
			return library.Descendants ().Select (e => (int?)e.Attribute ("id") ?? 0).DefaultIfEmpty (0).Max () + 1;
		}

		private static string Unescape (string literal)
		{
			var builder = new StringBuilder ();
			for (int i = 0; i < literal.Length; i++) {
				char c = literal [i];
				if (c == '\\' && i + 1 < literal.Length) {
					c = literal [++i];
					if (c == 'n')
						c = '\n';
					else if (c == 'r')
						c = '\r';
					else if (c == 't')
						c = '\t';
				}
				builder.Append (c);
			}
			return builder.ToString ();
		}

		#endregion

		#region Library File

		private static string LibraryPath {
			get {
				var path = Environment.GetEnvironmentVariable ("WELLEVIA_ITUNES");
				if (!string.IsNullOrEmpty (path))
					return path;
				return Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.UserProfile), ".wellevia-itunes.xml");
			}
		}

		private static XElement Load ()
		{
			var path = LibraryPath;
			if (!File.Exists (path))
				return new XElement ("iTunes");
			return XElement.Load (path);
		}

		private static void Save (XElement library)
		{
			var path = LibraryPath;
			var directory = Path.GetDirectoryName (path);
			if (!string.IsNullOrEmpty (directory))
				Directory.CreateDirectory (directory);
			var temp = path + ".tmp";
			library.Save (temp);
			if (File.Exists (path))
				File.Delete (path);
			File.Move (temp, path);
		}

		#endregion
	}
}
