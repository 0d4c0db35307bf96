/*
 * Acts as a table delegate that turns clicks on button-like cells into song actions. It looks up
 * the clicked row's song among the array controller's arranged objects and dispatches on the
 * column identifier. Cover-art clicks and forwarded tool-tip events surface through ShowToolTip,
 * and selection changes through SelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using Wellevia.Shared.Enums;

namespace Wellevia
{
	public class TestGridDelegate : NSTableViewDelegate
	{
		#region Constructors
		
		public TestGridDelegate ()
		{
		}
		
		#endregion

		public event EventHandler<SongEventArgs> ShowToolTip;

		public event EventHandler<SongEventArgs> HideToolTip;

		public event EventHandler<SongEventArgs> SelectionChanged;

		#region Public Properties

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
		
		#region Public Methods

		/// <summary>
		/// Returns false when there is no controller, the column has no identifier, or the row is
		/// past the arranged objects. Otherwise it returns true after any action, including for
		/// columns it ignores.
		/// </summary>
		[Export ("tableView:shouldTrackCell:forTableColumn:row:")]
		public bool ShouldTrackCellForRow (NSTableView tableView, NSCell cell, NSTableColumn tableColumn, int row)
		{
			if (ArrayController == null)
			{
				return false;
			}
			
			string identifier = tableColumn.Identifier != null ? tableColumn.Identifier.ToString () : string.Empty;
			
			if (String.IsNullOrEmpty (identifier))
			{
				return false;
			}
			
			SongViewModel song = Songs.ElementAtOrDefault (row);
			
			if (song == null)
			{
				return false;
			}
			
			// Identifiers such as "CoverArt" match those AddColumnWithProperties derives by
			// stripping spaces from titles like "Cover Art". Disabled songs ignore Play, Shift and
			// iTunes clicks.
			switch (identifier)
			{
				case "Play":
				{
					if (song.IsEnabled)
					{
						if (song.IsPlaying)
						{
							song.RaiseSongPauseClicked ();
						}
						else
						{
							song.RaiseSongPlayClicked ();
						}
					}
					break;
				}
				case "Shift":
				{
					if (song.IsEnabled)
					{
						song.RaiseDownloadClicked ();
					}
					break;
				}
				case "iTunes":
				{
					if (song.IsEnabled)
					{
						song.RaiseSyncToiTunesInitiated ();
					}
					break;
				}
				case "CoverArt":
				{
					float centerX = NSEvent.CurrentMouseLocation.X;
					float centerY = NSEvent.CurrentMouseLocation.Y;
					// A 16 by 16 rectangle at the screen mouse position, moved 20 points on each
					// axis, is passed as the sender; e.g. a mouse at (100, 200) gives an origin of
					// (120, 220).
					RectangleF rect = new RectangleF (centerX, centerY, 16, 16);
					rect.Offset (20, 20);
					ShowToolTip.RaiseSafe (rect, new SongEventArgs (song));
					break;
				}
				case "Edit":
				{
					break;
				}
			}
			return true;
		}

		#endregion
		
		#region Private Methods

		protected void SongView_ShowToolTip (object sender, SongEventArgs e)
		{
			ShowToolTip.RaiseSafe (sender, e);
		}

		protected void SongView_HideToolTip (object sender, SongEventArgs e)
		{
			HideToolTip.RaiseSafe (sender, e);
		}

		public override void SelectionDidChange (NSNotification notification)
		{
			// Both sender and args are null, so handlers cannot read the song from the args.
			SelectionChanged.RaiseSafe (null, null);
		}

		#endregion

	}
}
