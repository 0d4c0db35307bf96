using System;
using System.IO;
using MonoMac.Foundation;

namespace Wellevia
{
    /// <summary>
    /// The user's settings, kept in the user defaults (NSUserDefaults.StandardUserDefaults).
    /// </summary>
    public class UserSettings
    {
        #region Fields

        private readonly NSUserDefaults _Defaults;

        #endregion

        #region Constructors

        public UserSettings()
        {
            // StandardUserDefaults is shared, so every UserSettings instance reads and writes the
            // same values.
            _Defaults = NSUserDefaults.StandardUserDefaults;
        }

        #endregion

        #region Folders

        /// <summary>
        /// The library: one folder per playlist (~/Music/Wellevia).
        /// </summary>
        public string WelleviaLibraryPath
        {
            get { return GetFolder("WelleviaLibraryPath", "Music", "Wellevia"); }
            set { SetString("WelleviaLibraryPath", value); }
        }

        /// <summary>
        /// The copies of the songs synced to iTunes and the pending syncs (~/Music/Wellevia iTunes).
        /// </summary>
        public string WelleviaiTunesLibraryPath
        {
            get { return GetFolder("WelleviaiTunesLibraryPath", "Music", "Wellevia iTunes"); }
            set { SetString("WelleviaiTunesLibraryPath", value); }
        }

        /// <summary>
        /// Temporary files: downloads in progress and songs being played (~/Library/Caches/Wellevia).
        /// </summary>
        public string TempPath
        {
            get { return GetFolder("TempPath", "Library", Path.Combine("Caches", "Wellevia")); }
            set { SetString("TempPath", value); }
        }

        #endregion

        #region Account

        public bool IsFirstRunCompleted
        {
            // Missing bool, int and float keys read as false or 0. A first launch therefore sees
            // false here, and window sizes of 0 mean nothing was saved.
            get { return _Defaults.BoolForKey("IsFirstRunCompleted"); }
            set { SetBool("IsFirstRunCompleted", value); }
        }

        public bool RememberMe
        {
            get { return _Defaults.BoolForKey("RememberMe"); }
            set { SetBool("RememberMe", value); }
        }

        public string Username
        {
            // A missing key reads as empty, never null.
            get { return _Defaults.StringForKey("Username") ?? string.Empty; }
            set { SetString("Username", value); }
        }

        /// <summary>
        /// The remembered password, kept encrypted.
        /// </summary>
        public string Password
        {
            get
            {
                // A missing or empty value means nothing is remembered. A value that fails to
                // decrypt is logged and also read as empty.
                var value = _Defaults.StringForKey("Password");
                if (string.IsNullOrEmpty(value))
                    return string.Empty;
                try
                {
                    return new Wellevia.Shared.Encryption().DecryptString(value);
                }
                catch (Exception ex)
                {
                    ErrorHandling.LogError(ex);
                    return string.Empty;
                }
            }
            // Null or empty is stored as an unencrypted empty string, which matches the getter's
            // early return.
            set { SetString("Password", string.IsNullOrEmpty(value) ? string.Empty : new Wellevia.Shared.Encryption().EncryptToString(value)); }
        }

        #endregion

        #region Options

        public bool HidePreviewVideo
        {
            get { return _Defaults.BoolForKey("HidePreviewVideo"); }
            set { SetBool("HidePreviewVideo", value); }
        }

        /// <summary>
        /// The value of the AudioQualityTypes chosen in the Options menu.
        /// </summary>
        public int AudioQualityType
        {
            // Reads 0 when it has never been set.
            get { return _Defaults.IntForKey("AudioQualityType"); }
            set { SetInt("AudioQualityType", value); }
        }

        /// <summary>
        /// The value of the AudioFileTypes chosen in the Options menu.
        /// </summary>
        public int AudioFileType
        {
            get { return _Defaults.IntForKey("AudioFileType"); }
            set { SetInt("AudioFileType", value); }
        }

        public bool AutoShareFacebook
        {
            get { return _Defaults.BoolForKey("AutoShareFacebook"); }
            set { SetBool("AutoShareFacebook", value); }
        }

        public bool iTunesAutoSync
        {
            get { return _Defaults.BoolForKey("iTunesAutoSync"); }
            set { SetBool("iTunesAutoSync", value); }
        }

        public bool iTunesIsInstalled
        {
            get { return _Defaults.BoolForKey("iTunesIsInstalled"); }
            set { SetBool("iTunesIsInstalled", value); }
        }

