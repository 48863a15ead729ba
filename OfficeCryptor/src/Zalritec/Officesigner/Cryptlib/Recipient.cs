namespace Zalritec.Officesigner.Cryptlib
{
	/// <summary>
	/// A recipient of an encrypted document, named by the serial number and issuer of its certificate.
	/// </summary>
	public class Recipient
	{
		public string Serial;
		public string Issuer;
	}
}
