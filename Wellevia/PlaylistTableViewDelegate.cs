/*
 * Table delegate that reads songs from an NSArrayController and turns clicks in particular columns
 * into song actions. The column identifier selects the action and the row index selects the song
 * in the controller's arranged order. Selection changes are forwarded as SelectionChanged, and
 * CoverArt clicks as ShowToolTip requests carrying a rectangle near the mouse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Wellevia
{
    public partial class PlaylistTableViewDelegate : NSTableViewDelegate
    {
        #region Private Variables
        private NSArrayController _ArrayController;
        #endregion

        #region Public Variables
        public NSArrayController ArrayController
        {
            get
            {
                return _ArrayController;
            }
            set
            {
                _ArrayController = value;
            }
        }
        public IEnumerable<SongViewModel> Songs
        {
            get
            {
                // Arranged objects give the sorted and filtered order, so row numbers line up with
                // it. With no controller the sequence is empty.
                return ArrayController != null ? ArrayController.ArrangedObjects().Cast<SongViewModel>() : new SongViewModel[0];
            }
        }
        #endregion
        #region Constructors
        public PlaylistTableViewDelegate()
        {
        }
        #endregion

        #region Set Events/Event Handler      
        #region Set Events
        public event EventHandler<SongEventArgs> SelectionChanged;
        public event EventHandler<SongEventArgs> ShowToolTip;
        #endregion

        #region Event Handlers
        /// <summary>
        /// Passes the original sender and arguments on unchanged.
        /// </summary>
        protected void SongView_ShowToolTip(object sender, SongEventArgs e)
        {
            ShowToolTip.RaiseSafe(sender, e);
        }
        #endregion
        #endregion

        public override void SelectionDidChange(MonoMac.Foundation.NSNotification notification)
        {
            // Both sender and arguments are null, so handlers must read the selection themselves.
            SelectionChanged.RaiseSafe(null, null);
        }

        /// <summary>
        /// Used as a click hook. It returns true whenever a song exists for the row, and false with
        /// no controller, no column identifier or a row out of range.
        /// </summary>
        [Export("tableView:shouldTrackCell:forTableColumn:row:")]
        public bool ShouldTrackCellForRow(NSTableView tableView, NSCell cell, NSTableColumn tableColumn, int row)
        {
            if (ArrayController == null) {return false;}
            string columnIdentifier = tableColumn.Identifier != null ? tableColumn.Identifier.ToString() : string.Empty;
            if(string.IsNullOrEmpty(columnIdentifier)) {return false;}
            // ElementAtOrDefault gives null for a row outside the arranged objects; the sequence
            // is cast again on each call.
            var song = Songs.ElementAtOrDefault(row);
            if(song == null) {return false;}
            switch (columnIdentifier)
            {
                case "Play":
                    // Play toggles the song: a playing song gets a pause request, any other gets a
                    // play request. Disabled songs ignore it.
                    if(song.IsEnabled) {
                        if (song.IsPlaying)
                        {
                            song.RaiseSongPauseClicked();
                        }
                        else {
                            song.RaiseSongPlayClicked();
                        }
                    }
                    break;

                case "Facebook":
                    if(song.IsEnabled) { 
                        song.RaiseFacebookShareClicked();
                    }
                    break;

                case "Shift":
                    if(song.IsEnabled) { 
                        song.RaiseDownloadClicked();
                    }
                    break;

                case "iTunes":
                    if(song.IsEnabled) { 
                        song.RaiseSyncToiTunesInitiated();
                    }
                    break;

                case "CoverArt":
                    float x = NSEvent.CurrentMouseLocation.X;
                    float y = NSEvent.CurrentMouseLocation.Y;
                    // The mouse at (500, 300) gives a 16-point rect at (520, 320), passed as the
                    // event's sender.
                    var rect = new System.Drawing.RectangleF(x,y,16,16);
                    rect.Offset(20, 20);
                    ShowToolTip.RaiseSafe(rect,new SongEventArgs(song));
                    break;

                case "Edit":
                    // Edit, unlike Play, Facebook, Shift and iTunes, is raised without checking
                    // IsEnabled.
                    song.RaiseEditClicked();
                    break;

                case "Status":
                    // A retry is raised only after caching has failed.
                    if(song.HasCachingFailed) {
                        song.RaiseDownloadRetry();
                    }
                    break;

                default:
                    break;
            }
            return true;
        }
    }
}
