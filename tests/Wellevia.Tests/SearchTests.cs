using System;
using System.Threading;
using Xunit;

namespace Wellevia.Tests
{
	// Searching YouTube (the stand-in's catalogue: "tide" finds 30 videos, "song" 3) and previewing results.
	public class SearchTests : ProgramTestBase
	{
		/// <summary>Shows the outlet until what is printed (a table's rows too) contains the text; returns what was printed.</summary>
		internal static string Show(ProgramRun run, string outlet, string expected, int seconds = 20)
		{
			var until = DateTime.Now.AddSeconds(seconds);
			while (true) {
				// Output only grows, so text past this offset is what this round printed.
				var start = run.Output.Length;
				// "show ShowEnd" is a marker: once it is echoed, everything the outlet printed,
				// table rows included, has come before it.
				run.Do("show " + outlet, "show ShowEnd");
				run.WaitFor("show ShowEnd");
				var shown = run.Output.Substring(start);
				if (shown.Contains(expected))
					return shown;
				if (DateTime.Now > until)
					throw new Xunit.Sdk.XunitException("'" + expected + "' was not shown. Last shown:" + shown);
				// The program may still be loading, so the show is repeated every 250 ms until the
				// timeout.
				Thread.Sleep(250);
			}
		}

		internal static ProgramRun Search(ProgramRun run, string text, string field = "SearchField")
		{
			// Clicking the field after typing is what starts the search and opens the tab.
			run.Do("type " + field + " " + text, "click " + field);
			return run;
		}

		[Fact]
		public void SearchFromTheStartPageAndTheMainField_OpensTabsLabelledWithTheText()
		{
			using (var run = StartWithNewAccount()) {
				Search(run, "song").WaitFor("[tab] song");
				// "song" finds 3 videos, all on one page, so Next stays disabled.
				var rows = Show(run, "SearchScrollView", "rows=3");
				Assert.Contains("Low Hum - River Song; 00:04; 4", rows);
				Assert.Contains("Bright Bell - Song for the Light; 00:03; 4.7", rows);
				Show(run, "CurrentPageLabel", "value=Page 1 of 1");
				Show(run, "NextButton", "enabled=False");

				// Index 0 is "-" and 1 is Start Page.
				run.Do("select SearchTabView 1");
				// Tab labels keep the first 10 characters and add "...": "bright bell song"
				// becomes "bright bel...".
				Search(run, "bright bell song", "MainSearchField").WaitFor("[tab] bright bel...");
				Show(run, "SearchScrollView", "rows=2");
				Show(run, "SearchTabView", "tabs=- | Start Page | Shift Pro | song | bright bel... | + selected=4");

				// A search from the main field on a result tab replaces that tab in place, still
				// at index 4, instead of adding one.
				Search(run, "river", "MainSearchField");
				Show(run, "SearchTabView", "tabs=- | Start Page | Shift Pro | song | river | + selected=4");
				Show(run, "SearchScrollView", "Low Hum - Quiet River;");
			}
		}

		[Fact]
		public void MoreThan25Results_ArePagedWithBackAndNext()
		{
			using (var run = StartWithNewAccount()) {
				Search(run, "tide").WaitFor("[tab] tide");
				// 30 results at 25 a page make 2 pages, the second holding 5.
				Show(run, "CurrentPageLabel", "value=Page 1 of 2");
				Assert.Contains("rows=25", Show(run, "SearchScrollView", "Tide Pool - Wave 25;"));
				Show(run, "BackButton", "enabled=False");
				Show(run, "NextButton", "enabled=True");

				run.Do("click NextButton");
				Show(run, "CurrentPageLabel", "value=Page 2 of 2");
				var rows = Show(run, "SearchScrollView", "rows=5");
				Assert.Contains("Tide Pool - Wave 30;", rows);
				Assert.DoesNotContain("Tide Pool - Wave 25;", rows);
				Show(run, "NextButton", "enabled=False");
				Show(run, "BackButton", "enabled=True");

				run.Do("click BackButton");
				Show(run, "CurrentPageLabel", "value=Page 1 of 2");
				Show(run, "SearchScrollView", "rows=25");
				Show(run, "BackButton", "enabled=False");
			}
		}

		[Fact]
		public void PlusOpensASearchTab_MinusClosesTheCurrentOneButNotTheStartPage()
		{
			using (var run = StartWithNewAccount()) {
				Search(run, "tide").WaitFor("[tab] tide");
				// Index 4 is "+": it inserts a "Search..." tab there and pushes "+" to 5.
				run.Do("select SearchTabView 4");
				run.WaitFor("[tab] Search...");
				Show(run, "SearchTabView", "tabs=- | Start Page | Shift Pro | tide | Search... | + selected=4");
				Search(run, "song", "MainSearchField");
				Show(run, "SearchTabView", "tabs=- | Start Page | Shift Pro | tide | song | + selected=4");
				Show(run, "SearchScrollView", "rows=3");

				// "-" closes the current tab, and the selection moves to the tab before it.
				run.Do("select SearchTabView 0");
				Show(run, "SearchTabView", "tabs=- | Start Page | Shift Pro | tide | + selected=3");

				// With Start Page selected, "-" closes nothing and the selection stays at 1.
				run.Do("select SearchTabView 1", "select SearchTabView 0");
				Show(run, "SearchTabView", "tabs=- | Start Page | Shift Pro | tide | + selected=1");
			}
		}

