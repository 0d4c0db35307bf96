using MonoMac.Foundation;

namespace Wellevia
{
    partial class AppDelegate
    {
        [Outlet]
        MonoMac.AppKit.NSMenuItem FacebookAutoShareMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem FileDeletePlaylistMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem FileShiftToProMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem OptionsDeauthorizeSeparatorMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem FileShiftToProSeparatorMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem FileNewPlaylistMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem FileNewPlaylistFromSelectionMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem FileImportFileMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem FileImportFolderMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem FileExportPlaylistMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem FileExportSongsMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem FileDisplayDuplicatesMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem FilePrintMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem ControlsNextSongMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem ControlsPreviousSongMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem ControlsIncreaseVolumeMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem ControlsDecreaseVolumeMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem ControlsShuffleMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem ControlsRepeatMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem OptionsAutosyncMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem OptionsShowPreviewMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem OptionsDeauthorizeMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem MyAccountUpdateProfileMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem MyAccountChangePasswordMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem MyAccountUpdatePaymentDetailsMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem OptionsAudioOptionsBestMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem OptionsAudioOptions128MenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem OptionsAudioOptions192MenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem OptionsAudioOptions256MenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem OptionsAudioOptions320MenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem OptionsAudioFormatAACMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem OptionsAudioFormatAIFFMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem OptionsAudioFormatM4AMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem OptionsAudioFormatMP3MenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem OptionsAudioFormatWAVMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem FileMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem ControlsMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem OptionsMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem MyAccountMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem HelpWebsiteMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem HelpFAQMenuItem { get; set; }

