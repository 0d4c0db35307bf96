/*
 * Wraps a SongViewModel for an import list. The constructor builds the destination path from the
 * target directory plus the song's file name, and sets IsDuplicate once if a file already exists
 * there. Import copies the song file to a path made from that destination and then points the song
 * at the copy.
 */
using System;
using System.IO;

using MonoMac.Foundation;

using Wellevia.Shared.Enums;

namespace Wellevia
{
	public class ImportSongViewModel : ViewModelBase
	{
		private SongViewModel _song;
		private string _importPath;
		private bool _isDuplicate;

		public ImportSongViewModel(SongViewModel song, string directoryPath)
		{
			if (song == null) {
				Throw.ArgumentNullException(() => song);
			}

			if (string.IsNullOrEmpty(directoryPath)) {
				Throw.ArgumentNullException(() => directoryPath);
			}

			Song = song;
			var originalFileName = Path.GetFileName(song.OriginalPath);
			ImportPath = Path.Combine(directoryPath, originalFileName);
			IsDuplicate = File.Exists(ImportPath);

		}

		public SongViewModel Song {
			get { return _song; }
			private set { _song = value; }
		}

		[Export]
		public string Title {
			get { return Song.Title; }
		}

		[Export]
		public string DurationString {
			get { return Song.DurationString; }
		}

		public string ImportPath {
			get { return _importPath; }
			set { _importPath = value; }
		}

		[Export]
		public bool IsDuplicate {
			get { return _isDuplicate; }
			set { _isDuplicate = value; }
		}

		public void Import()
		{
			ImportPath = IOHelpers.CreateUniqueFileNamePath(ImportPath);
			// With overwrite set to false, File.Copy throws if the destination already exists.
			File.Copy(Song.OriginalPath, ImportPath, overwrite: false);
			Song.OriginalPath = ImportPath;
		}
	}
}
