using BrileBex.Infrastructure.Converter;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace BrileBex.Infrastructure.Servicies
{
    /// <summary>
    /// The client of one groups.io group. The host and the group's name come from the group URL
    /// (https://groups.io/g/NAME); the session cookie of Auth is sent with every later call of
    /// every service, since the login is the account's on the host and not one group's.
    /// Each call waits RequestDelay first, and a failed call gives false, 0 or an empty list.
    /// </summary>
    public class GroupIOService
    {
        private static readonly CookieContainer cookies = new CookieContainer();
        private readonly string host;
        private readonly string group;
        private readonly int requestDelay;

        public GroupIOService(string groupUrl, int requestDelay)
        {
            GroupUrl = groupUrl;
            this.requestDelay = requestDelay;
            var match = Regex.Match(groupUrl ?? string.Empty, @"^(https?://[^/]+)/g/([^/?#]+)");
            host = match.Groups[1].Value;
            group = host + "/g/" + match.Groups[2].Value + "/";
        }

        public string GroupUrl { get; }

        public bool Auth(string timezone, string email, string password) =>
            Post(host + "/login", new Dictionary<string, string> { ["email"] = email, ["password"] = password, ["timezone"] = timezone });

        public bool IsNotGroupExist() => Request(group, null, null, out _) == HttpStatusCode.NotFound;

        public bool PostNewMessage(string subject, string body, int number, string person, string date, List<string> attachments) =>
            PostReplyMessage(subject, body, number, person, date, null, attachments);

        /// <summary>
        /// Posts into the topic whose first message has the subject lastSubject, or a new topic
        /// when lastSubject is null.
        /// </summary>
        public bool PostReplyMessage(string subject, string body, int number, string person, string date, string lastSubject, List<string> attachments)
        {
            var fields = new Dictionary<string, string> { ["subject"] = subject, ["body"] = body, ["number"] = number.ToString(), ["author"] = person, ["date"] = date };
            if (lastSubject != null)
                fields["topic"] = lastSubject;
            return Post(group + "post", fields, attachments);
        }

        public bool PostDeleteMessage(string subject, string body, int number) =>
            Post(group + "post", new Dictionary<string, string> { ["subject"] = subject, ["body"] = body, ["number"] = number.ToString() });

        public int GetTotalMessagesCount() => Get(group + "count", json => JObject.Parse(json).Value<int>("count"), 0);

        /// <summary>
        /// The ids of the messages that the group holds now.
        /// </summary>
        public List<string> MessageDraftIds() => Get(group + "messages", JsonConvert.DeserializeObject<List<string>>, new List<string>());

        public bool DeleteMessageByDraftId(string id) => Post(group + "delete", new Dictionary<string, string> { ["id"] = id });

        /// <summary>
        /// Creates the folder name inside the folder relativePath ("docs/old") of the Files area.
        /// </summary>
        public bool CreateFileFolder(string name, string relativePath) =>
            Post(group + "folder", new Dictionary<string, string> { ["name"] = name, ["path"] = relativePath });

        public bool UploadFile(string path, string relativePath) =>
            Post(group + "file", new Dictionary<string, string> { ["path"] = relativePath }, new List<string> { path });

        public bool CreateAlbum(string name) => Post(group + "album", new Dictionary<string, string> { ["name"] = name });

        public bool UploadPhoto(string albumName, string path) =>
            Post(group + "photo", new Dictionary<string, string> { ["album"] = albumName }, new List<string> { path });

        private T Get<T>(string url, Func<string, T> read, T failed)
        {
            try
            {
                return Request(url, null, null, out string json) == HttpStatusCode.OK ? read(json) : failed;
            }
            catch
            {
                return failed;
            }
        }

        private bool Post(string url, Dictionary<string, string> fields, List<string> files = null) =>
            Request(url, fields, files, out _) == HttpStatusCode.OK;

        /// <summary>
        /// A GET without fields, else a multipart POST of the fields and of each file that exists.
        /// Gives 0 when the request fails.
        /// </summary>
        private HttpStatusCode Request(string url, Dictionary<string, string> fields, List<string> files, out string answer)
        {
            answer = null;
            Thread.Sleep(requestDelay);
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.CookieContainer = cookies;
                if (fields != null)
                {
                    string boundary = Guid.NewGuid().ToString("N");
                    request.Method = "POST";
                    request.ContentType = "multipart/form-data; boundary=" + boundary;
                    using (var body = request.GetRequestStream())
                    {
                        foreach (var field in fields)
                            WritePart(body, boundary, $"name=\"{field.Key}\"", "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(field.Value ?? string.Empty));
                        foreach (var file in (files ?? new List<string>()).Where(File.Exists))
                        {
                            // The header stays ASCII: the name goes percent-encoded in UTF-8 (RFC 5987).
                            string name = Uri.EscapeDataString(Path.GetFileName(file));
                            string type = MimeTypeConverter.Instance.TryGetValue(Path.GetExtension(file), out string mime) ? mime : "application/octet-stream";
                            WritePart(body, boundary, $"name=\"file\"; filename=\"{name}\"; filename*=utf-8''{name}", type, File.ReadAllBytes(file));
                        }
                        Write(body, $"--{boundary}--\r\n");
                    }
                }
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    answer = reader.ReadToEnd();
                    return response.StatusCode;
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse response)
            {
                return response.StatusCode;
            }
            catch
            {
                return 0;
            }
        }

        private static void WritePart(Stream body, string boundary, string disposition, string type, byte[] bytes)
        {
            Write(body, $"--{boundary}\r\nContent-Disposition: form-data; {disposition}\r\nContent-Type: {type}\r\n\r\n");
            body.Write(bytes, 0, bytes.Length);
            Write(body, "\r\n");
        }

        private static void Write(Stream body, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            body.Write(bytes, 0, bytes.Length);
        }
    }
}
