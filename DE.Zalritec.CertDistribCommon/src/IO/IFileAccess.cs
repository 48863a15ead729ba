/*
 * Reads and writes files by name relative to Location, whether that is a local directory or a web
 * address.
 */
namespace DE.Zalritec.CertDistribCommon.IO
{
    public interface IFileAccess
    {
        string Location
        {
            get;
            set;
        }
        byte[] GetFile(string filename);
        string[] GetFilenames();
        long GetFileSize(string filename);
        bool WriteFile(string filename, byte[] data);
    }
}
