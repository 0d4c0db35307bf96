using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Wellevia.WelleviaWeb;
using Xunit;
using static Wellevia.Tests.SearchTests;

namespace Wellevia.Tests
{
	// Downloading search results (youtube-dl stand-in) into playlists: progress, tags, trial countdown, options, cancel, failure.
	public class DownloadTests : ProgramTestBase
	{
		private string Playlist(string name, string file = null)
		{
			// Each playlist is a folder under Music/Wellevia in the test's home.
			var path = Path.Combine(Home, "Music", "Wellevia", name);
			return file == null ? path : Path.Combine(path, file);
		}

		private static string WaitForFile(string path, int seconds = 20)
		{
			var until = DateTime.Now.AddSeconds(seconds);
			// The file must exist and be non-empty. It is polled every 250 ms and the wait gives
			// up after the given seconds.
			while (!File.Exists(path) || new FileInfo(path).Length == 0) {
				if (DateTime.Now > until)
					throw new Xunit.Sdk.XunitException(path + " did not land");
				System.Threading.Thread.Sleep(250);
			}
			// A short extra wait lets the writing end before TagLib opens the file.
			System.Threading.Thread.Sleep(500);
			return path;
		}

		private static void Download(ProgramRun run, int row)
		{
			// Rows count from 0.
			run.Do("select SearchScrollView " + row, "rightclick SearchScrollView Download Selected Songs");
		}

		[Fact]
		public void DownloadResults_ShowProgressAndLandTaggedInTheSelectedPlaylist()
		{
			using (var run = StartWithNewAccount()) {
				// The updates window opens before Home.
				Assert.True(run.Output.IndexOf("[window] ProgramUpdatesController") < run.Output.IndexOf("[window] HomeController"));
				run.Do("menu OptionsAutosyncMenuItem_Action:");
				Show(run, "TrialCountdownBox:0", "value=25");
				Search(run, "tide").WaitFor("[tab] tide");
				Show(run, "SearchScrollView", "rows=25");
				Download(run, 3);
				Show(run, "SongsScrollView", "Tide Pool - Wave 4; 00:05; ; mp3; ; Time Shifting (");
				Show(run, "TrialCountdownBox:0", "value=24");
				// Once the download ends, the fifth field (kbps) reads 24 with the default options
				// and the status is empty.
				Show(run, "SongsScrollView", "; mp3; 24; ;");
				using (var file = TagLib.File.Create(WaitForFile(Playlist("Default", "Tide Pool - Wave 4.mp3")))) {
					Assert.Equal("Tide Pool - Wave 4", file.Tag.Title);
					// The song's url is kept in the lyrics tag, and the sync date in the comment
					// tag.
					Assert.EndsWith("/youtube/watch?v=tideWave004", file.Tag.Lyrics);
					Assert.True(DateTime.TryParse(file.Tag.Comment, out var synced) && synced.Date == DateTime.Now.Date, file.Tag.Comment);
					Assert.Single(file.Tag.Pictures);
				}

				// The same row again is refused with an alert and not downloaded twice.
				Download(run, 3);
				run.WaitFor("[alert] Tide Pool - Wave 4 has already been added to the [Default] playlist!");

				// The new playlist takes the search tab's name, "tide".
				run.Do("select SearchScrollView 0", "menu FileNewPlaylistFromSelectionMenuItem_Action:");
				Show(run, "PlaylistsCollectionView", "items=Default | tide");
				WaitForFile(Playlist("tide", "Tide Pool - Wave 1.mp3"));
				Assert.Contains("; mp3; 24;", Show(run, "SongsScrollView", "Tide Pool - Wave 1; 00:03;").Split('\n').First(l => l.Contains("Wave 1;")));
			}
		}

		[Fact]
		public void APaidUser_DragsSelectedResultsOntoAPlaylist_ATrialUserCannot()
		{
			using (var run = StartWithNewAccount()) {
				Search(run, "tide").WaitFor("[tab] tide");
				Show(run, "SearchScrollView", "rows=25");
				// A trial user's drag is refused.
				run.Do("drag SearchScrollView 0 PlaylistsCollectionView:0");
				run.WaitFor("[drop] False");
				run.Quit();
			}
			using (var client = new System.Net.WebClient())
				client.UploadString(new Uri(ServerUrl, "/test/markpaid?email=ann%40example.com"), string.Empty);
			using (var run = Start()) {
				run.WaitFor("[window] LoginController");
				run.Do("type EmailTextField ann@example.com", "type PasswordTextField secret123", "click LoginButton");
				run.WaitFor("[window] HomeController");
				Search(run, "tide").WaitFor("[tab] tide");
				Show(run, "SearchScrollView", "rows=25");
				run.Do("drag SearchScrollView 0,1 PlaylistsCollectionView:0");
				run.WaitFor("[drop] True");
				WaitForFile(Playlist("Default", "Tide Pool - Wave 1.mp3"));
				WaitForFile(Playlist("Default", "Tide Pool - Wave 2.mp3"));
			}
		}

