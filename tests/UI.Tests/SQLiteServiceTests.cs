using BrileBex.Core.Enums;
using BrileBex.Infrastructure.Servicies;
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace UI.Tests
{
    public class SQLiteServiceTests
    {
        private static string Connection(string path) => $"Data Source={path};Version=3;";

        private static void Exec(SQLiteConnection connection, string sql, params object[] values)
        {
            using (var command = new SQLiteCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                command.ExecuteNonQuery();
            }
        }

        [Fact]
        public async Task ReadsGroupsMessagesInNumberOrderBodiesPersonsAndAttachments()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3");
            var cp1252 = Encoding.GetEncoding(1252);
            var body = cp1252.GetBytes("Café – 10 €");
            var date = new DateTime(2019, 5, 1, 10, 20, 30);
            using (var connection = new SQLiteConnection(Connection(path)))
            {
                connection.Open();
                Exec(connection, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Infrastructure", "Servicies", "schema.sql")));
                const string message = "INSERT INTO Messages (Id, GroupId, Number, TopicId, Subject, Date, PersonId, Content) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)";
                Exec(connection, "INSERT INTO Groups (Id, Name) VALUES (1, 'alpha'), (2, 'beta')");
                Exec(connection, "INSERT INTO Persons (Id, Name) VALUES (1, 'Ann'), (2, 'Bob')");
                Exec(connection, message, 1, 1, 4, 10, "Re: Hello", date.AddDays(2), 2, body);
                Exec(connection, message, 2, 1, 1, 10, "Hello", date, 1, body);
                Exec(connection, message, 3, 1, 2, 20, "Other", date.AddDays(1), 2, body);
                Exec(connection, message, 4, 2, 1, 30, "Beta", date, 1, body);
                Exec(connection, "INSERT INTO Attachments (MessageId, FileName) VALUES (@p0, @p1)", 2, "photo.jpg");
            }

            var service = new SQLiteService(Connection(path));
            var groups = await service.GetDiscussionGroups();
            var messages = service.GetMessagesByGroup(groups[0]);

            Assert.Equal(new[] { "alpha", "beta" }, groups.Select(t => t.Name));
            Assert.Equal(new[] { 1, 2, 4 }, messages.Select(t => t.Number));
            Assert.Equal(new[] { 10, 20, 10 }, messages.Select(t => t.TopicId));
            Assert.Equal(new[] { "Hello", "Other", "Re: Hello" }, messages.Select(t => t.Subject));
            Assert.Equal(date, messages[0].Date);
            Assert.All(messages, t => Assert.Equal(TopicProccessState.NotStarted, t.State));
            Assert.Equal(body, service.GetBytesContentByMessage(messages[0]));
            Assert.Equal("Café – 10 €", service.GetContentByMessage(messages[0], cp1252));
            Assert.Equal("Bob", service.GetPersonByMessage(messages[2].PersonId).Name);
            Assert.Equal("photo.jpg", Assert.Single(service.GetAttachmentsByMessage(messages[0].Id)).FileName);
            Assert.Empty(service.GetAttachmentsByMessage(messages[1].Id));
            Assert.Equal("Beta", Assert.Single(service.GetMessagesByGroup(groups[1])).Subject);
            File.Delete(path);
        }

        [Fact]
        public async Task TextFileIsNotAnArchiveDatabase()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3");
            File.WriteAllText(path, "This is a plain text file, not a database.\r\n");

            await Assert.ThrowsAnyAsync<Exception>(() => new SQLiteService(Connection(path)).GetDiscussionGroups());
            File.Delete(path);
        }
    }
}
