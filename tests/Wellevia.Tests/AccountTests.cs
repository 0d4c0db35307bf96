using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Wellevia.Shared;
using Wellevia.WelleviaWeb;
using Xunit;

namespace Wellevia.Tests
{
	// Accounts against the Wellevia web service, from the program's start: new account, login, forgot password,
	// My Account, deauthorize, trial figures; and the program's branches on the service's answers.
	public class AccountTests : ProgramTestBase
	{
		[Fact]
		public void NewAccount_RefusesEmptyBadAndUsedFields_ThenLogsInToHome()
		{
			// The used address must exist on the service before the program starts, so that the
			// later submit is refused by the service and not by the form.
			CreateAccount("used@example.com");
			using (var run = Start()) {
				run.WaitFor("[window] ProfileDetailsController");
				// All fields are still empty here. The empty action on the next line reads a
				// tooltip left by this same submit.
				Assert.Contains("tooltip=First Name is Required!", Show(run, "click SubmitButton", "FirstNameTextField"));
				Assert.Contains("tooltip=Password must be at least 8 characters", Show(run, "", "PasswordTextField"));

				// The email has no "@" and the passwords differ, so one submit shows both
				// tooltips.
				run.Do("type FirstNameTextField Ann", "type LastNameTextField Lee", "type EmailTextField ann.example.com", "type ConfirmEmailTextField ann@example.com",
					"type PasswordTextField secret123", "type ConfirmPasswordTextField secret456");
				Assert.Contains("tooltip=Please enter a valid email!", Show(run, "click SubmitButton", "EmailTextField"));
				Assert.Contains("tooltip=Password and Confirm Password must match!", Show(run, "", "ConfirmPasswordTextField"));

				// The passwords now match and the address is well formed, so the only refusal left
				// is the service's answer that the address is taken.
				run.Do("type EmailTextField used@example.com", "type ConfirmEmailTextField used@example.com", "type ConfirmPasswordTextField secret123", "click SubmitButton");
				run.WaitFor("[alert] An account with this email address already exists.");

				run.Do("type EmailTextField ann@example.com", "type ConfirmEmailTextField ann@example.com", "click SubmitButton");
				// A new account passes through Login on its way to Home.
				run.WaitFor("[window] LoginController");
				run.WaitFor("[window] HomeController");
				// A new trial starts with 25 downloads. The trailing space keeps a longer value
				// such as 250 from matching.
				Assert.Contains("value=25 ", Show(run, "", "TrialCountdownBox/ContentView"));
			}
		}

		[Fact]
		public void Login_ShowsTheServiceAnswers_EmptyWrongPasswordAndAThirdComputerRefused()
		{
			CreateAccount("ann@example.com");
			CreateAccount("two@example.com");
			// Authorising two@ on two other devices fills its two computers, so the program's
			// login is a third computer.
			Service().Authorize("two@example.com", "secret123", "device-1", string.Empty, string.Empty, null);
			Service().Authorize("two@example.com", "secret123", "device-2", string.Empty, string.Empty, null);
			using (var run = Start()) {
				ToLogin(run);
				run.Do("click LoginButton");
				run.WaitFor("[alert] Please enter a valid email!");
				run.WaitFor("Please enter your password!");

				// The wrong password differs from secret123 by one character.
				run.Do("type EmailTextField ann@example.com", "type PasswordTextField secret124", "click LoginButton");
				run.WaitFor("[alert] Invalid email or password.");

				run.Do("type EmailTextField two@example.com", "type PasswordTextField secret123", "click LoginButton");
				run.WaitFor("[alert] Your account is already authorized on two computers");
				// The refused login never reached Home.
				Assert.DoesNotContain("HomeController", run.Output);

				// The password field still holds secret123, so only the email is retyped.
				run.Do("type EmailTextField ann@example.com", "click LoginButton");
				run.WaitFor("[window] HomeController");
			}
		}

		[Fact]
		public void Login_RememberMeFillsTheNextStart_ASecondTrialOnTheComputerIsTold()
		{
			CreateAccount("ann@example.com");
			CreateAccount("bob@example.com");
			using (var run = Start()) {
				ToLogin(run);
				// Remember Me is set before the login, and Quit ends the run so the next start can
				// read the kept fields.
				run.Do("type EmailTextField ann@example.com", "type PasswordTextField secret123", "state RememberMeButton on", "click LoginButton");
				run.WaitFor("[window] HomeController");
				Assert.DoesNotContain("[alert]", run.Output);
				run.Quit();
			}
			using (var run = Start()) {
				run.WaitFor("[window] LoginController");
				Assert.Contains("value=ann@example.com ", Show(run, "", "EmailTextField"));
				Assert.Contains("value=secret123 ", Show(run, "", "PasswordTextField"));
				Assert.Contains("state=On", Show(run, "", "RememberMeButton"));

				// Both accounts use the default password secret123. Bob's trial is on the computer
				// where Ann's trial already is.
				run.Do("type EmailTextField bob@example.com", "click LoginButton");
				run.WaitFor("[window] HomeController");
				run.WaitFor("[alert] There is already a trial account on this machine - please Shift to Pro to use this software.");
				Assert.Contains("tabs=Shift Pro selected=0", Show(run, "", "SearchTabView"));
			}
		}

