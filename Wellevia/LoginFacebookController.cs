/*
 * Runs a Facebook OAuth login inside an embedded WebView and turns the redirect into an app login.
 * AwakeFromNib points the web view at the OAuth dialog and hooks server redirects. The redirect
 * handler parses the URL's query or fragment and passes a token, an expiry and an error to Login.
 * Login stores the session through FacebookHelper. Then it either finishes at once in
 * Facebook-only mode or authorizes against the service on a background worker, creating a new
 * account when the service answers "not found". The owner learns the outcome through the
 * BackToLoginClicked and LoginCompleted events.
 */
using System;
using System.Linq;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.WebKit;
using Wellevia.Shared;
using System.ComponentModel;
using Wellevia.WelleviaWeb;
using System.Drawing;
using System.Collections.Specialized;
using System.Web;

namespace Wellevia
{
    [Register("LoginFacebookController")]
    public class LoginFacebookController : NSViewController
    {

        #region Properties
        private SongViewModel _SongToShare;
        public SongViewModel SongToShare
        {
            get { return _SongToShare; }
            set { _SongToShare = value; }
        }
		
		private LinkButton _BackToLoginButton;
		public LinkButton BackToLoginButton {
			get { return _BackToLoginButton; }
			set { _BackToLoginButton = value; }
		}
		
		/// <summary>
		/// Read in AwakeFromNib to skip the back button and in Login to skip service authorization,
		/// so it has to hold its final value before the view loads.
		/// </summary>
		private bool _IsFacebookOnlyLogin;
		public bool IsFacebookOnlyLogin {
			get { return _IsFacebookOnlyLogin; }
			set { _IsFacebookOnlyLogin = value; }
		}

        private WebView webView1;
        [Outlet]
        private WebView WebView1 {
            get { return webView1; }
            set { webView1 = value; }
        }

        private NSView backToLoginContainer;
        [Outlet]
        private NSView BackToLoginContainer {
            get { return backToLoginContainer; }
            set { backToLoginContainer = value; }
        }

        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public LoginFacebookController(IntPtr handle) : base(handle)
        {
            Initialize();
        }
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public LoginFacebookController(NSCoder coder) : base(coder)
        {
            Initialize();
        }
        // Call to load from the XIB/NIB file
        public LoginFacebookController(bool isFacebookOnlyLogin = false) : base("LoginFacebook", NSBundle.MainBundle)
        {
            // Assigned before anything touches View, because the view and its AwakeFromNib load
            // only on first access, and they read this flag.
            IsFacebookOnlyLogin = isFacebookOnlyLogin;
            Initialize();
        }

        #endregion

        //strongly typed view accessor
        public new LoginFacebook View
        {
            get
            {
                return (LoginFacebook)base.View;
            }

        }

        
        #region Event Handlers
		
		/// <summary>
		/// Raised by the back button, by an error in the OAuth redirect, and when a new Facebook
		/// user says they already have an account.
		/// </summary>
		public event EventHandler<EventArgs> BackToLoginClicked;
		public event EventHandler<EventArgs> LoginCompleted;

		#endregion
        
		#region Platform Specific
		
        // Shared initialization code
        void Initialize()
        {
            
        }

        #endregion

        #region View Lifecycle

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            try
            {
                if (!IsFacebookOnlyLogin)
                {
                    // The button gets a 105 by 20 frame at the container's origin.
                    BackToLoginButton = new LinkButton(new RectangleF(0, 0, 105, 20), "Back to Login");
                    BackToLoginButton.Activated += BackToLoginButton_Activated;
                    BackToLoginContainer.AddSubview(BackToLoginButton);
                }

                // The request asks for response_type=token, so the token comes back in the URL
                // fragment after '#' and not in the query string.
                WebView1.MainFrameUrl = "https://www.facebook.com/dialog/oauth?client_id=YOUR_FACEBOOK_APP_ID&redirect_uri=https://www.songapp.example/facebookloginresult.htm&scope=publish_actions&response_type=token";
                // Runs on every server redirect during a provisional load, and it reads the
                // current address from WebView1.MainFrameUrl rather than from the event arguments.
                WebView1.ReceivedServerRedirectForProvisionalLoad += (sender, e) =>
                    {
                        // USER DENIED OR SOME ERROR OCCURRED
                        var accessToken = string.Empty;
                        var expiresIn = 0;

                        string querystring = string.Join(string.Empty, WebView1.MainFrameUrl.Split('?').Skip(1));
                        NameValueCollection nameValueCollection = HttpUtility.ParseQueryString(querystring);

                        // Any error key ends the handler here, so the fragment is never examined.
                        if (nameValueCollection.AllKeys.Contains("error"))
                        {
                            Login(string.Empty,  0, nameValueCollection["error"]);
                            return;
                        }

                        // THIS CASE OCCURS WHEN FB REDIRECTS US TO THEIR SERVER WHICH REDIRECTS US BACK 
                        // WITH access_token=ACCESS_TOKEN&expires_in=EXPIRES_IN AFTER THE #
                        querystring = string.Join(string.Empty, WebView1.MainFrameUrl.Split('#').Skip(1));
                        // For "...facebookloginresult.htm#access_token=ABC&expires_in=3600" the
                        // fragment parses to access_token "ABC" and expires_in "3600".
                        nameValueCollection = HttpUtility.ParseQueryString(querystring);

                        if (nameValueCollection.AllKeys.Contains("access_token"))
                        {
                            accessToken = nameValueCollection["access_token"];
                        }
                        if (nameValueCollection.AllKeys.Contains("expires_in"))
                        {
                            // If the text does not parse, TryParse writes 0 into expiresIn, so a
                            // bad or missing expiry reaches Login as 0.
                            int.TryParse(nameValueCollection["expires_in"], out expiresIn);
                        }

                        // Every redirect without an error key gets here, including ones with no
                        // token, which call Login with an empty token and 0. Whether the flow
                        // stops at that point depends on FacebookHelper.IsValidSession.
                        Login(accessToken, expiresIn, string.Empty);
                    };
            }
            catch (Exception ex)
            {
                // Only exceptions thrown while setting up the button, the URL and the subscription
                // land here, because the redirect lambda runs later, outside this try.
                ErrorHandling.LogError(ex);
            }            
        }

