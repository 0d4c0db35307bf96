using System;
using System.Linq;

using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.QTKit;
using MonoMac.ObjCRuntime;

using Wellevia.Shared;
using Wellevia.WelleviaWeb;


namespace Wellevia
{
	[MonoMac.Foundation.RegisterAttribute("MainWindowController")]
	public class MainWindowController : MonoMac.AppKit.NSWindowController
	{	
		#region Fields

		private bool _IsEnabled;

		private MainWindowDelegate _MainWindowDelegate;
		private NSViewController _Controller;

		#endregion
		
		#region Constructors
		
		// Called when created from unmanaged code
		public MainWindowController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[MonoMac.Foundation.ExportAttribute ("initWithCoder:")]
		public MainWindowController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public MainWindowController () : base ("MainWindow")
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
			// Created once per controller and assigned in WindowDidLoad. The field keeps a managed
			// reference to the delegate for as long as the window uses it.
			this._MainWindowDelegate = new MainWindowDelegate ();
		}

		#endregion
		
		#region Properties

		/// <summary>
		/// Exported so nib bindings can observe it. The equality check skips notifications when the
		/// value does not change.
		/// </summary>
		[MonoMac.Foundation.ExportAttribute ()]
		public bool IsEnabled {
			get {
				return this._IsEnabled;
			}
			set {
				if (value == this._IsEnabled) {
					return;
				}

				// The field is assigned before SetValueForKey. If the key-value call re-enters
				// this setter, the equality check returns at once instead of recursing.
				this._IsEnabled = value;
				this.SetValueForKey ((NSString) value.ToString (), new NSString ("IsEnabled"));
			}
		}
		
		public new MainWindow Window {
			get {
				return (MainWindow) base.Window;
			}
		}

		/// <summary>
		/// Assigning the same instance does nothing. Otherwise the old controller is disposed
		/// first, then the new one's view becomes the window content. Assigning null disposes the
		/// old one and then throws on reading View.
		/// </summary>
		public NSViewController Controller {
			get {
				return this._Controller;
			}
			set {
				if (value == this._Controller) {
					return;
				}

				if (this._Controller != null) {
					this._Controller.Dispose ();
				}

				this._Controller = value;
				base.Window.ContentView = this._Controller.View;
			}
		}

		/// <summary>
		/// Returns null when no controller is set or the current one is not a HomeController.
		/// </summary>
		public HomeController ControllerHome {
			get {
				if (this._Controller == null) {
					return null;
				}
				return (this._Controller as HomeController);
			}
		}
		
		#endregion

		#region Outlets

		[MonoMac.Foundation.OutletAttribute]
		private MonoMac.AppKit.NSButton Button1 { get; set; }

		[MonoMac.Foundation.OutletAttribute]
		private MonoMac.AppKit.NSTextField Label1 { get; set; }

		[MonoMac.Foundation.OutletAttribute]
		private MonoMac.QTKit.QTMovieView QuickTimePlayer1 { get; set; }

		[MonoMac.Foundation.OutletAttribute]
		private MonoMac.AppKit.NSTabView PreviewTab { get; set; }

		[MonoMac.Foundation.OutletAttribute]
		private MonoMac.AppKit.NSScrollView ScrollView1 { get; set; }

		[MonoMac.Foundation.OutletAttribute]
		private MonoMac.Foundation.NSObject CTTabView1 { get; set; }

		[MonoMac.Foundation.OutletAttribute]
		private MonoMac.Foundation.NSObject CTBrowser1 { get; set; }

		[MonoMac.Foundation.OutletAttribute]
		private MonoMac.AppKit.NSView CustomView1 { get; set; }

		[MonoMac.Foundation.OutletAttribute]
		private MonoMac.Foundation.NSObject MMTabBarView1 { get; set; }

		#endregion

		#region Public

