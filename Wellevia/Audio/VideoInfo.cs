using System;

namespace Wellevia.Audio
{
	/// <summary>
	/// The video a song is downloaded from: its watch URL, its title and the format code asked for
	/// </summary>
	public class VideoInfo
	{
		#region Constructors

		/// <summary>
		/// Values are stored exactly as given; nothing is checked for null or range.
		/// </summary>
		public VideoInfo (string url, string title, int formatCode)
		{
			Url = url;
			Title = title;
			FormatCode = formatCode;
		}

		#endregion

		#region Properties

		public string Url { get; private set; }

		public string Title { get; private set; }

		public int FormatCode { get; private set; }

		#endregion
	}
}
