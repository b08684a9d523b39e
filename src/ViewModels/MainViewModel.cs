/*
 * Drives the main window of a tool that posts archived group messages to a remote group, deletes
 * every message in a target group, and uploads files and photos. Buttons bind to lazily built
 * commands. Long jobs run on worker threads, and dialogs are sent back to the UI thread through
 * the dispatcher. RunState is shared: UI commands set it to Running, Paused or Stopped, and the
 * worker loops poll it between steps. Starting a post goes through validation, login, a group
 * check, the delay options and database setup, then ProcessMessages. Per-message states let a
 * later run resume from the first unfinished message.
 */
using Microsoft.Win32;
using BrileBex.Core.Entities;
using BrileBex.Core.Enums;
using BrileBex.Infrastructure.Converter;
using BrileBex.Infrastructure.Data;
using BrileBex.Infrastructure.Logs;
using BrileBex.Infrastructure.License;
using BrileBex.Infrastructure.Servicies;
using BrileBex.Infrastructure.Utilities;
using BrileBex.UI.Models;
using BrileBex.UI.Utilities;
using BrileBex.UI.Views;
using BrileBex.UI.Views.Dialogs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using UI;
using Cursors = System.Windows.Input.Cursors;
using MessageBox = System.Windows.MessageBox;

namespace BrileBex.UI.ViewModels
{
    /// <summary>
    /// View model for the main window. It holds the loaded recent data, the selected group's paging
    /// and the state of whichever job is running.
    /// </summary>
    public class MainViewModel : BaseViewModel
    {
        /// <summary>
        /// Created, or replaced, by Validations.Instance.GroupServiceIsNullOrChanged before each
        /// job, then shared with the worker threads and dialogs that job starts.
        /// </summary>
        private GroupIOService groupService;
        private RecentDataContext recentData;
        private string windowTitle;
        private Pagination pagination;
        private RelayCommand startCommand;
        private RelayCommand stopCommand;
        private RelayCommand pauseCommand;
        private RelayCommand selectDbPathCommand;
        private RelayCommand authDataInputCommand;
        private RelayCommand clearRecentDataCommand;
        private RelayCommand clearAllMessageCommand;
        private RelayCommand clearWindowStatusCommand;
        private RelayCommand resetStateMessagesCommand;
        private RelayCommand setTimeOptionsCommand;
        private RelayCommand getUniqueCodeCommand;
        private RelayCommand validateLicenceCommand;
        private RelayCommand uploadFilesCommand;
        private RelayCommand uploadPhotosCommand;
        private RelayCommand checkMissingAttachmentsCommand;
        private RelayCommand setFolderSettingsCommand;
        private RelayCommand selectMboxFolderCommand;
        /// <summary>
        /// Caches a successful login so Authorization skips the remote call. Only
        /// GetAuthorizationDialog clears it, and only after the dialog returns true.
        /// </summary>
        private bool isAuthorizationSuccessful = false;
        /// <summary>
        /// Holds null until LoadAppFinished assigns the data produced by the loading dialog.
        /// </summary>
        public RecentDataContext RecentData
        {
            get => recentData;
            set
            {
                recentData = value;
                OnPropertyChanged("RecentData");
            }
        }

        public string WindowTitle
        {
            get => windowTitle;
            set
            {
                windowTitle = value;
                OnPropertyChanged("WindowTitle");
            }
        }

        /// <summary>
        /// Written from both the UI thread and worker threads. The posting, deleting and pause
        /// loops read it on every pass, so changing it is how Stop and Pause reach a running job.
        /// </summary>
        public RunApplicationState RunState
        {
            get => runState;
            set
            {
                runState = value;
                OnPropertyChanged("RunState");
            }
        }

        /// <summary>
        /// Starts true. After loading it is true only when the trial checker reports no license and
        /// exceeded limits.
        /// </summary>
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        public Pagination Pagination
        {
            get => pagination;
            set
            {
                pagination = value;
                OnPropertyChanged("Pagination");
            }
        }

        /// <summary>
        /// Each command is built on the first read and kept in its backing field, so every later
        /// binding read gets the same instance.
        /// </summary>
        public RelayCommand StartCommand => startCommand ?? (startCommand = new RelayCommand(obj => PrepareStartPosting()));
        public RelayCommand StopCommand => stopCommand ?? (stopCommand = new RelayCommand(obj => SetStopState()));
        public RelayCommand PauseCommand => pauseCommand ?? (pauseCommand = new RelayCommand(obj => SetPauseState()));
        public RelayCommand SelectDbPathCommand => selectDbPathCommand ?? (selectDbPathCommand = new RelayCommand(obj => DatabaseManager.Instance.GetDatabaseSelectDialog()));
        public RelayCommand AuthDataInputCommand => authDataInputCommand ?? (authDataInputCommand = new RelayCommand(obj => GetAuthorizationDialog()));
        public RelayCommand ClearRecentDataCommand => clearRecentDataCommand ?? (clearRecentDataCommand = new RelayCommand(obj => ClearRecentData()));
        public RelayCommand ClearAllMessageCommand => clearAllMessageCommand ?? (clearAllMessageCommand = new RelayCommand(obj => DeleteAllMessageFromTargetGroupUrl()));
        public RelayCommand ClearWindowStatusCommand => clearWindowStatusCommand ?? (clearWindowStatusCommand = new RelayCommand(obj => ClearWindowStatus()));
        public RelayCommand SetTimeOptionsCommand => setTimeOptionsCommand ?? (setTimeOptionsCommand = new RelayCommand(obj => GetTimeOptionsDialog()));
        public RelayCommand GetUniqueCodeCommand => getUniqueCodeCommand ?? (getUniqueCodeCommand = new RelayCommand(obj => GetUniqueCodeDialog()));
        public RelayCommand ValidateLicenceCommand => validateLicenceCommand ?? (validateLicenceCommand = new RelayCommand(obj => GetValidateLicenceDialog()));
        public RelayCommand ResetStateMessagesCommand => resetStateMessagesCommand ?? (resetStateMessagesCommand = new RelayCommand(obj => ResetStateMessages()));
        public RelayCommand UploadFilesCommand => uploadFilesCommand ?? (uploadFilesCommand = new RelayCommand(obj => UploadFiles()));
        public RelayCommand UploadPhotosCommand => uploadPhotosCommand ?? (uploadPhotosCommand = new RelayCommand(obj => UploadPhotos()));
        public RelayCommand CheckMissingAttachmentsCommand => checkMissingAttachmentsCommand ?? (checkMissingAttachmentsCommand = new RelayCommand(obj => CheckMissingAttachmentsFromFileSystem()));
        public RelayCommand SetFolderSettingsCommand => setFolderSettingsCommand ?? (setFolderSettingsCommand = new RelayCommand(obj => SetFolderSettings()));

