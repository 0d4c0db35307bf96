/*
 * Drives the song editor for one or several songs of a playlist. With exactly one song it shows
 * that song, and Previous and Next step through the playlist. With several songs the title and
 * navigation controls are hidden, and only non-empty fields are applied to all of them. Browse
 * picks cover art, OK saves and raises Closing, and Cancel only raises Closing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.CoreGraphics;
using Wellevia.Shared.Enums;

namespace Wellevia
{
	[Register ("EditSongViewController")]
	public class EditSongViewController : NSViewController
	{	
		#region Public Events

		/// <summary>
		/// Raised by the Cancel and OK actions; the owning window controller closes its window on
		/// it.
		/// </summary>
		public event EventHandler<EventArgs> Closing;

		#endregion

		#region Public Properties

		/// <summary>
		/// Set once in AwakeFromNib from the song count; it is true only for more than one song.
		/// </summary>
		public bool IsEditingMultiple { get; private set; }
		public new EditSongView View
		{
			get {
				return (EditSongView) base.View;
			}
		}

		#endregion
		#region Outlets

		[Outlet]
		NSTextField TitleLabel { get; set; }

		[Outlet]
		NSTextField TitleField { get; set; }

		[Outlet]
		NSTextField ArtistField { get; set; }

		[Outlet]
		NSTextField AlbumField { get; set; }

		[Outlet]
		NSView GenreContainer { get; set; }

		[Outlet]
		NSImageView CoverArtImage { get; set; }

		[Outlet]
		NSButton PreviousButton { get; set; }

		[Outlet]
		NSButton NextButton { get; set; }

		[Outlet]
		NSButton CancelButton { get; set; }

		[Outlet]
		NSButton OKButton { get; set; }

		[Outlet]
		NSButton BrowseButton { get; set; }

		#endregion
		#region Private Variables
		/// <summary>
		/// Path of cover art picked through Browse and not yet saved. A non-empty value marks a
		/// pending artwork change for Save and ValidateNextPrevious, and LoadSong clears it.
		/// </summary>
		private string _Artwork;
		private CustomComboBox _GenreComboBox;
		private PlaylistViewModel _Playlist;
		private SongViewModel _SongCurrent;
		private IEnumerable<SongViewModel> _Songs;
		#endregion

		#region Constructors

		// Constructor called when created from unmanaged code
		public EditSongViewController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		// Constructor called when created from a nib file
		[Export ("initWithCoder:")]
		public EditSongViewController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		public EditSongViewController (PlaylistViewModel playlist, IEnumerable<SongViewModel> songs) : base ("EditSongView",NSBundle.MainBundle)
		{
			_Playlist = playlist;
			_Songs = songs;
			Initialize ();
		}

		void Initialize ()
		{
		}

		#endregion
		#region Events

		public override void AwakeFromNib() {
			base.AwakeFromNib ();
			var rect = new RectangleF (0, 0, 225, 22);
			_GenreComboBox = new CustomComboBox (rect, false);
			_GenreComboBox.Add (new NSString[] { 
				"Alternative",
				"Blues/R&B",
				"Books & Spoken",
				"Children's Music",
				"Classical",
				"Country",
				"Dance",
				"Easy Listening",
				"Electronic",
				"Finance",
				"Folk",
				"Games",
				"Hip Hop/Rap",
				"Holiday",
				"House",
				"Indie Rock",
				"Industrial",				
				"Jazz",
				"Music",
				"Navigation",
				"New Age",
				"Photography",
				"Pop",				
				"Productivity",
				"Punk",
				"R&B",
				"Rap",
				"Reference",
				"Religious",
				"Rock",				
				"Social Networking",
				"Soundtrack",
				"Spoken & Audio",
				"Sports",
				"Techno",
				"Trance",
				"Unclassifiable",
				"Utilities",
				"Weather",
				"World"});
			GenreContainer.AddSubview (_GenreComboBox);

			// Count() enumerates _Songs. With zero songs, neither mode loads anything and the
			// fields stay as the nib left them.
			IsEditingMultiple = _Songs.Count () > 1;
			
			TitleLabel.Hidden = IsEditingMultiple;
			TitleField.Hidden = IsEditingMultiple;
			PreviousButton.Hidden = IsEditingMultiple;
			NextButton.Hidden = IsEditingMultiple;

			if (_Songs.Count() == 1) { LoadSong (_Songs.Single()); }
		}

		[Action ("BrowseButton_Action:")]
		void BrowseButton_Action (NSButton sender)
		{
			try {
				var open = new NSOpenPanel(){ ReleasedWhenClosed = true };
				open.AllowedFileTypes = new string[] { "jpg", "gif", "png" };
				open.Prompt = "Select Cover Art";
				open.CanChooseDirectories = false;
				open.CanChooseFiles = true;
				open.AllowsMultipleSelection = false;
				open.CanCreateDirectories = true;
				var result = open.RunModal();
				// Any result other than OK leaves the current artwork untouched.
				if (result != (int)NSPanelButtonType.Ok)
					return;
				NSImage image = null;
				var coverArt = Image.FromFile (open.Url.Path);
				// Only images that load as a System.Drawing Bitmap are used; others are disposed
				// and ignored.
				if (!(coverArt is Bitmap)) {
					coverArt.Dispose ();
					return;
				}
				image = ((Bitmap)coverArt).ToNSImage();
				coverArt.Dispose ();
				// A null conversion shows the no-cover image but still records the chosen path in
				// _Artwork.
				if (image == null) { image = new NSImage(ImageHelper.NoCover); }
				_Artwork = open.Url.Path;
				CoverArtImage.Image = image;
				
			} catch (Exception ex) {
						ErrorHandling.LogError (ex);
				}
		}

		[Action ("PreviousButton_Action:")]
		void PreviousButton_Action (NSButton sender)
		{
			try {
				// Runs first so unsaved edits to the shown song can be saved before LoadSong
				// overwrites the fields.
				ValidateNextPrevious (); 
				// At the first song the index becomes -1. ElementAtOrDefault then yields null, and
				// LoadSong returns without changing anything.
				var index = _Playlist.Songs.IndexOf(_SongCurrent) -1;
				LoadSong (_Playlist.Songs.ElementAtOrDefault(index));				
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
				}
		}

		[Action ("NextButton_Action:")]
		void NextButton_Action (NSButton sender)
		{
			try {
				ValidateNextPrevious (); 
				var index = _Playlist.Songs.IndexOf(_SongCurrent) + 1;
				LoadSong (_Playlist.Songs.ElementAtOrDefault(index));
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
				}
		}

		[Action ("CancelButton_Action:")]
		void CancelButton_Action (NSButton sender)
		{
			try {
				// Save is not called, so field edits never reach the song models.
				Closing.RaiseSafe(this, EventArgs.Empty);			
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
				}
		}

		[Action ("OKButton_Action:")]
		void OKButton_Action (NSButton sender)
		{
			try {
				// Save runs first. If it throws, the catch logs the error and Closing is not
				// raised, so the editor stays open.
				Save ();
				Closing.RaiseSafe(this, EventArgs.Empty);			
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
				}
		}
		#endregion
		#region Private Methods
		private void Save() {
			// After navigation, _Songs holds only the song last loaded, so only that song is
			// saved.
			foreach (var song in _Songs) {
				song.IsSelected = false;
				var hasData = false;
				string filePath = null;
				var album = AlbumField.StringValue;
				var artist = ArtistField.StringValue;
				var title = TitleField.StringValue;
				var genre = _GenreComboBox.SelectedValue != null ? _GenreComboBox.SelectedValue.ToString () : string.Empty;

				// Single mode copies the field even when it is empty. Multi mode skips empty
				// fields, so a blank box keeps each song's own value. Example: with three songs
				// and Album blank, no album changes.
				if ((!IsEditingMultiple || !string.IsNullOrEmpty(album)) && album != song.Album) {
					hasData = true;
					song.Album = album;
				}

				if ((!IsEditingMultiple || !string.IsNullOrEmpty(artist)) && artist != song.Artist) {
					hasData = true;
					song.Artist = artist;
				}

				if ((!IsEditingMultiple || !string.IsNullOrEmpty(genre)) && genre != song.Genre) {
					hasData = true;
					song.Genre = genre;
				}

				// Browsed artwork is applied to every song, and its path is passed to SaveEditData
				// only in that case.
				if (!String.IsNullOrEmpty(_Artwork)) {
					hasData = true;
					filePath = _Artwork;
					song.CoverArt = CoverArtImage.Image;
				}
	
				// The title changes only in single mode, and never to an empty string.
				if (!IsEditingMultiple && !string.IsNullOrEmpty(title) && title != song.Title) {
					hasData = true;
					song.Title = title;
				}
				
				if (hasData) {
					song.SaveEditData (filePath);					
				}
			}
		}

		/// <summary>
		/// Asks whether to save when the shown song differs from the fields, using the same
		/// comparisons as single-mode Save. It does nothing in multi-song mode or before a song is
		/// loaded.
		/// </summary>
		private void ValidateNextPrevious() {
			if (IsEditingMultiple) return;
			if (_SongCurrent != null) {
				var hasChanges = false;
				var album = AlbumField.StringValue;
				var artist = ArtistField.StringValue;
				var title = TitleField.StringValue;
				var genre = _GenreComboBox.SelectedValue != null ? _GenreComboBox.SelectedValue.ToString () : string.Empty;
				
				if (album != _SongCurrent.Album) {
					hasChanges = true;
				}
				
				if (artist != _SongCurrent.Artist) {
					hasChanges = true;
				}
				
				if (genre != _SongCurrent.Genre) {
					hasChanges = true;
				}
				
				if (!String.IsNullOrEmpty(_Artwork)) {
					hasChanges = true;
				}
				
				if (!string.IsNullOrEmpty(title) && title != _SongCurrent.Title) {
					hasChanges = true;
				}
				
				if (hasChanges) {
					var message = "Would you like to save your changes before continuing?";
					var continueNext = AppDelegate.RadAlertConfirm (message, RadWindowTypes.Confirm, NSAlertStyle.Critical);
					// Any answer other than true declines, and navigation then goes ahead without
					// saving.
					if (continueNext == true) {
						Save();
					}
				}
			}
		}
		
		/// <summary>
		/// Switches the editor to one song. It marks only that song selected, replaces _Songs with
		/// it so Save writes just this song, and drops any pending artwork. It then fills the
		/// fields and disables Next at the last song and Previous at the first.
		/// </summary>
		private void LoadSong (SongViewModel song) {
			// A null song comes from ElementAtOrDefault stepping past either end of the playlist.
			if (song == null || _Playlist == null) { return; }
			_Playlist.Songs.ForEach ((s) => s.IsSelected = false);
			_Songs = new SongViewModel[] { song };
			_SongCurrent = song;
			_SongCurrent.IsSelected = true;
			_Artwork = null;
			AlbumField.StringValue = song.Album;
			ArtistField.StringValue = song.Artist;
			_GenreComboBox.Select ((NSString)song.Genre);
			TitleField.StringValue = song.Title;
			CoverArtImage.Image = song.CoverArt;
			NextButton.Enabled = _Playlist.Songs.LastOrDefault () != song;
			PreviousButton.Enabled = _Playlist.Songs.FirstOrDefault () != song;
		}

		#endregion
		/// <summary>
		/// Disposes each outlet and sets it to null, so a repeated call skips it.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (TitleLabel != null) {
				TitleLabel.Dispose ();
				TitleLabel = null;
			}

			if (TitleField != null) {
				TitleField.Dispose ();
				TitleField = null;
			}

			if (ArtistField != null) {
				ArtistField.Dispose ();
				ArtistField = null;
			}

			if (AlbumField != null) {
				AlbumField.Dispose ();
				AlbumField = null;
			}

			if (GenreContainer != null) {
				GenreContainer.Dispose ();
				GenreContainer = null;
			}

			if (CoverArtImage != null) {
				CoverArtImage.Dispose ();
				CoverArtImage = null;
			}

			if (PreviousButton != null) {
				PreviousButton.Dispose ();
				PreviousButton = null;
			}

			if (NextButton != null) {
				NextButton.Dispose ();
				NextButton = null;
			}

			if (CancelButton != null) {
				CancelButton.Dispose ();
				CancelButton = null;
			}

			if (OKButton != null) {
				OKButton.Dispose ();
				OKButton = null;
			}

			if (BrowseButton != null) {
				BrowseButton.Dispose ();
				BrowseButton = null;
			}
		}
	}
}
