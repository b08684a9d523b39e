using BrileBex.Infrastructure.Utilities;
using System;
using System.Text;

namespace BrileBex.Infrastructure.Converter
{
    public class UtfDebugConverter : Singleton<UtfDebugConverter>
    {
        /// <summary>
        /// Text whose characters are all Windows-1252 and whose bytes there form valid UTF-8 was
        /// UTF-8 decoded as Windows-1252 ("cafÃ©"): it is decoded again as UTF-8 ("café").
        /// Any other text stays as it is.
        /// </summary>
        public void ConverterText(ref string text)
        {
            try
            {
                var singleByte = Encoding.GetEncoding(1252, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
                text = new UTF8Encoding(false, true).GetString(singleByte.GetBytes(text));
            }
            catch (ArgumentException)
            {
            }
        }
    }
}
