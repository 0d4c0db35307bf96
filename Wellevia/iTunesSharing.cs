using System;
using System.Collections.Generic;
using System.Linq;
using Wellevia;
using MonoDevelop.MacInterop;
using System.IO;
using Wellevia.Shared;

namespace Wellevia
{
	/// <summary>
	/// Manages the syncing of files between Wellevia and iTunes
	/// </summary>
	public sealed class iTunesSharing : ViewModelBase
	{
		#region "Fields"
		private bool _IsSyncing;
		private volatile object _Locker;
		private double _Progress;
		private List<SongSyncItem> _SongSyncItems;
		#endregion

		#region "Events"
		public event EventHandler<EventArgs> SyncCompleted;
		public event EventHandler<SongEventArgs> SongSyncCompleted;
		#endregion

		#region "Constructors"
		public iTunesSharing()
		{
			_Locker = new object();
			// Loaded once here. A missing file or a failed load gives an empty list, so
			// HasSongsToSync is then false.
			_SongSyncItems = GetSongSyncItems();
		}
		#endregion

		#region "Properties"
		public double Progress
		{
			get { return _Progress; }
			set
			{
				if (value == _Progress)
					return;
				_Progress = value;
				OnPropertyChanged(() => Progress);
			}
		}
		#endregion

		#region "Public Methods"
		public bool HasSongsToSync()
		{
			return _SongSyncItems != null && _SongSyncItems.Count > 0;
		}

		/// <summary>
		/// Loads the songsyncitems from the sync xml file
		/// </summary>
		/// <returns>The songsyncitems.</returns>
		private static List<SongSyncItem> GetSongSyncItems()
		{
			try
			{
				string path = AppDelegate.WelleviaiTunesSyncXmlPath;
				if (File.Exists(path))
					return ObjectXMLSerializer<List<SongSyncItem>>.Load(path);
				return new List<SongSyncItem>();
			}
			catch(Exception e)
			{
				ErrorHandling.LogError(e);
				return new List<SongSyncItem>();
			}
		}

		/// <summary>
		/// Copies the songs to the iTunes library folder and adds them to the song sync items
		/// </summary>
		/// <param name="dictionary">Dictionary.</param>
		public void AddSongSyncItems(Dictionary<string, List<SongViewModel>> dictionary)
		{
			// While this is true, SyncToiTunes returns at once without syncing or raising
			// SyncCompleted.
			_IsSyncing = true;
			try
			{
				// Copy the songs first
				string iTunesWelleviaFolderPath = AppDelegate.CurrentUserSettings.WelleviaiTunesLibraryPath;
				if(!Directory.Exists(iTunesWelleviaFolderPath))
					Directory.CreateDirectory(iTunesWelleviaFolderPath);
				foreach(var pair in dictionary)
				{
					string playlistName = pair.Key;
					var songs = pair.Value;
					string playlistFolder = Path.Combine(iTunesWelleviaFolderPath, playlistName);
					if(!Directory.Exists(playlistFolder))
						Directory.CreateDirectory(playlistFolder);
					foreach(SongViewModel song in songs)
					{
						// Only the file name is kept, so two songs with the same file name in one
						// playlist share one path, and the first copy wins.
						string songiTunesPath = Path.Combine(playlistFolder, Path.GetFileName(song.OriginalPath));
						if(!File.Exists(songiTunesPath))
						{
							// A source that is gone is skipped and gets no sync item, so it is
							// never sent to iTunes.
							if(!File.Exists(song.OriginalPath))
								continue; // file does not exist, continue
							File.Copy(song.OriginalPath, songiTunesPath);
						}
						//add it to the songsyncitems
						if(!_SongSyncItems.Any(s=>s.Location == songiTunesPath && s.PlaylistName == playlistName))
						{
							var songSync = new SongSyncItem();
							songSync.Location = songiTunesPath;
							songSync.PlaylistName = playlistName;
							_SongSyncItems.Add(songSync);
						}
					}
				}
				// Saved once after all playlists. If something throws earlier, the items added so
				// far stay in memory unsaved until the next SaveXML.
				SaveXML();
				_IsSyncing = false;
			}
			catch(Exception e)
			{
				_IsSyncing = false;
				ErrorHandling.LogError(e);
			}
		}

