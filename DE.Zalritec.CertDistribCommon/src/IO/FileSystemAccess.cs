/*
 * Implements IFileAccess over a local directory held in Location, combining every file name with
 * that path. Reading and writing report failure through their return values: an empty array or
 * false. Listing a missing directory throws IOException, and a missing file's size is -1.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DE.Zalritec.CertDistribCommon.IO
{
    public class FileSystemAccess: IFileAccess
    {
        private string location;

        public string Location
        {
            get { return this.location; }
            set { this.location = value; }
        }

        /// <summary>
        /// Any read error, including a missing file, yields an empty array, which callers cannot
        /// tell apart from an empty file.
        /// </summary>
        public byte[] GetFile(string filename)
        {
            byte[] file = new byte[0];

            string path = Path.Combine(this.location, filename);


            try
            {
                file = File.ReadAllBytes(path);

            }
            catch (Exception)
            {


            }

            return file;
        }

        public string[] GetFilenames()
        {
            DirectoryInfo dInfo = new DirectoryInfo(this.location);

            List<string> files = new List<string>();
            if (dInfo.Exists)
            {
                FileInfo[] fInfos = dInfo.GetFiles();

                foreach (FileInfo info in fInfos)
                {
                    files.Add(info.Name);
                }
            }

            else
            {
                throw new IOException("Directory not found: " + this.location);
            }

            return files.ToArray();
        }

        /// <summary>
        /// -1 means the file does not exist; an existing empty file gives 0.
        /// </summary>
        public long GetFileSize(string filename)
        {
            long fileSize = -1;

            FileInfo info = new FileInfo(Path.Combine(this.location, filename));

            if (info.Exists)
            {
                fileSize = info.Length;
            }

            return fileSize;
        }

        /// <summary>
        /// Returns false on any write error, and the exception is discarded.
        /// </summary>
        public bool WriteFile(string filename, byte[] data)
        {
            bool returnValue = false;
            try
            {
                File.WriteAllBytes(Path.Combine(this.location, filename), data);
                returnValue = true;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            return returnValue;
        }
    }
}
