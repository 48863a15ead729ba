/*
 * Downloads and installs the certificates listed on a web server. The constructor checks the base
 * URL and immediately fetches the XML list into memory, throwing if that fails, so every later
 * call works on that one cached copy. GetCertCount, GetChangeDate and InstallNewCerts each parse
 * the cached XML again through XmlHandler. InstallNewCerts asks Certhandler which listed
 * certificates are missing from the target store, downloads only those and imports them, then
 * checks the store again to count what is still missing.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Net;

using DE.Zalritec.CertDistribCommon.XML;
using DE.Zalritec.CertDistribCommon.IO;
using DE.Zalritec.CertDistribCommon.Certificates;

using System.Windows.Forms;

namespace DE.Zalritec.CertDistribCommon
{
    public class Certinstaller
    {
        private StoreLocation storeLocation;
        private StoreName storeName;
        private string url = string.Empty;
        private string xmlDescriptor;
        private XmlHandler xmlHandler;

        public Certinstaller(CertInstallerSettings settings)
        {
            this.url = settings.BaseUrl;
            this.storeLocation = settings.StoreLocation;
            this.storeName = settings.StoreName;

            this.xmlHandler = new XmlHandler();

            WebAccess fileAccess = new WebAccess();
            fileAccess.Location = url;

            

            // WebRequest.Create only checks that the URL, after WebAccess has added a scheme and a
            // trailing slash, forms a valid request URI; an invalid URL becomes an
            // ArgumentException.
            try
            {
                WebRequest.Create(fileAccess.Location);
            }
            catch (Exception)
            {
                throw new ArgumentException("Invalid url provided");
                
            }

            // An exception during the fetch leaves error as Unknown, so every failure ends in the
            // same exception, which names the ERRORS value.
            ERRORS error = ERRORS.Unknown;
            try
            {
                error = this.GetDescriptor();
            }
            catch (Exception)
            { }

            if (ERRORS.Ok != error)
            {
                throw new Exception("Error getting XML document (" + error.ToString() + ")");
            }

        }

        /// <summary>
        /// Counts the Certificate entries in the cached list; throws XmlException if the list lacks
        /// a readable LastUpdate.
        /// </summary>
        public int GetCertCount()
        {
            DateTime date;
            return this.xmlHandler.GetDescriptorsFromXml(this.xmlDescriptor, out date).Length;
        }

        /// <summary>
        /// Decodes the downloaded list as UTF-8 and strips any byte-order mark. Text that does not
        /// start with '&lt;' after trimming is still stored but is reported as XmlFormatError,
        /// which makes the constructor throw.
        /// </summary>
        private ERRORS GetDescriptor()
        {
            ERRORS Error = ERRORS.Unknown;

            byte[] content = this.GetFileFromWeb(XmlHandler.XML_FILENAME, out Error);
            if (Error != ERRORS.Ok)
            {
                return Error;
            }

            string result = new string(Encoding.UTF8.GetChars(content)).TrimStart('\uFEFF');

            if (!result.Trim().StartsWith("<"))
            {
                Error = ERRORS.XmlFormatError;
            }

            this.xmlDescriptor = result;

            return Error;
        }

        /// <summary>
        /// Returns the list's LastUpdate value; this parses the whole cached document again.
        /// </summary>
        public DateTime GetChangeDate()
        {
            DateTime date;
            this.xmlHandler.GetDescriptorsFromXml(this.xmlDescriptor, out date);

            return date;
        }

        /// <summary>
        /// totalCerts is the number of listed entries, and newCerts is how many were missing before
        /// import. errorCerts is how many are still missing after import, found by a second store
        /// check. Entries whose download or parse fails are skipped silently and show up only in
        /// errorCerts.
        /// </summary>
        public void InstallNewCerts(out int totalCerts, out int newCerts, out int errorCerts)
        {
            Certhandler handler = new Certhandler(this.storeName, this.storeLocation);

            DateTime date;
            CertDescriptor[] possibleCerts = this.xmlHandler.GetDescriptorsFromXml(this.xmlDescriptor, out date);
            totalCerts = possibleCerts.Length;

            CertDescriptor[] certsNotInStore = handler.GetCertsNotInStore(possibleCerts).ToArray();
            newCerts = certsNotInStore.Length;

            List<X509Certificate2> certs = new List<X509Certificate2>();
            int fileErrors = 0;

            ERRORS Error;
            byte[] rawData;
            foreach (CertDescriptor desc in certsNotInStore)
            {
                rawData = this.GetFileFromWeb(desc.Filename, out Error);
                // On a connection error GetFileFromWeb returns an empty array, not null. That
                // array reaches GetCertFromBinary, which throws ArgumentException, and the catch
                // below skips the entry.
                if (rawData != null && rawData.Length >= 0)
                {
                    try
                    {
                        certs.Add(handler.GetCertFromBinary(rawData));
                    }
                    catch (Exception)
                    { }
                }
                else
                {
                    fileErrors++;
                }
            }

            handler.ImportCerts(certs.ToArray());

            errorCerts = handler.GetCertsNotInStore(possibleCerts).Count;
        }

        /// <summary>
        /// Tries up to three times and stops at the first non-empty response; setting count to 0
        /// ends the loop on success. An all-empty result returns an empty array with
        /// ConnectionError. An exception sets Unknown and may return null.
        /// </summary>
        private byte[] GetFileFromWeb(string filename, out ERRORS Error)
        {
            byte[] file = null;
            ERRORS returnValue = ERRORS.Unknown;

            try
            {
                WebAccess fileAccess = new WebAccess();
                fileAccess.Location = url;

                IFileAccess access = fileAccess;
                int count = 3;
                while (count > 0)
                {
                    file = access.GetFile(filename);

                    if (file == null || file.Length == 0)
                    {

                        count--;
                    }
                    else
                    {
                        count = 0;
                    }
                }

                if (file == null || file.Length == 0)
                {
                    file = new byte[0];
                    returnValue = ERRORS.ConnectionError;
                }
                else
                {
                    returnValue = ERRORS.Ok;
                }
            }

            catch (Exception)
            {
                returnValue = ERRORS.Unknown;
            }
            Error = returnValue;
            return file;
        }

        [Obsolete("replaced by other methods")]
        private void InstallCertsFromWeb(string url)
        {
            WebAccess fileAccess = new WebAccess();
            fileAccess.Location = url;

            IFileAccess access = fileAccess;

            Certhandler handler = new Certhandler(StoreName.AddressBook, StoreLocation.CurrentUser);


            byte[] file = null;
            int count = 3;
            while (count > 0)
            {
                file = access.GetFile(XmlHandler.XML_FILENAME);

                if (file == null || file.Length == 0)
                {
                    
                    count--;
                }
                else
                {
                    count = 0;
                }
            }
            if (file == null || file.Length == 0)
            {
                return;
            }

            XmlHandler xmlhandler = new XmlHandler();
            DateTime date;

            CertDescriptor[] possibleCerts = xmlhandler.GetDescriptorsFromXml(file, out date);

            CertDescriptor[] certsNotInStore = handler.GetCertsNotInStore(possibleCerts).ToArray();

            List<X509Certificate2> certs = new List<X509Certificate2>();
            int fileErrors = 0;

            byte[] rawData;
            foreach (CertDescriptor desc in certsNotInStore)
            {
                rawData = access.GetFile(desc.Filename);
                if (rawData != null && rawData.Length >= 0)
                {
                    certs.Add(handler.GetCertFromBinary(rawData));
                }
                else
                {
                    fileErrors++;
                }
            }
            handler.ImportCerts(certs.ToArray());
        }
    }
}
