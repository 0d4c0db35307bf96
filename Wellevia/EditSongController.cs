/*
 * Window controller for the song editor. It loads the EditSong nib. On wake it builds an
 * EditSongViewController from the playlist and songs passed to its constructor and makes that
 * controller's view the window's content. The window closes when the view controller raises
 * Closing, which both its Cancel and OK actions do.
 */
using System;
using System.Collections.Generic;

using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
	[Register ("EditSongController")]
	public class EditSongController : NSWindowController
	{
		#region Private Variables
		private PlaylistViewModel _Playlist;
		private IEnumerable<SongViewModel> _Songs;
		private EditSongViewController _Controller;
		#endregion

		#region Constructors
		public EditSongController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		[Export ("initWithCoder:")]
		public EditSongController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		public EditSongController (PlaylistViewModel playlist, IEnumerable<SongViewModel> songs) : base ("EditSong")
		{
			_Playlist = playlist;
			_Songs = songs;
			Initialize ();
		}

		void Initialize ()
		{
		}

		#endregion

		public new EditSong Window {
			get {
				return (EditSong) base.Window;
			}
		}

		[Outlet]
		NSView View { get; set; }

		public override void AwakeFromNib() {
			base.AwakeFromNib ();
			_Controller = new EditSongViewController (_Playlist, _Songs);
			_Controller.Closing += (sender, e) => Close ();
			Window.ContentView = _Controller.View;
		}

		void ReleaseDesignerOutlets ()
		{
			if (View != null) {
				View.Dispose ();
				View = null;
			}
		}
	}
}
