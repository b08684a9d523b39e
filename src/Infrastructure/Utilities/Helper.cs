using System;
using System.Text;

namespace BrileBex.Infrastructure.Utilities
{
    public class Helper : Singleton<Helper>
    {
        /// <summary>
        /// UTF-8 for bytes that are valid UTF-8, otherwise the single-byte Windows-1252.
        /// </summary>
        public Encoding GetEncodingByBytes(byte[] bytes)
        {
            try
            {
                new UTF8Encoding(false, true).GetString(bytes);
                return Encoding.UTF8;
            }
            catch (ArgumentException)
            {
                return Encoding.GetEncoding(1252);
            }
        }
    }
}
