using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
    partial class PaymentDetailsController
    {
        [Outlet]
        NSProgressIndicator BusyIndicator { get; set; }

        [Outlet]
        NSView CC1Container { get; set; }

        [Outlet]
        NSView CC2Container { get; set; }

        [Outlet]
        NSView CC3Container { get; set; }

        [Outlet]
        NSView CC4Container { get; set; }

        [Outlet]
        NSView CCExpiresMonthContainer { get; set; }

        [Outlet]
        NSView CCExpiresYearContainer { get; set; }

        [Outlet]
        NSView CCTypeContainer { get; set; }

        [Outlet]
        NSView CVCContainer { get; set; }

        [Outlet]
        NSButton SubmitButton { get; set; }

        [Action ("SubmitButton_Action:")]
        partial void SubmitButton_Action (NSButton sender);

        void ReleaseDesignerOutlets ()
        {
            if (BusyIndicator != null) {
                BusyIndicator.Dispose ();
                BusyIndicator = null;
            }

            if (CC1Container != null) {
                CC1Container.Dispose ();
                CC1Container = null;
            }

            if (CC2Container != null) {
                CC2Container.Dispose ();
                CC2Container = null;
            }

            if (CC3Container != null) {
                CC3Container.Dispose ();
                CC3Container = null;
            }

            if (CC4Container != null) {
                CC4Container.Dispose ();
                CC4Container = null;
            }

            if (CCExpiresMonthContainer != null) {
                CCExpiresMonthContainer.Dispose ();
                CCExpiresMonthContainer = null;
            }

            if (CCExpiresYearContainer != null) {
                CCExpiresYearContainer.Dispose ();
                CCExpiresYearContainer = null;
            }

            if (CCTypeContainer != null) {
                CCTypeContainer.Dispose ();
                CCTypeContainer = null;
            }

            if (CVCContainer != null) {
                CVCContainer.Dispose ();
                CVCContainer = null;
            }

            if (SubmitButton != null) {
                SubmitButton.Dispose ();
                SubmitButton = null;
            }
        }
    }
}
