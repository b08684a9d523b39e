// Stand-in for the groups.io server: one account and the groups it hosts, kept in memory and served
// over HTTP on 127.0.0.1 for GroupIOService. POSTs are multipart/form-data, answers JSON.
// POST /login (email, password, timezone) sets the session cookie; every /g/NAME call needs it (else
// 401), and an unknown NAME gives 404. GET /g/NAME, GET count ({"count":n}), GET messages (["id",..]);
// POST post (subject, body, number, author, date, topic = first subject of the topic to reply in,
// file...), delete (id), folder (name, path), file (path, file), album (name), photo (album, file).
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace GroupsIoServer
{
    public static class Program
    {
        /// <summary>
        /// GroupsIoServer PORT EMAIL PASSWORD GROUP... serves until Enter is pressed, or for good
        /// when there is no input.
        /// </summary>
        public static void Main(string[] args)
        {
            var server = new GroupsIoServer(int.Parse(args[0]), args[1], args[2], args.Skip(3).ToArray());
            server.Start();
            Console.WriteLine($"Serving {string.Join(", ", server.Groups.Keys.Select(g => server.Url + "g/" + g))}; Enter stops.");
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);
            server.Stop();
        }
    }

    public class GroupsIoServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly HashSet<string> sessions = new HashSet<string>();
        private readonly string email;
        private readonly string password;
        private int nextId;

        /// <summary>
        /// Port 0 takes a free loopback port.
        /// </summary>
        public GroupsIoServer(int port, string email, string password, params string[] groups)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            this.email = email;
            this.password = password;
            foreach (var group in groups)
                Groups[group] = new Group();
            listener.Prefixes.Add(Url);
        }

        public int Port { get; }

        public string Url => $"http://127.0.0.1:{Port}/";

        public Dictionary<string, Group> Groups { get; } = new Dictionary<string, Group>(StringComparer.OrdinalIgnoreCase);

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch { return; }
                    Answer(context);
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop() => listener.Close();

        private void Answer(HttpListenerContext context)
        {
            int status = 200;
            object json = null;
            try
            {
                var form = ReadForm(context.Request);
                var path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                if (path[0] == "login")
                {
                    if (Field(form, "email") != email || Field(form, "password") != password)
                        status = 401;
                    else
                    {
                        string session = Guid.NewGuid().ToString("N");
                        sessions.Add(session);
                        context.Response.SetCookie(new Cookie("session", session, "/"));
                    }
                }
                else if (!sessions.Contains(context.Request.Cookies["session"]?.Value ?? ""))
                    status = 401;
                else if (path[0] != "g" || path.Length < 2 || !Groups.TryGetValue(path[1], out var group))
                    status = 404;
                else
                    status = Act(group, path.Length > 2 ? path[2] : "", form, out json);
            }
            catch (Exception e)
            {
                status = 500;
                json = e.Message;
            }
            context.Response.StatusCode = status;
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(json));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private int Act(Group group, string action, Dictionary<string, List<Part>> form, out object json)
        {
            json = null;
            var messages = group.Topics.SelectMany(t => t.Messages);
            switch (action)
            {
                case "":
                    return 200;
                case "count":
                    json = new { count = messages.Count() };
                    return 200;
                case "messages":
                    json = messages.Select(m => m.Id.ToString()).ToList();
                    return 200;
                case "post":
                    var message = new Message
                    {
                        Id = ++nextId,
                        Subject = Field(form, "subject"),
                        Body = Field(form, "body"),
                        Author = Field(form, "author"),
                        Date = Field(form, "date"),
                        Number = int.Parse(Field(form, "number")),
                        Attachments = Files(form)
                    };
                    string topicSubject = Field(form, "topic");
                    var topic = topicSubject == null ? new Topic() : group.Topics.LastOrDefault(t => t.Subject == topicSubject);
                    if (topic == null)
                        return 404;
                    if (topic.Messages.Count == 0)
                        group.Topics.Add(topic);
                    topic.Messages.Add(message);
                    return 200;
                case "delete":
                    string id = Field(form, "id");
                    if (!messages.Any(m => m.Id.ToString() == id))
                        return 404;
                    group.Topics.ForEach(t => t.Messages.RemoveAll(m => m.Id.ToString() == id));
                    group.Topics.RemoveAll(t => t.Messages.Count == 0);
                    return 200;
                case "folder":
                    string parent = Field(form, "path");
                    group.Folders.Add(string.IsNullOrEmpty(parent) ? Field(form, "name") : parent + "/" + Field(form, "name"));
                    return 200;
                case "file":
                    Files(form).ForEach(f => { f.Folder = Field(form, "path") ?? ""; group.Files.Add(f); });
                    return 200;
                case "album":
                    if (!group.Albums.ContainsKey(Field(form, "name")))
                        group.Albums[Field(form, "name")] = new List<FileItem>();
                    return 200;
                case "photo":
                    if (!group.Albums.TryGetValue(Field(form, "album") ?? "", out var album))
                        return 404;
                    album.AddRange(Files(form));
                    return 200;
                default:
                    return 404;
            }
        }

        private static string Field(Dictionary<string, List<Part>> form, string name) =>
            form.TryGetValue(name, out var parts) ? Encoding.UTF8.GetString(parts[0].Bytes) : null;

        private static List<FileItem> Files(Dictionary<string, List<Part>> form) =>
            form.TryGetValue("file", out var parts)
                ? parts.Select(p => new FileItem { Name = p.FileName, ContentType = p.ContentType, Bytes = p.Bytes }).ToList()
                : new List<FileItem>();

        /// <summary>
        /// The parts of a multipart/form-data request by field name; an empty form for any other request.
        /// Each part is the delimiter (CRLF, "--", boundary), CRLF, its headers, an empty line and
        /// its bytes up to the next delimiter; "--" after a delimiter ends the body.
        /// </summary>
        private static Dictionary<string, List<Part>> ReadForm(HttpListenerRequest request)
        {
            var form = new Dictionary<string, List<Part>>();
            var boundary = Regex.Match(request.ContentType ?? "", "^multipart/form-data;.*boundary=\"?([^\";]+)");
            if (!boundary.Success)
                return form;
            var body = new MemoryStream();
            body.Write(new byte[] { 13, 10 }, 0, 2);
            request.InputStream.CopyTo(body);
            byte[] data = body.ToArray(), delimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary.Groups[1].Value);
            int at = IndexOf(data, delimiter, 0);
            while (at >= 0 && at + delimiter.Length < data.Length && data[at + delimiter.Length] != '-')
            {
                int headersStart = at + delimiter.Length + 2;
                int contentStart = IndexOf(data, new byte[] { 13, 10, 13, 10 }, headersStart) + 4;
                int next = IndexOf(data, delimiter, contentStart);
                if (contentStart < headersStart || next < 0)
                    throw new InvalidDataException("Incomplete multipart body");
                string headers = Encoding.UTF8.GetString(data, headersStart, contentStart - headersStart);
                var fileNameStar = Regex.Match(headers, @"filename\*=utf-8''([^\s;]+)", RegexOptions.IgnoreCase);
                var fileName = Regex.Match(headers, "filename=\"([^\"]*)\"");
                var part = new Part
                {
                    FileName = fileNameStar.Success ? Uri.UnescapeDataString(fileNameStar.Groups[1].Value) : fileName.Success ? fileName.Groups[1].Value : null,
                    ContentType = Regex.Match(headers, @"Content-Type:\s*([^\s;]+)", RegexOptions.IgnoreCase).Groups[1].Value,
                    Bytes = new byte[next - contentStart]
                };
                Array.Copy(data, contentStart, part.Bytes, 0, part.Bytes.Length);
                string name = Regex.Match(headers, "[; ]name=\"([^\"]*)\"").Groups[1].Value;
                if (!form.ContainsKey(name))
                    form[name] = new List<Part>();
                form[name].Add(part);
                at = next;
            }
            return form;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }

        private class Part
        {
            public string FileName;
            public string ContentType;
            public byte[] Bytes;
        }
    }

    public class Group
    {
        public List<Topic> Topics { get; } = new List<Topic>();

        /// <summary>
        /// Folder paths in the Files area, e.g. "docs" and "docs/old".
        /// </summary>
        public List<string> Folders { get; } = new List<string>();

        public List<FileItem> Files { get; } = new List<FileItem>();

        /// <summary>
        /// Photos by album name.
        /// </summary>
        public Dictionary<string, List<FileItem>> Albums { get; } = new Dictionary<string, List<FileItem>>();
    }

    public class Topic
    {
        /// <summary>
        /// The subject of the topic's first message.
        /// </summary>
        public string Subject => Messages.FirstOrDefault()?.Subject;

        public List<Message> Messages { get; } = new List<Message>();
    }

    public class Message
    {
        public int Id { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public string Author { get; set; }

        public string Date { get; set; }

        public int Number { get; set; }

        public List<FileItem> Attachments { get; set; }
    }

    public class FileItem
    {
        public string Name { get; set; }

        /// <summary>
        /// The folder path in the Files area that a file went to (files only).
        /// </summary>
        public string Folder { get; set; }

        public string ContentType { get; set; }

        public byte[] Bytes { get; set; }
    }
}