        [Outlet]
        MonoMac.AppKit.NSMenuItem HelpSupportMenuItem { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (FacebookAutoShareMenuItem != null)
            {
                FacebookAutoShareMenuItem.Dispose();
                FacebookAutoShareMenuItem = null;
            }

            if (FileDeletePlaylistMenuItem != null)
            {
                FileDeletePlaylistMenuItem.Dispose();
                FileDeletePlaylistMenuItem = null;
            }

            if (FileShiftToProMenuItem != null)
            {
                FileShiftToProMenuItem.Dispose();
                FileShiftToProMenuItem = null;
            }

            if (OptionsDeauthorizeSeparatorMenuItem != null)
            {
                OptionsDeauthorizeSeparatorMenuItem.Dispose();
                OptionsDeauthorizeSeparatorMenuItem = null;
            }

            if (FileShiftToProSeparatorMenuItem != null)
            {
                FileShiftToProSeparatorMenuItem.Dispose();
                FileShiftToProSeparatorMenuItem = null;
            }

            if (FileNewPlaylistMenuItem != null)
            {
                FileNewPlaylistMenuItem.Dispose();
                FileNewPlaylistMenuItem = null;
            }

            if (FileNewPlaylistFromSelectionMenuItem != null)
            {
                FileNewPlaylistFromSelectionMenuItem.Dispose();
                FileNewPlaylistFromSelectionMenuItem = null;
            }

            if (FileImportFileMenuItem != null)
            {
                FileImportFileMenuItem.Dispose();
                FileImportFileMenuItem = null;
            }

            if (FileImportFolderMenuItem != null)
            {
                FileImportFolderMenuItem.Dispose();
                FileImportFolderMenuItem = null;
            }

            if (FileExportPlaylistMenuItem != null)
            {
                FileExportPlaylistMenuItem.Dispose();
                FileExportPlaylistMenuItem = null;
            }

            if (FileExportSongsMenuItem != null)
            {
                FileExportSongsMenuItem.Dispose();
                FileExportSongsMenuItem = null;
            }

            if (FileDisplayDuplicatesMenuItem != null)
            {
                FileDisplayDuplicatesMenuItem.Dispose();
                FileDisplayDuplicatesMenuItem = null;
            }

            if (FilePrintMenuItem != null)
            {
                FilePrintMenuItem.Dispose();
                FilePrintMenuItem = null;
            }

            if (ControlsNextSongMenuItem != null)
            {
                ControlsNextSongMenuItem.Dispose();
                ControlsNextSongMenuItem = null;
            }

            if (ControlsPreviousSongMenuItem != null)
            {
                ControlsPreviousSongMenuItem.Dispose();
                ControlsPreviousSongMenuItem = null;
            }

            if (ControlsIncreaseVolumeMenuItem != null)
            {
                ControlsIncreaseVolumeMenuItem.Dispose();
                ControlsIncreaseVolumeMenuItem = null;
            }

            if (ControlsDecreaseVolumeMenuItem != null)
            {
                ControlsDecreaseVolumeMenuItem.Dispose();
                ControlsDecreaseVolumeMenuItem = null;
            }

            if (ControlsShuffleMenuItem != null)
            {
                ControlsShuffleMenuItem.Dispose();
                ControlsShuffleMenuItem = null;
            }

            if (ControlsRepeatMenuItem != null)
            {
                ControlsRepeatMenuItem.Dispose();
                ControlsRepeatMenuItem = null;
            }

            if (OptionsAutosyncMenuItem != null)
            {
                OptionsAutosyncMenuItem.Dispose();
                OptionsAutosyncMenuItem = null;
            }

            if (OptionsShowPreviewMenuItem != null)
            {
                OptionsShowPreviewMenuItem.Dispose();
                OptionsShowPreviewMenuItem = null;
            }

            if (OptionsDeauthorizeMenuItem != null)
            {
                OptionsDeauthorizeMenuItem.Dispose();
                OptionsDeauthorizeMenuItem = null;
            }

            if (MyAccountUpdateProfileMenuItem != null)
            {
                MyAccountUpdateProfileMenuItem.Dispose();
                MyAccountUpdateProfileMenuItem = null;
            }

            if (MyAccountChangePasswordMenuItem != null)
            {
                MyAccountChangePasswordMenuItem.Dispose();
                MyAccountChangePasswordMenuItem = null;
            }

            if (MyAccountUpdatePaymentDetailsMenuItem != null)
            {
                MyAccountUpdatePaymentDetailsMenuItem.Dispose();
                MyAccountUpdatePaymentDetailsMenuItem = null;
            }

            if (OptionsAudioOptionsBestMenuItem != null)
            {
                OptionsAudioOptionsBestMenuItem.Dispose();
                OptionsAudioOptionsBestMenuItem = null;
            }

            if (OptionsAudioOptions128MenuItem != null)
            {
                OptionsAudioOptions128MenuItem.Dispose();
                OptionsAudioOptions128MenuItem = null;
            }

            if (OptionsAudioOptions192MenuItem != null)
            {
                OptionsAudioOptions192MenuItem.Dispose();
                OptionsAudioOptions192MenuItem = null;
            }

            if (OptionsAudioOptions256MenuItem != null)
            {
                OptionsAudioOptions256MenuItem.Dispose();
                OptionsAudioOptions256MenuItem = null;
            }

            if (OptionsAudioOptions320MenuItem != null)
            {
                OptionsAudioOptions320MenuItem.Dispose();
                OptionsAudioOptions320MenuItem = null;
            }

            if (OptionsAudioFormatAACMenuItem != null)
            {
                OptionsAudioFormatAACMenuItem.Dispose();
                OptionsAudioFormatAACMenuItem = null;
            }

            if (OptionsAudioFormatAIFFMenuItem != null)
            {
                OptionsAudioFormatAIFFMenuItem.Dispose();
                OptionsAudioFormatAIFFMenuItem = null;
            }

            if (OptionsAudioFormatM4AMenuItem != null)
            {
                OptionsAudioFormatM4AMenuItem.Dispose();
                OptionsAudioFormatM4AMenuItem = null;
            }

            if (OptionsAudioFormatMP3MenuItem != null)
            {
                OptionsAudioFormatMP3MenuItem.Dispose();
                OptionsAudioFormatMP3MenuItem = null;
            }

            if (OptionsAudioFormatWAVMenuItem != null)
            {
                OptionsAudioFormatWAVMenuItem.Dispose();
                OptionsAudioFormatWAVMenuItem = null;
            }

            if (FileMenuItem != null)
            {
                FileMenuItem.Dispose();
                FileMenuItem = null;
            }

            if (ControlsMenuItem != null)
            {
                ControlsMenuItem.Dispose();
                ControlsMenuItem = null;
            }

            if (OptionsMenuItem != null)
            {
                OptionsMenuItem.Dispose();
                OptionsMenuItem = null;
            }

            if (MyAccountMenuItem != null)
            {
                MyAccountMenuItem.Dispose();
                MyAccountMenuItem = null;
            }

            if (HelpWebsiteMenuItem != null)
            {
                HelpWebsiteMenuItem.Dispose();
                HelpWebsiteMenuItem = null;
            }

            if (HelpFAQMenuItem != null)
            {
                HelpFAQMenuItem.Dispose();
                HelpFAQMenuItem = null;
            }

            if (HelpSupportMenuItem != null)
            {
                HelpSupportMenuItem.Dispose();
                HelpSupportMenuItem = null;
            }
        }
    }
}
