using System.IO;
using System.Linq;
using System.Net;
using Xunit;

namespace Wellevia.Tests
{
	/// <summary>Playlists and the song library (issue 8), run from the program's start on songs made for the run.</summary>
	public class LibraryTests : ProgramTestBase
	{
		/// <summary>
		/// Each playlist is a folder here, and the folders present at start become the playlists.
		/// </summary>
		private string Library { get { return Path.Combine(Home, "Music", "Wellevia"); } }

		/// <summary>Copies a small mp3 of the stub server's catalogue to the folder and tags it (the url goes where the program keeps it: the lyrics; an imported song has none).</summary>
		private string MakeSong(string folder, string file, string media, string title, string artist, bool imported = false)
		{
			Directory.CreateDirectory(folder);
			var path = Path.Combine(folder, file);
			// The copy overwrites, so a test may reuse a name in several folders.
			File.Copy(Path.Combine(ProgramRun.Root, "stubs", "Server", "media", media + ".mp3"), path, true);
			using (var tags = TagLib.File.Create(path)) {
				tags.Tag.Title = title;
				tags.Tag.Performers = new[] { artist };
				tags.Tag.Album = "Tests";
				// Duplicates are found by this url, so an imported song (null) has nothing to
				// match.
				tags.Tag.Lyrics = imported ? null : "http://songs.example/" + media;
				tags.Save();
			}
			return path;
		}

		/// <summary>Home loads the playlists in the background: waits until they are there.</summary>
		private static ProgramRun Loaded(ProgramRun run)
		{
			// At most 40 × 250 ms = 10 s. The run is returned even if the list is still empty.
			for (int i = 0; i < 40 && Show(run, "PlaylistsCollectionView").Contains("count=0 "); i++)
				run.Do("sleep 250");
			return run;
		}

		/// <summary>Lets the program's background work end: waits until a sleep has passed on its main loop.</summary>
		private static void Pause(ProgramRun run)
		{
			// The show is answered only after the main loop has run the sleep.
			run.Do("sleep 700");
			Show(run, "PlaylistInfo");
		}

		private static string Show(ProgramRun run, string outlet)
		{
			run.Do("show " + outlet);
			return run.WaitFor("[show] " + outlet + " ");
		}

