/*
 * Runs a password-change form with fields for the current password, a new password and its
 * confirmation. On Submit, Validate first checks every field on the UI thread and marks each bad
 * one red with a tooltip. Only a valid form starts a BackgroundWorker, which encrypts and stores
 * the new password. The worker's completion handler restores the button, reports the result and,
 * on success, clears the fields and updates the in-memory current user. The DoWork and completion
 * lambdas share the locals success and pwEncrypted: DoWork writes them, and the completion handler
 * reads them afterwards.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Drawing;

using MonoMac.Foundation;
using MonoMac.AppKit;

using Wellevia.Shared;

namespace Wellevia
{
	[Register ("ChangePasswordController")]
	public class ChangePasswordController : ViewControllerBase
	{
		#region Constructors
		
		// Called when created from unmanaged code
		
		public ChangePasswordController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ChangePasswordController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public ChangePasswordController () : base ("ChangePassword", NSBundle.MainBundle)
		{
			Initialize ();
		}
		
		// Shared initialization code
		
		void Initialize ()
		{
			
		}

		#endregion
		
		#region Public Properties
		
		// Typed view accessor
		public new ChangePassword View 
		{
			get 
			{
				// The cast throws if the nib's root view is not a ChangePassword, so the view
				// class set in the nib must stay ChangePassword.
				return (ChangePassword) base.View;
			}
		}
		
		#endregion
		
		#region Interface Builder
		
		#region Secure Textboxes
		
		/// <summary>
		/// Outlets are assigned when the nib loads, so they are null in the constructors and usable
		/// from AwakeFromNib onward.
		/// </summary>
		[Outlet]
		NSSecureTextField OriginalPassword {get;set;}
		
        [Outlet]
		NSSecureTextField NewPassword {get;set;}
        
        [Outlet]
		NSSecureTextField ConfirmNewPassword {get;set;}
		
		#endregion
		
		#region Buttons
		
		[Outlet]
		NSButton SubmitButton {get;set;}
		
		#endregion

		#region Boxes
		
		[Outlet]
		NSBox BoxWhite {get;set;}
		
		#endregion

		#region Images
		
		[Outlet]
		NSImageView HeaderImage {get;set;}
		
		#endregion
		
		#region Progress Indicators
		
		[Outlet]
		NSProgressIndicator BusyIndicator {get;set;}

		[Action("SubmitButton_Action:")]
		void SubmitButton_Action (NSButton sender)
		{
			try
			{
				// An invalid form returns here before any busy state is set, so the button stays
				// enabled and only the red fields change.
				bool isValid = Validate();
				if (!isValid) {return;}
				
				BusyIndicator.StartAnimation (this);
				// Submit stays disabled until the completion handler runs, so a second click
				// cannot start another save while one is running.
				SubmitButton.Enabled = false;

				bool success = false;
				
				string pwEncrypted = string.Empty;
				// The text is read here, on the calling thread, so that DoWork only uses the
				// captured string and never touches the control.
				string newPassword = NewPassword.StringValue;
				
				using (BackgroundWorker bw = new BackgroundWorker())
				{
					bw.DoWork += (object s, DoWorkEventArgs args) =>
					{
						// A worker thread has no Cocoa autorelease pool of its own, so one is
						// created around any native objects made during the work.
						using (new NSAutoreleasePool())
						{
							try
							{
								// Any exception in the encrypt or save step is logged and leaves
								// success false, which the completion handler reports with the
								// failure alert.
								Wellevia.Shared.Encryption encryption = new Wellevia.Shared.Encryption();
								
								// encrypt the new pw
								pwEncrypted = encryption.EncryptToString(newPassword);
								
								// update the db
								success = DataAccessLayer.ChangeUserPassword(AppDelegate.CurrentUser.UserId, pwEncrypted);
							}
							catch (Exception x)
							{
								ErrorHandling.LogError(x);
							}
						}
					};
					
					bw.RunWorkerCompleted += (object s, RunWorkerCompletedEventArgs args) =>
					{
						try
						{
							// The busy state is undone first, so the form is usable again whether
							// the save worked or not.
							BusyIndicator.StopAnimation (this);
							SubmitButton.Enabled = true;
							
							// On failure the fields and the in-memory password stay as they were,
							// so the user can submit again. On success the in-memory password is
							// replaced with the new encrypted value, and the next Validate
							// compares the original password against it.
							if (!success)
							{
								AppDelegate.RadAlertConfirm("An error occurred while trying to update your password - please contact support@musicapp.example!", Shared.Enums.RadWindowTypes.Alert, NSAlertStyle.Critical);
								return;
							}
							
							// clear out the GUI now that the update was successful
							this.OriginalPassword.StringValue = string.Empty;
							this.NewPassword.StringValue = string.Empty;
							this.ConfirmNewPassword.StringValue = string.Empty;
							
							// update the db success, also update the session for current user so they can use the new password
							AppDelegate.CurrentUser.Password = pwEncrypted;
							
							// alert user
							AppDelegate.RadAlertConfirm("Your password has been updated!", Shared.Enums.RadWindowTypes.Alert, NSAlertStyle.Informational);
							
						}
						catch (Exception x)
						{
							ErrorHandling.LogError(x);
						}
					};
					
					// RunWorkerAsync returns at once, so this action handler finishes before the
					// password has been saved.
					bw.RunWorkerAsync();
				}
				
			}
			catch (Exception x)
			{
				ErrorHandling.LogError (x);
			}
		}

		#endregion

		/// <summary>
		/// Checks all three fields without stopping at the first error, so every bad field is
		/// highlighted at once. Each field is reset to white with no tooltip before its check,
		/// which clears errors left from an earlier attempt.
		/// </summary>
		private bool Validate()
		{
			bool isValid = true;
			
			// compare pw with current pw
			Wellevia.Shared.Encryption welleViaEncryption = new Wellevia.Shared.Encryption();
			// The typed password is encrypted and compared with the encrypted value held on the
			// current user. The check only passes if EncryptToString gives the same output each
			// time for the same input.
			string currentPass = welleViaEncryption.EncryptToString(this.OriginalPassword.StringValue);
			this.OriginalPassword.BackgroundColor = NSColor.White;
			this.OriginalPassword.ToolTip = string.Empty;
			
			if (currentPass != AppDelegate.CurrentUser.Password)
			{
				isValid = false;
				this.OriginalPassword.BackgroundColor = NSColor.Red;
				this.OriginalPassword.ToolTip = "Original Password is not correct!";
			}
			
			// make sure new password is valid
			this.NewPassword.BackgroundColor = NSColor.White;
			this.NewPassword.ToolTip = string.Empty;
			
			// The rule itself is in the IsValidPassword string extension; the tooltip text here
			// and in the confirm check describes that rule.
			if (!this.NewPassword.StringValue.IsValidPassword())
			{
				isValid = false;
				this.NewPassword.BackgroundColor = NSColor.Red;
				this.NewPassword.ToolTip = "New Password must be at least 8 characters & 1 digit!";
			}

			// make sure new password & confirm password are same and valid
			this.ConfirmNewPassword.BackgroundColor = NSColor.White;
			this.ConfirmNewPassword.ToolTip = string.Empty;

			// The match is checked only when the confirmation passes the rule, so the field shows
			// one message at a time. For example, "abc" in the confirmation gets the length
			// message even if the new password differs.
			if (!this.ConfirmNewPassword.StringValue.IsValidPassword())
			{
				isValid = false;
				this.ConfirmNewPassword.BackgroundColor = NSColor.Red;
				this.ConfirmNewPassword.ToolTip = "Confirm New Password must be at least 8 characters & 1 digit!";
			}
			else if (this.ConfirmNewPassword.StringValue != this.NewPassword.StringValue)
			{
				isValid = false;
				this.ConfirmNewPassword.BackgroundColor = NSColor.Red;
				this.ConfirmNewPassword.ToolTip = "New Password and Confirm New Password must match!";
			}
			
			return isValid;
		}
		
		/// <summary>
		/// Disposes each outlet's managed wrapper and sets it to null; the null checks make a
		/// second call do nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (HeaderImage != null)
			{
				HeaderImage.Dispose ();
				HeaderImage = null;
			}
			
			if (OriginalPassword != null)
			{
				OriginalPassword.Dispose ();
				OriginalPassword = null;
			}
			
			if (NewPassword != null)
			{
				NewPassword.Dispose ();
				NewPassword = null;
			}
			
			if (ConfirmNewPassword != null)
			{
				ConfirmNewPassword.Dispose ();
				ConfirmNewPassword = null;
			}
			
			if (SubmitButton != null)
			{
				SubmitButton.Dispose ();
				SubmitButton = null;
			}
			
			if (BoxWhite != null)
			{
				BoxWhite.Dispose ();
				BoxWhite = null;
			}
			
			if (BusyIndicator != null)
			{
				BusyIndicator.Dispose ();
				BusyIndicator = null;
			}
		}
		#endregion
		
		#region NSView Overrides
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			
			try 
			{
				// This runs after the outlets are connected, so HeaderImage and BoxWhite are set
				// by the time it runs.
				this.HeaderImage.Image = new NSImage (ImageHelper.WelleviaLogo);
				
				// The header line is a strip 400 wide and 3 high, placed at (20, 221) inside
				// BoxWhite's coordinates.
				CustomBox customBox =new CustomBox(Shared.Enums.CustomBoxTypes.HeaderLine)
				{
					Frame = new System.Drawing.RectangleF(20, 221,400,3),
				};
				BoxWhite.AddSubview(customBox);
			}
			catch (Exception x)
			{
				ErrorHandling.LogError (x);
			}
		}

		#endregion
	}
}
