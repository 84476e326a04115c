/*
 * Computes MD5 digests of files, byte arrays and UTF-8 strings. The forms that return a string
 * pass the raw 16-byte hash through FormatMd5 to get lowercase hex.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Assets.Plugins.Scripts.Comlib;

namespace Assets.Plugins.Scripts.Util
{
    //工具类，MD5校验
    public class Md5Util
    {
        public static string FormatMd5(byte[] data)
        {
            // BitConverter yields uppercase pairs joined by dashes, such as "0A-FF". Dropping the
            // dashes and lowercasing gives "0aff", so an MD5 becomes 32 hex characters.
            return BitConverter.ToString(data).Replace("-", string.Empty).ToLower();
        }

        public static string BuildFileMd5(string filename)
        {
            string retStr = null;
            try
            {
                using (FileStream fileStream = File.OpenRead(filename))
                using (MD5 md5 = MD5.Create())
                {
                    byte[] data = md5.ComputeHash(fileStream);

                    retStr = FormatMd5(data);
                }
            }
            catch (Exception ex)
            {
                // Any failure while opening or hashing the file is logged and leaves the result
                // null, so callers must check for null.
                GLog.Except(ex);
            }

            return retStr;
        }

        public static byte[] CreateMd5(byte[] data)
        {
            byte[] retData;
            using (MD5 md5 = MD5.Create())
            {
                retData = md5.ComputeHash(data);
            }

            return retData;
        }

        public static string CreateMd5(string str)
        {
            string retStr;
            using (MD5 md5 = MD5.Create())
            {
                // Hashes the UTF-8 bytes, so the same text gives the same digest whatever the
                // platform's default encoding is.
                byte[] data = System.Text.Encoding.UTF8.GetBytes(str);
                data = md5.ComputeHash(data);
                retStr = FormatMd5(data);
            }

            return retStr;
        }
    }
}
