/*
 * Tests Cryptor in three ways: encrypting for several recipient certificates, decrypting with a
 * private key held in the current user's My store, and reading the recipients of an encrypted
 * file. Each test writes the same small binary document, encrypts it to a .encrypted file beside
 * it, and works on that file. Only public certificates are needed to encrypt; AddAliceKey supplies
 * a key only where decryption has to succeed.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Xunit;
using Zalritec.Officesigner.Cryptlib;

namespace Security.Tests
{
    public class CryptorTests : TestBase
    {
        private readonly Cryptor cryptor = new Cryptor();

        private string Encrypted(params string[] certs)
        {
            string doc = Path.Combine(Dir, "a.doc");
            // The bytes include zero, a high value and CR LF, so any text conversion during the
            // round trip would change the compared result.
            File.WriteAllBytes(doc, new byte[] { 0, 1, 2, 250, 13, 10, 42 });
            Assert.True(cryptor.encrypt(certs.Select(c => new CertHolder(Cert(c))).ToArray(), doc, doc + ".encrypted"));
            return doc + ".encrypted";
        }

        [Fact]
        public void Decrypts_with_the_key_in_the_users_store_to_the_original_bytes()
        {
            AddAliceKey();
            string encrypted = Encrypted("alice");
            string decrypted = Path.Combine(Dir, "b.doc");

            Assert.True(cryptor.decrypt(encrypted, decrypted));
            Assert.Equal(File.ReadAllBytes(Path.Combine(Dir, "a.doc")), File.ReadAllBytes(decrypted));
        }

        [Fact]
        public void Without_the_key_decrypt_fails_and_writes_no_document()
        {
            // Only the public certificate is in My, so decrypt finds no key, returns false and
            // creates no output file.
            AddCert(StoreName.My, "bob");
            string encrypted = Encrypted("bob");
            string decrypted = Path.Combine(Dir, "b.doc");

            Assert.False(cryptor.decrypt(encrypted, decrypted));
            Assert.False(File.Exists(decrypted));
        }

        [Fact]
        public void Recipients_give_serial_and_issuer_and_are_found_in_the_stores_they_are_in()
        {
            AddCert(StoreName.TrustedPeople, "bob");
            // The file is encrypted for two certificates, but only one of them is in a store.
            // getRecipients returns both, with serial and issuer read from the file.
            // GetRecipientCerts returns only the one whose certificate is found in a store.
            ArrayList recipients = cryptor.getRecipients(Encrypted("bob", "erin"));

            Recipient bob = recipients.Cast<Recipient>().Single(r => r.Serial == "1B02");
            Assert.Equal(Cert("bob").Issuer, bob.Issuer);
            Assert.Equal(2, recipients.Count);
            Assert.Equal("Bob Schmidt", ((CertHolder)cryptor.GetRecipientCerts(recipients).Cast<CertHolder>().Single()).Subject.Cn);
            // Bytes that aren't an encrypted message give an empty recipient list, not an
            // exception.
            Assert.Empty(cryptor.getRecipients(new byte[] { 1, 2, 3 }));
        }
    }
}