        public RelayCommand SelectMboxFolderCommand => selectMboxFolderCommand ?? (selectMboxFolderCommand =
            new RelayCommand(obj => SelectMboxFolder()));
        private void SelectMboxFolder()
        {
            MessageBox.Show("Coming Soon");
        }

        private bool IsPaused => RunState == RunApplicationState.Paused;
        /// <summary>
        /// Starts as Stopped, so the RunStateIsNotStopped checks let the first job through.
        /// </summary>
        private RunApplicationState runState = RunApplicationState.Stopped;
        private bool isLoading = true;
        /// <summary>
        /// Set from the result of the delay dialog. It stays true across runs once accepted, and
        /// turns false again if that dialog is later cancelled.
        /// </summary>
        private bool isSetTimeOptions = false;
        /// <summary>
        /// CustomTimer sets it once the pause interval has passed. It is cleared at the start of
        /// each run and after each long pause, so RandomPause fires at most once per interval.
        /// </summary>
        private bool isRandomDelayEnable = false;
        /// <summary>
        /// Raised by each call to ProcessMessages. Timers and sleeping loops compare the run number
        /// they captured against it to find out whether a newer run has started.
        /// </summary>
        private int postingRun;

        /// <summary>
        /// LoadApplication shows a modal dialog, so the constructor returns only after that dialog
        /// closes.
        /// </summary>
        public MainViewModel()
        {
            Console.WriteLine(Guid.NewGuid());
            Pagination = new Pagination();
            LoadApplication();
        }

