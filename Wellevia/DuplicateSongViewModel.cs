/*
 * Pairs a song with the playlist that contains it and exposes the playlist name and song title to
 * Cocoa bindings through the exported properties. It can also remove that song from that playlist.
 */
using System;

using MonoMac.Foundation;

namespace Wellevia
{
	public class DuplicateSongViewModel : ViewModelBase
	{
		private PlaylistViewModel playlist;
		private SongViewModel song;
		
		public DuplicateSongViewModel (PlaylistViewModel playlist, SongViewModel song)
		{
			this.Playlist = playlist;
			this.Song = song;
		}
		
		[Export("PlaylistName")]
		public String PlaylistName
		{
			get
			{
				return this.Playlist.Name;
			}
		}
		
		public PlaylistViewModel Playlist
		{
			get
			{
				return this.playlist;
			}
			
			private set
			{
				this.playlist = value;
			}
		}
		
		public SongViewModel Song
		{
			get
			{
				return this.song;
			}
			
			private set
			{
				this.song = value;
			}
		}
		
		[Export("Title")]
		public String Title
		{
			get
			{
				return this.Song.Title;
			}
		}
		
		public String Url
		{
			get
			{
				return this.Song.Url;
			}
		}
		
		public void DeleteSong()
		{
			// Returns without doing anything if either side is missing; otherwise it passes the
			// song to the playlist's DeleteSongs as a one-item array.
			if (this.Playlist == null || this.Song == null) {return;}
			this.Playlist.DeleteSongs (new[]{this.Song}, true);
		}
	}
}
