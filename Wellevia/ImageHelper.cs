/*
 * Supplies full paths to the application's image files. Each getter joins Util.DirectoryImages
 * with a fixed file name.
 */
namespace Wellevia {
	public static class ImageHelper {
		/// <summary>
		/// Each getter rebuilds its path on every read by plain concatenation and adds no
		/// separator, so Util.DirectoryImages must end with one. No getter checks that the file
		/// exists.
		/// </summary>
		public static string FolderBlack_72x72 {
			get {
				return Util.DirectoryImages + "FolderBlack_72x72.png";
			}
		}

		public static string FolderBlack_Open_72x72 {
			get {
				return Util.DirectoryImages + "FolderBlack_Open_72x72.png";
			}
		}

		/// <summary>
		/// Playlist_Music and the other Playlist_ entries each name a separate file; the _White
		/// variants are distinct files, not recoloured at run time.
		/// </summary>
		public static string Playlist_Music {
			get {
				return Util.DirectoryImages + "Playlist_Music.png";
			}
		}

		public static string Add {
			get {
				return Util.DirectoryImages + "Add.png";
			}
		}

		/// <summary>
		/// The size suffix is part of the file name. Each size is its own file, and only the sizes
		/// listed here have getters.
		/// </summary>
		public static string iTunes_Sync_16x16 {
			get {
				return Util.DirectoryImages + "iTunes_Sync_16x16.png";
			}
		}

		public static string iTunes_Sync_24x24 {
			get {
				return Util.DirectoryImages + "iTunes_Sync_24x24.png";
			}
		}

		public static string iTunes_Sync_Gold_16x16 {
			get {
				return Util.DirectoryImages + "iTunes_Sync_Gold_16x16.png";
			}
		}

		public static string iTunes_Sync_Gold_24x24 {
			get {
				return Util.DirectoryImages + "iTunes_Sync_Gold_24x24.png";
			}
		}

		public static string Next_16x16 {
			get {
				return Util.DirectoryImages + "Next_16x16.png";
			}
		}

		/// <summary>
		/// NoCover points to a .jpg, unlike most entries, so code must use the full returned path
		/// rather than assume a .png extension.
		/// </summary>
		public static string NoCover {
			get {
				return Util.DirectoryImages + "NoCover.jpg";
			}
		}

		public static string Pause {
			get {
				return Util.DirectoryImages + "Pause.png";
			}
		}

		public static string Play {
			get {
				return Util.DirectoryImages + "Play.png";
			}
		}

		public static string Play_16x16 {
			get {
				return Util.DirectoryImages + "Play_16x16.png";
			}
		}

		public static string Play_Blue_16x16 {
			get {
				return Util.DirectoryImages + "Play_Blue_16x16.png";
			}
		}

		public static string Playlist_Apple_White {
			get {
				return Util.DirectoryImages + "Playlist_Apple_White.png";
			}
		}

		public static string Previous_16x16 {
			get {
				return Util.DirectoryImages + "Previous_16x16.png";
			}
		}

		public static string Repeat {
			get {
				return Util.DirectoryImages + "Repeat.png";
			}
		}

		public static string Shuffle {
			get {
				return Util.DirectoryImages + "Shuffle.png";
			}
		}

		/// <summary>
		/// PlaybackPrefs returns an .icns file rather than a bitmap, so loading it needs an image
		/// API that reads that format.
		/// </summary>
		public static string PlaybackPrefs {
			get {
				return Util.DirectoryImages + "PlaybackPrefs.icns";
			}
		}

		public static string ApplicationIcon {
			get {
				return Util.DirectoryImages + "ApplicationIcon.png";
			}
		}

		public static string Cancel_72x72 {
			get {
				return Util.DirectoryImages + "Cancel_72x72.png";
			}
		}

		public static string Edit_24x24 {
			get {
				return Util.DirectoryImages + "Edit_24x24.png";
			}
		}

		public static string FreeTrial {
			get {
				return Util.DirectoryImages + "FreeTrial.png";
			}
		}

		public static string MagnifyingGlass_32x32 {
			get {
				return Util.DirectoryImages + "MagnifyingGlass_32x32.png";
			}
		}

		public static string MusicNote_16x16 {
			get {
				return Util.DirectoryImages + "MusicNote_16x16.png";
			}
		}

		public static string Mute {
			get {
				return Util.DirectoryImages + "Mute.png";
			}
		}

		public static string Pause_Green_16x16 {
			get {
				return Util.DirectoryImages + "Pause_Green_16x16.png";
			}
		}

		public static string Playlist_Apple {
			get {
				return Util.DirectoryImages + "Playlist_Apple.png";
			}
		}

		public static string Playlist_Download {
			get {
				return Util.DirectoryImages + "Playlist_Download.png";
			}
		}

		public static string Playlist_Download_White {
			get {
				return Util.DirectoryImages + "Playlist_Download_White.png";
			}
		}

		public static string Playlist_Empty {
			get {
				return Util.DirectoryImages + "Playlist_Empty.png";
			}
		}

		public static string Playlist_List {
			get {
				return Util.DirectoryImages + "Playlist_List.png";
			}
		}

		public static string Playlist_Music_White {
			get {
				return Util.DirectoryImages + "Playlist_Music_White.png";
			}
		}