        /// <summary>
        /// Runs on a pool thread. When paused it only sets Running again, and the waits in
        /// ProcessMessages then continue.
        /// </summary>
        private async void PrepareStartPosting()
        {
            await Task.Run(() =>
            {
                if (IsPaused)
                {
                    RunState = RunApplicationState.Running;
                }
                else
                {
                    // Each Validations check returns true when its condition fails, and that ends
                    // the start attempt.
                    if (Validations.Instance.SelectedDiscussionGroupIsNull(Pagination.SelectedGroup) ||
                        Validations.Instance.RunStateIsNotStopped(RunState) ||
                        Validations.Instance.TargetGroupUrlIsNullOrEmpty(RecentData.TargetGroupUrl) ||
                        Validations.Instance.LoginDataIsNotEntered(RecentData.LoginData.Email, RecentData.LoginData.Password))
                        return;

                    // The database path for posting is taken from the map of group names to paths,
                    // keyed by the selected group's name.
                    RecentData.DatabasePath = RecentData.GroupDatabase[Pagination.SelectedGroup.Name];

                    if (Validations.Instance.CurrentPathDatabaseIsNullOrEmpty(RecentData.DatabasePath) ||
                        Validations.Instance.CurrentPathDatabaseIsNotExist(RecentData.DatabasePath))
                        return;

                    // RunState is Running before the connection and login checks. Each failure
                    // branch below sets it back to Stopped, and Authorization does this itself.
                    RunState = RunApplicationState.Running;
                    groupService = Validations.Instance.GroupServiceIsNullOrChanged(groupService, RecentData);

                    if (!Validations.Instance.InternetConnection())
                    {
                        RunState = RunApplicationState.Stopped;
                        MessageBox.Show("No internet connection!", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    if (Authorization() == false) return;

                    if (groupService.IsNotGroupExist())
                    {
                        RunState = RunApplicationState.Stopped;
                        MessageBox.Show("Sorry, but that group does not exist in groups.io!", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    // The delay dialog is offered only if no accepted settings exist yet.
                    // Cancelling it stops the run before anything is posted.
                    if (isSetTimeOptions == false)
                    {
                        GetTimeOptionsDialog();
                        if (isSetTimeOptions == false)
                        {
                            Logger.Instance.WriteLine("Delay parameters not set!");
                            RunState = RunApplicationState.Stopped;
                            return;
                        }
                    }

                    // ProcessMessages reads content, people and attachments through dbService, so
                    // the selected group's database must be opened first.
                    DatabaseManager.Instance.InitDatabase(RecentData.GroupDatabase[Pagination.SelectedGroup.Name]);

                    // Posting runs on a dedicated thread, so the pool task ends here.
                    new Thread(() => ProcessMessages()).Start();
                }

            });
        }

        /// <summary>
        /// Runs on the UI thread. Only the login and the file dialog happen on a worker thread.
        /// </summary>
        private void UploadFiles()
        {
            if (Validations.Instance.FolderIsNotExist(DefaultFolders.Instance.Files) ||
                Validations.Instance.RunStateIsNotStopped(RunState) ||
                Validations.Instance.TargetGroupUrlIsNullOrEmpty(RecentData.TargetGroupUrl) ||
                Validations.Instance.CurrentPathDatabaseIsNullOrEmpty(RecentData.DatabasePath) ||
                Validations.Instance.LoginDataIsNotEntered(RecentData.LoginData.Email, RecentData.LoginData.Password)) return;

            var inputTextDialog = new InputTextDialog(Pagination?.SelectedGroup, true);
            var result = inputTextDialog.ShowDialog();
            if (!result.HasValue || result.Value != true)
                return;

            // The dialog's DataContext holds the group name that was entered. For example, a Files
            // folder of D:\Files and the name mygroup give D:\Files\mygroup.
            string groupName = (string)inputTextDialog.DataContext;
            string filesPath = DefaultFolders.Instance.Files + "\\" + groupName;
            // An empty name makes the path just the folder followed by a backslash, which may
            // exist, so the empty check is still needed.
            if (!Directory.Exists(filesPath) || string.IsNullOrEmpty(groupName) )
            {
                MessageBox.Show("Could not find files for " + groupName + " at path " + filesPath + "!", "Could not find files", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            groupService = Validations.Instance.GroupServiceIsNullOrChanged(groupService, RecentData);

            // The worker marks Running and logs in. Dispatcher.Invoke then blocks it until the
            // upload dialog closes, and only after that is the state Stopped again.
            new Thread(() =>
            {
                RunState = RunApplicationState.Running;
                if (Authorization() == false)
                return;

                Application.Current.Dispatcher.Invoke(() =>
                {
                    return new SelectFilesDialog(groupName, groupService).ShowDialog();
                });

                RunState = RunApplicationState.Stopped;

            }).Start();
        }

        /// <summary>
        /// Works like UploadFiles but uses the Photos folder and UploadPhotosDialog.
        /// </summary>
        private void UploadPhotos()
        {
            if (Validations.Instance.FolderIsNotExist(DefaultFolders.Instance.Photos) ||
                Validations.Instance.RunStateIsNotStopped(RunState) ||
                Validations.Instance.TargetGroupUrlIsNullOrEmpty(RecentData.TargetGroupUrl) ||
                Validations.Instance.CurrentPathDatabaseIsNullOrEmpty(RecentData.DatabasePath) ||
                Validations.Instance.LoginDataIsNotEntered(RecentData.LoginData.Email, RecentData.LoginData.Password)) return;

            var inputTextDialog = new InputTextDialog(Pagination?.SelectedGroup, false);
            var result = inputTextDialog.ShowDialog();
            if (!result.HasValue || result.Value != true)
                return;

            string groupName = (string)inputTextDialog.DataContext;
            string photospath = DefaultFolders.Instance.Photos + "\\" + groupName;

            // As with files, a path that exists but was built from an empty name is still
            // rejected.
            if (!Directory.Exists(photospath) || string.IsNullOrEmpty(groupName))
            {
                MessageBox.Show("Could not find photos for " + groupName + " at path " + photospath + "!", "Could not find photos", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            groupService = Validations.Instance.GroupServiceIsNullOrChanged(groupService, RecentData);

            new Thread(() =>
            {
                RunState = RunApplicationState.Running;
                if (Authorization() == false)
                return;

                 
                // Blocks the worker until the photo dialog closes, so Stopped is set only after
                // the upload dialog ends.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    return new UploadPhotosDialog(groupName, groupService).ShowDialog();
                });

                RunState = RunApplicationState.Stopped;
            }).Start();
        }

        /// <summary>
        /// Raised through the loading dialog's Notify event with the loaded data.
        /// </summary>
        private void LoadAppFinished(RecentDataContext recentData)
        {
            RecentData = recentData;

            // Registers the callback the trial checker uses to report limits.
            TrialDataCheker.Instance.LimitStateHandler = ShowLimitMessagesAndSetCapabilitiesVisibility;
            IsLoading = !TrialDataCheker.Instance.IsLicensed && TrialDataCheker.Instance.IsLimitsExceeded;
            string trialMarker = Singleton<License>.Instance.LicenseType == LicenseTypeEnum.Trial ? "[TRIAL]" : string.Empty;
            // The title shows the product version read from the running assembly's file, plus a
            // trial marker when the license type is Trial.
            WindowTitle = "SOLVIVIA-2-GIO v." + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion + " " + trialMarker;

            // Gives DatabaseManager the same RecentData and Pagination instances, so changes it
            // makes are seen here.
            DatabaseManager.Instance.RecentData = RecentData;
            DatabaseManager.Instance.Pagination = Pagination;
        }

        /// <summary>
        /// The license dialog runs on the UI thread. After it closes, the license file is checked
        /// from the pool thread.
        /// </summary>
        private async void GetValidateLicenceDialog()
        {
            await Task.Run(() =>
            {

                Application.Current.Dispatcher.Invoke(() =>
                    {
                        var licenceDialog = new LicenseDialog();
                        licenceDialog.ShowDialog();
                    }
                );
                var lc = new CustomCryptoLicense();
                if (File.Exists(lc.LicenseFilePath))
                {
                    // Only a license file that exists and validates reloads the trial data and
                    // refreshes IsLoading and the title. Otherwise nothing changes.
                    if (lc.IsValid())
                    {
                        TrialDataCheker.Instance.Load();
                        IsLoading = !TrialDataCheker.Instance.IsLicensed && TrialDataCheker.Instance.IsLimitsExceeded;
                        string trialMarker = Singleton<License>.Instance.LicenseType == LicenseTypeEnum.Trial ? "[TRIAL]" : string.Empty;
                        WindowTitle = "SOLVIVIA-2-GIO v." + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion + " " + trialMarker;
                    }
                }
            });
        }

        /// <summary>
        /// Goes through the dispatcher so worker threads can call it. A null or false dialog result
        /// counts as not set.
        /// </summary>
        private void GetTimeOptionsDialog()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The dialog edits RecentData.TimeOptions, which the posting and deleting loops
                // later read.
                var selectUploadDelaysDialog = new SelectUploadDelaysDialog(RecentData.TimeOptions);
                isSetTimeOptions = selectUploadDelaysDialog.ShowDialog() ?? false;
            });
        }

        /// <summary>
        /// Validation and the confirmation box run on the UI thread. Deleting runs on a pool
        /// thread.
        /// </summary>
        private async void DeleteAllMessageFromTargetGroupUrl()
        {
            if (Validations.Instance.RunStateIsNotStopped(RunState) ||
                Validations.Instance.TargetGroupUrlIsNullOrEmpty(RecentData.TargetGroupUrl) ||
                Validations.Instance.LoginDataIsNotEntered(RecentData.LoginData.Email, RecentData.LoginData.Password) ||
                GetIsConfirmed("Are you really sure?  This will delete all messages in this forum " + RecentData.TargetGroupUrl, 
                "Delete all message from target group url") == false) return;

            await Task.Run(() =>
            {
                RunState = RunApplicationState.Running;

                // Calling Dispatcher.Invoke from the pool thread makes it wait for the dialog. The
                // check is then repeated, because the dialog can be cancelled.
                if (isSetTimeOptions == false)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        GetTimeOptionsDialog();
                    });
                }

                if (isSetTimeOptions == false)
                {
                    Logger.Instance.WriteLine("Delay parameters not set!");
                    RunState = RunApplicationState.Stopped;
                    return;
                }

                groupService = Validations.Instance.GroupServiceIsNullOrChanged(groupService, RecentData);

                // A failed login has already set Stopped inside Authorization.
                if (Authorization() == false) return;

                // The total count is read again after every delete. A log line is written only
                // when the count drops, for example from 5 to 4 with "4 messages remaining".
                var remainingCount = groupService.GetTotalMessagesCount();

                while (RunState == RunApplicationState.Running && remainingCount > 0)
                {
                    // The draft ids are fetched in batches. The outer loop fetches again until the
                    // count reaches zero or the state leaves Running.
                    var ids = groupService.MessageDraftIds();
                    foreach (var id in ids)
                    {
                        groupService.DeleteMessageByDraftId(id);

                        while (RunState == RunApplicationState.Paused)
                        { Thread.Sleep(100); }

                        // The break leaves only the foreach loop. The outer while then ends
                        // because the state is no longer Running.
                        if (RunState == RunApplicationState.Stopped) { break; }
                        var currentCount = groupService.GetTotalMessagesCount();
                        if (currentCount < remainingCount)
                        {
                            Logger.Instance.WriteLine($"Message {id} is deleted! ({currentCount} messages remaining)");
                            remainingCount = currentCount;
                        }
                        // Waits a delay taken from MessageDelay between deletes.
                        Thread.Sleep(RecentData.TimeOptions.MessageDelay.GetDelay());
                    }
                }

                // Still Running here means the count reached zero. Otherwise a Stop ended the
                // loop.
                if (RunState == RunApplicationState.Running)
                    Logger.Instance.WriteLine("Deleting all group messages is over!");
                else
                    Logger.Instance.WriteLine("Deleting all group messages is stopped!");

                RunState = RunApplicationState.Stopped;
            });
        }

