using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Wellevia.Audio;
using Wellevia.Shared;
using Wellevia.Shared.Enums;
using Wellevia.Shared.Events;
using System.Drawing;
using System.Drawing.Imaging;

namespace Wellevia
{
	/// <summary>
	/// Exposed to Cocoa bindings through Export. Changes go through SetValueForKey so key-value
	/// observers are notified. Properties with an empty setter are computed; SetValueForKey on them
	/// only makes bindings read them again.
	/// </summary>
	public class SongViewModel : ViewModelBase
	{
		AudioFileTypes _AudioType;
		AudioDownloader _AudioDownloader;
		int _CachingProgress;
		bool _HasCachingFailed;
		bool _IsCached;
		bool _IsDownloading;
		bool _IsFacebookShared;
		bool _IsPlaying;
		bool _IsPlayStarted;
		string _Kbps;
		DateTime? _SyncToiTunesLastDate;
		string _TempPlayPath;
		string _Title;
		string _Album;
		string _Artist = string.Empty;
		int _DownloadId;
		string _DurationString;
		double _DurationTotalSeconds;
		string _Genre = string.Empty;
		bool _IsCaching;
		bool _IsLocal;
		bool _IsLoadingThumbnail;
		string _OriginalPath;
		string _PlayListPath;
		double _Rating;
		string _SyncToiTunesLastDateString;
		long _SyncToiTunesLastDateInt;
		Uri _ThumbnailSource;
		TimeSpan _Duration;
		NSImage _CoverArt;
		NSImage _PlayButtonImage;
		NSImage _iTunesButtonImage;
		NSImage _FacebookButtonImage;
		NSImage _EditButtonImage;
		readonly object _ArtWorkLocker = new object ();

		private string _Url;
		private string _VideoId;
		private bool _IsDragging;
		private bool _IsSyncing;

		public event EventHandler<DownloadEventArgs> DownloadClicked;
		public event EventHandler<DownloadEventArgs> DownloadRetry;
		public event EventHandler<SongEventArgs> DownloadCompleted;
		public event EventHandler<SongEventArgs> DownloadCanceled;
		public event EventHandler<SongEventArgs> Downloading;
		public event EventHandler<SongEventArgs> SongPlayingChanged;
		public event EventHandler<SongsEventArgs> SyncToiTunesInitiated;
		public event EventHandler<SongEventArgs> SongPlay_Clicked;
		public event EventHandler<SongEventArgs> SongPause_Clicked;
		public event EventHandler<SongEventArgs> EditClicked;
		public event EventHandler<SongEventArgs> FacebookShareClicked;

		/// <summary>
		/// This functionality is created to explicitly raise the edit event. 
		/// </summary>
		public void RaiseEditClicked() {
			// The sender is null; handlers take the song from the event args.
			EditClicked.RaiseSafe(null, new SongEventArgs (this));
		}

		/// <summary>
		/// Sets the play button image.
		/// </summary>
		void SetPlayButtonImage ()
		{
			// Playing shows pause; paused after starting shows the plain play image; never started
			// shows the blue one.
			NSImage image = null;
			string imageSource = string.Empty;
			if (_IsPlaying) {
				imageSource = ImageHelper.Pause_Green_16x16;
			} else if (_IsPlayStarted) {
				imageSource = ImageHelper.Play_16x16;
			} else {
				imageSource = ImageHelper.Play_Blue_16x16;
			}
			image = new NSImage (imageSource);
			// Set through key-value coding so the bound button sees the change.
			SetValueForKey (image, new NSString ("PlayButtonImage"));
		}

		public void SetiTunesButtonImage(bool isSyncing)
		{
			NSImage image = null;
			string imageSource = string.Empty;
			// IsSyncing is shared with SetFacebookButtonImage; the last call of either decides it.
			IsSyncing = isSyncing;
			// Gold marks auto sync being on while idle.
			if (isSyncing) {
				imageSource = ImageHelper.iTunes_Sync_Green_16x16;
			} else if (AppDelegate.CurrentUserSettings.iTunesAutoSync) {
				imageSource = ImageHelper.iTunes_Sync_Gold_16x16;
			} else {
				imageSource = ImageHelper.iTunes_Sync_16x16;
			}
			image = new NSImage (imageSource);
			SetValueForKey (image, new NSString ("iTunesButtonImage"));
		}

		/// <summary>
		/// Sets the facebook button image.
		/// </summary>
		/// <param name="isSyncing">If set to <c>true</c> is syncing.</param>
		public void SetFacebookButtonImage(bool isSyncing)
		{
			NSImage image = null;
			string imageSource = string.Empty;
			IsSyncing = isSyncing;
			if (isSyncing) {
				imageSource = ImageHelper.Facebook_Syncing_16x16;
			} else if (IsFacebookShared) {
				imageSource = ImageHelper.Facebook_Shared_16x16;
			} else {
				imageSource = ImageHelper.Facebook_16x16;
			}
			image = new NSImage (imageSource);
			SetValueForKey (image, new NSString ("FacebookButtonImage"));
		}