        public bool PlaylistRepeat
        {
            get { return _Defaults.BoolForKey("PlaylistRepeat"); }
            set { SetBool("PlaylistRepeat", value); }
        }

        public bool PlaylistShuffle
        {
            get { return _Defaults.BoolForKey("PlaylistShuffle"); }
            set { SetBool("PlaylistShuffle", value); }
        }

        #endregion

        #region Window sizes

        /// <summary>
        /// Each value is stored separately; 0 means it was never saved.
        /// </summary>
        public float Height
        {
            get { return _Defaults.FloatForKey("Height"); }
            set { SetFloat("Height", value); }
        }

        public float Width
        {
            get { return _Defaults.FloatForKey("Width"); }
            set { SetFloat("Width", value); }
        }

        public float X
        {
            get { return _Defaults.FloatForKey("X"); }
            set { SetFloat("X", value); }
        }

        public float Y
        {
            get { return _Defaults.FloatForKey("Y"); }
            set { SetFloat("Y", value); }
        }

        public float PreviewWindowHeight
        {
            get { return _Defaults.FloatForKey("PreviewWindowHeight"); }
            set { SetFloat("PreviewWindowHeight", value); }
        }

        public float PreviewWindowWidth
        {
            get { return _Defaults.FloatForKey("PreviewWindowWidth"); }
            set { SetFloat("PreviewWindowWidth", value); }
        }

        public float PreviewWindowX
        {
            get { return _Defaults.FloatForKey("PreviewWindowX"); }
            set { SetFloat("PreviewWindowX", value); }
        }

        public float PreviewWindowY
        {
            get { return _Defaults.FloatForKey("PreviewWindowY"); }
            set { SetFloat("PreviewWindowY", value); }
        }

        public float MainSplitView_Frame1_Height
        {
            get { return _Defaults.FloatForKey("MainSplitView_Frame1_Height"); }
            set { SetFloat("MainSplitView_Frame1_Height", value); }
        }

        public float MainSplitView_Frame1_Width
        {
            get { return _Defaults.FloatForKey("MainSplitView_Frame1_Width"); }
            set { SetFloat("MainSplitView_Frame1_Width", value); }
        }

        public float MainSplitView_Frame2_Height
        {
            get { return _Defaults.FloatForKey("MainSplitView_Frame2_Height"); }
            set { SetFloat("MainSplitView_Frame2_Height", value); }
        }

        public float MainSplitView_Frame2_Width
        {
            get { return _Defaults.FloatForKey("MainSplitView_Frame2_Width"); }
            set { SetFloat("MainSplitView_Frame2_Width", value); }
        }

        public float MainSplitView_Frame3_Height
        {
            get { return _Defaults.FloatForKey("MainSplitView_Frame3_Height"); }
            set { SetFloat("MainSplitView_Frame3_Height", value); }
        }

        public float MainSplitView_Frame3_Width
        {
            get { return _Defaults.FloatForKey("MainSplitView_Frame3_Width"); }
            set { SetFloat("MainSplitView_Frame3_Width", value); }
        }

        public float MainSplitView_Frame4_Height
        {
            get { return _Defaults.FloatForKey("MainSplitView_Frame4_Height"); }
            set { SetFloat("MainSplitView_Frame4_Height", value); }
        }

        public float MainSplitView_Frame4_Width
        {
            get { return _Defaults.FloatForKey("MainSplitView_Frame4_Width"); }
            set { SetFloat("MainSplitView_Frame4_Width", value); }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The folder stored under the key, else the given one under the user's home; created when missing.
        /// </summary>
        private string GetFolder(string key, string parent, string name)
        {
            // An empty stored path counts as unset, so setting a folder to null or empty falls
            // back to the default.
            var path = _Defaults.StringForKey(key);
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), parent), name);
            // Reading the path creates the folder, so the getter touches the file system and
            // throws if creation fails.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            return path;
        }

        private void SetString(string key, string value)
        {
            // Null is stored as an empty string.
            _Defaults.SetString(value ?? string.Empty, key);
            // Each set is flushed at once, so the value persists even if the app ends right after.
            _Defaults.Synchronize();
        }

        private void SetBool(string key, bool value)
        {
            _Defaults.SetBool(value, key);
            _Defaults.Synchronize();
        }

        private void SetInt(string key, int value)
        {
            _Defaults.SetInt(value, key);
            _Defaults.Synchronize();
        }

        private void SetFloat(string key, float value)
        {
            _Defaults.SetFloat(value, key);
            _Defaults.Synchronize();
        }

        #endregion
    }
}
