/*
 * Lists the group's local folder under DefaultFolders.Instance.Files as a tree of PathNode when
 * constructed and lets the user tick nodes. On the upload command it sends the ticked files
 * through GroupIOService on a background thread, creating each ticked folder on the service side
 * before its contents. A run first counts the ticked files into UploadFilesProgress.Maximum, then
 * walks the tree in the same order, skipping files whose extension MimeTypeConverter does not
 * know. The Pause and Stop commands only set RunState, which the walk checks after each node.
 * Skipped paths are written to a dated text report when the run ends.
 */
using BrileBex.Core.Entities;
using BrileBex.Core.Enums;
using BrileBex.Infrastructure.Converter;
using BrileBex.Infrastructure.License;
using BrileBex.Infrastructure.Servicies;
using BrileBex.UI.Models;
using SQLite2XML.Core.Entities;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace BrileBex.UI.ViewModels
{
    public class SelectFilesViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the top level only; each folder node keeps its own children in its PathNodes.
        /// </summary>
        public ObservableCollection<PathNode> PathNodes { get; set; } = new ObservableCollection<PathNode>();
        /// <summary>
        /// Paths of files skipped for an unknown extension; emptied at the start of each new run.
        /// </summary>
        public ObservableCollection<string> SkipFiles { get; set; } = new ObservableCollection<string>();

        private string groupName;
        private GroupIOService groupService;

        #region Commands

        private RelayCommand uploadFilesCommand;
        public RelayCommand UploadFilesCommand
        {
            get
            {
                // Built on the first read and reused after that, so every binding gets the same
                // command object.
                return uploadFilesCommand ?? (uploadFilesCommand = new RelayCommand(obj =>
                {
                    UploadFiles();
                }));
            }
        }

        private RelayCommand pauseCommand;
        public RelayCommand PauseCommand
        {
            get
            {
                return pauseCommand ?? (pauseCommand = new RelayCommand(obj =>
                {
                    Pause();
                }));
            }
        }

        private RelayCommand stopCommand;
        public RelayCommand StopCommand
        {
            get
            {
                return stopCommand ?? (stopCommand = new RelayCommand(obj =>
                {
                    Stop();
                }));
            }
        }

        private RelayCommand selectAllCommand;
        public RelayCommand SelectAllCommand
        {
            get
            {
                return selectAllCommand ?? (selectAllCommand = new RelayCommand(obj =>
                {
                    SelectAll();
                }));
            }
        }

        private RelayCommand selectNoneCommand;
        public RelayCommand SelectNoneCommand
        {
            get
            {
                return selectNoneCommand ?? (selectNoneCommand = new RelayCommand(obj =>
                {
                    SelectNone();
                }));
            }
        }

        #endregion

        /// <summary>
        /// Starts at Stop. The commands and the upload thread set it, and Upload reads it between
        /// nodes.
        /// </summary>
        public RunApplicationState RunState { get { return runState; } set { runState = value; OnPropertyChanged(); } }
        public ProgressTask UploadFilesProgress { get { return uploadFilesProgress; } set { uploadFilesProgress = value; OnPropertyChanged(); } }
        public bool IsUploading { get { return isUploading; } set { isUploading = value; OnPropertyChanged(); } }
        public bool IsCompleted { get { return isCompleted; } set { isCompleted = value; OnPropertyChanged(); } }
        public bool IsSkiped { get { return isSkiped; } set { isSkiped = value; OnPropertyChanged(); } }

        private ProgressTask uploadFilesProgress = new ProgressTask();
        private bool isUploading = false;
        private bool isCompleted = false;
        private bool isSkiped = false;

        /// <summary>
        /// Takes effect only once the current node is done; Upload then waits in 250 ms steps until
        /// the state changes.
        /// </summary>
        private void Pause()
        {
            RunState = RunApplicationState.Pause;
        }
        /// <summary>
        /// Each recursion level checks the state after its node, so a stop unwinds one level at a
        /// time. The run then still ends with IsCompleted set and the report written.
        /// </summary>
        private void Stop()
        {
            RunState = RunApplicationState.Stop;
        }
        /// <summary>
        /// ToList is only there to get List.ForEach. The nodes are shared, so the flags change on
        /// PathNodes itself. Only top-level nodes are touched here; a folder's node passes the flag
        /// on to what it holds.
        /// </summary>
        private void SelectAll()
        {
            PathNodes.ToList().ForEach(t => t.IsUpload = true);
        }
        private void SelectNone()
        {
            PathNodes.ToList().ForEach(t => t.IsUpload = false);
        }

        private RunApplicationState runState = RunApplicationState.Stop;

        /// <summary>
        /// Each call starts a new thread. If a run is paused, the new thread just sets Start and
        /// exits, which releases the paused thread from its wait loop; otherwise a fresh run
        /// begins.
        /// </summary>
        private void UploadFiles()
        {
            Thread thread = new Thread(() =>
            {
                IsUploading = true;
                if (RunState == RunApplicationState.Pause)
                {
                    RunState = RunApplicationState.Start;
                    return;
                }
                RunState = RunApplicationState.Start;
                SkipFiles.Clear();
                UploadFilesProgress.Value = 0;
                // Maximum starts at one, gains one per ticked file and loses one after counting.
                // Three ticked files give 1 + 3 - 1 = 3, and none gives 0.
                UploadFilesProgress.Maximum = 1;

                GetTotalCount(PathNodes);

                UploadFilesProgress.Maximum--;

                Upload(PathNodes);

                // Reached in the same way after a normal end, a stop or a trial-limit return.
                IsCompleted = true;
                IsUploading = false;
                if(SkipFiles.Count > 0)
                {
                    // The report goes to the working directory under a day_month_year name, so a
                    // second run on the same day overwrites the first report.
                    File.WriteAllLines("report_skip_files_" + DateTime.Now.ToString("dd_MMM_yyyy") + ".txt",SkipFiles);
                    IsSkiped = true;
                }
            });
            thread.Start();
        }
        public SelectFilesViewModel(string groupName, GroupIOService groupService)
        {
            this.groupName = groupName;
            this.groupService = groupService;

            // The folder is read at once, and DirectoryInfo.GetFiles throws if it does not exist.
            string folder = DefaultFolders.Instance.Files + "\\" + groupName;

            GetFilesFolders(folder, PathNodes);
        }

        /// <summary>
        /// Descends, as Upload does, only into ticked folders, and counts only ticked files.
        /// </summary>
        private void GetTotalCount(ObservableCollection<PathNode> pathNodes)
        {
            foreach(var pathNode in pathNodes)
            {
                if (pathNode.IsUpload && !pathNode.IsFolder) UploadFilesProgress.Maximum++;
                if(pathNode.IsUpload && pathNode.IsFolder)
                GetTotalCount(pathNode.PathNodes);
            }
        }

        /// <summary>
        /// For each node it uploads the file, or creates the folder and descends, then waits while
        /// paused, then returns on Stop. A skipped file goes straight to the next node, past the
        /// pause and stop checks.
        /// </summary>
        private void Upload(ObservableCollection<PathNode> pathNodes)
        {
            foreach (var pathNode in pathNodes)
            {
                if(pathNode.IsUpload && !pathNode.IsFolder)
                {
                    // Returns from this level only. The enclosing levels go on to their next node,
                    // where any further ticked file meets this same check.
                    if (TrialDataCheker.Instance.IsFilesLimitExceeded && !TrialDataCheker.Instance.IsLicensed)
                    {
                        IsCompleted = true;
                        IsUploading = false;
                        return;
                    }
                    // FileInfo.Extension keeps the dot, as in ".pdf". A skipped file still moves
                    // the progress value, so the bar can reach Maximum.
                    if (!MimeTypeConverter.Instance.ContainsKey(new FileInfo(pathNode.Path).Extension))
                    {
                        SkipFiles.Add(pathNode.Path);
                        UploadFilesProgress.Value++;
                        continue;
                    }

                    // The tree was read from DefaultFolders.Instance.Files, so that prefix comes off.
                    // For example, "...\Files\grp\docs\a.pdf" becomes "docs\a.pdf", then
                    // "docs/a.pdf", then "docs"; a file at the top, "a.pdf", gets the empty path.
                    string relativePath = pathNode.Path.Replace(DefaultFolders.Instance.Files + "\\" + groupName + "\\", string.Empty);
                    while (relativePath.Contains("\\")) relativePath = relativePath.Replace("\\", "/");
                    relativePath = relativePath == pathNode.Name ? string.Empty : relativePath.Replace("/" + pathNode.Name, string.Empty);

                    groupService.UploadFile(pathNode.Path, relativePath);
                    // Waits a random 1000 to 2999 ms after each upload, since Next excludes its
                    // upper bound.
                    Thread.Sleep(new Random(DateTime.Now.Millisecond).Next(1000, 3000));
                    UploadFilesProgress.Value++;
                    // Only uploaded files use up the trial allowance; skipped ones do not.
                    TrialDataCheker.Instance.DecreaseFilesLeft(1);
                }
                if(pathNode.IsUpload && pathNode.IsFolder)
                {
                    // Same derivation as for files: a top-level folder "docs" gets the empty path
                    // and "docs\img" gets "docs". So the folder is created under its parent before
                    // its children are sent.
                    string relativePath = pathNode.Path.Replace(DefaultFolders.Instance.Files + "\\" + groupName + "\\", string.Empty);
                    while (relativePath.Contains("\\")) relativePath = relativePath.Replace("\\", "/");
                    relativePath = relativePath == pathNode.Name ? string.Empty : relativePath.Replace("/" + pathNode.Name, string.Empty);

                    groupService.CreateFileFolder(pathNode.Name, relativePath);

                    Upload(pathNode.PathNodes);
                }

                while(RunState == RunApplicationState.Pause)
                {
                    Thread.Sleep(250);
                }
                if(RunState == RunApplicationState.Stop)
                {
                    return;
                }
            }
        }
        /// <summary>
        /// Adds files before subfolders, and fills each subfolder node recursively through Last()
        /// right after adding it.
        /// </summary>
        private void GetFilesFolders(string path, ObservableCollection<PathNode> pathNodes)
        {
            var files = new DirectoryInfo(path).GetFiles().ToList();
            files.ForEach(file =>
            {
                pathNodes.Add(new PathNode() { Name = file.Name, Path = file.FullName, IsFolder = false });
            });

            var directories = new DirectoryInfo(path).GetDirectories().ToList();
            directories.ForEach(directory =>
            {
                pathNodes.Add(new PathNode() { Name = directory.Name, Path = directory.FullName, IsFolder = true });
                GetFilesFolders(pathNodes.Last().Path, pathNodes.Last().PathNodes);
            });
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills prop with the name of the calling property.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        #endregion
    }
}