		#region Event Handlers
		/// <summary>
		/// Download failed
		/// </summary>
		/// <param name="e">E.</param>
		void AudioDownloader_DownloadFailed (object sender, EventArgs e)
		{
			// Re-enables the row and sets HasCachingFailed so the status reads "Failed - click to
			// retry".
			IsEnabled = true;
			IsCaching = false;
			HasCachingFailed = true;

			Mediator.Instance.NotifySubscribers (MediatorMessageTypes.DownloadFailed, null);
		}

		/// <summary>
		/// Download finished, move from temporary location
		/// </summary>
		void AudioDownloader_DownloadFinished (object sender, EventArgs e)
		{
			try {
				// Tagging failures are only logged; the file is still copied into the playlist
				// below.
				try {
					/* Set iTunes Sync. If set it will be updated after the album art is attached */
					bool isAutoSyncToiTunes = AppDelegate.CurrentUserSettings.iTunesAutoSync;
					// Set before tagging so the date is written into the Comment tag.
					if (isAutoSyncToiTunes) {
						SyncToiTunesLastDate = DateTime.Now;
					}

					/* Embed album art to the .mp3/.aac file */
					string temppath = IOHelpers.GenerateTempFilePath (FileExtensions.jpg.ToString (), true);
					// A null ThumbnailSource or a failed image download throws here and skips all
					// tagging.
					TagLib.IPicture pic = null;
					using (WebClient client = new WebClient ()) {
						client.DownloadFile (ThumbnailSource, temppath);
						pic = new TagLib.Picture (temppath);
					}
					/* Create tagfile and attach album art, lyrics(url), comment(date synced) and amazon id (Rating) */
					using (var tagfile = TagLib.File.Create (_AudioDownloader.SavePath)) {
						// Files saved as .aac get no embedded picture; the other tags are still
						// written.
						if (!_AudioDownloader.SavePath.ToLower().EndsWith(".aac")) {
							tagfile.Tag.Pictures = new TagLib.IPicture[] {
								pic
							};
						}
						// CreateSong reads these tags back, so the two must use the same tags and
						// formats.
						tagfile.Tag.Lyrics = Url;
						tagfile.Tag.Comment = _SyncToiTunesLastDate != null ? _SyncToiTunesLastDate.ToString () : string.Empty;
						tagfile.Tag.AmazonId = Rating.ToString ();

						/* Set the youtube video title to the download title if title is populated */
						string titleText = _AudioDownloader.Video.Title;
						// A title holding a path keeps only the last segment without its
						// extension: "C:\music\a.b.mp3" becomes "a.b".
						if (!string.IsNullOrEmpty (titleText) && titleText.Contains ("\\")) {
							titleText = titleText.Substring (titleText.LastIndexOf ("\\") + 1);
							if (titleText.Contains (".")) {
								titleText = titleText.Substring (0, titleText.LastIndexOf ("."));
							}
						}
						tagfile.Tag.Title = titleText;
						tagfile.Save ();
					}

					/* Reread the song object */
					SongViewModel curSong = SongHelper.CreateSong (_AudioDownloader.SavePath);
					// Re-reading the saved file gives its real bitrate.
					if (curSong != null) {
						/* Update the kbps metadata */
						SetValueForKey (new NSString (curSong.Kbps), new NSString ("Kbps"));
					}
				} catch (Exception ex) {
					ErrorHandling.LogError (ex);
				}

				/* Move to user playlist location */
				string playListpath = PlayListPath;
				if (!System.IO.Directory.Exists (playListpath)) {
					System.IO.Directory.CreateDirectory (playListpath);
				}

				/* Remove invalid characters from the file name */
				var filename = string.Format ("{0}.{1}", _AudioDownloader.Video.Title, Util.GetFileExtensionFromUserSettings ());
				// The raw video title is used, not the trimmed tag title. Every character
				// Path.GetInvalidFileNameChars lists is removed. The extension comes from user
				// settings.
				string validfilename = Path.GetInvalidFileNameChars ().Aggregate (filename, (current, c) => current.Replace (c.ToString (), string.Empty));
				playListpath = Path.Combine (playListpath, validfilename);
				// A file of the same name in the playlist is replaced.
				if (System.IO.File.Exists (playListpath)) {
					System.IO.File.Delete (playListpath);
				}

				System.IO.File.Copy (_AudioDownloader.SavePath, playListpath);


				/* Update Info */
				CachingProgress = 100;
				// Url takes the old OriginalPath before OriginalPath moves to the playlist copy;
				// reversing these loses it.
				Url = OriginalPath;
				OriginalPath = playListpath;
				IsLocal = true;
				IsCached = true;

				IsDownloading = false;
				IsEnabled = true;
				SetValueForKey (new NSString (string.Empty), new NSString ("CacheProgressStatus"));
			} catch (Exception ex) {
				IsCaching = false;
				HasCachingFailed = true;
				ErrorHandling.LogError (ex);
			} finally {
				/* Dispose of audio downloader */
				if (_AudioDownloader != null) {
					// Disposed on success or failure, so the next Download builds a new
					// downloader.
					_AudioDownloader.Dispose ();
					_AudioDownloader = null;
				}
			}
		}


