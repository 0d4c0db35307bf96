/*
 * Wraps calls to the WebServiceMac client in static methods, each of which creates a new client
 * for its call. Failures become return values the UI can show. The sign-in methods write the
 * signed-in ClientUser into AppDelegate.CurrentUser and the credentials into
 * AppDelegate.CurrentUserSettings, and DeAuthorize later reads that user back. Most wrappers catch
 * any exception, log it through ErrorHandling.LogError and return null, false or a message string;
 * ValidateAuthorization has no such catch.
 */
using System;
using Wellevia.WelleviaWeb;

namespace Wellevia {
	public class DataAccessLayer {
		public DataAccessLayer() {
		}

		/// <summary>
		/// Returns true only when both fields are non-empty and the service accepts them. On
		/// success it stores a ClientUser built here with fixed values (UserId 1, paid, paid date
		/// one day before now) and always saves the username and password.
		/// </summary>
		public static bool Authenticate(string username, string password) {
			try {
				if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password)) {
					return false;
				}

				var webService = new WebServiceMac();
				bool result = webService.Authenticate(username, password);

				if (result) {
					AppDelegate.CurrentUser = new ClientUser { DateCreated = DateTime.Now, PaidDate = DateTime.Now.AddDays(-1), UserId = 1, IsPaid = true };

					AppDelegate.CurrentUserSettings.Username = username;
					AppDelegate.CurrentUserSettings.Password = password;
				}

