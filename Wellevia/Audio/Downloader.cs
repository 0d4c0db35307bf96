using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace Wellevia.Audio
{
	/// <summary>
	/// Runs youtube-dl (found on the PATH) for a video: its media URL, downloads and updates
	/// </summary>
	public class Downloader : IDisposable
	{
		#region Fields

		const string _ProgramName = "youtube-dl";
		readonly object _ProcessLocker = new object ();
		Process _Process;
		/// <summary>
		/// Once set, this flag is never cleared, so a canceled instance refuses every later Run.
		/// </summary>
		bool _IsCanceled;

		#endregion

		#region Constructors

		public Downloader (string savePath, string url)
		{
			SavePath = savePath;
			Url = url;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Where the downloaded file is written
		/// </summary>
		public string SavePath { get; protected set; }

		/// <summary>
		/// The watch URL of the video
		/// </summary>
		public string Url { get; protected set; }

		public bool IsCanceled
		{
			get { return _IsCanceled; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets the URL of the media of the video (youtube-dl -g), or null when it cannot be found
		/// </summary>
		public string GetUrl ()
		{
			var output = new StringBuilder ();
			if (Run (line => output.AppendLine (line), "-g", Url) != 0)
			{
				return null;
			}
			// Only the first non-blank line is returned; any further URLs are dropped.
			return output.ToString ().Split (new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select (l => l.Trim ()).FirstOrDefault (l => l.Length > 0);
		}

		/// <summary>
		/// Updates youtube-dl to its latest version (youtube-dl -U)
		/// </summary>
		public bool Update ()
		{
			return Run (null, "-U") == 0;
		}

		/// <summary>
		/// Stops the running youtube-dl
		/// </summary>
		public void Cancel ()
		{
			// Set before the lock is taken, so a Run that has not started its process yet sees the
			// flag and returns -1.
			_IsCanceled = true;
			lock (_ProcessLocker)
			{
				// Kill throws InvalidOperationException if the process exits between the HasExited
				// check and the call; that case is ignored.
				try
				{
					if (_Process != null && !_Process.HasExited)
					{
						_Process.Kill ();
					}
				}
				catch (InvalidOperationException)
				{
				}
			}
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		protected virtual void Dispose (bool disposing)
		{
			if (disposing)
			{
				// Disposing stops any youtube-dl still running.
				Cancel ();
			}
		}

		/// <summary>
		/// Runs youtube-dl with the arguments, handing each line it prints (on \r or \n) to onLine; returns its exit code
		/// </summary>
		protected int Run (Action<string> onLine, params string[] arguments)
		{
			var startInfo = new ProcessStartInfo (FindProgram (), string.Join (" ", arguments.Select (Quote))) {
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				CreateNoWindow = true
			};
			using (var process = new Process { StartInfo = startInfo })
			{
				lock (_ProcessLocker)
				{
					// The check and Start happen under Cancel's lock, so a cancel either prevents
					// the start or finds _Process and kills it.
					if (_IsCanceled)
					{
						return -1;
					}
					process.Start ();
					_Process = process;
				}
				// Stderr is drained asynchronously while stdout is read, so neither pipe can fill
				// up and block the child process.
				var errors = process.StandardError.ReadToEndAsync ();
				var line = new StringBuilder ();
				int c;
				// Output is read one character at a time because progress is redrawn with "\r" and
				// no newline; the empty piece between "\r\n" is skipped.
				while ((c = process.StandardOutput.Read ()) != -1)
				{
					if (c != '\r' && c != '\n')
					{
						line.Append ((char)c);
						continue;
					}
					if (line.Length > 0 && onLine != null)
					{
						onLine (line.ToString ());
					}
					line.Clear ();
				}
				// Hands over the last line when the output does not end with a newline.
				if (line.Length > 0 && onLine != null)
				{
					onLine (line.ToString ());
				}
				process.WaitForExit ();
				lock (_ProcessLocker)
				{
					_Process = null;
				}
				if (process.ExitCode != 0 && !string.IsNullOrEmpty (errors.Result))
				{
					ErrorHandling.LogError (new Exception (_ProgramName + " " + string.Join (" ", arguments) + ": " + errors.Result.Trim ()));
				}
				return process.ExitCode;
			}
		}

		/// <summary>
		/// The full path of youtube-dl on the PATH (or its bare name, left to the system to find)
		/// </summary>
		static string FindProgram ()
		{
			var paths = (Environment.GetEnvironmentVariable ("PATH") ?? string.Empty).Split (Path.PathSeparator);
			foreach (var dir in paths.Where (p => p.Length > 0))
			{
				var path = Path.Combine (dir, _ProgramName);
				if (File.Exists (path))
				{
					return path;
				}
			}
			// Falls back to the bare name and leaves the process start to resolve it.
			return _ProgramName;
		}

		static string Quote (string argument)
		{
			// For example, a"b becomes "a\"b" and C:\x becomes "C:\\x".
			return "\"" + (argument ?? string.Empty).Replace ("\\", "\\\\").Replace ("\"", "\\\"") + "\"";
		}

		#endregion
	}
}
