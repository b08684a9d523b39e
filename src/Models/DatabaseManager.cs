/*
 * Lets the user pick an SQLite message database, checks that it opens, asks which discussion
 * groups to import, and merges them into the shared recent-data context. DatabaseManager is a
 * lazily created singleton: GetDatabaseSelectDialog checks the licence state, loops the file
 * dialog until a file loads or the user cancels, then InitDatabase rebuilds dbService and
 * LoadDatabase runs the group selection and load dialogs. RecentData and Pagination are assigned
 * from outside and must be set before a load, since the finishing step writes to both. Pagination
 * shows a group's messages twenty per page, and DefaultFolders keeps three folder paths in a text
 * file under the working directory.
 */
using BrileBex.Core.Entities;
using BrileBex.Infrastructure.EventsArgs;
using BrileBex.Infrastructure.Logs;
using BrileBex.Infrastructure.Servicies;
using BrileBex.Infrastructure.Utilities;
using BrileBex.UI.Views.Dialogs;
using BrileBex.UI.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using BrileBex.Infrastructure.Windows;
using BrileBex.Infrastructure.License;
using BrileBex.Infrastructure.Data;
using LogicNP.CryptoLicensing;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBox = System.Windows.MessageBox;
using Application = System.Windows.Application;

namespace BrileBex.UI.Models
{
    public class DatabaseManager
    {
        /// <summary>
        /// Read once at construction; it is written to info.log and compared with fixed values to
        /// decide who may still add groups once licensed.
        /// </summary>
        private readonly string localMachineCode;

        private string currentPathDatabase;

        /// <summary>
        /// Created on first access of Instance; the constructor is private, so Instance is the only
        /// way to obtain the object.
        /// </summary>
        private static DatabaseManager instance;

        /// <summary>
        /// Service for the database currently in use; either InitDatabase overload replaces it, and
        /// it is handed to the load dialog.
        /// </summary>
        public SQLiteService dbService { get; set; }

        public RecentDataContext RecentData { get; set; }

        public Pagination Pagination { get; set; }

        public static DatabaseManager Instance => instance ?? (instance = new DatabaseManager());


        private DatabaseManager()
        {
            localMachineCode = new CustomCryptoLicense().GetLocalMachineCodeAsString();
        }

        /// <summary>
        /// Being async void, callers cannot await it; control returns to the caller at the first
        /// await while the rest continues later.
        /// </summary>
        public async void GetDatabaseSelectDialog()
        {
            // Appends a dated line to info.log in the working directory on every call, before any
            // check runs.
            File.AppendAllText("info.log", $"[{DateTime.Now.ToString("dd-MMM-yyyy")}] Is licensed={TrialDataCheker.Instance.IsLicensed} LocalMachineCode={localMachineCode} {Environment.NewLine}");

            // The two tester codes are accepted only until a fixed cutoff, while the owner code
            // below has no expiry.
            bool isAllowFor1stTester = localMachineCode == "EEJGRUJGQkZGMDAwMDA2RjILMVpENkM3NkYyWU0=" && DateTime.Now < new DateTime(2019, 12, 14);
            bool isAllowFor2ndTester = localMachineCode == "EEJGRUJGQkZGMDAwMzA2RDQLVzFLUzVDUDEwNE4=" && DateTime.Now < new DateTime(2019, 12, 14);
            bool IsOwner = localMachineCode == "EEJGRUJGQkZGMDAwMjA2QTcNTkItMTIzNDU2Nzg5MA==";

            bool isNotSpecialUser = !(IsOwner || isAllowFor1stTester || isAllowFor2ndTester);

            // Unlicensed users always continue; once licensed, only the three listed machines may,
            // and everyone else gets a message and no dialog.
            if (TrialDataCheker.Instance.IsLicensed && isNotSpecialUser)
            {
                MessageBox.Show("You cannot add groups after purchasing a license!");
                return;
            }

            DialogResult resultDialog = DialogResult.OK;
            var resultOpen = false;

            System.Windows.Forms.OpenFileDialog db3FileDialog;
            // A fresh dialog is opened after each file that fails TryToLoad, which has already
            // shown its own error, so the loop ends only on a non-OK result or a file that loads.
            do
            {

                db3FileDialog = new System.Windows.Forms.OpenFileDialog();
                resultDialog = OpenFileDatabase(db3FileDialog);
                if (resultDialog == DialogResult.OK)
                {
                    resultOpen = await TryToLoad(db3FileDialog.FileName);
                }

            } while (resultDialog == DialogResult.OK && !resultOpen);

            // OK here means the last chosen file loaded, so its path becomes current and is stored
            // in RecentData before dbService is rebuilt for it.
            if (resultDialog == DialogResult.OK)
            {
                currentPathDatabase = db3FileDialog.FileName;
                RecentData.DatabasePath = currentPathDatabase;
                InitDatabase();
                await LoadDatabase();
            }
        }

