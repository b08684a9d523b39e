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
            Add(".txt", "text/plain");
            Add(".htm", "text/html");
            Add(".html", "text/html");
            Add(".csv", "text/csv");
            Add(".rtf", "application/rtf");
            Add(".pdf", "application/pdf");
            Add(".doc", "application/msword");
            Add(".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document");
            Add(".xls", "application/vnd.ms-excel");
            Add(".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            Add(".ppt", "application/vnd.ms-powerpoint");
            Add(".pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation");
            Add(".odt", "application/vnd.oasis.opendocument.text");
            Add(".ods", "application/vnd.oasis.opendocument.spreadsheet");
            Add(".zip", "application/zip");
            Add(".jpg", "image/jpeg");
            Add(".jpeg", "image/jpeg");
            Add(".png", "image/png");
            Add(".gif", "image/gif");
            Add(".bmp", "image/bmp");
            Add(".tif", "image/tiff");
            Add(".tiff", "image/tiff");
            Add(".mp3", "audio/mpeg");
            Add(".wav", "audio/wav");
            Add(".mp4", "video/mp4");
            Add(".avi", "video/x-msvideo");
            Add(".mov", "video/quicktime");
        }
    }
}
