using System.Collections;
using System.IO;

namespace Zalritec.Officesigner.Baselib.Config
{
	/// <summary>
	/// Reads a list file with one document path a line; blank lines are skipped.
	/// </summary>
	public class ParamlistParser
	{
		public ArrayList filelist = new ArrayList();

		public ParamlistParser(string paramFilename)
		{
			foreach (string line in File.ReadAllLines(paramFilename))
			{
				if (line.Trim().Length > 0)
				{
					filelist.Add(line.Trim());
				}
			}
		}
	}
}
