using System;
using System.ComponentModel;
using MonoMac.Foundation;

namespace Wellevia {
	class SongProcessor : BackgroundWorker {
		SongViewModel _SongViewModel;

		/// <summary>
		/// The song is marked as downloading and the event is raised here, before RunWorkerAsync,
		/// so listeners see that state even if the work has not started.
		/// </summary>
		public SongProcessor(SongViewModel song) {
			WorkerSupportsCancellation = true; //Needed for cancel to work.
			Song = song;

			Song.IsDownloading = true;
			Song.RaiseDownloading();

			Song.DownloadCanceled += new EventHandler<SongEventArgs>(Song_DownloadCanceled);
		}

		public SongViewModel Song {
			get { return _SongViewModel; }
			private set { _SongViewModel = value; }
		}

		public bool IsStarted { get; set; }
		public bool IsCanceled { get; set; }

		/// <summary>
		/// CancelAsync only sets CancellationPending. The song's own cancel call comes first
		/// because it is the step that acts on the download.
		/// </summary>
		void Song_DownloadCanceled(object sender, SongEventArgs e) {
			IsCanceled = true;
			
			Song.SongProcessorCancelDownload();

			/*	If canceling background processing is not supported (CancellationPending always false):
			*	1. wait for your operation to complete, or
			*	2. exit the current application domain.
			*/

			CancelAsync();
		}

		protected override void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e) {
			base.OnRunWorkerCompleted(e);

			// This delay runs after the RunWorkerCompleted handlers, so they fire five seconds
			// before the song's completion event.
			System.Threading.Thread.Sleep(5 * 1000);
			Song.RaiseDownloadCompleted();
		}

		protected override void OnDoWork(DoWorkEventArgs e) {
			// A pool is needed because this runs on a worker thread that has no Cocoa autorelease
			// pool of its own.
			using (var pool = new NSAutoreleasePool()) {
				try {
					base.OnDoWork(e);

					Song.Download();
				} catch (Exception ex) {
					// Exceptions are logged and swallowed, so RunWorkerCompleted never receives
					// them in e.Error.
					ErrorHandling.LogError(ex);
				}
			}
		}
	}
}