		[Fact]
		public void Playlists_LoadFromTheLibrary_NewRenameSelectDelete()
		{
			MakeSong(Path.Combine(Library, "Rock"), "a.mp3", "sineMorning", "Morning Tune", "Ann Band");
			MakeSong(Path.Combine(Library, "Rock"), "b.mp3", "bellSongLgt", "Bell Light", "Bo");

			using (var run = Loaded(StartWithNewAccount())) {
				Assert.Contains("count=1 selected=0 hidden=False items=Rock", Show(run, "PlaylistsCollectionView"));
				// Two short test songs make less than a minute.
				Assert.Matches(@"value=2 songs with 0\.\d minutes play time", Show(run, "PlaylistInfo"));

				run.Do("menu FileNewPlaylistMenuItem_Action:");
				// A new playlist is named Default, added last and selected.
				Assert.Contains("selected=1 hidden=False items=Rock | Default", Show(run, "PlaylistsCollectionView"));
				Assert.Contains("value=0 songs with 0 minutes play time", Show(run, "PlaylistInfo"));
				Assert.True(Directory.Exists(Path.Combine(Library, "Default")));

				// Renaming a playlist renames its folder.
				run.Do("rightclick PlaylistsCollectionView:1 Edit Playlist", "type PlaylistsCollectionView:1/PlaylistNameLabel Jazz");
				Assert.Contains("items=Rock | Jazz", Show(run, "PlaylistsCollectionView"));
				Assert.True(Directory.Exists(Path.Combine(Library, "Jazz")));
				Assert.False(Directory.Exists(Path.Combine(Library, "Default")));
				run.Do("rightclick PlaylistsCollectionView:1 Edit Playlist", "type PlaylistsCollectionView:1/PlaylistNameLabel Rock", "show PlaylistInfo");
				run.WaitFor("[alert] A Playlist named Rock already exists!");
				run.Do("rightclick PlaylistsCollectionView:1 Edit Playlist", "type PlaylistsCollectionView:1/PlaylistNameLabel", "show PlaylistInfo");
				run.WaitFor("[alert] Please enter a name for your Playlist!");
				// Both refused renames leave the Jazz folder as it was.
				Assert.True(Directory.Exists(Path.Combine(Library, "Jazz")));

				// The first new playlist makes three. The second is refused for a trial account,
				// and the list stays at three.
				run.Do("menu FileNewPlaylistMenuItem_Action:", "menu FileNewPlaylistMenuItem_Action:");
				run.WaitFor("[alert] You have reached the maximum number of playlists allowed for the trial version");
				Assert.Contains("items=Rock | Jazz | Default", Show(run, "PlaylistsCollectionView"));

				// selecting from the last playlist back to the first fills the grid with its songs
				run.Do("select PlaylistsCollectionView 0");
				Assert.Contains("value=2 songs with", Show(run, "PlaylistInfo"));
				Assert.Contains("rows=2", Show(run, "SongsScrollView"));

				// the playlist's own menu names the playlist it deletes, selected or not
				run.Do("alert 2", "rightclick PlaylistsCollectionView:1 Delete Playlist");
				run.WaitFor("[alert] Are you sure you want to delete the (Jazz) playlist?");
				run.Do("select PlaylistsCollectionView 1", "alert 2", "menu FileDeletePlaylistMenuItem_Action:");
				run.WaitFor("[alert] Are you sure you want to delete the (Jazz) playlist?");
				Assert.True(Directory.Exists(Path.Combine(Library, "Jazz")));
				run.Do("alert 1", "menu FileDeletePlaylistMenuItem_Action:");
				run.WaitFor("[alert] Are you sure you want to delete the (Jazz) playlist?");
				Assert.Contains("items=Rock | Default", Show(run, "PlaylistsCollectionView"));
				Assert.False(Directory.Exists(Path.Combine(Library, "Jazz")));

				// the renamed playlist's songs are deleted from its new folder
				run.Do("select PlaylistsCollectionView 0", "rightclick PlaylistsCollectionView:0 Edit Playlist", "type PlaylistsCollectionView:0/PlaylistNameLabel Rock Hits",
					"select SongsScrollView 0", "alert 1", "rightclick SongsScrollView Delete from Playlist");
				run.WaitFor("[alert] Are you sure you want to delete the selected songs?");
				Assert.Contains("rows=1", Show(run, "SongsScrollView"));
				// Files are deleted in the background, so the folder is read only after Pause.
				Pause(run);
				Assert.Equal(new[] { "b.mp3" }, Directory.GetFiles(Path.Combine(Library, "Rock Hits")).Select(Path.GetFileName));
				run.Quit();
			}
		}