		[Fact]
		public void TrialLimit_StopsADownloadWithTheServicesMessage()
		{
			using (var run = StartWithNewAccount()) {
				Search(run, "tide").WaitFor("[tab] tide");
				// The user id is read from the stub server's saved state. Single() holds because
				// only this test's account exists.
				var userId = (int)XDocument.Load(Path.Combine(ServerState, "WebService.xml")).Descendants("Account").Single().Element("UserId");
				var service = new WebServiceMac { Url = ServerUrl.ToString() };
				// Downloads made elsewhere use up the 25 before the program tries one.
				for (int i = 0; i < 25; i++)
					service.DownloadAdd(userId, "Elsewhere " + i, "http://example.com/" + i);

				Show(run, "SearchScrollView", "rows=25");
				Download(run, 0);
				run.WaitFor("[alert] You have used all 25 downloads of your trial - please Shift to Pro to keep downloading!");
				Show(run, "TrialCountdownBox", "hidden=True");
				Show(run, "SongsScrollView", "rows=0");
				Assert.Empty(Directory.GetFiles(Playlist("Default")));
			}
		}

		[Fact]
		public void DeletingADownloadingSong_CancelsItsDownload()
		{
			using (var run = StartWithNewAccount()) {
				Search(run, "tide").WaitFor("[tab] tide");
				Show(run, "SearchScrollView", "rows=25");
				Download(run, 3);
				Show(run, "SongsScrollView", "Time Shifting (");
				run.Do("select SongsScrollView 0", "rightclick SongsScrollView Delete from Playlist", "alert 1");
				Show(run, "SongsScrollView", "rows=0");
				// This waits long enough for the cancelled download to have landed had it not been
				// cancelled.
				System.Threading.Thread.Sleep(6000);
				Assert.Empty(Directory.GetFiles(Playlist("Default")));
			}
		}

		[Fact]
		public void AFailedDownload_IsShownGivesItsTrialDownloadBackAndCanBeRetried()
		{
			using (var run = StartWithNewAccount()) {
				Search(run, "tide").WaitFor("[tab] tide");
				Show(run, "SearchScrollView", "rows=25");
				// A plain file where the caches folder should be makes the download fail. Any such
				// folder is removed first so the file can be written.
				var caches = Path.Combine(Home, "Library", "Caches", "Wellevia");
				Directory.CreateDirectory(Path.GetDirectoryName(caches));
				if (Directory.Exists(caches))
					Directory.Delete(caches, true);
				File.WriteAllText(caches, "in the way of the download folder");

				Download(run, 3);
				Show(run, "SongsScrollView", "Tide Pool - Wave 4; 00:05; ; mp3; ; Failed - click to retry;");
				// The countdown first drops to 24 and then returns to 25 when the trial download
				// is given back.
				Show(run, "TrialCountdownBox:0", "value=24");
				Show(run, "TrialCountdownBox:0", "value=25");

				// With the file gone, clicking the status cell retries the download, which now
				// succeeds.
				File.Delete(caches);
				run.Do("cell SongsScrollView 0 Status");
				Show(run, "SongsScrollView", "Time Shifting (");
				WaitForFile(Playlist("Default", "Tide Pool - Wave 4.mp3"));
				Show(run, "SongsScrollView", "Tide Pool - Wave 4; 00:05; ; mp3; 24; ;");
				Show(run, "TrialCountdownBox:0", "value=24");
			}
		}

		[Fact]
		public void AudioFormatAndQualityOptions_ChangeWhatIsSavedAndAreKept()
		{
			// Each format downloads a different row, so none is refused as already in the
			// playlist. AIFF is saved as .aif.
			var formats = new[] {
				new { Menu = "MP3", Row = 5, File = "Tide Pool - Wave 6.mp3", Codec = "Layer 3" },
				new { Menu = "M4A", Row = 0, File = "Tide Pool - Wave 1.m4a", Codec = "MPEG-4 Audio" },
				new { Menu = "AAC", Row = 1, File = "Tide Pool - Wave 2.aac", Codec = "ADTS AAC" },
				new { Menu = "AIFF", Row = 2, File = "Tide Pool - Wave 3.aif", Codec = "AIFF Audio" },
				new { Menu = "WAV", Row = 4, File = "Tide Pool - Wave 5.wav", Codec = "PCM Audio" },
			};
			using (var run = StartWithNewAccount()) {
				Search(run, "tide").WaitFor("[tab] tide");
				Show(run, "SearchScrollView", "rows=25");
				// 320 is chosen before the first download. MP3 is already the format, so no menu
				// is clicked for it.
				run.Do("menu OptionsAudioOptions320MenuItem_Action:");
				foreach (var format in formats) {
					if (format.Menu != "MP3")
						run.Do("menu OptionsAudioFormat" + format.Menu + "MenuItem_Action:");
					Download(run, format.Row);
					using (var file = TagLib.File.Create(WaitForFile(Playlist("Default", format.File))))
						Assert.Contains(format.Codec, file.Properties.Description);
				}
				// Field 4 is the kbps. With 320 it must exceed 100, against 24 under the defaults.
				var kbps = Show(run, "SongsScrollView", "Tide Pool - Wave 6; 00:04; ; mp3; ").Split('\n').First(l => l.Contains("Wave 6;")).Split(';')[4];
				Assert.True(int.Parse(kbps) > 100, kbps);
				run.Quit();
			}
			using (var run = Start()) {
				run.WaitFor("[window] LoginController");
				run.Do("type EmailTextField ann@example.com", "type PasswordTextField secret123", "click LoginButton");
				run.WaitFor("[window] HomeController");
				// The last format chosen (WAV) and the 320 option are kept across a restart.
				Show(run, "OptionsAudioFormatWAVMenuItem", "state=On");
				Show(run, "OptionsAudioFormatMP3MenuItem", "state=Off");
				Show(run, "OptionsAudioOptions320MenuItem", "state=On");
			}
		}
	}
}
