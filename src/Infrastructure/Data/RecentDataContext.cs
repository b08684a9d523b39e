using BrileBex.Core.Entities;
using BrileBex.UI.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace BrileBex.Infrastructure.Data
{
    /// <summary>
    /// What was imported and set before: kept in Data\ under the current directory.
    /// </summary>
    public class RecentDataContext : BaseViewModel
    {
        private static string DataFolder => Environment.CurrentDirectory + "\\Data";

        private static string DataPath => DataFolder + "\\recentData.json";

        private string databasePath;

        private string targetGroupUrl;

        private LoginData loginData = new LoginData();

        private TimeOptions timeOptions = new TimeOptions();

        private bool isEnanledAttachments;

        public ObservableCollection<DiscussionGroup> Groups { get; set; } = new ObservableCollection<DiscussionGroup>();

        public Dictionary<string, string> GroupDatabase { get; set; } = new Dictionary<string, string>();

        public string DatabasePath
        {
            get => databasePath;
            set
            {
                databasePath = value;
                OnPropertyChanged("DatabasePath");
            }
        }

        public string TargetGroupUrl
        {
            get => targetGroupUrl;
            set
            {
                targetGroupUrl = value;
                OnPropertyChanged("TargetGroupUrl");
            }
        }

        public LoginData LoginData
        {
            get => loginData;
            set
            {
                loginData = value;
                OnPropertyChanged("LoginData");
            }
        }

        public TimeOptions TimeOptions
        {
            get => timeOptions;
            set
            {
                timeOptions = value;
                OnPropertyChanged("TimeOptions");
            }
        }

        public bool IsEnanledAttachments
        {
            get => isEnanledAttachments;
            set
            {
                isEnanledAttachments = value;
                OnPropertyChanged("IsEnanledAttachments");
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(DataPath, JsonConvert.SerializeObject(this));
        }

        /// <summary>
        /// Returns what Save wrote, or a new context when there is no file yet.
        /// </summary>
        public static RecentDataContext Load()
        {
            return File.Exists(DataPath) ? JsonConvert.DeserializeObject<RecentDataContext>(File.ReadAllText(DataPath)) : new RecentDataContext();
        }
    }
}
