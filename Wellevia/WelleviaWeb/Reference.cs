namespace Wellevia.WelleviaWeb {
    public delegate void AddPasswordResetCompletedEventHandler(object sender, AddPasswordResetCompletedEventArgs args);

    public delegate void AuthenticateCompletedEventHandler(object sender, AuthenticateCompletedEventArgs args);

    public delegate void AuthorizeCompletedEventHandler(object sender, AuthorizeCompletedEventArgs args);

    public delegate void ChangeUserPasswordCompletedEventHandler(object sender, ChangeUserPasswordCompletedEventArgs args);

    public delegate void CreateFacebookUserCompletedEventHandler(object sender, CreateFacebookUserCompletedEventArgs args);

    public delegate void CreateProAccountFromSoftwareCompletedEventHandler(object sender, CreateProAccountFromSoftwareCompletedEventArgs args);

    public delegate void DeAuthorizeCompletedEventHandler(object sender, DeAuthorizeCompletedEventArgs args);

    public delegate void DownloadAddCompletedEventHandler(object sender, DownloadAddCompletedEventArgs args);

    public delegate void DownloadDeleteCompletedEventHandler(object sender, DownloadDeleteCompletedEventArgs args);

    public delegate void DownloadsDeleteCompletedEventHandler(object sender, DownloadsDeleteCompletedEventArgs args);

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17020")]
    public enum ErrorCodes {
        
        None,
        
        SingleActiveTrialPerMachine,
        
        TwoAuthorizedDevicesPerMachine,
        
        DeviceNotAuthorized,
    }

    public delegate void GetAllCreditCardTypesCompletedEventHandler(object sender, GetAllCreditCardTypesCompletedEventArgs args);

    public delegate void GetGenericActiveCountriesCompletedEventHandler(object sender, GetGenericActiveCountriesCompletedEventArgs args);

    public delegate void GetGenericStatesByCountryIdCompletedEventHandler(object sender, GetGenericStatesByCountryIdCompletedEventArgs args);

    public delegate void GetIsEmailUniqueCompletedEventHandler(object sender, GetIsEmailUniqueCompletedEventArgs args);

    public delegate void GetRemainingDownloadsAndTimerCompletedEventHandler(object sender, GetRemainingDownloadsAndTimerCompletedEventArgs args);

    public delegate void GetRemainingDownloadsCompletedEventHandler(object sender, GetRemainingDownloadsCompletedEventArgs args);

    public delegate void GetTestUserCompletedEventHandler(object sender, GetTestUserCompletedEventArgs args);

    public delegate void GetUserProfileDetailsByUserIdCompletedEventHandler(object sender, GetUserProfileDetailsByUserIdCompletedEventArgs args);

    public delegate void GetZipCodeCompletedEventHandler(object sender, GetZipCodeCompletedEventArgs args);

    public delegate void HelloWorldCompletedEventHandler(object sender, HelloWorldCompletedEventArgs args);

    public delegate void LogErrorCompletedEventHandler(object sender, LogErrorCompletedEventArgs args);

    public delegate void UpdateUserProfileDetailsCompletedEventHandler(object sender, UpdateUserProfileDetailsCompletedEventArgs args);

    public delegate void UpgradeFromWelleviaCompletedEventHandler(object sender, UpgradeFromWelleviaCompletedEventArgs args);
}
