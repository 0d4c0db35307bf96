/*
 * Acts as a table's drag source and drop target for songs, passing dragged rows through the
 * pasteboard as one comma-separated string. WriteRowsWithIndexes packs the row indexes plus a
 * trailing boolean under a custom type. ValidateDrop and AcceptDrop accept only that type.
 * AcceptDrop unpacks the string into SongDragEventArgs and raises DropCompleted. IsDragEnabled and
 * IsDropEnabled switch each role on or off, and the trailing boolean records the negation of
 * IsDropEnabled on the source table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
	[Register("TableViewDataSource")]
    public partial class CustomTableViewDataSource : NSTableViewDataSource
    {
        #region Private Variables
        private bool _IsDragEnabled;

        private bool _IsDropEnabled;

        /// <summary>
        /// Pasteboard type shared by the write, validate and accept steps; DropTargetView registers
        /// and reads the same literal, so both must change together.
        /// </summary>
        private string _DragType = "SongViewModel";

        #endregion

        #region Constructors
        public CustomTableViewDataSource ()
        {
        }
        #endregion

        #region Public Variables

        public bool IsDragEnabled
        {
            get
            {
                return _IsDragEnabled;
            }
            set
            {
                _IsDragEnabled = value;
            }
        }
        public bool IsDropEnabled
        {
            get
            {
                return _IsDropEnabled;
            }
            set
            {
                _IsDropEnabled = value;
            }
        }
        #endregion
        #region Set Events
        public event EventHandler<SongDragEventArgs> DropCompleted;
        #endregion

        [Export("dragImageForRowsWithIndexes:tableColumns:event:offset:")]
        public NSImage DragImageForRowsWithIndexes (NSIndexSet dragRows, NSTableColumn[] tableColumns, NSEvent dragEvent, PointF dragImageOffset)
        {
            // Every drag shows the same image, whatever rows or columns are dragged.
            return new NSImage(ImageHelper.Add);
        }

        #region Dragging
        [Export("tableView:writeRowsWithIndexes:toPasteboard:")]
        public bool WriteRowsWithIndexes (NSTableView table, NSIndexSet rowIndexes, NSPasteboard pboard)
        {
            try
            {
                // Returning false cancels the drag, so nothing reaches the pasteboard unless
                // dragging is enabled and the user is paid.
                if(!IsDragEnabled ||
                   !AppDelegate.IsCurrentUserPaid) {
                    return false;
                }
                string indexes = string.Empty;
                // The separator goes before every index but the first, so rows 2 and 5 give "2,5".
                foreach(uint index in rowIndexes) {
                    indexes += string.Format("{0}{1}", !string.IsNullOrEmpty(indexes) ? "," : string.Empty, index);
                }
                indexes += string.Format (",{0}", (!IsDropEnabled).ToString ()); // Is Dragging from Search is used for knowing when to disable drop area
                // Rows 2 and 5 from a table with drop disabled give "2,5,True"; bool.ToString
                // writes "True" or "False", which bool.TryParse reads back on drop.
                pboard.SetStringForType (indexes, _DragType);
                return true;
            }
            catch(Exception ex)
            {
                // Any exception is logged and the method falls through to return false, cancelling
                // the drag.
                ErrorHandling.LogError(ex);
            }
            return false;
        }

        [Export("tableView:validateDrop:proposedRow:proposedDropOperation:")]
        public override NSDragOperation ValidateDrop (NSTableView table, NSDraggingInfo draggingInfo, int row, NSTableViewDropOperation dropOperation)
        {
            try
            {
                if(!IsDropEnabled) {
					return (NSDragOperation.None);
                }
                // Generic is offered only when the pasteboard carries the song type; any other
                // drag, or an exception, yields None.
                bool isValid = Array.IndexOf(draggingInfo.DraggingPasteboard.Types, _DragType) >= 0;
                if(isValid) {
                    return (NSDragOperation.Generic);
                }
            }
            catch(Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
            return (NSDragOperation.None); 
        }

        [Export("tableView:acceptDrop:row:dropOperation:")]
        public override bool AcceptDrop(NSTableView table, NSDraggingInfo draggingInfo, int row, NSTableViewDropOperation dropOperation)
        {
            try
            {
                if(!IsDropEnabled) {return false;}
                bool isValid = Array.IndexOf(draggingInfo.DraggingPasteboard.Types, _DragType) >= 0;
                if(!isValid) {return false;}
                // Splitting can produce empty parts, for example ",True" when no rows were
                // written; these fail both parses below and are skipped.
                var dragIndexes = draggingInfo.DraggingPasteboard.GetStringForType(_DragType).Split(new char[] {','});
                var args = new SongDragEventArgs(){DragIndexes=new List<int>()};
                foreach(string index in dragIndexes) {
                    int i=-1;bool isSourceSearch=false;
                    // Integers are tried first, so numeric parts become indexes and only the
                    // trailing "True" or "False" sets IsSourceSearch. "2,5,True" gives DragIndexes
                    // [2, 5] and IsSourceSearch true. Other text is ignored.
                    if(int.TryParse(index,out i)) {
                        args.DragIndexes.Add(i);
                    }
                    else if(bool.TryParse(index,out isSourceSearch)) {
                        args.IsSourceSearch=isSourceSearch;
                    }
                }
                // The drop row and operation are not passed on, PlaylistVM is left unset, and the
                // sender is null.
                DropCompleted.RaiseSafe(null,args);
                return true;
            }
            catch(Exception ex)
            {
                ErrorHandling.LogError(ex);
            }

            return false;
        }
        #endregion

        [Export("numberOfRowsInTableView:")]
        public int NumberOfRowsInTableView (NSTableView table)
        { 
			// The table always reports zero rows from this data source.
			return 0;
        }
    }
}
