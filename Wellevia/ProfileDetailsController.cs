/*
 * Controller for a profile form with two modes, decided by whether AppDelegate.CurrentUser is
 * null: creating an account or editing the signed-in user. After the nib loads, AwakeFromNib
 * arranges the layout for the mode, adds a back-to-login link and calls Load. Load fetches the
 * existing profile on a background worker and fills the name and email fields, or starts a blank
 * UserProfileDetails. Submitting, from the button or from any field, runs Validate, copies the
 * fields into UserProfileDetails and saves it through DataAccessLayer on another worker. Its
 * completion then shows the returned message, raises NewAccountCreated, or confirms the save.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using MonoMac.AppKit;
using MonoMac.Foundation;
using Wellevia.Shared.Enums;
using Wellevia.Shared;
using Wellevia.WelleviaWeb;

namespace Wellevia
{
	[Register("ProfileDetailsController")]
	public class ProfileDetailsController : ViewControllerBase
	{
		public ProfileDetailsController(IntPtr handle)
				: base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public ProfileDetailsController(NSCoder coder)
				: base(coder)
		{
			Initialize();
		}

		/// <summary>
		/// Loads the ProfileDetails nib from the main bundle; the other two constructors serve
		/// native instantiation.
		/// </summary>
		public ProfileDetailsController()
				: base("ProfileDetails", NSBundle.MainBundle)
		{
			Initialize();
		}

		[Outlet]
		private NSView ScrollViewerView { get; set; }

		[Outlet]
		private NSScrollView ScrollView1 { get; set; }

		[Outlet]
		private NSImageView HeaderImage { get; set; }

		[Outlet]
		private NSTextField FirstNameTextField { get; set; }

		[Outlet]
		private NSTextField LastNameTextField { get; set; }

		[Outlet]
		private NSTextField EmailTextField { get; set; }

		[Outlet]
		private NSTextField ConfirmEmailTextField { get; set; }

		[Outlet]
		private NSSecureTextField PasswordTextField { get; set; }

		[Outlet]
		private NSSecureTextField ConfirmPasswordTextField { get; set; }

		[Outlet]
		private NSButton SubmitButton { get; set; }

		[Outlet]
		private NSProgressIndicator BusyIndicator { get; set; }

		[Outlet]
		private NSView BackToLoginContainer { get; set; }

		[Outlet]
		private NSBox MainBox { get; set; }

		[Outlet]
		private NSBox BoxBG { get; set; }

		[Outlet]
		private NSBox BoxWhite { get; set; }

		[Outlet]
		private NSTextField HeaderField { get; set; }

		/// <summary>
		/// Assigned only in Load's completion handler, so submitting depends on Load having
		/// finished.
		/// </summary>
		private UserProfileDetails _userProfileDetails;
		public UserProfileDetails UserProfileDetails {
			get { return _userProfileDetails; }
			set { _userProfileDetails = value; }
		}

		private LinkButton _backToLoginButton;
		public LinkButton BackToLoginButton {
			get { return _backToLoginButton; }
			set { _backToLoginButton = value; }
		}


		/// <summary>
		/// NewAccountCreated is raised only after a new user's profile is saved and no error
		/// message comes back.
		/// </summary>
		public event EventHandler<EventArgs> BackToLoginClicked;
		public event EventHandler<EventArgs> NewAccountCreated;

		/// <summary>
		/// Recomputed from AppDelegate.CurrentUser on every read; no signed-in user means the form
		/// creates an account.
		/// </summary>
		[Export]
		public bool IsNewUser {
			get { return AppDelegate.CurrentUser == null; }
		}

		/// <summary>
		/// Hides the base View behind a cast to ProfileDetails, which throws if the loaded view is
		/// another type.
		/// </summary>
		public new ProfileDetails View { get { return (ProfileDetails)base.View; } }

		void Initialize()
		{
		}

		/// <summary>
		/// Any exception is logged and swallowed, so a failure leaves the remaining setup steps
		/// undone.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			try {
				// For a new user, the form box leaves the scroll view and goes directly into
				// BoxBG. Flexible margins on all four sides keep its size fixed and share resizing
				// evenly around it, and the emptied scroll view is hidden.
				if (IsNewUser) {
					//move the box with the controls to the scrollview's parent instead
					MainBox.RemoveFromSuperview();
					MainBox.AutoresizingMask = (NSViewResizingMask.MinXMargin | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.MaxYMargin);

					BoxBG.AddSubview(MainBox);

					//set the visibility of the ScrollView on loginview to false
					ScrollView1.Hidden = true;
				}

				HeaderImage.Image = new NSImage(ImageHelper.WelleviaLogo);

				var box = new CustomBox(CustomBoxTypes.HeaderLine) { Frame = new RectangleF(20, 221, 400, 3) };
				BoxWhite.AddSubview(box);

				//Initialize the back to login button
				BackToLoginButton = new LinkButton(new RectangleF(0, 0, 100, 20), "Back to Login");
				// The link button is created in code and hosted in the BackToLoginContainer
				// outlet; its Activated handler relays to BackToLoginClicked.
				BackToLoginButton.Activated += BackToLoginButton_Activated;
				BackToLoginContainer.AddSubview(BackToLoginButton);

				// Load returns before the profile arrives; the fields are filled only when its
				// worker completes.
				Load();

				EmailTextField.BecomeFirstResponder();

				// Only a new user gets a changed header; otherwise the nib's text stays.
				if (IsNewUser) {
					HeaderField.StringValue = "Create Account";
				}
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
			}
		}

		protected void BackToLoginButton_Activated(object sender, EventArgs e)
		{
			BackToLoginClicked.RaiseSafe(sender, e);
		}

		/// <summary>
		/// Each field's action, sent when editing ends, for example on Return, submits the form the
		/// same way as the button.
		/// </summary>
		[Action("FirstNameTextField_Action:")]
		private void FirstNameTextField_Action(NSTextField sender)
		{
			SubmitButton_Action(SubmitButton);
		}

		[Action("LastNameTextField_Action:")]
		private void LastNameTextField_Action(NSTextField sender)
		{
			SubmitButton_Action(SubmitButton);
		}

		[Action("EmailTextField_Action:")]
		private void EmailTextField_Action(NSTextField sender)
		{
			SubmitButton_Action(SubmitButton);
		}

		[Action("ConfirmEmailTextField_Action:")]
		private void ConfirmEmailTextField_Action(NSTextField sender)
		{
			SubmitButton_Action(SubmitButton);
		}

		[Action("PasswordTextField_Action:")]
		private void PasswordTextField_Action(NSSecureTextField sender)
		{
			SubmitButton_Action(SubmitButton);
		}

		[Action("ConfirmPasswordTextField_Action:")]
		private void ConfirmPasswordTextField_Action(NSSecureTextField sender)
		{
			SubmitButton_Action(SubmitButton);
		}

		/// <summary>
		/// An empty result string means success; any other value is the message to show.
		/// </summary>
		[Action("SubmitButton_Action:")]
		private void SubmitButton_Action(NSButton sender)
		{
			try {
				var isValid = Validate();

				if (!isValid) {
					return;
				}

				// The indicator spins and the button stays disabled until the completion handler
				// restores both.
				BusyIndicator.StartAnimation(this);
				SubmitButton.Enabled = false;

				var result = string.Empty;
				// Field text is read here, before the worker starts, so the background code works
				// on captured strings instead of touching controls.
				var email = EmailTextField.StringValue;
				var password = PasswordTextField.StringValue;

				UserProfileDetails.FirstName = FirstNameTextField.StringValue;
				UserProfileDetails.LastName = LastNameTextField.StringValue;
				UserProfileDetails.Email = email;

				using (var backgroundWorker = new BackgroundWorker()) {

					backgroundWorker.DoWork += (s, args) => {

						// DoWork runs on a thread-pool thread, so an autorelease pool is created
						// for Objective-C objects autoreleased there.
						using (var pool = new NSAutoreleasePool()) {

							try {

								// Only a new account gets the encrypted password, the machine's IP
								// address and the OS id; an existing user's update leaves those
								// properties as they were.
								if (IsNewUser) {
									var encryption = new Wellevia.Shared.Encryption();
									UserProfileDetails.Password = encryption.EncryptToString(password);
									UserProfileDetails.IPAddress = Util.GetIPAddress();
									UserProfileDetails.OsId = (short)OperatingSystems.MacOSX;
								}

								result = DataAccessLayer.UpdateUserProfileDetails(UserProfileDetails);

							} catch (Exception ex) {
								ErrorHandling.LogError(ex);
							}
						}
					};

					backgroundWorker.RunWorkerCompleted += (s, args) => {
						try {
							BusyIndicator.StopAnimation(this);
							SubmitButton.Enabled = true;

							// A non-empty result is shown as a critical alert, and Password is set
							// back to the typed text, replacing the encrypted string assigned
							// above for a new user.
							if (!String.IsNullOrEmpty(result) ){
								UserProfileDetails.Password = password;
								AppDelegate.RadAlertConfirm(result, RadWindowTypes.Alert, NSAlertStyle.Critical );
							} else {
								// With no error, a new user triggers NewAccountCreated and an
								// existing user sees a saved confirmation.
								if (IsNewUser) {
									//after the user updates their profile, go back to the login
									NewAccountCreated.RaiseSafe(this, EventArgs.Empty);
								} else {

									AppDelegate.RadAlertConfirm("Your changes have been saved!", RadWindowTypes.Alert, NSAlertStyle.Informational );
								}
							}
						} catch (Exception ex) {
							ErrorHandling.LogError(ex);
						}
					};

					backgroundWorker.RunWorkerAsync();
				}

			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
			}
		}

		/// <summary>
		/// Fetches the signed-in user's profile by UserId on a worker. Nothing is fetched for a new
		/// user, and the completion then creates a blank UserProfileDetails; it does the same when
		/// the fetch throws or returns null.
		/// </summary>
		public void Load()
		{
			UserProfileDetails userProfileDetails = null;

			using (var backgroundWorker = new BackgroundWorker()) {

				backgroundWorker.DoWork += (s, args) => {

					using (var pool = new NSAutoreleasePool()) {
						try {

							if (!IsNewUser) {
								userProfileDetails = DataAccessLayer.GetUserProfileDetailsByUserId(AppDelegate.CurrentUser.UserId);
							}

						} catch (Exception ex) {
							ErrorHandling.LogError(ex);
						}
					}
				};

				backgroundWorker.RunWorkerCompleted += (s, args) => {
					try {

						if (userProfileDetails != null) {
							// Only the first name, last name and email reach the form; the
							// password and confirm fields stay empty.
							UserProfileDetails = userProfileDetails;

							FirstNameTextField.StringValue = userProfileDetails.FirstName;
							LastNameTextField.StringValue = userProfileDetails.LastName;
							EmailTextField.StringValue = userProfileDetails.Email;

						} else {
							UserProfileDetails = new UserProfileDetails();
						}

					} catch (Exception ex) {
						ErrorHandling.LogError(ex);
					}
				};

				backgroundWorker.RunWorkerAsync();
			}
		}

		/// <summary>
		/// Every field is checked even after a failure, so all problems are flagged at once. Each
		/// check first resets its field to white with no tooltip, which clears errors from an
		/// earlier attempt.
		/// </summary>
		private bool Validate()
		{
			var success = true;

			FirstNameTextField.BackgroundColor = NSColor.White;
			FirstNameTextField.ToolTip = string.Empty;
			if (string.IsNullOrEmpty(FirstNameTextField.StringValue)) {
				success = false;
				FirstNameTextField.BackgroundColor = NSColor.Red;
				FirstNameTextField.ToolTip = "First Name is Required!";
			}

			LastNameTextField.BackgroundColor = NSColor.White;
			LastNameTextField.ToolTip = string.Empty;
			if (string.IsNullOrEmpty(LastNameTextField.StringValue)) {
				success = false;
				LastNameTextField.BackgroundColor = NSColor.Red;
				LastNameTextField.ToolTip = "Last Name is Required!";
			}

			EmailTextField.BackgroundColor = NSColor.White;
			EmailTextField.ToolTip = string.Empty;
			if (!EmailTextField.StringValue.IsValidEmail()) {
				success = false;
				EmailTextField.BackgroundColor = NSColor.Red;
				EmailTextField.ToolTip = "Please enter a valid email!";
			}

			// An existing user is validated only on names and email; the confirm and password
			// fields are left untouched.
			if (!IsNewUser) {
				return success;	
			}
					

			ConfirmEmailTextField.BackgroundColor = NSColor.White;
			ConfirmEmailTextField.ToolTip = string.Empty;
			if (!ConfirmEmailTextField.StringValue.IsValidEmail()) {
				success = false;
				ConfirmEmailTextField.BackgroundColor = NSColor.Red;
				ConfirmEmailTextField.ToolTip = "Please enter a valid email!";
			} else if (ConfirmEmailTextField.StringValue != EmailTextField.StringValue) {
				success = false;
				ConfirmEmailTextField.BackgroundColor = NSColor.Red;
				ConfirmEmailTextField.ToolTip = "Email and Confirm Email must match!";
			}

			PasswordTextField.BackgroundColor = NSColor.White;
			PasswordTextField.ToolTip = string.Empty;
			if (!PasswordTextField.StringValue.IsValidPassword()) {
				success = false;
				PasswordTextField.BackgroundColor = NSColor.Red;
				PasswordTextField.ToolTip = "Password must be at least 8 characters & 1 digit!";
			}

			ConfirmPasswordTextField.BackgroundColor = NSColor.White;
			ConfirmPasswordTextField.ToolTip = string.Empty;
			if (!ConfirmPasswordTextField.StringValue.IsValidPassword()) {
				success = false;
				ConfirmPasswordTextField.BackgroundColor = NSColor.Red;
				ConfirmPasswordTextField.ToolTip = "Confirm Password must be at least 8 characters & 1 digit!";
			} else if (ConfirmPasswordTextField.StringValue != PasswordTextField.StringValue) {
				success = false;
				ConfirmPasswordTextField.BackgroundColor = NSColor.Red;
				ConfirmPasswordTextField.ToolTip = "Password and Confirm Password must match!";
			}

			return success;
		}

		/// <summary>
		/// Disposes each outlet that is set and nulls it, so a second call skips those already
		/// released.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (ScrollViewerView != null) {
				ScrollViewerView.Dispose();
				ScrollViewerView = null;
			}

			if (ScrollView1 != null) {
				ScrollView1.Dispose();
				ScrollView1 = null;
			}

			if (HeaderImage != null) {
				HeaderImage.Dispose();
				HeaderImage = null;
			}

			if (FirstNameTextField != null) {
				FirstNameTextField.Dispose();
				FirstNameTextField = null;
			}

			if (LastNameTextField != null) {
				LastNameTextField.Dispose();
				LastNameTextField = null;
			}

			if (EmailTextField != null) {
				EmailTextField.Dispose();
				EmailTextField = null;
			}

			if (ConfirmEmailTextField != null) {
				ConfirmEmailTextField.Dispose();
				ConfirmEmailTextField = null;
			}

			if (PasswordTextField != null) {
				PasswordTextField.Dispose();
				PasswordTextField = null;
			}

			if (ConfirmPasswordTextField != null) {
				ConfirmPasswordTextField.Dispose();
				ConfirmPasswordTextField = null;
			}

			if (SubmitButton != null) {
				SubmitButton.Dispose();
				SubmitButton = null;
			}

			if (BusyIndicator != null) {
				BusyIndicator.Dispose();
				BusyIndicator = null;
			}

			if (BackToLoginContainer != null) {
				BackToLoginContainer.Dispose();
				BackToLoginContainer = null;
			}

			if (MainBox != null) {
				MainBox.Dispose();
				MainBox = null;
			}

			if (BoxBG != null) {
				BoxBG.Dispose();
				BoxBG = null;
			}

			if (BoxWhite != null) {
				BoxWhite.Dispose();
				BoxWhite = null;
			}

			if (HeaderField != null) {
				HeaderField.Dispose();
				HeaderField = null;
			}
		}
	}
}
