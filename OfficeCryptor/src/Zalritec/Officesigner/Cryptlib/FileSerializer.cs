using System.IO;

namespace Zalritec.Officesigner.Cryptlib
{
	/// <summary>
	/// Reads and writes whole files; errors are thrown to the caller.
	/// </summary>
	public class FileSerializer
	{
		public byte[] Deserialize(string filename)
		{
			return File.ReadAllBytes(filename);
		}

		public void Serialize(byte[] data, string filename)
		{
			File.WriteAllBytes(filename, data);
		}
	}
}
