/*
 * View model for one playlist, backed by a folder named after the playlist inside the user's
 * library path. The constructor loads song view models from that folder into an observable
 * collection. The collection-change handler wires up the events of each added song and unwires
 * removed ones, forwarding most of them as playlist-level events and turning download and playback
 * changes into IsDownloading and IsPlaying notifications. HasSongs, IsDownloading, IsPlaying and
 * SyncedToiTunesCompleted are computed from the songs on every read, so their setters only raise
 * notifications. The other methods create, delete and rename the folder, delete songs either
 * synchronously or on a background worker, and start an iTunes sync.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.IO;
using MonoMac.AppKit;
using Wellevia.Shared;

namespace Wellevia
{
    public class PlaylistViewModel : ViewModelBase
    {
        /// <summary>
        /// Name must be set before AddLocalSongs, because DirectoryPath combines the library path
        /// with it. The handler is attached before loading, so each loaded song gets its events
        /// wired.
        /// </summary>
        public PlaylistViewModel(string name) : base()
        {
            Name = name;
            _Songs = new ObservableCollection<SongViewModel>();
            _Songs.CollectionChanged += new NotifyCollectionChangedEventHandler(Songs_CollectionChanged);

            AddLocalSongs();
        }

        // Backing fields
        private bool _IsSyncing;
        private bool _EditName;
        private string _Name;
        /// <summary>
        /// Makes AddLocalSongs run once per instance; it is set even when the folder turns out to
        /// be missing.
        /// </summary>
        private bool _IsSongsLoading;
        /// <summary>
        /// Stored flag; the getter overrides it with true once every song has an iTunes sync date.
        /// </summary>
        private bool _IsiTunesImageVisible;
        private ObservableCollection<SongViewModel> _Songs;

        // Properties
        public bool IsSyncing
        {
            get
            {
                return _IsSyncing;
            }
            set
            {
                if (value == _IsSyncing)
                    return;

                _IsSyncing = value;

                OnPropertyChanged(() => IsSyncing);
            }
        }
        /// <summary>
        /// Computed on every read, so after a rename it follows the new Name.
        /// </summary>
        public string DirectoryPath
        {
            get
            {
                return Path.Combine(AppDelegate.CurrentUserSettings.WelleviaLibraryPath, Name);
            }
        }
        public bool EditName
        {
            get
            {
                return _EditName;
            }
            set
            {
                if (value == _EditName)
                    return;

                _EditName = value;

                OnPropertyChanged(() => EditName);
            }
        }
        /// <summary>
        /// The Export attribute exposes the property to Objective-C under the key hasSongs.
        /// </summary>
        [MonoMac.Foundation.Export("hasSongs")]
        public bool HasSongs
        {
            get
            {
                if (Songs == null)
                    return false;

                return Songs.Any();
            }
            // Assigned values are ignored; the result always comes from Songs.
            set { }
        }
        public bool IsDownloading
        {
            get
            {
                if (_Songs == null)
                    return false;

                // Songs whose caching has failed do not count as downloading.
                return _Songs.Any(p => p.IsDownloading && !p.HasCachingFailed);
            }
            set
            {
                // Any assigned value is discarded; the assignment only raises a notification so
                // that readers recompute from the songs.
                OnPropertyChanged(() => IsDownloading);
            }
        }
        public bool IsiTunesImageVisible
        {
            get
            {
                // Once every song has a sync date, the mark stays visible whatever the stored flag
                // holds.
                if (SyncedToiTunesCompleted)
                    return true;

                return _IsiTunesImageVisible;
            }
            set
            {
                if (value == _IsiTunesImageVisible)
                    return;

                _IsiTunesImageVisible = value;

                OnPropertyChanged(() => IsiTunesImageVisible);
            }
        }
        /// <summary>
        /// Has no setter, so Song_SongPlayingChanged raises its notification.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                if (_Songs != null)
                    return _Songs.Any(p => p.IsPlaying);

                return false;
            }
        }
        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                // Repeated assignments are ignored, so Selected fires only on a real change.
                if (value == base.IsSelected)
                    return;

                base.IsSelected = value;

                if (!base.IsSelected)
                {
                    // Deselection ends name editing and raises Selected with a null sender;
                    // selection raises it with this view model as the sender.
                    EditName = false;
                    Selected.RaiseSafe(null, EventArgs.Empty);
                }
                else
                {
                    Selected.RaiseSafe(this, EventArgs.Empty);
                }
            }
        }
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (value == _Name)
                    return;

                _Name = value;

                OnPropertyChanged(() => Name);
            }
        }
        public ObservableCollection<SongViewModel> Songs
        {
            get
            {
                return _Songs;
            }
        }
        public bool SyncedToiTunesCompleted
        {
            get
            {
                // An empty playlist never counts as synced; otherwise every song needs a non-null
                // SyncToiTunesLastDate.
                if (_Songs == null || _Songs.Count == 0)
                    return false;

                return !_Songs.Any(song => song.SyncToiTunesLastDate == null);
            }
            set
            {
                // Any assigned value is discarded; the assignment re-raises this notification and
                // the IsiTunesImageVisible one so that listeners recompute both.
                OnPropertyChanged(() => SyncedToiTunesCompleted);
                OnPropertyChanged(() => IsiTunesImageVisible);
            }
        }

        // Events
        public event EventHandler<SongDragEventArgs> DropCompleted;
        public event EventHandler<EventArgs> Selected;
        public event EventHandler<EventArgs> Deleting;
        public event EventHandler<EventArgs> Exporting;
        public event EventHandler<SongEventArgs> DownloadCanceled;
        public event EventHandler<DownloadEventArgs> DownloadRetry;
        public event EventHandler<SongEventArgs> DownloadCompleted;
        public event EventHandler<SongsEventArgs> SyncToiTunesInitiated;
        public event EventHandler<SongEventArgs> SongPlay_Clicked;
        public event EventHandler<SongEventArgs> SongPause_Clicked;
        public event EventHandler<SongEventArgs> SongDeleted_Clicked;
        public event EventHandler<SongEventArgs> SongEdit_Clicked;
        public event EventHandler<SongEventArgs> Song_FacebookShareClicked;

        // Event handlers
        public void RaiseDropCompleted(SongDragEventArgs args)
        {
            // Puts this playlist on the args before raising, so handlers receive the target
            // playlist with the dropped songs.
            args.PlaylistVM = this;
            DropCompleted.RaiseSafe(this, args);
        }
        public void RaiseExporting()
        {
            Exporting.RaiseSafe(this, EventArgs.Empty);
        }
        public void RaiseSyncToiTunesInitiated()
        {
            if (_Songs == null)
                return;

            // Every song's iTunes button image is switched before the event is raised with the
            // whole collection.
            _Songs.ForEach(song =>
            {
                song.SetiTunesButtonImage(true);
            });

            SyncToiTunesInitiated.RaiseSafe(this, new SongsEventArgs(_Songs));
        }
        private void Songs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // For each added song: reset the stored iTunes flag, re-raise the sync notifications,
            // announce HasSongs, and subscribe to ten song events. When one change adds several
            // songs, these notifications fire once per song.
            if (e.NewItems != null && e.NewItems.Count != 0)
            {
                foreach (SongViewModel song in e.NewItems)
                {
                    _IsiTunesImageVisible = false;
                    SyncedToiTunesCompleted = false;

                    OnPropertyChanged(() => HasSongs);

                    song.Downloading += new EventHandler<SongEventArgs>(Song_Downloading);
                    song.DownloadCanceled += new EventHandler<SongEventArgs>(Song_DownloadCanceled);
                    song.DownloadRetry += new EventHandler<DownloadEventArgs>(Song_DownloadRetry);
                    song.DownloadCompleted += new EventHandler<SongEventArgs>(Song_DownloadCompleted);
                    song.SongPlayingChanged += new EventHandler<SongEventArgs>(Song_SongPlayingChanged);
                    song.SyncToiTunesInitiated += new EventHandler<SongsEventArgs>(Song_SyncToiTunesInitiated);
                    song.SongPlay_Clicked += new EventHandler<SongEventArgs>(Song_SongPlay_Clicked);
                    song.SongPause_Clicked += new EventHandler<SongEventArgs>(Song_SongPause_Clicked);
                    song.EditClicked += new EventHandler<SongEventArgs>(Song_SongEdit_Clicked);
                    song.FacebookShareClicked += new EventHandler<SongEventArgs>(FacebookShareClicked);
                }
            }

            // A new delegate built from the same method and target compares equal to the one added
            // earlier, so each -= removes the matching subscription.
            if (e.OldItems != null && e.OldItems.Count != 0)
            {
                foreach (SongViewModel song in e.OldItems)
                {
                    _IsiTunesImageVisible = false;
                    SyncedToiTunesCompleted = false;

                    OnPropertyChanged(() => HasSongs);

                    song.Downloading -= new EventHandler<SongEventArgs>(Song_Downloading);
                    song.DownloadCanceled -= new EventHandler<SongEventArgs>(Song_DownloadCanceled);
                    song.DownloadRetry -= new EventHandler<DownloadEventArgs>(Song_DownloadRetry);
                    song.DownloadCompleted -= new EventHandler<SongEventArgs>(Song_DownloadCompleted);
                    song.SongPlayingChanged -= new EventHandler<SongEventArgs>(Song_SongPlayingChanged);
                    song.SyncToiTunesInitiated -= new EventHandler<SongsEventArgs>(Song_SyncToiTunesInitiated);
                    song.SongPlay_Clicked -= new EventHandler<SongEventArgs>(Song_SongPlay_Clicked);
                    song.SongPause_Clicked -= new EventHandler<SongEventArgs>(Song_SongPause_Clicked);
                    song.EditClicked -= new EventHandler<SongEventArgs>(Song_SongEdit_Clicked);
                    song.FacebookShareClicked -= new EventHandler<SongEventArgs>(FacebookShareClicked);
                }
            }
        }
        /// <summary>
        /// Pass-through handlers: cancel, play, pause and edit keep the song as sender, while
        /// retry, completion, sync and share use this playlist.
        /// </summary>
        private void Song_DownloadCanceled(object sender, SongEventArgs e)
        {
            DownloadCanceled.RaiseSafe(sender, e);
        }
        private void Song_DownloadRetry(object sender, DownloadEventArgs e)
        {
            DownloadRetry.RaiseSafe(this, e);
        }
        private void Song_SongPause_Clicked(object sender, SongEventArgs e)
        {
            SongPause_Clicked.RaiseSafe(sender, e);
        }
        private void Song_SongPlay_Clicked(object sender, SongEventArgs e)
        {
            SongPlay_Clicked.RaiseSafe(sender, e);
        }
        private void Song_SongEdit_Clicked(object sender, SongEventArgs e)
        {
            SongEdit_Clicked.RaiseSafe(sender, e);
        }
        /// <summary>
        /// A sync started from one song also resets the completed state, which re-raises the iTunes
        /// notifications.
        /// </summary>
        private void Song_SyncToiTunesInitiated(object sender, SongsEventArgs e)
        {
            SyncToiTunesInitiated.RaiseSafe(this, e);
            SyncedToiTunesCompleted = false;
        }
        private void Song_SongPlayingChanged(object sender, SongEventArgs e)
        {
            OnPropertyChanged(() => IsPlaying);
        }
        private void Song_Downloading(object sender, SongEventArgs e)
        {
            OnPropertyChanged(() => IsDownloading);
        }
        /// <summary>
        /// Re-announces IsDownloading, forwards the event with this playlist as sender, and then
        /// re-raises the sync notifications.
        /// </summary>
        private void Song_DownloadCompleted(object sender, SongEventArgs e)
        {
            OnPropertyChanged(() => IsDownloading);
            DownloadCompleted.RaiseSafe(this, e);
            SyncedToiTunesCompleted = false;
        }
        private void FacebookShareClicked(object sender, SongEventArgs e)
        {
            Song_FacebookShareClicked.RaiseSafe(this, e);
        }

        // Private methods
        private void AddLocalSongs()
        {
            // Runs once per instance. A null path or a missing folder leaves the collection empty.
            // Each _Songs.Add triggers Songs_CollectionChanged, so the songs are wired as they
            // load.
            if (_IsSongsLoading)
                return;

            _IsSongsLoading = true;

            string path = DirectoryPath;

            if (path == null)
                return;

            if (!Directory.Exists(path))
                return;
            
            var songs = SongHelper.GetSongsFromDirectory(path);

            songs.ForEach(song =>
            {
                _Songs.Add(song);
            });
        }
        /// <summary>
        /// Passes a null or empty path to Throw.ArgumentException; otherwise creates the folder
        /// only if it is absent.
        /// </summary>
        public void CreateDirectory()
        {
            string path = DirectoryPath;

            if (string.IsNullOrEmpty(path))
                Throw.ArgumentException<string>("The directory doesn't exist.", () => path);

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }
        /// <summary>
        /// Cancels downloads in progress, then removes the folder and its files recursively. Any
        /// failure is logged, and the songs collection is left as it was.
        /// </summary>
        public void Delete()
        {
            try
            {
                var downloadingSongs = _Songs.Where(s => s.IsDownloading == true);

                foreach (var song in downloadingSongs)
                {
                    song.RaiseCancelDownload();
                }

                Directory.Delete(DirectoryPath, true);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }
        /// <summary>
        /// In async mode the files are deleted on a BackgroundWorker, the collection is updated in
        /// its completion handler, and the call returns at once. In sync mode each song is deleted,
        /// removed and disposed in turn, and then IsDownloading is re-announced.
        /// </summary>
        public void DeleteSongs(IEnumerable<SongViewModel> songs, bool isAsync = true)
        {
            if (songs == null)
                Throw.ArgumentNullException(() => _Songs);

            if (isAsync)
            {
                using (var bwFiles = new System.ComponentModel.BackgroundWorker())
                {
                    bwFiles.DoWork += (sender, args) => bwFiles_DoWork(songs);
                    bwFiles.RunWorkerCompleted += (sender, args) => bwFiles_RunWorkerCompleted(songs);
                    bwFiles.RunWorkerAsync();
                }

                return;
            }

            songs.ForEach(song =>
            {
                DeleteSong(song);
                _Songs.Remove(song);
                song.Dispose();
                song = null;
            });

            OnPropertyChanged(() => IsDownloading);
        }
        /// <summary>
        /// Cancels the download, deletes the file if it exists, and raises SongDeleted_Clicked with
        /// a null sender; the collection is not changed here.
        /// </summary>
        private void DeleteSong(SongViewModel song)
        {
            if (song == null)
                return;

            song.RaiseCancelDownload();

            if (File.Exists(song.OriginalPath))
                File.Delete(song.OriginalPath);

            SongDeleted_Clicked.RaiseSafe(null, new SongEventArgs(song));
        }
        /// <summary>
        /// Returns null when the name is unchanged or the rename succeeds, otherwise a message for
        /// the user. On rejection or failure Name is re-announced unchanged, so listeners re-read
        /// the current name.
        /// </summary>
        public string RenameDirectory(string newName)
        {
            if (Name == newName)
                return null;

            // Verify the name isn't empty
            if (string.IsNullOrEmpty(newName))
            {
                OnPropertyChanged(() => Name);

                return "Please enter a name for your Playlist!";
            }

            string newDirectoryPath = System.IO.Path.Combine(AppDelegate.CurrentUserSettings.WelleviaLibraryPath, newName);

            // Make sure a directory with the specified name doesn't already exist
            if (_Name.ToLower() != newName.ToLower() && System.IO.Directory.Exists(newDirectoryPath))
            {
                OnPropertyChanged(() => Name);

                return "A Playlist named " + newName + " already exists!";
            }

            try
            {
                string oldPath = DirectoryPath;

                // The paths are compared without case, so a change in case alone goes through the
                // temporary path.
                if (oldPath.ToLower() != newDirectoryPath.ToLower())
                {
                    Directory.Move(oldPath, newDirectoryPath);
                }
                else
                {
                    // Only changes in capitalization; move to a temp name, then to the permanent
                    string tempPath = newDirectoryPath;
                    // Keeps appending counters until the path is unused. For the name Mix,
                    // tempPath becomes Mix1, then Mix12, then Mix123, because each pass appends to
                    // the previous string.
                    int count = 1;

                    while (Directory.Exists(tempPath) || tempPath == newDirectoryPath)
                    {
                        tempPath += count.ToString();
                        count++;
                    }

                    Directory.Move(oldPath, tempPath);
                    Directory.Move(tempPath, newDirectoryPath);
                }

                // Name changes only after the move succeeds, so DirectoryPath now points at the
                // new folder.
                Name = newName;

                if (_Songs != null)
                {
                    foreach (SongViewModel song in _Songs)
                    {
                        // Each song keeps its file name but is rebased onto the new folder.
                        string originalFullPath = System.IO.Path.Combine(newDirectoryPath, System.IO.Path.GetFileName(song.OriginalPath));
                        song.OriginalPath = originalFullPath;
                    }
                }

                // resync the playlist
                if (AppDelegate.CurrentUserSettings.iTunesAutoSync)
                    SyncToiTunes();
            }
            catch (Exception ex)
            {
                OnPropertyChanged(() => Name);
                ErrorHandling.LogError(ex);

                return "Rename unsuccessful";
            }

            return null;
        }
        /// <summary>
        /// Does nothing when there are no songs or iTunes is not installed. Otherwise it asks each
        /// song to sync with both flags false, raises the event with all songs, and resets the
        /// synced state.
        /// </summary>
        public void SyncToiTunes()
        {
            if (_Songs == null)
                return;

            bool iTunesInstalled = Util.IsiTunesInstalled();

            if (!iTunesInstalled)
                return;

            _Songs.ForEach(song =>
            {
                song.SyncToiTunes(false, false);
            });

            SyncToiTunesInitiated.RaiseSafe(this, new SongsEventArgs(_Songs));
            SyncedToiTunesCompleted = false;
        }
        public void RaiseDeleting()
        {
            Deleting.RaiseSafe(this, EventArgs.Empty);
        }


        /// <summary>
        /// Runs on the worker thread inside an NSAutoreleasePool, so Objective-C objects
        /// autoreleased on this thread are drained. Only files are touched here.
        /// </summary>
        private void bwFiles_DoWork(IEnumerable<SongViewModel> songs)
        {
            try
            {
                using (new MonoMac.Foundation.NSAutoreleasePool())
                {
                    songs.ForEach(song =>
                    {
                        DeleteSong(song);
                    });
                }
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }
        /// <summary>
        /// Removes and disposes only songs whose file no longer exists, so a song whose file
        /// deletion failed stays listed.
        /// </summary>
        private void bwFiles_RunWorkerCompleted(IEnumerable<SongViewModel> songs)
        {
            try
            {
                songs.Where(song => !File.Exists(song.OriginalPath)).ForEach(song =>
                {
                    _Songs.Remove(song);
                    song.Dispose();
                    song = null;
                });

                OnPropertyChanged(() => IsDownloading);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }
    }
}
