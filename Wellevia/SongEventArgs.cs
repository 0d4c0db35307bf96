using System;

namespace Wellevia
{
	public partial class SongEventArgs : EventArgs
	{
		#region Private Variables
		SongViewModel _Song;
		#endregion
		/// <summary>
		/// Carries the song an event is about, for handlers that get a null sender.
		/// </summary>
		public SongEventArgs (SongViewModel song)
		{
			Song = song;
		}
		#region Public Variables
		public SongViewModel Song
		{
			get
			{
				return _Song;
			}
			set
			{
				_Song = value;
			}
		}
		#endregion
	}
}
