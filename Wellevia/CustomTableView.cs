/*
 * Builds an AppKit table of songs whose rows, selection and sort order are bound to an
 * NSArrayController, with a fixed column layout chosen by a grid type. The constructor taking a
 * controller and a type stores both, runs the shared setup that attaches a data source and a
 * delegate, adds the playlist or search-preview columns, and only then binds the table itself to
 * the controller. Drop, tool-tip and selection events from the data source and delegate are
 * re-raised as the table's own events. Dragging replaces the drag image with a fixed audio icon.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Wellevia;
using System.Drawing;
using Wellevia.Shared.Enums;

namespace Wellevia
{
	public class CustomTableView : NSTableView
	{
		#region Constructors

		public CustomTableView (RectangleF frameRect) : base (frameRect)
		{
			Initialize ();
		}

		public CustomTableView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		public CustomTableView (NSObjectFlag t) : base (t)	
		{
			Initialize ();
		}

		public CustomTableView ()
		{
			Initialize ();
		}

		public CustomTableView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		/// <summary>
		/// ArrayController and GridViewType are set before Initialize because it reads both: one is
		/// handed to the delegate and the other decides whether drops are enabled. Columns bind to
		/// the controller, so they also need it first. Types other than Playlist and SearchPreview
		/// get no columns but are still bound.
		/// </summary>
		public CustomTableView (NSArrayController arrayController, GridViewTypes type)
		{
			ArrayController = arrayController;
			GridViewType = type;
			Initialize ();

			switch (type)
			{
				case GridViewTypes.Playlist:
				{
					CreatePlaylistGrid ();
					break;
				}
				case GridViewTypes.SearchPreview:
				{
					CreateSearchPreviewGrid ();
					break;
				}
				default:
				{
					break;
				}
			}
			BindTable ();
		}
		#endregion

		#region Events

		public event EventHandler<SongDragEventArgs> DropCompleted;

		public event EventHandler<SongEventArgs> ShowToolTip;

		public event EventHandler<SongEventArgs> SelectionChanged;

		#endregion

		#region Public Properties

		public GridViewTypes GridViewType
		{
			get;
			set;
		}

		public NSArrayController ArrayController
		{
			get;
			set;
		}

		/// <summary>
		/// The data source and delegate created in Initialize are held here, and the handlers at
		/// the end of the class forward their events.
		/// </summary>
		CustomTableViewDataSource _Datasource;
		PlaylistTableViewDelegate _Delegate;

		#endregion

		public override void DragImage (NSImage anImage, PointF viewLocation, SizeF initialOffset, NSEvent theEvent, NSPasteboard pboard, NSObject sourceObj, bool slideFlag)
		{
			// Every drag shows the same audio icon whatever image AppKit proposes. Only the X of
			// the drag location follows the mouse, converted from window to view coordinates,
			// while Y keeps the proposed value.
			anImage = new NSImage (ImageHelper.AudioFile_64x64);
			viewLocation.X = ConvertPointFromView (theEvent.LocationInWindow, null).X;
            
			base.DragImage (anImage, viewLocation, initialOffset, theEvent, pboard, sourceObj, slideFlag);
		}

		#region Public Methods

		public void AddColumnWithProperties (
			string title, float width = 64, NSCell cell = null, bool editable = false, 
			string binding = null, NSTextAlignment align = NSTextAlignment.Left, string sortDescriptor = null, 
			NSTableColumnResizing resize = NSTableColumnResizing.None)
		{
			// The identifier is the title with spaces removed, e.g. "Last Synced" gives
			// "LastSynced" and "Cover Art" gives "CoverArt".
			string titleWithoutSpaces = title.Replace (" ", string.Empty);
			NSTableColumn column = new NSTableColumn ()
			{
				DataCell = { Alignment = align },
				HeaderCell =  { Alignment = NSTextAlignment.Center, Title =  title },
				Identifier = titleWithoutSpaces,
				ResizingMask = resize
			};

			// A supplied cell replaces the default data cell, so the alignment set on the default
			// in the initializer is applied again to the new cell.
			if (cell != null)
			{
				column.DataCell = cell;
				cell.Alignment = align;
			}

			if (!String.IsNullOrEmpty (binding))
			{
				// Each cell shows the named property of the matching arranged object, e.g. binding
				// "Title" binds to "arrangedObjects.Title".
				column.Bind ("value", ArrayController, string.Format ("arrangedObjects.{0}", binding), null /* options */);
			}
			
			column.Editable = editable;
			column.Width = width;
			
			if (!String.IsNullOrEmpty (sortDescriptor))
			{
				// The header sorts by the given key, starting ascending, and that key can differ
				// from the displayed property: Duration shows DurationString but sorts by
				// DurationTotalSeconds.
				column.SortDescriptorPrototype = new NSSortDescriptor (sortDescriptor, true);
			}
			
			AddColumn (column);

		}

		#endregion

		#region Private Methods

		private void BindTable ()
		{
			// Binding sortDescriptors passes header sort clicks to the controller, which
			// rearranges its objects, and the content binding displays those arranged objects.
			this.Bind ("content", ArrayController, "arrangedObjects", null);
			this.Bind ("selectionIndexes", ArrayController, "selectionIndexes", null);
			this.Bind ("sortDescriptors", ArrayController, "sortDescriptors", null);
		}

		private void Initialize ()
		{
			// Multiple selection follows the paid flag as read once when the table is built; this
			// class does not update it later.
			AllowsMultipleSelection = AppDelegate.IsCurrentUserPaid;
			AutoresizesSubviews = true;
			AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin
				| NSViewResizingMask.HeightSizable | NSViewResizingMask.MaxYMargin;
			AllowsColumnReordering = true;
			AllowsColumnResizing = true;
			AllowsColumnSelection = true;
			AllowsEmptySelection = true;
			AllowsTypeSelect = true;
			UsesAlternatingRowBackgroundColors = true;
			this.FocusRingType = NSFocusRingType.None;
			SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.SourceList;
			ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.None;
			// Accepts drags carrying the "SongViewModel" pasteboard type or file names.
			this.RegisterForDraggedTypes (new string[] { "SongViewModel", "NSFilenamesPboardType" });

			_Datasource = new CustomTableViewDataSource
			{
				IsDragEnabled = true,
			};
			// Drag out is always enabled, but drop is enabled only for playlist grids. In the
			// constructors other than the controller-and-type one, GridViewType still holds its
			// default value when this check runs.
			if (GridViewType == GridViewTypes.Playlist)
			{
				_Datasource.IsDropEnabled = true;
			}

			_Datasource.DropCompleted += DataSource_DropCompleted;
			this.DataSource = _Datasource;

			_Delegate = new PlaylistTableViewDelegate ();
			// Likewise, the delegate gets a null controller unless ArrayController was set before
			// Initialize.
			_Delegate.ArrayController = ArrayController;

			_Delegate.ShowToolTip += Delegate_ShowToolTip;
			_Delegate.SelectionChanged += Delegate_SelectionChanged;

			this.Delegate = _Delegate;
		}

		private void CreateSearchPreviewGrid ()
		{
			AddColumnWithProperties ("Cover Art", align: NSTextAlignment.Center, width: 60f,
				cell: new NSImageCell (), editable: true, 
				binding: "CoverArt");
	        
			AddColumnWithProperties ("Title", align: NSTextAlignment.Left, width: 450f,
				binding: "Title", sortDescriptor: "Title");
	        
			AddColumnWithProperties ("Duration", align: NSTextAlignment.Center, width: 60f,
				binding: "DurationString", sortDescriptor: "DurationTotalSeconds");

			AddColumnWithProperties ("Play", width: 50f, align: NSTextAlignment.Center,
				cell: new NSImageCell (),
				editable: true, binding: "PlayButtonImage");

			AddColumnWithProperties ("Facebook", width: 60f, align: NSTextAlignment.Center,
				cell: new NSImageCell (),
				editable: true, binding: "FacebookButtonImage");

			// The Shift column uses a push-button cell with no value binding, so every row shows
			// the same "Shift" button.
			NSButtonCell shiftButtonCell = new NSButtonCell ("Shift");
			shiftButtonCell.BezelStyle = NSBezelStyle.SmallSquare;
			shiftButtonCell.SetButtonType (NSButtonType.MomentaryPushIn);

			AddColumnWithProperties ("Shift", width: 45f, align: NSTextAlignment.Center,
				cell: shiftButtonCell,
				editable: true);
	        
			// Rating is drawn as 0 to 5 rating marks and is read-only because its column is not
			// editable.
			NSLevelIndicatorCell levelIndicatorCell = new NSLevelIndicatorCell (NSLevelIndicatorStyle.RatingLevel)
			{
				MinValue = 0,
				MaxValue = 5,
				Alignment = NSTextAlignment.Center
			};
	        
			AddColumnWithProperties ("Rating", width: 130f, align: NSTextAlignment.Center,
				cell: levelIndicatorCell, editable: false, 
				binding: "Rating", sortDescriptor: "Rating");
		}

		private void CreatePlaylistGrid ()
		{
			AddColumnWithProperties ("Cover Art", align: NSTextAlignment.Center, width: 60f,
				cell: new NSImageCell (), editable: true, 
				binding: "CoverArt");
	        
			// Only the playlist Title column can be resized, by the user or by autoresizing; every
			// other column keeps the default of no resizing.
			AddColumnWithProperties ("Title", align: NSTextAlignment.Left, width: 450f,
				binding: "Title", sortDescriptor: "Title", resize: NSTableColumnResizing.UserResizingMask
			                        | NSTableColumnResizing.Autoresizing);
	        
			AddColumnWithProperties ("Duration", align: NSTextAlignment.Center, width: 60f,
				binding: "DurationString", sortDescriptor: "DurationTotalSeconds");

			AddColumnWithProperties ("Play", width: 50f, align: NSTextAlignment.Center,
				cell: new NSImageCell (),
				editable: true, binding: "PlayButtonImage");

			AddColumnWithProperties ("iTunes", width: 45f, align: NSTextAlignment.Center,
				cell: new NSImageCell (),
				editable: true, binding: "iTunesButtonImage");

			// Shows a date string but sorts by the separate SyncToiTunesLastDateInt property
			// rather than the displayed text.
			AddColumnWithProperties ("Last Synced", align: NSTextAlignment.Center, width: 150f,
				binding: "SyncToiTunesLastDateString", sortDescriptor: "SyncToiTunesLastDateInt");

			AddColumnWithProperties ("Edit", width: 30f, align: NSTextAlignment.Center,
				cell: new NSImageCell (),
				editable: true, binding: "EditButtonImage");

			AddColumnWithProperties ("Facebook", width: 60f, align: NSTextAlignment.Center,
				cell: new NSImageCell (),
				editable: true, binding: "FacebookButtonImage");

			AddColumnWithProperties ("Format", width: 45f, align: NSTextAlignment.Center,
				binding: "AudioTypeString", sortDescriptor: "AudioTypeString");

			AddColumnWithProperties ("Kbps", width: 60f, align: NSTextAlignment.Center,
				binding: "Kbps", sortDescriptor: "Kbps");

			AddColumnWithProperties ("Status", align: NSTextAlignment.Center, width: 150f,
				binding: "CacheProgressStatus", sortDescriptor: "CacheProgressStatus");

			AddColumnWithProperties ("Album", align: NSTextAlignment.Center, width: 64f,
				binding: "Album", sortDescriptor: "Album");

			AddColumnWithProperties ("Artist", align: NSTextAlignment.Center, width: 64f,
				binding: "Artist", sortDescriptor: "Artist");

			AddColumnWithProperties ("Genre", align: NSTextAlignment.Center, width: 64f,
				binding: "Genre", sortDescriptor: "Genre");
		}

		#endregion

		/// <summary>
		/// These three handlers re-raise the data source and delegate events from the table,
		/// passing the original sender and args through unchanged.
		/// </summary>
		protected void DataSource_DropCompleted (object sender, SongDragEventArgs e)
		{
			DropCompleted.RaiseSafe (sender, e);
		}

		protected void Delegate_ShowToolTip (object sender, SongEventArgs e)
		{
			ShowToolTip.RaiseSafe (sender, e);
		}

		protected void Delegate_SelectionChanged (object sender, SongEventArgs e)
		{
            SelectionChanged.RaiseSafe(sender, e);
		}
	}
}
