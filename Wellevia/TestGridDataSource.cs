/*
 * Serves as a table data source that writes dragged row indexes to the pasteboard under a
 * "SongViewModel" type. On drop, it parses them back into SongDragEventArgs raised through
 * DropCompleted. IsDragEnabled gates writing, IsDropEnabled gates validating and accepting, and
 * the negated drop flag also travels in the pasteboard string to mark a search source.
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
	[Register ("TestGridDataSource")]
	public class TestGridDataSource : NSTableViewDataSource
	{
		#region Constructors
		
		public TestGridDataSource ()
		{
		}

		#endregion
		#region Fields

		private string _DragType = "SongViewModel";
		private bool _IsDragEnabled;
		private bool _IsDropEnabled;

		#endregion

		public event EventHandler<SongDragEventArgs> DropCompleted;

		#region Public Properties

		public bool IsDragEnabled
		{
			get { return _IsDragEnabled; }
			set 
			{ 
				_IsDragEnabled = value; 
			}
		}

		public bool IsDropEnabled
		{
			get { return _IsDropEnabled; }
			set 
			{ 
				_IsDropEnabled = value; 
			}
		}

		NSArrayController _ArrayController;

		public NSArrayController ArrayController
		{
			get { return _ArrayController;}
			set 
			{
				_ArrayController = value;
			}
		}

		public IEnumerable<SongViewModel> Songs
		{
			get
			{
				return (ArrayController != null) ? ArrayController.ArrangedObjects ().Cast<SongViewModel> () 
					: new SongViewModel[0];
			}
		}

		#endregion

		[Export ("tableView:writeRowsWithIndexes:toPasteboard:")]
		public bool WriteRowsWithIndexes (NSTableView table, NSIndexSet rowIndexes, NSPasteboard pboard)
		{
			// Dragging out also requires a paid user.
			if (!IsDragEnabled || !AppDelegate.IsCurrentUserPaid)
			{
				return false;
			}

			// The payload is the comma-joined row indexes followed by the negated drop flag,
			// written as True or False.
			string rows = string.Join (",", rowIndexes) + "," + (!IsDropEnabled);//isSearchSource flag
			pboard.SetStringForType (rows, _DragType);
			return true;
		}
		
		[Export ("tableView:validateDrop:proposedRow:proposedDropOperation:")]
		public override NSDragOperation ValidateDrop (NSTableView table, NSDraggingInfo draggingInfo, 
			int row, NSTableViewDropOperation dropOperation)
		{
			if (!IsDropEnabled)
			{
				return NSDragOperation.None;
			}

			// Only drags whose pasteboard lists the "SongViewModel" type are offered as a copy;
			// file-name drags and all others get None.
			bool isAllowedType = Array.IndexOf (draggingInfo.DraggingPasteboard.Types, _DragType) >= 0;
			
			if (isAllowedType)
			{
				return NSDragOperation.Copy;
			}
			return NSDragOperation.None;
		}
		
		[Export ("tableView:acceptDrop:row:dropOperation:")]
		public override bool AcceptDrop (NSTableView table, NSDraggingInfo draggingInfo, int row, NSTableViewDropOperation dropOperation)
		{
			if (!IsDropEnabled)
			{
				return false;
			}

			bool isAllowedType = Array.IndexOf (draggingInfo.DraggingPasteboard.Types, _DragType) >= 0;

			if (!isAllowedType)
			{
				return false;
			}

			string[] dragRowIndexes = draggingInfo.DraggingPasteboard.GetStringForType (_DragType).Split (',');
			
			SongDragEventArgs args = new SongDragEventArgs () { DragIndexes = new List<int> () };
			
			foreach (string dragIndex in dragRowIndexes)
			{
				int intRow = -1;
				bool isSourceSearch = false;

				// A token is read as a row index if it is an integer, and otherwise as the
				// search-source flag. For example, "2,5,True" gives DragIndexes [2, 5] and
				// IsSourceSearch true, and tokens that parse as neither are skipped.
				if (int.TryParse (dragIndex, out intRow))
				{
					args.DragIndexes.Add (intRow);
				}
				else if (bool.TryParse (dragIndex, out isSourceSearch))
				{
					args.IsSourceSearch = isSourceSearch;
				}

			}
			// The event carries a null sender, and the drop is reported as accepted even when no
			// index parses.
			DropCompleted.RaiseSafe (null, args);

			return true;
		}
		
		[Export ("numberOfRowsInTableView:")]
		public int NumberOfRowsInTableView (NSTableView table)
		{
			// Reports zero rows for any table.
			return 0;
		}

	}
}
