/*
 * Shows paged YouTube search results in a table backed by an array controller, and passes each
 * song's play, pause, download and share events on to this controller's own subscribers.
 * SearchYouTube clears the old rows and unhooks their handlers, then starts a YoutubeSearch. When
 * the search finishes, the new rows are added only if the term and page still match the current
 * state, and the Back/Next buttons and page label are updated. The Back and Next actions change
 * PageIndex, which reruns the search for the cached term. AwakeFromNib builds the table and a
 * context menu whose Download item follows the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MonoMac.Foundation;
using MonoMac.AppKit;


using Wellevia.Searchers;
using Wellevia.Shared.Enums;

namespace Wellevia
{
	[Register ("SearchController")]
	public class SearchController : ViewControllerBase
	{
		#region Constructors

		// Called when created from unmanaged code
		public SearchController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SearchController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public SearchController () : base ("Search", NSBundle.MainBundle)
		{
			Initialize ();
		}

		public SearchController (string description, bool isDefault = false, bool isAddNewTab = false) : base ("Search", NSBundle.MainBundle)
		{
			Initialize ();
		}

		#endregion

		public CustomTableView SearchTable {
			get;
			set;
		}
	
		/// <summary>
		/// The setter returns early when nothing changes; otherwise it switches the table and both
		/// paging buttons together.
		/// </summary>
		public override bool IsEnabled {
			get { return SearchTable.Enabled; }
			set {
				if (value == SearchTable.Enabled)
					return;
				SearchTable.Enabled = value;
				BackButton.Enabled = value;
				NextButton.Enabled = value;
			}
		}
	
		/// <summary>
		/// True as soon as at least one row index is selected in the array controller.
		/// </summary>
		public bool HasSelection {
			get { return SearchArrayController.SelectionIndexes.Count > 0; }
		}
	
		public NSMenu ContextMenu;
		public NSMenuItem MenuItemPreview;
		public NSMenuItem MenuItemDownload;
	
		public int ItemCount {
			get;
			protected set;
		}
	
		int _PageIndex;
		/// <summary>
		/// The field is stored before SearchYouTube(null, value) runs, and a null term leaves
		/// SearchFor untouched. For example, going from index 1 back to 0 with "cats" cached: null
		/// differs from "cats", so the search proceeds and reloads page 0 of "cats". Negative
		/// values are stored without searching.
		/// </summary>
		public int PageIndex {
			get { return _PageIndex; }
			set {
				if (value == _PageIndex)
					return;				
			
				_PageIndex = value;
				
				if (_PageIndex >= 0) {
					SearchYouTube (null, value);
				}
			}
		}
		/// <summary>
		/// Computed only when page 0 results arrive, then reused for every later page.
		/// </summary>
		int _TotalPages;

		public new Search View {
			get { return (Search)base.View; }
		}
	
		public event EventHandler<SongEventArgs> ShowToolTip;
		public event EventHandler<DownloadEventArgs> DownloadClicked;
		public event EventHandler<SongEventArgs> SongPlay_Clicked;
		public event EventHandler<SongEventArgs> SongPause_Clicked;
		public event EventHandler<EventArgs> SearchCompleted;
		public event EventHandler<EventArgs> SearchStarted;
		public event EventHandler<SongEventArgs> FacebookShareClicked;

		[Outlet]
		NSArrayController SearchArrayController { get; set; }

		[Outlet]
		NSTextField CurrentPageLabel { get; set; }

		[Outlet]
		NSButton BackButton { get; set; }

		[Outlet]
		NSButton NextButton { get; set; }

		[Outlet]
		NSScrollView SearchScrollView { get; set; }
		
		void Initialize ()
		{

		}
		
		#region Lifecycle
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			
			// SearchTable is created here in code rather than by the XIB, so IsEnabled,
			// DeSelectAll and the search callback depend on this having run.
			try {
				//Initialize the table
				SearchTable = new CustomTableView (SearchArrayController, GridViewTypes.SearchPreview);
				SearchScrollView.DocumentView = SearchTable;
			
				SearchTable.ShowToolTip += SearchTable_ShowToolTip;
				SearchTable.SelectionChanged += SearchTable_SelectionChanged;
			
				#region Context Menu
            
				ContextMenu = new NSMenu ("ContextMenu1");
				var menuDelegate = new MenuDelegate ();
				menuDelegate.Opening += menuDelegate_Opening;
				ContextMenu.Delegate = menuDelegate;
				// With auto-enabling off, the Enabled values set by hand on the menu items are the
				// ones that apply.
				ContextMenu.AutoEnablesItems = false;
				ContextMenu.AllowsContextMenuPlugIns = true;
 
				//Play song item
				MenuItemPreview = new NSMenuItem ("Preview", miPreview_Clicked);
				ContextMenu.AddItem (MenuItemPreview);

				//Download item
				MenuItemDownload = new NSMenuItem ("Download Selected Songs", miDownload_Clicked);
				// Stays disabled until a selection exists; SearchTable_SelectionChanged and
				// menuDelegate_Opening turn it on.
				MenuItemDownload.Enabled = false;
				ContextMenu.AddItem (MenuItemDownload);
				
				//Assign the Context Menu
				SearchTable.Menu = ContextMenu;
				#endregion
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}
				
		protected void SearchTable_ShowToolTip (object sender, SongEventArgs e)
		{
			try {
				ShowToolTip.RaiseSafe (sender, e);
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}
		
		protected void SearchTable_SelectionChanged (object sender, SongEventArgs e)
		{
			try {
				// Read once so that the mediator broadcast and the menu item get the same value.
				var hasSelection = HasSelection;
			
				Mediator.Instance.NotifySubscribers (MediatorMessageTypes.SearchSongsSelected, hasSelection);
				MenuItemDownload.Enabled = hasSelection;
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}


		#endregion

		#region Context Menu

		protected void menuDelegate_Opening (object sender, EventArgs e)
		{
			try {
				// ElementAtOrDefault gives null when ClickedRow is -1 or past the end, so
				// right-clicking empty space still shows "Play".
				var song = SearchSongs.ElementAtOrDefault (SearchTable.ClickedRow);
				if (song == null)
					MenuItemPreview.Title = "Play";
				else if (song.IsPlaying)
					MenuItemPreview.Title = "Pause";
				else if (song.IsPlayStarted)
					MenuItemPreview.Title = "Play";
				else
					MenuItemPreview.Title = "Play";
				
				// The selection is checked again as the menu opens, so the Download item matches
				// the rows at that moment.
				var selected = SearchArrayController.SelectedObjects.Count () > 0;
				MenuItemDownload.Enabled = selected;				
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}
		
		protected void miPreview_Clicked (object sender, EventArgs e)
		{
			try {
				var song = SearchSongs.ElementAtOrDefault (SearchTable.ClickedRow);
				if (song == null)
					return;
				
				// A playing song gets a pause request; every other state, started or not, gets a
				// play request.
				if (song.IsPlaying)
				    song.RaiseSongPauseClicked ();
				else if (song.IsPlayStarted)
					song.RaiseSongPlayClicked ();
				else
					song.RaiseSongPlayClicked ();
				
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}
		
		protected void miDownload_Clicked (object sender, EventArgs e)
		{
			try {
				DownloadSelected ();
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}
		#endregion

		public void DeSelectAll ()
		{
			SearchTable.DeselectAll (this);
		}

		public void DownloadSelected ()
		{
			// The selection is copied into a list before DeSelectAll, because deselecting empties
			// SelectedObjects.
			var selectedSongs = (from SongViewModel svm in SearchArrayController.SelectedObjects
				select svm).ToList ();
			DeSelectAll ();
			DownloadClicked.RaiseSafe (null, new DownloadEventArgs (selectedSongs));
		}

		#region Outlets

		[Action ("BackButtonClicked:")]
		void BackButtonClicked (NSButton sender)
		{
			// Assigning PageIndex runs the search through its setter. Back is disabled on page 0
			// once results have loaded.
			PageIndex = PageIndex - 1;
		}

		[Action ("NextButtonClicked:")]
		void NextButtonClicked (NSButton sender)
		{
			PageIndex = PageIndex + 1;
		}
		#endregion
	
		public IEnumerable<SongViewModel> SearchSongs {
			// ArrangedObjects gives the rows in displayed order, so row numbers such as ClickedRow
			// index into it directly.
			get { return SearchArrayController.ArrangedObjects ().Cast<SongViewModel> (); }
		}

		public string SearchFor {
			get;
			set;
		}

		/// <summary>
		/// Performs a YouTube Search with the given search value and displays the results.
		/// </summary>
		/// <param name="searchFor">The value to search for</param>
		/// <param name="pageIndex">Which page of requests to show</param>
		/// <param name="newSearch">If true Search Started Event will be raised</param>
		public void SearchYouTube (string searchFor = null, int pageIndex = 0, bool newSearch = false)
		{
			//If there's no need for a new request or search for the same value, return
			if (searchFor == SearchFor && pageIndex == _PageIndex)
				return;

			//Initialize params
			_PageIndex = pageIndex;
			
			// Both buttons stay off while the request is pending; the Finished handler turns them
			// back on according to the page.
			BackButton.Enabled = false;
			NextButton.Enabled = false;

			// Notify subscribers that a search has just started
			if (newSearch)
				SearchStarted.RaiseSafe (null, EventArgs.Empty);

			//Cache the searched term
			if (!String.IsNullOrEmpty (searchFor))
				SearchFor = searchFor;
			
			//Clear the existent items
			var oldSongViewModels = SearchArrayController.ArrangedObjects ().Cast<SongViewModel> ().ToList ();
			// Handlers are removed before each row is dropped, so a discarded view model no longer
			// forwards events through this controller.
			foreach (var svm in oldSongViewModels) {
				svm.SongPlay_Clicked -= Song_SongPlay_Clicked;
				svm.SongPause_Clicked -= Song_SongPause_Clicked;
				svm.DownloadClicked -= Song_DownloadClicked;
				svm.FacebookShareClicked -= Song_FacebookShareClicked;
				SearchArrayController.RemoveObject (svm);
			}
			
			//Build the searcher
			var youtubeSearch = new YoutubeSearch (SearchFor, pageIndex);

			// The handler captures pageIndex and the searcher, so a late callback from an earlier
			// request can be recognised and ignored by the check below.
			youtubeSearch.Finished += (s, e) => {
				try {
					//A newer search has taken the table
					if (youtubeSearch.SearchFor != (SearchFor ?? string.Empty) || pageIndex != _PageIndex)
						return;

					//Add the new ones
					foreach (var svm in youtubeSearch.SongsFound) {
						svm.SongPlay_Clicked += Song_SongPlay_Clicked;
						svm.SongPause_Clicked += Song_SongPause_Clicked;
						svm.DownloadClicked += Song_DownloadClicked;
						svm.FacebookShareClicked += Song_FacebookShareClicked;
						
						SearchArrayController.AddObject (svm);
					}
			
					ItemCount = youtubeSearch.ItemCount;
					
					//Only set total pages count if this is a the first page
					if (pageIndex == 0)
						_TotalPages = (ItemCount + YoutubeSearch.PageSize - 1) / YoutubeSearch.PageSize;
					
					BackButton.Enabled = pageIndex > 0;
					// With 3 pages, Next is enabled on index 0 and index 1 and disabled on index
					// 2.
					NextButton.Enabled = pageIndex < (_TotalPages - 1);
					
					// The label is 1-based, so index 0 shows as "Page 1 of 3".
					CurrentPageLabel.StringValue = "Page " + (_PageIndex + 1) + " of " + _TotalPages;

					//Release the searcher
					youtubeSearch = null;

					//Raise search completed
					SearchCompleted.RaiseSafe (null, null);
				
					// Gives keyboard focus back to the table so the new results can be navigated
					// at once.
					SearchTable.BecomeFirstResponder ();
				} catch (Exception ex) {
					ErrorHandling.LogError (ex);
				}
			};
			// The handler is attached before Start so that a quick completion is not missed.
			youtubeSearch.Start ();
		}

		void Song_SongPause_Clicked (object sender, SongEventArgs e)
		{
			// The song's own sender is passed on, so subscribers can tell which row raised the
			// event.
			SongPause_Clicked.RaiseSafe (sender, e);
		}

		void Song_SongPlay_Clicked (object sender, SongEventArgs e)
		{
			SongPlay_Clicked.RaiseSafe (sender, e);
		}

		void Song_DownloadClicked (object sender, DownloadEventArgs e)
		{
			DownloadClicked.RaiseSafe (sender, e);
		}

		void Song_FacebookShareClicked (object sender, SongEventArgs e)
		{
			FacebookShareClicked.RaiseSafe (sender, e);
		}

		void ReleaseDesignerOutlets ()
		{
			// Each outlet is disposed and then nulled; the null checks let this run more than once
			// without touching a disposed object.
			if (SearchArrayController != null) {
				SearchArrayController.Dispose ();
				SearchArrayController = null;
			}

			if (CurrentPageLabel != null) {
				CurrentPageLabel.Dispose ();
				CurrentPageLabel = null;
			}

			if (BackButton != null) {
				BackButton.Dispose ();
				BackButton = null;
			}

			if (NextButton != null) {
				NextButton.Dispose ();
				NextButton = null;
			}

			if (SearchScrollView != null) {
				SearchScrollView.Dispose ();
				SearchScrollView = null;
			}
		}

	}
}