		[Fact]
		public void ImportFilesAndFolder_ExportPlaylistAndSelectedSongs()
		{
			var outside = Path.Combine(Home, "outside");
			var a = MakeSong(outside, "a.mp3", "sineMorning", "Morning Tune", "Ann Band");
			var b = MakeSong(outside, "b.mp3", "bellSongLgt", "Bell Light", "Bo");
			var folder = Path.Combine(Home, "folder");
			MakeSong(folder, "c.mp3", "humRiverSng", "River Song", "Cy");
			var export1 = Directory.CreateDirectory(Path.Combine(Home, "export1")).FullName;
			var export2 = Directory.CreateDirectory(Path.Combine(Home, "export2")).FullName;
			var playlist = Path.Combine(Library, "Default");

			using (var run = Loaded(StartWithNewAccount())) {
				// "open" sets the paths the next open panel returns, several joined by "|".
				run.Do("open " + a + "|" + b, "menu FileImportFileMenuItem_Action:");
				run.WaitFor("[open] Select Music Files to Import");
				// The import copies in the background.
				run.Do("sleep 1000");
				Assert.Contains("rows=2", Show(run, "SongsScrollView"));
				Assert.Contains("value=2 songs with", Show(run, "PlaylistInfo"));
				Assert.True(File.Exists(Path.Combine(playlist, "a.mp3")) && File.Exists(Path.Combine(playlist, "b.mp3")));

				// a song already in the playlist is asked about: No imports nothing
				run.Do("open " + a, "alert 2", "menu FileImportFileMenuItem_Action:");
				run.WaitFor("[alert] The following songs already exist in the Default playlist:");
				Pause(run);
				Assert.Equal(2, Directory.GetFiles(playlist).Length);

				// export1 is still empty, so it holds no music to import.
				run.Do("open " + export1, "menu FileImportFolderMenuItem_Action:");
				run.WaitFor("[alert] No valid music files (.mp3, .wav) found!");
				run.Do("open " + folder, "menu FileImportFolderMenuItem_Action:");
				run.WaitFor("[window] ImportSongsController");
				// Submitting with no song chosen is refused.
				run.Do("sleep 500", "click SubmitButton");
				run.WaitFor("[alert] You must choose at least 1 song to import");
				run.Do("select SongsArrayController 0", "click SubmitButton", "sleep 1000");
				Assert.Contains("rows=3", Show(run, "SongsScrollView"));
				Assert.True(File.Exists(Path.Combine(playlist, "c.mp3")));

				run.Do("open " + export1, "menu FileExportPlaylistMenuItem_Action:");
				run.WaitFor("[alert] Your export has successfully completed!");
				// The export makes a folder named after the playlist inside the chosen folder.
				Assert.Equal(new[] { "a.mp3", "b.mp3", "c.mp3" }, Directory.GetFiles(Path.Combine(export1, "Default")).Select(Path.GetFileName).OrderBy(n => n));

				// This folder does not exist, so the export fails.
				run.Do("open " + Path.Combine(Home, "gone"), "menu FileExportPlaylistMenuItem_Action:");
				run.WaitFor("[alert] An error occurred during your export - please try again.");
				run.Do("select SongsScrollView 0", "open " + export2, "menu FileExportSongsMenuItem_Action:");
				run.WaitFor("[alert] Your export has successfully completed!");
				// Exporting selected songs puts only the one selected song straight into the
				// folder.
				Assert.Single(Directory.GetFiles(export2));
				run.Quit();
			}
		}
	
