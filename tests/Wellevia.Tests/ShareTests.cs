extern alias server;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace Wellevia.Tests
{
	/// <summary>Issue 9: sync to iTunes (the iTunes stand-in's model) and share on Facebook (the stub server's Graph).</summary>
	public class ShareTests : ProgramTestBase
	{
		private Process _ITunes;

		private string Library { get { return Path.Combine(Home, "Music", "Wellevia"); } }
		private string ITunesFolder { get { return Path.Combine(Home, "Music", "Wellevia iTunes"); } }

		[Fact]
		public void SyncSelectedSongs_CopiesThemMakesThePlaylistAddsEachTrackOnceAndDatesTheSong()
		{
			var songs = AddSongs("Mix", "bellLastSng", "humQuietRiv");
			foreach (var song in songs)
				Tag(song, null, null); // imported songs: no url
			StartITunes();
			using (var run = StartWithNewAccount()) {
				Until(run, "show SongsScrollView", "rows=2");
				// The label is read right after the request to catch the "Syncing" text while the
				// sync runs.
				run.Do("select SongsScrollView 1", "rightclick SongsScrollView Sync to iTunes", "show StatusBarSyncLabel");
				Assert.Contains("value=Syncing to iTunes...", run.WaitFor("[show] StatusBarSyncLabel"));
				Until(run, "show StatusBarSyncImageView", "hidden=True");
				// The same song synced twice must still give a single track.
				run.Do("select SongsScrollView 1", "rightclick SongsScrollView Sync to iTunes");
				Until(run, "show StatusBarSyncImageView", "hidden=True");
				run.Quit();
			}
			Assert.True(File.Exists(Path.Combine(ITunesFolder, "Mix", "humQuietRiv.mp3")));
			Assert.False(File.Exists(Path.Combine(ITunesFolder, "Mix", "bellLastSng.mp3")));
			var playlists = ITunes().Elements("playlist").ToList();
			Assert.Equal("Mix", (string)playlists.Single().Attribute("name"));
			Assert.Equal("Low Hum - Quiet River", (string)playlists[0].Elements("track").Single().Attribute("name"));
			Assert.True(SyncDate(songs[1]).HasValue);
			Assert.False(SyncDate(songs[0]).HasValue);
		}

		[Fact]
		public void PendingSyncs_AreKeptInITunesSyncXmlWhileITunesIsAway_AndFinishedOnTheNextSync()
		{
			var songs = AddSongs("Mix", "bellLastSng", "humQuietRiv");
			using (var run = StartWithNewAccount()) {
				Until(run, "show SongsScrollView", "rows=2");
				run.Do("select SongsScrollView 0", "rightclick SongsScrollView Sync to iTunes");
				var pending = Path.Combine(ITunesFolder, "iTunesSync.xml");
				// With no iTunes helper running, the request waits in iTunesSync.xml.
				Poll(() => File.Exists(pending) && File.ReadAllText(pending).Contains("bellLastSng.mp3"));
				run.Quit();
			}
			Assert.False(File.Exists(Path.Combine(Home, ".wellevia-itunes.xml")));

			StartITunes();
			using (var run = Start()) {
				run.WaitFor("[window] LoginController");
				run.Do("type EmailTextField ann@example.com", "type PasswordTextField secret123", "click LoginButton");
				run.WaitFor("[window] HomeController");
				Until(run, "show SongsScrollView", "rows=2");
				run.Do("select SongsScrollView 1", "rightclick SongsScrollView Sync to iTunes");
				Poll(() => Tracks("Mix").Length == 2);
				Until(run, "show StatusBarSyncImageView", "hidden=True");
				run.Quit();
			}
			Assert.Equal(new[] { "Bright Bell - Last Song", "Low Hum - Quiet River" }, Tracks("Mix"));
			// Finished entries leave the pending file.
			Assert.DoesNotContain("<Location>", File.ReadAllText(Path.Combine(ITunesFolder, "iTunesSync.xml")));
			Assert.True(SyncDate(songs[0]).HasValue && SyncDate(songs[1]).HasValue);
		}

		[Fact]
		public void AutoSync_SyncsADownloadOnlyWhenItIsOn()
		{
			StartITunes();
			using (var run = StartWithNewAccount()) {
				Download(run, "Evening", "The Sine Waves - Evening Light");
				// Auto sync starts off, so only the download after this click is synced.
				run.Do("click PlaylistiTunesAutoSyncButton");
				Download(run, "Morning", "The Sine Waves - Morning Light");
				Poll(() => Tracks("Default").Length == 1);
				Until(run, "show StatusBarSyncImageView", "hidden=True");
				run.Quit();
			}
			Assert.Equal(new[] { "The Sine Waves - Morning Light" }, Tracks("Default"));
			Assert.True(File.Exists(Path.Combine(ITunesFolder, "Default", "The Sine Waves - Morning Light.mp3")));
			Assert.True(SyncDate(Path.Combine(Library, "Default", "The Sine Waves - Morning Light.mp3")).HasValue);
			Assert.False(SyncDate(Path.Combine(Library, "Default", "The Sine Waves - Evening Light.mp3")).HasValue);
			Assert.Contains("<entry key=\"iTunesAutoSync\">1</entry>", File.ReadAllText(DefaultsPath));
		}

		[Fact]
		public void TrialLimit_RefusesASyncOnceTheTrialsSyncedSongsAreUsedUp()
		{
			var source = Path.Combine(ProgramRun.Root, "stubs", "Server", "media", "sineMorning.mp3");
			Directory.CreateDirectory(Path.Combine(Library, "Mix"));
			// Inclusive bound: TrialMaxSongSyncs + 1 songs with a URL and a sync date. With a
			// limit of 5 that is synced00 to synced05, so the new song makes 7 rows.
			for (int i = 0; i <= server::Wellevia.StubServer.WebServiceMacService.TrialMaxSongSyncs; i++) {
				var path = Path.Combine(Library, "Mix", "synced" + i.ToString("00") + ".mp3");
				File.Copy(source, path);
				Tag(path, "https://www.youtube.com/watch?v=synced" + i, DateTime.Now.ToString());
			}
			var song = AddSongs("Mix", "sqNightDrv1")[0];
			StartITunes();
			using (var run = StartWithNewAccount()) {
				var last = server::Wellevia.StubServer.WebServiceMacService.TrialMaxSongSyncs + 1;
				Until(run, "show SongsScrollView", "rows=" + (last + 1));
				run.Do("select SongsScrollView " + last, "rightclick SongsScrollView Sync to iTunes");
				run.WaitFor("[alert] You have reached the maximum number of songs");
				run.Quit();
			}
			Assert.False(File.Exists(Path.Combine(Home, ".wellevia-itunes.xml")));
			Assert.False(Directory.Exists(Path.Combine(ITunesFolder, "Mix")));
			Assert.False(SyncDate(song).HasValue);
		}

		[Fact]
		public void LoginWithFacebook_NewUserIsAskedAndGetsAnAccountThatKeepsTheSession_KnownUserReachesHome_DenialReturnsToLogin()
		{
			var song = AddSongs("Mix", "humQuietRiv")[0];
			var message = "downloaded Low Hum - Quiet River by Low Hum with Wellevia";
			var posts = Posts(message);
			using (var run = Start()) {
				run.WaitFor("[window] ProfileDetailsController");
				run.Do("click BackToLoginButton");
				run.WaitFor("[window] LoginController");
				// Queued before the click so the account question that follows is answered.
				run.Do("alert 2", "click FacebookLoginButton");
				run.WaitFor("[alert] Do you already have a Wellevia account?");
				run.WaitFor("[window] HomeController");
				Until(run, "show SongsScrollView", "rows=1");
				run.Do("cell SongsScrollView 0 Facebook");
				Poll(() => Posts(message) == posts + 1);
				run.Quit();
				Assert.DoesNotContain("Login with Facebook", run.Output);
			}
			// The tag's Conductor holds "True" once the song is shared.
			Assert.Equal("True", Tag(song).Conductor);

			// The stub's Graph denies the next login: the first click returns to Login, the second
			// succeeds.
			Post("graph/test/deny");
			using (var run = Start()) {
				run.WaitFor("[window] LoginController");
				run.Do("click FacebookLoginButton");
				run.WaitFor("[web] redirect https://www.songapp.example/facebookloginresult.htm?error=access_denied");
				run.WaitFor("[window] LoginController");
				run.Do("click FacebookLoginButton");
				run.WaitFor("[window] HomeController");
				run.Quit();
				Assert.DoesNotContain("Do you already have", run.Output);
			}
		}

		[Fact]
		public void ShareOnFacebook_SignsInFirstWithoutASession_KeepsTheShareInTheTag_AndAutoSharesDownloadsWhileTheOptionIsOn()
		{
			var song = AddSongs("Mix", "bellLastSng")[0];
			var shared = "downloaded Bright Bell - Last Song by Bright Bell with Wellevia";
			// Counts taken before the run, so only new posts are compared.
			var posts = new[] { Posts(shared), Posts("Morning Light"), Posts("Evening Light") };
			using (var run = StartWithNewAccount()) {
				Assert.Contains("state=On", Until(run, "show FacebookAutoShareMenuItem", "state"));
				Until(run, "show SongsScrollView", "rows=1");
				run.Do("cell SongsScrollView 0 Facebook");
				// Without a Facebook session, sharing opens the login window first.
				run.WaitFor("[window] LoginFacebookController \"Login with Facebook\"");
				Poll(() => Posts(shared) == posts[0] + 1);
				Poll(() => Tag(song).Conductor == "True");
				Download(run, "Morning", "The Sine Waves - Morning Light", "Mix");
				Poll(() => Posts("Morning Light") == posts[1] + 1);
				run.Do("menu FacebookAutoShareMenuItem");
				Assert.Contains("state=Off", Until(run, "show FacebookAutoShareMenuItem", "state"));
				Download(run, "Evening", "The Sine Waves - Evening Light", "Mix");
				// A post that must not come cannot be polled for, so it is given 5 s to appear
				// before counting.
				Thread.Sleep(5000);
				run.Quit();
			}
			Assert.Equal(posts[2], Posts("Evening Light"));
			using (var run = Start()) {
				run.WaitFor("[window] LoginController");
				Assert.Contains("state=Off", Until(run, "show FacebookAutoShareMenuItem", "state"));
			}
		}

		// Copies songs of the stand-in catalogue into a playlist folder, with their video's URL in the tag as a download has it.
		private string[] AddSongs(string playlist, params string[] ids)
		{
			Directory.CreateDirectory(Path.Combine(Library, playlist));
			return ids.Select(id => {
				var path = Path.Combine(Library, playlist, id + ".mp3");
				File.Copy(Path.Combine(ProgramRun.Root, "stubs", "Server", "media", id + ".mp3"), path);
				Tag(path, "https://www.youtube.com/watch?v=" + id, null);
				return path;
			}).ToArray();
		}

		// Searches from the start page and downloads the first result into the selected playlist.
		private void Download(ProgramRun run, string query, string title, string playlist = "Default")
		{
			Until(run, "show SearchField", "enabled=True");
			// The command on another control ends the typing and starts the search.
			run.Do("type SearchField " + query, "show PlaylistsCollectionView"); // the next command on another control ends the typing
			Until(run, "show SearchScrollView", "0: " + title);
			// "Shift" downloads the row into the selected playlist, named by its title.
			run.Do("cell SearchScrollView 0 Shift");
			Poll(() => File.Exists(Path.Combine(Library, playlist, title + ".mp3")));
		}

		private void StartITunes()
		{
			_ITunes = Process.Start(new ProcessStartInfo(Path.Combine(ProgramRun.Root, "stubs", "bin", "iTunesHelper")) { UseShellExecute = false });
		}

		private XElement ITunes()
		{
			var path = Path.Combine(Home, ".wellevia-itunes.xml");
			// A missing file reads as no playlists, so counts are zero instead of throwing.
			return File.Exists(path) ? XElement.Load(path) : new XElement("iTunes");
		}

		private string[] Tracks(string playlist)
		{
			return ITunes().Elements("playlist").Where(p => (string)p.Attribute("name") == playlist).Elements("track").Select(t => (string)t.Attribute("name")).ToArray();
		}

		private static TagLib.Tag Tag(string path)
		{
			using (var file = TagLib.File.Create(path))
				return file.Tag;
		}

		private static void Tag(string path, string url, string comment)
		{
			using (var file = TagLib.File.Create(path)) {
				// Lyrics holds the video URL; Comment holds the sync date read by SyncDate.
				file.Tag.Lyrics = url;
				file.Tag.Comment = comment;
				file.Save();
			}
		}

		private static DateTime? SyncDate(string path)
		{
			DateTime date;
			return DateTime.TryParse(Tag(path).Comment, out date) ? date : (DateTime?)null;
		}

		private static int Posts(string text)
		{
			using (var client = new WebClient())
				return client.DownloadString(new Uri(ServerUrl, "/graph/test/posts")).Split(new[] { "\"message\":" }, StringSplitOptions.None).Skip(1).Count(p => p.Split('"')[1].Contains(text));
		}

		private static void Post(string path)
		{
			using (var client = new WebClient())
				client.UploadString(new Uri(ServerUrl, "/" + path), string.Empty);
		}

		// Repeats a show command until its line contains the text.
		private static string Until(ProgramRun run, string command, string text)
		{
			// The outlet is the command's second word.
			var name = command.Split(' ')[1];
			for (var until = DateTime.Now.AddSeconds(30); ; Thread.Sleep(300)) {
				run.Do(command);
				var line = run.WaitFor(" " + name);
				// Table rows follow the "[show] name" line, so lines after its last occurrence are
				// searched too.
				if (line.Contains(text) || run.Output.Split('\n').Reverse().TakeWhile(l => !l.StartsWith("[show] " + name)).Any(l => l.Contains(text)))
					return line;
				if (DateTime.Now > until)
					throw new Xunit.Sdk.XunitException("'" + text + "' not shown by " + command + ":\n" + run.Output);
			}
		}

		private static void Poll(Func<bool> done)
		{
			// Retries every 300 ms for up to 30 s.
			for (var until = DateTime.Now.AddSeconds(30); !Try(done); Thread.Sleep(300)) {
				if (DateTime.Now > until)
					throw new Xunit.Sdk.XunitException("timed out");
			}
		}

		private static bool Try(Func<bool> done)
		{
			try {
				return done();
			} catch (Exception) {
				return false; // a file the program is writing
			}
		}

		public override void Dispose()
		{
			// The helper is killed before base.Dispose removes the home folder.
			if (_ITunes != null && !_ITunes.HasExited)
				_ITunes.Kill();
			base.Dispose();
		}
	}
}