        /// <summary>
        /// One filter entry covers all three extensions; RestoreDirectory puts the working
        /// directory back afterwards, which matters because info.log and DefaultFolders use paths
        /// relative to it.
        /// </summary>
        private DialogResult OpenFileDatabase(System.Windows.Forms.OpenFileDialog db3FileDialog)
        {
            db3FileDialog.Filter = "Database files|*.db3;*.pg4;*.mbox";
            db3FileDialog.FilterIndex = 0;
            db3FileDialog.RestoreDirectory = true;
            return db3FileDialog.ShowDialog();
        }

        /// <summary>
        /// Probes the file on a pool thread with a throwaway SQLiteService that reads the
        /// discussion groups; any exception from building the service or reading the groups is
        /// reported and yields false, while success yields true and the probe service is not kept.
        /// </summary>
        private async Task<bool> TryToLoad(string selectedPathDatabase)
        {
            return await Task.Run(async () => {
                try
                {
                    string connectionString = $"Data Source={selectedPathDatabase};Version=3;";
                    var testDbService = new SQLiteService(connectionString);

                    await testDbService.GetDiscussionGroups();

                    return true;
                }
                catch
                {
                    MessageBox.Show("This database file is not a PG Offline messages database.");
                    return false;
                }
            });
        }

        /// <summary>
        /// Group selection comes first; a null result stops loading with a log line. Otherwise the
        /// load dialog receives the chosen groups, dbService and RecentData, and
        /// LoadDatabaseFinished is subscribed to Notify before Load and ShowDialog are called, so
        /// it is in place however early Notify is raised.
        /// </summary>
        private async Task LoadDatabase()
        {
            Logger.Instance.WriteLine($"Database {new FileInfo(currentPathDatabase).Name} start loading...");
            var discussionGroups = await GetSelectDiscussionGroupsDialog();

            if (discussionGroups == null)
            {
                Logger.Instance.WriteLine($"Database {new FileInfo(currentPathDatabase).Name} loading was stopped because the group was not selected!");
                return;
            }

            LoadDatabase_Dialog loadDatabaseDialog = new LoadDatabase_Dialog(discussionGroups, dbService, RecentData);
            loadDatabaseDialog.Notify += LoadDatabaseFinished;
            loadDatabaseDialog.Load();
            loadDatabaseDialog.ShowDialog();
        }

        /// <summary>
        /// Each loaded group is appended to RecentData.Groups and its name is mapped to
        /// currentPathDatabase in GroupDatabase, whose keys the selection dialog later receives.
        /// </summary>
        private void LoadDatabaseFinished(List<DiscussionGroup> discussionGroups)
        {
            discussionGroups.ForEach(t => RecentData.Groups.Add(t));
            discussionGroups.ForEach(t => RecentData.GroupDatabase.Add(t.Name, currentPathDatabase));

            // Selecting the last group goes through the Pagination setter, which resets to page 1
            // and fills its first twenty messages; an empty list leaves the selection as it was.
            if (discussionGroups.Count > 0)
            {
                Pagination.SelectedGroup = discussionGroups.LastOrDefault();
            }

            Logger.Instance.WriteLine($"Database {new FileInfo(currentPathDatabase).Name} is loaded!");

            // RecentData.Save runs on its own foreground thread, so the UI thread is not held up
            // and the process does not exit until the save completes.
            var thread = new Thread(RecentData.Save)
            {
                IsBackground = false
            };
            thread.Start();
        }
        /// <summary>
        /// Builds the service from currentPathDatabase; the overload below takes a path directly
        /// and leaves currentPathDatabase untouched.
        /// </summary>
        public void InitDatabase()
        {
            string connectionString = $"Data Source={currentPathDatabase};Version=3;";
            dbService = new SQLiteService(connectionString);
        }
        public void InitDatabase(string pathDb)
        {
            string connectionString = $"Data Source={pathDb};Version=3;";
            dbService = new SQLiteService(connectionString);
        }

        /// <summary>
        /// Groups are read first, then the dialog is shown through Dispatcher.Invoke so it runs on
        /// the UI thread wherever the await resumed; Invoke blocks until the dialog closes, so
        /// selectedGroups is final before the return. The result stays null unless the dialog
        /// returns true and has a DataContext, which is read as the collection of chosen groups.
        /// </summary>
        private async Task<List<DiscussionGroup>> GetSelectDiscussionGroupsDialog()
        {
            List<DiscussionGroup> selectedGroups = null;

            var listGroups = await dbService.GetDiscussionGroups();

            Application.Current.Dispatcher.Invoke(() =>
            {
                // Besides the groups read from the file, the dialog receives the names already
                // recorded in GroupDatabase.
                SelectGroupDbDialog selectGroupDialog = new SelectGroupDbDialog(listGroups, RecentData.GroupDatabase.Select(t => t.Key).ToList());

                var result = selectGroupDialog.ShowDialog();

                if (result == true)
                {
                    if (selectGroupDialog.DataContext != null)
                    {
                        selectedGroups = ((ObservableCollection<DiscussionGroup>)selectGroupDialog.DataContext).ToList();
                    }
                }
            });


            return selectedGroups;
        }

    }

