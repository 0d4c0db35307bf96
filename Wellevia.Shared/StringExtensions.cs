/*
 * Provides string helpers: random password generation, reversible encryption and MD5 hashing of
 * strings, a URL reachability check, and format checks for passwords, emails and integers.
 * GeneratePassword depends on IsValidPassword to accept its result. IsValidEmail depends on
 * IsValidEmailExtension, which uses GetLast to compare string tails.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace Wellevia.Shared
{
    public static class StringExtensions
    {
        #region [ Methods ]

        public static String GeneratePassword()
        {
            const String chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            using (var random = new RNGCryptoServiceProvider())
            {
                var buffer = new byte[4];
                // Builds eight characters, each taken from chars at a fresh 4-byte random number
                // modulo 62. For example, 130 gives index 6, which is 'G'.
                var result = new string(Enumerable.Repeat(chars, 8).Select(s =>
                {
                    random.GetBytes(buffer);
                    return s[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)s.Length)];
                }).ToArray());
                // Eight characters always satisfy the length rule, so a retry happens only when no
                // digit was drawn. Each retry recurses with a new generator.
                if (!result.IsValidPassword())
                    return GeneratePassword();
                return result;
            }
        }

        public static String EncryptPassword(this String value)
        {
            Encryption encryption = new Encryption();
            // Delegates to Encryption.EncryptToString, which builds a fresh Encryption instance on
            // each call.
            return encryption.EncryptToString(value);
        }

        public static String EncryptToMD5(this String value)
        {
            MD5 md5Hasher = new MD5CryptoServiceProvider();
            // BitConverter.ToString yields uppercase hex byte pairs joined by hyphens, 47
            // characters for the 16-byte hash. Encoding.Default depends on the machine's code
            // page, so non-ASCII input can hash differently between machines.
            String hashedString = BitConverter.ToString(md5Hasher.ComputeHash(Encoding.Default.GetBytes(value)));
            return hashedString;
        }

        public static Boolean IsUrlOk(this String value)
        {
            try
            {
                String status = String.Empty;
                // Create throws UriFormatException for a malformed URL and NotSupportedException
                // for an unknown scheme. A non-HTTP scheme fails the cast with
                // InvalidCastException. The catch below turns each of these into false.
                HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(value);
                webRequest.KeepAlive = false;
                // GetResponse throws WebException for error status codes such as 404, so those
                // also return false.
                using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
                    status = webResponse.StatusDescription;

                // Compares the status description text exactly, not the numeric status code.
                return (status == "OK");
            }
            catch (Exception ex) when (ex is WebException || ex is UriFormatException || ex is InvalidCastException || ex is NotSupportedException)
            {
                return false;
            }
        }

        // extension function that returns last n characters from a string
        public static string GetLast(this string value, int tailLength)
        {
            // A negative tailLength makes Substring throw.
            if (tailLength >= value.Length)
                return value;
            return value.Substring(value.Length - tailLength);
        }

        public static Boolean IsValidPassword(this String value)
        {
            if (String.IsNullOrEmpty(value))
                return false;

            String regEx = @"^.*(?=.{8,})(?=.*[\d]).*$";
            Boolean result = Regex.IsMatch(value, regEx);

            return result;
        }

        public static bool IsValidEmail(this String value)
        {
            if (String.IsNullOrEmpty(value))
                return false;

            // Requires word characters around a single @, with optional -, +, . or ' separated
            // parts, and at least one dot in the domain.
            String regEx = @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";

            Boolean result = Regex.IsMatch(value, regEx);
            if (result)
                result = IsValidEmailExtension(value);

            return result;
        }

        public static Boolean IsValidEmailExtension(this String value)
        {
            if (String.IsNullOrEmpty(value))
                return false;

            String[] masterDomainNames = new String[] { ".com", ".info", ".de", ".me", ".bz", ".net", ".biz", ".us", ".name", ".cc", ".co", ".tel", ".us.com", ".am", 
                ".gs", ".org", ".eu", ".pro", ".uk.com", ".asia", ".mobi", ".co.uk", ".eu.com", ".de.com", ".xxx" };

            Boolean isCorrectEmail = false;
            foreach (String domain in masterDomainNames)
            {
                String substring = value.GetLast(domain.Length);

                if (substring == domain)
                {
                    isCorrectEmail = true;
                    break;
                }
            }

            return isCorrectEmail;
        }

        public static Boolean IsNumeric(this String value)
        {
            try
            {
                Int32 i;
                // Allows a leading sign and surrounding whitespace. Returns false for null and for
                // values outside the Int32 range.
                return Int32.TryParse(value, out i);
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
}
