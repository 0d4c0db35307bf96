/*
 * Collects a card number, security code, card type and expiry through fields built in code, checks
 * them locally, then sends them to the server on a background worker and reports the outcome in
 * alerts. AwakeFromNib places the input controls into outlet containers, and the first three
 * number groups pass focus forward through their MaxLengthReached events. SubmitButton_Action runs
 * three gates in order (per-field required checks, the card-number check against the chosen type,
 * then the expiry check) and stops at the first gate that fails. NumericTextField and
 * CustomComboBox paint themselves white or red with a tooltip, either from their own Validate or
 * from a result passed to SetIsValid.
 */
using System;
using System.Linq;
using System.Drawing;
using System.ComponentModel;

using MonoMac.Foundation;
using MonoMac.AppKit;

using Wellevia.Shared;
using Wellevia.Shared.Enums;
using Wellevia.WelleviaWeb;
using Wellevia.Audio;

namespace Wellevia
{
    [Register ("PaymentDetailsController")]
    public partial class PaymentDetailsController : ViewControllerBase 
	{		
		#region Private Variables

        /// <summary>
        /// Four number groups, each required to hold exactly four digits, joined in order on submit
        /// into one sixteen-digit string.
        /// </summary>
        private NumericTextField _CC1Field;
        private NumericTextField _CC2Field;
        private NumericTextField _CC3Field;
        private NumericTextField _CC4Field;
        /// <summary>
        /// Security code, which NumericTextField.Validate requires to be exactly three digits.
        /// </summary>
        private NumericTextField _CVCField;

		/// <summary>
		/// Card type list; when the number is checked, its text with spaces removed is parsed as a
		/// CardType.
		/// </summary>
		private CustomComboBox _CCTypes;
        private CustomComboBox _CCMonths;
        private CustomComboBox _CCYears;

		#endregion

		#region Constructors

        // Called when created from unmanaged code
        public PaymentDetailsController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
        public PaymentDetailsController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		// Call to load from the XIB/NIB file
		public PaymentDetailsController () : base ("PaymentDetails", NSBundle.MainBundle)
		{
			// Loads the PaymentDetails nib from the main bundle; all three construction paths
			// share Initialize.
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}

		#endregion

