/*
 * Acts as the application delegate for the Mac app. It holds the shared user, settings and main
 * window controller as static state, wires up the main menu and routes menu commands. The
 * constructor subscribes to mediator messages that enable, disable or check menu items as the rest
 * of the app posts them. FinishedLaunching must run before most members are useful: it creates the
 * settings object and the main window controller, binds the top-level menus to that controller,
 * checks menu items to match stored options, and sizes and shows the window. Menu actions forward
 * to the controller's home view or update settings, and WillTerminate saves window geometry and
 * cleans up temp files.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Wellevia.Shared.Enums;
using Wellevia.Audio;
using Wellevia.WelleviaWeb;

namespace Wellevia
{
    [Register("AppDelegate")]
    public partial class AppDelegate : NSApplicationDelegate
    {
        #region Properties

        /// <summary>
        /// Created in FinishedLaunching and read by every controller-facing menu action below, each
        /// of which returns early while it or its ControllerHome is null.
        /// </summary>
        public static MainWindowController MainWindowController;

        /// <summary>
        /// Assigned a new settings object at launch. The option handlers, the sync path property
        /// and WillTerminate all read and write this one shared instance, and the option handlers
        /// return early while it is null.
        /// </summary>
        public static UserSettings CurrentUserSettings { get; set; }

        /// <summary>
        /// Not assigned anywhere in this class, so it stays null until other code sets it. The
        /// paid, trial and error-code properties below each treat null as a defined case rather
        /// than throwing.
        /// </summary>
        public static ClientUser CurrentUser { get; set; }

        /// <summary>
        /// Reads false when there is no user. The setter is silently ignored in that case, so a
        /// write made before a user is loaded is lost.
        /// </summary>
        public static bool IsCurrentUserPaid
        {
            get
            {
                return CurrentUser != null && CurrentUser.IsPaid;
            }
            set
            {
                if (CurrentUser == null)
                    return;
                CurrentUser.IsPaid = value;
            }
        }

        /// <summary>
        /// With no user this reports expired, so trial gating stays closed until a user is loaded.
        /// A paid user is never reported expired, whatever the trial flag says: IsPaid true gives
        /// false, while IsPaid false with an expired trial gives true.
        /// </summary>
        public static bool IsTrialExpired
        {
            get
            {
                if (CurrentUser == null)
                    return true;
                return !CurrentUser.IsPaid && CurrentUser.IsTrialExpired;
            }
        }

        /// <summary>
        /// With no user a fixed error code is returned instead of throwing, so callers always get a
        /// value; otherwise the user's own code is passed through.
        /// </summary>
        public static WelleviaWeb.ErrorCodes ErrorCode
        {
            get
            {
                if (CurrentUser == null)
                    return WelleviaWeb.ErrorCodes.SingleActiveTrialPerMachine;
                return CurrentUser.ErrorCode;
            }
        }

        /// <summary>
        /// Joins a fixed file name onto the library path held in the shared settings, so reading it
        /// before FinishedLaunching assigns CurrentUserSettings throws a null reference exception.
        /// </summary>
        public static string WelleviaiTunesSyncXmlPath
        {
            get
            {
                return Path.Combine(CurrentUserSettings.WelleviaiTunesLibraryPath, "iTunesSync.xml");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Each handler casts the boxed mediator payload to the type its menu item needs, either
        /// bool or NSCellStateValue, so a sender posting any other type causes an invalid cast when
        /// the message is handled. The handlers touch outlet properties, which are only usable once
        /// the menu has been loaded.
        /// </summary>
        public AppDelegate()
        {
            Mediator.Instance.Register(o =>
            {
                // Selecting songs in search results enables building a new playlist from that
                // selection.
                FileNewPlaylistFromSelectionMenuItem.Enabled = (bool)o;
            }, MediatorMessageTypes.SearchSongsSelected);

            Mediator.Instance.Register(o =>
            {
                // One flag turns the whole group of playlist-dependent File menu items on or off
                // together.
                PlaylistSelected((bool)o);
            }, MediatorMessageTypes.PlaylistSelected);

            Mediator.Instance.Register(o =>
            {
                // Repeat, shuffle and autosync changes made elsewhere are mirrored onto the
                // matching menu check marks, so the menus show the same state as the on-screen
                // controls.
                PlaylistRepeatToggled((NSCellStateValue)o);
            }, MediatorMessageTypes.PlaylistRepeatToggled);

            Mediator.Instance.Register(o =>
            {
                PlaylistShuffleToggled((NSCellStateValue)o);
            }, MediatorMessageTypes.PlaylistShuffleToggled);

            Mediator.Instance.Register(o =>
            {
                PlaylistAutosyncToggled((NSCellStateValue)o);
            }, MediatorMessageTypes.PlaylistAutosyncToggled);

            Mediator.Instance.Register(o =>
            {
                // Exporting songs is only offered while songs in a playlist are selected.
                FileExportSongsMenuItem.Enabled = (bool)o;
            }, MediatorMessageTypes.PlaylistSongsSelected);

            Mediator.Instance.Register(o =>
            {
                // The next and previous menu items follow the enabled state of the player's own
                // buttons.
                ControlsNextSongMenuItem.Enabled = (bool)o;
            }, MediatorMessageTypes.NextSongButtonEnabled);

            Mediator.Instance.Register(o =>
            {
                ControlsPreviousSongMenuItem.Enabled = (bool)o;
            }, MediatorMessageTypes.PreviousSongButtonEnabled);

            Mediator.Instance.Register(o =>
            {
                // The payload is ignored; UpgradeComplete rereads paid status from the current
                // user.
                UpgradeComplete();
            }, MediatorMessageTypes.UpgradeComplete);
        }

        #endregion

        #region Private Methods

        #region Event Handlers

        /// <summary>
        /// Swaps menu items by paid status. For a paid user, the upgrade item and its separator are
        /// hidden and the deauthorize and payment items are shown. The reverse applies to an unpaid
        /// user or when no user is set, because IsCurrentUserPaid is then false.
        /// </summary>
        private void UpgradeComplete()
        {
            FileShiftToProMenuItem.Hidden = IsCurrentUserPaid;
            FileShiftToProSeparatorMenuItem.Hidden = IsCurrentUserPaid;
            OptionsDeauthorizeMenuItem.Hidden = !IsCurrentUserPaid;
            OptionsDeauthorizeSeparatorMenuItem.Hidden = !IsCurrentUserPaid;
            MyAccountUpdatePaymentDetailsMenuItem.Hidden = !IsCurrentUserPaid;
        }

        /// <summary>
        /// All five items share one flag, so this path never enables them independently of each
        /// other.
        /// </summary>
        private void PlaylistSelected(bool enabled)
        {
            FileImportFileMenuItem.Enabled = enabled;
            FileImportFolderMenuItem.Enabled = enabled;
            FileExportPlaylistMenuItem.Enabled = enabled;
            FilePrintMenuItem.Enabled = enabled;
            FileDeletePlaylistMenuItem.Enabled = enabled;
        }

        /// <summary>
        /// These three setters only change the check mark. In AppKit, setting State does not fire
        /// the item's action, so mirroring a toggle here does not send it back to the controller.
        /// </summary>
        private void PlaylistRepeatToggled(NSCellStateValue state)
        {
            ControlsRepeatMenuItem.State = state;
        }

        private void PlaylistShuffleToggled(NSCellStateValue state)
        {
            ControlsShuffleMenuItem.State = state;
        }

        private void PlaylistAutosyncToggled(NSCellStateValue state)
        {
            OptionsAutosyncMenuItem.State = state;
        }

        #endregion

        #region App Delegate Methods

        /// <summary>
        /// The order matters: settings and the main window controller must exist before the
        /// bindings and menu states below use them, and the window is sized and shown last.
        /// </summary>
        public override void FinishedLaunching(NSObject notification)
        {
            //Register defaults
            using (var dict = NSDictionary.FromObjectsAndKeys(new object[] { true }, new object[] { "AutoShareFacebook" }))
                NSUserDefaults.StandardUserDefaults.RegisterDefaults(dict);

            // Creating the settings object here is what makes the option handlers, WillTerminate
            // and the sync path usable. RegisterDefaults runs first, so the auto-share key reads
            // true until a value has been stored for it.
            CurrentUserSettings = new UserSettings();

            // Built before the bindings below, which need it as their observed object.
            MainWindowController = new MainWindowController();

            //Bindings
            FileMenuItem.Bind("enabled", MainWindowController, "IsEnabled", null);
            // Like the File menu above, these top-level items are bound to the controller's
            // IsEnabled key. They all enable and disable together whenever that property changes
            // in a way key-value observing can see.
            ControlsMenuItem.Bind("enabled", MainWindowController, "IsEnabled", null);
            OptionsMenuItem.Bind("enabled", MainWindowController, "IsEnabled", null);
            MyAccountMenuItem.Bind("enabled", MainWindowController, "IsEnabled", null);
            HelpSupportMenuItem.Bind("enabled", MainWindowController, "IsEnabled", null);

            // The stored flag means hide, so the check mark is its inverse: HidePreviewVideo true
            // leaves the item unchecked.
            OptionsShowPreviewMenuItem.State = CurrentUserSettings.HidePreviewVideo ? NSCellStateValue.Off : NSCellStateValue.On;

            //AudioQualityType toggles
            switch ((AudioQualityTypes)CurrentUserSettings.AudioQualityType)
            {
                // Settings store the quality as an int, and casting it to the enum picks which
                // item starts checked. Any value that matches none of the listed members falls to
                // default and checks the best-quality item, just as VBR does.
                case AudioQualityTypes.ABR128:
                    OptionsAudioOptions128MenuItem.State = NSCellStateValue.On;
                    break;
                case AudioQualityTypes.ABR192:
                    OptionsAudioOptions192MenuItem.State = NSCellStateValue.On;
                    break;
                case AudioQualityTypes.ABR256:
                    OptionsAudioOptions256MenuItem.State = NSCellStateValue.On;
                    break;
                case AudioQualityTypes.ABR320:
                    OptionsAudioOptions320MenuItem.State = NSCellStateValue.On;
                    break;
                case AudioQualityTypes.VBR:
                    OptionsAudioOptionsBestMenuItem.State = NSCellStateValue.On;
                    break;
                default:
                    OptionsAudioOptionsBestMenuItem.State = NSCellStateValue.On;
                    break;
            }

            //AudioFormat of Selection
            switch ((AudioFileTypes)CurrentUserSettings.AudioFileType)
            {
                // The file format follows the same pattern: an unrecognised stored value checks
                // the MP3 item, the same one the mp3 case checks.
                case AudioFileTypes.aac:
                    OptionsAudioFormatAACMenuItem.State = NSCellStateValue.On;
                    break;
                case AudioFileTypes.aif:
                    OptionsAudioFormatAIFFMenuItem.State = NSCellStateValue.On;
                    break;
                case AudioFileTypes.m4a:
                    OptionsAudioFormatM4AMenuItem.State = NSCellStateValue.On;
                    break;
                case AudioFileTypes.mp3:
                    OptionsAudioFormatMP3MenuItem.State = NSCellStateValue.On;
                    break;
                case AudioFileTypes.wav:
                    OptionsAudioFormatWAVMenuItem.State = NSCellStateValue.On;
                    break;
                default:
                    OptionsAudioFormatMP3MenuItem.State = NSCellStateValue.On;
                    break;
            }

            //Set size of window
            var windowRect = new RectangleF();
            //first launch?
            if (CurrentUserSettings.Height <= 0)
            {
                //Keep it at a default size
                var screenSelected = NSScreen.MainScreen;
                // A stored height of zero or less marks a first launch. The window then takes the
                // main screen's visible frame shrunk by 150 points each way, centred horizontally
                // and raised 75 points. For a 1440 by 900 visible frame this gives 1290 by 750 at
                // x 75, y 150. The offsets come from the size difference alone, so the visible
                // frame's own origin does not shift them.
                windowRect = new RectangleF(screenSelected.VisibleFrame.X, screenSelected.VisibleFrame.Y,
                    screenSelected.VisibleFrame.Width, screenSelected.VisibleFrame.Height);
                var rectWidth = windowRect.Width - 150;
                var rectHeight = windowRect.Height - 150;
                var rectX = (windowRect.Width - rectWidth) / 2;
                var rectY = ((windowRect.Height - rectHeight) / 2) + 75;
                windowRect = new RectangleF(rectX, rectY, rectWidth, rectHeight);

            }
            else
            {
                // Later launches restore the exact frame that WillTerminate saved.
                windowRect = new RectangleF(CurrentUserSettings.X, CurrentUserSettings.Y, CurrentUserSettings.Width, CurrentUserSettings.Height);
            }
            //set size of window
            MainWindowController.Window.SetFrame(windowRect, true, true);

            //set focus on window to prevent window from cutting off bottom of trial expired message
            MainWindowController.Window.MakeKeyAndOrderFront(this);
        }

        /// <summary>
        /// Copies the window frame into the shared settings before the home controller's save call,
        /// so that call runs with current geometry. Every step sits in one try block, so an
        /// exception at any step skips the later ones, including temp-file cleanup, and is only
        /// logged.
        /// </summary>
        public override void WillTerminate(NSNotification notification)
        {
            try
            {
                //save the view size
                CurrentUserSettings.Height = MainWindowController.Window.Frame.Height;
                CurrentUserSettings.Width = MainWindowController.Window.Frame.Width;
                CurrentUserSettings.X = MainWindowController.Window.Frame.X;
                CurrentUserSettings.Y = MainWindowController.Window.Frame.Y;

                //save playlist prefs and shutdown the threads
                if (MainWindowController.ControllerHome != null)
                {
                    // ControllerHome may not exist if the app quits before it was created; the
                    // temp-file cleanup still runs in that case.
                    MainWindowController.ControllerHome.SaveUserSettings();
                }

                //delete temp audio player files
                IOHelpers.CleanUpTempFiles(CurrentUserSettings.TempPath);
            }
            catch (Exception exc)
            {
                // Exceptions during shutdown are logged and swallowed, so termination still goes
                // ahead.
                ErrorHandling.LogError(exc);
            }
        }

        /// <summary>
        /// Closing the main window therefore quits the app, which in turn runs WillTerminate.
        /// </summary>
        public override bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender)
        {
            return true;
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Shows the message as a critical alert only when the lowercased machine name equals one
        /// fixed value. On every other machine the call does nothing, so callers cannot rely on the
        /// user seeing the message.
        /// </summary>
        public static void ShowUnhandledError(string message)
        {
            if (Environment.MachineName.ToLower() == "dev-imac.example")
            {
                RadAlertConfirm(message, RadWindowTypes.Alert, NSAlertStyle.Critical);
            }
        }

        /// <summary>
        /// Runs a modal alert and blocks until a button is pressed. Confirm adds YES then NO; any
        /// other type adds a single OK. AppKit numbers the returned buttons from 1000 in the order
        /// they were added. True therefore means the first button, YES or OK, while NO returns 1001
        /// and gives false. Null is never returned despite the nullable type.
        /// </summary>
        public static bool? RadAlertConfirm(string content, RadWindowTypes windowType = RadWindowTypes.Alert, NSAlertStyle alertStyle = NSAlertStyle.Informational)
        {
            var alert = new NSAlert()
            {
                MessageText = content,
                AlertStyle = alertStyle
            };

            if (windowType == RadWindowTypes.Confirm)
            {
                alert.AddButton("YES");
                alert.AddButton("NO");
            }
            else
            {
                alert.AddButton("OK");
            }

            var result = alert.RunModal();
            return result == 1000;

        }

        #endregion

        #region Menu Actions

        #region File menu
        
        /// <summary>
        /// Every controller-facing action below follows this shape. It returns silently if the main
        /// window controller or its home view does not exist yet, forwards the command, and logs
        /// any exception rather than letting it escape into the event loop.
        /// </summary>
        [Action("FileNewPlaylistMenuItem_Action:")]
        void FileNewPlaylistMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (MainWindowController == null || MainWindowController.ControllerHome == null)
                    return;
                // Passing false here, where the from-selection action passes true, is the only
                // difference between the two commands.
                MainWindowController.ControllerHome.CreatePlaylist(false, true);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("FileNewPlaylistFromSelectionMenuItem_Action:")]
        void FileNewPlaylistFromSelectionMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (MainWindowController == null || MainWindowController.ControllerHome == null)
                    return;
                MainWindowController.ControllerHome.CreatePlaylist(true, true);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("FileImportFileMenuItem_Action:")]
        void FileImportFileMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (MainWindowController == null || MainWindowController.ControllerHome == null)
                    return;
                MainWindowController.ControllerHome.ImportFiles();
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("FileImportFolderMenuItem_Action:")]
        void FileImportFolderMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (MainWindowController == null || MainWindowController.ControllerHome == null)
                    return;
                MainWindowController.ControllerHome.ImportFolder();
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("FileExportPlaylistMenuItem_Action:")]
        void FileExportPlaylistMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (MainWindowController == null || MainWindowController.ControllerHome == null)
                    return;
                MainWindowController.ControllerHome.Export(null, null);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("FileExportSongsMenuItem_Action:")]
        void FileExportSongsMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (MainWindowController == null || MainWindowController.ControllerHome == null)
                    return;
                // Reuses the controller's click handler with a null sender and empty event args,
                // so the menu item and the on-screen control run the same code.
                MainWindowController.ControllerHome.MenuItemExportSelected_Click(null, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }
        
        [Action("FileDisplayDuplicatesMenuItem_Action:")]
        void FileDisplayDuplicatesMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (MainWindowController == null || MainWindowController.ControllerHome == null)
                    return;
                MainWindowController.ControllerHome.DisplayDuplicates();
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("FilePrintMenuItem_Action:")]
        void FilePrintMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (MainWindowController == null || MainWindowController.ControllerHome == null)
                    return;
                MainWindowController.ControllerHome.Print();
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("FileDeletePlaylistMenuItem_Action:")]
        void FileDeletePlaylistMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (MainWindowController == null || MainWindowController.ControllerHome == null)
                    return;
                MainWindowController.ControllerHome.DeleteSelectedPlaylist();
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        #endregion

        #region Controls Menu

        [Action("ControlsNextSongMenuItem_Action:")]
        void ControlsNextSongMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (MainWindowController == null || MainWindowController.ControllerHome == null)
                    return;
                // Same reuse as export: the button's handler is invoked with a null sender, so
                // keyboard and menu use behave like a button press.
                MainWindowController.ControllerHome.NextSongButton_Activated(null, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("ControlsPreviousSongMenuItem_Action:")]
        void ControlsPreviousSongMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (MainWindowController == null || MainWindowController.ControllerHome == null)
                    return;
                MainWindowController.ControllerHome.PreviousSongButton_Activated(null, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("ControlsIncreaseVolumeMenuItem_Action:")]
        void ControlsIncreaseVolumeMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (MainWindowController == null || MainWindowController.ControllerHome == null)
                    return;
                // Each use moves the volume by 10, and the decrease action passes -10. Any
                // clamping to a range is left to AdjustVolume.
                MainWindowController.ControllerHome.AdjustVolume(10.00);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("ControlsDecreaseVolumeMenuItem_Action:")]
        void ControlsDecreaseVolumeMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (MainWindowController == null || MainWindowController.ControllerHome == null)
                    return;
                MainWindowController.ControllerHome.AdjustVolume(-10.00);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("ControlsShuffleMenuItem_Action:")]
        void ControlsShuffleMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (MainWindowController == null || MainWindowController.ControllerHome == null)
                    return;
                // The check mark is not set here. It changes only through the shuffle mediator
                // message handled in the constructor.
                MainWindowController.ControllerHome.PlaylistShuffleToggle();
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("ControlsRepeatMenuItem_Action:")]
        void ControlsRepeatMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (MainWindowController == null || MainWindowController.ControllerHome == null)
                    return;
                // As with shuffle, the repeat check mark is updated only by the mediator message,
                // not by this action.
                MainWindowController.ControllerHome.PlaylistRepeatToggle();
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        #endregion

        #region Options Menu

        [Action("OptionsAutosyncMenuItem_Action:")]
        void OptionsAutosyncMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (MainWindowController == null || MainWindowController.ControllerHome == null)
                    return;
                // The autosync check mark likewise changes only through its mediator message.
                MainWindowController.ControllerHome.PlaylistAutosyncToggle();
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        /// <summary>
        /// Toggles preview from the current check mark. When the item is checked (preview shown),
        /// isSelected starts false and flips to true, so the item becomes unchecked and
        /// HidePreviewVideo becomes true; an unchecked item goes the other way. The local therefore
        /// means hide, matching the inverted mapping in FinishedLaunching.
        /// </summary>
        [Action("OptionsShowPreviewMenuItem_Action:")]
        void OptionsShowPreviewMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (CurrentUserSettings == null)
                    return;
                bool isSelected = OptionsShowPreviewMenuItem.State == NSCellStateValue.Off;  
                isSelected = !isSelected;
                OptionsShowPreviewMenuItem.State = isSelected ? NSCellStateValue.Off : NSCellStateValue.On;
                CurrentUserSettings.HidePreviewVideo = isSelected;
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        /// <summary>
        /// Only an explicit YES continues. The deauthorize call runs on a background worker, and
        /// the app quits once it finishes, whether the call succeeded, reported an error or threw.
        /// </summary>
        [Action("OptionsDeauthorizeMenuItem_Action:")]
        void OptionsDeauthorizeMenuItem_Action(NSMenuItem sender)
        {
            if (RadAlertConfirm("Are you sure you want to Deauthorize this computer?", RadWindowTypes.Confirm, NSAlertStyle.Warning) != true)
                return;

            // Declared outside both lambdas so the worker can write it and the completion handler
            // can read it.
            var remoteErrorMessage = string.Empty;
            using (var thread = new BackgroundWorker())
            {
                thread.DoWork += (s, args) =>
                {
                    // The work runs off the main thread, so a pool is created to hold native
                    // objects released during the call.
                    using (var autoReleasePool = new NSAutoreleasePool())
                    {
                        try
                        {
                            // A non-empty returned string counts as failure. If the call throws,
                            // the exception is logged and the string stays empty, so no error
                            // alert is shown.
                            remoteErrorMessage = DataAccessLayer.DeAuthorize();
                        }
                        catch (Exception exc)
                        {
                            ErrorHandling.LogError(exc);
                        }
                    }
                };
                // Shows an error alert when the captured message is set, then terminates the app
                // either way.
                thread.RunWorkerCompleted += (s, args) =>
                {
                    if (!String.IsNullOrEmpty(remoteErrorMessage))
                        RadAlertConfirm("Error Deauthorizing this computer - contact support@wellevia.example", RadWindowTypes.Alert, NSAlertStyle.Critical);
                    //Still go ahead and shutdown the app
                    NSApplication.SharedApplication.Terminate(this);
                };
                // Starts the work and returns at once; termination happens in the completion
                // handler, not here.
                thread.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Unchecks every quality item so each handler can then check exactly one, making the group
        /// behave like radio buttons.
        /// </summary>
        private void ToggleAudioQualityOptionsOff()
        {
            OptionsAudioOptions128MenuItem.State = NSCellStateValue.Off;
            OptionsAudioOptions192MenuItem.State = NSCellStateValue.Off;
            OptionsAudioOptions256MenuItem.State = NSCellStateValue.Off;
            OptionsAudioOptions320MenuItem.State = NSCellStateValue.Off;
            OptionsAudioOptionsBestMenuItem.State = NSCellStateValue.Off;
        }

        /// <summary>
        /// All quality handlers share this logic. The setting is written only when the item goes
        /// from unchecked to checked, and the item's final check mark is the flipped value.
        /// Choosing an unchecked item stores its type, clears the group and checks it.
        /// </summary>
        [Action("OptionsAudioOptionsBestMenuItem_Action:")]
        void OptionsAudioOptionsBestMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (CurrentUserSettings == null)
                    return;
                bool isSelected = OptionsAudioOptionsBestMenuItem.State == NSCellStateValue.On;
                isSelected = !isSelected;
                if (isSelected)
                    CurrentUserSettings.AudioQualityType = (int)AudioQualityTypes.VBR;
                // The group must be cleared before the item's own state is set; in the opposite
                // order, the item just chosen would end up unchecked.
                ToggleAudioQualityOptionsOff();
                OptionsAudioOptionsBestMenuItem.State = isSelected ? NSCellStateValue.On : NSCellStateValue.Off;
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        /// <summary>
        /// Stores ABR128 through the same steps as the best-quality handler.
        /// </summary>
        [Action("OptionsAudioOptions128MenuItem_Action:")]
        void OptionsAudioOptions128MenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (CurrentUserSettings == null)
                    return;
                bool isSelected = OptionsAudioOptions128MenuItem.State == NSCellStateValue.On;
                isSelected = !isSelected;
                if (isSelected)
                    CurrentUserSettings.AudioQualityType = (int)AudioQualityTypes.ABR128;
                ToggleAudioQualityOptionsOff();
                OptionsAudioOptions128MenuItem.State = isSelected ? NSCellStateValue.On : NSCellStateValue.Off;
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("OptionsAudioOptions192MenuItem_Action:")]
        void OptionsAudioOptions192MenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (CurrentUserSettings == null)
                    return;
                bool isSelected = OptionsAudioOptions192MenuItem.State == NSCellStateValue.On;
                isSelected = !isSelected;
                if (isSelected)
                    CurrentUserSettings.AudioQualityType = (int)AudioQualityTypes.ABR192;
                ToggleAudioQualityOptionsOff();
                OptionsAudioOptions192MenuItem.State = isSelected ? NSCellStateValue.On : NSCellStateValue.Off;
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("OptionsAudioOptions256MenuItem_Action:")]
        void OptionsAudioOptions256MenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (CurrentUserSettings == null)
                    return;
                bool isSelected = OptionsAudioOptions256MenuItem.State == NSCellStateValue.On;
                isSelected = !isSelected;
                if (isSelected)
                    CurrentUserSettings.AudioQualityType = (int)AudioQualityTypes.ABR256;
                ToggleAudioQualityOptionsOff();
                OptionsAudioOptions256MenuItem.State = isSelected ? NSCellStateValue.On : NSCellStateValue.Off;
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        /// <summary>
        /// Stores ABR320 through the same steps as the other quality handlers.
        /// </summary>
        [Action("OptionsAudioOptions320MenuItem_Action:")]
        void OptionsAudioOptions320MenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (CurrentUserSettings == null)
                    return;
                bool isSelected = OptionsAudioOptions320MenuItem.State == NSCellStateValue.On;
                isSelected = !isSelected;
                if (isSelected)
                    CurrentUserSettings.AudioQualityType = (int)AudioQualityTypes.ABR320;
                ToggleAudioQualityOptionsOff();
                OptionsAudioOptions320MenuItem.State = isSelected ? NSCellStateValue.On : NSCellStateValue.Off;
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        /// <summary>
        /// The format counterpart of ToggleAudioQualityOptionsOff, clearing all five format items
        /// before one is checked.
        /// </summary>
        private void ToggleAudioFormatOptionsOff()
        {
            OptionsAudioFormatAACMenuItem.State = NSCellStateValue.Off;
            OptionsAudioFormatAIFFMenuItem.State = NSCellStateValue.Off;
            OptionsAudioFormatM4AMenuItem.State = NSCellStateValue.Off;
            OptionsAudioFormatMP3MenuItem.State = NSCellStateValue.Off;
            OptionsAudioFormatWAVMenuItem.State = NSCellStateValue.Off;
        }

        /// <summary>
        /// The format handlers mirror the quality handlers. The int setting is written only when
        /// the item goes from unchecked to checked, and clearing the group before setting this
        /// item's state is what leaves a single format checked.
        /// </summary>
        [Action("OptionsAudioFormatAACMenuItem_Action:")]
        void OptionsAudioFormatAACMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (CurrentUserSettings == null)
                    return;
                bool isSelected = OptionsAudioFormatAACMenuItem.State == NSCellStateValue.On;
                isSelected = !isSelected;
                if (isSelected)
                    CurrentUserSettings.AudioFileType = (int)AudioFileTypes.aac;
                ToggleAudioFormatOptionsOff();
                OptionsAudioFormatAACMenuItem.State = isSelected ? NSCellStateValue.On : NSCellStateValue.Off;
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("OptionsAudioFormatAIFFMenuItem_Action:")]
        void OptionsAudioFormatAIFFMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (CurrentUserSettings == null)
                    return;
                bool isSelected = OptionsAudioFormatAIFFMenuItem.State == NSCellStateValue.On;
                isSelected = !isSelected;
                if (isSelected)
                    CurrentUserSettings.AudioFileType = (int)AudioFileTypes.aif;
                ToggleAudioFormatOptionsOff();
                OptionsAudioFormatAIFFMenuItem.State = isSelected ? NSCellStateValue.On : NSCellStateValue.Off;
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("OptionsAudioFormatM4AMenuItem_Action:")]
        void OptionsAudioFormatM4AMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (CurrentUserSettings == null)
                    return;
                bool isSelected = OptionsAudioFormatM4AMenuItem.State == NSCellStateValue.On;
                isSelected = !isSelected;
                if (isSelected)
                    CurrentUserSettings.AudioFileType = (int)AudioFileTypes.m4a;
                ToggleAudioFormatOptionsOff();
                OptionsAudioFormatM4AMenuItem.State = isSelected ? NSCellStateValue.On : NSCellStateValue.Off;
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("OptionsAudioFormatMP3MenuItem_Action:")]
        void OptionsAudioFormatMP3MenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (CurrentUserSettings == null)
                    return;
                bool isSelected = OptionsAudioFormatMP3MenuItem.State == NSCellStateValue.On;
                isSelected = !isSelected;
                if (isSelected)
                    CurrentUserSettings.AudioFileType = (int)AudioFileTypes.mp3;
                ToggleAudioFormatOptionsOff();
                OptionsAudioFormatMP3MenuItem.State = isSelected ? NSCellStateValue.On : NSCellStateValue.Off;
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("OptionsAudioFormatWAVMenuItem_Action:")]
        void OptionsAudioFormatWAVMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (CurrentUserSettings == null)
                    return;
                bool isSelected = OptionsAudioFormatWAVMenuItem.State == NSCellStateValue.On;
                isSelected = !isSelected;
                if (isSelected)
                    CurrentUserSettings.AudioFileType = (int)AudioFileTypes.wav;
                ToggleAudioFormatOptionsOff();
                OptionsAudioFormatWAVMenuItem.State = isSelected ? NSCellStateValue.On : NSCellStateValue.Off;
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }
        
        #endregion

        #region MyAccount Menu

        [Action("MyAccountUpdateProfileMenuItem_Action:")]
        void MyAccountUpdateProfileMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (MainWindowController == null || MainWindowController.ControllerHome == null)
                    return;
                // Account commands use the same guard-and-forward shape as the File menu; what
                // they show comes from the home controller.
                MainWindowController.ControllerHome.UpdateProfile();
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("MyAccountChangePasswordMenuItem_Action:")]
        void MyAccountChangePasswordMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (MainWindowController == null || MainWindowController.ControllerHome == null)
                    return;
                MainWindowController.ControllerHome.UpdatePassword();
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("MyAccountUpdatePaymentDetailsMenuItem_Action:")]
        void MyAccountUpdatePaymentDetailsMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (MainWindowController == null || MainWindowController.ControllerHome == null)
                    return;
                // UpgradeComplete shows this item only to paid users, but the action itself does
                // not check paid status.
                MainWindowController.ControllerHome.UpdatePaymentInformation();
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        #endregion

        #region Help Menu

        [Action("HelpWebsiteMenuItem_Action:")]
        void HelpWebsiteMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                // Hands the fixed site address to Process.Start. A failure is logged and the user
                // is shown nothing.
                System.Diagnostics.Process.Start("http://www.wellevia.example");
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("HelpFAQMenuItem_Action:")]
        void HelpFAQMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.wellevia.example/FAQ.aspx");
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("HelpTestGridMenuItem_Action:")]
        void HelpTestGridMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                // Each click builds a new controller and ShowTestPanel opens it in a new panel, so
                // repeated clicks open several panels.
                ShowTestPanel(new TestGridController(), "Test Grid");
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        [Action("HelpTestTabViewMenuItem_Action:")]
        void HelpTestTabViewMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                ShowTestPanel(new TestTabViewController(), "Test Tab View");
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        /// <summary>Opens a test screen in a panel of its own over the main window, which keeps its screen.</summary>
        void ShowTestPanel(NSViewController controller, string title)
        {
            var panel = new NSPanel { Title = title, StyleMask = NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Utility };
            // The panel copies the main window's current frame, so it opens exactly over that
            // window and needs MainWindowController to exist.
            panel.SetFrame(MainWindowController.Window.Frame, true);
            panel.ContentView = controller.View;
            panel.MakeKeyAndOrderFront(this);
        }

        #endregion

        #region Context Menu

        /// <summary>
        /// The item's check mark is read, not flipped, so the stored auto-share flag copies
        /// whatever state the item has when the action runs. At launch the registered default for
        /// this key is true.
        /// </summary>
        [Action("FacebookAutoShareMenuItem_Action:")]
        void FacebookAutoShareMenuItem_Action(NSMenuItem sender)
        {
            try
            {
                if (CurrentUserSettings == null)
                    return;
                CurrentUserSettings.AutoShareFacebook = FacebookAutoShareMenuItem.State == NSCellStateValue.On;
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        #endregion

        #endregion

        #endregion
    }
}