    /// <summary>
    /// Singleton holding three folder paths bound to the view, plus a snapshot for undoing edits:
    /// SetRecent copies the current values aside and ReturnRecent writes them back through the
    /// setters so the bindings refresh. Calling ReturnRecent before any SetRecent sets all three
    /// paths to null.
    /// </summary>
    public class DefaultFolders : BaseViewModel
    {
        private static DefaultFolders instance;

        private string attachments;

        private string files;

        private string photos;

        private string recentAttachments;

        private string recentFiles;

        private string recentPhotos;

        public static DefaultFolders Instance => instance ?? (instance = new DefaultFolders());

        public string Attachments
        {
            get => attachments;
            set
            {
                attachments = value;
                OnPropertyChanged("Attachments");
            }
        }

        public string Files
        {
            get => files;
            set
            {
                files = value;
                OnPropertyChanged("Files");
            }
        }

        public string Photos
        {
            get => photos;
            set
            {
                photos = value;
                OnPropertyChanged("Photos");
            }
        }

        public void ReturnRecent()
        {
            Attachments = recentAttachments;
            Files = recentFiles;
            Photos = recentPhotos;
        }

        public void SetRecent()
        {
            recentAttachments = Attachments;
            recentFiles = Files;
            recentPhotos = Photos;
        }

        public void Save()
        {
            // The order Attachments, Files, Photos, one per line, is the order the constructor
            // reads back by index.
            string[] strings = new string[3] { Attachments, Files, Photos };
            // The path depends on the current directory. On a first run the Data folder does not
            // exist yet.
            Directory.CreateDirectory(Environment.CurrentDirectory + "\\Data");
            File.WriteAllLines(Environment.CurrentDirectory + "\\Data\\defaultFolders.txt", strings);
        }

        /// <summary>
        /// A missing file or one with fewer than three lines falls back to three folders under the
        /// local application data folder; lines past the third are ignored.
        /// </summary>
        private DefaultFolders()
        {
            string foldersPath = Environment.CurrentDirectory + "\\Data\\defaultFolders.txt";
            string[] strings = File.Exists(foldersPath) ? File.ReadAllLines(foldersPath) : new string[0];

            if (strings.Length < 3)
            {
                Attachments = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\PG Offline 4\\Attachments";
                Files = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\PG Offline 4\\Files";
                Photos = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\PG Offline 4\\Photos";
            }
            else
            {
                Attachments = strings[0];
                Files = strings[1];
                Photos = strings[2];
            }
        }
    }
    /// <summary>
    /// Pages the selected group's messages into Messages twenty at a time; PageNumber is 1-based
    /// and TotalPages is recomputed only when SelectedGroup is assigned.
    /// </summary>
    public class Pagination : INotifyPropertyChanged
    {
        private int pageNumber = 0;

        /// <summary>
        /// Page number typed by the user, exposed as GoNumber and used only by GoPage.
        /// </summary>
        private int goPage = 0;

        private int totalPages = 0;

        private RelayCommand previousCommand;

        private RelayCommand nextCommand;

        private RelayCommand goPageCommand;

        private RelayCommand firstPageCommand;

        private RelayCommand lastPageCommand;

        private RecentDataContext recentData;

        private DiscussionGroup selectedGroup;
        public int PageNumber
        {
            get => pageNumber;
            set
            {
                pageNumber = value;
                OnPropertyChanged();
            }
        }

        public int GoNumber
        {
            get => goPage;
            set
            {
                goPage = value;
                OnPropertyChanged();
            }
        }