		/// <summary>
		/// Removes the song sync items if the song was successfully added to the playlist
		/// </summary>
		/// <param name="playlist">Playlist.</param>
		/// <param name="song">Song.</param>
		public void RemoveSongSyncItems(string playlistName, SongViewModel song)
		{
			// This finds an item only when the song's OriginalPath equals the stored Location. If
			// none matches, Remove(null) removes nothing.
			var songSyncItem = _SongSyncItems.FirstOrDefault(s => s.PlaylistName == playlistName && s.Location == song.OriginalPath);
			_SongSyncItems.Remove(songSyncItem);
		}

		/// <summary>
		/// Saves the xml.
		/// </summary>
		public void SaveXML()
		{
			try
			{
				string path = AppDelegate.WelleviaiTunesSyncXmlPath;
				string folder = Path.GetDirectoryName(path);
				if(!Directory.Exists(folder))
					Directory.CreateDirectory(folder);
				ObjectXMLSerializer<List<SongSyncItem>>.Save(_SongSyncItems, path);
			}
			catch(Exception e)
			{
				ErrorHandling.LogError(e);
			}
		}

		/// <summary>
		/// Gets a playlist dictionary, converts the SongSyncItem list to a Dictionary type.
		/// </summary>
		/// <returns>The dictionary.</returns>
		public Dictionary<string, List<SongViewModel>> GetDictionary()
		{
			Dictionary<string, List<SongViewModel>> dictionary = new Dictionary<string, List<SongViewModel>>();
			// Groups by playlist name, keeping the order in which each name first appears in the
			// sync list.
			foreach(SongSyncItem songSyncItem in _SongSyncItems)
			{
				SongViewModel song = SongHelper.CreateSong(songSyncItem.Location);
				List<SongViewModel> songs;
				if(!dictionary.TryGetValue(songSyncItem.PlaylistName, out songs))
				{
					dictionary.Add(songSyncItem.PlaylistName, songs = new List<SongViewModel>());
				}
				songs.Add(song);
			}
			return dictionary;
		}

		/// <summary>
		/// Syncs to iTunes.
		/// </summary>
		public void SyncToiTunes(bool closeApplicationAfter = true)
		{
			if(_IsSyncing)
				return;
			_IsSyncing = true;
			lock(_Locker)
			{
				try
				{
					var dictionary = GetDictionary();
					if(dictionary == null)
						return;
					foreach(var kvp in dictionary)
					{
						try
						{
							// One playlist failing is logged, and the remaining playlists still
							// sync.
							AddSongsToPlaylist(kvp.Key, kvp.Value);
						}
						catch(Exception e)
						{
							ErrorHandling.LogError(e);
						}
					}
					return;
				}
				catch(Exception e)
				{
					ErrorHandling.LogError(e);
					return;
				}
				finally
				{
					// This runs on every return path, so removed items are persisted and
					// SyncCompleted is raised (with null sender and args) even after an error.
					SaveXML();
					_IsSyncing = false;
					if(SyncCompleted != null)
						SyncCompleted(null, null);
				}
			}
		}

		private void AddSongsToPlaylist(string playlistName, IEnumerable<SongViewModel> songs)
		{
			if(String.IsNullOrEmpty(playlistName))
				return;
			if(songs == null)
				return;
			decimal i = 0;
			// Counted before the loop. The loop body runs only when count is at least 1, so the
			// division below never divides by zero.
			var count = (decimal)songs.Count();
			iTunesHelper.CreatePlaylist(playlistName);
			// The songs come from GetDictionary's own lists, so removing sync items inside this
			// loop does not change the collection being enumerated.
			foreach(SongViewModel song in songs)
			{
				iTunesHelper.AddSongToPlaylist(song, playlistName);
				i++;
				// For example, with 4 songs, after the third one this is 3 / 4 * 100 = 75.
				var p = ((i / count) * 100);
				Progress = Convert.ToDouble(p);
				if(SongSyncCompleted != null)
					SongSyncCompleted(playlistName, new SongEventArgs(song));
				//finally, remove the song from sync item...
				//whether the songs gets removed or not, we'll want to remove
				//the song from the sync list
				RemoveSongSyncItems(playlistName, song);
			}
		}
		#endregion
	}

	#region "Extra Classes"
	public class SongSyncItem
	{
		#region "Properties"
		private string _PlaylistName;
		private string _Location;

		public string PlaylistName
		{
			get { return _PlaylistName; }
			set { _PlaylistName = value; }
		}

		public string Location
		{
			get { return _Location; }
			set { _Location = value; }
		}
		#endregion

		#region "Constructors"
		public SongSyncItem()
		{
			
		}
		#endregion
	}
	#endregion
}
