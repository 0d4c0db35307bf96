using System;
using MonoMac.AppKit;
using MonoMac.CoreAnimation;

using MonoMac.Foundation;

namespace Wellevia {
	public class PlaylistIconCollectionViewItem : NSCollectionViewItem {
		PlaylistIcon _PlaylistIconView;
		PlaylistIconViewModel _PlaylistIconVM;

		static readonly NSString EMPTY_NSSTRING = new NSString(string.Empty);

		#region Constructors

		/// <summary>
		/// The view is created later, in LoadView.
		/// </summary>
		public PlaylistIconCollectionViewItem() {
		}

		// Called when created from unmanaged code
		public PlaylistIconCollectionViewItem(IntPtr handle) : base(handle) {
		}

		/// <summary>
		/// Gets or sets the Represented Object..
		/// </summary>
		/// <remarks>For .NET it's not generic anymore, you need to consider it can be null!</remarks>
		public override MonoMac.Foundation.NSObject RepresentedObject {
			// The base property never holds null: a null assignment stores an empty string object
			// instead.
			get {
				return base.RepresentedObject;
			}
			set {
				if (value == null) {			
					base.RepresentedObject = EMPTY_NSSTRING; 
				} else {
					// Required for interface-builder-based NSCollectionViewItems:
					// Make sure -.representedObject and .selected are KVO-compilant!
					base.RepresentedObject = value;

					// Only a PlaylistIconViewModel replaces the cached view model. Any other
					// object is stored on the base but leaves the previous model and image in
					// place.
					if (value is PlaylistIconViewModel) {
						_PlaylistIconVM = value as PlaylistIconViewModel;

						// The image is pushed only if LoadView has already run.
						if (_PlaylistIconView != null) {
							_PlaylistIconView.SetupControls(_PlaylistIconVM.GetImage());
						}
					}
				}
			}
		}

		public override void LoadView() {
			_PlaylistIconView = new PlaylistIcon();
			this.View = _PlaylistIconView;
		}

		#endregion
	}
}
