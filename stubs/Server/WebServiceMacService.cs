// Stand-in for the Wellevia web service (WebServiceMac.asmx): the operations the program's proxy calls, with the service's
// rules on kept state (accounts, authorised computers, one trial per computer, trial downloads and timer, profiles, passwords).
// Billing can't be had: card payments are always declined; only the test call MarkPaid marks an account paid (an upgrade of it then answers paid).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Wellevia.Shared;
using Wellevia.WelleviaWeb;
using GenericListItem = Wellevia.WelleviaWeb.GenericListItem;

namespace Wellevia.StubServer
{
    public class WebServiceMacService
    {
        #region Fields

        public const int TrialDownloads = 25;
        public const int TrialDays = 7;
        public const int TrialMaxPlaylists = 3;
        public const int TrialMaxSongsInPlaylist = 25;
        public const int TrialMaxSongSyncs = 25;
        public const int MaxAuthorizedDevices = 2;

        private const string InvalidLogin = "Invalid email or password.";
        private const string AccountNotFound = "Your account could not be found - please log in again.";
        private const string EmailTaken = "An account with this email address already exists.";
        private const string Declined = "Your card was declined - the payment could not be processed.";

        private readonly string _StatePath;
        private readonly string _MailPath;
        private readonly WebServiceState _State;

        private static readonly string[][] _CardTypes = { new[] { "1", "Visa" }, new[] { "2", "MasterCard" }, new[] { "3", "American Express" }, new[] { "4", "Discover" } };
        private static readonly string[][] _Countries = { new[] { "1", "United States" }, new[] { "2", "Canada" }, new[] { "3", "United Kingdom" } };
        // state id, country id, name
        private static readonly string[][] _States = {
            new[] { "1", "1", "California" }, new[] { "2", "1", "Florida" }, new[] { "3", "1", "Illinois" }, new[] { "4", "1", "Massachusetts" },
            new[] { "5", "1", "New York" }, new[] { "6", "1", "Texas" }, new[] { "7", "1", "Washington" },
            new[] { "8", "2", "British Columbia" }, new[] { "9", "2", "Ontario" }, new[] { "10", "2", "Quebec" } };
        // zip code, city, state id
        private static readonly string[][] _ZipCodes = {
            new[] { "90210", "Beverly Hills", "1" }, new[] { "94105", "San Francisco", "1" }, new[] { "33101", "Miami", "2" },
            new[] { "60601", "Chicago", "3" }, new[] { "02108", "Boston", "4" }, new[] { "10001", "New York", "5" },
            new[] { "73301", "Austin", "6" }, new[] { "98101", "Seattle", "7" } };

        #endregion

        #region Constructors

        public WebServiceMacService(string stateDir)
        {
            if (!string.IsNullOrEmpty(stateDir))
            {
                _StatePath = Path.Combine(stateDir, "WebService.xml");
                _MailPath = Path.Combine(stateDir, "mail.log");
            }
            _State = WebServiceState.Load(_StatePath);
        }

        #endregion

        #region Accounts and authorisation

        public bool Authenticate(string username, string password)
        {
            var account = FindByEmail(username);
            return account != null && SamePassword(account.Password, password);
        }

        public ClientUser Authorize(string username, string password, string machineId, string facebookId, string facebookAccessToken, DateTime? facebookAccessExpires)
        {
            Account account;
            if (string.IsNullOrEmpty(username))
            {
                if (string.IsNullOrEmpty(facebookId))
                    return Error(ErrorCodes.None, InvalidLogin);
                account = _State.Accounts.FirstOrDefault(a => a.FacebookId == facebookId);
                if (account == null)
                    return null;
            }
            else
            {
                account = FindByEmail(username);
                if (account == null || !SamePassword(account.Password, password))
                    return Error(ErrorCodes.None, InvalidLogin);
                if (!string.IsNullOrEmpty(facebookId))
                    account.FacebookId = facebookId;
            }

            if (!string.IsNullOrEmpty(facebookAccessToken))
            {
                account.FacebookAccessToken = facebookAccessToken;
                account.FacebookAccessExpires = facebookAccessExpires;
            }
            return AuthorizeMachine(account, machineId);
        }

        public string DeAuthorize(int userId, string machineId)
        {
            var account = Find(userId);
            if (account == null)
                return AccountNotFound;
            if (string.IsNullOrEmpty(machineId) || !account.Machines.Remove(machineId))
                return "This computer is not authorized for this account.";
            Console.WriteLine("  deauthorized computer " + machineId + " of " + account.Email);
            return string.Empty;
        }

