using System.Dynamic;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.QTKit;
using MonoMac.CoreAnimation;
using Wellevia.Audio;

namespace Wellevia
{
    public partial class HomeController : ViewControllerBase
    {
        #region Designer

		//Designer Outlets
		[Outlet]
		private NSPanel GenericPanel { get; set; }

		[Outlet]
		private NSPanel PanelEditSongs { get; set; }

		[Outlet]
		private NSScrollView SongsScrollView { get; set; }

		[Outlet]
		private NSButton ShiftProButton { get; set; }
		
		[Outlet]
		private NSImageView StatusBarSyncImageView { get; set; }
		
		[Outlet]
		private NSProgressIndicator StatusProgressIndicator { get; set; }

		[Outlet]
		private NSButtonCell iTunesButtonCell { get; set; }

		[Outlet]
		private NSSplitView MainSplitView { get; set; }

		[Outlet]
		private NSButton PreviousSongButton { get; set; }

		[Outlet]
		private NSButton PlayButton { get; set; }
		
		[Outlet]
		private NSButton NextSongButton { get; set; }
		
		[Outlet]
		private NSButton MuteButton { get; set; }

		[Outlet]
		private NSButton UnMuteButton { get; set; }

		[Outlet]
		private NSImageView LogoImageView { get; set; }

		[Outlet]
		private NSTextField CurrentSongTitle { get; set; }

		[Outlet]
		private NSTextField SongProgressCurrentTime { get; set; }

		[Outlet]
		private NSSlider SongProgressSlider { get; set; }

		[Outlet]
		private NSTextField SongProgressTotalTime { get; set; }
		
		[Outlet]
		private NSSlider VolumeSlider { get; set; }

		[Outlet]
		private NSSearchField MainSearchField { get; set; }

		[Outlet]
		private NSTabView SearchTabView { get; set; }

		[Outlet]
		private NSImageView PlaylistHeaderImageView { get; set; }
		
		[Outlet]
		private NSButton PlaylistNewButton { get; set; }

		[Outlet]
		private NSButton PlaylistShuffleButton { get; set; }

		[Outlet]
		private NSButton PlaylistRepeatButton { get; set; }

		[Outlet]
		private NSArrayController PlaylistsArrayController { get; set; }

		[Outlet]
		private NSCollectionView PlaylistsCollectionView { get; set; }

		[Outlet]
		private NSTabView PlaylistTabView { get; set; }
		
		[Outlet]
		private NSTabViewItem PlaylistTabViewItem { get; set; }

		[Outlet]
		private NSTextField PlaylistInfo { get; set; }

		[Outlet]
		private NSArrayController SongsArrayController { get; set; }

		[Outlet]
		private NSPanel PreviewPanel { get; set; }

		[Outlet]
		private NSPanel HoverPanel { get; set; }

		[Outlet]
		private QTMovieView PreviewQTMovieView { get; set; }

		[Outlet]
		private NSImageView HoverPanelImageView { get; set; }

		[Outlet]
		private NSButton PlaylistiTunesAutoSyncButton { get; set; }

		[Outlet]
		private NSTextField StatusBarSyncLabel { get; set; }

		[Outlet]
		private NSBox SongInfoBox { get; set; }

		[Outlet]
		private NSImageView NoInternetImage { get; set; }

		[Outlet]
		private NSBox NoInternetBox { get; set; }
		
		[Outlet]
		private NSBox TrialCountdownBox { get; set; }
		
		[Outlet]
		private NSBox TrialTimerBox { get; set; }
		
		[Outlet]
		private NSTextField TrialTimerField { get; set; }

		[Outlet]
		private NSButton PlaylistToggleButton { get; set; }
		
		[Outlet]
		private NSImageView PlaylistToggleButtonImageView { get; set; }

