/*
 * Drives the forgot-password screen. Once the XIB is loaded it shows the logo, draws a header
 * line, adds a link button that raises BackToLoginClicked, and focuses the email field. Pressing
 * Enter in the field or clicking the reset button checks the address, then calls
 * DataAccessLayer.AddPasswordReset on a background worker while the button is disabled. An empty
 * status string from that call is treated as success: an informational alert is shown and
 * BackToLoginClicked is raised. Any other string is shown as a warning and the button is enabled
 * again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Wellevia.Shared;
using Wellevia.Audio;
using Wellevia.Shared.Enums;

namespace Wellevia
{
	[Register ("ForgotPasswordController")]
	public class ForgotPasswordController : ViewControllerBase
	{
		LinkButton _BackToLoginButton;
		NSImageView _HeaderImage;
		NSTextField _EmailTextField;
		NSButton _ResetPasswordButton;
		NSView _BackToLoginContainer;
		NSBox _BoxWhite;

		public LinkButton BackToLoginButton {
			get { return _BackToLoginButton; }
			set { _BackToLoginButton = value; }
		}

		/// <summary>
		/// Hides the base View with a typed one; the cast throws InvalidCastException if the loaded
		/// view is not a ForgotPassword.
		/// </summary>
		public new ForgotPassword View {
			get { return (ForgotPassword)base.View; }
		}

		public event EventHandler<EventArgs> BackToLoginClicked;

		[Outlet]
		NSImageView HeaderImage {
			get { return _HeaderImage; }
			set { _HeaderImage = value; }
		}

		[Outlet]
		NSTextField EmailTextField {
			get { return _EmailTextField; }
			set { _EmailTextField = value; }
		}

		[Outlet]
		NSButton ResetPasswordButton {
			get { return _ResetPasswordButton; }
			set { _ResetPasswordButton = value; }
		}

		[Outlet]
		NSView BackToLoginContainer {
			get { return _BackToLoginContainer; }
			set { _BackToLoginContainer = value; }
		}

		[Outlet]
		NSBox BoxWhite {
			get { return _BoxWhite; }
			set { _BoxWhite = value; }
		}

		#region Constructors

		// Called when created from unmanaged code
		public ForgotPasswordController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ForgotPasswordController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Call to load from the XIB/NIB file
		public ForgotPasswordController () : base ("ForgotPassword", NSBundle.MainBundle)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{

		}
		#endregion

		#region Methods

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			try {

				this.HeaderImage.Image = new NSImage (ImageHelper.WelleviaLogo);

				// The line is placed in BoxWhite's coordinates at x 60, y 218, and is 400 points
				// wide and 3 tall.
				CustomBox blackLine = new CustomBox (CustomBoxTypes.HeaderLine) { Frame = new RectangleF (60f, 218f, 400f, 3f) };
				this.BoxWhite.AddSubview (blackLine);

				// Setup Return To Login Button...
				BackToLoginButton = new LinkButton (new RectangleF (0, 0, 100, 20), "Back to Login");
				// Link clicks reach BackToLoginButton_Activated, which passes them on to
				// BackToLoginClicked listeners.
				BackToLoginButton.Activated += BackToLoginButton_Activated;
				BackToLoginContainer.AddSubview (BackToLoginButton);

				// Focusing the field lets the user type the address without clicking it first.
				this.EmailTextField.BecomeFirstResponder ();

			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		protected void BackToLoginButton_Activated (object sender, EventArgs e)
		{
			EventHandlerExtensions.RaiseSafe (BackToLoginClicked, sender, e);
		}

		[Action ("EmailTextField_Action:")]
		void EmailTextField_Action (NSTextField sender)
		{
			// Enter acts like the button only while the button is enabled, so a request already in
			// flight is not started again.
			if (this.ResetPasswordButton.Enabled)
				ResetPasswordButton_Action (this.ResetPasswordButton);
		}

		[Action ("ResetPasswordButton_Action:")]
		void ResetPasswordButton_Action (NSButton sender)
		{
			try {
				// Messages are collected in feedback, each after the first on a new line; with a
				// single check the newline is never added.
				string feedback = string.Empty;
				string email = this.EmailTextField.StringValue;

				if (!email.IsValidEmail ())
					feedback += (!string.IsNullOrEmpty (feedback) ? Environment.NewLine : string.Empty) + "Please enter a valid email!";

				if (!string.IsNullOrEmpty (feedback)) {
					AppDelegate.RadAlertConfirm (feedback, RadWindowTypes.Alert, NSAlertStyle.Critical);
					return;
				}

				// Disabled before the worker starts, so the button cannot be clicked again and the
				// Enter path above skips it.
				this.ResetPasswordButton.Enabled = false;
				// Captured by both lambdas: written in DoWork and read in RunWorkerCompleted.
				string status = string.Empty;

				using (BackgroundWorker bw = new BackgroundWorker ()) {

					bw.DoWork += (object s, DoWorkEventArgs args) => {

						// The worker thread gets its own autorelease pool for any Cocoa objects
						// created during the call.
						using (new NSAutoreleasePool()) {
							try {
								status = DataAccessLayer.AddPasswordReset (email);
							} catch (Exception ex) {
								ErrorHandling.LogError (ex);
							}
						}
					};

					bw.RunWorkerCompleted += (object s, RunWorkerCompletedEventArgs args) => {

						// A non-empty status keeps the user on this screen so they can correct the
						// address and retry.
						if (!string.IsNullOrEmpty (status)) {
							this.ResetPasswordButton.Enabled = true;
							AppDelegate.RadAlertConfirm (status, RadWindowTypes.Alert, NSAlertStyle.Warning);
						} else {
							AppDelegate.RadAlertConfirm ("An email has been sent to you which will allow you to reset your password", RadWindowTypes.Alert, NSAlertStyle.Informational);
							EventHandlerExtensions.RaiseSafe (BackToLoginClicked, this, EventArgs.Empty);
						}
					};

					bw.RunWorkerAsync ();
				}

			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}
		#endregion

		/// <summary>
		/// Each outlet is disposed and nulled; the null checks make a repeated call do nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (HeaderImage != null) {
				HeaderImage.Dispose ();
				HeaderImage = null;
			}

			if (EmailTextField != null) {
				EmailTextField.Dispose ();
				EmailTextField = null;
			}

			if (ResetPasswordButton != null) {
				ResetPasswordButton.Dispose ();
				ResetPasswordButton = null;
			}

			if (BackToLoginContainer != null) {
				BackToLoginContainer.Dispose ();
				BackToLoginContainer = null;
			}

			if (BoxWhite != null) {
				BoxWhite.Dispose ();
				BoxWhite = null;
			}
		}
	}
}
