using System;
using System.Security.Cryptography.X509Certificates;

namespace Zalritec.Officesigner.Cryptlib
{
	/// <summary>
	/// The parts of a distinguished name that the certificate list shows.
	/// </summary>
	public class CertName
	{
		public string Cn;
		public string Email;
	}

	/// <summary>
	/// Holds a certificate together with the values the certificate list shows of it.
	/// </summary>
	public class CertHolder
	{
		public X509Certificate2 X509Cert;
		public string Serial;
		public DateTime Notafter;
		public CertName Subject = new CertName();
		public CertName Issuer = new CertName();

		public CertHolder(X509Certificate2 cert)
		{
			X509Cert = cert;
			Serial = cert.SerialNumber;
			Notafter = cert.NotAfter;
			Subject.Cn = cert.GetNameInfo(X509NameType.SimpleName, false);
			Subject.Email = cert.GetNameInfo(X509NameType.EmailName, false);
			Issuer.Cn = cert.GetNameInfo(X509NameType.SimpleName, true);
		}
	}
}
