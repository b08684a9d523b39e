using BrileBex.Infrastructure.Converter;
using BrileBex.Infrastructure.Data;
using BrileBex.Infrastructure.Servicies;
using BrileBex.Infrastructure.Utilities;
using BrileBex.UI.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace UI.Tests
{
    public class GroupIOServiceTests : IDisposable
    {
        private readonly GroupsIoServer.GroupsIoServer server = new GroupsIoServer.GroupsIoServer(0, "me@x.org", "secret", "grp", "other");

        public GroupIOServiceTests() => server.Start();

        public void Dispose() => server.Stop();

        // The service as the program makes it, from the target group URL and the request delay.
        internal static GroupIOService NewService(GroupsIoServer.GroupsIoServer server, string group = "grp", GroupIOService current = null) => Validations.Instance.GroupServiceIsNullOrChanged(current,
            new RecentDataContext { TargetGroupUrl = server.Url + "g/" + group, TimeOptions = new TimeOptions { RequestDelay = 0 } });

        internal static GroupIOService Service(GroupsIoServer.GroupsIoServer server, string group = "grp")
        {
            var service = NewService(server, group);
            Assert.True(service.Auth(TimeZoneConverter.Instance.GetLocalTimeZone(), "me@x.org", "secret"));
            return service;
        }

        [Fact]
        public void LoginIsRefusedForWrongPasswordAndCallsWithoutSessionFail()
        {
            var service = NewService(server);
            Assert.False(service.Auth("UTC", "me@x.org", "wrong"));
            Assert.False(service.PostNewMessage("Hi", "b", 1, "Ann", "1/1/2001 1:00:00", new List<string>()));
            Assert.True(service.Auth("UTC", "me@x.org", "secret"));
            Assert.True(service.PostNewMessage("Hi", "b", 1, "Ann", "1/1/2001 1:00:00", new List<string>()));
            Assert.Single(server.Groups["grp"].Topics);
        }

        [Fact]
        public void LoginHoldsForTheNextGroupTheProgramTurnsTo()
        {
            var first = Service(server);
            var second = NewService(server, "other", first);
            Assert.NotSame(first, second);
            Assert.True(second.PostNewMessage("Hi", "b", 1, "Ann", "1/1/2001 1:00:00", new List<string>()));
            Assert.Single(server.Groups["other"].Topics);
        }

        [Fact]
        public void GroupThatIsNotThereIsReported()
        {
            Assert.True(Service(server, "nogroup").IsNotGroupExist());
            Assert.False(Service(server).IsNotGroupExist());
            Assert.False(Service(server, "nogroup").PostDeleteMessage("Deleted Message", "gone", 3));
        }

        [Fact]
        public void ReplyGoesUnderItsTopicWithItsAttachments()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string text = Path.Combine(dir, "notes.txt"), photo = Path.Combine(dir, "façade.JPG");
            File.WriteAllText(text, "hello");
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0, 13, 10, 45, 45 });
            var service = Service(server);

            Assert.True(service.PostNewMessage("Hello", "first", 1, "Ann", "2/3/2001 4:05:06", new List<string> { text, Path.Combine(dir, "missing.txt") }));
            Assert.True(service.PostNewMessage("Other", "second", 2, "Bob", "2/3/2001 5:00:00", new List<string>()));
            Assert.True(service.PostReplyMessage("Re: Hello", "Grüße", 3, "Bob", "2/3/2001 6:00:00", "Hello", new List<string> { photo }));
            Assert.False(service.PostReplyMessage("Re: None", "x", 4, "Bob", "2/3/2001 7:00:00", "None", new List<string>()));

            var topics = server.Groups["grp"].Topics;
            Assert.Equal(new[] { "Hello", "Other" }, topics.Select(t => t.Subject));
            Assert.Equal(new[] { 1, 3 }, topics[0].Messages.Select(m => m.Number));
            var first = topics[0].Messages[0];
            Assert.Equal(new object[] { "first", "Ann", "2/3/2001 4:05:06" }, new object[] { first.Body, first.Author, first.Date });
            var attachment = Assert.Single(first.Attachments);
            Assert.Equal(new object[] { "notes.txt", "text/plain", "hello" }, new object[] { attachment.Name, attachment.ContentType, Encoding.UTF8.GetString(attachment.Bytes) });
            var reply = topics[0].Messages[1];
            Assert.Equal("Grüße", reply.Body);
            var image = Assert.Single(reply.Attachments);
            Assert.Equal(new object[] { "façade.JPG", "image/jpeg" }, new object[] { image.Name, image.ContentType });
            Assert.Equal(File.ReadAllBytes(photo), image.Bytes);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void PlaceholderIsANewTopicUnderItsNumber()
        {
            Assert.True(Service(server).PostDeleteMessage("Deleted Message", "Message number 7 is not available.", 7));
            var message = Assert.Single(Assert.Single(server.Groups["grp"].Topics).Messages);
            Assert.Equal(new object[] { "Deleted Message", "Message number 7 is not available.", 7 }, new object[] { message.Subject, message.Body, message.Number });
        }

        [Fact]
        public void CountAndDeletingAllMessages()
        {
            var service = Service(server);
            service.PostNewMessage("A", "a", 1, "Ann", "1/1/2001 1:00:00", new List<string>());
            service.PostReplyMessage("Re: A", "b", 2, "Bob", "1/1/2001 2:00:00", "A", new List<string>());
            service.PostDeleteMessage("Deleted Message", "c", 3);
            Assert.Equal(3, service.GetTotalMessagesCount());

            var ids = service.MessageDraftIds();
            Assert.Equal(3, ids.Count);
            Assert.All(ids, id => Assert.True(service.DeleteMessageByDraftId(id)));
            Assert.False(service.DeleteMessageByDraftId(ids[0]));
            Assert.Equal(0, service.GetTotalMessagesCount());
            Assert.Empty(service.MessageDraftIds());
            Assert.Empty(server.Groups["grp"].Topics);
        }

        [Fact]
        public void EncodingRules()
        {
            var cp1252 = Encoding.GetEncoding(1252);
            Assert.Equal(Encoding.UTF8, Helper.Instance.GetEncodingByBytes(Encoding.UTF8.GetBytes("café ok")));
            Assert.Equal(cp1252, Helper.Instance.GetEncodingByBytes(cp1252.GetBytes("café ok")));

            foreach (var (text, expected) in new[] { ("cafÃ© â€“ ok", "café – ok"), ("café", "café"), ("Привет", "Привет"), ("plain", "plain") })
            {
                string converted = text;
                UtfDebugConverter.Instance.ConverterText(ref converted);
                Assert.Equal(expected, converted);
            }
        }
    }
}
