using BrileBex.Core.Entities;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace BrileBex.Infrastructure.Servicies
{
    public class SQLiteService
    {
        public SQLiteService(string connectionString)
        {
        }

        public Task<List<DiscussionGroup>> GetDiscussionGroups() => throw new NotImplementedException();

        public List<GroupMessage> GetMessagesByGroup(DiscussionGroup discussionGroup) => throw new NotImplementedException();

        public string GetContentByMesssage(GroupMessage groupMessage, Encoding encoding) => throw new NotImplementedException();

        public byte[] GetBytesContenttByMesssage(GroupMessage groupMessage) => throw new NotImplementedException();

        public Person GetPersonByMessage(int personId) => throw new NotImplementedException();

        public List<Attachment> GetAttachmentsByMessage(int messageId) => throw new NotImplementedException();
    }
}
