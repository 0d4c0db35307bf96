using System;
using System.ComponentModel;
using System.Drawing;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Wellevia.Shared;
using Wellevia.Shared.Enums;

namespace Wellevia
{
	/// <summary>
	/// The registered name must match the File's Owner class in the Login XIB.
	/// </summary>
	[Register ("LoginController")]
	public class LoginController : ViewControllerBase
	{
		/// <summary>
		/// The outlet properties below read and write these fields, so ReleaseDesignerOutlets
		/// clears them through the properties.
		/// </summary>
		NSButton _CreateAccountButton;
		NSButton _ForgotPasswordButton;
		NSImageView _HeaderImage;
		NSTextField _EmailTextField;
		NSSecureTextField _PasswordTextField;
		NSButton _RememberMeButton;
		NSButton _LoginButton;
		NSButton _FacebookLoginButton;
		NSProgressIndicator _BusyIndicator;
		NSBox _BoxWhite;

		public new Login View {
			get { return (Login)base.View; }
		}

		public event EventHandler<EventArgs> LoginCompleted;
		public event EventHandler<EventArgs> CreateAccountClicked;
		public event EventHandler<EventArgs> ForgotPasswordClicked;
		public event EventHandler<EventArgs> FacebookLoginClicked;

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
		NSSecureTextField PasswordTextField {
			get { return _PasswordTextField; }
			set { _PasswordTextField = value; }
		}

		[Outlet]
		NSButton RememberMeButton {
			get { return _RememberMeButton; }
			set { _RememberMeButton = value; }
		}

		[Outlet]
		NSButton LoginButton {
			get { return _LoginButton; }
			set { _LoginButton = value; }
		}

		[Outlet]
		NSButton FacebookLoginButton {
			get { return _FacebookLoginButton; }
			set { _FacebookLoginButton = value; }
		}

		[Outlet]
		NSProgressIndicator BusyIndicator {
			get { return _BusyIndicator; }
			set { _BusyIndicator = value; }
		}

		[Outlet]
		NSButton CreateAccountButton {
			get { return _CreateAccountButton; }
			set { _CreateAccountButton = value; }
		}

		[Outlet]
		NSButton ForgotPasswordButton {
			get { return _ForgotPasswordButton; }
			set { _ForgotPasswordButton = value; }
		}

		[Outlet]
		NSBox BoxWhite {
			get { return _BoxWhite; }
			set { _BoxWhite = value; }
		}

		#region Constructors

		// Called when created from unmanaged code
		public LoginController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public LoginController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Call to load from the XIB/NIB file
		public LoginController () : base ("Login", NSBundle.MainBundle)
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

				// The frame is in BoxWhite's coordinates: a 400 by 3 line at x 60, y 218. It must
				// move if the box layout changes.
				CustomBox blackLine = new CustomBox (CustomBoxTypes.HeaderLine) { Frame = new RectangleF (60f, 218f, 400f, 3f) };
				this.BoxWhite.AddSubview (blackLine);

				// Fill in the remembered account...
				var settings = AppDelegate.CurrentUserSettings;
				// Saved credentials are filled in only when RememberMe is set. The checkbox
				// mirrors the saved choice, so the next login keeps it.
				if (settings != null && settings.RememberMe) {
					this.EmailTextField.StringValue = settings.Username;
					this.PasswordTextField.StringValue = settings.Password;
					this.RememberMeButton.State = NSCellStateValue.On;
				} else {
					this.RememberMeButton.State = NSCellStateValue.Off;
				}

				// Focus goes to the email field even when it is already filled in.
				this.EmailTextField.BecomeFirstResponder ();

			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		[Action ("CreateAccountButton_Action:")]
		void CreateAccountButton_Action (NSButton sender)
		{
			CreateAccountClicked.RaiseSafe (this, EventArgs.Empty);
		}

		[Action ("ForgotPasswordButton_Action:")]
		void ForgotPasswordButton_Action (NSButton sender)
		{
			ForgotPasswordClicked.RaiseSafe (this, EventArgs.Empty);
		}

		[Action ("FacebookLoginButton_Action:")]
		void FacebookLoginButton_Action (NSButton sender)
		{
			FacebookLoginClicked.RaiseSafe (this, EventArgs.Empty);
		}

		/// <summary>
		/// Pressing Return in either field acts like clicking Login, so the same checks run.
		/// </summary>
		[Action ("EmailTextField_Action:")]
		void EmailTextField_Action (NSTextField sender)
		{
			LoginButton_Action (this.LoginButton);
		}

