/*
 * Event arguments for a song drop: the dragged row indexes, whether the drag came from the search
 * table, and a playlist view model. The drop handlers in CustomTableViewDataSource and
 * DropTargetView fill the indexes and IsSourceSearch but leave PlaylistVM unset.
 */
using System;
using System.Collections.Generic;

namespace Wellevia
{
    public class SongDragEventArgs : EventArgs
    {
        #region Private Variables
        private bool _IsSourceSearch;
        private PlaylistViewModel _PlaylistVM;
        /// <summary>
        /// Null until assigned, so creators set a new list before adding indexes.
        /// </summary>
        private List<int> _DragIndexes;
        #endregion
        public SongDragEventArgs()
        {
        }
        #region Public Variables
        public bool IsSourceSearch
        {
            get
            {
                return _IsSourceSearch;
            }
            set
            {
                _IsSourceSearch = value;
            }
        }
        public PlaylistViewModel PlaylistVM
        {
            get
            {
                return _PlaylistVM;
            }
            set
            {
                _PlaylistVM = value;
            }
        }
        public List<int> DragIndexes
        {
            get
            {
                return _DragIndexes;
            }
            set
            {
                _DragIndexes = value;
            }
        }
        #endregion
    }
}