		//strongly typed view accessor
		public new PaymentDetails View {
			get {
				// Throws InvalidCastException if the loaded root view is not a PaymentDetails.
				return (PaymentDetails)base.View;
			}
		}
		
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Controls are created here and placed in the outlet containers; if any step throws,
            // the error is logged, and every control after that step stays uncreated with its
            // field left null.
            try
            {
           
                _CC1Field = new NumericTextField(new RectangleF(0F, 0F, 40F, 22F)) { MaxLength = 4 };
                // Groups one to three each move focus to the next group once full; group four and
                // the security code have no follow-on field.
                _CC1Field.MaxLengthReached += new EventHandler<EventArgs>(CC1Field_MaxLengthReached);
                CC1Container.AddSubview(_CC1Field);

                _CC2Field = new NumericTextField(new RectangleF(0F, 0F, 40F, 22F)) { MaxLength = 4 };
                _CC2Field.MaxLengthReached += new EventHandler<EventArgs>(CC2Field_MaxLengthReached);
                CC2Container.AddSubview(_CC2Field);

                _CC3Field = new NumericTextField(new RectangleF(0F, 0F, 40F, 22F)) { MaxLength = 4 };
                _CC3Field.MaxLengthReached += new EventHandler<EventArgs>(CC3Field_MaxLengthReached);
                CC3Container.AddSubview(_CC3Field);

                _CC4Field = new NumericTextField(new RectangleF(0F, 0F, 40F, 22F)) { MaxLength = 4 };
                CC4Container.AddSubview(_CC4Field);

                _CVCField = new NumericTextField(new RectangleF(0F, 0F, 40F, 22F)) { MaxLength = 3 };
                CVCContainer.AddSubview(_CVCField);


                // ValidateCreditCardNumber strips the spaces from the chosen text, e.g. "Master
                // Card" becomes "MasterCard", before parsing it as a CardType.
                _CCTypes = new CustomComboBox(new RectangleF(0F, 0F, 157F, 22F)) { IsRequired = true };
                _CCTypes.Add(new NSString("American Express"), new NSString("Bank Card"), new NSString("Diners Club"), new NSString("Discover"), 
                    new NSString("JCB"), new NSString("Master Card"), new NSString("Visa"));
                CCTypeContainer.AddSubview(_CCTypes);

                _CCMonths = new CustomComboBox(new RectangleF(0F, 0F, 60F, 22F)) { IsRequired = true };
                // Months are listed as 1 to 12 without leading zeros, and ValidateExpiration
                // builds its date text from this form.
                for (int i = 1; i <= 12; i++)
                {
                    _CCMonths.Add(new NSString(i.ToString()));
                }
                CCExpiresMonthContainer.AddSubview(_CCMonths);

                _CCYears = new CustomComboBox(new RectangleF(0F, 0F, 70F, 22F)) { IsRequired = true };
                // Six years are listed, the current one and the next five, read from the local
                // clock when the view loads.
                for (int i = 0; i <= 5; i++)
                {
                    _CCYears.Add(new NSString(DateTime.Now.AddYears(i).Year.ToString()));
                }
                CCExpiresYearContainer.AddSubview(_CCYears);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        /// <summary>
        /// Fires once group one holds four digits, so typing continues straight into group two.
        /// </summary>
        protected void CC1Field_MaxLengthReached(object sender, EventArgs e)
        {
            try
            {
                _CC2Field.BecomeFirstResponder();
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        protected void CC2Field_MaxLengthReached(object sender, EventArgs e)
        {
            try
            {
                _CC3Field.BecomeFirstResponder();
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        protected void CC3Field_MaxLengthReached(object sender, EventArgs e)
        {
            try
            {
                _CC4Field.BecomeFirstResponder();
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        partial void SubmitButton_Action(NSButton sender)
        {
            try
            {
                // Every control is validated even after one fails, so all empty or short fields
                // turn red in the same click rather than one per click.
                bool isValid = true;

                if (!_CCTypes.Validate())
                {
                    isValid = false;
                }

                if (!_CC1Field.Validate())
                {
                    isValid = false;
                }

                if (!_CC2Field.Validate())
                {
                    isValid = false;
                }

                if (!_CC3Field.Validate())
                {
                    isValid = false;
                }

                if (!_CC4Field.Validate())
                {
                    isValid = false;
                }

                if (!_CVCField.Validate())
                {
                    isValid = false;
                }

                if (!_CCMonths.Validate())
                {
                    isValid = false;
                }

                if (!_CCYears.Validate())
                {
                    isValid = false;
                }

                if (!_CCMonths.Validate())
                {
                    isValid = false;
                }

                if (!_CCYears.Validate())
                {
                    isValid = false;
                }

                if (!isValid)
                    return;

                // Reached only when every group holds four digits, so the joined number has
                // sixteen digits, e.g. 1234+5678+9012+3456 gives "1234567890123456".
                string creditCardNumber = _CC1Field.StringValue + _CC2Field.StringValue + _CC3Field.StringValue + _CC4Field.StringValue;
                // An empty string means the number passed; any other text serves both as the
                // failure flag and as the tooltip.
                string validationResult = ValidateCreditCardNumber(creditCardNumber);
                isValid = string.IsNullOrEmpty(validationResult);
                // All four groups share one outcome because the check covers the whole number, not
                // a single group.
                _CC1Field.SetIsValid(isValid, validationResult);
                _CC2Field.SetIsValid(isValid, validationResult);
                _CC3Field.SetIsValid(isValid, validationResult);
                _CC4Field.SetIsValid(isValid, validationResult);

                if (!isValid)
                    return;

                // Selected values are read after the required checks and fall back to empty text
                // when nothing is selected; an empty month then fails ValidateExpiration.
                string ccMonth = ((_CCMonths.SelectedValue != null) ? _CCMonths.SelectedValue.ToString() : string.Empty);

                string ccYear = ((_CCYears.SelectedValue != null) ? _CCYears.SelectedValue.ToString() : string.Empty);

                string ccCVC = ((_CVCField.StringValue != null) ? _CVCField.StringValue : string.Empty);

                // Month and year are marked together with the same tooltip, since the expiry is
                // judged as one date.
                isValid = ValidateExpiration(ccMonth, ccYear);
                _CCMonths.SetIsValid(isValid, "Expired");
                _CCYears.SetIsValid(isValid, "Expired");

                if (!isValid)
                    return;

                // The button stays disabled and the indicator spins until RunWorkerCompleted
                // restores both, which blocks a second submit while a request is running.
                SubmitButton.Enabled = false;
                BusyIndicator.StartAnimation(this);

                // The request copies identity fields from the current user and adds the four card
                // values, each passed through EncryptPassword before it is placed on the request.
                var clientUser = new Wellevia.WelleviaWeb.ClientUser()
                {
                    UserId = AppDelegate.CurrentUser.UserId,
                    StripeUserId = AppDelegate.CurrentUser.StripeUserId, 
                    Email = AppDelegate.CurrentUser.Email,
                    MachineId = AppDelegate.CurrentUser.MachineId,
                    Username = AppDelegate.CurrentUser.Username,
                    Password = AppDelegate.CurrentUser.Password,
                    CCCVC = ccCVC.EncryptPassword(),
                    CCExpirationMonth = ccMonth.EncryptPassword(),
                    CCExpirationYear = ccYear.EncryptPassword(),
                    CCNumber = creditCardNumber.EncryptPassword()
                };

                // Captured before the request so that the completion handler can tell a first
                // upgrade from a card update, even after CurrentUser has been replaced.
                var isPaidOriginal = AppDelegate.IsCurrentUserPaid;

                using (var bw = new BackgroundWorker())
                {
                    // Runs on a thread-pool thread; the autorelease pool scopes any Cocoa objects
                    // created during the server call to that thread.
                    bw.DoWork += (s, args) =>
                    {
                        using (new NSAutoreleasePool())
                        {
                            try
                            {
                                // The reply replaces clientUser, which the completion handler
                                // reads; if the call throws, the exception is logged and
                                // clientUser stays the request object.
                                clientUser = DataAccessLayer.UpgradeFromWellevia(clientUser);

                                if (clientUser != null)
                                {
                                    // validationResult is empty at this point, because the earlier
                                    // gates would have returned otherwise; the server's
                                    // ErrorMessage now decides the first branch of the completion
                                    // handler.
                                    validationResult = clientUser.ErrorMessage;

                                    // CurrentUser is replaced only by a paid reply, so a failed
                                    // attempt keeps the previous user.
                                    if (clientUser.IsPaid)
                                    {
                                        AppDelegate.CurrentUser = clientUser;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                ErrorHandling.LogError(ex);
                            }
                        }
                    };

                    // BackgroundWorker raises this through the SynchronizationContext captured by
                    // RunWorkerAsync, and that is where the button and the indicator are restored.
                    bw.RunWorkerCompleted += (s, args) =>
                    {
                        try
                        {
                            BusyIndicator.StopAnimation(this);
                            SubmitButton.Enabled = true;

                            // Outcomes are checked in this order: a server error message first,
                            // then a null reply, then an unpaid reply; only a paid reply counts as
                            // success.
                            if (!string.IsNullOrEmpty(validationResult))
                            {
                                AppDelegate.RadAlertConfirm("We were unable to process your credit card.  Please double check information and try again.", RadWindowTypes.Alert, NSAlertStyle.Warning);
                            }
                            else
                            {
                                if (clientUser == null)
                                {
                                    AppDelegate.RadAlertConfirm("There was a technical issue with your request - please contact support@helpdesk.example", RadWindowTypes.Alert, NSAlertStyle.Warning);
                                }
                                else if (!clientUser.IsPaid)
                                {
                                    AppDelegate.RadAlertConfirm("We were unable to process your credit card.  Please double check information and try again.", RadWindowTypes.Alert, NSAlertStyle.Warning);
                                }
                                else
                                {
                                    // The success text depends on the paid state captured before
                                    // the request: unpaid before means an upgrade, paid before
                                    // means a card update.
                                    if (!isPaidOriginal)
                                    {
                                        AppDelegate.RadAlertConfirm("Congratulations you have successfully upgraded to Wellevia Pro!", RadWindowTypes.Alert, NSAlertStyle.Informational);
                                    }
                                    else
                                    {
                                        AppDelegate.RadAlertConfirm("Your credit card information has been updated!", RadWindowTypes.Alert, NSAlertStyle.Informational);
                                    }

                                    // Only a first upgrade broadcasts UpgradeComplete and raises
                                    // Closing; a card update leaves the view open.
                                    if (!isPaidOriginal)
                                    {
                                        Mediator.Instance.NotifySubscribers(MediatorMessageTypes.UpgradeComplete, null);
                                        RaiseClosing();
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ErrorHandling.LogError(ex);
                        }
                    };

                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError(ex);
            }
        }

        /// <summary>
        /// Returns empty text on success, or else the message used as the tooltip of all four
        /// number groups.
        /// </summary>
        private string ValidateCreditCardNumber(string cardNumber)
        {
            if (string.IsNullOrEmpty(cardNumber))
                return "Credit Card Number is required";

            CardType cardType;
            // If the stripped text is not a CardType name, TryParse fails and cardType is left at
            // its default value, which is still passed to Validate.
            Enum.TryParse<CardType>(_CCTypes.StringValue.Replace(" ", string.Empty), out cardType);
            bool isValid = CreditCardValidation.Validate(cardType, cardNumber);

            if(!isValid)
                return "Credit Card Number is invalid";

            return string.Empty;
        }

        /// <summary>
        /// Reads month and year as the first day of that month and accepts the date if it is no
        /// earlier than the first day of the current month.
        /// </summary>
        private bool ValidateExpiration(string month, string year)
        {
            if (string.IsNullOrEmpty(month))
                return false;

            DateTime expirationDate;

            // E.g. month "4" with a year gives "4/01/" followed by the year; parsing follows the
            // current culture's date rules, and text that does not parse counts as expired.
            if (DateTime.TryParse(string.Format("{0}/01/{1}", month, year), out expirationDate))
            {
                // Because month starts are compared, a card that expires in the current month is
                // still accepted, while one that expired last month fails.
                var currentMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                return expirationDate >= currentMonth;
            }

            return false;
        }
    }

    /// <summary>
    /// Text field that accepts only digits up to MaxLength, reverts any other edit, and can paint
    /// its own required state.
    /// </summary>
    public class NumericTextField : NSTextField
    {
        public NumericTextField(RectangleF frameRect) : base(frameRect)
        {
            _OldStringValue = string.Empty;
        }

        /// <summary>
        /// Set the first time editing ends; until then typing does not repaint the field, so the
        /// field is not flagged red while it is first being filled.
        /// </summary>
        private bool _HasEditEnded;
        /// <summary>
        /// The last accepted text, restored whenever an edit adds a non-digit or goes past
        /// MaxLength.
        /// </summary>
        private string _OldStringValue;

        public int MaxLength
        {
            get;
            set;
        }

        public event EventHandler<EventArgs> MaxLengthReached;

        public override void DidChange(NSNotification notification)
        {
            base.DidChange(notification);

            string currentValue = StringValue;

            // E.g. with MaxLength 4, typing "12a" restores "12", and typing "12345" restores
            // "1234".
            if (!string.IsNullOrEmpty(currentValue) && !currentValue.IsNumeric())
            {
                SetValueForKey(new NSString(_OldStringValue), new NSString("StringValue"));
            }
            else if (MaxLength > 0 && currentValue.Length > MaxLength)
            {
                SetValueForKey(new NSString(_OldStringValue), new NSString("StringValue"));
            }
            else
            {
                _OldStringValue = StringValue;
            }

            if (_HasEditEnded)
            {
                Validate();
            }

            // Compares the text as typed, before any revert; e.g. the fourth digit gives length 4
            // and raises the event, while a fifth digit gives 5 and does not.
            if (currentValue.Length == MaxLength)
            {
                MaxLengthReached.RaiseSafe(null, EventArgs.Empty);
            }
        }

        public override void DidEndEditing(NSNotification notification)
        {
            // Set before the base call and Validate so that every later change is validated as the
            // user types.
            _HasEditEnded = true;

            base.DidEndEditing(notification);

            Validate();
        }

        public bool Validate()
        {
            string currentValue = StringValue;
            // Requires exactly MaxLength characters, so a partly filled group or a two-digit code
            // fails.
            bool isValid = (!string.IsNullOrEmpty(currentValue) && currentValue.Length == MaxLength);

            if (isValid)
            {
                BackgroundColor = NSColor.White;
                ToolTip = string.Empty;
            }
            else
            {
                BackgroundColor = NSColor.Red;
                ToolTip = "Required!";
            }

            return isValid;
        }

        /// <summary>
        /// Applies a result computed elsewhere, such as the whole-number or expiry check, together
        /// with a tooltip from the caller.
        /// </summary>
        public void SetIsValid(bool isValid, string toolTip)
        {
            if (isValid)
            {
                BackgroundColor = NSColor.White;
                ToolTip = string.Empty;
            }
            else
            {
                BackgroundColor = NSColor.Red;
                ToolTip = toolTip;
            }
        }
    }

    /// <summary>
    /// Combo box whose Validate paints it white or red depending on whether any text is present; it
    /// checks only for text, not for a match with a list entry.
    /// </summary>
    public class CustomComboBox : NSComboBox
    {
        public CustomComboBox(RectangleF frameRect, bool isRequired = true) : base(frameRect)
        {
            // Completes turns on inline completion from the list items as the user types.
            Completes = true;
        }

        /// <summary>
        /// When false, Validate returns true and leaves the colors unchanged.
        /// </summary>
        public bool IsRequired
        {
            get;
            set;
        }

        public override void DidChange(NSNotification notification)
        {
            base.DidChange(notification);

            // Revalidated on every change, unlike NumericTextField, which waits for the first end
            // of editing.
            Validate();
        }

        public override void DidEndEditing(NSNotification notification)
        {
            base.DidEndEditing(notification);

            Validate();
        }

        public bool Validate()
        {
            if (!IsRequired)
                return true;

            string currentValue = StringValue;
            bool isValid = !string.IsNullOrEmpty(currentValue);

            if (isValid)
            {
                this.BackgroundColor = NSColor.White;
                ToolTip = string.Empty;
            }
            else
            {
                this.BackgroundColor = NSColor.Red;
                ToolTip = "Required!";
            }

            return isValid;
        }

        public void SetIsValid(bool isValid, string toolTip)
        {
            if (isValid)
            {
                this.BackgroundColor = NSColor.White;
                ToolTip = string.Empty;
            }
            else
            {
                this.BackgroundColor = NSColor.Red;
                ToolTip = toolTip;
            }
        }
    }
}
