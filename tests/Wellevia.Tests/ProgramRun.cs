extern alias server;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Wellevia.Tests
{
	/// <summary>
	/// Runs Wellevia as a user would: Wellevia.exe on Mono, from its Main, with the stand-ins of stubs/bin on PATH,
	/// a home folder of the test's own, and the console (the MonoMac stand-in's) as the user.
	/// </summary>
	public sealed class ProgramRun : IDisposable
	{
		/// <summary>
		/// Static initializers run in text order, and Exe below reads Root, so Root must stay
		/// declared above it.
		/// </summary>
		public static readonly string Root = FindRoot();

		private readonly Process _Process;
		private readonly List<string> _Lines = new List<string>();
		private int _Read;

		/// <summary>
		/// Takes the program from the same build configuration as the tests: an output folder of
		/// ".../bin/Release/net48" gives Parent "Release", hence
		/// Wellevia/bin/Release/net48/Wellevia.exe. The trailing '/' is trimmed so Parent steps up
		/// from the output folder itself.
		/// </summary>
		public static readonly string Exe = Path.Combine(Root, "Wellevia", "bin", new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')).Parent.Name, "net48", "Wellevia.exe");

		public ProgramRun(string home)
		{
			var info = new ProcessStartInfo("mono", Exe) {
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			};
			// Everything the program keeps per user goes under the test's own folder, so runs
			// never share state.
			info.EnvironmentVariables["HOME"] = home;
			// Same file as DefaultsPath; tests read it after the program quits.
			info.EnvironmentVariables["WELLEVIA_DEFAULTS"] = Path.Combine(home, ".wellevia-defaults.xml");
			// The iTunes tests read this file to see playlists and tracks.
			info.EnvironmentVariables["WELLEVIA_ITUNES"] = Path.Combine(home, ".wellevia-itunes.xml");
			// The stubs come first so their tools are found before any of the same name on the
			// system; ':' is the Unix PATH separator.
			info.EnvironmentVariables["PATH"] = Path.Combine(Root, "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH");
			_Process = new Process { StartInfo = info };
			// Output and error go into one list, so lines from the two streams may interleave in
			// any order.
			_Process.OutputDataReceived += (s, e) => Add(e.Data);
			_Process.ErrorDataReceived += (s, e) => Add(e.Data);
			_Process.Start();
			// Asynchronous reading can only begin after Start.
			_Process.BeginOutputReadLine();
			_Process.BeginErrorReadLine();
		}

		public string Output { get { lock (_Lines) return string.Join("\n", _Lines); } }

		private void Add(string line)
		{
			// A null line marks the end of a stream, not a printed line.
			if (line == null)
				return;
			lock (_Lines) {
				_Lines.Add(line);
				// Wakes any WaitFor sleeping on the list.
				Monitor.PulseAll(_Lines);
			}
		}

		/// <summary>Sends user actions, one console command a line.</summary>
		public void Do(params string[] commands)
		{
			foreach (var command in commands)
				_Process.StandardInput.WriteLine(command);
			// Without the flush the commands may sit in the buffer and the program never sees
			// them.
			_Process.StandardInput.Flush();
		}

		/// <summary>Waits for the next printed line that contains the text and returns it.</summary>
		public string WaitFor(string text, int seconds = 30)
		{
			var until = DateTime.Now.AddSeconds(seconds);
			lock (_Lines) {
				while (true) {
					// Lines before _Read are consumed, including lines skipped without a match.
					// Text printed before an earlier awaited line can therefore no longer be
					// found.
					for (; _Read < _Lines.Count; _Read++) {
						if (_Lines[_Read].Contains(text))
							return _Lines[_Read++];
					}
					var left = until - DateTime.Now;
					// Once the program has exited, one last 200 ms wait lets trailing lines
					// arrive. If none come, the text can never appear.
					if (left <= TimeSpan.Zero || _Process.HasExited && !Monitor.Wait(_Lines, 200))
						throw new Xunit.Sdk.XunitException("'" + text + "' was not printed. The program printed:\n" + string.Join("\n", _Lines));
					// Releases the lock until Add pulses or the time is up, then scans the new
					// lines.
					Monitor.Wait(_Lines, left);
				}
			}
		}

		/// <summary>Quits the program and waits until it has ended.</summary>
		public void Quit()
		{
			if (_Process.HasExited)
				return;
			Do("quit");
			// Waiting for "[quit]" keeps the program from being killed mid-quit by Dispose.
			WaitFor("[quit]");
			_Process.WaitForExit(10000);
		}

		public void Dispose()
		{
			// A failed quit, such as "[quit]" never printed, is ignored so the process is still
			// killed and disposed.
			try {
				Quit();
			} catch (Exception) {
			}
			if (!_Process.HasExited)
				_Process.Kill();
			_Process.Dispose();
		}

		private static string FindRoot()
		{
			var directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
			// Walks up until the folder holding Wellevia.slnx; if there is none, directory becomes
			// null and this throws.
			while (!File.Exists(Path.Combine(directory.FullName, "Wellevia.slnx")))
				directory = directory.Parent;
			return directory.FullName;
		}
	}

	/// <summary>
	/// A test's world: the stub server on the port of the program's App.config and a fresh home folder.
	/// </summary>
	public class ProgramTestBase : IDisposable
	{
		protected readonly string Home;
		protected readonly string ServerState;
		private readonly HttpListener _Server;

		public ProgramTestBase()
		{
			// A new GUID folder per test, so leftovers of one test never reach another.
			Home = Path.Combine(Path.GetTempPath(), "wellevia-test-" + Guid.NewGuid().ToString("N"));
			ServerState = Path.Combine(Home, "server");
			Directory.CreateDirectory(Home);
			// The server must be listening before the program starts. It is one fixed port, which
			// is why the assembly turns off parallel tests.
			_Server = server::Wellevia.StubServer.Program.Start(ServerUrl.Port, ServerState);
		}

		/// <summary>The program's web service URL (App.config): the stub server listens there.</summary>
		public static readonly Uri ServerUrl = new Uri(XDocument.Load(ProgramRun.Exe + ".config").Descendants("add")
			.First(a => (string)a.Attribute("key") == "WebServiceUrl").Attribute("value").Value);

		protected ProgramRun Start()
		{
			return new ProgramRun(Home);
		}

		/// <summary>Starts the program for the first time and creates an account on the New Account screen: the program logs in and shows Home.</summary>
		protected ProgramRun StartWithNewAccount(string email = "ann@example.com", string password = "secret123")
		{
			var run = Start();
			// An empty home shows the New Account screen first. Later Start calls in the same test
			// log in with these credentials.
			run.WaitFor("[window] ProfileDetailsController");
			run.Do("type FirstNameTextField Ann", "type LastNameTextField Lee", "type EmailTextField " + email, "type ConfirmEmailTextField " + email,
				"type PasswordTextField " + password, "type ConfirmPasswordTextField " + password, "click SubmitButton");
			run.WaitFor("[window] HomeController");
			return run;
		}

		/// <summary>Stops the stub server: to the program, the internet is gone.</summary>
		protected void StopServer()
		{
			_Server.Close();
		}

		/// <summary>
		/// Must match WELLEVIA_DEFAULTS in ProgramRun.
		/// </summary>
		protected string DefaultsPath { get { return Path.Combine(Home, ".wellevia-defaults.xml"); } }

		public virtual void Dispose()
		{
			_Server.Close();
			try {
				// Files still held open leave the folder behind rather than failing the test.
				Directory.Delete(Home, true);
			} catch (IOException) {
			}
		}
	}
}
