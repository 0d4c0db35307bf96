using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Wellevia
{
    partial class UpdatePaymentDetailsController
    {
        [Outlet]
        NSView PaymentDetailsContainer { get; set; }

        [Outlet]
        NSImageView HeaderImage { get; set; }

        [Outlet]
        NSBox BoxWhite { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (PaymentDetailsContainer != null) {
                PaymentDetailsContainer.Dispose ();
                PaymentDetailsContainer = null;
            }

            if (HeaderImage != null) {
                HeaderImage.Dispose ();
                HeaderImage = null;
            }

            if (BoxWhite != null) {
                BoxWhite.Dispose ();
                BoxWhite = null;
            }
        }
    }
}
