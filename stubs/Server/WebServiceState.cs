// Stand-in for the Wellevia web service's database: accounts, authorised computers, trials per computer and downloads,
// kept in memory and saved as XML in the server's state directory when one is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Wellevia.StubServer
{
    public class Account
    {
        public int UserId;
        public string Email;
        public string Password;
        public string FirstName;
        public string LastName;
        public string IPAddress;
        public short OsId;
        public string FacebookId;
        public string FacebookAccessToken;
        public DateTime? FacebookAccessExpires;
        public bool IsPaid;
        public DateTime? PaidDate;
        public DateTime DateCreated;
        public List<string> Machines = new List<string>();
        public List<Download> Downloads = new List<Download>();
    }

    public class Download
    {
        public int DownloadId;
        public string Title;
        public string Url;
        public DateTime Date;
    }

    public class MachineTrial
    {
        public string MachineId;
        public int UserId;
    }

    public class WebServiceState
    {
        #region Fields

        public int NextUserId = 1;
        public int NextDownloadId = 1;
        public List<Account> Accounts = new List<Account>();
        public List<MachineTrial> MachineTrials = new List<MachineTrial>();

        private static readonly XmlSerializer _Serializer = new XmlSerializer(typeof(WebServiceState));

        #endregion

        #region Methods

        public static WebServiceState Load(string path)
        {
            if (path == null || !File.Exists(path))
                return new WebServiceState();
            using (var stream = File.OpenRead(path))
                return (WebServiceState)_Serializer.Deserialize(stream);
        }

        public void Save(string path)
        {
            if (path == null)
                return;
            var temp = path + ".tmp";
            using (var stream = File.Create(temp))
                _Serializer.Serialize(stream, this);
            if (File.Exists(path))
                File.Delete(path);
            File.Move(temp, path);
        }

        #endregion
    }
}