		/// <summary>
		/// Downloading progress handler
		/// </summary>
		void AudioDownloader_ProgressChanged (object sender, ProgressEventArgs e)
		{
			try {
				// Fractions of a percent are dropped.
				CachingProgress = (int)e.PercentageCompleted;
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}


		#endregion	

		#region Constructor/Destructors
		public SongViewModel ()
		{
		}

		/// <summary>
		/// Needed for instances made from a native Objective-C handle.
		/// </summary>
		public SongViewModel (IntPtr handle) : base (handle)
		{
		}

		protected override void OnDispose ()
		{
			/* Cleanup a reference to the _AudioDownloader */
			if (_AudioDownloader != null) {
				// Handlers are removed before disposal so no callback reaches a disposed view
				// model.
				_AudioDownloader.ProgressChanged -= AudioDownloader_ProgressChanged;
				_AudioDownloader.DownloadFinished -= AudioDownloader_DownloadFinished;
				_AudioDownloader.DownloadFailed -= AudioDownloader_DownloadFailed;
				_AudioDownloader.Dispose ();
				_AudioDownloader = null;
			}
			base.OnDispose ();
		}

		#endregion

		#region Exported Properties

		[Export ("Album")]
		/// <summary>
		/// Gets or sets the album.
		/// </summary>
		/// <value>The album.</value>
		public string Album {
			get {
				// The getter never returns null, and the setter ignores null, so Album stays a
				// string.
				if (_Album == null)
					_Album = string.Empty;
				return _Album;
			}
			set {
				if (value == null || value == _Album)
					return;
				_Album = value;
				SetValueForKey (new NSString (value), new NSString ("Album"));
			}
		}

		[Export ("Artist")]
		/// <summary>
		/// Gets or sets the artist.
		/// </summary>
		public string Artist {
			get {
				if (_Artist == null)
					_Artist = string.Empty;
				return _Artist;
			}
			set {
				if (value == null || value == _Artist)
					return;
				_Artist = value;
				SetValueForKey (new NSString (value), new NSString ("Artist"));
			}
		}

		public AudioFileTypes AudioType {
			get {
				return _AudioType;
			}
			set {
				if (value == _AudioType)
					return;
				_AudioType = value;
				OnPropertyChanged (() => AudioType);
			}
		}

		[Export ("AudioTypeString")]
		public string AudioTypeString {
			get {
				return AudioType.ToString ();
			}
			set {
			}
		}

		[Export ("CachingProgress")]
		public int CachingProgress {
			get {
				return _CachingProgress;
			}
			set {
				if (value == _CachingProgress)
					return;
				_CachingProgress = value;
				// Nudges bindings to reread the status text, which holds the percentage.
				SetValueForKey (new NSString (string.Empty), new NSString ("CacheProgressStatus"));
			}
		}

		[Export ("CacheProgressStatus")]
		public string CacheProgressStatus {
			get {
				// Caching wins over failure, failure over local: 42% while caching reads "Time
				// Shifting (42%)".
				if (IsCaching) {
					return string.Format ("{0} ({1}%)", "Time Shifting", CachingProgress);
				} else if (HasCachingFailed) {
					return "Failed - click to retry";
				} else if (IsLocal) {
					return string.Empty;
				} else {
					return "Waiting...";
				}
			}
			set {
			}
		}

		[Export ("DownloadId")]
		public int DownloadId {
			get {
				return _DownloadId;
			}
			set {
				_DownloadId = value;
			}
		}

		[Export ("Duration")]
		public TimeSpan Duration {
			get {
				return _Duration;
			}
			set {
				_Duration = value;
			}
		}

		[Export ("DurationString")]
		public string DurationString {
			get {
				// Computed once, on the first read after it is empty; a later Duration change
				// isn't reflected.
				if (string.IsNullOrEmpty (_DurationString)) {
					_DurationString = string.Format (@"{0:mm\:ss}", Duration);
				}
				return _DurationString;
			}
			set {
			}
		}

		[Export ("DurationTotalSeconds")]
		public double DurationTotalSeconds {
			get {
				// Zero means not computed yet, so a zero-length song recomputes on every read.
				if (_DurationTotalSeconds == 0) {
					_DurationTotalSeconds = this.Duration.TotalSeconds;
				}
				return _DurationTotalSeconds;
			}
			set {
			}
		}

		[Export ("Genre")]
		public string Genre {
			get {
				if (_Genre == null)
					_Genre = string.Empty;
				return _Genre;
			}
			set {
				if (value == null || value == _Genre)
					return;
				_Genre = value;
				SetValueForKey (new NSString (value), new NSString ("Genre"));
			}
		}

		[Export ("HasCachingFailed")]
		public bool HasCachingFailed {
			get {
				return _HasCachingFailed;
			}
			set {
				if (value == _HasCachingFailed)
					return;
				_HasCachingFailed = value;
				OnPropertyChanged (() => HasCachingFailed);
			}
		}

		[Export ("IsCached")]
		public bool IsCached {
			get {
				return _IsCached;
			}
			set {
				if (value == _IsCached)
					return;
				_IsCached = value;

				// Becoming cached forces 100% and ends caching; becoming uncached changes nothing
				// else.
				if (_IsCached) {
					CachingProgress = 100;
					IsCaching = false;
				}
			}
		}

		[Export ("IsCaching")]
		public bool IsCaching {
			get {
				return _IsCaching;
			}
			set {
				// No equality check or change notification here, unlike most setters.
				_IsCaching = value;
			}
		}

		[Export ("IsDownloading")]
		public bool IsDownloading {
			get {
				return _IsDownloading;
			}
			set {
				if (value == _IsDownloading)
					return;
				_IsDownloading = value;
				OnPropertyChanged (() => IsDownloading);
			}
		}

		[Export ("IsFacebookShared")]
		public bool IsFacebookShared {
			get {
				return _IsFacebookShared;
			}
			set {
				if (value == _IsFacebookShared)
					return;
				_IsFacebookShared = value;

				/* Set the facebook button image */
				SetFacebookButtonImage (false);
				OnPropertyChanged (() => IsFacebookShared);
			}
		}

		[Export ("IsLocal")]
		public bool IsLocal {
			get {
				return _IsLocal;
			}
			set {
				_IsLocal = value;
			}
		}

		[Export ("IsPlaying")]
		public bool IsPlaying {
			get {
				return _IsPlaying;
			}
			set {
				if (value == _IsPlaying)
					return;
				_IsPlaying = value;
				// Raised with a null sender and null args.
				SongPlayingChanged.RaiseSafe (null, null);
				OnPropertyChanged (() => IsPlaying);
				SetPlayButtonImage ();
			}
		}

		[Export ("IsPlayStarted")]
		public bool IsPlayStarted {
			get {
				return _IsPlayStarted;
			}
			set {
				if (value == _IsPlayStarted)
					return;
				_IsPlayStarted = value;
				OnPropertyChanged (() => IsPlayStarted);
				SetPlayButtonImage ();
			}
		}

		[Export ("Kbps")]
		public string Kbps {
			get {
				if (_Kbps == null) {
					_Kbps = string.Empty;
				}
				return _Kbps;
			}
			set {
				// No notification; callers that need the view refreshed use SetValueForKey.
				if (value == _Kbps)
					return;
				_Kbps = value;
			}
		}

		[Export ("OriginalPath")]
		public string OriginalPath {
			get {
				return _OriginalPath;
			}
			set {
				_OriginalPath = value;
			}
		}

		[Export ("PlayListPath")]
		public string PlayListPath {
			get {
				return _PlayListPath;
			}
			set {
				_PlayListPath = value;
			}
		}

		[Export ("Rating")]
		public double Rating {
			get {
				return _Rating;
			}
			set {
				_Rating = value;
			}
		}

		/// <summary>
		/// Stores the last time the song was synced to iTunes file (Comment Tag)
		/// </summary>
		public DateTime? SyncToiTunesLastDate {
			get {
				return _SyncToiTunesLastDate;
			}
			set {
				if (value == _SyncToiTunesLastDate)
					return;
				_SyncToiTunesLastDate = value;
				// Clearing both caches makes their getters recompute; the SetValueForKey calls hit
				// empty setters and only refresh bindings.
				_SyncToiTunesLastDateString = null;
				_SyncToiTunesLastDateInt = 0;
				SetValueForKey (new NSString (_SyncToiTunesLastDate.GetValueOrDefault ().ToString ()),
								new NSString ("SyncToiTunesLastDateString"));
				SetValueForKey (new NSString (string.Empty),
								new NSString ("SyncToiTunesLastDateInt"));
			}
		}

		/// <summary>
		/// Stores the string version of SyncToiTunesLastDate
		/// </summary>
		[Export ("SyncToiTunesLastDateString")]
		public string SyncToiTunesLastDateString {
			get {
				if (_SyncToiTunesLastDateString == null) {
					_SyncToiTunesLastDateString = _SyncToiTunesLastDate != null 
				? _SyncToiTunesLastDate.Value.ToShortDateString () + " " + _SyncToiTunesLastDate.Value.ToShortTimeString ()
				: string.Empty;
				}
				return _SyncToiTunesLastDateString;
			}
			set {
			}
		}

		/// <summary>
		/// Stores the ticks version of SyncToiTunesLastDate
		/// </summary>
		[Export ("SyncToiTunesLastDateInt")]
		public long SyncToiTunesLastDateInt {
			get {
				// Zero means not computed; a null date also yields 0 ticks.
				if (_SyncToiTunesLastDateInt == 0) {
					_SyncToiTunesLastDateInt = _SyncToiTunesLastDate != null
							? _SyncToiTunesLastDate.Value.Ticks
							: 0;
				}
				return _SyncToiTunesLastDateInt;
			}
			set {
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this song has been synced to iTunes.
		/// </summary>
		public bool SyncedToiTunesCompleted {
			get {
				// Synced means a date is stored.
				return _SyncToiTunesLastDate != null;
			}
			set {
				// The assigned value is ignored; setting it only raises a change notification.
				OnPropertyChanged (() => SyncedToiTunesCompleted);
			}
		}

		public Uri ThumbnailSource {
			get {
				return _ThumbnailSource;
			}
			set {
				_ThumbnailSource = value;
			}
		}

		[Export ("Title")]
		public string Title {
			get {
				if (_Title == null)
					_Title = string.Empty;
				return _Title;
			}
			set {
				if (value == null || value == _Title)
					return;
				_Title = value;
				SetValueForKey (new NSString (value), new NSString ("Title"));
				OnPropertyChanged (() => Title);
			}
		}

		/// <summary>
		/// Gets the cover art for use in the albumart imageview
		/// </summary>
		[Export ("CoverArt")]
		public NSImage CoverArt {
			get {
				if (_CoverArt == null) {
					try {
						// GetThumbnailAsync runs on this thread and stores its image through the
						// CoverArt setter, so _CoverArt is usually set when it returns. A remote
						// image is fetched synchronously. Any failure falls back to the no-cover
						// image.
						if (IsLocal) {
							GetThumbnailAsync ();
						} else if (ThumbnailSource != null) {
            	    		_CoverArt = new NSImage(new NSUrl (ThumbnailSource.AbsoluteUri));
						}
            	    } catch (Exception) { }

					if (_CoverArt == null) {
						_CoverArt = new NSImage (ImageHelper.NoCover);
					}
				}
				return _CoverArt;
			}
			set {
				// Null is ignored, so the image can't be cleared here.
				if (value == null || value == _CoverArt) {
					return;
				}
				_CoverArt = value;
				SetValueForKey (value, new NSString ("CoverArt"));
			}
		}

		/// <summary>
		/// Gets the play button image. Used in the datagridview as we need a different image than the other buttons
		/// </summary>
		[Export ("PlayButtonImage")]
		public NSImage PlayButtonImage {
			get {
				if (_PlayButtonImage == null) {
					_PlayButtonImage = new NSImage (ImageHelper.Play_Blue_16x16) { Name = ImageHelper.Play_Blue_16x16 };
				}
				return _PlayButtonImage;
			}
			set {
				if (value == _PlayButtonImage)
					return;
				_PlayButtonImage = value;
			}
		}

		/// <summary>
		/// Gets the iTunes button image.
		/// </summary>
		[Export ("iTunesButtonImage")]
		public NSImage iTunesButtonImage {
			get {
				if (_iTunesButtonImage == null) {
					// Reading the image also resets IsSyncing to false.
					SetiTunesButtonImage(false);
				}
				return _iTunesButtonImage;
			}
			set {
				_iTunesButtonImage = value;
			}
		}

		/// <summary>
		/// Gets the facebook button image.
		/// </summary>
		[Export ("FacebookButtonImage")]
		public NSImage FacebookButtonImage {
			get {
				if (_FacebookButtonImage == null) {
					// Reading the image also resets IsSyncing to false.
					SetFacebookButtonImage(false);
				}
				return _FacebookButtonImage;
			}
			set {
				_FacebookButtonImage = value;
			}
		}

		[Export ("EditButtonImage")]
		public NSImage EditButtonImage {
			get {
				if (_EditButtonImage == null) {
					_EditButtonImage = new NSImage (ImageHelper.Edit_16x16);
				}
				return _EditButtonImage;
			}
			set {
				_EditButtonImage = value;
			}
		}

		public string Url {
			get {
				return _Url;
			}
			set {
				_Url = value;
			}
		}

		public string VideoId {
			get {
				return _VideoId;
			}
			set {
				_VideoId = value;
			}
		}

		public bool IsDragging {
			get {
				return _IsDragging;
			}
			set {
				_IsDragging = value;
			}
		}

		public bool IsSyncing {
			get {
				return _IsSyncing;
			}
			set {
				_IsSyncing = value;
			}
		}
		#endregion

		#region Methods


		/// <summary>
		/// Fires the download clicked event
		/// </summary>
		public void RaiseDownloadClicked ()
		{
			// Handlers get an array holding just this song.
			DownloadClicked.RaiseSafe (null, new DownloadEventArgs (new SongViewModel[] {
				this
			}));
		}

		/// <summary>
		/// Fires the download retry event
		/// </summary>
		public void RaiseDownloadRetry ()
		{
			DownloadRetry.RaiseSafe (null, new DownloadEventArgs (new SongViewModel[] {
				this
			}));
		}

		/// <summary>
		/// Fires the sync to iTunes initiated event
		/// </summary>
		public void RaiseSyncToiTunesInitiated ()
		{
			SyncToiTunesInitiated.RaiseSafe (null, new SongsEventArgs (new SongViewModel[] {
				this
			}));
		}

		/// <summary>
		/// Fires the Download completed event
		/// </summary>
		public void RaiseDownloadCompleted ()
		{
			// Unlike most events here, the sender is this song.
			DownloadCompleted.RaiseSafe (this, new SongEventArgs (this));
			// Auto-sharing happens after the completed handlers have run.
			if (AppDelegate.CurrentUserSettings.AutoShareFacebook) {
				ShareOnFacebook (false, true);
			}
		}

		/// <summary>
		/// Fires the downloading event
		/// </summary>
		public void RaiseDownloading ()
		{
			Downloading.RaiseSafe (null, null);
		}

		/// <summary>
		/// Fires the song play clicked event
		/// </summary>
		public void RaiseSongPlayClicked ()
		{
			SongPlay_Clicked.RaiseSafe (null, new SongEventArgs (this));
		}

		/// <summary>
		/// Fires the song pause clicked event
		/// </summary>
		public void RaiseSongPauseClicked ()
		{
			SongPause_Clicked.RaiseSafe (null, new SongEventArgs (this));
		}

		/// <summary>
		/// Fires the facebook share clicked event
		/// </summary>
		public void RaiseFacebookShareClicked ()
		{
			FacebookShareClicked.RaiseSafe (this, new SongEventArgs (this));
		}

		/// <summary>
		/// Creates the stream temp path.
		/// </summary>
		public string CreateStreamTempPath ()
		{
			try {
				//use the cached file if it exists
				if (!string.IsNullOrEmpty (_TempPlayPath) && System.IO.File.Exists (_TempPlayPath))
					return _TempPlayPath;

				/* Do not proceed with download if we cannot find the file */
				if (!LocalFileExists ()) 
					return null;

				/* Create the temp file path for Streaming Play */
				var tempFilePath = IOHelpers.GenerateTempFilePath (Util.GetFileExtensionFromUserSettings (), true);

				/* Copy from original file path to temp location */
     	    	System.IO.File.Copy (OriginalPath, tempFilePath, true);

				// Without exclusive access the copy isn't recorded and null is returned.
				bool isFileLocked = IOHelpers.GetExclusiveAccess (tempFilePath, 10, 1000);
				if (!isFileLocked) {
					return null;
				}

				/* Update the playback path */
				_TempPlayPath = tempFilePath;

				return _TempPlayPath;
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
				return null;
			}

		}

		/// <summary>
		/// Downloads the associated video
		/// </summary>
		public void Download ()
		{
			try {
				// IsCaching is set before any work, so a second call during a download returns at
				// once.
				if (IsCaching) {
					return;
				}

				/* Set state */
				IsCaching = true;
				// A song already cached or on disk only takes the local path, with no network
				// download.
				if (IsCached || System.IO.File.Exists (OriginalPath)) {
					/* Do a fake progress status to see if the file is available */
					DownloadFromLocal ();
					return;
				}

				/* Generate temp file path to store downloaded audio at first */
				string tempFilePath = IOHelpers.GenerateTempFilePath (Util.GetFileExtensionFromUserSettings (), true);

				/* Create video item */
				var video = new VideoInfo (Url, Title, 1);
				// Handlers are attached before Execute so no progress or completion event is
				// missed.
				_AudioDownloader = new AudioDownloader (video, tempFilePath);
				_AudioDownloader.ProgressChanged += AudioDownloader_ProgressChanged;
				_AudioDownloader.DownloadFinished += AudioDownloader_DownloadFinished;
				_AudioDownloader.DownloadFailed += AudioDownloader_DownloadFailed;
				_AudioDownloader.Execute ();
			} catch (Exception ex) {
				/* Trigger Failure */
				AudioDownloader_DownloadFailed (null, null);
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Downloads from local.
		/// </summary>
		void DownloadFromLocal ()
		{
			if (IsCached || System.IO.File.Exists (OriginalPath)) {
				/* Do a fake progress status to see if the file is available */

				/* Set initial caching to 0 */
				CachingProgress = 0;
				SetValueForKey (new NSString (string.Empty), new NSString ("CacheProgressStatus"));

				/* Move to location where user wants the downloaded folder to be located */
				string playListpath = PlayListPath;
				// The copy keeps the original file name and is made only when no file of that name
				// exists.
				if (!System.IO.Directory.Exists (playListpath)) {
					System.IO.Directory.CreateDirectory (playListpath);
				}
				var fInfo = new FileInfo (OriginalPath);
				playListpath = Path.Combine (playListpath, fInfo.Name);
				if (!System.IO.File.Exists (playListpath)) {
					System.IO.File.Copy (OriginalPath, playListpath);
				}
				// From here OriginalPath and the tag writes below refer to the playlist copy.
				OriginalPath = playListpath;

				/* Loop through the download increments to get a realistic download visual */
				for (int i = 0; i <= 100; i++) {
					// 101 steps of 20 ms block the calling thread for about 2 seconds.
					CachingProgress = i;
					SetValueForKey (new NSString (string.Empty), new NSString ("CacheProgressStatus"));
					System.Threading.Thread.Sleep (20);
				}

				/* ~~~~~~ Update Further metadata ~~~~~~
				 * Comment Tag - Itunes sync date
				 */
				try {
					/* Set iTunes Sync. If set it will be updated after the album art is attached */
					bool isAutoSyncToiTunes = AppDelegate.CurrentUserSettings.iTunesAutoSync;
					if (isAutoSyncToiTunes) {
						SyncToiTunesLastDate = DateTime.Now;
					}
                    /* Create tagfile and attach comment(date synced) */
                    using (new WebClient ()) {
                        // Only the Comment tag is written; a null date clears it.
                        using (var tagfile = TagLib.File.Create (OriginalPath)) {
                            tagfile.Tag.Comment = _SyncToiTunesLastDate != null ? _SyncToiTunesLastDate.ToString () : string.Empty;
                            tagfile.Save ();
                        }
                    }
                } catch (Exception ex) {
					ErrorHandling.LogError (ex);
				}

				/* Set download progress finished */
				CachingProgress = 100;
				IsLocal = true;
				IsCaching = false;
				IsCached = true;

				IsDownloading = false;
				IsEnabled = true;
				SetValueForKey (new NSString (string.Empty), new NSString ("CacheProgressStatus"));
			}
		}

		/// <summary>
		/// Equals the specified song.
		/// </summary>
		/// <param name="other">Song.</param>
		public bool Equals (SongViewModel other)
		{
			// A match on either OriginalPath or Url counts, so two songs with null paths are
			// equal.
			return other != null && (OriginalPath == other.OriginalPath || Url == other.Url);
		}


		/// <summary>
		/// Gets the tags/metadata of the associated file
		/// </summary>
		public void GetThumbnailAsync ()
		{
			// Returns when art exists, the song isn't local, or a load is already running.
			if (_CoverArt != null || !IsLocal || _IsLoadingThumbnail)
				return;

			_IsLoadingThumbnail = true;

			NSImage image = null;

			try {
				lock (_ArtWorkLocker) {

					/* Try to Get album art through the tag */
					var tfile = TagLib.File.Create (OriginalPath);
					// Only the first embedded picture is used, shrunk to a 250 by 188 thumbnail.
					if (tfile.Tag.Pictures.Length >= 1) {
						byte[] bin = tfile.Tag.Pictures [0].Data.Data;
						System.Drawing.Image imgCover = System.Drawing.Image.FromStream (
					new System.IO.MemoryStream (bin)).GetThumbnailImage (250, 188, null, IntPtr.Zero);
						var bitmap = imgCover as System.Drawing.Bitmap;
						if (bitmap == null)
							return;
						image = bitmap.ToNSImage ();
					}
				}

			} catch (Exception ex) {
				image = null;
				ErrorHandling.LogError (ex);
			}

			if (image == null) {
				image = new NSImage (ImageHelper.NoCover);
			}
			// Goes through the CoverArt setter, which stores the image and notifies bindings.
			SetValueForKey (image, new NSString ("CoverArt"));

			_IsLoadingThumbnail = false;
		}

		/// <summary>
		/// Checks local path
		/// </summary>
		public bool LocalFileExists ()
		{
			return IsLocal && System.IO.File.Exists (OriginalPath);
		}

		/// <summary>
		/// The download was canceled
		/// </summary>
		public void RaiseCancelDownload ()
		{
			DownloadCanceled.RaiseSafe (null, new SongEventArgs (this));
		}

		/// <summary>
		/// Saves the edited data to the local file
		/// </summary>
		public void SaveEditData (string artwork = null)
		{
			// Fails when the file can't be opened.
			var dict = SongHelper.GetTagLibFile (OriginalPath);
			if (dict == null) {
				Throw.ArgumentNullException (() => dict);
			}
			var tfile = dict.Keys.First ();

			/* Set local values */
			tfile.Tag.Album = !string.IsNullOrEmpty (Album) ? Album : string.Empty;
			// Empty values are written as empty strings, never null.
			tfile.Tag.AlbumArtists = new string[] {
				!string.IsNullOrEmpty (Artist) 
				? Artist
				: string.Empty };
			tfile.Tag.Genres = new string[] {
				!string.IsNullOrEmpty (Genre)
				? Genre
				: string.Empty
			};
			tfile.Tag.Title = !string.IsNullOrEmpty (Title) ? Title : string.Empty;
			// Stored as "True" or "False", which bool.TryParse in CreateSong reads back.
			tfile.Tag.Conductor = IsFacebookShared.ToString ();

			// artwork is the path of an image file that TagLib reads.
			if (!string.IsNullOrEmpty (artwork)) {
				/* Set the updated image to the tag */
				TagLib.IPicture pic = new TagLib.Picture (artwork);
				tfile.Tag.Pictures = new TagLib.IPicture[] {
						pic
					};
	            }

			/* Write to file */
			tfile.Save ();
		}

		/// <summary>
		/// Saves the sync to iTunes last date.
		/// </summary>
		/// <param name="dt">Dt.</param>
		public bool SaveSyncToiTunesLastDate (DateTime? dt)
		{
			try {
				// Returns false without changing the date when there is no file to write to.
				if (string.IsNullOrEmpty (OriginalPath)) 
					return false;

				if (!System.IO.File.Exists (OriginalPath)) 
					return false;

				/* Set the value */
				SyncToiTunesLastDate = dt;

				/* Get TagLib File object */
				var dict = SongHelper.GetTagLibFile (OriginalPath);
				// Any failure from here returns false, but the in-memory date is already changed.
				if (dict == null) {
					Throw.ArgumentNullException (() => dict);
				}
				var tfile = dict.Keys.First ();

				/* Update the syncToiTunesLast date */
				tfile.Tag.Comment = _SyncToiTunesLastDate.ToString ();
				/* Write to file */
				tfile.Save ();
				return true;
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Cancels the download.
		/// </summary>
		public void SongProcessorCancelDownload ()
		{
			if (_AudioDownloader != null) {
				_AudioDownloader.Cancel ();
			}
		}

		/// <summary>
		/// Syncs the song to the selected itunes playlist and updates metadata
		/// </summary>
		public void SyncToiTunes (bool raiseEvent = true, bool useBackground = true)
		{
			/* Perform iTunes Sync if iTunes is installed */
			bool isInstalled = Util.IsiTunesInstalled ();
			// Without iTunes installed the date stays unchanged and no event is raised.
			if (!isInstalled) {
				return;
			}

			// Only the in-memory date changes; nothing is written to the file here.
			SyncToiTunesLastDate = DateTime.Now;
			if (raiseEvent) {
				/* Raise triggered event for any subscribers */
				SyncToiTunesInitiated.RaiseSafe (null, new SongsEventArgs (new SongViewModel[] {
					this
				}));
			}
		}

		/// <summary>
		/// Shares the on facebook.
		/// </summary>
		public void ShareOnFacebook (bool isFound = false, bool autoShare = false)
		{
			/* Sync */
			SetFacebookButtonImage (true);
			// The button shows syncing until IsFacebookShared is set. Leaving the using block
			// doesn't stop the work already queued.
			using (BackgroundWorker bw = new BackgroundWorker ()) {
				bw.DoWork += (s, args) => {
					using (new NSAutoreleasePool ()) {
						try {
							// The worker waits 3000 ms before posting.
							System.Threading.Thread.Sleep (3000);
							// The result is also saved into the Conductor tag by SaveEditData.
							IsFacebookShared = FacebookHelper.Post (Title, Artist, isFound, autoShare);
							SaveEditData ();
						} catch (Exception ex) {
							ErrorHandling.LogError (ex); 
						}
					}

				};
				bw.RunWorkerAsync ();
			}
		}
		#endregion
	}
}
