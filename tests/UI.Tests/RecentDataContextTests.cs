using BrileBex.Core.Entities;
using BrileBex.Core.Enums;
using BrileBex.Infrastructure.Data;
using BrileBex.UI.Models;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace UI.Tests
{
    public class RecentDataContextTests
    {
        private static readonly string DataFolder = Environment.CurrentDirectory + "\\Data";

        [Fact]
        public void SavedDataLoadsBack()
        {
            if (Directory.Exists(DataFolder))
                Directory.Delete(DataFolder, true);
            Assert.Empty(RecentDataContext.Load().Groups);

            var group = new DiscussionGroup { Name = "g", UploadCount = 1 };
            group.Messages.Add(new GroupMessage { Id = 7, Number = 3, State = TopicProccessState.Finished });
            var data = new RecentDataContext { TargetGroupUrl = "http://127.0.0.1:1/g/t", IsEnanledAttachments = true };
            data.Groups.Add(group);
            data.GroupDatabase.Add("g", "a.db3");
            data.LoginData = new LoginData { Email = "e@x", Password = "p" };
            data.TimeOptions.RequestDelay = 5;
            data.TimeOptions.MessageDelay.Max = 30;
            data.Save();

            var loaded = RecentDataContext.Load();
            var message = loaded.Groups.Single().Messages.Single();
            Assert.Equal((7, 3, TopicProccessState.Finished), (message.Id, message.Number, message.State));
            Assert.Equal(("g", 1, "a.db3"), (loaded.Groups[0].Name, loaded.Groups[0].UploadCount, loaded.GroupDatabase["g"]));
            Assert.Equal(("e@x", "p"), (loaded.LoginData.Email, loaded.LoginData.Password));
            Assert.Equal((5, 30, "http://127.0.0.1:1/g/t", true), (loaded.TimeOptions.RequestDelay, loaded.TimeOptions.MessageDelay.Max, loaded.TargetGroupUrl, loaded.IsEnanledAttachments));
        }

        [Fact]
        public void DefaultFoldersLoadBackOrFallBackOnAShortFile()
        {
            Directory.CreateDirectory(DataFolder);
            var folders = NewFolders();
            folders.Attachments = "a";
            folders.Files = "f";
            folders.Photos = "p";
            folders.Save();
            var loaded = NewFolders();
            Assert.Equal(("a", "f", "p"), (loaded.Attachments, loaded.Files, loaded.Photos));

            File.WriteAllLines(DataFolder + "\\defaultFolders.txt", new[] { "a", "f" });
            Assert.EndsWith("\\PG Offline 4\\Photos", NewFolders().Photos);
        }

        private static DefaultFolders NewFolders() => (DefaultFolders)Activator.CreateInstance(typeof(DefaultFolders), true);
    }
}
