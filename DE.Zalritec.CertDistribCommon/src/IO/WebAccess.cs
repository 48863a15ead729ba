/*
 * Implements IFileAccess for reading over HTTP(S). Location is normalized to a base URL, and
 * GetFile appends the file name to it, sending credentials only when a login or password is set.
 * GetFile never throws; every failure yields an empty array. Listing, sizing and writing are not
 * supported and throw.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;

namespace DE.Zalritec.CertDistribCommon.IO
{
    public class WebAccess: IFileAccess
    {
        /// <summary>
        /// Request timeout in milliseconds, the unit WebRequest.Timeout expects.
        /// </summary>
        private const int TIMEOUT = 3000;

        private string url;
        private string login;
        private string password;

        public string Login
        {
            get { return this.login; }
            set { this.login = value; }
        }

        public string Password
        {
            get { return this.password; }
            set { this.password = value; }
        }


        public string Location
        {
            get { return this.url; }
            set { 
                this.url = value;

                if (!this.url.ToLower().StartsWith("http://") && !this.url.ToLower().StartsWith("https://"))
                {
                    this.url = "http://" + this.url;
                }
                if (!this.url.EndsWith("/"))
                {
                    this.url += "/";
                }
            }
        }

        public byte[] GetFile(string filename)
        {
            List<byte> retVal = new List<byte>();

            try
            {
                string uri = this.url + filename;


                WebRequest request;

                ICredentials cred = new NetworkCredential(this.login, this.password);

                request = WebRequest.Create(uri);

                if (this.login != null || this.password != null)
                {
                    request.Credentials = cred;
                }
                request.Timeout = TIMEOUT;

                // The cast assumes an HTTP response; any other kind fails here, the outer catch
                // swallows it, and the result is an empty array.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                Stream stream = response.GetResponseStream();

                BinaryReader reader = new BinaryReader(stream);

                // Reads byte by byte until EndOfStreamException, which is the normal end of the
                // data. Any other read error discards the partial data, so a truncated file is
                // never returned.
                try
                {
                    while (true)
                    {
                        retVal.Add(reader.ReadByte());
                    }

                }
                catch (EndOfStreamException ex)
                {
                    ex.ToString();
                }

                catch (Exception)
                {

                    retVal = new List<byte>();
                }


                finally
                {
                    stream.Close();
                    response.Close();
                }
            }

            catch (Exception)
            { 
            }

            return retVal.ToArray();
        }

        public string[] GetFilenames()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public long GetFileSize(string filename)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool WriteFile(string filename, byte[] data)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
