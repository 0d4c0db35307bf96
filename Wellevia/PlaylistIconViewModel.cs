/*
 * View model holding a playlist image type and mapping it to an ImageHelper image name with
 * GetImage.
 */
using Wellevia.Shared.Enums;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using MonoMac.CoreAnimation;

namespace Wellevia
{
	public partial class PlaylistIconViewModel : ViewModelBase
	{
		#region Member Variables

		private PlaylistImageType _PlaylistImageType;

		#endregion

		public PlaylistIconViewModel(PlaylistImageType playlistImageType)
		{
			PlaylistImageType = playlistImageType;
		}

		public PlaylistImageType PlaylistImageType {
			get { return _PlaylistImageType; }
			set {
				_PlaylistImageType = value;
			}
		}

		public string GetImage()
		{
			// Download, Empty, iTunes, Playing and Selected each map to their own image. Any other
			// value falls back to the same image as iTunes.
			switch (PlaylistImageType) {
			case PlaylistImageType.Download:
				return ImageHelper.Playlist_Download;

			case PlaylistImageType.Empty:
				return ImageHelper.Playlist_Empty;
			case PlaylistImageType.iTunes:
				return ImageHelper.Playlist_Apple;
			case PlaylistImageType.Playing:
				return ImageHelper.Playlist_Music;
			case PlaylistImageType.Selected:
				return ImageHelper.Playlist_List;
			default:
				return ImageHelper.Playlist_Apple;
			}
		}
	}
}
