/*
 * Runs song downloads as a queue of background workers, with only a bounded number running at
 * once. AddSongs appends one worker per song. Each add or remove on the collection calls
 * QueueItems, which starts idle workers in the free slots. When a worker finishes, its completion
 * handler removes it from the collection, which unhooks and disposes it and queues the next one.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Collections.Generic;

using System.Linq;

namespace Wellevia {
	class SongsProcessor : IDisposable {
		ObservableCollection<SongProcessor> _SongProcessors;
		int _MaxRunningTasks = 3;
		object _TaskLocker = new object();

		public SongsProcessor() {
			_SongProcessors = new ObservableCollection<SongProcessor>();
			_SongProcessors.CollectionChanged += new NotifyCollectionChangedEventHandler(SongProcessors_CollectionChanged);
			
			// Uses one fewer than the processor count, with a floor of three. For example, 8
			// processors give 7, while 2 processors give 1, which is then raised to 3.
			_MaxRunningTasks = Environment.ProcessorCount;
			
			if (_MaxRunningTasks > 1) {
				_MaxRunningTasks--;
			}
			if (_MaxRunningTasks < 3) {
				_MaxRunningTasks = 3;
			}
		}

		void SongProcessors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			try {
				if (e.Action == NotifyCollectionChangedAction.Add) {
					if (e.NewItems != null && e.NewItems.Count != 0) {
						// Each new worker is hooked to the completion handler, so a finished
						// download frees its slot.
						foreach (SongProcessor worker in e.NewItems) {
							worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SongProcessor_RunWorkerCompleted);
						}
					}

					QueueItems();
 
				} else if (e.Action == NotifyCollectionChangedAction.Remove) {
					if (e.OldItems != null && e.OldItems.Count != 0) {
						foreach (SongProcessor worker in e.OldItems) {
							// Removal unhooks and disposes the worker, and the QueueItems call
							// below then fills the slot it freed.
							worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(SongProcessor_RunWorkerCompleted);
							worker.Dispose();
						}
					}

					QueueItems();
				}
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
			}
		}

		void SongProcessor_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) {
			try {
				if (!(sender is SongProcessor)) {
					return;
				}

				SongProcessor worker = (SongProcessor)sender;

				_SongProcessors.Remove(worker);
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
			}
		}

		public void AddSongs(IEnumerable<SongViewModel> songs) {
			if (songs != null) {
				foreach (SongViewModel song in songs) {
					_SongProcessors.Add(new SongProcessor(song));
				}
			}
		}

		void QueueItems() {
			lock (_TaskLocker) {
				try {
					if (_SongProcessors == null || _SongProcessors.Count == 0) {
						return;
					}

					// Idle means not yet started and not canceled. Canceled workers count neither
					// as idle nor as working.
					var idleWorkers = _SongProcessors.Where(s => s.IsStarted == false && s.IsCanceled == false).ToList();
					if (idleWorkers.Count == 0) {
						return;
					}

					int working = _SongProcessors.Count(s => s.IsStarted == true && s.IsCanceled == false);
					if (working >= _MaxRunningTasks) {
						return;
					}

					int freeSlots = _MaxRunningTasks - working;
					// Starts up to freeSlots idle workers in collection order. For example, with a
					// maximum of 3, one worker running and 5 idle, freeSlots is 2 and the first
					// two idle workers start.
					for (int i = 0; i <= (freeSlots - 1); i++) {
						SongProcessor worker = idleWorkers.ElementAtOrDefault(i);

						if (worker != null && worker.IsStarted == false) {
							worker.IsStarted = true;
							worker.RunWorkerAsync();
						}
					}
				} catch(Exception ex) {
					ErrorHandling.LogError(ex);
				}
			}
		}

		void IDisposable.Dispose() {
			try {
				_TaskLocker = null;

				if (_SongProcessors != null) {
					_SongProcessors.CollectionChanged -= new NotifyCollectionChangedEventHandler(SongProcessors_CollectionChanged);
					_SongProcessors.ForEach(p => p.Dispose());
					_SongProcessors = null;
				}
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
			}
		}
	}
}
