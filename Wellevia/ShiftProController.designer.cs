using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
    partial class ShiftProController
    {
        [Outlet]
        NSView PaymentDetailsContainer { get; set; }

        [Outlet]
        NSImageView ShiftProImageView { get; set; }

        [Outlet]
        NSImageView UnlimitedImageView { get; set; }

        [Outlet]
        NSImageView LookLoadListenImageView { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (PaymentDetailsContainer != null) {
                PaymentDetailsContainer.Dispose ();
                PaymentDetailsContainer = null;
            }

            if (ShiftProImageView != null) {
                ShiftProImageView.Dispose ();
                ShiftProImageView = null;
            }

            if (UnlimitedImageView != null) {
                UnlimitedImageView.Dispose ();
                UnlimitedImageView = null;
            }

            if (LookLoadListenImageView != null) {
                LookLoadListenImageView.Dispose ();
                LookLoadListenImageView = null;
            }
        }
    }
}