				return result;
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
				return false;
			}
		}

		/// <summary>
		/// Returns an empty string on success and otherwise the message to show. Exceptions from
		/// the service are not caught here and reach the caller.
		/// </summary>
		public static string ValidateAuthorization(string username, string password, bool rememberMe, string machineId) {
			if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password)) {
				return "Invalid username and/or password.";
			}

			var webService = new WebServiceMac();
			var clientUser = webService.Authorize(username, password, machineId, string.Empty, string.Empty, null);

			if (clientUser == null) {
				return "Invalid username and/or password.";
			}
			// An error whose code is SingleActiveTrialPerMachine does not block sign-in. Execution
			// falls through and the user is stored as on success, with the message still held in
			// clientUser.ErrorMessage.
			if (!string.IsNullOrEmpty(clientUser.ErrorMessage)
				&& clientUser.ErrorCode != ErrorCodes.SingleActiveTrialPerMachine) {
				return clientUser.ErrorMessage;
			}

			AppDelegate.CurrentUser = clientUser;

			// With rememberMe false the saved credentials are blanked, so a previously remembered
			// login is cleared rather than kept.
			if (rememberMe) {
				AppDelegate.CurrentUserSettings.Username = username;
				AppDelegate.CurrentUserSettings.Password = password;
			}
			else {
				AppDelegate.CurrentUserSettings.Username = string.Empty;
				AppDelegate.CurrentUserSettings.Password = string.Empty;
			}
			AppDelegate.CurrentUserSettings.RememberMe = rememberMe;

			return string.Empty;
		}

		/// <summary>
		/// Returns the service's reply, a fixed message when nobody is signed in, or an error text
		/// on exception.
		/// </summary>
		public static string DeAuthorize() {
			try {
				if (AppDelegate.CurrentUser == null) {
					return "CurrentUser is null";
				}

				// The user id and machine id are read before CurrentUser is set to null because
				// the service call below still needs them. The local session and saved credentials
				// are cleared before the service answers.
				int userId = AppDelegate.CurrentUser.UserId;
				string machineId = AppDelegate.CurrentUser.MachineId;

				AppDelegate.CurrentUser = null;

				AppDelegate.CurrentUserSettings.Username = string.Empty;
				AppDelegate.CurrentUserSettings.Password = string.Empty;

				var webService = new WebServiceMac();
				string result = webService.DeAuthorize(userId, machineId);

				return result;
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
				return "Error DeAuthorize";
			}
		}

		/// <summary>
		/// Passes the service's string array through unchanged.
		/// </summary>
		public static string[] DownloadAdd(int userId, string title, string url) {
			try {
				var webService = new WebServiceMac();
				string[] result = webService.DownloadAdd(userId, title, url);

				return result;
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
				// On failure the array holds an error message first, followed by "0" entries:
				// three items here, two in the two delete methods below.
				return new string[] { "Error Downloading - contact support@musicapp.example", "0", "0" };
			}
		}

		public static string[] DownloadDelete(int downloadId, int userId) {
			try {
				var webService = new WebServiceMac();
				string[] result = webService.DownloadDelete(downloadId, userId);

				return result;
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
				return new string[] { "Error Deleting Download - contact support@musicapp.example", "0" };
			}
		}

		public static string[] DownloadsDelete(int[] downloadIds, int userId) {
			try {
				var webService = new WebServiceMac();
				string[] result = webService.DownloadsDelete(downloadIds, userId);

				return result;
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
				return new string[] { "Error Deleting Downloads - contact support@musicapp.example", "0" };
			}
		}

		/// <summary>
		/// This and the lookup wrappers after it return null on any exception, so callers cannot
		/// tell a failure from a null reply by the service.
		/// </summary>
		public static CreditCardType[] GetAllCreditCardTypes() {
			try {
				var webService = new WebServiceMac();
				var result = webService.GetAllCreditCardTypes();

				return result;
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
				return null;
			}
		}

		public static ClientUser UpgradeFromWellevia(ClientUser clientUser) {
			try {
				var webService = new WebServiceMac();
				clientUser = webService.UpgradeFromWellevia(clientUser);

				return clientUser;
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
				return null;
			}
		}

		public static GenericListItem[] GetGenericActiveCountries() {
			try {
				var webService = new WebServiceMac();
				var genericListItems = webService.GetGenericActiveCountries();

				return genericListItems;
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
				return null;
			}
		}

		public static GenericListItem[] GetGenericStatesByCountryId(int countryId) {
			try {
				var webService = new WebServiceMac();
				var genericListItems = webService.GetGenericStatesByCountryId(countryId);

				return genericListItems;
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
				return null;
			}
		}

		public static string[] GetZipCode(string zipCode) {
			try {
				var webService = new WebServiceMac();
				var results = webService.GetZipCode(zipCode);

				return results;
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
				return null;
			}
		}

		public static UserProfileDetails GetUserProfileDetailsByUserId(int userId) {
			try {
				var webService = new WebServiceMac();
				var userProfileDetails = webService.GetUserProfileDetailsByUserId(userId);

				return userProfileDetails;
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
				return null;
			}
		}

		public static string UpdateUserProfileDetails(UserProfileDetails userProfileDetails) {
			try {
				var webService = new WebServiceMac();
				string result = webService.UpdateUserProfileDetails(userProfileDetails);

				return result;
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
				return "Error saving your changes - please contact support@musicapp.example";
			}
		}

		/// <summary>
		/// A false result means either a refusal by the service or a logged exception.
		/// </summary>
		public static bool ChangeUserPassword(int userId, string password) {
			try {
				var webService = new WebServiceMac();
				bool result = webService.ChangeUserPassword(userId, password);

				return result;
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
				return false;
			}
		}

		public static TrialDetails GetRemainingDownloadsAndTimer(int userId) {
			try {
				var webService = new WebServiceMac();
				var trialDetails = webService.GetRemainingDownloadsAndTimer(userId);

				return trialDetails;
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
				return null;
			}
		}

		public static string AddPasswordReset(string email) {
			try {
				var webService = new WebServiceMac();
				string result = webService.AddPasswordReset(email);

				return result;
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
				return "Password could not be reset";
			}
		}

		/// <summary>
		/// A logged exception also yields false, so an address is reported as not unique whenever
		/// the check itself fails.
		/// </summary>
		public static bool GetIsEmailUnique(string email, int userId) {
			try {
				var webService = new WebServiceMac();
				bool result = webService.GetIsEmailUnique(email, userId);

				return result;
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
				return false;
			}
		}

		public static string CreateProAccountFromSoftware(ClientUser clientUser, UserProfileDetails userProfileDetails) {
			try {
				var webService = new WebServiceMac();
				string result = webService.CreateProAccountFromSoftware(clientUser, userProfileDetails);

				return result;
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
				return "Error creating your account - please contact support@musicapp.example";
			}
		}

		/// <summary>
		/// Returns null for a null user, an empty string on success, and otherwise a message to
		/// show.
		/// </summary>
		public static string CreateFacebookUser(ClientUser clientUser) {
			try {
				if (clientUser == null) {
					return null;
				}

				// FingerPrint.Value(false) only returns an identifier already cached by an earlier
				// call with true, such as the one in AuthorizeFacebook. If none is cached yet,
				// this method returns the machine message below.
				clientUser.MachineId = FingerPrint.Value(false);

				if (string.IsNullOrEmpty(clientUser.MachineId)) {
					return "Machine could not be authenticated - please contact support@musicapp.example.";
				}

				var webService = new WebServiceMac();
				var result = webService.CreateFacebookUser(clientUser);

				if (result == null) {
					return "Error";
				}

				// As in ValidateAuthorization, a SingleActiveTrialPerMachine error still lets the
				// returned user become CurrentUser.
				if (!string.IsNullOrEmpty(result.ErrorMessage)
					&& result.ErrorCode != ErrorCodes.SingleActiveTrialPerMachine) {
					return result.ErrorMessage;
				}

				AppDelegate.CurrentUser = result;
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
				return "Error creating your account - please contact support@musicapp.example";
			}

			return string.Empty;
		}

		/// <summary>
		/// Signs in with an external account id and token instead of a username and password, which
		/// are sent as empty strings. Returns an empty string on success.
		/// </summary>
		public static string AuthorizeFacebook(string facebookId, string facebookAccessToken, DateTime? facebookAccessExpires) {
			try {
				// Passing true computes and caches the identifier on first use, which also lets
				// later Value(false) calls return it.
				string machineId = FingerPrint.Value(true);

				if (string.IsNullOrEmpty(machineId)) {
					return "Machine could not be authenticated - please contact support@musicapp.example.";
				}

				var webService = new WebServiceMac();
				var clientUser = webService.Authorize(string.Empty, string.Empty, machineId, facebookId, facebookAccessToken, facebookAccessExpires);

				// A null reply is reported as "not found" rather than as invalid credentials.
				if (clientUser == null) {
					return "not found";
				}
				if (!string.IsNullOrEmpty(clientUser.ErrorMessage)
					&& clientUser.ErrorCode != ErrorCodes.SingleActiveTrialPerMachine) {
					return clientUser.ErrorMessage;
				}

				AppDelegate.CurrentUser = clientUser;

				return string.Empty;
			} catch (Exception ex) {
				ErrorHandling.LogError(ex);
				return "Error AuthorizeFacebook";
			}
		}
	}
}
