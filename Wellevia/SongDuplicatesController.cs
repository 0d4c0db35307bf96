/*
 * Finds songs whose URL appears more than once across the given playlists and lets the user delete
 * chosen copies. AwakeFromNib calls Load, which builds one entry per playlist and song pair on a
 * background worker, keeps only entries that share a URL, sorts them and adds them to
 * SongsArrayController. DuplicateSongs reads the controller's current selection. The delete action
 * removes each selected song after confirmation, and cancel just closes. Closing is raised after a
 * delete, after a cancel, or when the scan finds nothing.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using System.ComponentModel;
using Wellevia.Shared;
using System.Collections.Generic;
using System.Linq;

namespace Wellevia
{
    [Register("SongDuplicatesController")]
    public class SongDuplicatesController : NSViewController
    {
        #region Constructors

        // Called when created from unmanaged code
        public SongDuplicatesController(IntPtr handle) : base(handle)
        {
            Initialize();
        }
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public SongDuplicatesController(NSCoder coder) : base(coder)
        {
            Initialize();
        }
        // Call to load from the XIB/NIB file
        public SongDuplicatesController(IEnumerable<PlaylistViewModel> playlists) : base("SongDuplicates", NSBundle.MainBundle)
        {
            // A null playlist collection makes Load return at once with no alert and no Closing.
            _Playlists = playlists;
            Initialize();
        }
        #endregion

        public event EventHandler<EventArgs> Closing;

        #region Properties

        private readonly IEnumerable<PlaylistViewModel> _Playlists;
        public IEnumerable<DuplicateSongViewModel> DuplicateSongs
        {
            // The selection is read anew on each access, so the checks and the loop in
            // DeleteButton_Action each query SelectedObjects again.
            get { return SongsArrayController.SelectedObjects.Cast<DuplicateSongViewModel>(); }
        }

        private NSArrayController songsArrayController;
        [Outlet]
        private NSArrayController SongsArrayController
        {
            get { return songsArrayController; }
            set { songsArrayController = value; }
        }

        private NSButton cancelButton;
        [Outlet]
        private NSButton CancelButton
        {
            get { return cancelButton; }
            set { cancelButton = value; }
        }

        private NSButton deleteButton;
        [Outlet]
        private NSButton DeleteButton
        {
            get { return deleteButton; }
            set { deleteButton = value; }
        }
        #endregion
        //strongly typed view accessor

        public new SongDuplicates View
        {
            get
            {
                return (SongDuplicates)base.View;
            }
        }
		#region Platform Specific
        // Shared initialization code
        void Initialize()
        {
            
        }
		#endregion
		#region View Lifecycle

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            Load();
        }

        [Action("DeleteButton_Action:")]
        void DeleteButton_Action(NSButton sender)
        {
            try
            {
                if (DuplicateSongs == null || DuplicateSongs.Count() == 0)
                {
                    AppDelegate.RadAlertConfirm("You must choose at least 1 song to delete");
                    return;
                }

                // Only an explicit true answer goes on to the deletion.
                var result = AppDelegate.RadAlertConfirm("Are you sure you want to delete the selected songs - this action can NOT be undone?", Wellevia.Shared.Enums.RadWindowTypes.Confirm, NSAlertStyle.Warning);
                if (result != true) return;

                // Songs are deleted one by one, so an exception partway through leaves the earlier
                // songs deleted, is logged below, and skips Closing.
                foreach (var song in DuplicateSongs)
                {
                    song.DeleteSong();
                }

                Closing.RaiseSafe(this, EventArgs.Empty);
            }
            catch (Exception ex) { ErrorHandling.LogError(ex); }
        }

        [Action("CancelButton_Action:")]
        void CancelButton_Action(NSButton sender)
        {
            try
            {
                Closing.RaiseSafe(this, EventArgs.Empty);
            }
            catch (Exception ex) { ErrorHandling.LogError(ex); }
        }
		

		#endregion
        #region Public
		
		public void Load()
        {
            if (_Playlists == null) return;

            // Both closures capture this variable; DoWork replaces it with the filtered list, or
            // with null on failure, and the completion handler reads whatever it holds last.
            var duplicates = new List<DuplicateSongViewModel>();

            using (var bg = new BackgroundWorker())
            {
                bg.DoWork += (sender, args) =>
                {
                    using (var pool = new NSAutoreleasePool())
                    {
                        try
                        {
                            // Playlists whose Songs is null are skipped rather than throwing.
                            foreach (var playlist in _Playlists.Where(p => p.Songs != null))
                            {
                                foreach (var song in playlist.Songs)
                                {
                                    // Entries are per playlist, so one song in two playlists
                                    // yields two entries that share a URL.
                                    duplicates.Add(new DuplicateSongViewModel(playlist, song));
                                }
                            }

                            // Entries are grouped by Url and a key is kept when its group has more
                            // than one entry. With entries A/u1, A/u2 and B/u1, the groups are u1
                            // with 2 and u2 with 1, so only u1 is kept.
                            var duplicateUrls = duplicates.GroupBy(d => d.Url).Where(d => d.Count() > 1).Select(d => d.Key);

                            // Only entries with a repeated URL remain, ordered by Title and then
                            // PlaylistName. Continuing the example, A/u1 and B/u1 survive, with
                            // A's entry first when both titles match.
                            duplicates = duplicates.Where(d => duplicateUrls.Contains(d.Url)).OrderBy(d => d.Title).ThenBy(d => d.PlaylistName).ToList();
                        }
                        catch (Exception ex)
                        {
                            // Null marks the failure, and the completion handler reports it as
                            // having no duplicates and closes.
                            duplicates = null;
                            ErrorHandling.LogError(ex);
                        }
                    }
                };

                bg.RunWorkerCompleted += (sender, args) =>
                {
                    try
                    {
                        // An empty result or a failed scan shows an alert and raises Closing, so
                        // the owner never keeps an empty screen open.
                        if (duplicates == null || duplicates.Count() == 0)
                        {
                            AppDelegate.RadAlertConfirm("There are no duplicates to display");
                            Closing.RaiseSafe(this, EventArgs.Empty);
                            return;
                        }

                        duplicates.ForEach(d =>
                        {
                            // Entries are added one at a time in the sorted order built above.
                            SongsArrayController.AddObject(d);
                        });

                    }
                    catch (Exception ex) { ErrorHandling.LogError(ex); }
                };

                bg.RunWorkerAsync();
            }
        }		

		#endregion

        /// <summary>
        /// Disposes the array controller and both buttons and nulls their fields, so a second call
        /// does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (SongsArrayController != null)
            {
                SongsArrayController.Dispose();
                SongsArrayController = null;
            }

            if (CancelButton != null)
            {
                CancelButton.Dispose();
                CancelButton = null;
            }

            if (DeleteButton != null)
            {
                DeleteButton.Dispose();
                DeleteButton = null;
            }
        }
    }
}
