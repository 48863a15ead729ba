/*
 * Result codes for fetching the certificate list; Ok means success.
 */
namespace DE.Zalritec.CertDistribCommon
{
    public enum ERRORS
    {
        Unknown = 0,
        Ok = 1,
        ConnectionError = 2,
        XmlFormatError = 3
    }
}
