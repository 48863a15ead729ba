/*
 * Converts between CertDescriptor arrays and the certificate list XML. The root CertificateList
 * element holds a LastUpdate timestamp and a Certificates element with one Certificate per entry,
 * each having Issuer, Serial and FileName children. GetXmlDocument writes that layout stamped with
 * the current time. GetDescriptorsFromXml reads it back, also returns the timestamp, and rejects a
 * document that has no parsable LastUpdate.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Xml;
using DE.Zalritec.CertDistribCommon.Certificates;
using System.Globalization;

namespace DE.Zalritec.CertDistribCommon.XML
{
    public class XmlHandler
    {
        public const string XML_FILENAME = "certlist.xml";

        private const string ELEMENT_ROOT = "CertificateList";
        private const string ELEMENT_LAST_UPDATE = "LastUpdate";
        private const string ELEMENT_CERTIFICATES = "Certificates";
        private const string ELEMENT_CERTIFICATE = "Certificate";
        private const string ELEMENT_ISSUER = "Issuer";
        private const string ELEMENT_SERIAL = "Serial";
        private const string ELEMENT_FILENAME = "FileName";

        private const string DATETIME_FORMAT_STRING = "dd.MM.yyyy - HH:mm";

        /// <summary>
        /// Each access returns a fresh clone of the current culture with its separators overridden,
        /// leaving the shared culture untouched. In the pattern, ':' stands for the culture's time
        /// separator, so it is forced to ':' for parsing.
        /// </summary>
        private CultureInfo Formatinfo
        {
            get {
                CultureInfo myCI = (CultureInfo)CultureInfo.CurrentCulture.Clone();
                DateTimeFormatInfo myDTFI_de = (DateTimeFormatInfo)myCI.DateTimeFormat.Clone();

                myDTFI_de.DateSeparator = ".";
                myDTFI_de.TimeSeparator = ":";
                myCI.DateTimeFormat = myDTFI_de;

                return myCI;
            }
        }

        /// <summary>
        /// Writes the descriptors in array order, stamped with the local current time to the
        /// minute; an empty array gives an empty Certificates element. Output is indented text.
        /// </summary>
        public string GetXmlDocument(CertDescriptor[] certs)
        {
            XmlDocument doc = new XmlDocument();

            XmlNode rootNode = doc.CreateElement(ELEMENT_ROOT);
            doc.AppendChild(rootNode);

            XmlNode lastUpdateNode = doc.CreateElement(ELEMENT_LAST_UPDATE);
            lastUpdateNode.InnerText = DateTime.Now.ToString(DATETIME_FORMAT_STRING);
            rootNode.AppendChild(lastUpdateNode);


            XmlNode certificatesNode = doc.CreateElement(ELEMENT_CERTIFICATES);
            rootNode.AppendChild(certificatesNode);

            XmlNode currentCertificateNode, issuerNode, serialNode, filenameNode;

            foreach (CertDescriptor cert in certs)
            {
                currentCertificateNode = doc.CreateElement(ELEMENT_CERTIFICATE);
                certificatesNode.AppendChild(currentCertificateNode);

                issuerNode = doc.CreateElement(ELEMENT_ISSUER);
                issuerNode.InnerText = cert.Issuer;
                currentCertificateNode.AppendChild(issuerNode);

                serialNode = doc.CreateElement(ELEMENT_SERIAL);
                serialNode.InnerText = cert.SerialNumber;
                currentCertificateNode.AppendChild(serialNode);

                filenameNode = doc.CreateElement(ELEMENT_FILENAME);
                filenameNode.InnerText = cert.Filename;
                currentCertificateNode.AppendChild(filenameNode);
            }

            StringWriter writer = new StringWriter();
            XmlTextWriter xmlWriter = new XmlTextWriter(writer);
            xmlWriter.Formatting = Formatting.Indented;

            doc.WriteTo(xmlWriter);

            return writer.ToString();
        }

        /// <summary>
        /// Decodes the bytes as UTF-8 and strips a leading byte-order mark character, so the string
        /// passed to the parser starts with the markup.
        /// </summary>
        public CertDescriptor[] GetDescriptorsFromXml(byte[] rawXmlData, out DateTime changedate)
        {
            string xml = new string(Encoding.UTF8.GetChars(rawXmlData)).TrimStart('\uFEFF');

            return this.GetDescriptorsFromXml(xml, out changedate);
        }

        public CertDescriptor[] GetDescriptorsFromXml(string xml, out DateTime changedate)
        {
            List<CertDescriptor> descriptors = new List<CertDescriptor>();

            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs or entities referenced by the downloaded document
            // are not fetched.
            doc.XmlResolver = null;
            doc.LoadXml(xml);

            // Selects CertificateList elements anywhere in the document; only the first one's
            // children are searched for LastUpdate.
            XmlNodeList lastUpdateNodes = doc.SelectNodes("//" + ELEMENT_ROOT);

            DateTime changeDate = DateTime.MinValue;

            

            if (lastUpdateNodes.Count > 0)
            {
                // Each child is cast to XmlElement, so a comment or text node directly under the
                // root throws InvalidCastException.
                foreach (XmlElement node in lastUpdateNodes[0].ChildNodes)
                {
                    if (node.Name == ELEMENT_LAST_UPDATE)
                    {
                        try
                        {
                            // The text must match "dd.MM.yyyy - HH:mm" exactly, including the
                            // spaces around the dash; any parse failure is rethrown as
                            // XmlException.
                            changeDate = DateTime.ParseExact(node.InnerText, DATETIME_FORMAT_STRING, Formatinfo);
                            break;
                        }
                        catch (Exception)
                        {
                            throw new System.Xml.XmlException("Error reading value of LastUpdate");
                        }
                    }
                }
            }

            // Year 1 means changeDate still holds DateTime.MinValue, that is, no LastUpdate
            // element was found, so a list without one is rejected.
            if (changeDate.Year == 1)
            {
                throw new XmlException("Element LastUpdate could not be found!");
            }

            changedate = changeDate;

            

            // Only Certificates elements directly under CertificateList are read; if there are
            // several, their entries are merged in document order.
            XmlNodeList certificatesNodes = doc.SelectNodes("//"+ELEMENT_ROOT+"/" + ELEMENT_CERTIFICATES);

            foreach (XmlElement certificatesNode in certificatesNodes)
            {
                foreach (XmlElement certificateNode in certificatesNode.ChildNodes)
                {
                    // Children not named Certificate are skipped. Within an entry, a missing
                    // Issuer, Serial or FileName stays an empty string, unknown elements are
                    // ignored, and a repeated element overwrites the earlier value.
                    if (certificateNode.Name == ELEMENT_CERTIFICATE)
                    {
                        CertDescriptor descriptor = new CertDescriptor(string.Empty, string.Empty, string.Empty);


                        foreach (XmlElement node in certificateNode.ChildNodes)
                        {
                            switch (node.Name)
                            {
                                case ELEMENT_ISSUER:
                                    descriptor.Issuer = node.InnerText;
                                    break;
                                case ELEMENT_SERIAL:
                                    descriptor.SerialNumber = node.InnerText;
                                    break;
                                case ELEMENT_FILENAME:
                                    descriptor.Filename = node.InnerText;
                                    break;
                            }
                        }
                        descriptors.Add(descriptor);
                    }
                }
            }


            return descriptors.ToArray();
        }

        /// <summary>
        /// Builds five descriptors and passes them through GetXmlDocument and
        /// GetDescriptorsFromXml, discarding the result, so it only shows that both run without
        /// throwing.
        /// </summary>
        public void test()
        {
            CertDescriptor[] descriptors = new CertDescriptor[5];
            for (int i = 0; i < 5; i++)
            {
                descriptors[i] = new CertDescriptor("serial-" + i, "issuer" + i, "filename" + i);
            }

            string xml = this.GetXmlDocument(descriptors);
            DateTime changeDate;
            this.GetDescriptorsFromXml(xml, out changeDate);
        }
    }
}
