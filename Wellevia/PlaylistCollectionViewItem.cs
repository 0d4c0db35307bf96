/*
 * Hosts a Playlist view inside a collection view item and keeps it in step with the
 * PlaylistViewModel given as the represented object. LoadView creates the view and forwards its
 * song drops to the view model. Assigning RepresentedObject moves the PropertyChanged subscription
 * to the new view model and pushes its name into the view. Assigning Selected mirrors the
 * selection into the view model and switches the folder image. SetIcons chooses the status marks
 * for two icon slots from the syncing, downloading, iTunes, playing and song state, and it runs
 * again on selection changes and on changes to the properties it reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Wellevia.Shared;
using Wellevia.Shared.Enums;
using Wellevia.Audio;
using MonoMac.ObjCRuntime;
using System.Drawing;
using System.ComponentModel;

namespace Wellevia
{
    public class PlaylistCollectionViewItem : NSCollectionViewItem
    {
        /// <summary>
        /// One shared instance is stored as the represented object whenever null is assigned, so
        /// the base property never receives null.
        /// </summary>
        private static readonly NSString EMPTY_NSSTRING = new NSString(string.Empty);

        public PlaylistCollectionViewItem() : base() { }

        public PlaylistCollectionViewItem(IntPtr ptr) : base(ptr) { }

        /// <summary>
        /// Created in LoadView and null until then, which is why both property setters check it
        /// before touching the view.
        /// </summary>
        private Playlist _PlaylistView;
        /// <summary>
        /// The bound view model; this item stays subscribed to its PropertyChanged only while it is
        /// held here.
        /// </summary>
        private PlaylistViewModel _PlaylistVM;

        public override bool Selected
        {
            get
            {
                return base.Selected;
            }
            set
            {
                // Base is assigned first so that SetIcons, run below, reads the new value through
                // Selected.
                base.Selected = value;

                if (_PlaylistVM != null)
                {
                    // The view model's IsSelected setter then raises its Selected event, and on
                    // deselection it also clears EditName.
                    _PlaylistVM.IsSelected = value;
                }

                if (_PlaylistView != null)
                {
                    // Open folder when selected, closed folder otherwise.
                    string folderImagePath = value ? ImageHelper.FolderBlack_Open_72x72 : ImageHelper.FolderBlack_72x72;
                    _PlaylistView.Image = new NSImage(folderImagePath);

                    SetIcons();
                }
            }
        }
        public override NSObject RepresentedObject
        {
            get
            {
                return base.RepresentedObject;
            }
            set
            {
                // Detach from the previous view model first, so changes in a playlist that is no
                // longer shown stop redrawing this item.
                if (_PlaylistVM != null)
                {
                    _PlaylistVM.PropertyChanged -= PlaylistVM_PropertyChanged;
                    _PlaylistVM = null;
                }
                if (value == null)
                {
                    // _PlaylistVM stays null here, so every icon helper reports false and SetIcons
                    // returns early.
                    base.RepresentedObject = EMPTY_NSSTRING;
                }
                else
                {
                    base.RepresentedObject = value;

                    // Only a PlaylistViewModel is bound; any other object is stored in base but
                    // leaves _PlaylistVM null.
                    if (value is PlaylistViewModel)
                    {
                        _PlaylistVM = value as PlaylistViewModel;
                        _PlaylistVM.PropertyChanged += new PropertyChangedEventHandler(PlaylistVM_PropertyChanged);

                        // If the view is not loaded yet, the view model is only recorded and the
                        // view is not updated here.
                        if (_PlaylistView != null)
                        {
                            _PlaylistView.PlaylistVM = _PlaylistVM;
                            _PlaylistView.SetupControls(_PlaylistVM.Name, _PlaylistVM.EditName);

                            SetIcons();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forwards a drop on the view to the view model, which puts itself on the args before
        /// raising its own DropCompleted.
        /// </summary>
        protected void PlaylistView_DropCompleted(object sender, SongDragEventArgs e)
        {
            _PlaylistVM.RaiseDropCompleted(e);
        }

        /// <summary>
        /// Builds the view in code. The drop handler is attached before the view is assigned to the
        /// item.
        /// </summary>
        public override void LoadView()
        {
            this._PlaylistView = new Playlist();
            _PlaylistView.DropCompleted += new EventHandler<SongDragEventArgs>(PlaylistView_DropCompleted);
            this.View = _PlaylistView;
        }

        /// <summary>
        /// Downloading takes precedence: the iTunes mark is hidden while any song downloads.
        /// </summary>
        private bool GetIsVisibleiTunesIcon()
        {
            if (_PlaylistVM == null)
                return false;
            
            return (_PlaylistVM.IsiTunesImageVisible && !_PlaylistVM.IsDownloading);
        }

        private bool GetIsVisibleDownloadingIcon()
        {
            if (_PlaylistVM == null)
                return false;

            return (_PlaylistVM.IsDownloading);
        }

        private bool GetIsVisiblePlayingIcon()
        {
            if (_PlaylistVM == null)
                return false;

            return (_PlaylistVM.IsPlaying);
        }

        /// <summary>
        /// Only for a selected item that has songs. The condition !iTunes || !playing is false only
        /// when both marks show; for example, hasSongs true, iTunes true and playing false gives
        /// true.
        /// </summary>
        private bool GetIsVisibleListIcon()
        {
            if (Selected == false || _PlaylistVM == null)
                return false;

            bool hasSongs = _PlaylistVM.HasSongs;

            bool isiTunesImageVisible = GetIsVisibleiTunesIcon();
            bool isPlayingImageVisible = GetIsVisiblePlayingIcon();

            bool isListImageVisible = hasSongs && (!isiTunesImageVisible || !isPlayingImageVisible);

            return isListImageVisible;
        }

        /// <summary>
        /// Only for a selected item that has no songs and shows neither the iTunes mark nor the
        /// playing mark.
        /// </summary>
        private bool GetIsVisibleEmptyIcon()
        {
            if (Selected == false || _PlaylistVM == null)
                return false;

            bool hasSongs = _PlaylistVM.HasSongs;

            bool isiTunesImageVisible = GetIsVisibleiTunesIcon();
            bool isPlayingImageVisible = GetIsVisiblePlayingIcon();

            bool isEmptyIconVisible = (!hasSongs && !isiTunesImageVisible && !isPlayingImageVisible);

            return isEmptyIconVisible;
        }

        /// <summary>
        /// Fills two slots from left to right, and whiteIconCount counts the filled slots, at most
        /// 2. Slot 1 takes syncing, downloading or iTunes, in that priority; syncing also uses the
        /// iTunes image. The playing mark takes the first free slot. When the item is selected, the
        /// list or empty mark takes the next free slot. Unused slots get blank images.
        /// </summary>
        private void SetIcons()
        {
            if (_PlaylistView == null || _PlaylistVM == null || _PlaylistView.Icon1View == null || _PlaylistView.Icon2View == null)
                return;

            bool isDownloadingVisible = GetIsVisibleDownloadingIcon();

            bool isiTunesImageVisible = GetIsVisibleiTunesIcon();
            bool isPlayingImageVisible = GetIsVisiblePlayingIcon();
            bool isListImageVisible = GetIsVisibleListIcon();

            bool isEmptyIconVisible = GetIsVisibleEmptyIcon();

            int whiteIconCount = 0;

            // The slot is reset to 20x20 on each pass. Only the empty mark widens it to 40, and
            // the size read further down carries that width into both frames.
            _PlaylistView.Icon1View.Frame = new RectangleF(30, 55, 20, 20);

            if (_PlaylistVM.IsSyncing)
            {
                whiteIconCount++;
                _PlaylistView.Icon1 = GetImage(PlaylistImageType.iTunes, Selected);
            }
            else if (isDownloadingVisible)
            {
                whiteIconCount++;
                _PlaylistView.Icon1 = GetImage(PlaylistImageType.Download, Selected);
            }
            else if (isiTunesImageVisible)
            {
                whiteIconCount++;
                _PlaylistView.Icon1 = GetImage(PlaylistImageType.iTunes, Selected);
            }

            if (isPlayingImageVisible)
            {
                if (whiteIconCount == 0)
                {
                    _PlaylistView.Icon1 = GetImage(PlaylistImageType.Playing, Selected);
                }
                else
                {
                    _PlaylistView.Icon2 = GetImage(PlaylistImageType.Playing, Selected);
                }

                whiteIconCount++;
            }

            // With two slots already filled, nothing more is added for selection.
            if (Selected == true)
            {
                if (whiteIconCount == 0)
                {
                    if (isListImageVisible)
                    {
                        whiteIconCount++;
                        _PlaylistView.Icon1 = GetImage(PlaylistImageType.Selected, Selected);
                    }
                    else if (isEmptyIconVisible)
                    {
                        whiteIconCount++;
                        _PlaylistView.Icon1 = GetImage(PlaylistImageType.Empty, Selected);
                        _PlaylistView.Icon1View.Frame = new RectangleF(30, 55, 40, 20);
                    }
                }
                else if (whiteIconCount == 1)
                {
                    if (isListImageVisible)
                    {
                        whiteIconCount++;
                        _PlaylistView.Icon2 = GetImage(PlaylistImageType.Selected, Selected);
                    }
                }
            }

            // Blank images clear marks left over from an earlier pass.
            if (whiteIconCount == 0)
            {
                _PlaylistView.Icon1 = GetImage(PlaylistImageType.Blank, Selected);
                _PlaylistView.Icon2 = GetImage(PlaylistImageType.Blank, Selected);
            }
            else if (whiteIconCount == 1)
            {
                _PlaylistView.Icon2 = GetImage(PlaylistImageType.Blank, Selected);
            }

            // x is 30 when the empty mark shows or both slots are used, otherwise 40; y is 55 when
            // selected, otherwise 40. Example: selected, iTunes and playing give a count of 2, so
            // slot 1 sits at (30,55) and slot 2 at (50,55); a single mark on an unselected item
            // sits at (40,40).
            float x = (isEmptyIconVisible || whiteIconCount == 2) ? 30f : 40f;
            float y = (Selected) ? 55f : 40f;

            float iconHeight = _PlaylistView.Icon1View.Frame.Height;
            float iconWidth = _PlaylistView.Icon1View.Frame.Width;
            _PlaylistView.Icon1View.Frame = new RectangleF(x, y, iconWidth, iconHeight);

            // Slot 2 always sits at x 50 and takes slot 1's size.
            x = 50f;
            _PlaylistView.Icon2View.Frame = new RectangleF(x, y, iconWidth, iconHeight);
        }

        /// <summary>
        /// The selected state uses the plain images and the unselected state the _White variants.
        /// The empty and list marks have a single image each. Blank, or any value not listed,
        /// yields an image built from an empty path.
        /// </summary>
        private static NSImage GetImage(PlaylistImageType playlistImageType, bool isSelected)
        {
            switch (playlistImageType)
            {
                case PlaylistImageType.Download:
                    return new NSImage(isSelected ? ImageHelper.Playlist_Download : ImageHelper.Playlist_Download_White);

                case PlaylistImageType.Empty:
                    return new NSImage(ImageHelper.Playlist_Empty);

                case PlaylistImageType.iTunes:
                    return new NSImage(isSelected ? ImageHelper.Playlist_Apple : ImageHelper.Playlist_Apple_White);

                case PlaylistImageType.Playing:
                    return new NSImage(isSelected ? ImageHelper.Playlist_Music : ImageHelper.Playlist_Music_White);

                case PlaylistImageType.Selected:
                    return new NSImage(ImageHelper.Playlist_List);

                case PlaylistImageType.Blank:
                default:
                    return new NSImage(string.Empty);
            }
        }

        /// <summary>
        /// Redraws only for the five properties that SetIcons reads; a Name change does not pass
        /// through here. Exceptions are logged rather than passed back to the code raising the
        /// event.
        /// </summary>
        protected void PlaylistVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                string[] propertyNames = { "IsDownloading", "IsiTunesImageVisible", "IsPlaying", "HasSongs", "IsSyncing" };

                if (propertyNames.Contains(e.PropertyName))
                    SetIcons();
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }
    }
}
