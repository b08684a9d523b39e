using BrileBex.Core.Entities;
using BrileBex.UI.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BrileBex.Infrastructure.Data
{
    /// <summary>
    /// What was imported and set before: kept in Data\ under the current directory.
    /// </summary>
    public class RecentDataContext : BaseViewModel
    {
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
            throw new NotImplementedException();
        }

        public static RecentDataContext Load()
        {
            throw new NotImplementedException();
        }
    }
}
