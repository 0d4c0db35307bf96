using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Wellevia.Shared.Enums;
using Wellevia.Shared.Events;

namespace Wellevia.Audio
{
	/// <summary>
	/// Downloads the audio of a video with youtube-dl in the audio format and quality of the user's settings
	/// </summary>
	public class AudioDownloader : Downloader
	{
		#region Fields

		/// <summary>
		/// Matches youtube-dl progress lines such as "[download]  42.5% of 3.10MiB" and captures
		/// "42.5"; any other line raises no event.
		/// </summary>
		static readonly Regex _ProgressRegex = new Regex (@"^\[download\]\s+(\d+(?:\.\d+)?)%", RegexOptions.Compiled);

		#endregion

		#region Events

		public event EventHandler<ProgressEventArgs> ProgressChanged;
		public event EventHandler DownloadFinished;
		public event EventHandler DownloadFailed;

		#endregion

		#region Constructors

		public AudioDownloader (VideoInfo video, string savePath) : base (savePath, video.Url)
		{
			Video = video;
		}

		#endregion

		#region Properties

		public VideoInfo Video { get; private set; }

		#endregion

		#region Methods

		/// <summary>
		/// Downloads and converts the audio to SavePath; raises ProgressChanged while downloading, then DownloadFinished or DownloadFailed
		/// </summary>
		public void Execute ()
		{
			bool isDone = false;
			try
			{
				var fileType = (AudioFileTypes)AppDelegate.CurrentUserSettings.AudioFileType;
				var quality = (AudioQualityTypes)AppDelegate.CurrentUserSettings.AudioQualityType;
				/* youtube-dl has no AIFF: take WAV and convert it */
				string format = GetAudioFormat (fileType);
				string target = SavePath;
				// A leftover file from an earlier run is removed first, so it cannot pass the
				// File.Exists check below as this run's output.
				if (File.Exists (target))
				{
					File.Delete (target);
				}
				int exitCode = Run (OnLine, "-x", "--audio-format", format, "--audio-quality", GetAudioQuality (quality), "-o", target, Url);
				// A canceled run raises neither DownloadFinished nor DownloadFailed.
				if (IsCanceled)
				{
					return;
				}
				/* youtube-dl writes the template with the extension of the audio format */
				string written = Path.ChangeExtension (target, format);
				// For example, target "song.aif" with format "wav" gives "song.wav", which Convert
				// then turns into "song.aif".
				if (exitCode == 0 && File.Exists (written))
				{
					if (fileType == AudioFileTypes.aif)
					{
						string aiff = Path.ChangeExtension (target, "aif");
						isDone = Convert (written, aiff);
						written = aiff;
					}
					else
					{
						isDone = true;
					}
					// SavePath now names the file actually written, whose extension can differ
					// from the one passed in.
					SavePath = written;
				}
			}
			catch (Exception ex)
			{
				ErrorHandling.LogError (ex);
			}
			// Checked again so that a cancel during conversion, or one ending in an exception,
			// also stays silent.
			if (IsCanceled)
			{
				return;
			}
			// Every run that is not canceled raises exactly one of the two events, after any
			// exception has been logged.
			var handler = isDone ? DownloadFinished : DownloadFailed;
			if (handler != null)
			{
				handler (this, EventArgs.Empty);
			}
		}

		void OnLine (string line)
		{
			var match = _ProgressRegex.Match (line);
			var handler = ProgressChanged;
			if (match.Success && handler != null)
			{
				// Invariant culture keeps "42.5" parsing with a dot in every user locale.
				handler (this, new ProgressEventArgs (decimal.Parse (match.Groups [1].Value, CultureInfo.InvariantCulture)));
			}
		}

		/// <summary>
		/// The --audio-format value for the file type
		/// </summary>
		static string GetAudioFormat (AudioFileTypes fileType)
		{
			switch (fileType)
			{
				case AudioFileTypes.aac:
				case AudioFileTypes.m4a:
				case AudioFileTypes.wav:
				case AudioFileTypes.flac:
					return fileType.ToString ();
				case AudioFileTypes.aif:
					return "wav";
				default:
					// Every other file type falls back to mp3.
					return "mp3";
			}
		}

		/// <summary>
		/// The --audio-quality value: 0 (best) for VBR, else the bit rate
		/// </summary>
		static string GetAudioQuality (AudioQualityTypes quality)
		{
			switch (quality)
			{
				case AudioQualityTypes.ABR128:
					return "128K";
				case AudioQualityTypes.ABR192:
					return "192K";
				case AudioQualityTypes.ABR256:
					return "256K";
				case AudioQualityTypes.ABR320:
					return "320K";
				default:
					return "0";
			}
		}

		/// <summary>
		/// Converts the WAV file to AIFF with ffmpeg and deletes the WAV file
		/// </summary>
		static bool Convert (string source, string target)
		{
			var startInfo = new ProcessStartInfo ("ffmpeg", string.Format ("-y -v error -i \"{0}\" \"{1}\"", source, target)) {
				UseShellExecute = false
			};
			using (var process = Process.Start (startInfo))
			{
				process.WaitForExit ();
				// The WAV file is deleted whether or not ffmpeg succeeded.
				File.Delete (source);
				return process.ExitCode == 0 && File.Exists (target);
			}
		}

		#endregion
	}
}
