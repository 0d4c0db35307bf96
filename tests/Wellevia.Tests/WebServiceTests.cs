extern alias server;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Wellevia.Shared;
using Wellevia.WelleviaWeb;
using Xunit;

namespace Wellevia.Tests
{
	// The Wellevia web service stand-in (stubs/Server) called through the program's proxy WebServiceMac.
	public class WebServiceTests : IDisposable
	{
		private readonly HttpListener _Listener;
		private readonly string _BaseUrl;
		private readonly string _StateDir;

		public WebServiceTests()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			_StateDir = Path.Combine(Path.GetTempPath(), "wellevia-ws-" + Guid.NewGuid().ToString("N"));
			_Listener = server::Wellevia.StubServer.Program.Start(port, _StateDir);
			_BaseUrl = "http://127.0.0.1:" + port + "/";
		}

		public void Dispose()
		{
			_Listener.Close();
			Directory.Delete(_StateDir, true);
		}

		private WebServiceMac Service()
		{
			return new WebServiceMac { Url = _BaseUrl + "WebServiceMac.asmx" };
		}

		private string CreateAccount(string email, string password = "secret123")
		{
			return Service().UpdateUserProfileDetails(new UserProfileDetails { FirstName = "Ann", LastName = "Lee", Email = email, Password = password.EncryptPassword() });
		}

		[Fact]
		public void Accounts_EmailIsUniqueAndOnlyTheRightPasswordLogsIn()
		{
			var service = Service();
			Assert.Equal(string.Empty, CreateAccount("ann@example.com"));
			Assert.Contains("already exists", CreateAccount("ANN@example.com"));
			Assert.False(service.GetIsEmailUnique("ann@example.com", 0));
			Assert.True(service.GetIsEmailUnique("bob@example.com", 0));

			var refused = service.Authorize("ann@example.com", "wrong1234".EncryptPassword(), "machine-1", string.Empty, string.Empty, null);
			Assert.Equal("Invalid email or password.", refused.ErrorMessage);
			Assert.False(service.Authenticate("ann@example.com", "wrong1234".EncryptPassword()));

			var user = service.Authorize("ann@example.com", "secret123".EncryptPassword(), "machine-1", string.Empty, string.Empty, null);
			Assert.True(string.IsNullOrEmpty(user.ErrorMessage));
			Assert.True(user.UserId > 0);
			Assert.False(user.IsPaid);
			Assert.False(user.IsTrialExpired);
			Assert.Equal(25, user.RemainingDownloads);
			Assert.Equal("secret123".EncryptPassword(), user.Password);
			Assert.Equal("Ann", service.GetUserProfileDetailsByUserId(user.UserId).FirstName);

			Assert.True(service.ChangeUserPassword(user.UserId, "newpass456".EncryptPassword()));
			Assert.False(service.Authenticate("ann@example.com", "secret123".EncryptPassword()));
			Assert.True(service.Authenticate("ann@example.com", "newpass456".EncryptPassword()));

			Assert.Equal(string.Empty, service.AddPasswordReset("ann@example.com"));
			Assert.False(service.Authenticate("ann@example.com", "newpass456".EncryptPassword()));
			Assert.Contains("ann@example.com", File.ReadAllText(Path.Combine(_StateDir, "mail.log")));
		}

		[Fact]
		public void Trial_OnePerComputerCountsDownloads()
		{
			var service = Service();
			CreateAccount("first@example.com");
			CreateAccount("second@example.com");

			var first = service.Authorize("first@example.com", "secret123".EncryptPassword(), "machine-t", string.Empty, string.Empty, null);
			Assert.Equal(ErrorCodes.None, first.ErrorCode);
			var added = service.DownloadAdd(first.UserId, "Song", "http://127.0.0.1/youtube/watch?v=a");
			Assert.Equal(new[] { string.Empty, added[1], "24" }, added);
			Assert.Equal(24, service.GetRemainingDownloadsAndTimer(first.UserId).RemainingDownloads);
			Assert.Equal(new[] { string.Empty, "25" }, service.DownloadDelete(int.Parse(added[1]), first.UserId));

			var second = service.Authorize("second@example.com", "secret123".EncryptPassword(), "machine-t", string.Empty, string.Empty, null);
			Assert.Equal(ErrorCodes.SingleActiveTrialPerMachine, second.ErrorCode);
			Assert.True(second.IsTrialExpired);
		}

