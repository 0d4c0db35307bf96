/*
 * Loads the TestGrid nib. Once it is awake, the scroll view's content is replaced with a
 * playlist-style CustomTableView bound to the nib's song array controller, and that controller is
 * filled with every song found in the library folder. Songs are gathered by turning each
 * subdirectory of the library path into a playlist view model and flattening their songs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using Wellevia.Shared.Enums;

namespace Wellevia
{
	[Register ("TestGridController")]
	public class TestGridController : NSViewController
	{
		#region Constructors

		// Called when created from unmanaged code
		public TestGridController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public TestGridController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public TestGridController () : base ("TestGrid", NSBundle.MainBundle)
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
		}
		
		#endregion
		
		//strongly typed view accessor
		public new TestGrid View {
			get {
				return (TestGrid)base.View;
			}
		}
		
		#region Fields

		#endregion

		private void ReleaseDesignerOutlets ()
		{
			if (SongsArrayController != null) {
				SongsArrayController.Dispose ();
				SongsArrayController = null;
			}
			if (TestTableView != null) {
				TestTableView.Dispose ();
				TestTableView = null;
			}
			if (GridScrollView != null) {
				GridScrollView.Dispose ();
				GridScrollView = null;
			}
		}
		
		[Outlet]
		private NSArrayController SongsArrayController { get; set; }

		[Outlet]
		private NSTableView TestTableView { get; set; }

		[Outlet]
		private NSScrollView GridScrollView { get; set; }

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			try
			{
	                // The table is built before songs are added so that its bindings to
	                // SongsArrayController are in place when AddObject changes the controller's
	                // content. Any exception is logged and stops the remaining steps.
	                CustomTableView customTable = new CustomTableView (SongsArrayController, GridViewTypes.Playlist);
                GridScrollView.DocumentView = customTable;

                List<SongViewModel> allSongs = GetAllSongs ();
                foreach (SongViewModel song in allSongs)
                {
                    SongsArrayController.AddObject (song);
                }
			}
			catch(Exception exc)
			{
				ErrorHandling.LogError(exc);
			}
		}

        public List<SongViewModel> GetAllSongs()
        {
            List<PlaylistViewModel> playlistViewModels = new List<PlaylistViewModel>();
            {
                var saveFolder = AppDelegate.CurrentUserSettings.WelleviaLibraryPath;
                // A missing library folder yields an empty list rather than an error.
                if (System.IO.Directory.Exists(saveFolder))
                {
                    var playlistFolders = System.IO.Directory.EnumerateDirectories(saveFolder);

                    foreach (var playlistFolder in playlistFolders)
                    {
                        // The playlist name is the text after the last slash, e.g. "Library/Rock"
                        // gives "Rock". A path with no slash is used whole because LastIndexOf
                        // returns -1 and the substring starts at 0.
                        var playlistName = playlistFolder.Substring(playlistFolder.LastIndexOf("/") + 1);
                        playlistViewModels.Add(new PlaylistViewModel(playlistName));
                    }
                }

            }

            // Songs follow the order in which folders were enumerated, then each playlist's own
            // order; a song present in two playlists appears twice.
            List<SongViewModel> songViewModels =
                playlistViewModels
                    .SelectMany(p => p.Songs)
                    .ToList();
            return songViewModels;
        }
	}
}