        public string UpdateUserProfileDetails(UserProfileDetails userProfileDetails)
        {
            if (userProfileDetails == null)
                return "No profile details were sent.";
            var email = (userProfileDetails.Email ?? string.Empty).Trim();
            if (!IsEmail(email))
                return "Please enter a valid email address.";
            if (string.IsNullOrEmpty(userProfileDetails.FirstName) || string.IsNullOrEmpty(userProfileDetails.LastName))
                return "Please enter your first and last name.";

            var other = FindByEmail(email);
            if (userProfileDetails.UserId <= 0)
            {
                if (other != null)
                    return EmailTaken;
                if (!Plain(userProfileDetails.Password).IsValidPassword())
                    return "Your password must be at least 8 characters long and contain a number.";
                var account = NewAccount(email, userProfileDetails.Password, userProfileDetails.FirstName, userProfileDetails.LastName);
                account.IPAddress = userProfileDetails.IPAddress;
                account.OsId = userProfileDetails.OsId;
                return string.Empty;
            }

            var existing = Find(userProfileDetails.UserId);
            if (existing == null)
                return AccountNotFound;
            if (other != null && other != existing)
                return EmailTaken;
            existing.Email = email;
            existing.FirstName = userProfileDetails.FirstName;
            existing.LastName = userProfileDetails.LastName;
            return string.Empty;
        }

        public UserProfileDetails GetUserProfileDetailsByUserId(int userId)
        {
            var account = Find(userId);
            if (account == null)
                return null;
            return new UserProfileDetails { UserId = account.UserId, FirstName = account.FirstName, LastName = account.LastName, Email = account.Email, IPAddress = account.IPAddress, OsId = account.OsId };
        }

        public bool GetIsEmailUnique(string email, int userId)
        {
            var account = FindByEmail(email);
            return account == null || account.UserId == userId;
        }

        public bool ChangeUserPassword(int userId, string password)
        {
            var account = Find(userId);
            if (account == null || !Plain(password).IsValidPassword())
                return false;
            account.Password = password;
            return true;
        }

        public string AddPasswordReset(string email)
        {
            var account = FindByEmail(email);
            if (account == null)
                return "There is no account with this email address.";

            var password = StringExtensions.GeneratePassword() + new Random().Next(10);
            account.Password = password.EncryptPassword();
            SendMail(account.Email, "Your Wellevia password has been reset. Your new password is: " + password);
            return string.Empty;
        }

        public ClientUser CreateFacebookUser(ClientUser clientUser)
        {
            if (clientUser == null || string.IsNullOrEmpty(clientUser.FacebookId))
                return Error(ErrorCodes.None, "The Facebook account could not be read.");
            if (!IsEmail(clientUser.Email))
                return Error(ErrorCodes.None, "Facebook did not give a valid email address for this account.");
            if (FindByEmail(clientUser.Email) != null)
                return Error(ErrorCodes.None, EmailTaken + " Please log in with your email and password once to link your Facebook account.");
            if (_State.Accounts.Any(a => a.FacebookId == clientUser.FacebookId))
                return Error(ErrorCodes.None, "This Facebook account is already linked to a Wellevia account.");

            var account = NewAccount(clientUser.Email.Trim(), clientUser.Password, clientUser.FirstName, clientUser.LastName);
            account.FacebookId = clientUser.FacebookId;
            account.FacebookAccessToken = clientUser.FacebookAccessToken;
            account.FacebookAccessExpires = clientUser.FacebookAccessExpires;
            return AuthorizeMachine(account, clientUser.MachineId);
        }

        #endregion

        #region Trial and downloads

        public TrialDetails GetRemainingDownloadsAndTimer(int userId)
        {
            var account = Find(userId);
            if (account == null)
                return null;
            if (account.IsPaid)
                return new TrialDetails();

            var left = TrialLeft(account);
            return new TrialDetails
            {
                RemainingDownloads = RemainingDownloads(account),
                CountdownTimeSpan = string.Format("{0:00}:{1:00}", (int)left.TotalHours, left.Minutes),
                CountdownTimeSpanHours = (int)left.TotalHours,
                CountdownTimeSpanMinutes = left.Minutes
            };
        }

