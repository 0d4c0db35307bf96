using System;
using System.Linq;
using Wellevia.Shared;
using Wellevia.Shared.Enums;
using Xunit;

namespace Wellevia.Tests
{
	public class SharedTests
	{
		[Theory]
		[InlineData(CardType.Visa, "4111 1111 1111 1111")]
		[InlineData(CardType.MasterCard, "5500000000000004")]
		[InlineData(CardType.BankCard, "5610591081018250")]
		[InlineData(CardType.AmericanExpress, "378282246310005")]
		[InlineData(CardType.Discover, "6011111111111117")]
		[InlineData(CardType.DinersClub, "30569309025904")]
		[InlineData(CardType.JCB, "3530111333300000")]
		public void CreditCardValidation_AcceptsAValidNumberOfEachType(CardType cardType, string number)
		{
			Assert.True(CreditCardValidation.Validate(cardType, number));
		}

		/// <summary>
		/// Each case breaks one rule: a Visa number under the MasterCard type, fifteen or seventeen
		/// digits, or a wrong check digit.
		/// </summary>
		[Theory]
		[InlineData(CardType.MasterCard, "4111111111111111")]
		[InlineData(CardType.Visa, "411111111111111")]
		[InlineData(CardType.Visa, "4111111111111112")]
		[InlineData(CardType.Visa, "41111111111111111")]
		public void CreditCardValidation_RefusesBadPrefixLengthOrCheckDigit(CardType cardType, string number)
		{
			Assert.False(CreditCardValidation.Validate(cardType, number));
		}

		[Theory]
		[InlineData("someone@example.com", true)]
		[InlineData("first.last@mail.co.uk", true)]
		[InlineData("someone@example.xyz", false)]
		[InlineData("not an address", false)]
		[InlineData("", false)]
		public void IsValidEmail_ChecksFormAndDomain(string email, bool expected)
		{
			Assert.Equal(expected, email.IsValidEmail());
		}

		[Theory]
		[InlineData("someone@example.com", true)]
		[InlineData("someone@example", false)]
		[InlineData("someone@example.zzz", false)]
		public void EmailValidation_IsValidExtension(string email, bool expected)
		{
			Assert.Equal(expected, EmailValidation.IsValidExtension(email));
		}

		[Theory]
		[InlineData("password1", true)]
		[InlineData("pass1", false)]
		[InlineData("password", false)]
		[InlineData("", false)]
		public void PasswordValidation_NeedsEightCharactersWithADigit(string password, bool expected)
		{
			Assert.Equal(expected, PasswordValidation.IsValidPassword(password));
			Assert.Equal(expected, password.IsValidPassword());
		}

		[Fact]
		public void Encryption_DecryptsWhatItEncrypted()
		{
			var encryption = new Encryption();
			var encrypted = encryption.EncryptToString("secret pässword 1");

			Assert.NotEqual("secret pässword 1", encrypted);
			// A second instance decrypts the text, so the key cannot depend on the instance.
			Assert.Equal("secret pässword 1", new Encryption().DecryptString(encrypted));
			// The extension must give the same text as a new instance, so encryption has to be
			// deterministic.
			Assert.Equal(encrypted, "secret pässword 1".EncryptPassword());
		}

		[Fact]
		public void Encryption_StrToByteArrayOfEmptyStringThrows()
		{
			// Assert.Throws matches the exact type, so throwing a subclass of Exception would fail
			// this test.
			Assert.Throws<Exception>(() => new Encryption().StrToByteArray(string.Empty));
		}

		[Theory]
		[InlineData("not a url")]
		[InlineData("ftp://songs.example/song.mp3")]
		public void IsUrlOk_IsFalseForARelativeAddressOrAnotherScheme(string url)
		{
			Assert.False(url.IsUrlOk());
		}

		[Fact]
		public void GeneratePassword_GivesEightCharactersFromItsAlphabet()
		{
			var password = StringExtensions.GeneratePassword();

			Assert.Equal(8, password.Length);
			Assert.True(password.All(char.IsLetterOrDigit));
		}
	}
}