		[Fact]
		public void WithoutAConnection_TheNoInternetNoticeShowsAndSearchIsRefused()
		{
			using (var run = StartWithNewAccount()) {
				Search(run, "tide").WaitFor("[tab] tide");
				Show(run, "NoInternetBox", "hidden=True");
				StopServer();

				// Losing the connection is noticed only after a delay, so this waits longer than
				// the default 20 s.
				Show(run, "NoInternetBox", "hidden=False", 45);
				Show(run, "MainSearchField", "enabled=False");
				Show(run, "NextButton", "enabled=False");
				run.Do("click MainSearchField");
				run.WaitFor("[click] MainSearchField is disabled");
			}
		}

		[Fact]
		public void PreviewAResult_PlaysPausesStepsSeeksAndSetsTheVolume()
		{
			using (var run = StartWithNewAccount()) {
				Search(run, "tide").WaitFor("[tab] tide");
				Show(run, "SearchScrollView", "rows=25");
				run.Do("cell SearchScrollView 0 Play");
				run.WaitFor("[play] ");
				// PlayButton toggles, so each click alternates stop and play.
				run.Do("click PlayButton");
				run.WaitFor("[stop] ");
				run.Do("click PlayButton");
				run.WaitFor("[play] ");
				run.Do("click PlayButton");
				run.WaitFor("[stop] ");
				Show(run, "CurrentSongTitle", "value=Tide Pool - Wave 1 ");
				Show(run, "SongProgressTotalTime", "value=00:03");
				Show(run, "PreviewPanel", "title=Tide Pool - Wave 1 visible=True");
				Show(run, "PreviousSongButton", "enabled=False");
				Show(run, "ControlsPreviousSongMenuItem", "enabled=False");
				Show(run, "ControlsNextSongMenuItem", "enabled=True");
				run.Do("menu ControlsPreviousSongMenuItem_Action:");
				run.WaitFor("[menu] Previous Song is disabled");

				// Sets the slider to 2 s; the click applies it, hence 00:02.
				run.Do("type SongProgressSlider 2", "click SongProgressSlider");
				Show(run, "SongProgressCurrentTime", "value=00:02");

				run.Do("menu ControlsNextSongMenuItem_Action:");
				run.WaitFor("[play] ");
				Show(run, "CurrentSongTitle", "value=Tide Pool - Wave 2 ");
				Show(run, "ControlsPreviousSongMenuItem", "enabled=True");
				run.Do("click PreviousSongButton");
				run.WaitFor("[play] ");
				Show(run, "CurrentSongTitle", "value=Tide Pool - Wave 1 ");

				var volume = Show(run, "VolumeSlider", "value=");
				run.Do("menu ControlsDecreaseVolumeMenuItem_Action:");
				// Decrease then increase must land exactly on the first value.
				Assert.NotEqual(volume, Show(run, "VolumeSlider", "value="));
				run.Do("menu ControlsIncreaseVolumeMenuItem_Action:");
				Assert.Equal(volume, Show(run, "VolumeSlider", "value="));
				run.Do("click MuteButton");
				// The trailing space matches the whole value, so "value=100" cannot pass for
				// "value=10".
				Show(run, "VolumeSlider", "value=0 ");
				Show(run, "MuteButton", "enabled=False");
				run.Do("click UnMuteButton");
				// Unmute goes to 100, not back to the volume before muting.
				Show(run, "VolumeSlider", "value=100 ");
				Show(run, "UnMuteButton", "enabled=False");
				Show(run, "MuteButton", "enabled=True");
			}
		}

		[Fact]
		public void ShowPreviewOption_HidesThePreviewPanelAndIsKept()
		{
			using (var run = StartWithNewAccount()) {
				run.Do("menu OptionsShowPreviewMenuItem_Action:");
				Show(run, "OptionsShowPreviewMenuItem", "state=Off");
				Search(run, "song").WaitFor("[tab] song");
				Show(run, "SearchScrollView", "rows=3");
				run.Do("cell SearchScrollView 0 Play");
				run.WaitFor("[play] ");
				Show(run, "PreviewPanel", "visible=False");
				run.Quit();
			}
			// The same home keeps the account, so the program opens on Login. The option's Off
			// state must survive the restart.
			using (var run = Start()) {
				run.WaitFor("[window] LoginController");
				run.Do("type EmailTextField ann@example.com", "type PasswordTextField secret123", "click LoginButton");
				run.WaitFor("[window] HomeController");
				Show(run, "OptionsShowPreviewMenuItem", "state=Off");
				run.Do("menu OptionsShowPreviewMenuItem_Action:");
				Show(run, "OptionsShowPreviewMenuItem", "state=On");
				Search(run, "song").WaitFor("[tab] song");
				Show(run, "SearchScrollView", "rows=3");
				run.Do("cell SearchScrollView 0 Play");
				run.WaitFor("[play] ");
				Show(run, "PreviewPanel", "visible=True");
			}
		}
	}
}
