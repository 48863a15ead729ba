/*
 * Starts the encryption window, either for one document given as the only argument or for a list
 * file given after -p. It always passes the standard licence, new License(false). Any other
 * argument count prints the usage line and exits without opening a window.
 */
using System;
using System.Windows.Forms;
using Zalritec.Officesigner.Baselib.License;

namespace OfficeCryptor
{
    static class Program
    {
        /// <summary>
        /// OfficeCryptor &lt;document&gt; or OfficeCryptor -p &lt;list file&gt;
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Exactly one of the two names ends up non-empty, and EncryptForm gets the other one
            // as an empty string.
            string workFilename = "";
            string paramFilename = "";
            if (args.Length == 2 && args[0] == "-p")
            {
                paramFilename = args[1];
            }
            else if (args.Length == 1)
            {
                workFilename = args[0];
            }
            else
            {
                Console.WriteLine("Aufruf: OfficeCryptor <Dokument> | OfficeCryptor -p <Listendatei>");
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new EncryptForm(workFilename, paramFilename, new License(false)));
        }
    }
}