		[Fact]
		public void Devices_AtMostTwoAuthorizedUntilOneIsDeauthorized()
		{
			var service = Service();
			CreateAccount("devices@example.com");
			var password = "secret123".EncryptPassword();

			var user = service.Authorize("devices@example.com", password, "device-1", string.Empty, string.Empty, null);
			Assert.Equal(ErrorCodes.None, service.Authorize("devices@example.com", password, "device-2", string.Empty, string.Empty, null).ErrorCode);
			Assert.Equal(ErrorCodes.TwoAuthorizedDevicesPerMachine, service.Authorize("devices@example.com", password, "device-3", string.Empty, string.Empty, null).ErrorCode);
			Assert.Equal(ErrorCodes.DeviceNotAuthorized, service.Authorize("devices@example.com", password, string.Empty, string.Empty, string.Empty, null).ErrorCode);

			Assert.Equal(string.Empty, service.DeAuthorize(user.UserId, "device-1"));
			Assert.NotEqual(string.Empty, service.DeAuthorize(user.UserId, "device-1"));
			Assert.Equal(ErrorCodes.None, service.Authorize("devices@example.com", password, "device-3", string.Empty, string.Empty, null).ErrorCode);
		}

		[Fact]
		public void Facebook_UnknownIdIsNotFoundUntilAnAccountIsCreatedForIt()
		{
			var service = Service();
			var expires = new DateTime(2030, 1, 2, 3, 4, 5);
			Assert.Null(service.Authorize(string.Empty, string.Empty, "machine-f", "fb-42", "token-1", expires));

			var created = service.CreateFacebookUser(new ClientUser { FirstName = "Fay", LastName = "Book", Email = "fay@example.com", Password = "pw123456".EncryptPassword(), FacebookId = "fb-42", MachineId = "machine-f" });
			Assert.True(string.IsNullOrEmpty(created.ErrorMessage));
			Assert.Contains("already exists", service.CreateFacebookUser(new ClientUser { Email = "fay@example.com", FacebookId = "fb-43", MachineId = "machine-f" }).ErrorMessage);

			var user = service.Authorize(string.Empty, string.Empty, "machine-f", "fb-42", "token-2", expires);
			Assert.Equal(created.UserId, user.UserId);
			Assert.Equal("token-2", user.FacebookAccessToken);
			Assert.Equal(expires, user.FacebookAccessExpires);
		}

		[Fact]
		public void Payment_IsDeclinedAndOnlyTheTestCallMarksPaid()
		{
			var service = Service();
			CreateAccount("pay@example.com");
			var password = "secret123".EncryptPassword();
			var user = service.Authorize("pay@example.com", password, "machine-p", string.Empty, string.Empty, null);

			var upgraded = service.UpgradeFromWellevia(new ClientUser { UserId = user.UserId, Email = user.Email, Password = password, MachineId = "machine-p", CCNumber = "4111111111111111".EncryptPassword() });
			Assert.False(upgraded.IsPaid);
			Assert.Contains("declined", upgraded.ErrorMessage);
			Assert.Contains("declined", service.CreateProAccountFromSoftware(new ClientUser(), new UserProfileDetails { Email = "pro@example.com", Password = password }));
			Assert.Equal(ErrorCodes.DeviceNotAuthorized, service.UpgradeFromWellevia(new ClientUser { UserId = user.UserId, Password = password, MachineId = "other" }).ErrorCode);
			Assert.False(service.Authorize("pay@example.com", password, "machine-p", string.Empty, string.Empty, null).IsPaid);

			using (var client = new WebClient())
			{
				Assert.Equal("paid", client.UploadString(_BaseUrl + "test/markpaid?email=pay@example.com", string.Empty));
			}
			var paid = service.Authorize("pay@example.com", password, "machine-p", string.Empty, string.Empty, null);
			Assert.True(paid.IsPaid);
			Assert.NotNull(paid.PaidDate);
		}
	}
}
