using System.Collections;
using System.Security.Cryptography.X509Certificates;

namespace Zalritec.Officesigner.Cryptlib
{
	/// <summary>
	/// Reads the certificates of the current user's stores: 1 = own (My), 2 = trusted persons
	/// (TrustedPeople), 3 = other persons (AddressBook).
	/// </summary>
	public class CertStore
	{
		private static readonly StoreName[] STORES = { StoreName.My, StoreName.TrustedPeople, StoreName.AddressBook };

		public ArrayList GetPrivateCerts()
		{
			return GetCerts(StoreName.My);
		}

		public ArrayList GetTrustedPersonCerts()
		{
			return GetCerts(StoreName.TrustedPeople);
		}

		public ArrayList GetRecipientCerts()
		{
			return GetCerts(StoreName.AddressBook);
		}

		/// <summary>
		/// Returns the certificate of the given store with that serial number and issuer, or null.
		/// </summary>
		public CertHolder GetCert(int store, string serial, string issuer)
		{
			foreach (CertHolder ch in GetCerts(STORES[store - 1]))
			{
				if (ch.Serial == serial && ch.X509Cert.Issuer == issuer)
				{
					return ch;
				}
			}
			return null;
		}

		private ArrayList GetCerts(StoreName name)
		{
			ArrayList certs = new ArrayList();
			X509Store store = new X509Store(name, StoreLocation.CurrentUser);
			store.Open(OpenFlags.ReadOnly);
			foreach (X509Certificate2 cert in store.Certificates)
			{
				certs.Add(new CertHolder(cert));
			}
			store.Close();
			return certs;
		}
	}
}
