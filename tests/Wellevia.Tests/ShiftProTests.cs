using System;
using Xunit;

namespace Wellevia.Tests
{
	// Shift to Pro and payment details, from the program's start as a trial user: the billing stand-in declines;
	// only the test's own call marks an account paid.
	public class ShiftProTests : ProgramTestBase
	{
		[Fact]
		public void ShiftPro_TheCardIsSentAndDeclined_ATrialLimitLeadsBackToTheTab()
		{
			using (var run = StartWithNewAccount()) {
				// A trial account starts on the Start Page, with the Shift Pro tab at index 2.
				Assert.Contains("tabs=- | Start Page | Shift Pro | + selected=1", AccountTests.Show(run, "", "SearchTabView"));
				Assert.Contains("selected=2", AccountTests.Show(run, "click ShiftProButton", "SearchTabView"));

				// The account is not marked paid, so even a valid Visa number is declined.
				FillCard(run, "Visa", "4111", "1111", "1111", "1111");
				run.Do("click SubmitButton");
				run.WaitFor("[alert] We were unable to process your credit card.  Please double check information and try again.");

				// The four new playlists pass the trial limit, and the limit alert reselects the
				// Shift Pro tab.
				run.Do("select SearchTabView 1", "menu FileNewPlaylistMenuItem_Action:", "menu FileNewPlaylistMenuItem_Action:", "menu FileNewPlaylistMenuItem_Action:", "menu FileNewPlaylistMenuItem_Action:");
				run.WaitFor("[alert] You have reached the maximum number of playlists allowed for the trial version");
				Assert.Contains("tabs=- | Start Page | Shift Pro | + selected=2", AccountTests.Show(run, "", "SearchTabView"));
			}
		}

		[Fact]
		public void PaymentForm_RefusesMissingNonNumericInvalidAndExpiredDetails()
		{
			using (var run = StartWithNewAccount()) {
				run.Do("click ShiftProButton", "click SubmitButton");
				foreach (var field in new[] { "_CCTypes", "_CC1Field", "_CC4Field", "_CVCField", "_CCMonths", "_CCYears" })
					Assert.Contains("tooltip=Required!", AccountTests.Show(run, "", field));

				// Any character other than a digit, or a fifth digit, is refused and leaves the
				// field blank.
				run.Do("type _CC1Field 41a1");
				Assert.Contains("value= ", AccountTests.Show(run, "", "_CC1Field"));
				run.Do("type _CC1Field 41111");
				Assert.Contains("value= ", AccountTests.Show(run, "", "_CC1Field"));

				// A MasterCard number is not a Visa number; a Visa number must pass the check digit.
				FillCard(run, "Visa", "5555", "5555", "5555", "4444");
				Assert.Contains("tooltip=Credit Card Number is invalid", AccountTests.Show(run, "click SubmitButton", "_CC1Field"));
				FillCard(run, "Visa", "4111", "1111", "1111", "1112");
				Assert.Contains("tooltip=Credit Card Number is invalid", AccountTests.Show(run, "click SubmitButton", "_CC4Field"));

				// Month index 0 is January and year index 0 the current year, so in March Month -
				// 2 selects index 1, February. In January last month falls in the previous year,
				// so the check is skipped.
				if (DateTime.Now.Month > 1) {
					FillCard(run, "Master Card", "5555", "5555", "5555", "4444");
					run.Do("select _CCMonths " + (DateTime.Now.Month - 2), "select _CCYears 0");
					Assert.Contains("tooltip=Expired", AccountTests.Show(run, "click SubmitButton", "_CCMonths"));
					Assert.Contains("tooltip=Expired", AccountTests.Show(run, "", "_CCYears"));
				}
				// None of the refused forms may reach billing.
				Assert.DoesNotContain("[alert]", run.Output);
			}
		}

		[Fact]
		public void Upgrade_OfAnAccountTheTestMarkedPaid_HidesShiftProAndShowsPaidMenus()
		{
			using (var run = StartWithNewAccount()) {
				Assert.Contains("hidden=True", AccountTests.Show(run, "", "OptionsDeauthorizeMenuItem"));
				run.Do("click ShiftProButton");
				// The account is marked paid between opening the form and submitting it, so the
				// submit succeeds.
				AccountTests.MarkPaid("ann@example.com");
				FillCard(run, "Visa", "4111", "1111", "1111", "1111");
				run.Do("click SubmitButton");
				run.WaitFor("[alert] Congratulations you have successfully upgraded to Wellevia Pro!");

				Assert.DoesNotContain("Shift Pro", AccountTests.Show(run, "", "SearchTabView"));
				foreach (var hidden in new[] { "ShiftProButton", "FileShiftToProMenuItem", "TrialCountdownBox", "TrialTimerBox" })
					Assert.Contains("hidden=True", AccountTests.Show(run, "", hidden));
				foreach (var shown in new[] { "OptionsDeauthorizeMenuItem", "MyAccountUpdatePaymentDetailsMenuItem" })
					Assert.Contains("enabled=True hidden=False", AccountTests.Show(run, "", shown));

				run.Do("menu MyAccountUpdatePaymentDetailsMenuItem_Action:");
				run.WaitFor("[tab] Payment Information");
				Assert.Contains("items=7 ", AccountTests.Show(run, "", "_CCTypes"));
				Assert.Contains("| Payment Information | + selected=", AccountTests.Show(run, "", "SearchTabView"));
			}
		}

		/// <summary>Fills the payment form with a card expiring in December of next year.</summary>
		private static void FillCard(ProgramRun run, string type, string cc1, string cc2, string cc3, string cc4)
		{
			// The order must match the _CCTypes list because the index is what gets selected. The
			// upgrade test expects seven items.
			var types = new[] { "American Express", "Bank Card", "Diners Club", "Discover", "JCB", "Master Card", "Visa" };
			run.Do("select _CCTypes " + Array.IndexOf(types, type), "type _CC1Field " + cc1, "type _CC2Field " + cc2, "type _CC3Field " + cc3, "type _CC4Field " + cc4,
				"type _CVCField 123", "select _CCMonths 11", "select _CCYears 1");
		}
	}
}
