/*
 * Adds an extension method that reads an uploaded file's whole content into a byte array sized by
 * the file's reported length. It then closes the upload's input stream.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Script.Serialization;

namespace WorkStation.Frameworks.Core.Extensions
{
    /// <summary>
    /// 当前HttpRequest类的扩展方法。
    /// </summary>
    public static class HttpRequestBaseExtensions
    {
        public static byte[] GetBytes(this HttpPostedFileBase file)
        {
            byte[] bytes = null;

            Stream stream = null;
            try
            {
                stream = file.InputStream;

                bytes = new byte[file.ContentLength];
                int read = 0, count;
                // Read may return fewer bytes than asked for, so the loop moves the offset forward
                // until ContentLength bytes are in or Read returns 0. If the stream ends early,
                // the rest of the array stays zero.
                while (read < file.ContentLength && (count = stream.Read(bytes, read, file.ContentLength - read)) > 0)
                {
                    read += count;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The upload's own stream is closed here, so it cannot be read again after this
                // call.
                if (stream != null)
                {
                    stream.Flush();
                    stream.Close();
                }
            }

            return bytes;
        }
    }
}
