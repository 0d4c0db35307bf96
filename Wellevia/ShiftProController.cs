/*
 * Hosts the payment-details form below three header images and passes the form's close request on
 * to anything listening to this controller. AwakeFromNib creates a PaymentDetailsController,
 * subscribes to its Closing event and adds its view to the PaymentDetailsContainer outlet.
 * PaymentDetailsController_Closing then raises this controller's own Closing, so a first
 * successful upgrade in the form also closes this view.
 */
using System;
using System.Linq;

using MonoMac.Foundation;
using MonoMac.AppKit;

using Wellevia.Shared;

namespace Wellevia
{
    [Register ("ShiftProController")]
    public partial class ShiftProController : ViewControllerBase 
	{
		#region Constructors

		// Called when created from unmanaged code
		public ShiftProController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ShiftProController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public ShiftProController () : base ("ShiftPro", NSBundle.MainBundle)
		{
			Initialize();
		}

		// Shared initialization code
		void Initialize ()
		{
		}

		#endregion

		//strongly typed view accessor
		public new ShiftPro View {
			get {
				return (ShiftPro)base.View;
			}
		}

        /// <summary>
        /// Held in a field so that the embedded controller, and the Closing subscription attached
        /// to it, stay referenced for as long as this controller lives.
        /// </summary>
        PaymentDetailsController paymentDetailsController;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            try
            {
                paymentDetailsController = new PaymentDetailsController();
                paymentDetailsController.Closing += new EventHandler<EventArgs>(PaymentDetailsController_Closing);
                PaymentDetailsContainer.AddSubview(paymentDetailsController.View);

                ShiftProImageView.Image = new NSImage(ImageHelper.ShiftProHeader);
                UnlimitedImageView.Image = new NSImage(ImageHelper.UnlimitedShiftPro);
                LookLoadListenImageView.Image = new NSImage(ImageHelper.SignupLookLoadListen);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        /// <summary>
        /// Forwards the embedded form's close request unchanged as this controller's Closing event.
        /// </summary>
        protected void PaymentDetailsController_Closing(object sender, EventArgs e)
        {
            RaiseClosing();
        }
	}
}
