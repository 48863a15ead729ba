/*
 * Exercises the certificate list library against a temporary folder that WebFolder serves over
 * HTTP, and against the CurrentUser stores that TestBase redirects and empties. The tests cover
 * reading back a published list and rejecting a list without a LastUpdate in the expected form.
 * They also cover installing only missing certificates, counting failed downloads, matching store
 * entries by serial and issuer, and the exceptions for an unreachable URL or a missing folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using DE.Zalritec.CertDistribCommon;
using DE.Zalritec.CertDistribCommon.Certificates;
using DE.Zalritec.CertDistribCommon.IO;
using DE.Zalritec.CertDistribCommon.XML;
using Xunit;

namespace Security.Tests
{
    public class CertDistribCommonTests : TestBase
    {
        /// <summary>
        /// Only BaseUrl is set, so the store name and location stay at the CertInstallerSettings
        /// defaults. The counts checked on the AddressBook store show that this is where these
        /// defaults install.
        /// </summary>
        private static Certinstaller Installer(string url)
        {
            CertInstallerSettings settings = new CertInstallerSettings();
            settings.BaseUrl = url;
            return new Certinstaller(settings);
        }

        [Fact]
        public void A_published_list_reads_back_with_issuer_serial_file_name_and_date()
        {
            using (WebFolder web = new WebFolder(Path.Combine(Dir, "web"), "dave", "erin"))
            {
                DateTime date;
                CertDescriptor[] read = new XmlHandler().GetDescriptorsFromXml(File.ReadAllBytes(Path.Combine(web.Dir, "certlist.xml")), out date);

                // Each descriptor is joined into file|serial|issuer and sorted, so the order in
                // which the list is written doesn't matter. Serials come back in upper-case hex,
                // as in 1D04 and 1E05.
                Assert.Equal(new[] { "dave.cer|1D04|" + Cert("dave").Issuer, "erin.cer|1E05|" + Cert("erin").Issuer },
                    read.Select(d => d.Filename + "|" + d.SerialNumber + "|" + d.Issuer).OrderBy(s => s));
                // LastUpdate holds the time of publishing, which happened in the WebFolder
                // constructor, so it must lie between zero and two minutes before now.
                Assert.InRange(DateTime.Now - date, TimeSpan.Zero, TimeSpan.FromMinutes(2));
            }
        }

        /// <summary>
        /// A list without LastUpdate and a list whose date uses another form must both fail with
        /// XmlException rather than yield some default date.
        /// </summary>
        [Theory]
        [InlineData("<CertificateList><Certificates /></CertificateList>")]
        [InlineData("<CertificateList><LastUpdate>2026-12-14 10:00</LastUpdate><Certificates /></CertificateList>")]
        public void A_list_without_LastUpdate_or_with_another_date_form_throws(string xml)
        {
            DateTime date;
            Assert.Throws<XmlException>(() => new XmlHandler().GetDescriptorsFromXml(xml, out date));
        }

        [Fact]
        public void Certinstaller_installs_the_new_certificates_of_the_served_list_once()
        {
            // One of the two listed certificates is in the store beforehand, so the first install
            // finds only one new certificate: total 2, new 1, errors 0.
            AddCert(StoreName.AddressBook, "erin");
            using (WebFolder web = new WebFolder(Path.Combine(Dir, "web"), "dave", "erin"))
            {
                Certinstaller installer = Installer(web.Url);
                DateTime date;
                // The date parsed straight from the served file is the reference that
                // GetChangeDate must equal.
                new XmlHandler().GetDescriptorsFromXml(File.ReadAllBytes(Path.Combine(web.Dir, "certlist.xml")), out date);
                Assert.Equal(2, installer.GetCertCount());
                Assert.Equal(date, installer.GetChangeDate());

                int total, newCerts, errors;
                installer.InstallNewCerts(out total, out newCerts, out errors);
                Assert.Equal(new[] { 2, 1, 0 }, new[] { total, newCerts, errors });
                Assert.Equal(2, StoreCount(StoreName.AddressBook));

                // A fresh installer over the same list finds both certificates present and reports
                // 2, 0, 0, so a second install adds nothing.
                Installer(web.Url).InstallNewCerts(out total, out newCerts, out errors);
                Assert.Equal(new[] { 2, 0, 0 }, new[] { total, newCerts, errors });
            }
        }

        [Fact]
        public void A_listed_certificate_that_can_not_be_downloaded_counts_as_failed()
        {
            using (WebFolder web = new WebFolder(Path.Combine(Dir, "web"), "dave", "erin"))
            {
                // The list still names the file after it is deleted, but its download now gets
                // 404. Both certificates count as new, one fails, and only one ends up in the
                // store.
                File.Delete(Path.Combine(web.Dir, "erin.cer"));
                int total, newCerts, errors;
                Installer(web.Url).InstallNewCerts(out total, out newCerts, out errors);
                Assert.Equal(new[] { 2, 2, 1 }, new[] { total, newCerts, errors });
                Assert.Equal(1, StoreCount(StoreName.AddressBook));
            }
        }

        [Fact]
        public void An_unreachable_url_makes_the_installer_throw()
        {
            // Nothing normally listens on loopback port 1, so the constructor's read of the list
            // fails.
            Assert.ThrowsAny<Exception>(() => Installer("http://127.0.0.1:1/"));
        }

        [Fact]
        public void Exists_matches_a_serial_without_leading_zeros_or_in_lower_case_and_an_issuer_without_CN_by_its_OU()
        {
            AddCert(StoreName.AddressBook, "alice");
            AddCert(StoreName.AddressBook, "dave");
            Certhandler handler = new Certhandler(StoreName.AddressBook, StoreLocation.CurrentUser);
            string issuer = Cert("alice").Issuer;

            // Exists compares serials as hex numbers, ignoring case and leading zeros, so 8A01 and
            // 008a01 both match. For a certificate whose issuer has no CN, a descriptor issuer
            // with the same OU matches even with another O, while another OU doesn't. A different
            // serial under the same issuer doesn't match.
            Assert.True(handler.Exists(new CertDescriptor("8A01", issuer, "")));
            Assert.True(handler.Exists(new CertDescriptor("008a01", issuer, "")));
            Assert.True(handler.Exists(new CertDescriptor("1D04", "OU=Trust Unit, O=Other Org", "")));
            Assert.False(handler.Exists(new CertDescriptor("1D04", "OU=Other Unit, O=Other Org", "")));
            Assert.False(handler.Exists(new CertDescriptor("8A02", issuer, "")));
        }

        [Fact]
        public void GetFilenames_of_a_missing_folder_throws_IOException()
        {
            FileSystemAccess access = new FileSystemAccess();
            access.Location = Path.Combine(Dir, "missing");
            // A Location that doesn't exist makes GetFilenames throw IOException instead of
            // returning an empty list.
            Assert.Throws<IOException>(() => access.GetFilenames());
        }
    }
}