		[Fact]
		public void ForgotPassword_RefusesABadEmail_SendsAndReturnsToLogin()
		{
			CreateAccount("ann@example.com");
			using (var run = Start()) {
				ToLogin(run);
				// "ann@example" has no dot after the "@" and is refused as an email.
				run.Do("click ForgotPasswordButton", "type EmailTextField ann@example", "click ResetPasswordButton");
				run.WaitFor("[window] ForgotPasswordController");
				run.WaitFor("[alert] Please enter a valid email!");
				run.Do("click BackToLoginButton");
				run.WaitFor("[window] LoginController");

				run.Do("click ForgotPasswordButton", "type EmailTextField nobody@example.com", "click ResetPasswordButton");
				run.WaitFor("[alert] There is no account with this email address.");
				run.Do("type EmailTextField ann@example.com", "click ResetPasswordButton");
				run.WaitFor("[alert] An email has been sent to you which will allow you to reset your password");
				run.WaitFor("[window] LoginController");

				// The stub server writes its mails to mail.log in its state directory. Group 1 is
				// the first run of non-space characters after "new password is: ".
				var mailed = Regex.Match(File.ReadAllText(Path.Combine(ServerState, "mail.log")), "new password is: (\\S+)").Groups[1].Value;
				run.Do("type EmailTextField ann@example.com", "type PasswordTextField " + mailed, "click LoginButton");
				run.WaitFor("[window] HomeController");
			}
		}

		[Fact]
		public void MyAccount_UpdatesTheProfileAndChangesThePassword()
		{
			using (var run = StartWithNewAccount()) {
				run.Do("menu MyAccountUpdateProfileMenuItem_Action:");
				run.WaitFor("[tab] Profile Details");
				// The profile is filled from the service after the tab opens, so the value is
				// polled.
				Assert.Contains("value=Ann ", ShowUntil(run, "FirstNameTextField", "value=Ann "));
				run.Do("type FirstNameTextField Annie", "click SubmitButton");
				run.WaitFor("[alert] Your changes have been saved!");

				// A wrong original password and a 6-character new one in one submit give both
				// tooltips.
				run.Do("menu MyAccountChangePasswordMenuItem_Action:", "type OriginalPassword secret124", "type NewPassword short1", "type ConfirmNewPassword short1", "click SubmitButton");
				run.WaitFor("[tab] Change Password");
				Assert.Contains("tooltip=Original Password is not correct!", Show(run, "", "OriginalPassword"));
				Assert.Contains("tooltip=New Password must be at least 8 characters", Show(run, "", "NewPassword"));
				run.Do("type OriginalPassword secret123", "type NewPassword newpass456", "type ConfirmNewPassword newpass457");
				Assert.Contains("tooltip=New Password and Confirm New Password must match!", Show(run, "click SubmitButton", "ConfirmNewPassword"));
				run.Do("type ConfirmNewPassword newpass456", "click SubmitButton");
				run.WaitFor("[alert] Your password has been updated!");
				run.Quit();
			}
			using (var run = Start()) {
				run.WaitFor("[window] LoginController");
				// The old password is refused after the restart, which proves the change reached
				// the service.
				run.Do("type EmailTextField ann@example.com", "type PasswordTextField secret123", "click LoginButton");
				run.WaitFor("[alert] Invalid email or password.");
				run.Do("type PasswordTextField newpass456", "click LoginButton");
				run.WaitFor("[window] HomeController");
				run.Do("menu MyAccountUpdateProfileMenuItem_Action:");
				Assert.Contains("value=Annie ", ShowUntil(run, "FirstNameTextField", "value=Annie "));

				// With the server stopped, the next save can only fail.
				StopServer();
				run.Do("type FirstNameTextField Anna", "click SubmitButton");
				run.WaitFor("[alert] Error saving your changes - please contact support@musicapp.example");
			}
		}

