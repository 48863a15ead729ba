/*
 * Encrypts and decrypts byte arrays as CMS enveloped data and offers file-path wrappers that pass
 * paths to fs.Deserialize and fs.Serialize. The wrappers log any exception and return a bool
 * instead of throwing. To re-encrypt for the same people, a caller runs getRecipients to list the
 * issuer and serial of each recipient in an encrypted blob, then GetRecipientCerts to look each
 * one up through cs. The resulting holders can be passed to encrypt. Decryption depends on the
 * current user's My store holding a certificate with a usable private key for one of the
 * recipients.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

using DE.Zalritec.CertDistribCommon;

using log4net;

namespace Zalritec.Officesigner.Cryptlib
	{
	public class Cryptor
	{
		private static readonly ILog logger = LogManager.GetLogger(typeof(Cryptor).Name);

		private CertStore cs;

		private FileSerializer fs;


		public Cryptor()
			{
			fs = new FileSerializer();
			cs = new CertStore();
			}


		/// <summary>
		/// Decrypt finds a matching private key in the user's own certificate store (My) and throws
		/// CryptographicException when none is found.
		/// </summary>
		public byte[] decrypt(byte[] encrypteddata)
			{
			EnvelopedCms enveloped = new EnvelopedCms();
			enveloped.Decode(encrypteddata);
			// The My store's certificates are passed to Decrypt as an extra store, in which it
			// looks for a recipient certificate with an accessible private key.
			X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
			store.Open(OpenFlags.ReadOnly);
			enveloped.Decrypt(store.Certificates);
			store.Close();
			// After a successful Decrypt, Content holds the plaintext bytes.
			return enveloped.ContentInfo.Content;
			}

		/// <summary>
		/// Any exception, including the case where no matching key is found, is logged and turned
		/// into false. In that case nothing is written to docfile.
		/// </summary>
		public bool decrypt(String encryptedfile, String docfile)
			{
			logger.Debug("entering decrypt");
			bool res = false;
			try
				{
				byte[] encrypteddata = fs.Deserialize(encryptedfile);
				byte[] docdata = decrypt(encrypteddata);
				if (docdata != null)
					{
					fs.Serialize(docdata, docfile);
					res = true;
					}
				}
			catch (Exception ex)
				{
				logger.Error("Exception occured", ex);
				res = false;
				}
			return res;
			}

		/// <summary>
		/// This mirrors the file-based decrypt: it reads the input, encrypts it for the recipients,
		/// and writes the output only on success. Any exception gives false.
		/// </summary>
		public bool encrypt(CertHolder[] recipients, String cryptfile, String encryptedfile)
		{
			logger.Debug("entering encrypt");

			bool res = false;

			try
			{
				byte[] bIn = fs.Deserialize(cryptfile);

				byte[] bOut = encrypt(recipients, bIn);

				if (bOut != null)
				{
					fs.Serialize(bOut, encryptedfile);
					res = true;
				}

			}
			catch (Exception ex)
			{
				logger.Error("Exception occured", ex);

				res = false;
			}
			return res;
		}


		/// <param name="recipients">
		/// an array of certificates  for which to encrypt
		/// those certificates are really "certificate holders" which
		/// store a certificate and its location 
		/// </param>
		/// <param name="data">
		/// the data to be encrypted
		/// </param>
		/// <returns>
		/// the encrypted data ( cms encoded )
		/// </returns>
		public byte[] encrypt(CertHolder[] recipients, byte[] data)
		{
			logger.Debug("entering encrypt");
			ContentInfo ci = new ContentInfo ( data );

			EnvelopedCms enveloped = new EnvelopedCms ( ci );

			CmsRecipientCollection recipientcollection = new CmsRecipientCollection();

			// Each certificate is both added to the envelope's certificate set and made a
			// CmsRecipient, so the content key is wrapped once per holder. For example, three
			// holders produce three RecipientInfos.
			foreach (CertHolder ch in recipients)
			{
				logger.Debug("encrypt for " + ch.X509Cert.Subject);
				enveloped.Certificates.Add(ch.X509Cert);
				recipientcollection.Add(new CmsRecipient(ch.X509Cert));
			}

			enveloped.Encrypt(recipientcollection);

			return enveloped.Encode();
		}


		public CertHolder GetRecipientCert(Recipient recipient)
		{
			logger.Debug("GetRecipientCert");
			// The lookup tries cs.GetCert with 1, then 3, then 2, and stops at the first non-null
			// result. A null return means no lookup found a match.
			CertHolder certholder = cs.GetCert(1, recipient.Serial, recipient.Issuer);
			if (certholder == null)
			{
				certholder = cs.GetCert(3, recipient.Serial, recipient.Issuer);
			}
			if (certholder == null)
			{
				certholder = cs.GetCert(2, recipient.Serial, recipient.Issuer);
			}

			return certholder;

		}


		public ArrayList GetRecipientCerts(ArrayList recipients)
			{
			logger.Debug("entering GetRecipientCerts");
			ArrayList list = new ArrayList();
			CertHolder certholder;
			// Recipients without a matching certificate are skipped, so the result can be shorter
			// than the input. The order follows the input.
			foreach (Recipient recipient in recipients)
				{
				certholder = GetRecipientCert(recipient);
				if (certholder != null)
					{
					list.Add(certholder);
					}
				}
			return list;
			}


		public ArrayList getRecipients(String encryptedfile)
		{
			logger.Debug("entering getRecipients");
			byte[] encrypteddata = fs.Deserialize(encryptedfile);
			return getRecipients(encrypteddata);
		}

		public ArrayList getRecipients(byte[] encrypteddata)
			{
			logger.Debug("entering getRecipients");
			ArrayList recipients = new ArrayList();
			// Null input gives an empty list, and data that fails to decode is logged and also
			// yields an empty list, not an exception.
			if (encrypteddata != null)
				{
				EnvelopedCms enveloped = new EnvelopedCms();
				try
					{
					enveloped.Decode(encrypteddata);
					foreach ( RecipientInfo ri in enveloped.RecipientInfos ) 
						{
							// The identifier is cast to issuer-and-serial form. Its serial and
							// issuer are copied into a Recipient, which is what GetRecipientCert
							// matches on.
							X509IssuerSerial xs = (X509IssuerSerial) ri.RecipientIdentifier.Value;	
							Recipient recipient = new Recipient();
							recipient.Serial = xs.SerialNumber;
							recipient.Issuer = xs.IssuerName;
							recipients.Add ( recipient );
						}
					}
				catch ( CryptographicException ex) 
					{
						logger.Error("unable to read crypted file",ex);
					}
				}
			return recipients;
		}
	} // class
} // namespace