		/// <summary>
		/// The property name differs from the file name, which is a GIF with its own spelling.
		/// Renaming the file means changing this string, not the property.
		/// </summary>
		public static string RapidSSL {
			get {
				return Util.DirectoryImages + "RapidSSL_SEAL-90x50.gif";
			}
		}

		public static string Rocket_64x64 {
			get {
				return Util.DirectoryImages + "Rocket_64x64.png";
			}
		}

		public static string ShiftBasicHeader {
			get {
				return Util.DirectoryImages + "ShiftBasicHeader.png";
			}
		}

		/// <summary>
		/// ShiftPro, ShiftProFeatures, ShiftProLookLoadListen and SignupLookLoadListen are .jpg
		/// files, while the header images beside them are .png.
		/// </summary>
		public static string ShiftPro {
			get {
				return Util.DirectoryImages + "ShiftPro.jpg";
			}
		}

		public static string ShiftProFeatures {
			get {
				return Util.DirectoryImages + "ShiftProFeatures.jpg";
			}
		}

		public static string ShiftProHeader {
			get {
				return Util.DirectoryImages + "ShiftProHeader.png";
			}
		}

		public static string ShiftProLookLoadListen {
			get {
				return Util.DirectoryImages + "ShiftProLookLoadListen.jpg";
			}
		}

		public static string SignupLookLoadListen {
			get {
				return Util.DirectoryImages + "SignupLookLoadListen.jpg";
			}
		}

		public static string WelleviaLogo {
			get {
				return Util.DirectoryImages + "WelleviaLogo.png";
			}
		}

		public static string Unmute {
			get {
				return Util.DirectoryImages + "Unmute.png";
			}
		}

		public static string Warning_32x32 {
			get {
				return Util.DirectoryImages + "Warning_32x32.png";
			}
		}

		public static string Wifi_Red_24x24 {
			get {
				return Util.DirectoryImages + "Wifi_Red_24x24.png";
			}
		}

		public static string iTunes_Sync_Rainbow_24x24 {
			get {
				return Util.DirectoryImages + "iTunes_Sync_Rainbow_24x24.png";
			}
		}

		/// <summary>
		/// Each Main...Circle button has a _Black and a _White file. Whichever variant a caller
		/// loads must exist in the images directory.
		/// </summary>
		public static string MainNextCircle_Black {
			get {
				return Util.DirectoryImages + "MainNextCircle_Black.png";
			}
		}

		public static string MainNextCircle_White {
			get {
				return Util.DirectoryImages + "MainNextCircle_White.png";
			}
		}

		public static string MainPreviousCircle_Black {
			get {
				return Util.DirectoryImages + "MainPreviousCircle_Black.png";
			}
		}

		public static string MainPreviousCircle_White {
			get {
				return Util.DirectoryImages + "MainPreviousCircle_White.png";
			}
		}

		public static string MainPlayCircle_Black {
			get {
				return Util.DirectoryImages + "MainPlayCircle_Black.png";
			}
		}

		public static string MainPlayCircle_White {
			get {
				return Util.DirectoryImages + "MainPlayCircle_White.png";
			}
		}

		public static string MainPauseCircle_Black {
			get {
				return Util.DirectoryImages + "MainPauseCircle_Black.png";
			}
		}

		public static string MainPauseCircle_White {
			get {
				return Util.DirectoryImages + "MainPauseCircle_White.png";
			}
		}

		/// <summary>
		/// The Facebook_ entries name separate files for each state and size; the getter chooses no
		/// state by itself.
		/// </summary>
		public static string Facebook_16x16 {
			get {
				return Util.DirectoryImages + "Facebook_16x16.png";
			}
		}

		public static string Facebook_24x24 {
			get {
				return Util.DirectoryImages + "Facebook_24x24.png";
			}
		}

		public static string Facebook_Shared_24x24 {
			get {
				return Util.DirectoryImages + "Facebook_Shared_24x24.png";
			}
		}

		public static string Facebook_Shared_16x16 {
			get {
				return Util.DirectoryImages + "Facebook_Shared_16x16.png";
			}
		}

		public static string Facebook_Syncing_16x16 {
			get {
				return Util.DirectoryImages + "Facebook_Syncing_16x16.png";
			}
		}

		public static string iTunes_Sync_Green_16x16 {
			get {
				return Util.DirectoryImages + "iTunes_Sync_Green_16x16.png";
			}
		}

		public static string Edit_16x16 {
			get {
				return Util.DirectoryImages + "Edit_16x16.png";
			}
		}

		public static string AudioFile_32x32 {
			get {
				return Util.DirectoryImages + "AudioFile_32x32.png";
			}
		}

		public static string AudioFile_64x64 {
			get {
				return Util.DirectoryImages + "AudioFile_64x64.png";
			}
		}

		public static string Close_Black_16x16 {
			get {
				return Util.DirectoryImages + "Close_Black_16x16.png";
			}
		}

		public static string UnlimitedShiftPro {
			get {
				return Util.DirectoryImages + "UnlimitedShiftPro.png";
			}
		}

		public static string Up_32x32 {
			get {
				return Util.DirectoryImages + "Up_32x32.png";
			}
		}

		/// <summary>
		/// Up_32x32 and Down_32x32 are the last two paths; adding an image means adding another
		/// getter of the same shape.
		/// </summary>
		public static string Down_32x32 {
			get {
				return Util.DirectoryImages + "Down_32x32.png";
			}
		}
	}
}
