/*
 * Checks that Config writes every field to the given file and reads each one back. A missing file
 * or a truncated XML file must leave all fields at their defaults instead of throwing.
 */
using System;
using System.IO;
using OfficeCryptor;
using Xunit;

namespace Security.Tests
{
    public class ConfigTests : TestBase
    {
        [Fact]
        public void A_written_profile_reads_back()
        {
            string file = Path.Combine(Dir, "oc-cfg.xml");
            // Each field is set to a value different from its default, so a field that isn't saved
            // or isn't read shows up as a mismatch.
            Config cfg = new Config(file);
            cfg.showMyStore = false;
            cfg.showTrustedPersons = false;
            cfg.showAdressbook = false;
            cfg.certserial = "1B02";
            cfg.certca = "Test CA";
            cfg.certUpdateUrl = "http://127.0.0.1:8080/";
            cfg.certUpdateAutomatic = false;
            cfg.certUpdateLastDate = new DateTime(2026, 3, 4);
            cfg.Save(file);

            Config read = new Config(file);
            Assert.Equal(new object[] { false, false, false, "1B02", "Test CA", "http://127.0.0.1:8080/", false, new DateTime(2026, 3, 4) },
                new object[] { read.showMyStore, read.showTrustedPersons, read.showAdressbook, read.certserial, read.certca,
                    read.certUpdateUrl, read.certUpdateAutomatic, read.certUpdateLastDate });
        }

        [Fact]
        public void A_missing_or_unreadable_profile_gives_the_defaults()
        {
            string file = Path.Combine(Dir, "oc-cfg.xml");
            // The content is cut off inside an element, so it isn't well-formed XML.
            File.WriteAllText(file, "<profile><section");
            foreach (Config cfg in new[] { new Config(Path.Combine(Dir, "missing.xml")), new Config(file) })
            {
                // The defaults are: the three store flags and the automatic update true, the three
                // strings empty, and the last update date DateTime's minimum, year 1, January 1.
                Assert.Equal(new object[] { true, true, true, "", "", "", true, new DateTime(1, 1, 1) },
                    new object[] { cfg.showMyStore, cfg.showTrustedPersons, cfg.showAdressbook, cfg.certserial, cfg.certca,
                        cfg.certUpdateUrl, cfg.certUpdateAutomatic, cfg.certUpdateLastDate });
            }
        }
    }
}