        private void ReleaseDesignerOutlets()
        {
			if (GenericPanel != null) {
				GenericPanel.Dispose ();
				GenericPanel = null;
			}

			if (PanelEditSongs != null) {
				PanelEditSongs.Dispose ();
				PanelEditSongs = null;
			}
			
			if (SongsScrollView != null) {
				SongsScrollView.Dispose ();
				SongsScrollView = null;
			}

			if (ShiftProButton != null) {
				ShiftProButton.Dispose ();
				ShiftProButton = null;
			}
			
			if (StatusBarSyncImageView != null) {
				StatusBarSyncImageView.Dispose ();
				StatusBarSyncImageView = null;
			}
			
			if (StatusProgressIndicator != null) {
				StatusProgressIndicator.Dispose ();
				StatusProgressIndicator = null;
			}

			if (iTunesButtonCell != null) {
				iTunesButtonCell.Dispose ();
				iTunesButtonCell = null;
			}
			
			if (MainSplitView != null) {
				MainSplitView.Dispose ();
				MainSplitView = null;
			}

			if (PreviousSongButton != null) {
				PreviousSongButton.Dispose ();
				PreviousSongButton = null;
			}
			
			if (PlayButton != null) {
				PlayButton.Dispose ();
				PlayButton = null;
			}
			
			if (NextSongButton != null) {
				NextSongButton.Dispose ();
				NextSongButton = null;
			}
			
			if (MuteButton != null) {
				MuteButton.Dispose ();
				MuteButton = null;
			}
			
			if (UnMuteButton != null) {
				UnMuteButton.Dispose ();
				UnMuteButton = null;
			}
			
			if (LogoImageView != null) {
				LogoImageView.Dispose ();
				LogoImageView = null;
			}

			if (CurrentSongTitle != null) {
				CurrentSongTitle.Dispose ();
				CurrentSongTitle = null;
			}
			
			if (SongProgressCurrentTime != null) {
				SongProgressCurrentTime.Dispose ();
				SongProgressCurrentTime = null;
			}
			
			if (SongProgressSlider != null) {
				SongProgressSlider.Dispose ();
				SongProgressSlider = null;
			}
			
			if (SongProgressTotalTime != null) {
				SongProgressTotalTime.Dispose ();
				SongProgressTotalTime = null;
			}
			
			if (VolumeSlider != null) {
				VolumeSlider.Dispose ();
				VolumeSlider = null;
			}

			if (MainSearchField != null) {
				MainSearchField.Dispose ();
				MainSearchField = null;
			}
			
			if (SearchTabView != null) {
				SearchTabView.Dispose ();
				SearchTabView = null;
			}

			if (PlaylistHeaderImageView != null) {
				PlaylistHeaderImageView.Dispose ();
				PlaylistHeaderImageView = null;
			}
			
			if (PlaylistNewButton != null) {
				PlaylistNewButton.Dispose ();
				PlaylistNewButton = null;
			}
			
			if (PlaylistShuffleButton != null) {
				PlaylistShuffleButton.Dispose ();
				PlaylistShuffleButton = null;
			}
			
			if (PlaylistRepeatButton != null) {
				PlaylistRepeatButton.Dispose ();
				PlaylistRepeatButton = null;
			}

			if (PlaylistsArrayController != null) {
				PlaylistsArrayController.Dispose ();
				PlaylistsArrayController = null;
			}
			
			if (PlaylistsCollectionView != null) {
				PlaylistsCollectionView.Dispose ();
				PlaylistsCollectionView = null;
			}
			
			if (PlaylistTabView != null) {
				PlaylistTabView.Dispose ();
				PlaylistTabView = null;
			}
			
			if (PlaylistTabViewItem != null) {
				PlaylistTabViewItem.Dispose ();
				PlaylistTabViewItem = null;
			}

			if (PlaylistInfo != null) {
				PlaylistInfo.Dispose ();
				PlaylistInfo = null;
			}
			
			if (SongsArrayController != null) {
				SongsArrayController.Dispose ();
				SongsArrayController = null;
			}
			
			if (PreviewPanel != null) {
				PreviewPanel.Dispose ();
				PreviewPanel = null;
			}
			
			if (HoverPanel != null) {
				HoverPanel.Dispose ();
				HoverPanel = null;
			}

			if (PreviewQTMovieView != null) {
				PreviewQTMovieView.Dispose ();
				PreviewQTMovieView = null;
			}
			
			if (HoverPanelImageView != null) {
				HoverPanelImageView.Dispose ();
				HoverPanelImageView = null;
			}
			
			if (PlaylistiTunesAutoSyncButton != null) {
				PlaylistiTunesAutoSyncButton.Dispose ();
				PlaylistiTunesAutoSyncButton = null;
			}
			
			if (StatusBarSyncLabel != null) {
				StatusBarSyncLabel.Dispose ();
				StatusBarSyncLabel = null;
			}
			
			if (SongInfoBox != null) {
				SongInfoBox.Dispose ();
				SongInfoBox = null;
			}
			
			if (NoInternetImage != null) {
				NoInternetImage.Dispose ();
				NoInternetImage = null;
			}
			
			if (NoInternetBox != null) {
				NoInternetBox.Dispose ();
				NoInternetBox = null;
			}
			
			if (TrialCountdownBox != null) {
				TrialCountdownBox.Dispose ();
				TrialCountdownBox = null;
			}
			
			if (TrialTimerBox != null) {
				TrialTimerBox.Dispose ();
				TrialTimerBox = null;
			}
			
			if (TrialTimerField != null) {
				TrialTimerField.Dispose ();
				TrialTimerField = null;
			}

			if (PlaylistToggleButton != null) {
				PlaylistToggleButton.Dispose ();
				PlaylistToggleButton = null;
			}
			
			if (PlaylistToggleButtonImageView != null) {
				PlaylistToggleButtonImageView.Dispose ();
				PlaylistToggleButtonImageView = null;
			}
        }

        #endregion Designer
    }
}
