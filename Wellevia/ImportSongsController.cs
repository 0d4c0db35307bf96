/*
 * Shows the songs found in an import directory and lets the user pick which ones to import.
 * AwakeFromNib calls Load, which builds the view models on a BackgroundWorker. On completion they
 * are added to the array controller, or, if none were found, an alert is shown and the window
 * closes. Submit needs at least one selected song before it closes the window; Cancel just closes
 * it. Each close raises Closing from WillClose, and listeners read the chosen songs through
 * ImportSongs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using MonoMac.Foundation;
using MonoMac.AppKit;

using Wellevia.Audio;
using Wellevia.Shared;

namespace Wellevia
{
	[Register ("ImportSongsController")]
	public class ImportSongsController : NSWindowController
	{
		/// <summary>
		/// Only the two-argument constructor sets these; the other constructors leave them null,
		/// and Load still passes them on.
		/// </summary>
		private readonly string _ImportDirectory;
		private readonly string _PlaylistDirectory;
		
		#region Constructors
		
		// Called when created from unmanaged code
		public ImportSongsController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ImportSongsController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public ImportSongsController () : base ("ImportSongs")
		{
			Initialize ();
		}
		
		public ImportSongsController(string importDirectory, string playlistDirectory) : base ("ImportSongs")
		{
			this._ImportDirectory = importDirectory;
			this._PlaylistDirectory = playlistDirectory;
			// Initialize reads Window, which loads the nib and so runs AwakeFromNib and Load. Both
			// directories are assigned before this call so that Load sees them.
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
			Window.WillClose += new EventHandler (Window_WillClose);
		}

		#endregion

		#region Public Properties
		
		public IEnumerable<ImportSongViewModel> ImportSongs
		{
			get
			{
				// Returns only the selected rows, not every listed song. The cast is deferred, so
				// a wrong object type throws only when the result is enumerated.
				return SongsArrayController.SelectedObjects.Cast<ImportSongViewModel> ();
			}
		}
		
		// Typed window accessor
		public new ImportSongs Window
		{
			get
			{
				return (ImportSongs)base.Window;
			}
		}
		
		#endregion
		
		#region Public Events
		
		/// <summary>
		/// Raised from WillClose, so it fires for every close: Submit, Cancel, an empty directory,
		/// or the window's own close control.
		/// </summary>
		public event EventHandler<EventArgs> Closing;
		
		#endregion
		
		#region Interface Builder
		
		#region Object Controllers
		
		[Outlet]
		NSArrayController SongsArrayController {get;set;}
		
		#endregion
		
		#region Buttons
		
		[Outlet]
		NSButton SubmitButton {get;set;}
		
		[Outlet]
		NSButton CancelButton {get;set;}
		
		#endregion
		
		#region Table Views
		
		[Outlet]
		NSTableView ImportSongsTableView {get;set;}
		
		#endregion
		
		void ReleaseDesignerOutlets ()
		{
			if (ImportSongsTableView != null)
			{
				ImportSongsTableView.Dispose ();
				ImportSongsTableView = null;
			}
			
			if (SongsArrayController != null)
			{
				SongsArrayController.Dispose ();
				SongsArrayController = null;
			}
			
			if (SubmitButton != null)
			{
				SubmitButton.Dispose ();
				SubmitButton = null;
			}
			
			if (CancelButton != null)
			{
				CancelButton.Dispose ();
				CancelButton = null;
			}
		}
		
		#endregion
		
		#region NSView Overrides
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			try
			{
				Load ();
			}
			catch (Exception x)
			{
				ErrorHandling.LogError(x);
			}
		}
		
		protected override void Dispose (bool disposing)
		{
			// Removing the WillClose handler before base disposal stops the window from calling
			// into a disposed controller.
			Window.WillClose -= Window_WillClose;

			base.Dispose (disposing);
		}

		#endregion
		
		#region Events
		
		#region Buttons
		
		[Action("SubmitButton_Action:")]
		void SubmitButton_Action (NSButton sender)
		{
			try
			{
				// An empty selection shows an alert and keeps the window open, so Closing is not
				// raised.
				if (this.ImportSongs == null || this.ImportSongs.Count() == 0)
				{
					AppDelegate.RadAlertConfirm("You must choose at least 1 song to import", Shared.Enums.RadWindowTypes.Alert, NSAlertStyle.Informational);
					return;
				}
				
				Close ();
			}
			catch (Exception x)
			{
				ErrorHandling.LogError (x);
			}
		}
		
		[Action("CancelButton_Action:")]
		void CancelButton_Action (NSButton sender)
		{
			try
			{
				Close ();
			}
			catch (Exception x)
			{
				ErrorHandling.LogError (x);
			}
		}
		
		#endregion
		
		#region Window Closed
		
		protected void Window_WillClose(object sender, EventArgs e)
		{
			try
			{
				// Exceptions thrown by Closing listeners are logged here instead of escaping the
				// window's close.
				Closing.RaiseSafe (this, EventArgs.Empty);
			}
			catch (Exception x)
			{
				ErrorHandling.LogError (x);
			}
		}
		
		#endregion
		
		#endregion
		
		#region Public Methods
		
		public void Load()
		{
			// DoWork writes importSongs and the completion handler reads it. If DoWork throws, it
			// stays null, and the handler treats that the same as a directory with no songs.
			List<ImportSongViewModel> importSongs = null;
			
			using (BackgroundWorker worker = new BackgroundWorker())
			{
				worker.DoWork += (object sender, DoWorkEventArgs args)=>
				{
					using (new NSAutoreleasePool())
					{
						try
						{
							importSongs = SongHelper.GetSongsFromDirectory(_ImportDirectory)
							                        .Select (song => new ImportSongViewModel(song, _PlaylistDirectory))
							                        .ToList ();
						}
						catch (Exception x)
						{
							ErrorHandling.LogError (x);
						}
					}
				};
				
				worker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs args)=>
				{
					try
					{
						if (importSongs == null || importSongs.Count == 0)
						{
							AppDelegate.RadAlertConfirm("No valid music files (.mp3, .wav) found!", Shared.Enums.RadWindowTypes.Alert, NSAlertStyle.Warning);
							// Closing here also raises Closing, with an empty selection.
							Close (); return;
						}

						// Each view model is added through the array controller, so the table
						// bound to it shows the new rows.
						importSongs.ForEach(i => SongsArrayController.AddObject (i));
					}
					catch (Exception x)
					{
						ErrorHandling.LogError (x);
					}
				};
				
				worker.RunWorkerAsync ();
			}
		}

		#endregion
	}
}
