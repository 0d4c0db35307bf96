/*
 * Shows the logo, a thin header line and the payment-details form inside the HeaderImage, BoxWhite
 * and PaymentDetailsContainer outlets. AwakeFromNib builds all three but does not subscribe to the
 * form's Closing event, so after a first upgrade this controller does not pass the form's close
 * request on. The embedded controller is kept in a field so that it stays referenced while its
 * view is shown.
 */
using System;
using System.Linq;
using System.Drawing;

using MonoMac.Foundation;
using MonoMac.AppKit;

using Wellevia.Shared;
using Wellevia.Shared.Enums;

namespace Wellevia
{
    [Register ("UpdatePaymentDetailsController")]
    public partial class UpdatePaymentDetailsController : ViewControllerBase 
	{
		#region Constructors

		// Called when created from unmanaged code
		public UpdatePaymentDetailsController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public UpdatePaymentDetailsController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public UpdatePaymentDetailsController () : base ("UpdatePaymentDetails", NSBundle.MainBundle)
		{
			Initialize();
		}

		// Shared initialization code
		void Initialize ()
		{
		}

		#endregion

		//strongly typed view accessor
		public new UpdatePaymentDetails View {
			get {
				return (UpdatePaymentDetails)base.View;
			}
		}

        PaymentDetailsController paymentDetailsController;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            try
            {
                HeaderImage.Image = new NSImage(ImageHelper.WelleviaLogo);

                // The line is 400 points wide and 3 high, placed at x 20, y 221 within BoxWhite.
                var box = new CustomBox(CustomBoxTypes.HeaderLine) { Frame = new RectangleF(20, 221, 400, 3) };
                BoxWhite.AddSubview(box);

                paymentDetailsController = new PaymentDetailsController();               
                PaymentDetailsContainer.AddSubview(paymentDetailsController.View);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }
	}
}