        public int TotalPages
        {
            get => totalPages;
            set
            {
                totalPages = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<GroupMessage> Messages { get; set; } = new ObservableCollection<GroupMessage>();

        public RecentDataContext RecentData
        {
            get => recentData;
            set
            {
                recentData = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each command is created on first access and ignores its parameter; none is given a
        /// canExecute, so all stay enabled and the page methods do their own checks.
        /// </summary>
        public RelayCommand PreviousCommand => previousCommand ?? (previousCommand = new RelayCommand(obj => PreviousPage()));

        public RelayCommand NextCommand => nextCommand ?? (nextCommand = new RelayCommand(obj => NextPage()));

        public RelayCommand GoPageCommand => goPageCommand ?? (goPageCommand = new RelayCommand(obj => GoPage()));

        public RelayCommand FirstPageCommand => firstPageCommand ?? (firstPageCommand = new RelayCommand(obj => FirstPage()));

        public RelayCommand LastPageCommand => lastPageCommand ?? (lastPageCommand = new RelayCommand(obj => LastPage()));

        /// <summary>
        /// Pages are recomputed before the notification is raised, so listeners already see page 1
        /// filled.
        /// </summary>
        public DiscussionGroup SelectedGroup
        {
            get => selectedGroup;
            set
            {
                selectedGroup = value;
                SelectedGroupChanged();
                OnPropertyChanged("SelectedGroup");
            }
        }

        /// <summary>
        /// Resets to page 1, loading items 0–19. An empty group still gets TotalPages 1, because (0
        /// - 1) / 20 is 0 under C# integer division.
        /// </summary>
        private void SelectedGroupChanged()
        {
            Messages.Clear();
            PageNumber = 1;
            SelectedGroup.Messages.Skip(20 * (PageNumber - 1)).Take(20).ToList().ForEach(item => Messages.Add(item));
            // Example: 45 messages gives 44 / 20 + 1 = 3 pages, with 5 messages on the third; 40 give 2.
            TotalPages = (SelectedGroup.Messages.Count - 1) / 20 + 1;
        }

        /// <summary>
        /// Each page move clears Messages and refills it with Skip(20 × (page − 1)).Take(20); page
        /// 3, for example, shows items 40–59.
        /// </summary>
        private void PreviousPage()
        {
            if (SelectedGroup != null)
            {
                if (PageNumber > 1)
                {
                    Messages.Clear();
                    PageNumber--;
                    SelectedGroup.Messages.Skip(20 * (PageNumber - 1)).Take(20).ToList().ForEach(item => Messages.Add(item));
                }
            }
        }

        /// <summary>
        /// PageNumber is incremented before the slice is taken, so the slice belongs to the new
        /// page; the last page is the limit.
        /// </summary>
        private void NextPage()
        {
            if (SelectedGroup != null)
            {
                if (PageNumber < TotalPages)
                {
                    Messages.Clear();
                    PageNumber++;
                    SelectedGroup.Messages.Skip(20 * (PageNumber - 1)).Take(20).ToList().ForEach(item => Messages.Add(item));
                }
            }
        }

        private void FirstPage()
        {
            if (SelectedGroup != null)
            {
                Messages.Clear();
                PageNumber = 1;
                SelectedGroup.Messages.Skip(20 * (PageNumber - 1)).Take(20).ToList().ForEach(item => Messages.Add(item));
            }
        }

        private void LastPage()
        {
            if (SelectedGroup != null)
            {
                Messages.Clear();
                // With 45 messages TotalPages is 3, so this shows items 40–44.
                PageNumber = TotalPages;
                SelectedGroup.Messages.Skip(20 * (PageNumber - 1)).Take(20).ToList().ForEach(item => Messages.Add(item));
            }
        }

        /// <summary>
        /// Here the slice is taken from GoNumber and PageNumber is set afterwards; a value outside
        /// the range leaves the page as it was.
        /// </summary>
        private void GoPage()
        {
            if (SelectedGroup != null)
            {
                // Accepts any page from 1 to TotalPages.
                if (GoNumber >= 1 && GoNumber <= TotalPages)
                {
                    Messages.Clear();
                    SelectedGroup.Messages.Skip(20 * (GoNumber - 1)).Take(20).ToList().ForEach(item => Messages.Add(item));
                    PageNumber = GoNumber;
                }
            }
        }

        /// <summary>
        /// Moves forward to the page holding 0-based message index i: i = 45 gives pageIndex 2,
        /// page 3. Nothing changes if the current page is already that page or a later one, or if
        /// the index lies past the last page. The work runs synchronously on the UI thread through
        /// Dispatcher.Invoke, and any exception it raises, for example with no group selected, is
        /// swallowed.
        /// </summary>
        public void SwapPageByMessageIndex(int i)
        {
            try
            {
                int pageIndex = i / 20;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (pageIndex < TotalPages)
                    {
                        if (PageNumber < pageIndex + 1)
                        {
                            Messages.Clear();
                            SelectedGroup.Messages.Skip(20 * pageIndex).Take(20).ToList().ForEach(item => Messages.Add(item));
                            PageNumber = pageIndex + 1;
                        }
                    }
                });

            }
            catch
            {
                //ignored
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters call it with no
        /// argument.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }

    /// <summary>
    /// Minimal ICommand wrapping an action and an optional predicate.
    /// </summary>
    public class RelayCommand : ICommand
    {
        Action<object> execute;

        Func<object, bool> canExecute;

        /// <summary>
        /// The event forwards to CommandManager.RequerySuggested, so WPF re-queries CanExecute on
        /// its own input events and the command never raises the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate the command can always execute.
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }

}