        private void ProcessMessages()
        {
            // Each run has its own number, so a run that a Stop left asleep, and its timers, end
            // once a new run starts.
            int run = ++postingRun;
            // Clears a flag that an earlier run may have armed, so the first long pause comes only
            // after a full interval of this run.
            isRandomDelayEnable = false;
            new Thread(() => CustomTimer(run)).Start();
            int numberOfMessagesCompleted = 0;
            int numberOfTopicsCompleted = 0;
            // Passed by value into PrepareMessageData, so it stays null here and GetEncoding
            // inspects each message's bytes.
            Encoding currentEncoding = null;

            // The loop goes on while the state is Running and some message is still InProcess or
            // NotStarted. This guarantees the index lookups below find a message.
            while (RunState == RunApplicationState.Running && (!MessagesInProcessIsNotExist || !MessagesNotStartedIsNotExist()))
            {
                // The for loop below walks from this index to the end of the list and passes over
                // messages already Finished. The outer loop only repeats after a full pass.
                int firstUnfinishedMessageIndex = MessagesInProcessIsNotExist ? GetFirstIndexOfNotStartedMessage() : GetFirstIndexOfInProcessMessage();

                for (int i = firstUnfinishedMessageIndex; i < Pagination.SelectedGroup.Messages.Count; i++)
                {
                    if (Pagination.SelectedGroup.Messages[i].State == TopicProccessState.Finished) continue;

                    CreateEmptyMessages(i);
                    // A failed placeholder or a Stop leaves the gap open, so this message waits.
                    if (RunStateIsStopped()) return;

                    // The message is marked InProcess before posting, so a run stopped during the
                    // post resumes from this message.
                    SetCurrentMessageStateToInProcess(i);

                    int topicId = Pagination.SelectedGroup.Messages[i].TopicId;

                    PrepareMessageData(Pagination.SelectedGroup.Messages[i], out string subject, out string date, out string body, out int numberMessage, out string person, out var attachments, currentEncoding);
                    // An empty result means this message opens its topic and is posted as new.
                    // Otherwise it is posted as a reply under the topic's first subject.
                    string lastSubject = GetPrevSubject(topicId, numberMessage);

                    // Converts the body in place through ref.
                    UtfDebugConverter.Instance.ConverterText(ref body);
                    bool isPosted = false;
                    int numAttempt = 0;

                    // Attempts 0 and 1 post the real message, with a wait before the second.
                    // Attempt 2 posts a substitute, so there are at most three posts.
                    while (!isPosted && numAttempt <= 2)
                    {
                        if (numAttempt < 2)
                        {
                            if (numAttempt > 0)
                            {
                                int delay = Square(numAttempt) * 1000 * 60;
                                Logger.Instance.WriteLine($"Message#{numberMessage} failed to post to groups.io!");
                                Logger.Instance.WriteLine("A pause before the next attempt...");
                                Thread.Sleep(delay);
                                // A newer run started during the wait. This thread returns without
                                // touching RunState, which now belongs to the new run.
                                if (run != postingRun) return;
                            }

                            if (string.IsNullOrEmpty(lastSubject))
                                isPosted = groupService.PostNewMessage(subject, body, numberMessage, person, date, attachments);
                            else
                                isPosted = groupService.PostReplyMessage(subject, body, numberMessage, person, date, lastSubject, attachments);
                        }
                        else
                        {
                            // The substitute is always posted as a new message with fixed text and
                            // no attachments, so the message number is still used.
                            subject = $"Message number {numberMessage} cannot be posted due to an unknown problem";
                            body = $"Message number {numberMessage} cannot be posted due to an unknown problem";
                            attachments = new List<string>();
                            isPosted = groupService.PostNewMessage(subject, body, numberMessage, person, date, attachments);
                        }
                        numAttempt++;
                    }

                    if (isPosted)
                    {
                        // UploadCount rises only on success, and the message becomes Finished.
                        Pagination.SelectedGroup.UploadCount++;
                        SetCurrentMessageStateFinished(i);
                        Logger.Instance.WriteLine($"Message#{numberMessage} posted to groups.io!");
                    }
                    else
                    {
                        // Even the substitute failed, so the whole run stops and the message stays
                        // InProcess.
                        Logger.Instance.WriteLine($"Message#{numberMessage} failed to post to groups.io!");
                        RunState = RunApplicationState.Stopped;
                        return;
                    }

                    RandomPause(run);

                    // The per-message delay is drawn between MessageDelay.Min and Max seconds, and
                    // Random.Next excludes the upper bound. For example, Min 5 and Max 10 give
                    // 5000 to 9999 ms.
                    Thread.Sleep(new Random().Next((int)RecentData.TimeOptions.MessageDelay.Min * 1000, (int)RecentData.TimeOptions.MessageDelay.Max * 1000));

                    // Waits while paused, then drops out if a newer run took over during the
                    // sleeps.
                    Pause();
                    if (run != postingRun) return;

                    Pagination.SwapPageByMessageIndex(i);

                    // The trial and topic checks run before the message count and end time checks.
                    // Any one of them returning true stops the run with this message already Finished.
                    if (FinishByTopicConditions(topicId, ref numberOfTopicsCompleted) ||
                        FinishPostingByMessageConditions(ref numberOfMessagesCompleted) ||
                        FinishByTimeCondition() ||
                        RunStateIsStopped())
                    {
                        RunState = RunApplicationState.Stopped;
                        return;
                    }
                }

                // Waits while paused after a full pass, before the outer loop looks for unfinished
                // messages again.
                Pause();
            }

            // Reached when no unfinished messages remain or the state left Running.
            RunState = RunApplicationState.Stopped;
        }