		[Fact]
		public void EditSongDetails_DuplicatesCleanup()
		{
			var a = MakeSong(Path.Combine(Library, "Rock"), "a.mp3", "sineMorning", "Morning Tune", "Ann Band");
			var b = MakeSong(Path.Combine(Library, "Rock"), "b.mp3", "bellSongLgt", "Bell Light", "Bo");
			// c has a's media and url, so they are duplicates. d and e are imported and have no
			// url.
			var c = MakeSong(Path.Combine(Library, "Pop"), "c.mp3", "sineMorning", "Morning Tune", "Ann Band");
			MakeSong(Path.Combine(Library, "Pop"), "d.mp3", "humQuietRiv", "Quiet River", "Low Hum", true);
			MakeSong(Path.Combine(Library, "Pop"), "e.mp3", "sqNightDrv1", "Night Drive", "Square", true);
			var cover = Path.Combine(ProgramRun.Root, "stubs", "Server", "media", "sineMorning.png");

			using (var run = Loaded(StartWithNewAccount())) {
				var items = Show(run, "PlaylistsCollectionView");
				// Which playlist is listed first is not fixed, so Rock's index is read.
				run.Do("select PlaylistsCollectionView " + (items.Contains("items=Rock") ? 0 : 1), "select SongsScrollView 0", "rightclick SongsScrollView Edit");
				// Genre index 17 is saved as "Jazz", as the next assert checks.
				run.Do("type TitleField Sunrise", "type ArtistField Cleo", "select _GenreComboBox 17", "open " + cover, "click BrowseButton", "click OKButton");
				Show(run, "SongsScrollView");
				Assert.Contains("0: Sunrise; ", run.WaitFor("0: "));
				using (var tags = TagLib.File.Create(a)) {
					Assert.Equal(new[] { "Sunrise", "Cleo", "Jazz" }, new[] { tags.Tag.Title, tags.Tag.FirstAlbumArtist, tags.Tag.FirstGenre });
					Assert.Single(tags.Tag.Pictures);
				}

				// Next asks whether to save the changes first: No keeps the file as it was and shows the next song
				run.Do("select SongsScrollView 0", "rightclick SongsScrollView Edit", "type TitleField Dawn", "alert 2", "click NextButton");
				run.WaitFor("[alert] Would you like to save your changes before continuing?");
				Assert.Contains("value=Bell Light", Show(run, "TitleField"));
				run.Do("click CancelButton");
				Assert.Equal("Sunrise", TagLib.File.Create(a).Tag.Title);

				// the same song (by its url) in Pop and Rock: the one chosen goes; two imported songs (no url) are no copies of each other
				run.Do("menu FileDisplayDuplicatesMenuItem_Action:", "sleep 500");
				// The pair a and c.
				Assert.Contains("count=2", Show(run, "_GenericPanelController/SongsArrayController"));
				run.Do("select _GenericPanelController/SongsArrayController 0", "alert 1", "click DeleteButton");
				run.WaitFor("[alert] Are you sure you want to delete the selected songs");
				Pause(run);
				// Row 0 of the duplicates was the Pop copy, so c goes and a stays.
				Assert.False(File.Exists(c));
				Assert.True(File.Exists(a));
				run.Do("menu FileDisplayDuplicatesMenuItem_Action:");
				run.WaitFor("[alert] There are no duplicates to display");
				run.Quit();
			}
		}
	
