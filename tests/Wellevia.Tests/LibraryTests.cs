using System.IO;
using System.Linq;
using System.Net;
using Xunit;

namespace Wellevia.Tests
{
	/// <summary>Playlists and the song library (issue 8), run from the program's start on songs made for the run.</summary>
	public class LibraryTests : ProgramTestBase
	{
		private string Library { get { return Path.Combine(Home, "Music", "Wellevia"); } }

		/// <summary>Copies a small mp3 of the stub server's catalogue to the folder and tags it (the url goes where the program keeps it: the lyrics).</summary>
		private string MakeSong(string folder, string file, string media, string title, string artist, string url = null)
		{
			Directory.CreateDirectory(folder);
			var path = Path.Combine(folder, file);
			File.Copy(Path.Combine(ProgramRun.Root, "stubs", "Server", "media", media + ".mp3"), path, true);
			using (var tags = TagLib.File.Create(path)) {
				tags.Tag.Title = title;
				tags.Tag.Performers = new[] { artist };
				tags.Tag.Album = "Tests";
				tags.Tag.Lyrics = url ?? "http://songs.example/" + media;
				tags.Save();
			}
			return path;
		}

		/// <summary>Home loads the playlists in the background: waits until they are there.</summary>
		private static ProgramRun Loaded(ProgramRun run)
		{
			for (int i = 0; i < 40 && Show(run, "PlaylistsCollectionView").Contains("count=0 "); i++)
				run.Do("sleep 250");
			return run;
		}

		private static string Show(ProgramRun run, string outlet)
		{
			run.Do("show " + outlet);
			var line = run.WaitFor("[show] " + outlet + " ");
			if (outlet.EndsWith("ScrollView"))
				run.Do("sleep 1"); // the rows follow on their own lines
			return line;
		}

		[Fact]
		public void Playlists_LoadFromTheLibrary_NewRenameSelectDelete()
		{
			MakeSong(Path.Combine(Library, "Rock"), "a.mp3", "sineMorning", "Morning Tune", "Ann Band");
			MakeSong(Path.Combine(Library, "Rock"), "b.mp3", "bellSongLgt", "Bell Light", "Bo");

			using (var run = Loaded(StartWithNewAccount())) {
				Assert.Contains("count=1 selected=0 hidden=False items=Rock", Show(run, "PlaylistsCollectionView"));
				Assert.Matches(@"value=2 songs with 0\.\d minutes play time", Show(run, "PlaylistInfo"));

				run.Do("menu FileNewPlaylistMenuItem_Action:");
				Assert.Contains("selected=1 hidden=False items=Rock | Default", Show(run, "PlaylistsCollectionView"));
				Assert.Contains("value=0 songs with 0 minutes play time", Show(run, "PlaylistInfo"));
				Assert.True(Directory.Exists(Path.Combine(Library, "Default")));

				run.Do("rightclick PlaylistsCollectionView:1 Edit Playlist", "type PlaylistsCollectionView:1/PlaylistNameLabel Jazz");
				Assert.Contains("items=Rock | Jazz", Show(run, "PlaylistsCollectionView"));
				Assert.True(Directory.Exists(Path.Combine(Library, "Jazz")));
				Assert.False(Directory.Exists(Path.Combine(Library, "Default")));

				run.Do("menu FileNewPlaylistMenuItem_Action:", "menu FileNewPlaylistMenuItem_Action:");
				run.WaitFor("[alert] You have reached the maximum number of playlists allowed for the trial version");
				Assert.Contains("items=Rock | Jazz | Default", Show(run, "PlaylistsCollectionView"));

				// selecting from the last playlist back to the first fills the grid with its songs
				run.Do("select PlaylistsCollectionView 0");
				Assert.Contains("value=2 songs with", Show(run, "PlaylistInfo"));
				Assert.Contains("rows=2", Show(run, "SongsScrollView"));

				run.Do("select PlaylistsCollectionView 1", "alert 2", "menu FileDeletePlaylistMenuItem_Action:");
				run.WaitFor("[alert] Are you sure you want to delete the (Jazz) playlist?");
				Assert.True(Directory.Exists(Path.Combine(Library, "Jazz")));
				run.Do("alert 1", "menu FileDeletePlaylistMenuItem_Action:");
				run.WaitFor("[alert] Are you sure you want to delete the (Jazz) playlist?");
				Assert.Contains("items=Rock | Default", Show(run, "PlaylistsCollectionView"));
				Assert.False(Directory.Exists(Path.Combine(Library, "Jazz")));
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
				run.Do("open " + a + "|" + b, "menu FileImportFileMenuItem_Action:");
				run.WaitFor("[open] Select Music Files to Import");
				run.Do("sleep 1000");
				Assert.Contains("rows=2", Show(run, "SongsScrollView"));
				Assert.True(File.Exists(Path.Combine(playlist, "a.mp3")) && File.Exists(Path.Combine(playlist, "b.mp3")));

				// a song already in the playlist is asked about: No imports nothing
				run.Do("open " + a, "alert 2", "menu FileImportFileMenuItem_Action:");
				run.WaitFor("[alert] The following songs already exist in the Default playlist:");
				run.Do("sleep 500");
				Assert.Equal(2, Directory.GetFiles(playlist).Length);

				run.Do("open " + folder, "menu FileImportFolderMenuItem_Action:");
				run.WaitFor("[window] ImportSongsController");
				run.Do("sleep 500", "select SongsArrayController 0", "click SubmitButton", "sleep 1000");
				Assert.Contains("rows=3", Show(run, "SongsScrollView"));
				Assert.True(File.Exists(Path.Combine(playlist, "c.mp3")));

				run.Do("open " + export1, "menu FileExportPlaylistMenuItem_Action:");
				run.WaitFor("[alert] Your export has successfully completed!");
				Assert.Equal(new[] { "a.mp3", "b.mp3", "c.mp3" }, Directory.GetFiles(Path.Combine(export1, "Default")).Select(Path.GetFileName).OrderBy(n => n));

				run.Do("select SongsScrollView 0", "open " + export2, "menu FileExportSongsMenuItem_Action:");
				run.WaitFor("[alert] Your export has successfully completed!");
				Assert.Single(Directory.GetFiles(export2));
				run.Quit();
			}
		}
	}
}
