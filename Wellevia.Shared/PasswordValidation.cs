/*
 * Accepts a password of at least eight characters that contains at least one digit, and rejects
 * null or empty input. The rule is the same as StringExtensions.IsValidPassword.
 */
using System;
using System.Text.RegularExpressions;

namespace Wellevia.Shared
{
    public sealed class PasswordValidation
    {
        public PasswordValidation() { }

        public static Boolean IsValidPassword(String input)
        {
            if (String.IsNullOrEmpty(input))
                return false;

            String regEx = @"^.*(?=.{8,})(?=.*[\d]).*$";
            Boolean result = Regex.IsMatch(input, regEx);

            return result;
        }
    }
}