        public string[] DownloadAdd(int userId, string title, string url)
        {
            var account = Find(userId);
            if (account == null)
                return new[] { AccountNotFound, "0", "0" };
            if (string.IsNullOrEmpty(url))
                return new[] { "There is no song to download.", "0", RemainingDownloads(account).ToString() };
            if (!account.IsPaid)
            {
                if (RemainingDownloads(account) <= 0)
                    return new[] { "You have used all " + TrialDownloads + " downloads of your trial - please Shift to Pro to keep downloading!", "0", "0" };
                if (TrialLeft(account) <= TimeSpan.Zero)
                    return new[] { "Your trial has ended - please Shift to Pro to keep downloading!", "0", RemainingDownloads(account).ToString() };
            }

            var download = new Download { DownloadId = _State.NextDownloadId++, Title = title, Url = url, Date = DateTime.Now };
            account.Downloads.Add(download);
            return new[] { string.Empty, download.DownloadId.ToString(), (account.IsPaid ? 0 : RemainingDownloads(account)).ToString() };
        }

        public string[] DownloadDelete(int downloadId, int userId)
        {
            return DownloadsDelete(new[] { downloadId }, userId);
        }

        public string[] DownloadsDelete(int[] downloadIds, int userId)
        {
            var account = Find(userId);
            if (account == null)
                return new[] { AccountNotFound, "0" };
            var ids = downloadIds ?? new int[0];
            var removed = account.Downloads.RemoveAll(d => ids.Contains(d.DownloadId));
            var error = removed < ids.Length ? (ids.Length == 1 ? "This download could not be found." : "Some of the downloads could not be found.") : string.Empty;
            return new[] { error, (account.IsPaid ? 0 : RemainingDownloads(account)).ToString() };
        }

        #endregion

        #region Payment

        public CreditCardType[] GetAllCreditCardTypes()
        {
            return _CardTypes.Select(c => new CreditCardType { CreditCardTypeId = int.Parse(c[0]), Name = c[1] }).ToArray();
        }

        public GenericListItem[] GetGenericActiveCountries()
        {
            return _Countries.Select(c => new GenericListItem { Value = c[0], ValueInt = int.Parse(c[0]), DisplayText = c[1] }).ToArray();
        }

        public GenericListItem[] GetGenericStatesByCountryId(int countryId)
        {
            return _States.Where(s => s[1] == countryId.ToString()).Select(s => new GenericListItem { Value = s[0], ValueInt = int.Parse(s[0]), DisplayText = s[2] }).ToArray();
        }

        /// City, state name, state id and country id of a zip code; empty when the zip code is unknown.
        public string[] GetZipCode(string zipCode)
        {
            var zip = _ZipCodes.FirstOrDefault(z => z[0] == (zipCode ?? string.Empty).Trim());
            if (zip == null)
                return new string[0];
            var state = _States.First(s => s[0] == zip[2]);
            return new[] { zip[1], state[2], state[0], state[1] };
        }

        public ClientUser UpgradeFromWellevia(ClientUser clientUser)
        {
            if (clientUser == null)
                return null;
            var account = Find(clientUser.UserId);
            if (account == null)
                return Error(ErrorCodes.None, AccountNotFound);
            if (!SamePassword(account.Password, clientUser.Password))
                return Error(ErrorCodes.None, InvalidLogin);
            if (string.IsNullOrEmpty(clientUser.MachineId) || !account.Machines.Contains(clientUser.MachineId))
                return Error(ErrorCodes.DeviceNotAuthorized, "This computer is not authorized for this account.");

            var user = ToClientUser(account, clientUser.MachineId);
            if (account.IsPaid)
                return user;
            Console.WriteLine("  billing: card payment for " + account.Email + " declined");
            user.ErrorMessage = Declined;
            return user;
        }

        public string CreateProAccountFromSoftware(ClientUser clientUser, UserProfileDetails userProfileDetails)
        {
            var email = userProfileDetails != null ? userProfileDetails.Email : clientUser != null ? clientUser.Email : null;
            if (!IsEmail(email))
                return "Please enter a valid email address.";
            if (FindByEmail(email) != null)
                return EmailTaken;
            Console.WriteLine("  billing: card payment for new Pro account " + email + " declined");
            return Declined;
        }

        /// Test-only (POST /test/markpaid?email=...): the only way an account becomes paid.
        internal bool MarkPaid(string email)
        {
            var account = FindByEmail(email);
            if (account == null)
                return false;
            account.IsPaid = true;
            account.PaidDate = DateTime.Now;
            Save();
            return true;
        }

        #endregion

        #region Helpers

        internal void Save()
        {
            _State.Save(_StatePath);
        }

        private Account Find(int userId)
        {
            return _State.Accounts.FirstOrDefault(a => a.UserId == userId);
        }

