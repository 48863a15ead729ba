/*
 * Works on one Windows certificate store chosen by name and location: it checks whether
 * certificates are already present, imports new ones, and turns certificate files or bytes into
 * CertDescriptor values. Each call opens and closes its own X509Store, so no store handle is kept
 * between calls. A descriptor counts as present when its serial number matches one in the store,
 * ignoring case and leading zeros, and the issuer's CN (or OU when there is no CN) matches as
 * well. Certinstaller uses GetCertsNotInStore to decide what to download and ImportCerts to add
 * it.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Windows.Forms;
using DE.Zalritec.CertDistribCommon.IO;

namespace DE.Zalritec.CertDistribCommon.Certificates
{
    public class Certhandler
    {
        private StoreName name;
        private StoreLocation location;

        public Certhandler(StoreName name, StoreLocation location)
        {
            this.name = name;
            this.location = location;
        }

        /// <summary>
        /// Relies on the collection's Contains rather than on the serial and CN/OU comparison used
        /// for descriptors; an error opening the store propagates to the caller.
        /// </summary>
        public bool Exists(X509Certificate2 cert)
        {
            bool returnValue = false;
            X509Store store = new X509Store(name, location);
            store.Open(OpenFlags.ReadOnly);

            returnValue = store.Certificates.Contains(cert);
            store.Close();
            return returnValue;
        }

        /// <summary>
        /// Always empties the current user's AddressBook store, whatever name and location this
        /// instance holds; errors are shown in a message box instead of being thrown.
        /// </summary>
        public static void clearAddressbook()
        {
            try
            {
                X509Store store = new X509Store(StoreName.AddressBook, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite);
                store.RemoveRange(new X509Certificate2Collection(store.Certificates));
                store.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// A descriptor's serial and issuer come from text such as the XML list, so every store
        /// certificate is compared by string rather than by certificate equality. A null serial or
        /// issuer throws, which the GetCertsNotInStore callers catch.
        /// </summary>
        public bool Exists(CertDescriptor cert)
        {
            bool returnValue = false;
            X509Store store = new X509Store(name, location);
            store.Open(OpenFlags.ReadOnly);

            X509Certificate2 cert2;
            string serial, serial2, cnOrOU, cnOrOU2;
            X509Certificate2Enumerator enumerator = store.Certificates.GetEnumerator();

            while (enumerator.MoveNext())
            {
                cert2 = enumerator.Current;
                // Both serials are lowercased and the shorter one is left-padded with zeros. For
                // example, "A1B" becomes "a1b", then "0a1b" when compared with the store's "0A1B",
                // so the two match.
                serial = cert.SerialNumber.ToLower();
                serial2 = cert2.SerialNumber.ToLower();

                if (serial.Length < serial2.Length)
                {
                    serial = serial.PadLeft(serial2.Length, '0');
                }
                if (serial2.Length < serial.Length)
                {
                    serial2 = serial2.PadLeft(serial.Length, '0');
                }

                if (serial.Equals(serial2))
                {
                   // After the serials match, the issuer's CN is taken, or its OU if no CN is
                   // found. The store certificate's value must occur inside the descriptor's
                   // value, so an empty value on the store side matches any descriptor with that
                   // serial.
                   cnOrOU =  Special_GetFromString("cn", cert.Issuer);
                   if (cnOrOU == "") cnOrOU =  Special_GetFromString("ou",cert.Issuer);
                   cnOrOU2 =  Special_GetFromString("cn", cert2.Issuer);
                   if (cnOrOU2 == "") cnOrOU2 =  Special_GetFromString("ou", cert2.Issuer);

                   if (cnOrOU.IndexOf(cnOrOU2)!=-1)
                    {
                        returnValue = true;
                        break;
                    }
                }
            }
            store.Close();
            return returnValue;
        }

        /// <summary>
        /// Any exception while checking a descriptor, such as a null field or a store that cannot
        /// be opened, counts it as missing, so it is still downloaded and offered for import.
        /// </summary>
        public List<CertDescriptor> GetCertsNotInStore(CertDescriptor[] possibleCerts)
        {
            List<CertDescriptor> returnValue = new List<CertDescriptor>();
            foreach (CertDescriptor descriptor in possibleCerts)
            {
                try
                {
                    if (!this.Exists(descriptor))
                    {
                        returnValue.Add(descriptor);
                    }
                }
                catch (Exception)
                {
                    returnValue.Add(descriptor);
                }

            }

            return returnValue;
        }

        /// <summary>
        /// Same rule as the descriptor overload: a certificate whose check throws is reported as
        /// missing.
        /// </summary>
        public List<X509Certificate2> GetCertsNotInStore(List<X509Certificate2> certs)
        {
            List<X509Certificate2> returnValue = new List<X509Certificate2>();
            foreach (X509Certificate2 cert in certs)
            {
                try
                {
                    if (!this.Exists(cert))
                    {
                        returnValue.Add(cert);
                    }
                }
                catch (Exception)
                {
                    returnValue.Add(cert);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Adds all certificates in one ReadWrite session. A failed Add sets the result to false
        /// but does not stop the remaining certificates; a failure to open the store also returns
        /// false.
        /// </summary>
        public bool ImportCerts(X509Certificate2[] certs)
        {
            int notAdded = 0;
            bool returnValue = true;
            try
            {
                X509Store store = new X509Store(name, location);
                store.Open(OpenFlags.ReadWrite);
                foreach (X509Certificate2 cert in certs)
                {
                    try
                    {
                        store.Add(cert);
                        if (!store.Certificates.Contains(cert))
                        {
                            notAdded++;
                        }
                    }
                    catch (Exception)
                    {
                        returnValue = false;
                    }
                }
                store.Close();
            }

            catch (Exception)
            {
                returnValue = false;


            }

            return returnValue;
        }

        /// <summary>
        /// Returns null instead of throwing when the file is missing or unreadable; the
        /// FileNotFoundException raised here is swallowed by the catch below.
        /// </summary>
        public X509Certificate2 GetCertFromFile(string filename)
        {

            X509Certificate2 cert = null;
            try
            {
                if (!File.Exists(filename))
                {
                    throw new FileNotFoundException(filename + " was not found");
                }
                cert = new X509Certificate2(filename);
            }
            catch (Exception)
            {
            }

            return cert;
        }

        /// <summary>
        /// Keeps only the name part of the full path, so the descriptor names the file as it is
        /// served; a null certificate yields null.
        /// </summary>
        public CertDescriptor GetDescriptor(X509Certificate2 cert, string fullFilename)
        {
            CertDescriptor descriptor = null;

            if (cert != null)
            {
                descriptor = new CertDescriptor(string.Empty, string.Empty, string.Empty);
                descriptor.Filename = new FileInfo(fullFilename).Name;
                descriptor.Issuer = cert.Issuer;
                descriptor.SerialNumber = cert.SerialNumber;
            }
            return descriptor;
        }

        /// <summary>
        /// The bool parameter only selects this overload; the given name is stored unchanged.
        /// </summary>
        public CertDescriptor GetDescriptor(X509Certificate2 cert, string shortFilename, bool dummy)
        {
            CertDescriptor descriptor = null;

            if (cert != null)
            {
                descriptor = new CertDescriptor(string.Empty, string.Empty, string.Empty);
                descriptor.Filename = shortFilename;
                descriptor.Issuer = cert.Issuer;
                descriptor.SerialNumber = cert.SerialNumber;
            }
            return descriptor;
        }

        /// <summary>
        /// A missing or unreadable file makes GetCertFromFile return null, and that null becomes a
        /// null descriptor.
        /// </summary>
        public CertDescriptor GetDescriptor(string fullFilename)
        {
            CertDescriptor descriptor = null;

            try
            {
                descriptor = this.GetDescriptor(this.GetCertFromFile(fullFilename), fullFilename);
            }
            catch (Exception)
            { }

            return descriptor;
        }
        /// <summary>
        /// Bytes that cannot be parsed as a certificate yield null rather than an exception.
        /// </summary>
        public CertDescriptor GetDescriptor(byte[] rawData, string fileName)
        {
            CertDescriptor descriptor = null;
            try
            {
                X509Certificate2 cert = new X509Certificate2(rawData);
                if (cert != null)
                {
                    descriptor = this.GetDescriptor(cert, fileName, false);
                }
            }
            catch (Exception)
            { }
            return descriptor;


        }

        /// <summary>
        /// Unlike the descriptor helpers, this throws: ArgumentException for null or empty input,
        /// and whatever the X509Certificate2 constructor throws for bytes it cannot parse.
        /// </summary>
        public X509Certificate2 GetCertFromBinary(byte[] rawData)
        {
            X509Certificate2 cert = null;

            if (rawData == null || rawData.Length == 0)
            {
                throw (new ArgumentException("rawData was null or empty."));
            }

            cert = new X509Certificate2(rawData);
            if (cert == null)
            {
                throw (new Exception("Error getting Certificate from raw data"));
            }

            return cert;

        }


        /// <summary>
        /// Returns the trimmed text after '=' in the first comma-separated part whose trimmed,
        /// lowercased text contains Suchstr, or "" if no part does. Only the text is lowercased, so
        /// Suchstr must be passed in lower case. Example: for "CN=Root CA, O=Org" and "cn", the
        /// first part matches and "Root CA" is returned.
        /// </summary>
        public string Special_GetFromString(string Suchstr, string Text)
        {
            string ret = "";

            string[] parts = Text.Split(',');

            foreach (String text in parts)
            {
                if (ret == "")
                {
                    string tmpstr = text.Trim();
                    tmpstr = tmpstr.ToLower();
                    int pos1 = tmpstr.IndexOf(Suchstr);
                    if (pos1 > -1) 
                    {
                        int pos2 = text.IndexOf("=", pos1);
                        string value = text.Substring(pos2 + 1, text.Length - pos2 - 1);
                        value = value.Trim();
                        ret = value;
                    }
                }
            }
            return ret;
        }
    }
}
