/*
 * NSView that accepts dragged file names or songs and raises DropCompleted for song drops. Every
 * constructor registers the same two pasteboard types, so the view works whether it is loaded from
 * a nib or built in code. DraggingEntered admits a drag carrying either type. PerformDragOperation
 * reads only the song string, in the same "indexes,boolean" format that CustomTableViewDataSource
 * writes, and turns it into SongDragEventArgs.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System.Xml.Serialization;

namespace Wellevia
{
	[Register("DropTargetView")]
    public class DropTargetView : NSView
    {
        #region Constructors
        public DropTargetView (IntPtr handle) : base (handle) 
        {
            // Must match the type written by CustomTableViewDataSource, or song drags are never
            // offered to this view.
            RegisterForDraggedTypes (new string [] { "NSFilenamesPboardType", "SongViewModel" });
        }
        public DropTargetView(NSCoder coder) : base(coder)
        {
            RegisterForDraggedTypes (new string [] { "NSFilenamesPboardType", "SongViewModel" });
        }

        public DropTargetView(RectangleF rect) : base(rect)
        {
            RegisterForDraggedTypes (new string [] { "NSFilenamesPboardType", "SongViewModel" });
        }
        #endregion

        #region Set Events
        public event EventHandler<SongDragEventArgs> DropCompleted;
        #endregion

        [Export ("draggingEntered:")]
        public override NSDragOperation DraggingEntered (NSDraggingInfo sender)
        {
            NSPasteboard pboard = sender.DraggingPasteboard;
            bool isAbleToDrag = false;
            // Validate We can drop X files
            foreach (string dragtype in RegisteredDragTypes ()) {
                // Stops at the first registered type found on the pasteboard; one match is enough
                // to show the drop as allowed.
                isAbleToDrag = Array.IndexOf (pboard.Types, dragtype) >= 0;
                if(isAbleToDrag) {break;}
            }
            if (isAbleToDrag) {
                // Whether or not the drop will actually work is determined next in PerformDragOperation
                return NSDragOperation.Generic;
            }
            else {
                return NSDragOperation.None;
            }
        }

        [Export("performDragOperation:")]
        public override bool PerformDragOperation (NSDraggingInfo sender)
        {
            var pasteboard = sender.DraggingPasteboard;
            bool isValid = Array.IndexOf(pasteboard.Types, "SongViewModel") >= 0;
            if(isValid) {
                // "2,5,True" gives DragIndexes [2, 5] and IsSourceSearch true. Empty or unparsable
                // parts are skipped.
                var dragIndexes = pasteboard.GetStringForType ("SongViewModel").Split (new char [] {','});
                var dragArgs = new SongDragEventArgs (){DragIndexes=new List<int>()};
                foreach(string index in dragIndexes) {
                    int i = -1;
                    bool b = false;
                    if(int.TryParse(index, out i)) {
                        dragArgs.DragIndexes.Add(i);
                    }
                    else if(bool.TryParse(index, out b)) {
                        dragArgs.IsSourceSearch=b;
                    }
                }
                // The sender is null and PlaylistVM is not set; handlers must supply the target
                // playlist themselves.
                DropCompleted.RaiseSafe(null,dragArgs);
                return true;
            }
            // Drags carrying only file names pass DraggingEntered but end here with false, and no
            // event is raised.
            return false;
        }
    }
}
