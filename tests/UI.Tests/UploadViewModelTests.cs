using BrileBex.Infrastructure.Servicies;
using BrileBex.UI.Models;
using BrileBex.UI.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace UI.Tests
{
    public class UploadViewModelTests : IDisposable
    {
        private readonly GroupsIoServer.GroupsIoServer server = new GroupsIoServer.GroupsIoServer(0, "me@x.org", "secret", "grp");
        private readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public UploadViewModelTests()
        {
            server.Start();
            DefaultFolders.Instance.Files = DefaultFolders.Instance.Photos = root;
            TrialDataChekerTests.LoadTrial("50\n20\n20");
        }

        public void Dispose()
        {
            server.Stop();
            TrialDataChekerTests.LoadTrial("50\n20\n20");
            Directory.Delete(root, true);
        }

        // Files under the group's folder, then the service as the program makes it.
        private GroupIOService Setup(params string[] files)
        {
            foreach (var file in files)
            {
                string path = Path.Combine(root, "grp", file);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, "is " + file);
            }
            return GroupIOServiceTests.Service(server);
        }

        private static void Run(RelayCommand upload, Func<bool> done)
        {
            upload.Execute(null);
            Assert.True(SpinWait.SpinUntil(done, 30000));
        }

        private List<string> Sent() =>
            server.Groups["grp"].Files.Select(f => f.Name + ": " + Encoding.UTF8.GetString(f.Bytes)).OrderBy(s => s).ToList();

        [Fact]
        public void TickedFilesArriveAndUntickedOneIsNotSent()
        {
            var model = new SelectFilesViewModel("grp", Setup("a.txt", Path.Combine("docs", "b.pdf"), Path.Combine("docs", "c.txt")));
            model.SelectAllCommand.Execute(null);
            model.PathNodes.Single(n => n.IsFolder).PathNodes.Single(n => n.Name == "c.txt").IsUpload = false;
            Run(model.UploadFilesCommand, () => model.IsCompleted);

            Assert.Equal(new[] { "a.txt: is a.txt", "b.pdf: is " + Path.Combine("docs", "b.pdf") }, Sent());
            Assert.Single(server.Groups["grp"].Folders);
        }

        [Fact]
        public void FileOfUnknownKindIsSkippedAndReported()
        {
            var reports = new Func<string[]>(() => Directory.GetFiles(Environment.CurrentDirectory, "report_skip_files_*.txt"));
            reports().ToList().ForEach(File.Delete);
            var model = new SelectFilesViewModel("grp", Setup("x.xyz"));
            model.SelectAllCommand.Execute(null);
            Run(model.UploadFilesCommand, () => model.IsSkiped);

            Assert.Empty(server.Groups["grp"].Files);
            string report = Assert.Single(reports());
            Assert.EndsWith("x.xyz", Assert.Single(model.SkipFiles));
            Assert.Equal(model.SkipFiles, File.ReadAllLines(report));
            File.Delete(report);
        }

        [Fact]
        public void PhotosGoIntoAlbumsNamedAfterTheirFolders()
        {
            var model = new UploadPhotosViewModel("grp", Setup("a.jpg", Path.Combine("trip", "b.png")));
            model.SelectAllCommand.Execute(null);
            Run(model.UploadFilesCommand, () => model.IsCompleted);

            var albums = server.Groups["grp"].Albums;
            Assert.Equal("a.jpg", Assert.Single(albums["grp"]).Name);
            Assert.Equal("b.png", Assert.Single(albums["trip"]).Name);
        }

        [Fact]
        public void OnceTrialAllowanceIsUsedUpTheRestAreNotSent()
        {
            TrialDataChekerTests.LoadTrial("50\n1\n1");
            var service = Setup("a.jpg", "b.jpg");
            var files = new SelectFilesViewModel("grp", service);
            var photos = new UploadPhotosViewModel("grp", service);
            files.SelectAllCommand.Execute(null);
            photos.SelectAllCommand.Execute(null);
            Run(files.UploadFilesCommand, () => files.IsCompleted);
            Run(photos.UploadFilesCommand, () => photos.IsCompleted);

            Assert.Single(server.Groups["grp"].Files);
            Assert.Single(server.Groups["grp"].Albums["grp"]);
        }
    }
}