		[Action ("PasswordTextField_Action:")]
		void PasswordTextField_Action (NSSecureTextField sender)
		{
			LoginButton_Action (this.LoginButton);
		}

		[Action ("LoginButton_Action:")]
		void LoginButton_Action (NSButton sender)
		{
			try {
				string feedback = string.Empty;
				string email = this.EmailTextField.StringValue;
				string password = this.PasswordTextField.StringValue;

				// Both checks run before anything is shown, so all problems appear at once, one
				// per line. Example: "Please enter a valid email!" newline "Please enter your
				// password!".
				if (!email.IsValidEmail ())
					feedback += (!string.IsNullOrEmpty (feedback) ? Environment.NewLine : string.Empty) + "Please enter a valid email!";

				if (string.IsNullOrEmpty (password))
					feedback += (!string.IsNullOrEmpty (feedback) ? Environment.NewLine : string.Empty) + "Please enter your password!";

				if (!string.IsNullOrEmpty (feedback)) {
					AppDelegate.RadAlertConfirm (feedback, RadWindowTypes.Alert, NSAlertStyle.Critical);
					return;
				}

				PerformLogin (email, password);

			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}

		/// <summary>
		/// Logs in with the email and password on this machine; raises LoginCompleted when the service accepts them,
		/// else shows the service's message.
		/// </summary>
		public void PerformLogin (string email, string password)
		{
			try {
				// Copying the arguments into the fields makes a login started from outside show
				// the values used. Null becomes empty.
				this.EmailTextField.StringValue = email ?? string.Empty;
				this.PasswordTextField.StringValue = password ?? string.Empty;

				// The checkbox is read on the UI thread before the worker starts, because DoWork
				// must not touch controls.
				bool rememberMe = this.RememberMeButton.State == NSCellStateValue.On;
				// An empty status means success. Any text, from the service or from the handlers
				// below, is shown as an error.
				string status = string.Empty;

				// The button stays disabled while a request runs, so a second login cannot start.
				// Completion re-enables it whatever the result.
				this.LoginButton.Enabled = false;
				this.BusyIndicator.StartAnimation (this);

				using (BackgroundWorker bw = new BackgroundWorker ()) {

					bw.DoWork += (object s, DoWorkEventArgs args) => {

						using (new NSAutoreleasePool()) {
							try {
								// With no machine id, the service is never contacted.
								string machineId = FingerPrint.Value (true);

								if (string.IsNullOrEmpty (machineId))
									status = "Machine could not be authenticated - please contact support@musicapp.example.";
								else
									status = DataAccessLayer.ValidateAuthorization (email, password, rememberMe, machineId);
							} catch (Exception ex) {
								// Any exception, including one raised by the service call, is
								// reported to the user as a connection problem and logged.
								status = "We could not log you in - please check your internet connection and try again.";
								ErrorHandling.LogError (ex);
							}
						}
					};

					bw.RunWorkerCompleted += (object s, RunWorkerCompletedEventArgs args) => {

						this.BusyIndicator.StopAnimation (this);
						this.LoginButton.Enabled = true;

						if (!string.IsNullOrEmpty (status)) {
							AppDelegate.RadAlertConfirm (status, RadWindowTypes.Alert, NSAlertStyle.Critical);
						} else {
							LoginCompleted.RaiseSafe (this, EventArgs.Empty);
						}
					};

					bw.RunWorkerAsync ();
				}

			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}
		#endregion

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

			if (PasswordTextField != null) {
				PasswordTextField.Dispose ();
				PasswordTextField = null;
			}

			if (RememberMeButton != null) {
				RememberMeButton.Dispose ();
				RememberMeButton = null;
			}

			if (LoginButton != null) {
				LoginButton.Dispose ();
				LoginButton = null;
			}

			if (FacebookLoginButton != null) {
				FacebookLoginButton.Dispose ();
				FacebookLoginButton = null;
			}

			if (BusyIndicator != null) {
				BusyIndicator.Dispose ();
				BusyIndicator = null;
			}

			if (CreateAccountButton != null) {
				CreateAccountButton.Dispose ();
				CreateAccountButton = null;
			}

			if (ForgotPasswordButton != null) {
				ForgotPasswordButton.Dispose ();
				ForgotPasswordButton = null;
			}

			if (BoxWhite != null) {
				BoxWhite.Dispose ();
				BoxWhite = null;
			}
		}
	}
}
