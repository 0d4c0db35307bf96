using System.IO;
using System.Xml.Linq;
using Xunit;

namespace Wellevia.Tests
{
	public class StartTests : ProgramTestBase
	{
		[Fact]
		public void FirstRunShowsNewAccount_LaterRunsShowLoginAndKeepTheWindowFrame()
		{
			using (var run = Start()) {
				// With no saved account, the first run opens the new account details.
				run.WaitFor("[window] ProfileDetailsController");
				run.Quit();
			}

			var defaults = XDocument.Load(DefaultsPath);
			foreach (var entry in defaults.Root.Elements("entry")) {
				var key = (string)entry.Attribute("key");
				if (key == "X" || key == "Y" || key == "Width" || key == "Height")
					entry.Value = key == "Width" ? "900" : key == "Height" ? "600" : "40";
			}
			defaults.Save(DefaultsPath);

			using (var run = Start()) {
				run.WaitFor("[window] LoginController");
				run.Quit();
			}

			// The second run must write back the edited frame, not a default one.
			var saved = File.ReadAllText(DefaultsPath);
			Assert.Contains("<entry key=\"Width\">900</entry>", saved);
			Assert.Contains("<entry key=\"Height\">600</entry>", saved);
			Assert.Contains("<entry key=\"X\">40</entry>", saved);
		}
	}
}