		/// <summary>Dragging songs and choosing several are the program's own paid-only rules (CustomTableView): a trial user's drag is refused;
		/// once the account is paid (the test's own call to the stub server) and logged in again, several songs are edited at once and the drop adds them.</summary>
		[Fact]
		public void DragSongsOntoAPlaylist_AndEditSeveral_PaidOnly()
		{
			var a = MakeSong(Path.Combine(Library, "Default"), "a.mp3", "sineMorning", "Morning Tune", "Ann Band");
			var b = MakeSong(Path.Combine(Library, "Default"), "b.mp3", "bellSongLgt", "Bell Light", "Bo");
			MakeSong(Path.Combine(Library, "Default"), "c.mp3", "humQuietRiv", "Quiet River", "Low Hum", true);
			MakeSong(Path.Combine(Library, "Pop"), "b.mp3", "bellSongLgt", "Bell Light", "Bo");
			MakeSong(Path.Combine(Library, "Pop"), "d.mp3", "sqNightDrv1", "Night Drive", "Square", true);

			using (var run = Loaded(StartWithNewAccount())) {
				var first = Show(run, "PlaylistsCollectionView").Contains("items=Default") ? 0 : 1;
				// 1 - first is the other of the two playlists.
				run.Do("select PlaylistsCollectionView " + first, "select SongsScrollView 0,1", "drag SongsScrollView 0 PlaylistsCollectionView:" + (1 - first));
				run.WaitFor("[drop] False");
				// On a trial, choosing rows 0 and 1 leaves only row 0 selected.
				Assert.Contains("selected=0 ", Show(run, "SongsScrollView"));
				run.Quit();
			}

			using (var client = new WebClient())
				client.UploadString(new System.Uri(ServerUrl, "/test/markpaid?email=ann@example.com"), "");

			using (var run = Start()) {
				run.WaitFor("[window] LoginController");
				run.Do("type EmailTextField ann@example.com", "type PasswordTextField secret123", "click LoginButton");
				run.WaitFor("[window] HomeController");
				var first = Show(Loaded(run), "PlaylistsCollectionView").Contains("items=Default") ? 0 : 1;
				run.Do("select PlaylistsCollectionView " + first, "select SongsScrollView 0,1", "rightclick SongsScrollView Edit");
				run.WaitFor("[window] EditSongViewController");
				run.Do("type ArtistField Various", "click OKButton");
				Show(run, "SongsScrollView");
				foreach (var path in new[] { a, b })
					using (var tags = TagLib.File.Create(path))
						Assert.Equal(new[] { "Tests", "Various" }, new[] { tags.Tag.Album, tags.Tag.FirstAlbumArtist }); // the fields left empty change nothing

				// Bell Light is in Pop already: left out with its alert; Morning Tune is added
				run.Do("select SongsScrollView 0,1", "drag SongsScrollView 0,1 PlaylistsCollectionView:" + (1 - first));
				run.WaitFor("[alert] The following songs have already been added to the [Pop] playlist and will be ignored:");
				run.WaitFor("[drop] True");
				run.Do("sleep 2000", "select PlaylistsCollectionView " + (1 - first));
				// Pop had two songs; Morning Tune makes three and the Bell Light already there is
				// not added again.
				Assert.Contains("rows=3", Show(run, "SongsScrollView"));

				// an imported song lands on a playlist that holds another imported song
				run.Do("select PlaylistsCollectionView " + first, "select SongsScrollView 2", "drag SongsScrollView 2 PlaylistsCollectionView:" + (1 - first));
				run.WaitFor("[drop] True");
				run.Do("sleep 2000", "select PlaylistsCollectionView " + (1 - first));
				// Imported d was already in Pop, and imported c is added beside it.
				Assert.Contains("rows=4", Show(run, "SongsScrollView"));
				Assert.Equal(4, Directory.GetFiles(Path.Combine(Library, "Pop")).Length);

				// a search result downloading into one playlist is left out of a drop on another
				run.Do("type MainSearchField bell", "show PlaylistInfo");
				run.WaitFor("[tab] bell");
				// This result starts downloading into the first playlist. The loop waits up to 40
				// × 100 ms for its fourth row.
				run.Do("sleep 2000", "select PlaylistsCollectionView " + first, "drag SearchScrollView 0 PlaylistsCollectionView:" + first);
				for (int i = 0; i < 40 && !Show(run, "SongsScrollView").Contains("rows=4"); i++)
					run.Do("sleep 100");
				// The same result is dropped on the other playlist while it still downloads.
				run.Do("select PlaylistsCollectionView " + (1 - first), "drag SearchScrollView 0 PlaylistsCollectionView:" + (1 - first));
				run.WaitFor("[alert] The following songs are already downloading to another playlist and will be ignored:");
				run.Do("sleep 4000");
				Pause(run);
				// Default has its three songs plus the download. Pop stays at four.
				Assert.Equal(4, Directory.GetFiles(Path.Combine(Library, "Default")).Length);
				Assert.Equal(4, Directory.GetFiles(Path.Combine(Library, "Pop")).Length);
				run.Quit();
			}
		}
	
