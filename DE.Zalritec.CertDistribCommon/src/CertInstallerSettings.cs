/*
 * Holds the settings a Certinstaller reads once in its constructor: which certificate store to
 * target, and the base URL that the list file and certificate files are fetched from. By default
 * it targets the current user's AddressBook store.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using DE.Zalritec.CertDistribCommon.IO;

namespace DE.Zalritec.CertDistribCommon
{
    public class CertInstallerSettings
    {
        private StoreLocation storeLocation = StoreLocation.CurrentUser;
        private StoreName storeName = StoreName.AddressBook;
        /// <summary>
        /// Starts at DateTime.MinValue; nothing in this class changes it.
        /// </summary>
        private DateTime lastXmlFileDate = DateTime.MinValue;
        private string baseUrl;

        public StoreLocation StoreLocation
        {
            get { return storeLocation; }
            set { storeLocation = value; }
        }

        public StoreName StoreName
        {
            get { return storeName; }
            set { storeName = value; }
        }

        public DateTime LastXmlFileDate
        {
            get { return lastXmlFileDate; }
            set { lastXmlFileDate = value; }
        }

        public string BaseUrl
        {
            get { return baseUrl; }
            set { baseUrl = value; }
        }
    }
}
