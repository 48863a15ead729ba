// Example of a caller of DE.Zalritec.CertDistribCommon:
//   certlist publish <folder>  writes certlist.xml for the certificate files of the folder
//   certlist install <url>     installs the new certificates of the list at url into the
//                              current user's AddressBook store
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using DE.Zalritec.CertDistribCommon;
using DE.Zalritec.CertDistribCommon.Certificates;
using DE.Zalritec.CertDistribCommon.IO;
using DE.Zalritec.CertDistribCommon.XML;

namespace CertDistribExample
{
    public static class Program
    {
        /// <summary>
        /// Returns 0 after running a command and 1 after printing usage. Anything other than
        /// exactly two arguments with "publish" or "install" first falls through to the usage line,
        /// including a misspelt command word.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "publish")
            {
                Publish(args[1]);
                return 0;
            }
            if (args.Length == 2 && args[0] == "install")
            {
                Install(args[1]);
                return 0;
            }
            Console.WriteLine("usage: certlist publish <folder> | certlist install <url>");
            return 1;
        }

        /// <summary>
        /// Writes the certificate list of a folder. Every file name goes through Certhandler, and
        /// each descriptor it returns is kept. The list is then stored as XmlHandler.XML_FILENAME
        /// in the same folder, which the tests read back as certlist.xml. WebFolder calls this
        /// method to build the list it serves.
        /// </summary>
        public static void Publish(string folder)
        {
            FileSystemAccess access = new FileSystemAccess();
            access.Location = folder;
            Certhandler handler = new Certhandler(StoreName.AddressBook, StoreLocation.CurrentUser);

            List<CertDescriptor> descriptors = new List<CertDescriptor>();
            // Each name is joined with the folder to reach the file. The list test reads back bare
            // names such as dave.cer as Filename, so the list records names relative to the
            // folder.
            foreach (string name in access.GetFilenames())
            {
                // null for a file that holds no certificate, such as certlist.xml itself
                CertDescriptor descriptor = handler.GetDescriptor(Path.Combine(folder, name));
                if (descriptor != null)
                {
                    descriptors.Add(descriptor);
                }
            }

            string xml = new XmlHandler().GetXmlDocument(descriptors.ToArray());
            // GetXmlDocument returns a string, and WriteFile takes bytes, so the XML is encoded as
            // UTF-8 first.
            access.WriteFile(XmlHandler.XML_FILENAME, Encoding.UTF8.GetBytes(xml));
            Console.WriteLine(descriptors.Count + " certificates listed in " + Path.Combine(folder, XmlHandler.XML_FILENAME));
        }

        /// <summary>
        /// The list at url is read when the Certinstaller is built, so an unreachable url throws
        /// out of Main before any count is printed. The settings fix the target to the current
        /// user's AddressBook store.
        /// </summary>
        public static void Install(string url)
        {
            CertInstallerSettings settings = new CertInstallerSettings();
            settings.BaseUrl = url;
            settings.StoreName = StoreName.AddressBook;
            settings.StoreLocation = StoreLocation.CurrentUser;

            Certinstaller installer = new Certinstaller(settings);
            Console.WriteLine("list of " + installer.GetChangeDate() + " with " + installer.GetCertCount() + " certificates");

            int total, newCerts, errors;
            // The three counts are: total, the number of listed certificates; newCerts, those not
            // yet in the store; and errors, the new ones that failed. The tests get 2, 1, 0 when
            // one of two is already present, and 2, 2, 1 when one new file can't be downloaded.
            installer.InstallNewCerts(out total, out newCerts, out errors);
            Console.WriteLine(total + " certificates, " + newCerts + " new, " + errors + " failed");
        }
    }
}