        private Account FindByEmail(string email)
        {
            if (string.IsNullOrEmpty(email))
                return null;
            return _State.Accounts.FirstOrDefault(a => string.Equals(a.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        private Account NewAccount(string email, string password, string firstName, string lastName)
        {
            var account = new Account { UserId = _State.NextUserId++, Email = email, Password = password, FirstName = firstName, LastName = lastName, DateCreated = DateTime.Now };
            _State.Accounts.Add(account);
            Console.WriteLine("  new trial account " + account.UserId + " " + email);
            return account;
        }

        /// Authorises the computer for the account (at most two computers) and keeps one trial per computer.
        private ClientUser AuthorizeMachine(Account account, string machineId)
        {
            if (string.IsNullOrEmpty(machineId))
                return Error(ErrorCodes.DeviceNotAuthorized, "This computer could not be identified, so it cannot be authorized.");
            if (!account.Machines.Contains(machineId))
            {
                if (account.Machines.Count >= MaxAuthorizedDevices)
                    return Error(ErrorCodes.TwoAuthorizedDevicesPerMachine, "Your account is already authorized on two computers - please deauthorize one of them first (Options > Deauthorize this computer).");
                account.Machines.Add(machineId);
            }

            var user = ToClientUser(account, machineId);
            if (!account.IsPaid)
            {
                var trial = _State.MachineTrials.FirstOrDefault(t => t.MachineId == machineId);
                if (trial == null)
                    _State.MachineTrials.Add(new MachineTrial { MachineId = machineId, UserId = account.UserId });
                else if (trial.UserId != account.UserId)
                {
                    user.ErrorCode = ErrorCodes.SingleActiveTrialPerMachine;
                    user.ErrorMessage = "There is already a trial account on this computer - please Shift to Pro to use this software.";
                    user.IsTrialExpired = true;
                    user.RemainingDownloads = 0;
                }
            }
            return user;
        }

        private ClientUser ToClientUser(Account account, string machineId)
        {
            return new ClientUser
            {
                UserId = account.UserId,
                Username = account.Email,
                Password = account.Password,
                Email = account.Email,
                FirstName = account.FirstName,
                LastName = account.LastName,
                MachineId = machineId,
                FacebookId = account.FacebookId,
                FacebookAccessToken = account.FacebookAccessToken,
                FacebookAccessExpires = account.FacebookAccessExpires,
                IsPaid = account.IsPaid,
                PaidDate = account.PaidDate,
                DateCreated = account.DateCreated,
                IsTrialExpired = !account.IsPaid && (RemainingDownloads(account) <= 0 || TrialLeft(account) <= TimeSpan.Zero),
                RemainingDownloads = account.IsPaid ? 0 : RemainingDownloads(account),
                TrialMaxPlaylists = TrialMaxPlaylists,
                TrialMaxSongsInPlaylist = TrialMaxSongsInPlaylist,
                TrialMaxSongSyncs = TrialMaxSongSyncs,
                ErrorCode = ErrorCodes.None
            };
        }

        private static ClientUser Error(ErrorCodes errorCode, string message)
        {
            return new ClientUser { ErrorCode = errorCode, ErrorMessage = message };
        }

        private static int RemainingDownloads(Account account)
        {
            return Math.Max(0, TrialDownloads - account.Downloads.Count);
        }

        private static TimeSpan TrialLeft(Account account)
        {
            var left = account.DateCreated.AddDays(TrialDays) - DateTime.Now;
            return left > TimeSpan.Zero ? left : TimeSpan.Zero;
        }

        /// The program sends passwords encrypted with Wellevia.Shared's Encryption; a plain one is taken as it is.
        private static string Plain(string password)
        {
            if (string.IsNullOrEmpty(password) || password.Length % 3 != 0 || !password.All(char.IsDigit))
                return password ?? string.Empty;
            try
            {
                return new Encryption().DecryptString(password);
            }
            catch (Exception)
            {
                return password;
            }
        }

        private static bool IsEmail(string email)
        {
            return email != null && Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        private static bool SamePassword(string stored, string given)
        {
            return !string.IsNullOrEmpty(given) && Plain(stored) == Plain(given);
        }

        /// <summary>
        /// Nothing is mailed here: the text, including a reset password, only goes to the console,
        /// and to mail.log when a state directory was given, whereas the real web service is what
        /// gets a reset password to the user by mail.
        /// </summary>
        private void SendMail(string to, string text)
        {
            var line = DateTime.Now.ToString("s") + " To: " + to + " - " + text;
            Console.WriteLine("  mail: " + line);
            if (_MailPath != null)
                File.AppendAllText(_MailPath, line + Environment.NewLine);
        }

        #endregion
    }
}
