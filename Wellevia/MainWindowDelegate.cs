/*
 * Window delegate that lets the main window close unless the home controller reports songs still
 * downloading. In that case closing needs the user to confirm, and only an explicit true from the
 * dialog allows it.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Wellevia
{
	public class MainWindowDelegate : NSWindowDelegate
	{
		public MainWindowDelegate () : base ()
		{
		}

		public override bool WindowShouldClose (NSObject sender)
		{
			if (AppDelegate.MainWindowController.ControllerHome == null) { return true; }
			var containsSongsDownloading = AppDelegate.MainWindowController.ControllerHome.HasSongsDownloading ();
			if (containsSongsDownloading) {
				var message = "There are still songs downloading - are you sure you want to exit and cancel them?";
				var continueNext = AppDelegate.RadAlertConfirm (message, Wellevia.Shared.Enums.RadWindowTypes.Confirm, NSAlertStyle.Critical);
				if (continueNext != true) {
					return false;
				}
			}
			return true;
		}
	}
}
