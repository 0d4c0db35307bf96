/*
 * A 100 by 100 drop-target tile for one playlist, showing a folder image, a name label, two small
 * icons and a shared context menu. SetupControls builds these once and must run after PlaylistVM
 * is set, because two menu items bind their enabled state to it. Before setup, the image
 * properties only store their values; afterwards they also update the views. Menu items and
 * double-clicks route to view-model actions, and renaming goes through editing the label until
 * EditingEnded. Dispose releases the subviews, menu, images and the view model.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using MonoMac.AppKit;
using MonoMac.CoreAnimation;
using MonoMac.Foundation;
using Wellevia.Shared.Enums;

namespace Wellevia
{
    public partial class Playlist : DropTargetView
    {
        #region Private Variables

        private NSImage _Icon1;
        private NSImageView _Icon1View;
        private NSImage _Icon2;
        private NSImageView _Icon2View;
        private NSImage _Image;
        private PlaylistImageView _ImageView;
        /// <summary>
        /// Set on the first SetupControls call; later calls return at once, even with a different
        /// name.
        /// </summary>
        private bool _IsSetup;
        /// <summary>
        /// Created lazily and reused, so the stop handler is attached only once.
        /// </summary>
        private CABasicAnimation _SpinAnimation;
        public NSMenu MenuPlaylist;
        public NSMenuItem MenuItemDelete;
        public NSMenuItem MenuItemEdit;
        public NSMenuItem MenuItemExport;
        public NSMenuItem MenuItemSync;
        public PlaylistTextField PlaylistNameLabel;

        #endregion

        #region Constructors
        public Playlist()
            : base(new RectangleF(0, 0, 100, 100))
        {
        }
        #endregion

        public PlaylistViewModel PlaylistVM { get; set; }

        /// <summary>
        /// Before setup this only stores the value, and SetupControls then replaces it with the
        /// folder image.
        /// </summary>
        public NSImage Image
        {
            get { return _Image; }
            set { 
                _Image = value; 
                if(_ImageView != null) {
                    _ImageView.Image = value;
                }
            }
        }

        /// <summary>
        /// Before setup this only stores the value, and SetupControls replaces it with an empty
        /// image; the same holds for Icon2.
        /// </summary>
        public NSImage Icon1 
        { 
            get { return _Icon1; } 
            set {
                _Icon1 = value;
                if(_Icon1View != null) {
                    _Icon1View.Image = value;
                }
            }
        }

        public NSImage Icon2
        {
            get { return _Icon2; }
            set
            {
                _Icon2 = value;
                if (_Icon2View != null)
                {
                    _Icon2View.Image = value;
                }
            }
        }

        public NSImageView Icon1View
        {
            get { return _Icon1View; }
        }

        public NSImageView Icon2View
        {
            get { return _Icon2View; }
        }

        #region Event Handlers
        /// <summary>
        /// Like the other menu handlers, this assumes PlaylistVM is set.
        /// </summary>
        protected void miDelete_Clicked (object sender, EventArgs e)
        {
            PlaylistVM.RaiseDeleting ();
        }

        /// <summary>
        /// Reached from the Edit menu item and from double-clicks on the image and the label. It
        /// turns the label into a bordered, editable field and focuses it;
        /// PlaylistNameLabel_EditingEnded undoes this.
        /// </summary>
        public void miEdit_Clicked (object sender, EventArgs e)
        {
            PlaylistNameLabel.Bordered = true;
            PlaylistNameLabel.Editable = true;
            PlaylistNameLabel.BecomeFirstResponder ();
        }

        protected void miExport_Clicked (object sender, EventArgs e)
        {
            PlaylistVM.RaiseExporting ();
        }

        protected void miSync_Clicked (object sender, EventArgs e)
        {
			PlaylistVM.IsSyncing = false; // Set to false since there's no other way to indicate that we're done syncing
            // After clearing the flag, the sync request goes to the view model.
            PlaylistVM.RaiseSyncToiTunesInitiated ();
        }

        protected void PlaylistNameLabel_EditingEnded(object sender, EventArgs e)
        {
            // The label leaves edit mode before the null check, so it returns to normal even
            // without a view model.
            PlaylistNameLabel.Bordered = false;
            PlaylistNameLabel.Editable = false;
            if(PlaylistVM == null) {return;}
            
            // RenameDirectory reports failure as error text; an empty or null result means the
            // rename succeeded.
            string error = PlaylistVM.RenameDirectory(PlaylistNameLabel.StringValue);
            if(!string.IsNullOrEmpty(error)) {
                AppDelegate.RadAlertConfirm(error);
            }
            // Cleared whether the rename succeeded or not.
            PlaylistVM.EditName = false;
        }

        protected void SpinAnimation_AnimationStopped (object sender, CAAnimationStateEventArgs e)
        {
            // When the spin finishes, the flag is cleared and a sync is requested, as the Sync
            // menu item does.
            PlaylistVM.IsSyncing = false;
            PlaylistVM.RaiseSyncToiTunesInitiated ();
        }
        #endregion

        #region Private Methods
        private CABasicAnimation CreateSpinAnimation ()
        {
            if (_SpinAnimation == null)
            {
                _SpinAnimation = new CABasicAnimation ();
                _SpinAnimation.Duration = 1;
                _SpinAnimation.TimingFunction = new CAMediaTimingFunction (0, 0, 0, 0);
				// Stop Animation action
				_SpinAnimation.AnimationStopped += SpinAnimation_AnimationStopped;
            }
			return _SpinAnimation;
        }

        private void SpinIcon ()
        {
            // Keying the animation to frameCenterRotation makes the animator's rotation change
            // below use it.
            var properties = NSDictionary.FromObjectAndKey (CreateSpinAnimation (), (NSString)"frameCenterRotation");
            Icon1View.Animations = properties;
            // 1080 degrees is three full turns from the current rotation.
            float x = Icon1View.FrameCenterRotation + 1080;
            Icon1View.Animator.FrameCenterRotation = x;
        }
        #endregion

        #region Public Methods

        #region Setup Controls
        public void SetupControls(string stringValue, bool edit = false)
        {
            if(_IsSetup) {return;}
            _IsSetup = true;
			// Replaces any image assigned through Image before setup.
			var strImage = ImageHelper.FolderBlack_72x72;
			_Image = new NSImage(strImage);
            // 14 + 72 + 14 = 100, so the 72-point image is centred horizontally in the tile.
            _ImageView = new PlaylistImageView(new RectangleF(14, 14, 72, 72));
            _ImageView.DoubleClicked += miEdit_Clicked;
            _ImageView.Image = _Image;
            AddSubview(_ImageView);

            // Spans the full tile width in the top 20 points, since AppKit's y axis grows upward.
            PlaylistNameLabel = new PlaylistTextField(new RectangleF(0,80, 100, 20)) {
                BackgroundColor=NSColor.Clear,
                Alignment=NSTextAlignment.Center,
                AllowsEditingTextAttributes=false,
                Bordered=false,
                Editable=false,
                StringValue=stringValue
            };
            PlaylistNameLabel.DoubleClicked += miEdit_Clicked;
            AddSubview(PlaylistNameLabel);

            _Icon1 = new NSImage();
            // Two 20-point icons at x 30 and 50 fill 30 to 70, centring the pair in the 100-point
            // tile.
            _Icon1View = new NSImageView(new RectangleF(30, 55, 20, 20));
            _Icon1View.Image = _Icon1;
            AddSubview(_Icon1View);

			_Icon2 = new NSImage();
            _Icon2View = new NSImageView(new RectangleF(50, 55, 20, 20));
            _Icon2View.Image = _Icon2;
            AddSubview(_Icon2View);

            MenuPlaylist = new NSMenu("PlaylistMenu");
            MenuPlaylist.AutoEnablesItems = true;
            MenuPlaylist.AllowsContextMenuPlugIns = true;

            MenuItemEdit = new NSMenuItem ("Edit Playlist", miEdit_Clicked);
            MenuItemEdit.Enabled = true;
            MenuPlaylist.AddItem (MenuItemEdit);

            MenuItemExport = new NSMenuItem("Export Playlist", miExport_Clicked);
            // Key-value binding keeps Export enabled only while PlaylistVM.HasSongs is true; Sync
            // is bound the same way.
            MenuItemExport.Bind("enabled", PlaylistVM, "HasSongs", null);
            MenuPlaylist.AddItem (MenuItemExport);

            MenuItemSync = new NSMenuItem("Sync to iTunes", miSync_Clicked);
            MenuItemSync.Bind("enabled", PlaylistVM, "HasSongs", null);
            MenuPlaylist.AddItem (MenuItemSync);

            MenuItemDelete = new NSMenuItem("Delete Playlist", miDelete_Clicked);
            MenuItemDelete.Enabled = true;
            MenuPlaylist.AddItem (MenuItemDelete);

            // One menu serves every subview, so a right-click anywhere on the tile shows it.
            _ImageView.Menu = MenuPlaylist;
            _Icon1View.Menu = MenuPlaylist;
            _Icon2View.Menu = MenuPlaylist;
            PlaylistNameLabel.Menu = MenuPlaylist;

            PlaylistNameLabel.EditingEnded += PlaylistNameLabel_EditingEnded;

            // For a new playlist, edit mode starts after a one-second wait on a background thread,
            // in the worker's completion handler.
            if (edit)
            {
                using (BackgroundWorker bw = new BackgroundWorker ())
                {
                    bw.DoWork += (s, args) => {
                        // Background threads need their own autorelease pool for Objective-C
                        // objects.
                        using (var pool = new NSAutoreleasePool ())
                        {
                            System.Threading.Thread.Sleep(1000);
                        }
                    };
                    bw.RunWorkerCompleted += (s, args) => {
                        miEdit_Clicked(MenuItemEdit,EventArgs.Empty);
                    };
                    bw.RunWorkerAsync ();
                }
            }
        }
        #endregion

        #endregion

        #region Disposal
        /// <summary>
        /// Menu items go before their menu and views before their images. PlaylistVM is disposed
        /// too, so the tile owns its view model, but the reference is not cleared.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if(MenuItemDelete != null) {
                    MenuItemDelete.Dispose ();
                    MenuItemDelete = null;
                }
                if(MenuItemEdit != null) {
                    MenuItemEdit.Dispose ();
                    MenuItemEdit = null;
                }
                if(MenuItemExport != null) {
                    MenuItemExport.Dispose ();
                    MenuItemExport = null;
                }
                if(MenuItemSync != null) {
                    MenuItemSync.Dispose ();
                    MenuItemSync = null;
                }
                if(MenuPlaylist != null) {
                    MenuPlaylist.Dispose ();
                    MenuPlaylist = null;
                }
                if(_ImageView != null) {
                    _ImageView.Dispose ();
                    _ImageView = null;
                }
                if(_Icon1View != null) {
                    _Icon1View.Dispose ();
                    _Icon1View = null;
                }
                if(_Icon2View != null) {
                    _Icon2View.Dispose ();
                    _Icon2View = null;
                }
                if(PlaylistNameLabel != null) {
                     PlaylistNameLabel.Dispose ();
                     PlaylistNameLabel = null;
                }
                if(_Image != null) {
                    _Image.Dispose ();
                    _Image = null;
                }
                if(_Icon1 != null) {
                    _Icon1.Dispose ();
                    _Icon1 = null;
                }
                if(_Icon2 != null) {
                    _Icon2.Dispose ();
                    _Icon2 = null;
                }
                if(PlaylistVM != null) {
                    PlaylistVM.Dispose ();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
