/*
 * Declares a nib-loaded view holding outlets for a song array controller, a table view and a
 * scroll view.
 */
using System;
using System.Linq;

using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using Wellevia.Shared.Enums;

namespace Wellevia
{
	[Register ("TestGrid")]
	public class TestGrid : NSView
	{
		#region Constructors

		// Called when created from unmanaged code
		public TestGrid (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public TestGrid (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		#endregion
		
		#region Fields

		#endregion

		private void ReleaseDesignerOutlets ()
		{
			// Disposes each outlet that is set and clears it, so a second call finds nulls and
			// does nothing.
			if (SongsArrayController != null) {
				SongsArrayController.Dispose ();
				SongsArrayController = null;
			}
			if (TestTableView != null) {
				TestTableView.Dispose ();
				TestTableView = null;
			}
			if (GridScrollView != null) {
				GridScrollView.Dispose ();
				GridScrollView = null;
			}
		}
		
		[Outlet]
		private NSArrayController SongsArrayController { get; set; }

		[Outlet]
		private NSTableView TestTableView { get; set; }

		[Outlet]
		private NSScrollView GridScrollView { get; set; }

		void Initialize ()
		{
		}
	}
}