        public override void WindowDidLoad()
        {
            Window.Delegate = this._MainWindowDelegate;
        }
        #endregion
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			
			// The flag is set before account creation even starts, so every later launch opens the
			// login screen whether or not an account was made.
			if (Wellevia.AppDelegate.CurrentUserSettings.IsFirstRunCompleted) {
				this.LoginConnect ();
			} else {
				Wellevia.AppDelegate.CurrentUserSettings.IsFirstRunCompleted = true;
				this.NewAccountConnect ();
			}
			
		}
		
		
		[MonoMac.Foundation.ActionAttribute("Button1Clicked:")]
		private void Button1Clicked (MonoMac.AppKit.NSButton sender)
		{
			try {
				this.LoginConnect ();
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}
		
		#region Login
		
		//Login
		protected void LoginController_LoginCompleted (object sender, EventArgs e)
		{
			try {
				// Handlers are detached before the new controller is assigned, because assigning
				// it disposes the sender.
				this.LoginDisconnect (sender as LoginController);
				
				HomeController Home = new HomeController ();
				Controller = Home;
				
				// The alert comes after the home view is in place. Login still completes and
				// IsEnabled is still set.
				if (AppDelegate.ErrorCode == ErrorCodes.SingleActiveTrialPerMachine) {
					AppDelegate.RadAlertConfirm ("There is already a trial account on this machine - please Shift to Pro to use this software.", Wellevia.Shared.Enums.RadWindowTypes.Alert, NSAlertStyle.Critical);
				}
				
				// Set once a login finishes. It stays false while only login or account screens
				// have been shown.
				this.IsEnabled = true;
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}
		
		protected void LoginController_CreateAccountClicked (object sender, EventArgs e)
		{
			this.LoginDisconnect (sender as LoginController);
			this.NewAccountConnect ();
		}
		
		protected void LoginController_ForgotPasswordClicked (object sender, EventArgs e)
		{
			this.LoginDisconnect (sender as LoginController);
			this.ForgotPasswordConnect ();
		}
		
		protected void ForgotPassword_BackToLoginClicked (object sender, EventArgs e)
		{
			this.ForgotPasswordDisconnect (sender as ForgotPasswordController);
			this.LoginConnect ();
		}
		
		//Login with Facebook
		protected void LoginController_FacebookLoginClicked (object sender, EventArgs e)
		{
			this.LoginDisconnect (sender as LoginController);
			this.LoginFacebookConnect ();
		}
		
		protected void LoginFacebook_LoginCompleted (object sender, EventArgs e)
		{
			try {
				this.LoginFacebookDisconnect (sender as LoginFacebookController);
				
				HomeController Home = new HomeController ();
				Controller = Home;
				
				if (AppDelegate.ErrorCode == ErrorCodes.SingleActiveTrialPerMachine) {
					AppDelegate.RadAlertConfirm ("There is already a trial account on this machine - please Shift to Pro to use this software.", Wellevia.Shared.Enums.RadWindowTypes.Alert, NSAlertStyle.Critical);
				}
				
				this.IsEnabled = true;
			} catch (Exception ex) {
				ErrorHandling.LogError (ex);
			}
		}
		
		protected void LoginFacebook_BackToLoginClicked (object sender, EventArgs e)
		{
			this.LoginFacebookDisconnect (sender as LoginFacebookController);
			this.LoginConnect ();
		}
		
		#endregion
		
		#region New Account
		
		//New Account
		private void ProfileDetails_BackToLoginClicked (object sender, EventArgs e)
		{
			ProfileDetailsController Profile = sender as ProfileDetailsController;
			
			this.NewAccountDisconnect (Profile);
			this.LoginConnect ();
		}
		
		private void ProfileDetails_NewAccountCreated (object sender, EventArgs e)
		{
			ProfileDetailsController Profile = sender as ProfileDetailsController;
			
			this.NewAccountDisconnect (Profile);
			// LoginConnect returns the new controller, so the new account can be logged in
			// straight away.
			LoginController Login = this.LoginConnect ();
			
			Shared.Encryption Encryption = new Shared.Encryption ();
			// The profile keeps the password encrypted, and PerformLogin is given the decrypted
			// text.
			string Password = Encryption.DecryptString (Profile.UserProfileDetails.Password);
			
			Login.PerformLogin (Profile.UserProfileDetails.Email, Password);
		}
		
		#endregion
		
		#region Connect
		
		private void LoginFacebookConnect ()
		{
			// Passing false keeps the Back to Login link, since this screen is reached from the
			// login screen.
			LoginFacebookController Login = new LoginFacebookController (false);
			
			Login.BackToLoginClicked += this.LoginFacebook_BackToLoginClicked;
			Login.LoginCompleted += this.LoginFacebook_LoginCompleted;
			
			Controller = Login;
		}
		
		private void LoginFacebookDisconnect (LoginFacebookController controller)
		{
			if (controller == null) {
				return;
			}
			
			controller.BackToLoginClicked -= this.LoginFacebook_BackToLoginClicked;
		}
		
		private void ForgotPasswordConnect ()
		{
			ForgotPasswordController Forgot = new ForgotPasswordController ();
			
			Forgot.BackToLoginClicked += this.ForgotPassword_BackToLoginClicked;
			
			Controller = Forgot;
		}
		
		private void ForgotPasswordDisconnect (ForgotPasswordController controller)
		{
			if (controller == null) {
				return;
			}
			
			controller.BackToLoginClicked -= this.ForgotPassword_BackToLoginClicked;
		}
		
		/// <summary>
		/// Every path back to login builds a fresh controller here instead of reusing an earlier
		/// one.
		/// </summary>
		private LoginController LoginConnect ()
		{
			LoginController Login = new LoginController ();
			Login.LoginCompleted += delegate(object sender, EventArgs e) {
			}; //Hack for Mono - The controller isn't being disposed properly.
			
			Login.LoginCompleted += this.LoginController_LoginCompleted;
			Login.CreateAccountClicked += this.LoginController_CreateAccountClicked;
			Login.ForgotPasswordClicked += this.LoginController_ForgotPasswordClicked;
			Login.FacebookLoginClicked += this.LoginController_FacebookLoginClicked;
			
			Controller = Login;
			return Login;
		}
		
		private void LoginDisconnect (LoginController controller)
		{
			if (controller == null) {
				return;
			}
			
			controller.LoginCompleted -= this.LoginController_LoginCompleted;
			controller.CreateAccountClicked -= this.LoginController_CreateAccountClicked;
			controller.ForgotPasswordClicked -= this.LoginController_ForgotPasswordClicked;
			controller.FacebookLoginClicked -= this.LoginController_FacebookLoginClicked;
			
		}
		
		private void NewAccountConnect ()
		{
			ProfileDetailsController Profile = new ProfileDetailsController ();
			Profile.BackToLoginClicked += this.ProfileDetails_BackToLoginClicked;
			Profile.NewAccountCreated += this.ProfileDetails_NewAccountCreated;
			
			Controller = Profile;
		}
		
		private void NewAccountDisconnect (ProfileDetailsController controller)
		{
			if (controller == null) {
				return;
			}
			
			controller.BackToLoginClicked -= this.ProfileDetails_BackToLoginClicked;
			controller.NewAccountCreated -= this.ProfileDetails_NewAccountCreated;
		}
		
		#endregion
		
		#region Dispose
		
		private void ReleaseDesignerOutlets ()
		{
			if (this.Button1 != null) {
				this.Button1.Dispose ();
				this.Button1 = null;
			}
			
			if (this.Label1 != null) {
				this.Label1.Dispose ();
				this.Label1 = null;
			}
			
			if (this.QuickTimePlayer1 != null) {
				this.QuickTimePlayer1.Dispose ();
				this.QuickTimePlayer1 = null;
			}
			
			if (this.PreviewTab != null) {
				this.PreviewTab.Dispose ();
				this.PreviewTab = null;
			}
			
			if (this.ScrollView1 != null) {
				this.ScrollView1.Dispose ();
				this.ScrollView1 = null;
			}
			
			if (this.CTTabView1 != null) {
				this.CTTabView1.Dispose ();
				this.CTTabView1 = null;
			}
			
			if (this.CTBrowser1 != null) {
				this.CTBrowser1.Dispose ();
				this.CTBrowser1 = null;
			}
			
			if (this.CustomView1 != null) {
				this.CustomView1.Dispose ();
				this.CustomView1 = null;
			}
			
			if (this.MMTabBarView1 != null) {
				this.MMTabBarView1.Dispose ();
				this.MMTabBarView1 = null;
			}
		}
		
		#endregion
	}
}