        /// <summary>
        /// The first message in the list with this TopicId is taken as the topic's opener. It
        /// always exists, because the current message carries that TopicId. For topic messages 7
        /// and 9, message 7 gets an empty string and message 9 gets message 7's subject.
        /// </summary>
        private string GetPrevSubject(int topicId, int numberMessage)
        {
            return Pagination.SelectedGroup.Messages.FirstOrDefault(t => t.TopicId == topicId).Number == numberMessage ? string.Empty
                : Pagination.SelectedGroup.Messages.FirstOrDefault(t => t.TopicId == topicId).Subject;
        }

        /// <summary>
        /// Adds number to itself number times, which gives number squared.
        /// The retry loop calls it only with 1, which gives 1, so the wait before the second
        /// attempt is 1 * 1000 * 60 = 60000 ms, one minute.
        /// </summary>
        private static int Square(int number)
        {
            int result = 0;
            for (int i = 0; i < number; i++)
            {
                result += number;
            }
            return result;
        }

        private void SetCurrentMessageStateFinished(int i) => Pagination.SelectedGroup.Messages[i].State = TopicProccessState.Finished;
        private bool RunStateIsStopped() => RunState == RunApplicationState.Stopped;
        /// <summary>
        /// Polls every 250 ms. It returns on Running or Stopped.
        /// </summary>
        private void Pause()
        {
            while (IsPaused)
                Thread.Sleep(250);
        }

