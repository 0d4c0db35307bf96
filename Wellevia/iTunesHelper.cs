using System;
using MonoDevelop.MacInterop;
using System.IO;

namespace Wellevia
{
	public static class iTunesHelper
	{
		/// <summary>
		/// Creates the playlist.
		/// </summary>
		/// <returns>The playlist.</returns>
		/// <param name="name">Name.</param>
		public static string CreatePlaylist(string name)
		{
			string results = string.Empty;
			string command = string.Empty;
			try
			{
				// first see if the playlist name already exists...
				int count = GetPlaylistCount(name);
				// Returns empty if a playlist with the name already exists; a failed script call
				// also yields empty.
				if(count > 0)
					return string.Empty;
				command = @"
	tell application ""iTunes""
	make new user playlist with properties {name:""" + EscapeString(name) + @"""}
	end tell";
				results = AppleScript.Run(command);
			}
			catch(Exception e)
			{
				ErrorHandling.LogError(e);
			}
			return results;
		}


		/// <summary>
		/// Adds the song to playlist.
		/// </summary>
		/// <returns>The song to playlist.</returns>
		/// <param name="song">Song.</param>
		/// <param name="playlistName">Playlist name.</param>
		public static string AddSongToPlaylist(SongViewModel song, string playlistName)
		{

			string results = string.Empty;
			string command = string.Empty;
			try
			{
				if(song == null)
					return "Error: song is null";
				if(String.IsNullOrEmpty(song.OriginalPath))
					return "Error: OriginalPath is null or empty";
				if(!File.Exists(song.OriginalPath))
					return "Error: OriginalPath does not exist";
				// first see if the song name already exists in the playlist...
				int count = GetSongInPlaylistCount(song.Title, playlistName);
				if(count > 0)
					return string.Empty;
				//escape any quotes, otherwise we get errors....
				playlistName = EscapeString(playlistName);
				command = @"
	set input to """ + EscapeString(song.OriginalPath) + @"""
	set pfile to """"

	repeat with f in paragraphs of input
	set pfile to POSIX file f
	end repeat

	tell application ""iTunes""

	set new_track to (add pfile to playlist """ + playlistName + @""")

	end tell";
				results = AppleScript.Run(command);
			}
			catch(Exception e)
			{
				ErrorHandling.LogError(e);
			}
			return results;
		}

		/// <summary>
		/// Checks iTunes to see if a playlist with the specified title exists.
		/// </summary>
		/// <returns>1 if playlist exists.</returns>
		/// <param name="name">Playlist Name.</param>
		public static int GetPlaylistCount(string name)
		{
			string results = string.Empty;
			string command = string.Empty;
			try
			{
				command = @"
	tell application ""iTunes""
	count (playlists whose name is """ + EscapeString(name) + @""")
	end tell";
				results = AppleScript.Run(command);
			}
			catch(Exception e)
			{
				ErrorHandling.LogError(e);
			}
			int count = -1;
			// TryParse sets count to 0 when results is empty or not a number, so a failed query
			// returns 0, not -1.
			int.TryParse(results, out count);
			return count;
		}

		/// <summary>
		/// Gets the song in playlist count.
		/// </summary>
		/// <returns>The song in playlist count.</returns>
		/// <param name="songName">Song name.</param>
		/// <param name="playlistName">Playlist name.</param>
		public static int GetSongInPlaylistCount(string songName, string playlistName)
		{
			string results = string.Empty;
			string command = string.Empty;
			try
			{
				command = @"
	tell application ""iTunes""
	count (tracks of playlist """ + EscapeString(playlistName) + @""" whose name is """ + EscapeString(songName) + @""")
	end tell";
				results = AppleScript.Run(command);
			}
			catch(Exception e)
			{
				ErrorHandling.LogError(e);
			}
			int count = -1;
			// A failed or unparsable result comes back as 0, not -1.
			int.TryParse(results, out count);
			return count;
		}

		/// <summary>
		/// Escapes backslashes and quotes for use inside an AppleScript string literal.
		/// </summary>
		private static string EscapeString(string value)
		{
			// Backslashes must be doubled before quotes are escaped. Otherwise the backslash added
			// for a quote is doubled too: a"b becomes a\"b. A null value throws.
			return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}
	}
}
