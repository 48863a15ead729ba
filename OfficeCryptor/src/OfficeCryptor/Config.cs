/*
 * Loads and saves a small XML settings profile made of section and entry elements under a profile
 * root. The constructor reads each known entry into a public field and falls back to a fixed
 * default when an entry is missing. Save writes the same fields back in the same layout, so a
 * saved file can be read again by the constructor. Callers read or change the fields between
 * construction and Save. No other state is shared.
 */
using System;
using System.Xml;

namespace OfficeCryptor
	{
	internal class Config
		{
		public Config(string ConfigFile)
			{
			try
				{
				XmlDocument doc = new XmlDocument();
				// With the resolver set to null, Load does not fetch any external DTD or entity
				// that the file references. Only the file's own content is parsed.
				doc.XmlResolver = null;
				doc.Load(ConfigFile);
				// Each entry is looked up twice, once to test whether it exists and once to read
				// its text. A missing entry leaves the field at its default for that branch.
				if (doc.SelectSingleNode(@"/profile/section[@name='certstores']/entry[@name='my']") != null)
					{
					// A boolean entry is true only when its text, lower-cased, equals "true". Save
					// writes bool.ToString(), for example "True", which lower-cases to "true", so
					// the value survives a round trip. Any other text, including an empty entry,
					// gives false.
					showMyStore = (doc.SelectSingleNode(@"/profile/section[@name='certstores']/entry[@name='my']").InnerText.ToLower() == "true");
					}
				else
					{
					showMyStore = true;
					}
				if (doc.SelectSingleNode(@"/profile/section[@name='certstores']/entry[@name='adressbook']") != null)
					{
					showAdressbook = (doc.SelectSingleNode(@"/profile/section[@name='certstores']/entry[@name='adressbook']").InnerText.ToLower() == "true");
					}
				else
					{
					showAdressbook = true;
					}
				if (doc.SelectSingleNode(@"/profile/section[@name='certstores']/entry[@name='trustedperson']") != null)
					{
					showTrustedPersons = (doc.SelectSingleNode(@"/profile/section[@name='certstores']/entry[@name='trustedperson']").InnerText.ToLower() == "true");
					}
				else
					{
					showTrustedPersons = true;
					}
				// The string entries are copied as raw InnerText, with no trimming or checks, and
				// an absent entry becomes an empty string.
				if (doc.SelectSingleNode(@"/profile/section[@name='certificates']/entry[@name='default']") != null)
					{
					certserial = doc.SelectSingleNode(@"/profile/section[@name='certificates']/entry[@name='default']").InnerText;
					}
				else
					{
					certserial = "";
					}
				if (doc.SelectSingleNode(@"/profile/section[@name='certificates']/entry[@name='defaultca']") != null)
					{
					certca = doc.SelectSingleNode(@"/profile/section[@name='certificates']/entry[@name='defaultca']").InnerText;
					}
				else
					{
					certca = "";
					}
				// certificate update url
				if (doc.SelectSingleNode(@"/profile/section[@name='certificateUpdate']/entry[@name='updateUrl']") != null)
					{
					certUpdateUrl = doc.SelectSingleNode(@"/profile/section[@name='certificateUpdate']/entry[@name='updateUrl']").InnerText;
					}
				else
					{
					certUpdateUrl = "";
					}

				if (doc.SelectSingleNode(@"/profile/section[@name='certificateUpdate']/entry[@name='autoupdate']") != null)
					{
					certUpdateAutomatic = (doc.SelectSingleNode(@"/profile/section[@name='certificateUpdate']/entry[@name='autoupdate']").InnerText.ToLower() == "true");
					}
				else
					{
					certUpdateAutomatic = true;
					}

				if (doc.SelectSingleNode(@"/profile/section[@name='certificateUpdate']/entry[@name='lastDate']") != null)
					{
					// If DateTime.Parse cannot read the text, it throws here and control jumps to
					// the catch block, which throws away every value already read from the file.
					certUpdateLastDate = DateTime.Parse(doc.SelectSingleNode(@"/profile/section[@name='certificateUpdate']/entry[@name='lastDate']").InnerText);
					}
				else
					{
					certUpdateLastDate = DateTime.MinValue;
					}

				}
			catch (Exception)
				{
				// Any failure, such as a missing file, malformed XML or an unparseable date,
				// resets all fields to the same defaults that the missing-entry branches use. As a
				// result, the constructor does not propagate exceptions from loading.
				showMyStore = true;
				showTrustedPersons = true;
				showAdressbook = true;

				certserial = "";
				certca = "";

				certUpdateUrl = "";
				certUpdateAutomatic = true;
				certUpdateLastDate = DateTime.MinValue;

				}
			}

		/// <summary>
		/// The constructor assigns every field on both of its paths, so these initial values are
		/// always overwritten before a caller sees them.
		/// </summary>
		public bool certUpdateAutomatic;
		public bool showMyStore = true;
		public bool showTrustedPersons = true;
		public bool showAdressbook = true;
		public string certserial = "";
		public string certca = "";
		public string certUpdateUrl = String.Empty;
		public DateTime certUpdateLastDate = DateTime.MinValue;

		public void Save(string ConfigFile)
			{
			XmlDocument xdoc = new XmlDocument();
			XmlDeclaration xmldecl = xdoc.CreateXmlDeclaration("1.0", "UTF-8", null);
			// The new document has no root yet, so this value is null and InsertBefore places the
			// declaration as the first node, ahead of the profile element that is appended next.
			XmlElement xelRoot = xdoc.DocumentElement;
			xdoc.InsertBefore(xmldecl, xelRoot);

			XmlElement xelnode = xdoc.CreateElement(String.Empty, "profile", String.Empty);
			xdoc.AppendChild(xelnode);

			XmlElement xelsection = xdoc.CreateElement(String.Empty, "section", String.Empty);
			xelsection.SetAttribute("name", "certstores");
			xelnode.AppendChild(xelsection);
			XmlElement xelsubnode = xdoc.CreateElement(String.Empty, "entry", String.Empty);
			xelsubnode.SetAttribute("name", "my");
			// The bool is written as "True" or "False", which the constructor's case-insensitive
			// comparison accepts.
			XmlText txtsubnode = xdoc.CreateTextNode(showMyStore.ToString());
			xelsubnode.AppendChild(txtsubnode);
			xelsection.AppendChild(xelsubnode);

			xelsubnode = xdoc.CreateElement(String.Empty, "entry", String.Empty);
			xelsubnode.SetAttribute("name", "adressbook");
			txtsubnode = xdoc.CreateTextNode(showAdressbook.ToString());
			xelsubnode.AppendChild(txtsubnode);
			xelsection.AppendChild(xelsubnode);

			xelsubnode = xdoc.CreateElement(String.Empty, "entry", String.Empty);
			xelsubnode.SetAttribute("name", "trustedperson");
			txtsubnode = xdoc.CreateTextNode(showTrustedPersons.ToString());
			xelsubnode.AppendChild(txtsubnode);
			xelsection.AppendChild(xelsubnode);

			xelsection = xdoc.CreateElement(String.Empty, "section", String.Empty);
			xelsection.SetAttribute("name", "certificates");
			xelnode.AppendChild(xelsection);

			xelsubnode = xdoc.CreateElement(String.Empty, "entry", String.Empty);
			xelsubnode.SetAttribute("name", "default");
			txtsubnode = xdoc.CreateTextNode(certserial);
			xelsubnode.AppendChild(txtsubnode);
			xelsection.AppendChild(xelsubnode);

			xelsubnode = xdoc.CreateElement(String.Empty, "entry", String.Empty);
			xelsubnode.SetAttribute("name", "defaultca");
			txtsubnode = xdoc.CreateTextNode(certca);
			xelsubnode.AppendChild(txtsubnode);
			xelsection.AppendChild(xelsubnode);


			// certificate update section
			xelsection = xdoc.CreateElement(String.Empty, "section", String.Empty);
			xelsection.SetAttribute("name", "certificateUpdate");
			xelnode.AppendChild(xelsection);

			xelsubnode = xdoc.CreateElement(String.Empty, "entry", String.Empty);
			xelsubnode.SetAttribute("name", "updateUrl");
			txtsubnode = xdoc.CreateTextNode(certUpdateUrl);
			xelsubnode.AppendChild(txtsubnode);
			xelsection.AppendChild(xelsubnode);

			xelsubnode = xdoc.CreateElement(String.Empty, "entry", String.Empty);
			xelsubnode.SetAttribute("name", "autoupdate");
			txtsubnode = xdoc.CreateTextNode(certUpdateAutomatic.ToString());
			xelsubnode.AppendChild(txtsubnode);
			xelsection.AppendChild(xelsubnode);

			xelsubnode = xdoc.CreateElement(String.Empty, "entry", String.Empty);
			xelsubnode.SetAttribute("name", "lastDate");
			// The date is written in the current culture's short format, without a time, and the
			// constructor reads it back with DateTime.Parse. Any time of day is therefore lost on
			// each save.
			txtsubnode = xdoc.CreateTextNode(certUpdateLastDate.ToShortDateString());
			xelsubnode.AppendChild(txtsubnode);
			xelsection.AppendChild(xelsubnode);

			// The document is built from scratch, so this call replaces the whole file and keeps
			// only the entries written above.
			xdoc.Save(ConfigFile);
			}
		}
	}
