/*
 * Describes one certificate by serial number, issuer and file name, the form in which the XML list
 * carries entries and in which Certhandler compares them against a store. A descriptor is built
 * either from given values or by loading a certificate file.
 */
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using DE.Zalritec.CertDistribCommon.IO;

namespace DE.Zalritec.CertDistribCommon.Certificates
{
    public class CertDescriptor
    {
        private string serialNumber;
        private string issuer;
        private string filename;

        public string Filename
        {
            get { return filename; }
            set { filename = value; }
        }

        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }

        public string Issuer
        {
            get { return issuer; }
            set { issuer = value; }
        }

        public CertDescriptor(string serial, string issuer, string filename)
        {
            this.serialNumber = serial;
            this.issuer = issuer;
            this.filename = filename;
        }

        /// <summary>
        /// Loading throws if the file is missing or is not a certificate; the path is stored
        /// exactly as passed, not reduced to a bare name.
        /// </summary>
        public CertDescriptor(string file)
        {
            X509Certificate2 cert = new X509Certificate2(file);
            this.serialNumber = cert.SerialNumber;
            this.issuer = cert.Issuer;
            this.filename = file;
        }
    }
}
