using System;
using System.Collections.Generic;

namespace BrileBex.Infrastructure.Converter
{
    /// <summary>
    /// The file kinds that may be uploaded, by extension with its dot, and each one's MIME type.
    /// </summary>
    public class MimeTypeConverter : Dictionary<string, string>
    {
        private static MimeTypeConverter instance;

        public static MimeTypeConverter Instance => instance ?? (instance = new MimeTypeConverter());

        private MimeTypeConverter() : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
}