		[Fact]
		public void Deauthorize_AsksCallsTheServiceAndQuits()
		{
			CreateAccount("ann@example.com");
			// The account is paid before the program logs in, so Home hides ShiftProButton.
			MarkPaid("ann@example.com");
			using (var run = Start()) {
				ToLogin(run);
				run.Do("type EmailTextField ann@example.com", "type PasswordTextField secret123", "click LoginButton");
				run.WaitFor("[window] HomeController");
				Assert.Contains("hidden=True", Show(run, "", "ShiftProButton"));

				// "alert 2" answers the next alert with its second button (No), and "alert 1" with
				// its first (Yes).
				run.Do("alert 2", "menu OptionsDeauthorizeMenuItem_Action:");
				run.WaitFor("[alert] Are you sure you want to Deauthorize this computer? [YES/NO]");
				run.Do("alert 1", "menu OptionsDeauthorizeMenuItem_Action:");
				run.WaitFor("[alert] Are you sure you want to Deauthorize this computer?");
				run.WaitFor("[quit]");
			}
			// Single() needs exactly one Machines element, which holds for the one account. An
			// empty list means deauthorising removed this computer.
			var machines = XDocument.Load(Path.Combine(ServerState, "WebService.xml")).Descendants("Machines").Single();
			Assert.Empty(machines.Elements());
		}

		[Fact]
		public void Trial_WithNoDownloadsLeftTheTimerShowsTheServiceTime()
		{
			CreateAccount("ann@example.com");
			var user = Service().Authorize("ann@example.com", "secret123", "device-1", string.Empty, string.Empty, null);
			// 25 downloads use up the whole trial count seen in the first test.
			for (int i = 0; i < 25; i++)
				Service().DownloadAdd(user.UserId, "Song " + i, "http://127.0.0.1/youtube/watch?v=" + i);
			using (var run = Start()) {
				ToLogin(run);
				run.Do("type EmailTextField ann@example.com", "type PasswordTextField secret123", "click LoginButton");
				run.WaitFor("[window] HomeController");
				Assert.Contains("hidden=True", Show(run, "", "TrialCountdownBox"));
				// This matches a timer between 150:00 and 169:59 that is shown.
				Assert.Matches("value=1[56][0-9]:[0-5][0-9] .*hidden=False", ShowUntil(run, "TrialTimerField", ":"));
			}
		}

		#region Steps

		internal static WebServiceMac Service()
		{
			// Each call gets a fresh client on the current ServerUrl.
			return new WebServiceMac { Url = ServerUrl.ToString() };
		}

		/// <summary>An account made elsewhere (on the web site): the service has it before the program starts.</summary>
		internal static void CreateAccount(string email, string password = "secret123")
		{
			// An empty string is the service's answer for success. The password goes through
			// EncryptPassword before it is sent.
			Assert.Equal(string.Empty, Service().UpdateUserProfileDetails(new UserProfileDetails { FirstName = "Ann", LastName = "Lee", Email = email, Password = password.EncryptPassword() }));
		}

		/// <summary>The test's own call: the only way an account becomes paid.</summary>
		internal static void MarkPaid(string email)
		{
			using (var client = new WebClient())
				Assert.Equal("paid", client.UploadString(new Uri(ServerUrl, "/test/markpaid?email=" + email), string.Empty));
		}

		/// <summary>The first start shows New Account; its Back to Login link leads to Login.</summary>
		private static void ToLogin(ProgramRun run)
		{
			run.WaitFor("[window] ProfileDetailsController");
			run.Do("click BackToLoginButton");
			run.WaitFor("[window] LoginController");
		}

		/// <summary>Does an action (if any), then shows the outlet and returns the printed line.</summary>
		internal static string Show(ProgramRun run, string action, string outlet)
		{
			// An empty action only shows the outlet, reading the state the last action left.
			if (action.Length > 0)
				run.Do(action);
			run.Do("show " + outlet);
			// The trailing space stops an outlet from matching one whose name it begins, such as
			// TrialCountdownBox and TrialCountdownBox/ContentView.
			return run.WaitFor("[show] " + outlet + " ");
		}

		/// <summary>Shows the outlet until the printed line contains the text (a value filled in from the service), at most 10 s.</summary>
		private static string ShowUntil(ProgramRun run, string outlet, string text)
		{
			string line = null;
			// 20 tries with 500 ms between them make about 10 s. The first try does not sleep. If
			// the text never appears, the last line is returned for the caller's assert to fail
			// on.
			for (int i = 0; i < 20 && (line == null || !line.Contains(text)); i++)
				line = Show(run, i == 0 ? "" : "sleep 500", outlet);
			return line;
		}

		#endregion
	}
}
