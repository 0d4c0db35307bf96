/*
 * Exposes values from the application's appSettings section as read-only static string properties,
 * looked up through ConfigurationManager on every access, so a key missing from the config yields
 * null.
 */
namespace Wellevia.Shared
{
    using System.Configuration;
    
    public static class ApplicationConfiguration
    {
        public static string EmailSupport
        {
            get { return ConfigurationManager.AppSettings["EmailSupport"]; }
        }

        public static string EmailFrom
        {
            get { return ConfigurationManager.AppSettings["EmailFrom"]; }
        }

        public static string EmailPW
        {
            get { return ConfigurationManager.AppSettings["EmailPW"]; }
        }

        /// <summary>
        /// Returned as raw text rather than a bool, so callers must compare or parse the string
        /// themselves.
        /// </summary>
        public static string IsTestMode
        {
            get { return ConfigurationManager.AppSettings["IsTestMode"]; }
        }

        public static string StripeAPIKey
        {
            get { return ConfigurationManager.AppSettings["StripeAPIKey"]; }
        }

        /// <summary>
        /// Kept separate from StripeAPIKey; nothing in this class picks between the two based on
        /// IsTestMode.
        /// </summary>
        public static string StripeAPITestKey
        {
            get { return ConfigurationManager.AppSettings["StripeAPITestKey"]; }
        }

        public static string StripePlanId
        {
            get { return ConfigurationManager.AppSettings["StripePlanId"]; }
        }

        public static string BaseUrl
        {
            get { return ConfigurationManager.AppSettings["BaseUrl"]; }
        }
    }
}
