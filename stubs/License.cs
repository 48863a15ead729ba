// Stand-in for the licence library, which can't be had: it reads no key, file or setting.
// The licence that the program builds is the standard one, never PRO; only a caller's own
// call may build a PRO licence (tests).
using System;

namespace Zalritec.Officesigner.Baselib.License
{
	public class License
	{
		private bool isPro;

		public License(bool isPro)
		{
			this.isPro = isPro;
		}

		public bool IsPro
		{
			get { return isPro; }
		}

		public string Owner
		{
			get { return Environment.UserName; }
		}

		public string Organization
		{
			get { return ""; }
		}
	}
}
