/*
 * Static helpers for deleting a file with an on-screen error, hashing a file as lowercase hex MD5,
 * and reading a file's UTC last write time.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

using Launcher.Src.Views.Themes.UNO_SKIN;
using Launcher.Src.Utils.Date;

namespace Launcher.Src
{
    static class FileManager
    {
        /// <summary>
        /// Failures are shown in a message box instead of being thrown, so callers get no signal
        /// that the deletion failed.
        /// </summary>
        public static void Delete(string fileName)
        {
            try
            {
                File.Delete(fileName);
            }
            catch (Exception e)
            {
                MessageBoxA messageBox = new MessageBoxA(e.Message);
                messageBox.Show();
            }
        }

        /// <summary>
        /// Reads the whole file into memory before hashing, and throws if the file is missing. The
        /// 16 MD5 bytes become 32 hex characters through "x2"; for example, byte 0x0A gives "0a".
        /// </summary>
        public static string GetChecksum(string filename)
        {
            string md5checksum;

            using (MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider())
            {
                byte[] checksum = provider.ComputeHash(File.ReadAllBytes(filename));

                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < checksum.Length; i++)
                    sb.Append(checksum[i].ToString("x2"));

                md5checksum = sb.ToString();
            }
            return md5checksum;
        }

        /// <summary>
        /// Returns DateTime's default value when the file is absent, which is earlier than any real
        /// timestamp.
        /// </summary>
        public static DateTime getTimeStamp(string filename)
        {
            DateTime timestamp = new DateTime();

            if(File.Exists(filename)) 
                timestamp = File.GetLastWriteTimeUtc(filename);

            return timestamp;
        }
    }
}
