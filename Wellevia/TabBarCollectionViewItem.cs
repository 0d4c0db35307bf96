/*
 * Supplies collection view items whose view is a TabBarItem, built in code: a 100 by 32 view
 * holding a 100 by 28 toggle button. RepresentedObject is never set to null; a null assignment
 * stores a shared empty NSString. GetImage maps a playlist image type and selection state to a
 * PlaylistIconImage.
 */
using System;
using System.Drawing;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Wellevia.Shared;
using Wellevia.Shared.Enums;

namespace Wellevia
{
	public class TabBarCollectionViewItem : NSCollectionViewItem
	{
		/// <summary>
		/// One instance shared by every item, stored in place of null.
		/// </summary>
		static readonly NSString EMPTY_NSSTRING = new NSString (string.Empty);

		TabBarItem _View;

		public TabBarCollectionViewItem () : base ()
		{

		}

		public TabBarCollectionViewItem (IntPtr ptr) : base (ptr)
		{

		}

		public override bool Selected {
			get {
				return base.Selected;
			}
			set {
				base.Selected = value;
			}
		}

		public override NSObject RepresentedObject {
			get {
				return base.RepresentedObject;
			}
			set {
				if (value == null)
					base.RepresentedObject = EMPTY_NSSTRING;
				else
					base.RepresentedObject = value;
			}
		}

		/// <summary>
		/// The view is built in code, not loaded from a nib, and kept in _View as well as View.
		/// </summary>
		public override void LoadView ()
		{
			_View = new TabBarItem ();
			View = _View;
		}

		private static PlaylistIconImage GetImage (PlaylistImageType playlistImageType, bool isSelected)
		{
			// Download, iTunes and Playing pick the plain image when selected and the White
			// variant otherwise; Empty and Selected use one image either way; Blank and any other
			// value get an empty path.
			switch (playlistImageType) {
			case PlaylistImageType.Download:
				return new PlaylistIconImage ((isSelected ? ImageHelper.Playlist_Download : ImageHelper.Playlist_Download_White), playlistImageType);
			case PlaylistImageType.Empty:
				return new PlaylistIconImage (ImageHelper.Playlist_Empty, playlistImageType);
			case PlaylistImageType.iTunes:
				return new PlaylistIconImage ((isSelected ? ImageHelper.Playlist_Apple : ImageHelper.Playlist_Apple_White), playlistImageType);
			case PlaylistImageType.Playing:
				return new PlaylistIconImage ((isSelected ? ImageHelper.Playlist_Music : ImageHelper.Playlist_Music_White), playlistImageType);
			case PlaylistImageType.Selected:
				return new PlaylistIconImage (ImageHelper.Playlist_List, playlistImageType);
			case PlaylistImageType.Blank:
				return new PlaylistIconImage (string.Empty, playlistImageType);
			default:
				return new PlaylistIconImage (string.Empty, playlistImageType);
			}
		}
	}

	public class TabBarItem : NSView
	{
		NSButton _TabButton;

		public TabBarItem () : base (new RectangleF (0f, 0f, 100f, 32f))
		{
			// In an unflipped view the 28-point button sits at the bottom, leaving 4 points of the
			// 32 above it.
			TabButton = new NSButton (new RectangleF (0f, 0f, 100f, 28f));
			// PushOnPushOff flips the button's state on each click, so it stays pressed until
			// clicked again.
			TabButton.SetButtonType (NSButtonType.PushOnPushOff);
			TabButton.Title = "Test Tab";
			TabButton.BezelStyle = NSBezelStyle.SmallSquare;
			TabButton.Bordered = true;
			AddSubview (TabButton);
		}

		public NSButton TabButton {
			get {
				return _TabButton;
			}
			set {
				_TabButton = value;
			}
		}
	}
}
