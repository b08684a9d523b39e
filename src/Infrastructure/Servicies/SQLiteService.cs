using BrileBex.Core.Entities;
using BrileBex.Core.Enums;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace BrileBex.Infrastructure.Servicies
{
    /// <summary>
    /// Reads an archive database (tables as in schema.sql). Each call opens its own connection.
    /// </summary>
    public class SQLiteService
    {
        private readonly string connectionString;

        public SQLiteService(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Throws when the file is not an archive database.
        /// </summary>
        public Task<List<DiscussionGroup>> GetDiscussionGroups() => Task.Run(() =>
            Read("SELECT Id, Name FROM Groups ORDER BY Id", null,
                r => new DiscussionGroup { Id = r.GetInt32(0), Name = r.GetString(1) }));

        public List<GroupMessage> GetMessagesByGroup(DiscussionGroup discussionGroup) =>
            Read("SELECT Id, Number, TopicId, Subject, Date, PersonId FROM Messages WHERE GroupId = @id ORDER BY Number",
                discussionGroup.Id,
                r => new GroupMessage
                {
                    Id = r.GetInt32(0),
                    Number = r.GetInt32(1),
                    TopicId = r.GetInt32(2),
                    Subject = r.IsDBNull(3) ? string.Empty : r.GetString(3),
                    Date = r.GetDateTime(4),
                    PersonId = r.IsDBNull(5) ? 0 : r.GetInt32(5),
                    State = TopicProccessState.NotStarted
                });

        public string GetContentByMessage(GroupMessage groupMessage, Encoding encoding) =>
            encoding.GetString(GetBytesContentByMessage(groupMessage));

        public byte[] GetBytesContentByMessage(GroupMessage groupMessage) =>
            Read("SELECT Content FROM Messages WHERE Id = @id", groupMessage.Id,
                r => r.IsDBNull(0) ? null : (byte[])r.GetValue(0)).FirstOrDefault() ?? new byte[0];

        public Person GetPersonByMessage(int personId) =>
            Read("SELECT Name FROM Persons WHERE Id = @id", personId,
                r => new Person { Name = r.IsDBNull(0) ? null : r.GetString(0) }).FirstOrDefault() ?? new Person();

        public List<Attachment> GetAttachmentsByMessage(int messageId) =>
            Read("SELECT FileName FROM Attachments WHERE MessageId = @id ORDER BY Id", messageId,
                r => new Attachment { FileName = r.GetString(0) });

        private List<T> Read<T>(string sql, object id, Func<SQLiteDataReader, T> map)
        {
            var result = new List<T>();
            using (var connection = new SQLiteConnection(connectionString))
            using (var command = new SQLiteCommand(sql, connection))
            {
                if (id != null)
                {
                    command.Parameters.AddWithValue("@id", id);
                }
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add(map(reader));
                    }
                }
            }
            return result;
        }
    }
}
