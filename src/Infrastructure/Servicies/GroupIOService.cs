using System;
using System.Collections.Generic;

namespace BrileBex.Infrastructure.Servicies
{
    public class GroupIOService
    {
        public GroupIOService(string groupUrl, int requestDelay)
        {
            GroupUrl = groupUrl;
        }

        public string GroupUrl { get; }

        public bool Auth(string timezone, string email, string password) => throw new NotImplementedException();

        public bool IsNotGroupExist() => throw new NotImplementedException();

        public bool PostNewMessage(string subject, string body, int number, string person, string date, List<string> attachments) => throw new NotImplementedException();

        public bool PostReplyMessage(string subject, string body, int number, string person, string date, string lastSubject, List<string> attachments) => throw new NotImplementedException();

        public bool PostDeleteMessage(string subject, string body, int number) => throw new NotImplementedException();

        public int GetTotalMessagesCount() => throw new NotImplementedException();

        public List<string> MessageDraftIds() => throw new NotImplementedException();

        public bool DeleteMessageByDraftId(string id) => throw new NotImplementedException();

        public bool CreateFileFolder(string name, string relativePath) => throw new NotImplementedException();

        public bool UploadFile(string path, string relativePath) => throw new NotImplementedException();

        public bool CreateAlbum(string name) => throw new NotImplementedException();

        public bool UploadPhoto(string albumName, string path) => throw new NotImplementedException();
    }
}
