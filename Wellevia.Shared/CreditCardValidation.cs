/*
 * Checks whether a card number fits a given card type. It extracts the digits from the string,
 * checks their count and leading digits for that type, then applies the Luhn checksum. The class
 * only offers a static method, and its private constructor prevents instances.
 */
using System;

namespace Wellevia.Shared
{
    public sealed class CreditCardValidation
    {
        private CreditCardValidation()
        {
            
        }

        #region [ Methods ]

        public static Boolean Validate(Enums.CardType cardType, String cardNumber)
        {
            // Holds at most 16 digits. Non-digit characters such as spaces or dashes are skipped,
            // so "4111-1111-1111-1111" reads as 16 digits.
            Byte[] digits = new Byte[16];

            Int16 length = 0;

            // A null cardNumber throws here rather than returning false.
            for (Int32 i = 0; i < cardNumber.Length; i++)
                if (Char.IsDigit(cardNumber, i))
                {
                    // A 17th digit rejects the number at once instead of overrunning the buffer.
                    if (length == 16)
                        return false;
                    digits[length++] = Byte.Parse(cardNumber[i].ToString());
                }

            switch (cardType)
            {
                case Enums.CardType.MasterCard:
                    if (length != 16)
                        return false;
                    // Accepts prefixes 51 to 55.
                    if (digits[0] != 5 || digits[1] == 0 || digits[1] > 5)
                        return false;
                    break;
                case Enums.CardType.BankCard:
                    if (length != 16)
                        return false;
                    // Accepts prefixes 560 and 561.
                    if (digits[0] != 5 || digits[1] != 6 || digits[2] > 1)
                        return false;
                    break;
                case Enums.CardType.Visa:
                    if (length != 16 && length != 13)
                        return false;
                    if (digits[0] != 4)
                        return false;
                    break;
                case Enums.CardType.AmericanExpress:
                    if (length != 15)
                        return false;
                    // && binds tighter than ||, so this rejects unless the first digit is 3 and
                    // the second is 4 or 7 (prefixes 34 and 37).
                    if (digits[0] != 3 || (digits[1] != 4) && (digits[1] != 7))
                        return false;
                    break;
                case Enums.CardType.Discover:
                    if (length != 16)
                        return false;
                    if (digits[0] != 6 || digits[1] != 0 || digits[2] != 1 || digits[3] != 1)
                        return false;
                    break;
                case Enums.CardType.DinersClub:
                    if (length != 14)
                        return false;
                    // Accepts 300 to 305, 36 and 38.
                    if (digits[0] != 3 || (digits[1] != 0 && digits[1] != 6 && digits[1] != 8) || (digits[1] == 0 && digits[2] > 5))
                        return false;
                    break;
                case Enums.CardType.JCB:
                    if (length != 16 && length != 15)
                        return false;
                    if (digits[0] != 3 || digits[1] != 5)
                        return false;
                    break;
            }

            Int32 sum = 0;

            for (Int32 i = length - 1; i >= 0; i--)
            {
                // Doubles every second digit counting leftward from the rightmost one, which is
                // never doubled. For 16 digits, the even indexes 0 to 14 are doubled.
                if (i % 2 == length % 2)
                {
                    Int32 n = digits[i] * 2;
                    // Adds the digits of the doubled value, for example 7*2=14 gives 1+4=5.
                    sum += (n / 10 + n % 10);
                }
                else
                    sum += digits[i];
            }

            // For example, "4111111111111111" gives 8+7*2 doubled plus eight undoubled ones, which
            // is 30, so it is valid.
            return (sum % 10 == 0);
        }

        #endregion
    }
}
