using System;
using System.Collections.Generic;

namespace Wellevia
{
	public partial class DownloadEventArgs : SongsEventArgs
	{
		/// <summary>
		/// Passes songs unchanged to SongsEventArgs.
		/// </summary>
		public DownloadEventArgs (IEnumerable<SongViewModel> songs) : base (songs)
		{
		}
	}
}