		#endregion

		#region UI Event Handlers

		protected void BackToLoginButton_Activated (object sender, EventArgs e)
		{
			BackToLoginClicked.RaiseSafe(sender, e);
		}
		
		#endregion

		#region Public
	
		/// <summary>
		/// A non-empty error skips FacebookHelper entirely and sends the user back to the login
		/// screen.
		/// </summary>
		public void Login(string accessToken, int expiresInSeconds, string error)
        {
            if (!string.IsNullOrEmpty(error))
            {
                BackToLoginClicked.RaiseSafe(this, EventArgs.Empty);
                return;
            }

            FacebookHelper.Login(accessToken, expiresInSeconds);

            // An invalid session ends the call without raising either event.
            if (!FacebookHelper.IsValidSession())
                return;

            if (IsFacebookOnlyLogin)
            {
                LoginCompleted.RaiseSafe(this, EventArgs.Empty);
                return;
            }

            // DoWork writes result and RunWorkerCompleted reads it after the work finishes.
            // Judging by the completion handler, an empty string means success, "not found" means
            // no linked account, and other text is a message from the service.
            var result = string.Empty;
            using (var bg = new BackgroundWorker())
            {
                bg.DoWork += (s, args) =>
                {
                    // The pool gives Cocoa objects created on the worker thread a place to be
                    // autoreleased.
                    using (var pool = new NSAutoreleasePool())
                    {
                        try
                        {
                            result = DataAccessLayer.AuthorizeFacebook(FacebookHelper.FacebookId, FacebookHelper.AccessToken, FacebookHelper.Expires);
                           
                        }
                        catch (Exception ex)
                        {
                            ErrorHandling.LogError(ex);
                        }                        
                    } 
                };

                bg.RunWorkerCompleted += (s, args) =>
                {
                    if (result == "not found")
                    {
                        // NEW FACEBOOK USER
                        var answer = AppDelegate.RadAlertConfirm("Do you already have a Wellevia account?", Wellevia.Shared.Enums.RadWindowTypes.Confirm);
                        // An existing user has to sign in once with their username and password to
                        // link the accounts, so the flow returns to the main login instead of
                        // creating a user.
                        if (answer == true)
                        {
                            AppDelegate.RadAlertConfirm("Please login with your wellevia username and password ONCE so that we can link your Facebook account.", Wellevia.Shared.Enums.RadWindowTypes.Alert);

                            // BACK TO MAIN LOGIN PAGE
                            BackToLoginClicked.RaiseSafe(this, EventArgs.Empty);

                            return;
                        }

                        // The new account gets a random password, encrypted before it goes into
                        // the ClientUser, and the user keeps signing in through Facebook.
                        var randPw = StringExtensions.GeneratePassword();
                        var encrypt = new Encryption();
                        randPw = encrypt.EncryptToString(randPw);

                        var user = new ClientUser()
                        {
                            FirstName = FacebookHelper.FirstName,
                            LastName = FacebookHelper.LastName,
                            Email = FacebookHelper.Username,
                            Password = randPw,
                            FacebookId = FacebookHelper.FacebookId,
                            FacebookAccessToken = FacebookHelper.AccessToken,
                            FacebookAccessExpires = FacebookHelper.Expires
                        };

                        // This call runs inside the completion handler rather than on the worker.
                        // Its result replaces the "not found" value, and an empty result then
                        // falls through to LoginCompleted below.
                        result = DataAccessLayer.CreateFacebookUser(user);

                        if (!string.IsNullOrEmpty(result))
                        {
                            AppDelegate.RadAlertConfirm("There was a problem creating an account for you - please contact support@songapp.example and we will quickly resolve this issue.", Wellevia.Shared.Enums.RadWindowTypes.Alert, NSAlertStyle.Critical);
                            return;
                        }
                    }

                    // The check ignores case, so "Error: timeout" and "ERROR" both end the flow
                    // here with no alert and no event.
                    if (result.ToLower().Contains("error"))
                    {
                        return;
                    }

                    // ERROR CODE RETURNED FROM SERVICE
                    if (!string.IsNullOrEmpty(result))
                    {
                        // Any other non-empty reply from the service is shown to the user as a
                        // warning, and login does not complete.
                        AppDelegate.RadAlertConfirm(result, Wellevia.Shared.Enums.RadWindowTypes.Alert, NSAlertStyle.Warning);
                    }
                    else
                    {
                        LoginCompleted.RaiseSafe(this, EventArgs.Empty);
                    }
                };

                bg.RunWorkerAsync();
            }

        }

		#endregion

        /// <summary>
        /// Disposes each outlet and clears its field, so a second call finds nulls and does
        /// nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (WebView1 != null)
            {
                WebView1.Dispose();
                WebView1 = null;
            }

            if (BackToLoginContainer != null)
            {
                BackToLoginContainer.Dispose();
                BackToLoginContainer = null;
            }
        }
    }
}