        /// <summary>
        /// The counter goes up before the check, so posting stops once NumberOfMessages messages
        /// have been posted.
        /// </summary>
        private bool FinishPostingByMessageConditions(ref int numberOfMessagesCompleted)
        {
            // The counter rises only when the message limit is on. For example, NumberOfMessages 3
            // ends the run after the third posted message, because 3 <= 3.
            if (RecentData.TimeOptions.IsNumberOfMessages)
            {
                if (RecentData.TimeOptions.NumberOfMessages <= ++numberOfMessagesCompleted)
                {
                    Logger.Instance.WriteLine("The set number of messages for posting is over");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A topic counts as done when every message with its TopicId is Finished. The whole check,
        /// including the NumberOfTopics limit, runs only when no license is present.
        /// </summary>
        private bool FinishByTopicConditions(int topicId, ref int numberOfTopicsCompleted)
        {
            if (!TrialDataCheker.Instance.IsLicensed && Pagination.SelectedGroup.Messages.Where(t => t.TopicId == topicId).Count()
                == Pagination.SelectedGroup.Messages.Where(t => t.TopicId == topicId).Where(t => t.State == TopicProccessState.Finished).Count())
            {
                // The trial allowance is used up first, so the topic that ends the run is charged too.
                TrialDataCheker.Instance.DecreaseTopicLeft(1);
                
                if (TrialDataCheker.Instance.IsLimitsExceeded)
                {
                    IsLoading = !TrialDataCheker.Instance.IsLicensed && TrialDataCheker.Instance.IsLimitsExceeded;
                    Logger.Instance.WriteLine("Trial has expired.");
                    return true;
                }

                if (RecentData.TimeOptions.IsNumberOfTopics)
                {
                    if (RecentData.TimeOptions.NumberOfTopics <= ++numberOfTopicsCompleted)
                    {
                        Logger.Instance.WriteLine("The set number of topics for posting is over");
                        return true;
                    }
                }
            }
            return false;
        }

        private bool FinishByTimeCondition()
        {
            // Compares against the local clock, DateTime.Now.
            if (RecentData.TimeOptions.IsEndTime && RecentData.TimeOptions.EndTime < DateTime.Now)
            {
                Logger.Instance.WriteLine("Upload time is up!");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills gaps in message numbers with placeholder posts, and only when the option is on.
        /// The first message has no predecessor and is not checked.
        /// </summary>
        private void CreateEmptyMessages(int i)
        {
            if (RecentData.TimeOptions.IsCreateEmptyMessages)
            {
                if (i > 0)
                {
                    int j = 0;
                    // For example, a previous Number of 10 and a current 13 post placeholders for
                    // 11 and 12, and stop when 13 minus 12 is 1.
                    while (Pagination.SelectedGroup.Messages[i].Number - (Pagination.SelectedGroup.Messages[i - 1].Number + j) > 1)
                    {
                        if (RunState == RunApplicationState.Stopped)
                        {
                            return;
                        }

                        j++;
                        int msgNumber = Pagination.SelectedGroup.Messages[i - 1].Number + j;
                        bool isPosted = groupService.PostDeleteMessage("Deleted Message", $"Message number {msgNumber} is not available in Yahoo groups.", msgNumber);

                        if (isPosted)
                        {
                            Logger.Instance.WriteLine($"Placeholder posted for deleted message#{msgNumber}");
                        }
                        else
                        {
                            Logger.Instance.WriteLine($"Placeholder fail posted for deleted message#{msgNumber}");
                            // A failed placeholder stops the run before the current message is
                            // marked InProcess.
                            RunState = RunApplicationState.Stopped;
                            return;
                        }
                    }
                }
            }
        }

        private void SetCurrentMessageStateToInProcess(int i) => Pagination.SelectedGroup.Messages[i].State = TopicProccessState.InProcess;

        /// <summary>
        /// IndexOf returns -1 when no message is InProcess. ProcessMessages calls this only after
        /// confirming one exists.
        /// </summary>
        private int GetFirstIndexOfInProcessMessage()
        {
            return Pagination.SelectedGroup.Messages.IndexOf(Pagination.SelectedGroup.Messages.FirstOrDefault(t => t.State == TopicProccessState.InProcess));
        }

        /// <summary>
        /// Returns -1 when none exist. The loop condition in ProcessMessages rules that out before
        /// this is used.
        /// </summary>
        private int GetFirstIndexOfNotStartedMessage()
        {
            return Pagination.SelectedGroup.Messages.IndexOf(Pagination.SelectedGroup.Messages.FirstOrDefault(t => t.State == TopicProccessState.NotStarted));
        }

        private bool MessagesNotStartedIsNotExist()
        {
            return Pagination.SelectedGroup.Messages.FirstOrDefault(t => t.State == TopicProccessState.NotStarted) == null;
        }

        private bool MessagesInProcessIsNotExist => Pagination.SelectedGroup.Messages.FirstOrDefault(t => t.State == TopicProccessState.InProcess) == null;

        /// <summary>
        /// Runs only after CustomTimer has set the flag. TimeDelay.Min is read as a base in minutes
        /// and TimeDelay.Max as a percentage spread around it. Example: Min 10 and Max 20 give spread
        /// = 2, so the pause is drawn from 8 to 12 minutes.
        /// </summary>
        private void RandomPause(int run)
        {
            if (isRandomDelayEnable)
            {
                var min = RecentData.TimeOptions.TimeDelay.Min;
                var spread = RecentData.TimeOptions.TimeDelay.Min * (RecentData.TimeOptions.TimeDelay.Max / 100d);
                double msMin = (min - spread) * 60 * 1000;
                double msMax = (min + Math.Abs(spread)) * 60 * 1000;
                // Random.Next excludes the upper bound. With Min 10 and Max 20 the result is
                // 480000 to 719999 ms.
                int result = new Random().Next((int)msMin, (int)msMax);
                Logger.Instance.WriteLine($"Pause is started in {Math.Round(result / 60d / 1000d, 2)} minutes!");
                Thread.Sleep(result);
                Logger.Instance.WriteLine("Pause is finished!");
                isRandomDelayEnable = false;
                // Starts the next interval timer for the same run, so long pauses repeat every
                // PauseBwntDelay minutes of posting.
                new Thread(() => CustomTimer(run)).Start();
            }
        }

        /// <summary>
        /// Reads the body, person and attachments through dbService, which needs InitDatabase to
        /// have been called for the group.
        /// </summary>
        private void PrepareMessageData(GroupMessage groupMessage, out string subject, out string date, out string body, out int numberMessage, out string person, out List<string> attachments, Encoding currentEncoding)
        {
            // Assigns only to this method's own copy of the parameter. The caller's variable is
            // not changed.
            currentEncoding = GetEncoding(groupMessage, currentEncoding);
            subject = groupMessage.Subject;
            // The date is sent as day/month/year text with a 24-hour time, the month and hour not padded.
            date = groupMessage.Date.ToString("dd/M/yyyy H:mm:ss");
            body = DatabaseManager.Instance.dbService.GetContentByMessage(groupMessage, currentEncoding);
            numberMessage = groupMessage.Number;
            // Looks up the author by PersonId and sends only the Name.
            person = DatabaseManager.Instance.dbService.GetPersonByMessage(groupMessage.PersonId).Name;
            attachments = PrepareAttachmentsData(groupMessage);
        }

        private List<string> PrepareAttachmentsData(GroupMessage groupMessage)
        {
            // When attachments are turned off, an empty list is returned, so posts go out without
            // files.
            return RecentData.IsEnanledAttachments ? GetAttachmentsfromDatabase(groupMessage) : new List<string>();
        }

        /// <summary>
        /// Rewrites each attachment's FileName to a local file where one exists. If neither
        /// candidate exists, the stored name is returned unchanged.
        /// </summary>
        private List<string> GetAttachmentsfromDatabase(GroupMessage groupMessage)
        {
            var attachmentsFromDatabase = DatabaseManager.Instance.dbService.GetAttachmentsByMessage(groupMessage.Id);
            for (int j = 0; j < attachmentsFromDatabase.Count; j++)
            {
                GetFixedFilePath(attachmentsFromDatabase, j, out string localPath, out string fixedPath);

                //Костыль для локальных путей к аттачу
                if (File.Exists(fixedPath) && fixedPath != localPath)
                {
                    Logger.Instance.WriteLine("Path for Attachment \"" + localPath + "\" changed to \"" + fixedPath + "\"");
                    attachmentsFromDatabase[j].FileName = fixedPath;
                }

                // Checked after the fixed path, so a file with the exact stored name wins over one
                // with the suffixes stripped.
                if (File.Exists(localPath))
                    attachmentsFromDatabase[j].FileName = localPath;
            }
            return attachmentsFromDatabase.Select(t => t.FileName).ToList();
        }

        /// <summary>
        /// Builds two candidate local paths under the Attachments folder for this group. localPath
        /// keeps the stored file name. fixedPath strips copy suffixes such as "(1)" and "-2" before
        /// the extension. Example: "photo(1)-2.jpg" becomes "photo.jpg".
        /// </summary>
        private void GetFixedFilePath(List<Attachment> attachmentsFromDatabase, int j, out string localPath, out string fixedPath)
        {
            string fileName = new FileInfo(attachmentsFromDatabase[j].FileName).Name;
            // The candidate path is the Attachments folder, then the selected group's name, then
            // the bare file name.
            localPath = DefaultFolders.Instance.Attachments + "\\" + Pagination.SelectedGroup.Name + "\\" + fileName;
            var localExtension = new FileInfo(localPath).Extension;
            // The extension is part of this pattern, so only a dash and number directly before the
            // extension match.
            Regex dashedIndex = new Regex(@"\-\d+" + localExtension);
            Regex bracketedIndex = new Regex(@"\(\d+\)");
            var fixedFileName = fileName;
            foreach (Match item in bracketedIndex.Matches(fixedFileName))
            {
                fixedFileName = fixedFileName.Replace(item.Value, String.Empty);
            }

            foreach (Match item in dashedIndex.Matches(fixedFileName))
            {
                fixedFileName = fixedFileName.Replace(item.Value, String.Empty);
            }
            fixedPath = localPath.Replace(fileName, fixedFileName);
            var extension = new FileInfo(fixedPath).Extension;
            // The dashed pattern also removes the extension. For example, "photo-2.jpg" becomes
            // "photo", whose extension is empty, so ".jpg" is added back.
            if (localExtension != extension)
                fixedPath = fixedPath + localExtension;
        }

        /// <summary>
        /// Runs on its own thread. After PauseBwntDelay minutes it arms the next long pause in
        /// RandomPause, unless a newer run has started since.
        /// </summary>
        private void CustomTimer(int run)
        {
            // PauseBwntDelay is in minutes. For example, 30 gives 1800000 ms.
            Thread.Sleep(RecentData.TimeOptions.PauseBwntDelay * 60 * 1000);
            if (run == postingRun) isRandomDelayEnable = true;
        }

        private bool GetIsConfirmed(string message, string header)
        {
            // Only a Yes answer confirms. Closing the box counts as No.
            MessageBoxResult messageBoxResult = MessageBox.Show(message, header, MessageBoxButton.YesNo, MessageBoxImage.Question);
            return messageBoxResult == MessageBoxResult.Yes;
        }

        private void GetAuthorizationDialog()
        {
            // AuthDialog edits RecentData.LoginData. A true result means the login data may have
            // changed, so the cached login is dropped.
            bool? isChanged = (new AuthDialog(RecentData.LoginData)).ShowDialog();
            if (isChanged.HasValue && isChanged.Value)
            {
                isAuthorizationSuccessful = false;
            }
        }

        /// <summary>
        /// After confirmation it empties the groups, target URL, database path, login data and
        /// group-to-database map.
        /// </summary>
        private void ClearRecentData()
        {
            bool isConfirmed = GetIsConfirmed("This will clear all your groups data you have imported from SOLVIVIA into this program. Are you sure?", " Clear recent data");
            if (isConfirmed)
            {
                RecentData.Groups.Clear();
                RecentData.TargetGroupUrl = string.Empty;
                RecentData.DatabasePath = string.Empty;
                RecentData.LoginData = new LoginData();
                RecentData.GroupDatabase.Clear();
            }
        }

        /// <summary>
        /// Called by the trial checker through LimitStateHandler. It shows a message box and then
        /// the trial dialog on the UI thread.
        /// </summary>
        public void ShowLimitMessagesAndSetCapabilitiesVisibility(string message)
        {
            IsLoading=!TrialDataCheker.Instance.IsLicensed && TrialDataCheker.Instance.IsLimitsExceeded;
            MessageBox.Show(message, "Trial message", MessageBoxButton.OK, MessageBoxImage.Hand);
            Application.Current.Dispatcher.Invoke(() =>
            {
                return new TrialMessageDialog().ShowDialog();
            });
        }

        /// <summary>
        /// Callers must have assigned groupService first. The local time zone is stored into
        /// LoginData and sent with the email and password.
        /// </summary>
        private bool Authorization()
        {
            if (isAuthorizationSuccessful == false)
            {
                RecentData.LoginData.Timezone = TimeZoneConverter.Instance.GetLocalTimeZone(); 
                isAuthorizationSuccessful = groupService.Auth(RecentData.LoginData.Timezone, RecentData.LoginData.Email, RecentData.LoginData.Password);

                if (isAuthorizationSuccessful == false)
                {
                    // Failure sets Stopped, so the jobs that call this can return without
                    // resetting the state themselves.
                    RunState = RunApplicationState.Stopped;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// LoadApp runs on a background thread while the modal dialog is open. Its Notify event
        /// hands the loaded data to LoadAppFinished.
        /// </summary>
        private void LoadApplication()
        {
            LoadApplicationDialog loadApplicationDialog = new LoadApplicationDialog();
            loadApplicationDialog.Notify += LoadAppFinished;

            new Thread(new ThreadStart(loadApplicationDialog.LoadApp)).Start();

            loadApplicationDialog.ShowDialog();
        }

        private void ClearWindowStatus() => Logger.Instance.Clear();
        private void SetFolderSettings() => new SelectDefaultFoldersDialog().ShowDialog();

        /// <summary>
        /// Needs the Attachments folder and a selected group. It opens that group's database before
        /// the check dialog reads from it.
        /// </summary>
        private void CheckMissingAttachmentsFromFileSystem()
        {
            if (Validations.Instance.FolderIsNotExist(DefaultFolders.Instance.Attachments))
                return;

            if (Validations.Instance.SelectedDiscussionGroupIsNull(Pagination.SelectedGroup))
            {
                MessageBox.Show("Group has not yet been selected!", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            DatabaseManager.Instance.InitDatabase(RecentData.GroupDatabase[Pagination.SelectedGroup.Name]);
            new AttachmentCheckDialog(pagination).ShowDialog();
        }

        /// <summary>
        /// Uses the given encoding when it is not null. Otherwise the encoding is detected from the
        /// raw bytes of the message content.
        /// </summary>
        private Encoding GetEncoding(GroupMessage groupMessage, Encoding currentEncoding) =>
            currentEncoding ?? Helper.Instance.GetEncodingByBytes(DatabaseManager.Instance.dbService.GetBytesContentByMessage(groupMessage));

        private void GetUniqueCodeDialog()
        {
            // Show is not modal, so the main window stays usable while the code dialog is open.
            new UniqueCodeDialog().Show();
        }

        private void ResetStateMessages()
        {
            if (!Validations.Instance.SelectedDiscussionGroupIsNull(Pagination.SelectedGroup))
            {
                var resetMessageStateDialog = new ResetMessageStatusDialog();
                var resetMessageStateWindowResult = resetMessageStateDialog.ShowDialog();
                if (resetMessageStateWindowResult.HasValue && resetMessageStateWindowResult.Value)
                {
                    var resetMessageState = (ResetMessageStateViewModel)resetMessageStateDialog.DataContext;
                    var selectedState = resetMessageState.IsNotStarted ? TopicProccessState.NotStarted : TopicProccessState.Finished;
                    // The range is inclusive at both ends. For example, From 5 and To 8 reset
                    // messages numbered 5, 6, 7 and 8.
                    var filteredList = Pagination.SelectedGroup.Messages.Where(t => t.Number >= resetMessageState.FromMessageNumber).Where(t1 => t1.Number <= resetMessageState.ToMessageNumber).ToList();
                    filteredList.ForEach(t => t.State = selectedState);
                    // UploadCount is recounted from every Finished message in the group, not only
                    // those in the range.
                    Pagination.SelectedGroup.UploadCount = Pagination.SelectedGroup.Messages.Where(t => t.State == TopicProccessState.Finished).Count();
                }
            }
        }

        /// <summary>
        /// The start command and the wait loops in ProcessMessages and the delete job read this
        /// state.
        /// </summary>
        private void SetPauseState() => RunState = RunApplicationState.Paused;
        /// <summary>
        /// Loops notice the change at their next check. Sleeps already in progress are not cut
        /// short, so a Stop takes effect after the current delay.
        /// </summary>
        private void SetStopState() => RunState = RunApplicationState.Stopped;
    }
}