		[Fact]
		public void ShuffleRepeatAutosync_ButtonsAndMenusInStep_Kept_RepeatAtTheEnd_Print()
		{
			MakeSong(Path.Combine(Library, "Default"), "a.mp3", "sineMorning", "Morning Tune", "Ann Band");
			MakeSong(Path.Combine(Library, "Default"), "b.mp3", "bellSongLgt", "Bell Light", "Bo");

			using (var run = Loaded(StartWithNewAccount())) {
				run.Do("click PlaylistShuffleButton");
				Assert.Contains("state=On", Show(run, "PlaylistShuffleButton"));
				Assert.Contains("state=On", Show(run, "ControlsShuffleMenuItem"));

				// repeat from the menu turns shuffle off, on the buttons and in the menu
				run.Do("menu ControlsRepeatMenuItem_Action:");
				Assert.Contains("state=On", Show(run, "PlaylistRepeatButton"));
				Assert.Contains("state=Off", Show(run, "PlaylistShuffleButton"));
				Assert.Contains("state=On", Show(run, "ControlsRepeatMenuItem"));
				Assert.Contains("state=Off", Show(run, "ControlsShuffleMenuItem"));

				run.Do("click PlaylistiTunesAutoSyncButton");
				Assert.Contains("state=On", Show(run, "OptionsAutosyncMenuItem"));
				run.Do("menu OptionsAutosyncMenuItem_Action:");
				Assert.Contains("state=Off", Show(run, "PlaylistiTunesAutoSyncButton"));
				Assert.Contains("state=Off", Show(run, "OptionsAutosyncMenuItem"));
				run.Do("menu OptionsAutosyncMenuItem_Action:");
				Assert.Contains("state=On", Show(run, "PlaylistiTunesAutoSyncButton"));

				run.Do("menu FilePrintMenuItem_Action:");
				var printed = run.WaitFor("[print] ");
				// "[print] " is 8 characters; the rest of the line is the path of the printed
				// file.
				var text = File.ReadAllText(printed.Substring(printed.IndexOf("[print] ") + 8).Trim());
				Assert.Contains("Morning Tune", text);
				Assert.Contains("Bell Light", text);

				// at the end of the playlist's last song repeat starts it again from its first
				run.Do("cell SongsScrollView 1 Play");
				run.WaitFor("[play]");
				Assert.Contains("value=Bell Light", Show(run, "CurrentSongTitle"));
				run.WaitFor("[play]", 20);
				Assert.Contains("value=Morning Tune", Show(run, "CurrentSongTitle"));

				// shuffle chooses another song of the playlist (there is one other)
				run.Do("menu ControlsShuffleMenuItem_Action:");
				Assert.Contains("state=Off", Show(run, "ControlsRepeatMenuItem"));
				run.WaitFor("[play]", 20);
				Assert.Contains("value=Bell Light", Show(run, "CurrentSongTitle"));
				run.Quit();
			}

			// Repeat off, shuffle and autosync on, as last set, are saved at quit.
			var saved = File.ReadAllText(DefaultsPath);
			Assert.Contains("<entry key=\"PlaylistRepeat\">0</entry>", saved);
			Assert.Contains("<entry key=\"iTunesAutoSync\">1</entry>", saved);
			Assert.Contains("<entry key=\"PlaylistShuffle\">1</entry>", saved);
		}

		[Fact]
		public void TestGridAndTestTabViewScreens_ListTheLibrarysSongsAndTheTabItems()
		{
			MakeSong(Path.Combine(Library, "Rock"), "a.mp3", "sineMorning", "Morning Tune", "Ann Band");
			MakeSong(Path.Combine(Library, "Jazz"), "b.mp3", "bellSongLgt", "Bell Light", "Bo");

			using (var run = Loaded(StartWithNewAccount())) {
				run.Do("menu HelpTestGridMenuItem_Action:");
				run.WaitFor("[window] TestGridController");
				Assert.Contains("rows=2 ", Show(run, "GridScrollView"));
				var rows = run.WaitFor("  0: ") + run.WaitFor("  1: ");
				Assert.Contains("Bell Light;", rows);
				Assert.Contains("Morning Tune;", rows);
				run.Do("close");

				run.Do("menu HelpTestTabViewMenuItem_Action:");
				run.WaitFor("[window] TestTabViewController");
				// The test tab screen lists 15 tab items.
				Assert.Contains("count=15 ", Show(run, "TabsCollectionView"));
				Assert.Contains("title=Test Tab", Show(run, "TabsCollectionView:0/TabButton"));
				run.Do("close");

				// each opened in a panel of its own: Home is still the main window's screen, and saves its settings at quit
				var jazz = Show(run, "PlaylistsCollectionView").Contains("items=Jazz") ? 0 : 1;
				foreach (var playlist in new[] { jazz, 1 - jazz }) {
					run.Do("select PlaylistsCollectionView " + playlist);
					Show(run, "SongsScrollView");
					Assert.Contains(playlist == jazz ? "Bell Light;" : "Morning Tune;", run.WaitFor("  0: "));
				}
				run.Quit();
			}
			Assert.Contains("MainSplitView_Frame1_Height", File.ReadAllText(DefaultsPath));
		}
	}
}
