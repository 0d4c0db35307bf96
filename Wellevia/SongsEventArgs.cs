using System;
using System.Collections.Generic;

namespace Wellevia
{
	public partial class SongsEventArgs : EventArgs
	{
		#region Private Variables
		IEnumerable<SongViewModel> _Songs;
		#endregion
		/// <summary>
		/// Stores the given reference as is: the sequence is not copied, and null is accepted.
		/// </summary>
		public SongsEventArgs (IEnumerable<SongViewModel> songs)
		{
			Songs = songs;
		}
		#region Public Variables
		public IEnumerable<SongViewModel> Songs
		{
			get
			{
				return _Songs;
			}
			set
			{
				_Songs = value;
			}
		}
		#endregion
	}
}
