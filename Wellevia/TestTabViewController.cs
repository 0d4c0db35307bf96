/*
 * Loads the TestTabView nib. Once it is awake, it gives the tab collection view a
 * TabBarCollectionViewItem prototype and fills the search array controller with fifteen new
 * SearchController objects.
 */
using System;

using MonoMac.AppKit;
using MonoMac.Foundation;
using System.Linq;

namespace Wellevia
{
	[Register ("TestTabViewController")]
	public class TestTabViewController : NSViewController
	{
		/// <summary>
		/// Disposes and clears each outlet that is set; the null checks make repeated calls do
		/// nothing.
		/// </summary>
		private void ReleaseDesignerOutlets ()
		{
			if (TabsCollectionView != null) {
				TabsCollectionView.Dispose ();
				TabsCollectionView = null;
			}
			if (SearchArrayController != null) {
				SearchArrayController.Dispose ();
				SearchArrayController = null;
			}
		}

		[Outlet]
		private NSCollectionView TabsCollectionView { get; set; }
		
		[Outlet]
		private NSArrayController SearchArrayController { get; set; }

		#region Constructors
		
		// Called when created from unmanaged code
		public TestTabViewController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public TestTabViewController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public TestTabViewController () : base ("TestTabView", NSBundle.MainBundle)
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
		}
		
		#endregion
		
		//strongly typed view accessor
		public new TestTabView View {
			get {
				return (TestTabView)base.View;
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			TabBarCollectionViewItem tabItemView = new TabBarCollectionViewItem ();
			
			TabsCollectionView.ItemPrototype = tabItemView;

			// The loop runs for i from 1 to 15 inclusive, so fifteen searches are added.
			for (int i = 1; i <= 15; i++)
			{
				SearchController search = new SearchController ();

				SearchArrayController.AddObject (search);
			}
		}
	}
}
