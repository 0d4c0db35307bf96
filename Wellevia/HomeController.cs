/*
 * Runs the main window: it plays songs from search tabs or playlists in a QuickTime movie view and
 * keeps a tab view of search, start, upgrade and account pages in step with the parallel list
 * _SearchControllers. It also loads playlists from library folders and queues downloads, imports,
 * exports and iTunes syncs. AwakeFromNib wires every button and creates the objects the other
 * methods rely on, such as SongsTable, _SearchControllers, iTunesSharing and _SongsProcessor.
 * Playback centres on _Song2Play: assigning Song2Play resets the display and calls PlaySong, which
 * opens the movie in a BackgroundWorker and feeds a one-second timer that moves the slider and
 * advances songs. Slow work runs on BackgroundWorker threads, results are applied in their
 * completion handlers, and state changes other views care about go out through Mediator messages.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.QTKit;
using MonoMac.CoreAnimation;
using Wellevia.WelleviaWeb;

namespace Wellevia
{
    [Register ("HomeController")]
    public partial class HomeController 
    {
		#region HomeController

        //Called when created from unmanaged code
        public HomeController (IntPtr handle) : base (handle)
        {
            // Each constructor ends in Initialize, so the mediator subscriptions and the Facebook
            // session resume happen however the controller is created.
            Initialize ();
        }
        
        //Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public HomeController (NSCoder coder) : base (coder)
        {
            Initialize ();
        }
        
        //Call to load from the XIB/NIB file
        public HomeController () : base ("Home", NSBundle.MainBundle)
        {
            Initialize ();
        }

		/// <summary>
		/// Height the playlist pane (split view subview 2) shrinks to when collapsed;
		/// SetMainSplitView and the toggle button compare heights against it to pick the up or down
		/// arrow image.
		/// </summary>
		private float _PlaylistMinHeight = 40f;
		/// <summary>
		/// Reads and writes the shared user settings directly, and skips the write when the value
		/// is unchanged; PlaySong reads the same setting to decide whether the preview panel opens
		/// for streamed songs.
		/// </summary>
		public bool HidePreviewVideo
		{
			get
			{
				return AppDelegate.CurrentUserSettings.HidePreviewVideo;
			}
			set
			{
				if (value == AppDelegate.CurrentUserSettings.HidePreviewVideo) {
					return;
				}
				AppDelegate.CurrentUserSettings.HidePreviewVideo = value;
			}
		}

		/// <summary>
		/// Created in AwakeFromNib; its SongSyncCompleted and SyncCompleted events stamp per-song
		/// sync dates and end the busy spinner.
		/// </summary>
		public iTunesSharing iTunesSharing { get; set; }
		/// <summary>
		/// Cached in the user settings; LoadPlaylists refreshes it from RegistryHelper on a worker
		/// thread, and SyncToiTunes checks again only while it is still false.
		/// </summary>
		public bool iTunesInstalled
		{
			get
			{
				return AppDelegate.CurrentUserSettings.iTunesIsInstalled;
			}
			set
			{
				if (value == AppDelegate.CurrentUserSettings.iTunesIsInstalled) {
					return;
				}
				AppDelegate.CurrentUserSettings.iTunesIsInstalled = value;
			}
		}

		/// <summary>
		/// Holds days left for paid users or remaining trial downloads for unpaid ones;
		/// InitializeCountdown resets it to -1 so the next assignment through Countdown is never
		/// equal and always runs the setter.
		/// </summary>
		private int _Countdown;
		/// <summary>
		/// Exported for key-value coding; the setter also passes the value as a string through
		/// SetValueForKey. Example: an unpaid user with 3 downloads left sees the countdown box and
		/// not the timer box, the same user at 0 sees only the timer box, and a paid user sees
		/// neither.
		/// </summary>
		[Export]
		public int Countdown
		{
			get
			{
				return _Countdown;
			}
			set
			{
				if (value == _Countdown) {
					return;
				}

				_Countdown = value;

				SetValueForKey (new NSString (_Countdown.ToString ()), new NSString ("Countdown"));
				var isPaid = AppDelegate.IsCurrentUserPaid;
				TrialCountdownBox.Hidden = isPaid || _Countdown == 0;
				TrialTimerBox.Hidden = isPaid || _Countdown > 0;

				// At zero a 60-second repeating timer starts, refetching the remaining downloads
				// and reset timer through CountdownStopwatchTimer_Elapsed; any other value drops
				// the field's reference to the timer.
				if (value == 0) {
					_CountdownStopwatchTimer = NSTimer.CreateRepeatingScheduledTimer (60, delegate {
						CountdownStopwatchTimer_Elapsed ();
					});
				} else {
					_CountdownStopwatchTimer = null;
				}
			}
		}

		/// <summary>
		/// Set by PlaySong's completion handler to the playlist holding the started song, or null
		/// when the song only exists in a search tab.
		/// </summary>
		PlaylistViewModel _CurrentPlayingPlaylist;
		public PlaylistViewModel CurrentPlayingPlaylist
		{
			get
			{
				return _CurrentPlayingPlaylist;
			}
			set
			{
				_CurrentPlayingPlaylist = value;
			}
		}
		/// <summary>
		/// Refreshed every 30 seconds by CheckInternetConnection; MainSearchField_EditingEnded and
		/// Download stop with an alert while it is false.
		/// </summary>
		public bool IsConnectedToInternet { get; set; }
		
		/// <summary>
		/// Paused means playback has started but is not running now; PlaySong reads this to resume
		/// the loaded movie rather than load it again.
		/// </summary>
		public bool IsPaused
		{
			get
			{
				return _Song2Play == null ? false : _Song2Play.IsPlayStarted && !_Song2Play.IsPlaying;
			}
		}
		/// <summary>
		/// Forwards to the current song's flag; with no song it reads false and writes are ignored.
		/// </summary>
		public bool IsPlaying
		{
			get
			{
				return _Song2Play == null ? false : _Song2Play.IsPlaying;
			}
			set
			{
				if (_Song2Play == null || value == _Song2Play.IsPlaying) {
					return;
				}
				_Song2Play.IsPlaying = value;
			}
		}
		/// <summary>
		/// AwakeFromNib reads this to decide whether the '-' tab, the start page and the '+' tab
		/// are created.
		/// </summary>
		public bool IsTrialExpired
		{
			get
			{
				return AppDelegate.IsTrialExpired;
			}
			set
			{
				return;
			}
		}

		/// <summary>
		/// Items come back in the array controller's arranged order, and RemovePlaylist,
		/// DeleteSelectedPlaylist and LoadPlaylists work with indexes in that order.
		/// </summary>
		public IEnumerable<PlaylistViewModel> Playlists
		{
			get
			{
				return PlaylistsArrayController.ArrangedObjects ().Cast<PlaylistViewModel> ();
			}
		}

		/// <summary>
		/// First selected playlist, or null when nothing is selected.
		/// </summary>
		public PlaylistViewModel PlaylistSelected
		{
			get
			{
				return PlaylistsArrayController.SelectedObjects.Cast<PlaylistViewModel> ().FirstOrDefault ();
			}
		}

		/// <summary>
		/// Rows of the songs grid in arranged order; the context menu and drag handlers index into
		/// this with table row numbers, so grid rows and this order have to match.
		/// </summary>
		public IEnumerable<SongViewModel> Songs
		{
			get
			{
				return SongsArrayController.ArrangedObjects ().Cast<SongViewModel> ();
			}
		}

		public IEnumerable<SongViewModel> SongsSelected
		{
			get
			{
				return SongsArrayController.SelectedObjects.Cast<SongViewModel> ();
			}
		}

		/// <summary>
		/// Repeat and shuffle exclude each other: turning one on sets the other off through its
		/// setter, and the early return on an unchanged value stops the two setters calling each
		/// other back and forth.
		/// </summary>
		public bool PlaylistRepeat 
		{
			get
			{
				return AppDelegate.CurrentUserSettings.PlaylistRepeat;
			}
			set
			{
				if (value == AppDelegate.CurrentUserSettings.PlaylistRepeat) {
					return;
				}
				AppDelegate.CurrentUserSettings.PlaylistRepeat = value;
				if (value) {
					PlaylistShuffle = false;
				}
			}
		}

		/// <summary>
		/// Example: with repeat on, setting shuffle true stores it and then sets repeat false; the
		/// repeat setter sees false, so it leaves shuffle as it is.
		/// </summary>
		public bool PlaylistShuffle
		{
			get
			{
				return AppDelegate.CurrentUserSettings.PlaylistShuffle;
			}
			set
			{
				if (value == AppDelegate.CurrentUserSettings.PlaylistShuffle) {
					return;
				}
				AppDelegate.CurrentUserSettings.PlaylistShuffle = value;
				if (value) {
					PlaylistRepeat = false;
				}
			}
		}

		/// <summary>
		/// No equality check here; Playlist_DownloadCompleted reads the same setting directly to
		/// decide whether a finished download is synced.
		/// </summary>
		public bool iTunesAutoSync
		{
			get
			{
				return AppDelegate.CurrentUserSettings.iTunesAutoSync;
			}
			set
			{
				AppDelegate.CurrentUserSettings.iTunesAutoSync = value;
			}
		}

		/// <summary>
		/// Exported backing field of the song that owns the movie; IsPaused, IsPlaying,
		/// previous/next lookups and UpdateSongProgress all read it.
		/// </summary>
		private SongViewModel _Song2Play;
		[Export]
		public SongViewModel Song2Play
		{
			get
			{
				return _Song2Play;
			}
			set
			{
				// Assigning the current song again does nothing; SongPlay_Clicked calls PlaySong
				// itself in that case.
				if (value == _Song2Play) {
					return;
				}
				
				// Clearing the outgoing song's IsPlayStarted, and then IsPlaying while _Song2Play
				// still points at it, keeps that song from later reading as paused, which would
				// make PlaySong resume a movie instead of loading it.
				if (_Song2Play != null) {
					_Song2Play.IsPlayStarted = false;
				}
				IsPlaying = false;
				
				_Song2Play = value;
				// Labels and slider are cleared before PlaySong fills them, so a failed load
				// leaves them blank rather than showing the previous song.
				CurrentSongTitle.StringValue = string.Empty;
				SongProgressCurrentTime.StringValue = string.Empty;
				SongProgressTotalTime.StringValue = string.Empty;
				SongProgressSlider.DoubleValue = 0;

				if (_Song2Play != null) {
					PlayButton.Enabled = true;
					// Enabled from whether a neighbour exists in the same search tab or playlist;
					// PlaySong works these out again after it starts.
					PreviousSongButton.Enabled = GetPreviousSongIsEnabled ();
					NextSongButton.Enabled = GetNextSongIsEnabled ();
					
					SongProgressSlider.Hidden = false;
					LogoImageView.Hidden = true;
					PlaySong (_Song2Play);
				} else {
					PlayButton.Enabled = false;
					PreviousSongButton.Enabled = false;
					NextSongButton.Enabled = false;
					
					SongProgressSlider.Hidden = true;
					// The movie is stopped but stays loaded in the view; PlayButton_Activated
					// returns while _Song2Play is null, so it cannot be resumed from the play
					// button.
					LogoImageView.AlphaValue = 0.1f;
					if (PreviewQTMovieView.Movie != null) {
						PreviewQTMovieView.Movie.Stop();
					}
				}
			}
		}

		/// <summary>
		/// Built in AwakeFromNib as the scroll view's document view over SongsArrayController; its
		/// ClickedRow indexes into Songs.
		/// </summary>
		private CustomTableView SongsTable;
		/// <summary>
		/// Parallel list to SearchTabView.Items: the controller at index i owns the view of tab i,
		/// including the blank '-' and '+' tabs. Each insert or remove must hit both lists at the
		/// same index, or index lookups such as GetSelectedSearchController map a tab to the wrong
		/// controller.
		/// </summary>
		private ObservableCollection<ViewControllerBase> _SearchControllers;
		/// <summary>
		/// Tab item treated as current; its index in SearchTabView is used to find its controller.
		/// It stays null until the first DidSelect or a method that sets it.
		/// </summary>
		NSTabViewItem _SearchTabViewSelected;
		/// <summary>
		/// Playlist pane height saved just before collapsing, restored on expand.
		/// </summary>
		private float _PlaylistHeight;
		
		/// <summary>
		/// Receives each batch of new song copies queued by Download.
		/// </summary>
		private SongsProcessor _SongsProcessor;

		/// <summary>
		/// Flipped by each press of the playlist toggle button.
		/// </summary>
		private bool _IsPlaylistCollapsed;

		/// <summary>
		/// Typed access to the nib's root view.
		/// </summary>
		public new Home View 
		{
			get {
				return (Home)base.View;
			}
		}

		/// <summary>
		/// Repeats every 30 seconds to run CheckInternetConnection.
		/// </summary>
		private NSTimer _InternetMonitorTimer;
		/// <summary>
		/// Repeats every 60 seconds while the trial download count is zero.
		/// </summary>
		private NSTimer _CountdownStopwatchTimer;
		/// <summary>
		/// One-second timer that UpdateSongProgress stops and creates again on each tick.
		/// </summary>
		private NSTimer _SongProgressTimer;

		/// <summary>
		/// The one controller whose view fills GenericPanel; GenericPanel_WillClose unhooks and
		/// disposes it according to its type.
		/// </summary>
		private NSViewController _GenericPanelController;

		/// <summary>
		/// True when at least one grid row is selected.
		/// </summary>
		public bool HasSelection
		{
			get
			{
				return SongsArrayController.SelectionIndexes.Count > 0;
			}
		}

		/// <summary>
		/// Created in AwakeFromNib; their enabled state is set each time the menu opens in
		/// menuDelegate_Opening.
		/// </summary>
		public NSMenu SongsGridContextMenu;
		public NSMenuItem MenuItemPlay;
		public NSMenuItem MenuItemEdit;
		public NSMenuItem MenuItemExportSelected;
		public NSMenuItem MenuItemSync;
		public NSMenuItem MenuItemDelete;

		/// <summary>
		/// Created once by CreateSpinAnimation so the stop handler is attached only once.
		/// </summary>
		private CABasicAnimation _SpinAnimation;
		private bool _IsBusySyncing;
		/// <summary>
		/// Setting true starts the spinner; the animation's stop handler spins again while this
		/// stays true and hides the icon once it is false, so clearing it lets the current spin
		/// finish rather than cutting it off.
		/// </summary>
		public bool IsBusySyncing
		{
			get
			{
				return _IsBusySyncing;
			}
			set
			{
				if (value == _IsBusySyncing) {
					return;
				}

				_IsBusySyncing = value;
				if (value) {
					SpinIcon (null, null, null);
				}
			}
		}
		#endregion

		#region	Initialization
		
		/// <summary>
		/// Subscribes to two mediator messages and resumes the Facebook session from the stored
		/// token; AppDelegate.CurrentUser must already be set, because it is read here.
		/// </summary>
		private void Initialize ()
		{
			Mediator.Instance.Register ((o) =>
			{
				UpgradeComplete();
			}, Wellevia.Shared.Enums.MediatorMessageTypes.UpgradeComplete);

			Mediator.Instance.Register ((o) =>
			{
				DoProgramUpdates();
			}, Wellevia.Shared.Enums.MediatorMessageTypes.DoProgramUpdates);

			// The auto-share interval is cast to int for FacebookHelper.
			Wellevia.Shared.FacebookHelper.ResumeSession (AppDelegate.CurrentUser.FacebookAccessToken, AppDelegate.CurrentUser.FacebookAccessExpires, (int) AppDelegate.CurrentUser.AutoShareEvery);
		}

		#endregion Initialization

		#region KeysValueObserving

		/// <summary>
		/// Key-value observing callback for the observers added in AwakeFromNib; it relays button
		/// enabled and state changes to mediator subscribers. Exceptions are logged and not passed
		/// on, since this runs inside Cocoa's notification path.
		/// </summary>
		public override void ObserveValue (NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			try {
				if (ofObject == NextSongButton) {
					Mediator.Instance.NotifySubscribers (Wellevia.Shared.Enums.MediatorMessageTypes.NextSongButtonEnabled, NextSongButton.Enabled);
				} else if (ofObject == PreviousSongButton) {
					Mediator.Instance.NotifySubscribers (Wellevia.Shared.Enums.MediatorMessageTypes.PreviousSongButtonEnabled, PreviousSongButton.Enabled);
				} else if (ofObject == PlaylistShuffleButton || ofObject == PlaylistRepeatButton) {
					// Either toggle sends both states, because turning one on also turns the other
					// off.
					Mediator.Instance.NotifySubscribers (Wellevia.Shared.Enums.MediatorMessageTypes.PlaylistShuffleToggled, PlaylistShuffleButton.State);
					Mediator.Instance.NotifySubscribers (Wellevia.Shared.Enums.MediatorMessageTypes.PlaylistRepeatToggled, PlaylistRepeatButton.State);
				} else if (ofObject == PlaylistiTunesAutoSyncButton) {
					Mediator.Instance.NotifySubscribers (Wellevia.Shared.Enums.MediatorMessageTypes.PlaylistAutosyncToggled, PlaylistiTunesAutoSyncButton.State);
				}
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		#endregion KeysValueObserving

		/// <summary>
		/// Sets the trial or subscription countdown for the current user; it returns without effect
		/// when no user is signed in.
		/// </summary>
		public void InitializeCountdown ()
		{
			try {
				if (AppDelegate.CurrentUser == null) {
					return;
				}
				
				// Written to the field, not the property, so the assignment below differs from it
				// and runs the setter's UI updates even when the count has not changed.
				_Countdown = -1;

				if (AppDelegate.IsCurrentUserPaid) {
					var timeSpan = new TimeSpan ();
					// Example: paid 100.8 days ago gives TotalDays truncated to 100, so 265 days;
					// paid 400 days ago gives -35, clamped to 0.
					timeSpan = DateTime.Now - (DateTime)AppDelegate.CurrentUser.PaidDate;
					int days = 365 - (int)timeSpan.TotalDays;
					if (days < 0) {
						days = 0;
					}
					Countdown = days;
				} else {
					Countdown = AppDelegate.CurrentUser.RemainingDownloads;
				}
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		//Override AwakeFromNib to configure things once the user interface is loaded
		public override void AwakeFromNib ()
		{
			// Runs after the nib outlets are connected; the order below matters:
			// _SearchControllers and its CollectionChanged hook must exist before any tab is
			// added, and InitializeCountdown must run before the zero-countdown check at the end.
			base.AwakeFromNib ();

			try {
				// Closing the panel with its own close button also unhooks and disposes the hosted
				// controller.
				GenericPanel.WillClose += GenericPanel_WillClose;

				DoProgramUpdates();
				InitializeCountdown ();

				//use keys value observing for toggle buttons instead of MVVM
				NextSongButton.AddObserver (this, new NSString ("enabled"), NSKeyValueObservingOptions.New, IntPtr.Zero);
				PreviousSongButton.AddObserver (this, new NSString ("enabled"), NSKeyValueObservingOptions.New, IntPtr.Zero);
				PlaylistShuffleButton.AddObserver (this, new NSString ("state"), NSKeyValueObservingOptions.New, IntPtr.Zero);
				PlaylistRepeatButton.AddObserver (this, new NSString ("state"), NSKeyValueObservingOptions.New, IntPtr.Zero);
				PlaylistiTunesAutoSyncButton.AddObserver (this, new NSString ("state"), NSKeyValueObservingOptions.New, IntPtr.Zero);

				_SearchControllers = new ObservableCollection<ViewControllerBase> ();
				// Hooked before any tab is added, so every SearchController added later gets its
				// play, pause, tooltip, download and share events wired.
				_SearchControllers.CollectionChanged += SearchControllers_CollectionChanged;

				_SongsProcessor = new SongsProcessor ();

				iTunesSharing = new iTunesSharing ();
				iTunesSharing.SongSyncCompleted += iTunesSharing_SongSyncCompleted;
				iTunesSharing.SyncCompleted += iTunesSharing_SyncCompleted;

				// Starts the progress timer even with nothing loaded: UpdateSongProgress returns
				// early without a movie, but its finally block restarts the timer, so it keeps
				// ticking until a pause stops it.
				SongProgressTimerStartStop (false);
				
				// The split view keeps its delegate object here; SetMainSplitView then applies
				// saved pane sizes.
				var delegator = new HomeSplitViewDelegate ();
				MainSplitView.Delegate = delegator;
				SetMainSplitView ();

				//No Internet Connection (Control)
				NoInternetBox.Hidden = true;
				NoInternetImage.Image = new NSImage (ImageHelper.Warning_32x32);
				//check every 30 seconds for an internet connection
				_InternetMonitorTimer = NSTimer.CreateRepeatingScheduledTimer (30, delegate {
					CheckInternetConnection ();
				});
				// Checks once now so the search field and warning box are right before the first
				// 30-second tick.
				CheckInternetConnection ();

				//Preview Window (Pop out)
				if (AppDelegate.CurrentUserSettings.PreviewWindowHeight > 0) {
					// A saved frame is used only when its height is positive; a height of 0 means
					// no frame was saved yet.
					PreviewPanel.SetFrame (new RectangleF (AppDelegate.CurrentUserSettings.PreviewWindowX, AppDelegate.CurrentUserSettings.PreviewWindowY, AppDelegate.CurrentUserSettings.PreviewWindowWidth, AppDelegate.CurrentUserSettings.PreviewWindowHeight), false);
				} else {
					float previewWidth = 500;
					float previewHeight = 420;
					// Centres the 500×420 panel on the main window; example: window at x 100 and
					// width 1200 gives 100 + (600 − 250) = 450.
					float x = AppDelegate.MainWindowController.Window.Frame.X + ((AppDelegate.MainWindowController.Window.Frame.Width / 2) - (previewWidth / 2));
					float y = AppDelegate.MainWindowController.Window.Frame.Y + ((AppDelegate.MainWindowController.Window.Frame.Height / 2) - (previewHeight / 2));
					
					PreviewPanel.SetFrame (new RectangleF (x, y, previewWidth, previewHeight), false);
				}

				//Previous
				PreviousSongButton.Image = new NSImage (ImageHelper.MainPreviousCircle_White);
				PreviousSongButton.AlternateImage = new NSImage (ImageHelper.MainPreviousCircle_Black);
				PreviousSongButton.Activated += PreviousSongButton_Activated;

				//Play
				PlayButton.Image = new NSImage (ImageHelper.MainPlayCircle_White);
				PlayButton.AlternateImage = new NSImage (ImageHelper.MainPlayCircle_Black);
				PlayButton.Activated += PlayButton_Activated;

				//Next
				NextSongButton.Image = new NSImage (ImageHelper.MainNextCircle_White);
				NextSongButton.AlternateImage = new NSImage (ImageHelper.MainNextCircle_Black);
				NextSongButton.Activated += NextSongButton_Activated;

				//Mute
				MuteButton.Image = new NSImage (ImageHelper.Mute);
				MuteButton.Activated += MuteButton_Activated;

				//UnMute
				UnMuteButton.Image = new NSImage (ImageHelper.Unmute);
				UnMuteButton.Activated += UnMuteButton_Activated;

				//Logo Preview
				LogoImageView.Image = new NSImage (ImageHelper.WelleviaLogo);
				LogoImageView.AlphaValue = 0.1f;

				//Song Progress Slider
				SongProgressSlider.Hidden = true;
				SongProgressSlider.Activated += SongProgressSlider_Activated;

				//Volume Control
				VolumeSlider.Activated += VolumeSlider_Activated;

				//Search
				MainSearchField.EditingEnded += MainSearchField_EditingEnded;

				//Trial DSM
				BlankTabController blankTab = null;
				NSTabViewItem blankTabViewItem = null;

				//Start Page
				if (!IsTrialExpired) {
					// The '-' tab marked IsDeleteTab: selecting it closes the current search tab
					// in SearchTabView_DidSelect.
					blankTab = new BlankTabController {
						IsDeleteTab = true,
					};					
					_SearchControllers.Add (blankTab);
					blankTabViewItem = new NSTabViewItem {
						Label = "-",
						View = blankTab.View,
					};
					SearchTabView.Add (blankTabViewItem);

					var startPageController = new StartPageController ();
					startPageController.SearchStarted += StartPageController_SearchStarted;
					_SearchControllers.Add (startPageController);
					var startPageTabViewItem = new NSTabViewItem {
						Label = "Start Page",
						View = startPageController.View,
					};
					SearchTabView.Add (startPageTabViewItem);
				}
				
				//Upgrade Pro
				AddUpgradeTab (false);

				//Add Plus
				if (!IsTrialExpired) {
					// The '+' tab is added last; new tabs are inserted at Count − 1 so it stays
					// last.
					blankTab = new BlankTabController ();
					_SearchControllers.Add (blankTab);
					blankTabViewItem = new NSTabViewItem {
						Label = "+",
						View = blankTab.View,
					};
					SearchTabView.Add (blankTabViewItem);
				}

				// For an unexpired unpaid user the tabs are '-', 'Start Page', 'Shift Pro', '+',
				// and index 1 shows the start page; an expired user gets only the upgrade tab, the
				// count is 1, and nothing is selected here.
				var searchTabViewCount = SearchTabView.Items.Count ();
				if (searchTabViewCount > 1) {
					SearchTabView.SelectAt (1);
				}
				// Hooked after the first selection, so that selection does not run the handler and
				// _SearchTabViewSelected stays null until the user changes tab.
				SearchTabView.DidSelect += SearchTabView_DidSelect;


				//Playlists Header View
				PlaylistHeaderImageView.Image = new NSImage (ImageHelper.Playlist_Music);

				//New Playlist
				PlaylistNewButton.Image = new NSImage (ImageHelper.Add);
				PlaylistNewButton.ToolTip = "create a new playlist";
				PlaylistNewButton.Activated += PlaylistNewButton_Activated;

				//Shuffle
				PlaylistShuffleButton.Image = new NSImage (ImageHelper.Shuffle);
				// Button states start from the stored settings; the Activated handlers write them
				// back.
				PlaylistShuffleButton.State = PlaylistShuffle ? NSCellStateValue.On : NSCellStateValue.Off;
				PlaylistShuffleButton.ToolTip = "turn on/off playlist shuffle";
				PlaylistShuffleButton.Activated += PlaylistShuffleButton_Activated;

				//Repeat
				PlaylistRepeatButton.Image = new NSImage (ImageHelper.Repeat);
				PlaylistRepeatButton.State = PlaylistRepeat ? NSCellStateValue.On : NSCellStateValue.Off;
				PlaylistRepeatButton.ToolTip = "turn on/off playlist repeat";
				PlaylistRepeatButton.Activated += PlaylistRepeatButton_Activated;

				//iTunes Auto-Sync
				PlaylistiTunesAutoSyncButton.Image = new NSImage (iTunesAutoSync ? ImageHelper.iTunes_Sync_Gold_24x24 : ImageHelper.iTunes_Sync_24x24);
				PlaylistiTunesAutoSyncButton.State = iTunesAutoSync ? NSCellStateValue.On : NSCellStateValue.Off;
				PlaylistiTunesAutoSyncButton.ToolTip = "turn on/off auto-sync to iTunes";
				PlaylistiTunesAutoSyncButton.Activated += PlaylistiTunesAutoSyncButton_Activated;

				//Shift Pro
				var shiftProImage = new NSImage (ImageHelper.ShiftPro);
				shiftProImage.Size = new SizeF (172, 30);
				ShiftProButton.Image = shiftProImage;
				ShiftProButton.Activated += ShiftProButton_Activated;

				PlaylistToggleButton.Activated += PlaylistToggleButton_Activated;

				//Playlists Collection View
				var playlistCollectionViewItem = new PlaylistCollectionViewItem ();
				PlaylistsCollectionView.ItemPrototype = playlistCollectionViewItem;
				PlaylistsCollectionView.Selectable = true;
				// Makes a newly added playlist the selected one, which CreatePlaylist and
				// LoadPlaylists depend on.
				PlaylistsArrayController.SelectsInsertedObjects = true;

				//Songs Grid
				SongsTable = new CustomTableView (SongsArrayController, Wellevia.Shared.Enums.GridViewTypes.Playlist);
				SongsTable.DropCompleted += SongsTable_DropCompleted;
				SongsTable.ShowToolTip += SongsTable_ShowToolTip;
				SongsTable.SelectionChanged += SongsTable_SelectionChanged;
				SongsScrollView.DocumentView = SongsTable;

				//Songs Grid Context Menu
				SongsGridContextMenu = new NSMenu ("SongsGridMenu");
				// Automatic enabling is off so the Enabled values set in menuDelegate_Opening are
				// kept.
				SongsGridContextMenu.AutoEnablesItems = false;
				SongsTable.Menu = SongsGridContextMenu;
				var menuDelegate = new MenuDelegate ();
				menuDelegate.Opening += menuDelegate_Opening;
				SongsGridContextMenu.Delegate = menuDelegate;
				
				MenuItemPlay = new NSMenuItem ("Play", MenuItemPlay_Click);
				SongsGridContextMenu.AddItem (MenuItemPlay);
				MenuItemEdit = new NSMenuItem ("Edit", MenuItemEdit_Click);
				SongsGridContextMenu.AddItem (MenuItemEdit);
				MenuItemExportSelected = new NSMenuItem ("Export Selected Songs...", MenuItemExportSelected_Click);
				SongsGridContextMenu.AddItem (MenuItemExportSelected);
				MenuItemDelete = new NSMenuItem ("Delete from Playlist", MenuItemDelete_Click);
				SongsGridContextMenu.AddItem (MenuItemDelete);
				MenuItemSync = new NSMenuItem ("Sync to iTunes", MenuItemSync_Click);
				SongsGridContextMenu.AddItem (MenuItemSync);

				//iTunes Sync
				StatusBarSyncImageView.Hidden = true;
				// Hidden until SpinIcon shows it during a sync or share.
				StatusBarSyncImageView.Image = new NSImage (iTunesAutoSync ? ImageHelper.iTunes_Sync_Gold_16x16 : ImageHelper.iTunes_Sync_16x16);
				
				//Load Playlist
				LoadPlaylists ();

				// For unpaid users with no downloads left it starts the one-minute poll and also
				// runs it once now, so the timer text appears without waiting a minute.
				if (!AppDelegate.IsCurrentUserPaid && _Countdown == 0) {
					_CountdownStopwatchTimer = NSTimer.CreateRepeatingScheduledTimer (60, delegate {
						CountdownStopwatchTimer_Elapsed ();
					});
					CountdownStopwatchTimer_Elapsed ();
				}
				// Broadcast at the end of setup, so the handler registered in Initialize hides the
				// upgrade button and countdown boxes for paid users, as do any other subscribers.
				Mediator.Instance.NotifySubscribers(Wellevia.Shared.Enums.MediatorMessageTypes.UpgradeComplete, null);
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Shows the upgrade tab for unpaid users and does nothing for paid ones. An existing tab
		/// is reused and selected when selectTab is true; a new tab is inserted just after the
		/// start page, or at 0 when there is none, and is not selected here.
		/// </summary>
		private void AddUpgradeTab (bool selectTab = true)
		{
			if (AppDelegate.IsCurrentUserPaid) {
				return;
			}

			int selectIndex = 0; 
			// Because the two lists are parallel, the controller's index is also its tab index.
			var tabController = _SearchControllers.FirstOrDefault (s => s is ShiftProController) as ShiftProController;
			if (tabController != null) {
				if (selectTab) {
					selectIndex = _SearchControllers.IndexOf (tabController);
					SearchTabView.SelectAt (selectIndex);
				}
				return;
			}

			// Example: tabs '-', 'Start Page', '+' put the start page at 1, so the new tab goes in
			// at 2, before '+'.
			var tabViewItem = SearchTabView.Items.FirstOrDefault (t => t.Label == "Start Page");
			if (tabViewItem != null) {
				selectIndex = SearchTabView.Items.ToList ().IndexOf (tabViewItem) + 1;
			}
			tabController = new ShiftProController ();
			tabController.Closing += ShiftProController_Closing;
			// Inserted in both lists at the same index to keep them parallel.
			_SearchControllers.Insert (selectIndex, tabController);
			tabViewItem = new NSTabViewItem {
				Label = "Shift Pro",
				View = tabController.View,
			};
			SearchTabView.Insert (tabViewItem, selectIndex);
		}

		/// <summary>
		/// Removes the closing upgrade tab from both lists at the controller's index, then disposes
		/// the controller.
		/// </summary>
		protected void ShiftProController_Closing (object sender, EventArgs e)
		{
			var controllerToRemove = sender as ShiftProController;
			if (controllerToRemove == null) {
				return;
			}

			// The index is read before either removal, because removing shifts every later index
			// down by one.
			var index = _SearchControllers.IndexOf (controllerToRemove);
			var tabViewItem = SearchTabView.Item (index);
			SearchTabView.Remove(tabViewItem);
			_SearchControllers.Remove (controllerToRemove);

			controllerToRemove.Dispose ();
			controllerToRemove = null;
		}

		/// <summary>
		/// Mediator handler: hides the upgrade button and both trial boxes once the user is paid.
		/// </summary>
		private void UpgradeComplete ()
		{
			if (AppDelegate.IsCurrentUserPaid) {
				ShiftProButton.Hidden = true;
				TrialCountdownBox.Hidden = true;
				TrialTimerBox.Hidden = true;
			}
		}

		/// <summary>
		/// Paid users pass. Example: with a trial maximum of 3 and 3 playlists, creation is
		/// refused, the upgrade tab opens and an alert is shown.
		/// </summary>
		private bool ValidateTrialMaxPlaylists ()
		{
			if (AppDelegate.IsCurrentUserPaid) {
				return true;
			}

			int playlistsCount = Playlists.Count ();
			int max = AppDelegate.CurrentUser.TrialMaxPlaylists;

			if (playlistsCount >= max) {
				AddUpgradeTab ();
				AppDelegate.RadAlertConfirm ("You have reached the maximum number of playlists allowed for the trial version - please shift to pro to remove this restriction!");
				return false;
			}

			return true;
		}

		/// <summary>
		/// A null playlist or song list fails even for paid users, because it is tested before the
		/// paid check; otherwise a full playlist (count ≥ maximum) is refused with the upgrade tab
		/// and an alert.
		/// </summary>
		private bool ValidateTrialMaxSongsInPlaylist (PlaylistViewModel playlist)
		{
			if (playlist == null || playlist.Songs == null) {
				return false;
			}

			if (AppDelegate.IsCurrentUserPaid) {
				return true;
			}

			int songsInPlaylistCount = playlist.Songs.Count;
			int max = AppDelegate.CurrentUser.TrialMaxSongsInPlaylist;

			if (songsInPlaylistCount >= max) {
				AddUpgradeTab ();
				AppDelegate.RadAlertConfirm ("You have reached the maximum number of songs allowed in the selected playlist allowed for the trial version - please shift to pro to remove this restriction!");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Counts every song in every playlist that has a sync date and refuses only when the count
		/// is above the maximum: with a maximum of 10, 10 synced songs pass and 11 fail.
		/// </summary>
		public bool ValidateTrialMaxSongSyncs ()
		{
			if (Playlists == null) {
				return false;
			}

			if (AppDelegate.IsCurrentUserPaid) {
				return true;
			}

			// Playlists with a null song list are skipped before flattening.
			int songsSyncedCount = Playlists.Where (p => p.Songs != null).SelectMany (p => p.Songs).Count (s => s.SyncToiTunesLastDate != null);
			int max = AppDelegate.CurrentUser.TrialMaxSongSyncs;

			if (songsSyncedCount > max) {
				AddUpgradeTab ();
				AppDelegate.RadAlertConfirm ("You have reached the maximum number of songs allowed in the selected playlist allowed for the trial version - please shift to pro to remove this restriction!");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Fetches the remaining downloads and reset timer on a worker thread and shows the timer
		/// as zero-padded hours and minutes; example: 5 h 7 min gives "05:07", 12 h 30 min gives
		/// "12:30".
		/// </summary>
		private void CountdownStopwatchTimer_Elapsed ()
		{
			try {
				var countdownStopWatch = string.Empty;
				TrialDetails trialDetails = null;
				var bg = new BackgroundWorker ();
				bg.DoWork += delegate(object s, DoWorkEventArgs args) {
					// Worker threads get their own autorelease pool, since Cocoa objects may be
					// created off the main thread here.
					using (new NSAutoreleasePool ()) {
						try {
							trialDetails = DataAccessLayer.GetRemainingDownloadsAndTimer (AppDelegate.CurrentUser.UserId);
							if (trialDetails != null && trialDetails.CountdownTimeSpan != null) {
								countdownStopWatch = ((trialDetails.CountdownTimeSpanHours < 10) ? "0" : string.Empty) + trialDetails.CountdownTimeSpanHours.ToString () + ":" +
									((trialDetails.CountdownTimeSpanMinutes < 10) ? "0" : string.Empty) + trialDetails.CountdownTimeSpanMinutes.ToString ();
							}
						} catch (Exception ex) {
							ErrorHandling.LogError (ex);
						}
					}
				};

				// The timer text is written even when the fetch failed, leaving it empty;
				// Countdown changes only when the server reports downloads left, which hides the
				// timer box and drops the timer reference.
				bg.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs args) {
					try {
						TrialTimerField.StringValue = countdownStopWatch;
						if (trialDetails != null && trialDetails.RemainingDownloads > 0) {
							Countdown = trialDetails.RemainingDownloads;
						}
					} catch (Exception ex) {
						ErrorHandling.LogError (ex);
					}
				};
				bg.RunWorkerAsync ();
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Runs at startup and from the 30-second timer; the result switches the main search field,
		/// every search tab, the start page field and the warning box.
		/// </summary>
		private void CheckInternetConnection ()
		{
			try {
				IsConnectedToInternet = Util.CheckForInternetConnection ();
				MainSearchField.Enabled = IsConnectedToInternet;
				NoInternetBox.Hidden = IsConnectedToInternet;
				
				var searchControllers = GetSearchControllers ().ToList ();
				// Only SearchController tabs are toggled; blank, start, upgrade and account tabs
				// are left alone.
				searchControllers.ForEach (s => s.IsEnabled = IsConnectedToInternet);

				var startPageController = GetStartPageController ();
				if (startPageController != null) {
					startPageController.SetSearchFieldEnabled (IsConnectedToInternet);
				}
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// With no earlier song the assignment is null, which stops playback and disables the
		/// transport buttons.
		/// </summary>
		public void PreviousSongButton_Activated (object sender, EventArgs e)
		{
			try {
				Song2Play = GetPreviousSong ();
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Pausing from a song row goes through the play button handler, which pauses a playing
		/// song and resumes a paused one.
		/// </summary>
		private void SongPause_Clicked (object sender, SongEventArgs e)
		{
			try {
				PlayButton_Activated (PlayButton, EventArgs.Empty);
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Starts a song chosen in a search tab or playlist; a null song is ignored.
		/// </summary>
		private void SongPlay_Clicked (object sender, SongEventArgs e)
		{
			try {
				if (e.Song == null) {
					return;
				}

				// Choosing the current song again calls PlaySong directly: a paused song resumes,
				// otherwise the movie is reloaded from the start.
				if (e.Song == _Song2Play) {
					PlaySong (e.Song);
				} else {
					Song2Play = e.Song;
				}
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		private void SongEdit_Clicked (object sender, SongEventArgs e)
		{
			try {
				if (e.Song == null) {
					return;
				}
				OpenEditSongsDialog (new List<SongViewModel> () { e.Song });
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Looks first in the first search tab whose results contain the current song and takes the
		/// item just before it, local or not. Otherwise it falls back to the owning playlist and
		/// scans backwards for the nearest IsLocal song.
		/// </summary>
		private SongViewModel GetPreviousSong ()
		{
			if (_Song2Play == null) {
				return default(SongViewModel);
			}
			
			SongViewModel song = default(SongViewModel);
			
			// Contains and IndexOf match this exact item, so a song cloned into a playlist by
			// Download is not found in the search list.
			var searchController = GetSearchControllers ().FirstOrDefault (p => p.SearchSongs != null && p.SearchSongs.Contains (_Song2Play));
			if (searchController != null && searchController.SearchSongs != null) {
				int index = searchController.SearchSongs.ToList ().IndexOf (_Song2Play);
				index--;
				if (index >= 0) {
					song = searchController.SearchSongs.ElementAtOrDefault (index);
				}
			}

			// Example: playlist [A local, B not local, C local] with C playing skips B and returns
			// A; with A playing the scan finds nothing and returns null.
			if (song == null) {
				PlaylistViewModel playlist = this.GetPlaylist(_Song2Play);
				if (playlist != null && playlist.Songs != null) {
					int index = playlist.Songs.IndexOf (_Song2Play);
					index--;
					// Non-local entries are stepped over so stepping back lands only on songs
					// stored locally.
					for (int i = index; i >= 0; i--) {
						var found = playlist.Songs.ElementAtOrDefault (i);
						if (found != null && found.IsLocal) {
							song = found;
							break;
						}
					}
				}
			}

			return song;
		}

		/// <summary>
		/// Returns only real search tabs; the result is empty before AwakeFromNib creates the list.
		/// </summary>
		private IEnumerable<SearchController> GetSearchControllers ()
		{
			if (_SearchControllers == null) {
				return new SearchController[0];
			}
			return _SearchControllers.Where (s => s is SearchController).Cast<SearchController> ();
		}

		/// <summary>
		/// Uses the same search as GetPreviousSong, but once a search tab holds the song the answer
		/// comes from that tab alone: the first result gives false even if the song is also in a
		/// playlist.
		/// </summary>
		private bool GetPreviousSongIsEnabled ()
		{
			if (_Song2Play == null) {
				return false;
			}

			// Search tabs are checked before playlists, the same order GetPreviousSong uses.
			var searchController = GetSearchControllers ().FirstOrDefault (p => p.SearchSongs != null && p.SearchSongs.Contains (_Song2Play));
			if (searchController != null && searchController.SearchSongs != null) {
				int index = searchController.SearchSongs.ToList ().IndexOf (_Song2Play);
				index--;
				return (index >= 0 && index <= searchController.SearchSongs.Count () - 1);
			}

			// Playlist case: true as soon as any earlier IsLocal song exists.
			var playlist = GetPlaylist (_Song2Play);
			if (playlist != null && playlist.Songs != null) {
				int index = playlist.Songs.IndexOf (_Song2Play);
				index--;
				for (int i = index; i >= 0; i--) {
					var found = playlist.Songs.ElementAtOrDefault (i);
					if (found != null && found.IsLocal) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Passing true invalidates and clears the timer; passing false creates one only when none
		/// exists, so repeated starts do not stack timers.
		/// </summary>
		private void SongProgressTimerStartStop (bool stop)
		{
			if (stop) {
				if (_SongProgressTimer != null) {
					_SongProgressTimer.Invalidate ();
					_SongProgressTimer = null;
				}
			} else {
				// Each tick calls UpdateSongProgress, which stops this timer at once and normally
				// starts a new one when it finishes.
				if (_SongProgressTimer == null) {
					_SongProgressTimer = NSTimer.CreateRepeatingScheduledTimer (1, delegate {
						UpdateSongProgress ();
					});
				}
			}
		}

		/// <summary>
		/// Play/pause toggle; it does nothing without a current song or a loaded movie.
		/// </summary>
		protected void PlayButton_Activated (object sender, EventArgs e)
		{
			try {
				if (_Song2Play == null || PreviewQTMovieView.Movie == null) {
					return;
				}

				// Any state that is not paused, including a song that never started, takes the
				// pause branch.
				if (IsPaused) {
					PlaySong (_Song2Play);
				} else {
					IsPlaying = false;
					PlayButton.Image = new NSImage (ImageHelper.MainPlayCircle_White);
					PlayButton.AlternateImage = new NSImage (ImageHelper.MainPlayCircle_Black);
					// Pause takes a sender object, so a new NSObject is passed in.
					PreviewQTMovieView.Pause (new NSObject ());
					SongProgressTimerStartStop (true);
				}
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// With no later song the assignment is null, which stops playback.
		/// </summary>
		public void NextSongButton_Activated (object sender, EventArgs e)
		{
			try {
				Song2Play = GetNextSong ();
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Mirrors GetPreviousSong going forward: the next item in the search tab, which is null
		/// past the end, or else the nearest later IsLocal song in the owning playlist.
		/// </summary>
		private SongViewModel GetNextSong ()
		{
			if (_Song2Play == null) {
				return default(SongViewModel);
			}
			
			SongViewModel song = default(SongViewModel);
			
			var searchController = GetSearchControllers ().FirstOrDefault (p => p.SearchSongs != null && p.SearchSongs.Contains (_Song2Play));
			if (searchController != null && searchController.SearchSongs != null) {
				int index = searchController.SearchSongs.ToList ().IndexOf (_Song2Play);
				index++;
				if (index >= 0) {
					song = searchController.SearchSongs.ElementAtOrDefault (index);
				}
			}
			
			// Example: playlist [A local, B not local, C local] with A playing skips B and returns
			// C.
			if (song == null) {
				var playlist = GetPlaylist (_Song2Play);
				if (playlist != null && playlist.Songs != null) {
					int index = playlist.Songs.IndexOf (_Song2Play);
					index++;
					for (int i = index; i <= playlist.Songs.Count - 1; i++) {
						var found = playlist.Songs.ElementAtOrDefault (i);
						if (found != null && found.IsLocal) {
							song = found;
							break;
						}
					}
				}
			}
			
			return song;
		}

		/// <summary>
		/// The search-tab case decides alone, as in GetPreviousSongIsEnabled; the last search
		/// result gives false.
		/// </summary>
		private bool GetNextSongIsEnabled ()
		{
			if (_Song2Play == null) {
				return false;
			}

			var searchController = GetSearchControllers ().FirstOrDefault (p => p.SearchSongs != null && p.SearchSongs.Contains (_Song2Play));
			if (searchController != null && searchController.SearchSongs != null) {
				int index = searchController.SearchSongs.ToList ().IndexOf (_Song2Play);
				index++;
				// index + 1 is never negative, so this reduces to "a next result exists".
				return (index >= 0 && index <= searchController.SearchSongs.Count () - 1);
			}
			
			var playlist = GetPlaylist (_Song2Play);
			if (playlist != null && playlist.Songs != null) {
				int index = playlist.Songs.IndexOf (_Song2Play);
				index++;
				for (int i = index; i <= playlist.Songs.Count - 1; i++) {
					var found = playlist.Songs.ElementAtOrDefault (i);
					if (found != null && found.IsLocal) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Finds the first playlist whose song list holds this exact item; copies made by Download
		/// are new objects, so a search result is not found this way.
		/// </summary>
		public PlaylistViewModel GetPlaylist (SongViewModel song)
		{
			if (Playlists == null) {
				return null;
			}
			return Playlists.FirstOrDefault (p => p.Songs.Any (s => s == song));
		}

		/// <summary>
		/// Loads and starts a song, or resumes it when paused. The worker resolves a stream URL or
		/// a local temp path, and the completion handler builds the QTMovie, sets the slider range
		/// and starts the progress timer.
		/// </summary>
		private void PlaySong (SongViewModel song)
		{
			Throw.ArgumentNullException (() => song);

			// Captured before IsPlaying is set, because setting it makes IsPaused false.
			bool wasPaused = IsPaused;
			
			IsPlaying = true;
			PlayButton.Image = new NSImage (ImageHelper.MainPauseCircle_White);
			PlayButton.AlternateImage = new NSImage (ImageHelper.MainPauseCircle_Black);

			// Resume path: the loaded movie continues and nothing is reloaded.
			if (wasPaused) {
				SongProgressTimerStartStop (false);
				PreviewQTMovieView.Movie.Play ();
				return;
			}

			if (PreviewQTMovieView.Movie != null) {
				PreviewQTMovieView.Movie.Stop ();
			}
			// Title, neighbour buttons and times are set before the download or missing-file
			// checks, so they show even when playback is refused.
			CurrentSongTitle.StringValue = song.Title;

			NextSongButton.Enabled = GetNextSongIsEnabled ();
			PreviousSongButton.Enabled = GetPreviousSongIsEnabled ();

			double duration = song.Duration.TotalSeconds;
			SongProgressSlider.DoubleValue = 0;
			// A maximum of 0 marks the length as unknown; UpdateSongProgress sets it once the
			// movie reports a duration.
			SongProgressSlider.MaxValue = 0;
			// Example: a 245-second song shows "04:05".
			SongProgressTotalTime.StringValue = string.Format ("{0:mm\\:ss}", TimeSpan.FromSeconds (duration));
			SongProgressCurrentTime.StringValue = string.Format ("{0:mm\\:ss}", TimeSpan.Zero);
			
			// A song still downloading or a local file that is gone turns the icon back to play
			// and alerts without touching the movie.
			if (song.IsDownloading) {
				IsPlaying = false;
				PlayButton.Image = new NSImage (ImageHelper.MainPlayCircle_White);
				PlayButton.AlternateImage = new NSImage (ImageHelper.MainPlayCircle_Black);
				AppDelegate.RadAlertConfirm ("Please wait until this song is finished downloading!");
				return;
			} else if (song.IsLocal && !song.LocalFileExists ()) {
				IsPlaying = false;
				PlayButton.Image = new NSImage (ImageHelper.MainPlayCircle_White);
				PlayButton.AlternateImage = new NSImage (ImageHelper.MainPlayCircle_Black);
				AppDelegate.RadAlertConfirm ("The song (" + song.Title + ") has been moved or deleted and cannot be played!");
				return;
			}

			var streamPath = string.Empty;

			// The preview panel opens only for streamed songs, and only when video preview is not
			// hidden in the settings.
			PreviewPanel.IsVisible = !song.IsLocal && !AppDelegate.CurrentUserSettings.HidePreviewVideo;
			PreviewPanel.Title = "Loading Preview - Please Wait...";
			var bg = new BackgroundWorker ();
			bg.DoWork += delegate(object s, DoWorkEventArgs args) {
				using (new NSAutoreleasePool ()) {
					try {
						// Streamed songs get a URL from Downloader; local songs get a temp stream
						// path, and the worker stops early when that file is absent.
						if (!song.IsLocal) {
							using (Wellevia.Audio.Downloader downloader = new Wellevia.Audio.Downloader (null, song.Url)) {
								streamPath = downloader.GetUrl ();
							}
						} else {
							streamPath = song.CreateStreamTempPath ();
							if (!System.IO.File.Exists (streamPath)) {
								return;
							}
						}
					} catch (Exception ex) {
						ErrorHandling.LogError (ex);
					}
				}
			};

			bg.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs args) {
				try {
					NSError error = default(NSError);
					QTMovie movie = default(QTMovie);

					if (!song.IsLocal) {
						// No URL for a streamed song: playback state and the panel are reset and
						// the user is told a preview is unavailable.
						if (string.IsNullOrEmpty (streamPath)) {
							PreviewPanel.IsVisible = false;
							PlayButton.Image = new NSImage (ImageHelper.MainPlayCircle_White);
							PlayButton.AlternateImage = new NSImage (ImageHelper.MainPlayCircle_Black);
							IsPlaying = false;
							song.IsPlayStarted = false;
							PreviewPanel.IsVisible = false;
							AppDelegate.RadAlertConfirm ("The preview option is not available for this song however you can still shift it to a playlist.");
							return;
						}
						movie = new QTMovie (new NSUrl (streamPath), out error);
					} else {
						if (!string.IsNullOrEmpty (streamPath)) {
							movie = new QTMovie (streamPath, out error);
						}
					}
					
					// QuickTime errors are logged and shown, and the method stops before touching
					// the movie view.
					if (error != null) {
						ErrorHandling.LogError (error);
						AppDelegate.RadAlertConfirm (error.Description, alertStyle: NSAlertStyle.Critical);
						return;
					}

					// Stays null when the song belongs to no playlist.
					CurrentPlayingPlaylist = GetPlaylist (song);

					PreviewPanel.Title = song.Title;
					song.IsPlayStarted = true;
					IsPlaying = true;

					if (movie != null) {
						PreviewQTMovieView.Movie = movie;
						PreviewQTMovieView.Movie.Autoplay();
						// TimeValue / TimeScale is whole-number division, giving whole seconds;
						// example: 150300 at a scale of 600 gives 250.
						SongProgressSlider.MaxValue = (double)(PreviewQTMovieView.Movie.Duration.TimeValue / PreviewQTMovieView.Movie.Duration.TimeScale);
						// Applies the slider's current volume to the new movie.
						VolumeSlider_Activated(null, EventArgs.Empty);
						SongProgressTimerStartStop(false);
					}
				} catch (Exception ex) {
					ErrorHandling.LogError (ex);
				}
			};
			bg.RunWorkerAsync ();
		}

		/// <summary>
		/// Muting moves the slider to 0 and applies it, so the mute and unmute buttons update as
		/// well.
		/// </summary>
		protected void MuteButton_Activated (object sender, EventArgs e)
		{
			try {
				VolumeSlider.DoubleValue = 0;
				VolumeSlider_Activated (VolumeSlider, EventArgs.Empty);
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		protected void UnMuteButton_Activated (object sender, EventArgs e)
		{
			try {
				// Unmuting jumps to full volume rather than a remembered level.
				VolumeSlider.DoubleValue = 100;
				VolumeSlider_Activated (VolumeSlider, EventArgs.Empty);
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}
		
		/// <summary>
		/// Maps the 0–100 slider onto the movie's 0.0–1.0 volume and enables mute only above 0 and
		/// unmute only below 100.
		/// </summary>
		protected void VolumeSlider_Activated (object sender, EventArgs e)
		{
			try {
				if (PreviewQTMovieView.Movie != null) {
					// Example: slider 50 gives volume 0.5.
					float volume = (float) (VolumeSlider.DoubleValue / 100);
					PreviewQTMovieView.Movie.Volume = volume;
				}
				
				// Runs even without a movie, so the buttons still follow the slider.
				MuteButton.Enabled = VolumeSlider.DoubleValue > 0;
				UnMuteButton.Enabled = VolumeSlider.DoubleValue < 100;
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}
		
		/// <summary>
		/// Seeks to the slider position, which is in seconds, then refreshes the time label.
		/// </summary>
		protected void SongProgressSlider_Activated (object sender, EventArgs e)
		{
			try {
				if (PreviewQTMovieView.Movie == null) {
					return;
				}
				
				double value = SongProgressSlider.DoubleValue;
				double scale = PreviewQTMovieView.Movie.CurrentTime.TimeScale;
				// Converts seconds to movie time units; example: 30.5 s at scale 600 gives 18300.
				var newValue = value * scale;
				var newCurrentTime = new MonoMac.QTKit.QTTime {
					TimeScale = (int)scale,
					TimeValue = (long)newValue,
				};
				PreviewQTMovieView.Movie.CurrentTime = newCurrentTime;
				
				// Whole seconds from integer division; the label is clamped so it never goes past
				// the duration.
				double currentTime = PreviewQTMovieView.Movie.CurrentTime.TimeValue / PreviewQTMovieView.Movie.CurrentTime.TimeScale;
				double duration = PreviewQTMovieView.Movie.Duration.TimeValue / PreviewQTMovieView.Movie.Duration.TimeScale;
				SongProgressCurrentTime.StringValue = string.Format("{0:mm\\:ss}", TimeSpan.FromSeconds((currentTime) < duration ? (currentTime) : duration));
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Timer tick: updates the slider and time label and, at the end of a song, picks what
		/// plays next.
		/// </summary>
		private void UpdateSongProgress ()
		{
			// The timer stops first so ticks never overlap; the finally block starts it again
			// unless the song ended, in which case a newly started song gets its own timer from
			// PlaySong.
			SongProgressTimerStartStop (true);
			bool restart = true;
			double currentTime = 0d;
			double duration = 0d;
			try {
				if (PreviewQTMovieView.Movie == null) {
					return;
				}

				// Sets the slider range once the movie reports a duration, and applies the volume
				// again at that point.
				if (SongProgressSlider.MaxValue <= 0) {
					if (PreviewQTMovieView.Movie.Duration.TimeValue > 0) {
						SongProgressSlider.MaxValue = (double)(PreviewQTMovieView.Movie.Duration.TimeValue / PreviewQTMovieView.Movie.Duration.TimeScale);
						VolumeSlider_Activated (VolumeSlider, EventArgs.Empty);
					}
				}

				currentTime = PreviewQTMovieView.Movie.CurrentTime.TimeValue / PreviewQTMovieView.Movie.CurrentTime.TimeScale;
				duration = PreviewQTMovieView.Movie.Duration.TimeValue / PreviewQTMovieView.Movie.Duration.TimeScale;
				// A zero duration returns early; the finally block still restarts the timer so the
				// check repeats next second.
				if (duration == 0) {
					return;
				}
				
				SongProgressCurrentTime.StringValue = string.Format("{0:mm\\:ss}", TimeSpan.FromSeconds((currentTime) < duration ? (currentTime) : duration));
				SongProgressSlider.DoubleValue = currentTime;

				// End of song: shuffle or repeat apply only to local songs; otherwise the next
				// song plays if the next button is enabled, else playback stops.
				if (duration > 0 && currentTime >= duration) {
					restart = false;
					var playlist = GetPlaylist (_Song2Play);
					// The null checks for the playlist come after these reads of _Song2Play, so a
					// playlist with fewer than two songs ends with no next song and the timer left
					// off.
					if (_Song2Play.IsLocal && PlaylistShuffle) {
						if (playlist == null || playlist.Songs == null || _Song2Play == null) {
							return;
						}
						int count = playlist.Songs.Count;
						if (count <= 1) {
							return;
						}
						int index = playlist.Songs.IndexOf (_Song2Play);
						if (index < 0) {
							return;
						}
						// The loop draws until the index differs from the current one; the count >
						// 1 check guarantees it ends. Example: 2 songs with index 0 keeps drawing
						// until it gets 1.
						var random = new Random ();
						int nextRandomSongIndex = index;
						while (nextRandomSongIndex == index) {
							nextRandomSongIndex = random.Next (0, count);
						}
						
						Song2Play = playlist.Songs.ElementAtOrDefault (nextRandomSongIndex);
					} else if (_Song2Play.IsLocal && PlaylistRepeat) {
						if (playlist == null || playlist.Songs == null || _Song2Play == null) {
							return;
						}
						
						// Repeat wraps from the last song to the first; otherwise it behaves like
						// the next button, which tries a search tab first.
						if (playlist.Songs.LastOrDefault () == _Song2Play) {
							Song2Play = playlist.Songs.FirstOrDefault ();
						} else {
							NextSongButton_Activated (NextSongButton, EventArgs.Empty);
						}
					} else if (NextSongButton.Enabled) {
						// Used when neither shuffle nor repeat applies to the song.
						NextSongButton_Activated (NextSongButton, EventArgs.Empty);
					} else {
						IsPlaying = false;
					}
				}
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			} finally {
				// restart stays false only after the end-of-song branch, so a song that started
				// elsewhere is not given a second timer.
				if (restart) {
					SongProgressTimerStartStop (false);
				}
			}
		}

		/// <summary>
		/// The start page passes its search text as the sender, not itself.
		/// </summary>
		protected void StartPageController_SearchStarted (object sender, EventArgs e)
		{
			// Copied into the main field so the search runs through the same path as a typed
			// query.
			var searchFor = sender as string;
			MainSearchField.StringValue = searchFor;
			MainSearchField_EditingEnded (MainSearchField, EventArgs.Empty);
		}

		/// <summary>
		/// Runs the main field's query either in the current search tab or, when the current tab is
		/// not a search tab, in a new one placed just before '+'.
		/// </summary>
		public void MainSearchField_EditingEnded (object sender, EventArgs e)
		{
			try {
				if (string.IsNullOrEmpty (MainSearchField.StringValue)) {
					return;
				}
				
				if (!IsConnectedToInternet) {
					AppDelegate.RadAlertConfirm ("There seems to be a problem with your internet connection!  Please fix it and try again.", alertStyle: NSAlertStyle.Critical);
					return;
				}
				
				// With nothing selected yet, index 0 is used; that is the '-' tab when it exists,
				// so a new tab is made.
				int index = _SearchTabViewSelected != null ? SearchTabView.IndexOf (_SearchTabViewSelected) : 0;
				var viewModelItem = _SearchControllers.ElementAtOrDefault (index);
				bool isNewSearchTab = viewModelItem == null || !(viewModelItem is SearchController);
				
				SearchController tabController = default(SearchController);
				string searchFor = MainSearchField.StringValue;
				// Tab labels hold at most 10 characters; example: "relaxing piano" becomes
				// "relaxing p...".
				if (searchFor.Length > 10) {
					searchFor = searchFor.Substring (0, 10) + "...";
				}
				
				// Blank, start, upgrade and account tabs are not SearchControllers, so a search
				// from them opens a new tab.
				if (isNewSearchTab) {
					// Count − 1 puts the tab before '+'; the controller goes into the list first,
					// so CollectionChanged wires its events before the tab is shown.
					var newTabIndex = SearchTabView.Count - 1;
					tabController = new SearchController ();
					_SearchControllers.Insert (newTabIndex, tabController);
					_SearchTabViewSelected = new NSTabViewItem {
						Label = searchFor,
						View = tabController.View,
					};
					SearchTabView.Insert (_SearchTabViewSelected, newTabIndex);
					SearchTabView.Select (_SearchTabViewSelected);
				} else {
					// The existing tab is relabelled before the unchanged-query check, so a
					// repeated query only updates the label.
					_SearchTabViewSelected.Label = searchFor;
					
					var selectedTabController = viewModelItem as SearchController;
					if (selectedTabController == null) {
						return;
					}
					
					// The same text in the same tab does not search again.
					if (selectedTabController.SearchFor == MainSearchField.StringValue) {
						return;
					}
					
					tabController = selectedTabController;
				}
				
				if (tabController != null) {
					tabController.SearchYouTube (MainSearchField.StringValue);
				}
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}
	
		/// <summary>
		/// Handles tab changes: '-' closes the current search tab, '+' opens a new empty search
		/// tab, and any other tab becomes current. The handler then broadcasts whether that tab has
		/// selected songs.
		/// </summary>
		protected void SearchTabView_DidSelect (object sender, NSTabViewItemEventArgs e)
		{
			try {
				if (e.Item == null) {
					return;
				}
				
				SearchController tabController = default(SearchController);
				// The start page and upgrade tab cannot be closed this way; the selection simply
				// moves to the next tab.
				if (e.Item.Label == "-") {
					string[] exclude = new string[] { "Start Page", "Shift Pro" };
					if (_SearchTabViewSelected == null || exclude.Contains (_SearchTabViewSelected.Label)) {
						SearchTabView.SelectNext (SearchTabView);
						return;
					}

					// The controller is found by tab index, then removed from both lists at that
					// index and disposed. Example: tabs '-', 'Start Page', 'piano', '+' with
					// 'piano' current removes index 2 and selects 'Start Page' at 1.
					int currentTabIndex = SearchTabView.IndexOf (_SearchTabViewSelected);
					var controllerToRemove = _SearchControllers.ElementAtOrDefault (currentTabIndex);
					if (controllerToRemove == null) {
						return;
					}
					
					int indexToRemove = _SearchControllers.IndexOf (controllerToRemove);
					var tabViewItem = SearchTabView.Item (indexToRemove);
					SearchTabView.Remove (tabViewItem);
					_SearchControllers.Remove (controllerToRemove);
					
					controllerToRemove.Dispose ();
					controllerToRemove = null;
					
					// The tab to the left of the closed one is selected; this Select raises
					// DidSelect again, which records it as current.
					tabViewItem = SearchTabView.Item (currentTabIndex - 1);
					SearchTabView.Select (tabViewItem);
					_SearchTabViewSelected = tabViewItem;
				} else if (e.Item.Label == "+") {
					// The '+' tab opens an empty "Search..." tab.
					tabController = new SearchController ();
					var tabViewitemPlusNew = new NSTabViewItem {
						Label = "Search...",
						View = tabController.View,
					};
					_SearchTabViewSelected = tabViewitemPlusNew;
					
					// Example: '-', 'Start Page', '+' gives index 2; after the insert '+' moves to
					// 3 and SelectPrevious lands on the new tab.
					int futureTabIndex = SearchTabView.Count - 1;
					SearchTabView.Insert (tabViewitemPlusNew, futureTabIndex);
					_SearchControllers.Insert (futureTabIndex, tabController);
					// The tab view is told to move one tab back, off '+' onto the new tab.
					SearchTabView.SelectPrevious (SearchTabView);
				} else {
					// Any other tab just becomes current.
					_SearchTabViewSelected = e.Item;
				}
				
				// Recomputed for every case, so subscribers always get the new tab's selection
				// state.
				tabController = GetSelectedSearchController ();
				bool hasSelection = false;
				if (tabController != null) {
					hasSelection = tabController.HasSelection;
				}
				
				Mediator.Instance.NotifySubscribers (Wellevia.Shared.Enums.MediatorMessageTypes.SearchSongsSelected, hasSelection);
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Controller of the current tab when it is a search tab, otherwise null.
		/// </summary>
		private SearchController GetSelectedSearchController ()
		{
			if (_SearchTabViewSelected == null) {
				return null;
			}
			var selectedTabViewIndex = SearchTabView.IndexOf (_SearchTabViewSelected);
			var selectedTabController = _SearchControllers.ElementAtOrDefault (selectedTabViewIndex) as SearchController;
			return selectedTabController;
		}

		/// <summary>
		/// Wires play, pause, tooltip, download and share events on search controllers as they
		/// enter _SearchControllers and unwires them as they leave, so a removed and disposed tab
		/// stops calling back here.
		/// </summary>
		protected void SearchControllers_CollectionChanged (object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null && e.NewItems.Count != 0) {
				foreach (NSViewController viewController in e.NewItems) {
					if (viewController is SearchController) {
						var tabController = viewController as SearchController;
						tabController.SongPlay_Clicked += SongPlay_Clicked;
						tabController.SongPause_Clicked += SongPause_Clicked;
						tabController.ShowToolTip += SongsTable_ShowToolTip;
						tabController.DownloadClicked += SearchController_DownloadClicked;
						tabController.FacebookShareClicked += SearchController_FacebookShareClicked;
					}
				}
			}
	
			// Removal is handled separately, so one replace event both unhooks the old controller
			// and hooks the new one.
			if (e.OldItems != null && e.OldItems.Count != 0) {
				foreach (NSViewController viewController in e.OldItems) {
					if (viewController is SearchController) {
						var tabController = viewController as SearchController;
						tabController.SongPlay_Clicked -= SongPlay_Clicked;
						tabController.SongPause_Clicked -= SongPause_Clicked;
						tabController.ShowToolTip -= SongsTable_ShowToolTip;
						tabController.DownloadClicked -= SearchController_DownloadClicked;
						tabController.FacebookShareClicked -= SearchController_FacebookShareClicked;
					}
				}
			}
		}

		/// <summary>
		/// A download from a search tab goes to the selected playlist, because no playlist is
		/// passed.
		/// </summary>
		protected void SearchController_DownloadClicked (object sender, DownloadEventArgs e)
		{
			Download (e.Songs);
		}

		/// <summary>
		/// true is passed as isFound for shares that come from a search tab.
		/// </summary>
		protected void SearchController_FacebookShareClicked (object sender, SongEventArgs e)
		{
			ShareOnFacebook (e.Song, true);
		}

		/// <summary>
		/// Builds one playlist per direct subfolder of the library path on a worker thread, then
		/// adds them on completion and selects the first; with no folders a default playlist is
		/// created instead.
		/// </summary>
		public void LoadPlaylists ()
		{
			var playlists = new List<PlaylistViewModel> ();
			var bg = new BackgroundWorker ();
			bg.DoWork += delegate(object sender, DoWorkEventArgs args) {
				using (new NSAutoreleasePool ()) {
					try {
						var directory = AppDelegate.CurrentUserSettings.WelleviaLibraryPath;
						if (System.IO.Directory.Exists (directory)) {
							// Only the first level of folders is read; files at the top of the
							// library are ignored.
							var dirs = System.IO.Directory.EnumerateDirectories (directory);
							foreach (string dir in dirs) {
								// The folder name after the last "/" becomes the playlist name;
								// example: "Music/Chill" gives "Chill".
								var dirName = dir.Substring (dir.LastIndexOf ("/") + 1);
								playlists.Add (new PlaylistViewModel (dirName));
							}
						}
						// The iTunes check runs here too so SyncToiTunes usually starts with a
						// known answer.
						iTunesInstalled = RegistryHelper.IsiTunesInstalled ();
					} catch (Exception ex) {
						ErrorHandling.LogError (ex);
					}
				}
			};
			bg.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs args) {
				// CreatePlaylist makes "Default" (or the next free name) with its folder, without
				// entering name editing.
				if (playlists.Count == 0) {
					CreatePlaylist (false, false);
				}
				playlists.ForEach (p => AddPlaylist (p));
				// Index 0 in arranged order becomes selected, which raises the playlist's
				// selection and fills the grid.
				PlaylistsArrayController.SelectionIndex = 0;
			};
			bg.RunWorkerAsync ();
		}

		protected void PlaylistNewButton_Activated (object sender, EventArgs e)
		{
			try {
				CreatePlaylist ();
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Stores the button state and, when shuffle turns on, switches the repeat button off too;
		/// its setting was already cleared by the setter.
		/// </summary>
		protected void PlaylistShuffleButton_Activated (object sender, EventArgs e)
		{
			// The setter turns repeat off when shuffle turns on.
			PlaylistShuffle = PlaylistShuffleButton.State == NSCellStateValue.On;
			
			if (PlaylistShuffle) {
				PlaylistRepeatButton.State = NSCellStateValue.Off;
			}

			Mediator.Instance.NotifySubscribers (Wellevia.Shared.Enums.MediatorMessageTypes.PlaylistShuffleToggled, PlaylistShuffleButton.State);
			Mediator.Instance.NotifySubscribers (Wellevia.Shared.Enums.MediatorMessageTypes.PlaylistRepeatToggled, PlaylistRepeatButton.State);
		}

		protected void PlaylistRepeatButton_Activated (object sender, EventArgs e)
		{
			PlaylistRepeat = PlaylistRepeatButton.State == NSCellStateValue.On;

			if (PlaylistRepeat) {
				PlaylistShuffleButton.State = NSCellStateValue.Off;
			}

			Mediator.Instance.NotifySubscribers (Wellevia.Shared.Enums.MediatorMessageTypes.PlaylistShuffleToggled, PlaylistShuffleButton.State);
			Mediator.Instance.NotifySubscribers (Wellevia.Shared.Enums.MediatorMessageTypes.PlaylistRepeatToggled, PlaylistRepeatButton.State);
		}

		/// <summary>
		/// Stores auto-sync, swaps both sync icons to the gold or plain set, broadcasts the state,
		/// then refreshes every song's iTunes button image on a worker thread.
		/// </summary>
		protected void PlaylistiTunesAutoSyncButton_Activated (object sender, EventArgs e)
		{
			iTunesAutoSync = PlaylistiTunesAutoSyncButton.State == NSCellStateValue.On;
			StatusBarSyncImageView.Image = new NSImage (iTunesAutoSync ? ImageHelper.iTunes_Sync_Gold_16x16 : ImageHelper.iTunes_Sync_16x16);
			PlaylistiTunesAutoSyncButton.Image = new NSImage (iTunesAutoSync ? ImageHelper.iTunes_Sync_Gold_24x24 : ImageHelper.iTunes_Sync_24x24);

			Mediator.Instance.NotifySubscribers (Wellevia.Shared.Enums.MediatorMessageTypes.PlaylistAutosyncToggled, PlaylistiTunesAutoSyncButton.State);

			// Playlists with a null song list are skipped.
			var bg = new BackgroundWorker ();
			bg.DoWork += delegate(object s, DoWorkEventArgs args) {
				using (new NSAutoreleasePool ()) {
					try {
						if (Playlists == null) {
							return;
						}

						var songs = Playlists.Where(p => p.Songs != null).SelectMany(p => p.Songs).ToList();
						songs.ForEach(song => song.SetiTunesButtonImage(false));
					} catch (Exception ex) {
						ErrorHandling.LogError (ex);
					}
				}
			};
			bg.RunWorkerAsync ();
		}

		/// <summary>
		/// Opens the upgrade tab or selects it when it already exists.
		/// </summary>
		protected void ShiftProButton_Activated (object sender, EventArgs e)
		{
			try {
				AddUpgradeTab ();
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Collapses the playlist pane to _PlaylistMinHeight or restores it to the saved height.
		/// Example: a 220 pane is saved and shrunk to 40; the next press restores 220. The width
		/// comes from the saved settings.
		/// </summary>
		protected void PlaylistToggleButton_Activated (object sender, EventArgs e)
		{
			try {
				float playlistMinHeight = _PlaylistMinHeight;
				// Expanding uses the height saved at the last collapse.
				if (_IsPlaylistCollapsed) {
					playlistMinHeight = _PlaylistHeight;
				} else {
					_PlaylistHeight = MainSplitView.Subviews[2].Frame.Height;
				}
				// Shows the up arrow when the pane is about to be collapsed.
				PlaylistToggleButtonImageView.Image = new NSImage (playlistMinHeight == _PlaylistMinHeight ? ImageHelper.Up_32x32 : ImageHelper.Down_32x32);
				MainSplitView.Subviews [2].SetFrameSize (new SizeF (AppDelegate.CurrentUserSettings.MainSplitView_Frame3_Width, playlistMinHeight));
				_IsPlaylistCollapsed = !_IsPlaylistCollapsed;
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Deleting from a playlist's own control asks for confirmation in RemovePlaylist.
		/// </summary>
		private void Playlist_Deleting (object sender, EventArgs e)
		{
			RemovePlaylist (sender as PlaylistViewModel);
		}

		/// <summary>
		/// Sender is the playlist being selected, or something else on deselect. The grid is
		/// emptied when a playlist is given or nothing is selected any more, then filled with the
		/// given playlist's songs.
		/// </summary>
		private void Playlist_Selected (object sender, EventArgs e)
		{
			var selectedPlaylist = sender as PlaylistViewModel;
			var selectedPlaylistSongs = SongsArrayController.ArrangedObjects ().Cast<SongViewModel> ().ToList ();
			// Example: moving from playlist A to B clears A's rows and adds B's; an event with no
			// playlist while a playlist is still selected keeps the grid as it is.
			bool removeExistingSongs = selectedPlaylist != null || PlaylistSelected == null || !PlaylistSelected.IsSelected;
			if (removeExistingSongs) {
				PlaylistTabViewItem.Label = "Select Playlist";
				PlaylistInfo.StringValue = string.Empty;
				foreach (var song in selectedPlaylistSongs) {
					SongsArrayController.RemoveObject (song);
				}
			}
			
			// Songs are added in the playlist's own order, so grid rows match Songs indexes.
			if (selectedPlaylist != null) {
				PlaylistTabViewItem.Label = selectedPlaylist.Name;
				if (selectedPlaylist.Songs != null) {
					selectedPlaylist.Songs.ForEach (s => SongsArrayController.AddObject (s));
				}
			}
		
			SetPlaylistInfo ();
			Mediator.Instance.NotifySubscribers (Wellevia.Shared.Enums.MediatorMessageTypes.PlaylistSelected, PlaylistSelected != null);
		}

		/// <summary>
		/// Shows a count and total time for the grid; example: 3 songs of 3:30, 4:00 and 2:40 read
		/// "3 songs with 10.2 minutes play time", and one song reads "1 song".
		/// </summary>
		private void SetPlaylistInfo ()
		{
			if (PlaylistSelected == null) {
				PlaylistInfo.StringValue = string.Empty;
				return;
			}

			var songs = Songs.ToList();
			string count = songs.Count ().ToString ();
			string duration = "0";
			
			// Aggregate throws on an empty sequence, so an empty grid keeps duration "0".
			if (Songs.Any ()) {
				var timespan = songs.Select (song => song.Duration).Aggregate ((t1, t2) => t1 + t2);
				duration = string.Format ("{0:0.0}", timespan.TotalMinutes);
			}
			
			PlaylistInfo.StringValue = count + " song" + (count == "1" ? string.Empty : "s") + " with " + duration + " minutes play time";
		}

		/// <summary>
		/// A retry goes back to the playlist that raised it, with isRetry set so the existing items
		/// are reused.
		/// </summary>
		private void Playlist_DownloadRetry (object sender, DownloadEventArgs e)
		{
			Download (e.Songs, sender as PlaylistViewModel, true);
		}

		private void Playlist_DownloadCanceled (object sender, SongEventArgs e)
		{
		}

		/// <summary>
		/// Stops playback when the deleted song is the current one, then removes its grid row and
		/// refreshes the summary.
		/// </summary>
		private void Playlist_SongDeleted_Clicked (object sender, SongEventArgs e)
		{
			try {
				if (e.Song == _Song2Play) {
					Song2Play = null;
				}
				
				// The row is removed only if present, since the deleting playlist may not be the
				// one shown.
				var hasSongInGrid = SongsArrayController.ArrangedObjects ().Cast<SongViewModel> ().Any (x => x == e.Song);
				if (hasSongInGrid) {
					SongsArrayController.RemoveObject (e.Song);
				}

				SetPlaylistInfo ();
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}
		
		/// <summary>
		/// Re-enables matching items elsewhere, refreshes the previous and next buttons, and syncs
		/// the new song to iTunes when auto-sync is on.
		/// </summary>
		private void Playlist_DownloadCompleted (object sender, SongEventArgs e)
		{
			SongCanceledOrDownloaded (e.Song);
			NextSongButton.Enabled = GetNextSongIsEnabled ();
			PreviousSongButton.Enabled = GetPreviousSongIsEnabled ();

			SetPlaylistInfo ();

			// Reads the setting directly rather than the iTunesAutoSync property.
			if (AppDelegate.CurrentUserSettings.iTunesAutoSync) {
				SyncToiTunesAddSongs (sender as PlaylistViewModel, new[] {
					e.Song
				});
			}
		}

		/// <summary>
		/// The sending playlist's name groups these songs in the iTunes sync queue.
		/// </summary>
		private void Playlist_SyncToiTunesInitiated (object sender, SongsEventArgs e)
		{
			SyncToiTunesAddSongs (sender as PlaylistViewModel, e.Songs);
		}

		/// <summary>
		/// A playlist asks to be exported; non-playlist senders are ignored.
		/// </summary>
		protected void Playlist_Exporting (object sender, EventArgs e)
		{
			var playlist = sender as PlaylistViewModel;
			if (playlist == null) {
				return;
			}
			Export (playlist);
		}

		/// <summary>
		/// Re-enables every copy of the song found by URL in search tabs and playlists, then asks
		/// the server to release a failed download.
		/// </summary>
		private void SongCanceledOrDownloaded (SongViewModel song)
		{
			if (song == null) {
				return;
			}

			// Only the first search result with this URL is re-enabled.
			var searchSong = FindSongInTabWorkspacesByUrl (song.Url);
			if (searchSong != null) {
				searchSong.IsEnabled = true;
			}

			var songs = FindSongsInPlaylistsByUrl (song.Url);
			if (songs != null) {
				songs.ForEach (s => s.IsEnabled = true);
			}
			// DownloadDelete returns at once unless caching failed and a server id exists.
			DownloadDelete (song);
		}

		/// <summary>
		/// Subscribes this controller to 12 events of the playlist and adds it to the array
		/// controller; RemovePlaylist unsubscribes the same 12.
		/// </summary>
		private void AddPlaylist (PlaylistViewModel playlist)
		{
			if (playlist == null) {
				return;
			}
			playlist.SongEdit_Clicked += SongEdit_Clicked;
			playlist.SongPlay_Clicked += SongPlay_Clicked;
			playlist.SongPause_Clicked += SongPause_Clicked;
			playlist.Selected += Playlist_Selected;
			playlist.Deleting += Playlist_Deleting;
			playlist.DropCompleted += SongsTable_DropCompleted;
			playlist.DownloadCompleted += Playlist_DownloadCompleted;
			playlist.DownloadRetry += Playlist_DownloadRetry;
			playlist.SyncToiTunesInitiated += Playlist_SyncToiTunesInitiated;
			playlist.Exporting += Playlist_Exporting;
			playlist.SongDeleted_Clicked += Playlist_SongDeleted_Clicked;
			playlist.Song_FacebookShareClicked += Playlist_SongFacebookShareClicked;
			PlaylistsArrayController.AddObject (playlist);
		}

		/// <summary>
		/// Asks for confirmation, then stops playback if the current song is in the playlist,
		/// unhooks its 12 events, deletes it and removes it from the array controller.
		/// </summary>
		private void RemovePlaylist (PlaylistViewModel playlist)
		{
			bool confirmDelete = true;
			
			try {
				if (playlist == null) {
					return;
				}
				
				string message = "Are you sure you want to delete the (" + (playlist.Name) + ") playlist?" + Environment.NewLine +
				"All the songs in this playlist will also be deleted and this action can NOT be undone!";
				bool? result = AppDelegate.RadAlertConfirm (message, Wellevia.Shared.Enums.RadWindowTypes.Confirm, NSAlertStyle.Critical);

				// Only an explicit true proceeds; false or null returns.
				if (result != confirmDelete || !result.HasValue) {
					return;
				}

				// The index is taken before removal; a playlist not in the list stops here.
				var playlistToDeleteIndex = Playlists.ToList ().IndexOf (playlist);
				if (playlistToDeleteIndex < 0) {
					return;
				}

				// Playback stops before the files are deleted.
				if (playlist.Songs != null && playlist.Songs.Contains (_Song2Play)) {
					Song2Play = null;
				}

				playlist.SongEdit_Clicked -= SongEdit_Clicked;
				playlist.SongPlay_Clicked -= SongPlay_Clicked;
				playlist.SongPause_Clicked -= SongPause_Clicked;
				playlist.Selected -= Playlist_Selected;
				playlist.Deleting -= Playlist_Deleting;
				playlist.DropCompleted -= SongsTable_DropCompleted;
				playlist.DownloadCompleted -= Playlist_DownloadCompleted;
				playlist.DownloadRetry -= Playlist_DownloadRetry;
				playlist.SyncToiTunesInitiated -= Playlist_SyncToiTunesInitiated;
				playlist.Exporting -= Playlist_Exporting;
				playlist.SongDeleted_Clicked -= Playlist_SongDeleted_Clicked;
				playlist.Song_FacebookShareClicked -= Playlist_SongFacebookShareClicked;
				// Unhooked before Delete so no event from the deletion reaches this controller.
				playlist.Delete ();

				PlaylistsArrayController.RemoveObject (playlist);
				playlist = null;
				playlist = Playlists.ElementAtOrDefault (playlistToDeleteIndex - 1);
				if (playlist == null) {
					playlist = Playlists.FirstOrDefault ();
				}
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Creates a new playlist and its folder, subject to the trial limit. Called with
		/// fromSelection, it is named after the current search and the tab's selected songs are
		/// downloaded into it; startEdit opens the name for editing.
		/// </summary>
		public void CreatePlaylist (bool fromSelection = false, bool startEdit = true)
		{
			bool isValidated = ValidateTrialMaxPlaylists ();
			if (!isValidated) {
				return;
			}

			SearchController searchController = null;
			// Computed here and recomputed in both branches below.
			string name = GetNewPlaylistName ();
			// Needs a search tab with a selection, otherwise nothing is created.
			if (fromSelection) {
				searchController = GetSelectedSearchController ();
				if(searchController == null || !searchController.HasSelection){
					return;
				}
				name = GetNewPlaylistName (searchController.SearchFor);
			} else {
				name = GetNewPlaylistName ();
			}
			
			if (Playlists.Any (p => p.Name == name)) {
				var alert = new NSAlert {
					MessageText = "A playlist with this name already exists!",
					AlertStyle = NSAlertStyle.Warning,
				};
				alert.AddButton ("OK");
				alert.RunModal ();
				return;
			}
			
			// Focus moves to the playlist grid and any other name edit is closed, so only the new
			// playlist is in edit mode.
			PlaylistsCollectionView.BecomeFirstResponder ();
			Playlists.ForEach (playlist => playlist.EditName = false);
			
			// The folder is created before the playlist is added, so handlers set off by adding it
			// find the directory.
			var vm = new PlaylistViewModel (name);
			vm.CreateDirectory ();
			vm.EditName = startEdit;
			AddPlaylist (vm);
		
			// Runs after AddPlaylist; SelectsInsertedObjects has made the new playlist selected by
			// then.
			if (fromSelection) {
				searchController.DownloadSelected ();
			}
		}

		/// <summary>
		/// Queues songs for download into a playlist, the selected one when none is given. The
		/// worker registers the download with the server for unpaid users; the completion handler
		/// clones each song into the playlist and hands the copies to _SongsProcessor.
		/// </summary>
		public void Download (IEnumerable<SongViewModel> songList, PlaylistViewModel playList = null, bool isRetry = false)
		{
			if (songList == null || songList.Count () == 0) {
				return;
			}
			
			// Each early exit sets the songs' IsEnabled back to true so a search tab can offer
			// them again.
			if (!IsConnectedToInternet) {
				songList.ForEach(p => p.IsEnabled = true);
				AppDelegate.RadAlertConfirm ("There seems to be a problem with your internet connection!  Please fix it and try again.", alertStyle: NSAlertStyle.Critical);
				return;
			}

			// Without a target, at least one playlist must exist and one must be selected.
			if (playList == null) {
				playList = PlaylistSelected;
				if (Playlists == null || Playlists.Count () == 0) {
					songList.ForEach(p => p.IsEnabled = true);
					AppDelegate.RadAlertConfirm ("Please create a playlist!", alertStyle: NSAlertStyle.Critical);
					return;
				}
				
				if (playList == null) {
					songList.ForEach(p => p.IsEnabled = true);
					AppDelegate.RadAlertConfirm ("Select Playlist!", alertStyle: NSAlertStyle.Critical);
					return;
				}
			} 

			// The trial song limit is checked before any server call.
			bool isValidated = ValidateTrialMaxSongsInPlaylist (playList);
			if (!isValidated) {
				return;
			}

			var isConnectedToInternet = false;
			var downloadResult = (string[])null;
			var errors = string.Empty;
			var downloadId = 0;
			var bg = new BackgroundWorker ();
			bg.DoWork += delegate(object sender, DoWorkEventArgs args) {
				using (new NSAutoreleasePool ()) {
					try {
						// The connection is checked again on the worker, since the cached flag can
						// be up to 30 seconds old.
						isConnectedToInternet = Util.CheckForInternetConnection ();
						// Unpaid users register one download per batch using the first song; paid
						// users skip this and downloadId stays 0.
						if (isConnectedToInternet && !AppDelegate.IsCurrentUserPaid) {
							var title = songList.First ().Title;
							var url = songList.First ().Url;
							downloadResult = DataAccessLayer.DownloadAdd (AppDelegate.CurrentUser.UserId, title, url);
							// Expects three strings: error text, download id and the new remaining
							// count, which goes straight to Countdown.
							if (downloadResult != null && downloadResult.Length == 3) {
								errors = downloadResult [0];
								downloadId = Convert.ToInt32 (downloadResult [1]);
								Countdown = Convert.ToInt32 (downloadResult [2]);
							}
						}
					} catch (Exception ex) {
						ErrorHandling.LogError (ex);
					}
				}
			};
			bg.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs args) {
				try {
					// Server errors or a lost connection re-enable the songs and alert without
					// adding anything.
					if (!isConnectedToInternet) {
						songList.ForEach(p => p.IsEnabled = true);
						AppDelegate.RadAlertConfirm ("There seems to be a problem with your internet connection!  Please fix it and try again.", alertStyle: NSAlertStyle.Critical);
						return;
					}

					if (!string.IsNullOrEmpty (errors)) {
						songList.ForEach(p => p.IsEnabled = true);
						AppDelegate.RadAlertConfirm (errors, alertStyle: NSAlertStyle.Critical);
						return;
					}

					var songs = new List<SongViewModel> ();
					foreach (SongViewModel song in songList) {
						// A retry reuses the songs already in the playlist and only resets their
						// progress and failure flags.
						if (isRetry) {
							song.CachingProgress = 0;
							song.HasCachingFailed = false;
							song.IsDownloading = true;
							playList.IsDownloading = true;
							songs.Add (song);
						} else {
							// A song already in the target is skipped with an alert, compared with
							// Equals.
							bool exists = playList.Songs != null ? playList.Songs.Any (s => s.Equals (song)) : false;
							if (exists) {
								song.IsEnabled = true;
								AppDelegate.RadAlertConfirm (song.Title + " has already been added to the [" + playList.Name + "] playlist!");
							} else {
								// The source item is disabled while its copy downloads.
								song.IsEnabled = false;
								
								// An existing copy in any playlist with the same URL becomes the
								// clone source and is marked cached and disabled.
								var existingSongs = FindSongsInPlaylistsByUrl (song.Url);
								SongViewModel existingSong = (existingSongs != null && existingSongs.Count () > 0) ? existingSongs.First () : null;
								
								if (existingSong != null) {
									existingSong.IsCached = true;
									existingSong.IsEnabled = false;
								}
								
								var t = song.GetType ();
								if (t == null) {
									return;
								}
								var copy = new SongViewModel ();
								var properties = t.GetProperties ();
								// Reflector.Clone copies the listed properties from the source to
								// the fresh object; the fields below then reset the per-playlist
								// state.
								Reflector.Clone (properties, existingSong != null ? existingSong : song, copy); //clone the properties
								// Every copy in the batch carries the one server id from the call
								// above.
								copy.DownloadId = downloadId;
								copy.PlayListPath = playList.DirectoryPath;
								copy.IsSelected = false;
								copy.IsPlaying = false;
								copy.IsPlayStarted = false;
								copy.SyncToiTunesLastDate = null;
								// Only fresh downloads take the default audio type; clones of
								// existing copies keep theirs.
								if (existingSong == null) {
									copy.AudioType = (Wellevia.Shared.Enums.AudioFileTypes)AppDelegate.CurrentUserSettings.AudioFileType; //apply default setting
								}

								//add to playlist
								playList.Songs.Insert (0, copy);
								playList.IsDownloading = true;
								songs.Add (copy);
								// New songs go to the top of the playlist, and to the top of the
								// grid only when that playlist is shown, so grid rows still match
								// Songs.
								if (playList == PlaylistSelected) {
									SongsArrayController.Insert (copy, 0);
								}
							}
						}
					}
					// Retries and new copies are queued together; songs skipped as duplicates are
					// not queued.
					if (songs != null && songs.Count > 0) {
						_SongsProcessor.AddSongs (songs);
					}
				} catch (Exception ex) {
					ErrorHandling.LogError (ex);
				}
			};
			bg.RunWorkerAsync ();
		}

		/// <summary>
		/// Lazy query over every playlist's songs matching the URL; it returns null only when
		/// Playlists is null.
		/// </summary>
		private IEnumerable<SongViewModel> FindSongsInPlaylistsByUrl (string url)
		{
			if (Playlists != null) {
				return Playlists.Where (p => p.Songs != null).SelectMany (p => p.Songs).Where (s => s.Url == url);
			}
			return null;
		}

		/// <summary>
		/// First search result with this URL across all search tabs, or null.
		/// </summary>
		public SongViewModel FindSongInTabWorkspacesByUrl (string url)
		{
			return GetSearchControllers ().Where (s => s.SearchSongs != null).SelectMany (s => s.SearchSongs).FirstOrDefault (s => s.Url == url);
		}

		/// <summary>
		/// Releases a failed download on the server, only when caching failed, an id exists and the
		/// app thinks it is online; the server's reply updates Countdown.
		/// </summary>
		private void DownloadDelete (SongViewModel song)
		{
			// Each guard is a condition for the server call; none of them raises an error.
			if (song == null || !song.HasCachingFailed || song.DownloadId <= 0 || !IsConnectedToInternet) {
				return;
			}

			var result = (string[])null;
			var bg = new BackgroundWorker ();
			bg.DoWork += delegate(object sender, DoWorkEventArgs args) {
				using (new NSAutoreleasePool ()) {
					try {
						var internetConnected = Util.CheckForInternetConnection ();
						if (internetConnected) {
							result = DataAccessLayer.DownloadDelete (song.DownloadId, AppDelegate.CurrentUser.UserId);
							// The id is cleared after the call so the same download is not
							// released twice.
							song.DownloadId = 0;
							if (result != null && result.Length >= 2) {
								Countdown = Convert.ToInt32 (result [1]);
							}
						}
					} catch (Exception ex) {
						ErrorHandling.LogError (ex);
					}
				}
			};
			bg.RunWorkerAsync ();
		}

		/// <summary>
		/// Returns name, or "Default" when none is given, with the first free numeric suffix.
		/// Example: with "Default" and "Default 2" taken the loop tries "", " 2", " 3" and returns
		/// "Default 3".
		/// </summary>
		private string GetNewPlaylistName (string name = null)
		{
			if (string.IsNullOrEmpty (name)) {
				name = "Default";
			}
			int i = 1;
			var suffix = string.Empty;
			// The first pass leaves the suffix empty; numbering starts at 2.
			do {
				if (i > 1) {
					suffix = " " + i;
				}
				i++;
			} while (Playlists != null && Playlists.Any (playlist => playlist.Name == name + suffix));

			return name + suffix;
		}

		/// <summary>
		/// Imports chosen mp3 or wav files into the selected playlist, asking first when any of
		/// them already exist there.
		/// </summary>
		public void ImportFiles ()
		{
			bool confirmDeleteDuplicates = true; 
			
			try {
				var playlist = PlaylistSelected;
				if (playlist == null) {
					return;
				}
				
				// Multiple files may be picked; folders cannot.
				var openPanel = new NSOpenPanel {
					AllowedFileTypes = new string[] { "mp3", "wav" },
					ReleasedWhenClosed = true,
					Prompt = "Select Music Files to Import",
					CanChooseDirectories = false,
					CanChooseFiles = true,
					AllowsMultipleSelection = true,
					CanCreateDirectories = true,
				};
				
				// Only a result of 1 (a confirmed selection) continues.
				var result = openPanel.RunModal ();
				if (result != 1) { //1 = selection
					return;
				}
				
				var filepaths = openPanel.Urls.Select (url => url.Path).ToArray ();
				if (filepaths == null || filepaths.Count () == 0) {
					return;
				}
				
				var duplicateSongs = string.Empty;
				var playlistDirectoryPath = playlist.DirectoryPath;
				var importSongs = new List<ImportSongViewModel> ();
				foreach (var filepath in filepaths) {
					if (System.IO.File.Exists (filepath)) {
						var song = SongHelper.CreateSong (filepath);
						var importSong = new ImportSongViewModel (song, playlistDirectoryPath);
						// Duplicates are listed but still imported if the user confirms.
						if (importSong.IsDuplicate) {
							duplicateSongs += (!string.IsNullOrEmpty (duplicateSongs) ? Environment.NewLine : string.Empty) + song.Title;
						}
						importSongs.Add (importSong);
					}
				}

				// Only an explicit true to the prompt continues.
				if (!string.IsNullOrEmpty (duplicateSongs)) {
					var message = "The following songs already exist in the " + (playlist.Name) + " playlist: " + Environment.NewLine + duplicateSongs
						+ Environment.NewLine + Environment.NewLine + "Are you sure you want to add them?";

					bool? result2 = AppDelegate.RadAlertConfirm (message, Wellevia.Shared.Enums.RadWindowTypes.Confirm, NSAlertStyle.Warning);
					if (result2 != confirmDeleteDuplicates || !result2.HasValue) {
						return;
					}
				}

				// The target playlist is passed so a change of selection during import does not
				// redirect it.
				this.ImportSongs (importSongs, playlist);
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Runs each item's Import on a worker thread, then on completion adds the songs to the
		/// playlist and to the grid and refreshes the summary.
		/// </summary>
		public void ImportSongs (List<ImportSongViewModel> importSongs, PlaylistViewModel playlist = null)
		{
			if (importSongs == null) {
				return;
			}
			
			if (playlist == null) {
				playlist = PlaylistSelected;
				if (playlist == null) {
					return;
				}
			}

			var bg = new BackgroundWorker ();
			// An exception stops the remaining imports, but the completion handler still adds
			// every song in the list.
			bg.DoWork += delegate(object sender, DoWorkEventArgs args) {
				using (new NSAutoreleasePool ()) {
					try {
						foreach (ImportSongViewModel importSong in importSongs) {
							importSong.Import ();
						}
					} catch (Exception ex) {
						ErrorHandling.LogError (ex);
					}
				}
			};
			// Songs are appended to the playlist but inserted at the top of the grid.
			bg.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e) {
				try {
					importSongs.ForEach (importSong => {
						playlist.Songs.Add (importSong.Song);
						SongsArrayController.Insert (importSong.Song, 0);
					});
					SetPlaylistInfo ();
				} catch (Exception ex) {
					ErrorHandling.LogError (ex);
				}
			};
			bg.RunWorkerAsync ();
		}

		/// <summary>
		/// Closes the folder import window and imports what it collected into the playlist selected
		/// at that moment.
		/// </summary>
		private void ImportSongsController_Closing (object sender, EventArgs e)
		{
			try {
				var controller = sender as ImportSongsController;
				if (controller == null) {
					return;
				}

				//need to copy list as only one import controller used
				var importSongs = controller.ImportSongs.ToList ();
				
				// The handler is removed before closing and disposing, so no further Closing
				// reaches this method.
				controller.Closing -= ImportSongsController_Closing;
				controller.Close ();
				controller.Dispose ();
				controller = null;

				// Runs on the copied list, after the controller is gone.
				this.ImportSongs (importSongs);
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}
	
		/// <summary>
		/// Picks a folder and opens ImportSongsController as a child window over the main window;
		/// the import itself happens when that window closes.
		/// </summary>
		public void ImportFolder ()
		{
			try {
				var playlist = PlaylistSelected;
				if (playlist == null) {
					return;
				}
				
				var openPanel = new NSOpenPanel {
					AllowedFileTypes = new string[] { "mp3", "wav" },
					ReleasedWhenClosed = true,
					Prompt = "Select Music Folder to Import",
					CanChooseDirectories = true,
					CanChooseFiles = false,
					AllowsMultipleSelection = false,
					CanCreateDirectories = true,
				};
				
				var result = openPanel.RunModal ();
				if (result != 1) { //1 = selection
					return;
				}
				
				var rawDirectoryPath = openPanel.DirectoryUrl.Path;
				// The controller gets the picked folder and the playlist's folder.
				var importSongsController = new ImportSongsController (rawDirectoryPath, playlist.DirectoryPath);
				importSongsController.Closing += ImportSongsController_Closing;
				View.Window.AddChildWindow (importSongsController.Window, NSWindowOrderingMode.Above);
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Copies a playlist's folder or chosen songs to a picked directory on a worker thread,
		/// then reports success or failure.
		/// </summary>
		public void Export (PlaylistViewModel playlist = null, IEnumerable<SongViewModel> songs = null)
		{
			try {
				if (playlist == null) {
					playlist = PlaylistSelected;
					if (playlist == null) {
						return;
					}
				}
				
				var openPanel = new NSOpenPanel {
					ReleasedWhenClosed = true,
					Prompt = "Select Export Location",
					CanChooseDirectories = true,
					CanChooseFiles = false,
				};
				
				var result = openPanel.RunModal ();
				if (result != 1) { //1 = selection
					return;
				}
				
				// Read before the worker starts.
				var exportDirectory = openPanel.Url.Path;
				bool isError = false;
				var bg = new BackgroundWorker ();
				bg.DoWork += delegate(object sender, DoWorkEventArgs args) {
					using (new NSAutoreleasePool ()) {
						try {
							if (!System.IO.Directory.Exists (exportDirectory)) {
								Throw.ArgumentException ("Directory Path (" + exportDirectory + ") doesn't exist!", () => exportDirectory);
							}
							
							// Whole playlist: a new folder named after the playlist, with a number
							// added until it is free; example: "Chill" taken gives "Chill1", then
							// "Chill2".
							if (songs == null) {
								var exportPath = System.IO.Path.Combine (exportDirectory, playlist.Name);
								int i = 1;
								// Every file in the playlist's folder is copied, overwriting files
								// of the same name.
								while (System.IO.Directory.Exists (exportPath)) {
									exportPath = System.IO.Path.Combine (exportDirectory, playlist.Name) + i.ToString ();
									i++;
								}
								
								System.IO.Directory.CreateDirectory (exportPath);
								var dirInfo = new System.IO.DirectoryInfo (playlist.DirectoryPath);
								var fileInfos = dirInfo.GetFiles ();
								foreach (System.IO.FileInfo fileInfoToCopy in fileInfos) {
									var fileName = System.IO.Path.Combine (exportPath, fileInfoToCopy.Name);
									fileInfoToCopy.CopyTo (fileName, true);
								}
							} else {
								// Chosen songs are copied from their OriginalPath straight into
								// the picked folder, overwriting files of the same name.
								foreach (SongViewModel song in songs) {
									var fileInfoToCopy = new System.IO.FileInfo (song.OriginalPath);
									var fileName = System.IO.Path.Combine (exportDirectory, fileInfoToCopy.Name);
									fileInfoToCopy.CopyTo (fileName, true);
								}
							}

							
						} catch (Exception ex) {
							isError = true;
							ErrorHandling.LogError (ex);
						}
					}
				};
				// Any exception on the worker sets isError, which selects the failure message.
				bg.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs args) {
					var message = string.Empty;
					if (isError) {
						message = "An error occurred during your export - please try again.";
					} else {
						message = "Your export has successfully completed!";
					}
					AppDelegate.RadAlertConfirm (message);
				};
				bg.RunWorkerAsync();
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Shows SongDuplicatesController over all playlists in the shared panel, centred at
		/// 500×420 and closable.
		/// </summary>
		public void DisplayDuplicates ()
		{
			try {
				var songDuplicates = new SongDuplicatesController (Playlists);
				songDuplicates.Closing += SongDuplicatesController_Closing;
				_GenericPanelController = songDuplicates;
				
				GenericPanel.StyleMask = NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Utility | NSWindowStyle.Hud;
				GenericPanel.Title = "Duplicate Songs Cleanup";

				var width = 500;
				var height = 420;
				var x = AppDelegate.MainWindowController.Window.Frame.X + ((AppDelegate.MainWindowController.Window.Frame.Width / 2) - (width / 2));
				var y = AppDelegate.MainWindowController.Window.Frame.Y + ((AppDelegate.MainWindowController.Window.Frame.Height / 2) - (height / 2));
				
				GenericPanel.SetFrame (new RectangleF (x, y, width, height), true);
				GenericPanel.ContentView = songDuplicates.View;
				GenericPanel.IsVisible = true;
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}
	
		/// <summary>
		/// Hides the panel, detaches the controller's view and disposes the controller through
		/// GenericPanel_WillClose.
		/// </summary>
		protected void SongDuplicatesController_Closing (object sender, EventArgs e)
		{
			try {
				GenericPanel.IsVisible = false;
				// An empty view replaces the content so the panel no longer holds the view of the
				// controller being disposed.
				GenericPanel.ContentView = new NSView ();
				GenericPanel_WillClose (null, EventArgs.Empty);
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Shows ProgramUpdatesController in the shared panel at 510×370; the style has no close
		/// button, so only the controller's Closing ends it.
		/// </summary>
		public void DoProgramUpdates()
		{
			try {
				var programUpdatesController = new ProgramUpdatesController ();
				programUpdatesController.Closing += ProgramUpdatesController_Closing;
				_GenericPanelController = programUpdatesController;

				var width = 510;
				var height = 370;
				var x = AppDelegate.MainWindowController.Window.Frame.X + ((AppDelegate.MainWindowController.Window.Frame.Width / 2) - (width / 2));
				var y = AppDelegate.MainWindowController.Window.Frame.Y + ((AppDelegate.MainWindowController.Window.Frame.Height / 2) - (height / 2));

				GenericPanel.SetFrame (new RectangleF (x, y, width, height), true);
				GenericPanel.ContentView = programUpdatesController.View;
				// Set after the content is placed.
				GenericPanel.StyleMask = NSWindowStyle.Titled | NSWindowStyle.Utility | NSWindowStyle.Hud;
				GenericPanel.Title = "Configuring Wellevia...";
				GenericPanel.IsVisible = true;
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}
	
		/// <summary>
		/// Same shutdown path as the duplicates panel.
		/// </summary>
		protected void ProgramUpdatesController_Closing (object sender, EventArgs e)
		{
			try {
				GenericPanel.IsVisible = false;
				GenericPanel.ContentView = new NSView ();
				GenericPanel_WillClose (null, EventArgs.Empty);
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Unhooks and disposes whichever controller the shared panel hosts, according to its type,
		/// then clears the field; a second call finds null and returns.
		/// </summary>
		protected void GenericPanel_WillClose (object sender, EventArgs e)
		{
			try {
				if (_GenericPanelController == null) {
					return;
				}
				
				// Each type has its own handler to remove before Dispose.
				if (_GenericPanelController is SongDuplicatesController) {
					var songDupes = (SongDuplicatesController)_GenericPanelController;
					songDupes.Closing -= SongDuplicatesController_Closing;
					songDupes.Dispose ();
					songDupes = null;
				} else if (_GenericPanelController is LoginFacebookController) {
					var loginFacebook = (LoginFacebookController)_GenericPanelController;
					loginFacebook.LoginCompleted -= LoginFacebookController_LoginCompleted;
					loginFacebook.Dispose ();
					loginFacebook = null;
				} else if (_GenericPanelController is ProgramUpdatesController) {
					var programUpdates = (ProgramUpdatesController)_GenericPanelController;
					programUpdates.Closing -= ProgramUpdatesController_Closing;
					programUpdates.Dispose ();
					programUpdates = null;
				}
				// Other controller types are only dropped from the field.
				_GenericPanelController = null;
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Prints the songs grid.
		/// </summary>
		public void Print ()
		{
			SongsTable.Print (this);
		}
	
		/// <summary>
		/// Deletes the selected playlist after confirmation, stopping playback first if it holds
		/// the current song.
		/// </summary>
		public void DeleteSelectedPlaylist ()
		{
			bool confirmDelete = true;
			
			var selectedPlaylist = PlaylistSelected;
			if (selectedPlaylist == null) {
				return;
			}
			
			string message = "Are you sure you want to delete the (" + (PlaylistSelected.Name) + ") playlist?" + Environment.NewLine +
				"All the songs in this playlist will also be deleted and this action can NOT be undone!";
			bool? result = AppDelegate.RadAlertConfirm (message, Wellevia.Shared.Enums.RadWindowTypes.Confirm, NSAlertStyle.Warning);
			if (result != confirmDelete || !result.HasValue) {
				return;
			}

			// A playlist not in the list stops here.
			var playlistToDeleteIndex = Playlists.ToList ().IndexOf (selectedPlaylist);
			if (playlistToDeleteIndex < 0) {
				return;
			}
			
			if (selectedPlaylist.Songs != null && selectedPlaylist.Songs.Contains (_Song2Play)) {
				Song2Play = null;
			}
			
			PlaylistsArrayController.RemoveObject (selectedPlaylist);
			selectedPlaylist.Delete ();
		}

		/// <summary>
		/// Example: 95 + 10 clamps to 100 and 3 − 10 clamps to 0; the value is applied to the movie
		/// and buttons at once.
		/// </summary>
		public void AdjustVolume (double increment)
		{
			double volume = VolumeSlider.DoubleValue + increment;
			if (volume < 0) {
				volume = 0;
			} else if (volume > 100) {
				volume = 100;
			}
			VolumeSlider.DoubleValue = volume;
			VolumeSlider_Activated (VolumeSlider, EventArgs.Empty);
		}
		
		/// <summary>
		/// Flips the button and runs its click handler so the settings and broadcasts match a real
		/// click.
		/// </summary>
		public void PlaylistShuffleToggle ()
		{
			PlaylistShuffleButton.State = PlaylistShuffleButton.State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
			PlaylistShuffleButton_Activated (PlaylistShuffleButton, EventArgs.Empty);
		}

		public void PlaylistRepeatToggle ()
		{
			PlaylistRepeatButton.State = PlaylistRepeatButton.State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
			PlaylistRepeatButton_Activated (PlaylistRepeatButton, EventArgs.Empty);
		}

		public void PlaylistAutosyncToggle ()
		{
			PlaylistiTunesAutoSyncButton.State = PlaylistiTunesAutoSyncButton.State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
			PlaylistiTunesAutoSyncButton_Activated (PlaylistiTunesAutoSyncButton, EventArgs.Empty);
		}

		/// <summary>
		/// Opens the single profile tab: an existing one is selected by its index; otherwise a new
		/// tab goes in before '+' in both lists.
		/// </summary>
		public void UpdateProfile()
		{
			var profile = _SearchControllers.FirstOrDefault (c => c is ProfileDetailsController) as ProfileDetailsController;
			NSTabViewItem tabItem = null;
			int index = 0;
			// The index in _SearchControllers is also the tab index.
			if (profile != null) {
				index = _SearchControllers.IndexOf (profile);
				tabItem = SearchTabView.Items.ElementAtOrDefault (index);
				SearchTabView.Select (tabItem);
				return;
			}
			
			// Inserted into the tab view before the controller list; both inserts use the same
			// index.
			profile = new ProfileDetailsController ();
			tabItem = new NSTabViewItem {
				Label = "Profile Details",
				View = profile.View,
			};
			// Marked current before it is selected.
			_SearchTabViewSelected = tabItem;
			index = SearchTabView.Count - 1;
			SearchTabView.Insert (tabItem, index);
			_SearchControllers.Insert (index, profile);
			SearchTabView.Select (tabItem);
		}

		public void UpdatePassword()
		{
			var change = _SearchControllers.FirstOrDefault (c => c is ChangePasswordController) as ChangePasswordController;
			NSTabViewItem tabItem = null;
			int index = 0;
			if (change != null) {
				index = _SearchControllers.IndexOf (change);
				tabItem = SearchTabView.Items.ElementAtOrDefault (index);
				SearchTabView.Select (tabItem);
				return;
			}
			
			change = new ChangePasswordController ();
			tabItem = new NSTabViewItem {
				Label = "Change Password",
				View = change.View,
			};
			_SearchTabViewSelected = tabItem;
			index = SearchTabView.Count - 1;
			SearchTabView.Insert (tabItem, index);
			_SearchControllers.Insert (index, change);
			SearchTabView.Select (tabItem);
		}

		public void UpdatePaymentInformation()
		{
			var details = _SearchControllers.FirstOrDefault (c => c is UpdatePaymentDetailsController) as UpdatePaymentDetailsController;
			NSTabViewItem tabItem = null;
			int index = 0;
			if (details != null) {
				index = _SearchControllers.IndexOf (details);
				tabItem = SearchTabView.Items.ElementAtOrDefault (index);
				SearchTabView.Select (tabItem);
				return;
			}
			
			details = new UpdatePaymentDetailsController ();
			tabItem = new NSTabViewItem {
				Label = "Payment Information",
				View = details.View,
			};
			_SearchTabViewSelected = tabItem;
			index = SearchTabView.Count - 1;
			SearchTabView.Insert (tabItem, index);
			_SearchControllers.Insert (index, details);
			SearchTabView.Select (tabItem);
		}
		
		/// <summary>
		/// Broadcasts whether the grid has selected rows.
		/// </summary>
		protected void SongsTable_SelectionChanged (object sender, SongEventArgs e)
		{
			try {
				bool hasSelection = HasSelection;
				Mediator.Instance.NotifySubscribers (Wellevia.Shared.Enums.MediatorMessageTypes.PlaylistSongsSelected, hasSelection);
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Prepares the context menu: "Pause" only for a playing song, Edit with a selection or a
		/// right-clicked row, and the other items only with a selection.
		/// </summary>
		protected void menuDelegate_Opening (object sender, EventArgs e)
		{
			try {
				// A click below the rows gives row −1, which returns null and leaves the title
				// "Play".
				var song = Songs.ElementAtOrDefault (SongsTable.ClickedRow);
				if (song == null) {
					MenuItemPlay.Title = "Play";
				} else if (song.IsPlaying) {
					MenuItemPlay.Title = "Pause";
				} else if (song.IsPlayStarted) {
					MenuItemPlay.Title = "Play";
				} else {
					MenuItemPlay.Title = "Play";
				}
				
				// Counted from the array controller's selection, not the clicked row.
				var hasSelection = SongsArrayController.SelectedObjects.Count () > 0;
				MenuItemEdit.Enabled = hasSelection || SongsTable.ClickedRow >= 0;
				MenuItemExportSelected.Enabled = hasSelection;
				MenuItemDelete.Enabled = hasSelection;
				MenuItemSync.Enabled = hasSelection;
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Raises the row's own play or pause event instead of calling PlaySong directly.
		/// </summary>
		private void MenuItemPlay_Click (object sender, EventArgs e)
		{
			try {
				var song = Songs.ElementAtOrDefault (SongsTable.ClickedRow);
				if (song == null) {
					return;
				}

				if (song.IsPlaying) {
					song.RaiseSongPauseClicked ();
				} else if (song.IsPlayStarted) {
					song.RaiseSongPlayClicked ();
				} else {
					song.RaiseSongPlayClicked ();
				}
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}
		
		/// <summary>
		/// Edits the selected songs that are not downloading or, with no selection, the
		/// right-clicked row.
		/// </summary>
		private void MenuItemEdit_Click (object sender, EventArgs e)
		{
			try {
				List<SongViewModel> songs = null;
				// Selected songs still downloading are left out.
				if (SongsArrayController.SelectedObjects != null && SongsArrayController.SelectedObjects.Count () > 0) {
					songs = SongsArrayController.SelectedObjects.Cast<SongViewModel> ().Where (s => !s.IsDownloading).ToList ();
				} else {
					songs = new List<SongViewModel> () { Songs.ElementAtOrDefault (SongsTable.ClickedRow) };
				}
				OpenEditSongsDialog (songs);
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Opens the edit panel for songs whose files exist; missing ones are listed in a warning
		/// and removed from the list first.
		/// </summary>
		private void OpenEditSongsDialog (List<SongViewModel> songs)
		{
			if (songs == null || songs.Count == 0) {
				return;
			}

			// Songs whose LocalFileExists is false are collected first, then removed from songs
			// one at a time.
			var localTrackCheckList = songs.Where (song => !song.LocalFileExists ()).ToList ();
			
			string problemTracks = string.Empty;
			if (localTrackCheckList != null && localTrackCheckList.Count > 0) {
				foreach (var localTrackCheck in localTrackCheckList) {
					problemTracks += (!string.IsNullOrEmpty (problemTracks) ? Environment.NewLine : string.Empty) + localTrackCheck.Title;
					songs.Remove (localTrackCheck);
				}
				AppDelegate.RadAlertConfirm ("The following songs have been moved or deleted and cannot be edited:" + Environment.NewLine + problemTracks, alertStyle: NSAlertStyle.Warning);
			}
			
			if (songs.Count == 0) {
				return;
			}
			
			// Edits are tied to the selected playlist.
			var editSongView = new EditSongViewController (PlaylistSelected, songs);
			editSongView.Closing += EditSongViewController_Closing;
			PanelEditSongs.ContentView = editSongView.View;
			PanelEditSongs.IsVisible = true;
			PanelEditSongs.Title = songs.Count () == 1 ? "Edit Song Details" : "Edit Selected Songs";
		}
	
		/// <summary>
		/// Hides the edit panel, detaches its view, then unhooks and disposes the controller.
		/// </summary>
		protected void EditSongViewController_Closing (object sender, EventArgs e)
		{
			try {
				PanelEditSongs.IsVisible = false;
				PanelEditSongs.ContentView = new NSView ();
				
				var controller = sender as EditSongViewController;
				if (controller != null) {
					controller.Closing -= EditSongViewController_Closing;
					controller.Dispose ();
					controller = null;
				}
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}
	
		/// <summary>
		/// Exports the selected songs into a picked folder and clears the selection.
		/// </summary>
		public void MenuItemExportSelected_Click (object sender, EventArgs e)
		{
			try {
				var selectedSongs = SongsSelected.ToList ();
				if (selectedSongs != null && selectedSongs.Count > 0) {
					Export (null, selectedSongs);
					SongsTable.DeselectAll (new NSObject ());
				}
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Deletes the selected songs from the selected playlist after confirmation, stopping
		/// playback first if the current song is among them.
		/// </summary>
		private void MenuItemDelete_Click (object sender, EventArgs e)
		{
			bool confirmDelete = true;
			
			try {
				if (PlaylistSelected == null) {
					return;
				}
				
				var selectedSongs = SongsArrayController.SelectedObjects.Cast<SongViewModel> ().ToList ();
				if (selectedSongs == null || selectedSongs.Count == 0) {
					return;
				}

				bool? result = AppDelegate.RadAlertConfirm ("Are you sure you want to delete the selected songs?", Wellevia.Shared.Enums.RadWindowTypes.Confirm, NSAlertStyle.Warning);
				if (result != confirmDelete || !result.HasValue) {
					return;
				}
				
				// Playback stops before the files go.
				var thisSong2Play = _Song2Play;
				if (thisSong2Play != null && selectedSongs.Contains (thisSong2Play)) {
					Song2Play = null;
				}
				
				// The playlist deletes the songs first, then the grid rows are removed and the
				// summary refreshed.
				PlaylistSelected.DeleteSongs (selectedSongs);
				selectedSongs.ForEach (song => SongsArrayController.RemoveObject (song));
				SetPlaylistInfo ();
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Queues the selected songs for iTunes sync, stopping playback first if the current song
		/// is among them.
		/// </summary>
		private void MenuItemSync_Click (object sender, EventArgs e)
		{
			try {
				if (PlaylistSelected == null) {
					return;
				}
				
				var selectedSongs = SongsArrayController.SelectedObjects.Cast<SongViewModel> ().ToList ();
				if (selectedSongs == null || selectedSongs.Count == 0) {
					return;
				}
				
				var thisSong2Play = _Song2Play;
				if (thisSong2Play != null && selectedSongs.Contains (thisSong2Play)) {
					Song2Play = null;
				}

				SyncToiTunesAddSongs(PlaylistSelected, selectedSongs);
				SongsTable.DeselectAll (new NSObject ());
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}
	
		/// <summary>
		/// The sender carries the hovered row's frame; a 200×200 panel with the cover art opens at
		/// that origin.
		/// </summary>
		protected void SongsTable_ShowToolTip (object sender, SongEventArgs e)
		{
			try {
				if (e == null || e.Song == null) {
					return;
				}
				// The boxed rectangle is unboxed; any other sender type throws and is logged.
				var frame = (RectangleF)sender;

				HoverPanel.SetFrame (new RectangleF (frame.X, frame.Y, 200, 200), true);
				HoverPanel.Title = e.Song.Title;
				HoverPanelImageView.Image = e.Song.CoverArt;
				HoverPanel.IsVisible = true;
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Handles a drop onto a playlist from a search tab or from the grid. It skips songs
		/// already in the target and songs already downloading elsewhere, then passes the rest to
		/// Download and clears the source selection.
		/// </summary>
		protected void SongsTable_DropCompleted (object sender, SongDragEventArgs e)
		{
			try {
				if (e == null) {
					return;
				}

				SearchController searchController = null;
				// Search drops need the current search tab, since drag indexes refer to its
				// results; grid drops need a selected playlist.
				if (e.IsSourceSearch) {
					searchController = GetSelectedSearchController ();
					if (searchController == null) {
						return;
					}
				} else if (PlaylistSelected == null) {
					return;
				}

				var playlist = e.PlaylistVM;
				IEnumerable<SongViewModel> songs = null;
				if (e.IsSourceSearch) {
					var searchSongs = new List<SongViewModel> ();
					// Indexes past the end of the source are dropped.
					foreach (var index in e.DragIndexes) {
						var search = searchController.SearchSongs.ElementAtOrDefault (index);
						if (search != null) {
							searchSongs.Add (search);
						}
					}
					songs = searchSongs;
				} else {
					var associatedSongs = new List<SongViewModel> ();
					foreach (var index in e.DragIndexes) {
						var associatedSong = Songs.ElementAtOrDefault (index);
						if (associatedSong != null) {
							associatedSongs.Add (associatedSong);
						}
					}
					songs = associatedSongs;
				}

				if (songs == null || songs.Count () == 0) {
					return;
				}

				// Rows of the shown playlist, used to tell whether a dragged search item is
				// already in it.
				var associatedObjectSongs = Songs.ToList ();
				if (associatedObjectSongs == null) {
					return;
				}

				//remove from the same playlist
				if (e.IsSourceSearch && songs.Any (p => associatedObjectSongs.Contains (p))) {
					return;
				}

				//check for songs already in playlist
				List<SongViewModel> duplicatePlaylistSongs = null;
				List<SongViewModel> nonDuplicatePlaylistSongs = null;
				// Search drops are compared with the shown playlist, grid drops with the target
				// playlist.
				if (e.IsSourceSearch) {
					duplicatePlaylistSongs = songs.Where (song => associatedObjectSongs.Any (s => s.Equals (song))).ToList ();
				} else {
					duplicatePlaylistSongs = songs.Where (song => playlist.Songs.Any (s => s.Equals (song))).ToList ();
				}

				if (duplicatePlaylistSongs != null && duplicatePlaylistSongs.Count > 0) {
					var songlist = string.Empty;
					var playlistName = e.IsSourceSearch ? PlaylistSelected.Name : playlist.Name;
					duplicatePlaylistSongs.ForEach (song => {
						songlist = songlist + (!string.IsNullOrEmpty (songlist) ? Environment.NewLine : string.Empty) + song.Title;
					});
					AppDelegate.RadAlertConfirm ("The following songs have already been added to the [" + playlistName + "] playlist and will be ignored:" + Environment.NewLine + songlist);
				}

				// The rest, with the same comparison, is what may still be downloaded.
				if (e.IsSourceSearch) {
					nonDuplicatePlaylistSongs = songs.Where (song => !associatedObjectSongs.Any (s => s.Equals (song))).ToList ();
				} else {
					nonDuplicatePlaylistSongs = songs.Where (song => !playlist.Songs.Any (s => s.Equals (song))).ToList ();
				}

				//check for disabled search songs which are being cached/downloaded in another playlist
				var disabledSearchSongs = nonDuplicatePlaylistSongs.Where (song => !song.IsEnabled).ToList ();
				// Disabled items are downloading into another playlist; they are listed and then
				// left out.
				if (disabledSearchSongs != null && disabledSearchSongs.Count > 0) {
					var songlist = string.Empty;
					disabledSearchSongs.ForEach (song => {
						songlist = songlist + (!string.IsNullOrEmpty (songlist) ? Environment.NewLine : string.Empty) + song.Title;
					});
					AppDelegate.RadAlertConfirm ("The following songs are already downloading to another playlist and will be ignored:" + Environment.NewLine + songlist);
				}
				
				// Only enabled songs are passed on.
				nonDuplicatePlaylistSongs = nonDuplicatePlaylistSongs.Where(song => song.IsEnabled == true).ToList ();
				// Download does its own connection, trial and duplicate checks on these.
				Download (nonDuplicatePlaylistSongs, playlist);
				if (e.IsSourceSearch) {
					if (searchController != null) {
						searchController.DeSelectAll ();
					}
				} else {
					SongsTable.DeselectAll (new NSObject ());
				}
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Builds a 2-second animation once and hooks its stop event; SpinIcon installs it on the
		/// sync icon for each spin.
		/// </summary>
		private CABasicAnimation CreateSpinAnimation ()
		{
			if (_SpinAnimation == null) {
				_SpinAnimation = new CABasicAnimation {
					Duration = 2,
					TimingFunction = new CAMediaTimingFunction (0, 0, 0, 0),
				};
				_SpinAnimation.AnimationStopped += SpinAnimation_AnimationStopped;
			}
			return _SpinAnimation;
		}

		/// <summary>
		/// Shows the status icon and label and spins the icon six turns; image, label and busy flag
		/// change only when given. The stop handler decides whether to spin again.
		/// </summary>
		private void SpinIcon (string imageUrl = null, string label = null, bool? isBusy = null)
		{
			if (!string.IsNullOrEmpty (imageUrl)) {
				StatusBarSyncImageView.Image = new NSImage (imageUrl);
			}
			
			if (!string.IsNullOrEmpty (label)) {
				StatusBarSyncLabel.StringValue = label;
			}

			if (isBusy != null) {
				_IsBusySyncing = (bool)isBusy;
			}
			
			// A blank label defaults to the sync message.
			if (string.IsNullOrEmpty (StatusBarSyncLabel.StringValue)) {
				StatusBarSyncLabel.StringValue = "Syncing to iTunes...";
			}
			
			StatusBarSyncImageView.Hidden = false;
			// Registers the animation for frameCenterRotation so the change through Animator below
			// is animated.
			var spinAnimation = NSDictionary.FromObjectAndKey (CreateSpinAnimation (), new NSString ("frameCenterRotation"));
			StatusBarSyncImageView.Animations = spinAnimation;

			var currentRotation = StatusBarSyncImageView.FrameCenterRotation;
			// Example: rotation 0 becomes 2160, six full turns.
			var newRotation = currentRotation + 360 * 6; //spin settings
			StatusBarSyncImageView.Animator.FrameCenterRotation = newRotation;
		}

		/// <summary>
		/// Spins again while busy; otherwise hides the icon, clears the label and resets the iTunes
		/// image of every song still marked as syncing.
		/// </summary>
		protected void SpinAnimation_AnimationStopped (object sender, CAAnimationStateEventArgs e)
		{
			if (_IsBusySyncing) {
				SpinIcon ();
			} else {
				StatusBarSyncImageView.Hidden = true;
				StatusBarSyncLabel.StringValue = string.Empty;
				
				if (Playlists != null) {
					var songs = Playlists.Where (p => p.Songs != null).SelectMany (p => p.Songs).Where (s => s.IsSyncing == true).ToList ();
					songs.ForEach (song => song.SetiTunesButtonImage (false));
				}
			}
		}

		/// <summary>
		/// Queues songs for iTunes sync under their playlist's name and starts a sync, unless the
		/// trial sync limit is reached, in which case their sync dates are cleared.
		/// </summary>
		public void SyncToiTunesAddSongs (PlaylistViewModel playlist, IEnumerable<SongViewModel> songs)
		{
			if (playlist == null || songs == null) {
				return;
			}
			
			bool isValidated = ValidateTrialMaxSongSyncs ();
			if (!isValidated) {
				// Blocked songs get a null sync date.
				songs.ForEach(song => song.SaveSyncToiTunesLastDate(null));
				return;
			}

			songs.ForEach (song => song.SetiTunesButtonImage (true));

			// Keyed by playlist name; iTunesSharing_SongSyncCompleted uses that name to find the
			// playlist again.
			var playlistSongs = new Dictionary<string, List<SongViewModel>> ();
			playlistSongs.Add(playlist.Name, songs.ToList());
			iTunesSharing.AddSongSyncItems (playlistSongs);

			SyncToiTunes ();
		}

		/// <summary>
		/// Stamps the current time as the sync date on the playlist song whose URL matches the
		/// synced song.
		/// </summary>
		private void iTunesSharing_SongSyncCompleted (object sender, SongEventArgs e)
		{
			if (sender == null || e == null || e.Song == null || Playlists == null) {
				return;
			}
			
			// The sender is the playlist name the songs were queued under.
			var playlistName = sender as string;
			var playlist = Playlists.SingleOrDefault (p => p.Name == playlistName);
			if (playlist == null || playlist.Songs == null) {
				return;
			}
			
			// Matched by URL because the synced object need not be the playlist's own item.
			var playlistSong = playlist.Songs.FirstOrDefault (s => s.Url == e.Song.Url);
			if (playlistSong != null) {
				playlistSong.SaveSyncToiTunesLastDate ((DateTime?)DateTime.Now);
			}
		}

		//called when iTunes sync has completed
		private void iTunesSharing_SyncCompleted (object sender, EventArgs e)
		{
			// Clearing the flag lets the current spin finish, after which the icon is hidden.
			IsBusySyncing = false;
			Playlists.ForEach (p => p.SyncedToiTunesCompleted = true);
		}

		/// <summary>
		/// Starts the spinner, confirms iTunes is installed on a worker thread, then runs the sync;
		/// closeApplicationAfter is passed through to iTunesSharing.
		/// </summary>
		public void SyncToiTunes(bool closeApplicationAfter = false)
		{
			if (iTunesSharing == null || Playlists == null) {
				return;
			}
			
			IsBusySyncing = true;
			var bg = new BackgroundWorker ();
			bg.DoWork += delegate(object sender, DoWorkEventArgs args) {
				using (new NSAutoreleasePool ()) {
					try {
						// Checked again only while false, so a positive result is not looked up a
						// second time.
						if (!iTunesInstalled) {
							iTunesInstalled = RegistryHelper.IsiTunesInstalled ();
						}
					} catch (Exception ex) {
						ErrorHandling.LogError (ex);
					}
				}
			};
			// Without iTunes no sync starts.
			bg.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs args) {
				if (iTunesInstalled) {
					iTunesSharing.SyncToiTunes(closeApplicationAfter);
				}
			};
			bg.RunWorkerAsync();
		}

		/// <summary>
		/// Shares from a playlist with isFound left false.
		/// </summary>
		private void Playlist_SongFacebookShareClicked (object sender, SongEventArgs e)
		{
			ShareOnFacebook (e.Song);
		}

		/// <summary>
		/// After the Facebook login panel closes, shares the song that was waiting when the session
		/// is now valid.
		/// </summary>
		private void LoginFacebookController_LoginCompleted (object sender, EventArgs e)
		{
			try {
				GenericPanel.IsVisible = false;
				GenericPanel.ContentView = new NSView ();
				
				var facebookClient = sender as LoginFacebookController;
				// The song is read before GenericPanel_WillClose disposes the controller.
				var song = facebookClient.SongToShare;
				GenericPanel_WillClose(null, EventArgs.Empty);
				
				//check for appropriate session again and carry on with share
				if (song != null && Wellevia.Shared.FacebookHelper.IsValidSession ()) {
					ShareOnFacebook (song);
				}
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Shares a song on Facebook or, without a valid session, opens the login panel holding the
		/// song so LoginFacebookController_LoginCompleted can retry it.
		/// </summary>
		private void ShareOnFacebook (SongViewModel song, bool isFound = false)
		{
			try {
				if (song == null) {
					return;
				}

				// Login goes through the shared panel at 600×400, centred on the main window.
				if (!Wellevia.Shared.FacebookHelper.IsValidSession ()) {
					var loginFacebook = new LoginFacebookController (true) {
						SongToShare = song,
					};
					loginFacebook.LoginCompleted += LoginFacebookController_LoginCompleted;
					_GenericPanelController = loginFacebook;
					
					GenericPanel.StyleMask = NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Utility | NSWindowStyle.Hud;
					GenericPanel.Title = "Login with Facebook";
					
					var width = 600;
					var height = 400;
					var x = AppDelegate.MainWindowController.Window.Frame.X + ((AppDelegate.MainWindowController.Window.Frame.Width / 2) - (width / 2));
					var y = AppDelegate.MainWindowController.Window.Frame.Y + ((AppDelegate.MainWindowController.Window.Frame.Height / 2) - (height / 2));
					
					GenericPanel.SetFrame (new RectangleF (x, y, width, height), true);
					GenericPanel.StyleMask = NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Utility | NSWindowStyle.Hud;
					GenericPanel.ContentView = loginFacebook.View;
					GenericPanel.IsVisible = true;

					return;
				}
				// The status spinner shows the share label; after a 3-second wait on a worker
				// thread the busy flag is cleared so the icon stops after its current spin.
				string label = string.Format("Sharing {0} on Facebook...", song.Title);
				SpinIcon(ImageHelper.Facebook_16x16, label, true);
				song.ShareOnFacebook(isFound, false);

				var bg = new BackgroundWorker ();
				bg.DoWork += delegate(object sender, DoWorkEventArgs args) {
					using (new NSAutoreleasePool ()) {
						try {
							// The wait only keeps the spinner visible.
							System.Threading.Thread.Sleep (3000);
						} catch (Exception ex) {
							ErrorHandling.LogError (ex);
						}
					}
				};
				bg.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs args) {
					IsBusySyncing = false;
				};
				bg.RunWorkerAsync ();
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// True when any song in any playlist is still downloading.
		/// </summary>
		public bool HasSongsDownloading()
		{
			return Playlists != null && Playlists.Any(p => p.Songs != null && p.Songs.Any (song => song.IsDownloading));
		}

		/// <summary>
		/// Saves the four split-view pane sizes and the preview panel frame to the settings;
		/// SetMainSplitView and AwakeFromNib read them back.
		/// </summary>
		public void SaveUserSettings()
		{
			try {
				AppDelegate.CurrentUserSettings.MainSplitView_Frame1_Height = MainSplitView.Subviews[0].Frame.Height;
				AppDelegate.CurrentUserSettings.MainSplitView_Frame1_Width = MainSplitView.Subviews[0].Frame.Width;
				AppDelegate.CurrentUserSettings.MainSplitView_Frame2_Height = MainSplitView.Subviews[1].Frame.Height;
				AppDelegate.CurrentUserSettings.MainSplitView_Frame2_Width = MainSplitView.Subviews[1].Frame.Width;
				AppDelegate.CurrentUserSettings.MainSplitView_Frame3_Height = MainSplitView.Subviews[2].Frame.Height;
				AppDelegate.CurrentUserSettings.MainSplitView_Frame3_Width = MainSplitView.Subviews[2].Frame.Width;
				AppDelegate.CurrentUserSettings.MainSplitView_Frame4_Height = MainSplitView.Subviews[3].Frame.Height;
				AppDelegate.CurrentUserSettings.MainSplitView_Frame4_Width = MainSplitView.Subviews[3].Frame.Width;
				AppDelegate.CurrentUserSettings.PreviewWindowHeight = PreviewPanel.Frame.Height;
				AppDelegate.CurrentUserSettings.PreviewWindowWidth = PreviewPanel.Frame.Width;
				AppDelegate.CurrentUserSettings.PreviewWindowX = PreviewPanel.Frame.X;
				AppDelegate.CurrentUserSettings.PreviewWindowY = PreviewPanel.Frame.Y;
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Applies the saved split-view sizes or, when none are saved, gives the playlist pane a
		/// height of 100.
		/// </summary>
		private void SetMainSplitView()
		{
			// A second pane height of 0 or less means nothing was saved yet.
			if (AppDelegate.CurrentUserSettings.MainSplitView_Frame2_Height <= 0) {
				MainSplitView.Subviews[2].SetFrameSize (new SizeF (MainSplitView.Subviews[2].Frame.Width, 100));
			} else {
				MainSplitView.Subviews[0].SetFrameSize (new SizeF (AppDelegate.CurrentUserSettings.MainSplitView_Frame1_Width, AppDelegate.CurrentUserSettings.MainSplitView_Frame1_Height));
				MainSplitView.Subviews[1].SetFrameSize (new SizeF (AppDelegate.CurrentUserSettings.MainSplitView_Frame2_Width, AppDelegate.CurrentUserSettings.MainSplitView_Frame2_Height));
				MainSplitView.Subviews[2].SetFrameSize (new SizeF (AppDelegate.CurrentUserSettings.MainSplitView_Frame3_Width, AppDelegate.CurrentUserSettings.MainSplitView_Frame3_Height));
				MainSplitView.Subviews[3].SetFrameSize (new SizeF (AppDelegate.CurrentUserSettings.MainSplitView_Frame4_Width, AppDelegate.CurrentUserSettings.MainSplitView_Frame4_Height));

				// The saved playlist pane height becomes the height to restore, and the arrow
				// shows up when that height equals the collapsed minimum.
				_PlaylistHeight = AppDelegate.CurrentUserSettings.MainSplitView_Frame3_Height;
				PlaylistToggleButtonImageView.Image = new NSImage (AppDelegate.CurrentUserSettings.MainSplitView_Frame3_Height == _PlaylistMinHeight ? ImageHelper.Up_32x32 : ImageHelper.Down_32x32);
			}
		}

		/// <summary>
		/// The start page tab's controller, or null when it was not created or the list does not
		/// exist yet.
		/// </summary>
		private StartPageController GetStartPageController()
		{
			if (_SearchControllers == null) {
				return null;
			}

			var startPageController = _SearchControllers.Where (s => s is StartPageController).Cast<StartPageController>().FirstOrDefault  ();
			return startPageController;
		}
	}
}
