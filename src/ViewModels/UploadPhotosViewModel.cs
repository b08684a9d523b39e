/*
 * Lists the group's local folder under DefaultFolders.Instance.Photos as a PathNode tree when
 * constructed. On the upload command it sends the ticked photos through GroupIOService on a
 * background thread. Photos go into albums: one named after the group for top-level photos, and
 * one for each ticked folder, named after that folder and created before the folder's photos are
 * sent. Progress is counted first, then advanced per photo, whether uploaded or skipped for an
 * unknown extension. RunState, set by the Pause and Stop commands, is checked after each node, and
 * skipped paths end up in a dated text report.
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
    public class UploadPhotosViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Top level of the tree; folder nodes hold their contents in their own PathNodes.
        /// </summary>
        public ObservableCollection<PathNode> PathNodes { get; set; } = new ObservableCollection<PathNode>();
        public ObservableCollection<string> SkipFiles { get; set; } = new ObservableCollection<string>();

        private string groupName;
        private GroupIOService groupService;

        #region Commands

        private RelayCommand uploadFilesCommand;
        public RelayCommand UploadFilesCommand
        {
            get
            {
                // Each command is created on the first read, and the same object is returned after
                // that.
                return uploadFilesCommand ?? (uploadFilesCommand = new RelayCommand(obj =>
                {
                    UploadFiles();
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

        #endregion

        public ProgressTask UploadFilesProgress { get { return uploadFilesProgress; } set { uploadFilesProgress = value; OnPropertyChanged(); } }
        public bool IsUploading { get { return isUploading; } set { isUploading = value; OnPropertyChanged(); } }
        public bool IsCompleted { get { return isCompleted; } set { isCompleted = value; OnPropertyChanged(); } }
        public bool IsSkiped { get { return isSkiped; } set { isSkiped = value; OnPropertyChanged(); } }
        /// <summary>
        /// Starts at Stop. The commands and the upload thread set it, and Upload polls it after
        /// each node.
        /// </summary>
        public RunApplicationState RunState { get { return runState; } set { runState = value; OnPropertyChanged(); } }

        /// <summary>
        /// The upload thread notices this only after its current node, and then sleeps in 250 ms
        /// steps until resumed or stopped.
        /// </summary>
        private void Pause()
        {
            RunState = RunApplicationState.Pause;
        }
        private void Stop()
        {
            RunState = RunApplicationState.Stop;
        }
        private void SelectAll()
        {
            PathNodes.ToList().ForEach(t => t.IsUpload = true);
        }
        private void SelectNone()
        {
            PathNodes.ToList().ForEach(t => t.IsUpload = false);
        }

        private ProgressTask uploadFilesProgress = new ProgressTask();
        private bool isUploading = false;
        private bool isCompleted = false;
        private bool isSkiped = false;
        private RunApplicationState runState = RunApplicationState.Stop;

        /// <summary>
        /// Starts a new thread per call. While a run is paused, that thread only switches RunState
        /// to Start and ends, which lets the paused thread go on.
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
                UploadFilesProgress.Maximum = 1;

                GetTotalCount(PathNodes);

                // Maximum ends as the number of ticked photos; with two ticked, 1 + 2 - 1 = 2.
                UploadFilesProgress.Maximum--;
                // The group album is made only when a top-level photo is ticked, since photos
                // inside folders go to their folder's album.
                if (PathNodes.Where(t => !t.IsFolder).Where(t => t.IsUpload).Count() > 0)
                    groupService.CreateAlbum(groupName);

                Upload(PathNodes);

                IsCompleted = true;
                IsUploading = false;
                if (SkipFiles.Count > 0)
                {
                    // Written to the working directory with a day_month_year name, replacing any
                    // report from earlier the same day.
                    File.WriteAllLines("report_skip_photos_" + DateTime.Now.ToString("dd_MMM_yyyy") + ".txt", SkipFiles);
                    IsSkiped = true;
                }
            });
            thread.Start();
        }
        public UploadPhotosViewModel(string groupName, GroupIOService groupService)
        {
            this.groupName = groupName;
            this.groupService = groupService;

            string folder = DefaultFolders.Instance.Photos + "\\" + groupName;

            // DirectoryInfo.GetFiles throws if the group's photo folder does not exist.
            GetPhotoFolders(folder, PathNodes);
        }

        /// <summary>
        /// Descends, as Upload does, only into ticked folders, and counts only ticked photos.
        /// </summary>
        private void GetTotalCount(ObservableCollection<PathNode> pathNodes)
        {
            foreach (var pathNode in pathNodes)
            {
                if (pathNode.IsUpload && !pathNode.IsFolder) UploadFilesProgress.Maximum++;
                if(pathNode.IsUpload && pathNode.IsFolder)
                GetTotalCount(pathNode.PathNodes);
            }
        }

        /// <summary>
        /// A skipped photo goes straight to the next node, so the pause and stop checks are passed
        /// over for that node.
        /// </summary>
        private void Upload(ObservableCollection<PathNode> pathNodes)
        {
            foreach (var pathNode in pathNodes)
            {
                if (pathNode.IsUpload && !pathNode.IsFolder)
                {
                    // Returns from this level only. The enclosing levels carry on with their next
                    // node, and each further ticked photo meets this check again.
                    if (TrialDataCheker.Instance.IsPhotosLimitExceeded && !TrialDataCheker.Instance.IsLicensed)
                    {
                        IsCompleted = true;
                        IsUploading = false;
                        return;
                    }
                    if(!MimeTypeConverter.Instance.ContainsKey(new FileInfo(pathNode.Path).Extension))
                    {
                        SkipFiles.Add(pathNode.Path);
                        UploadFilesProgress.Value++;
                        continue;
                    }
                    // The album name is the name of the photo's own directory. A top-level photo
                    // goes to the album named after the group, and a photo in "trip\day1" goes to
                    // "day1", so only the last folder name counts.
                    groupService.UploadPhoto(new FileInfo(pathNode.Path).Directory.Name, pathNode.Path);
                    Thread.Sleep(new Random(DateTime.Now.Millisecond).Next(1000, 3000));
                    UploadFilesProgress.Value++;
                    // The trial allowance drops by one per uploaded photo; skipped photos leave it
                    // unchanged.
                    TrialDataCheker.Instance.DecreasePhotosLeft(1);
                }
                if (pathNode.IsUpload && pathNode.IsFolder)
                {
                    // The album is created, then a random 1 to 3 second wait follows, before any
                    // photo in the folder is uploaded into it.
                    groupService.CreateAlbum(pathNode.Name);
                    Thread.Sleep(new Random(DateTime.Now.Millisecond).Next(1000, 3000));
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
        /// Adds files first, then each subfolder, filling that subfolder's node recursively through
        /// Last() right after adding it.
        /// </summary>
        private void GetPhotoFolders(string path, ObservableCollection<PathNode> pathNodes)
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
                GetPhotoFolders(pathNodes.Last().Path, pathNodes.Last().PathNodes);
            });
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling property's name.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        #endregion
    }
}
