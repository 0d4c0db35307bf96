/*
 * Checks whether a string ends with one of a fixed list of domain suffixes. Null, empty and
 * dot-less input return false.
 */
using System;
using System.Linq;

namespace Wellevia.Shared
{
    public sealed class EmailValidation
    {
        public EmailValidation() { }

        public static Boolean IsValidExtension(String input)
        {
            if (String.IsNullOrEmpty(input))
                return false;

            if (!input.Contains("."))
                return false;

            String email = input.GetLast(6);

            String[] masterDomainNames = new String[] { ".com", ".info", ".de", ".me", ".bz", ".net", ".biz", ".us", ".name", ".cc", ".co", ".tel", ".us.com", ".am", 
                ".gs", ".org", ".eu", ".pro", ".uk.com", ".asia", ".mobi", ".co.uk", ".eu.com", ".de.com", ".xxx" };

            Boolean isCorrectEmail = false;
            // The first suffix that matches ends the loop. The order of the list does not change
            // the result.
            foreach (String domain in masterDomainNames)
            {
                if (email.EndsWith(domain))
                {
                    isCorrectEmail = true;
                    break;
                }
            }

            return isCorrectEmail;
        }
    }
}
