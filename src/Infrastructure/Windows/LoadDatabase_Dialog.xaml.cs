using BrileBex.Core.Entities;
using BrileBex.Infrastructure.Data;
using BrileBex.Infrastructure.EventsArgs;
using BrileBex.Infrastructure.Servicies;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace BrileBex.Infrastructure.Windows
{
    public partial class LoadDatabase_Dialog : Window
    {
        private readonly List<DiscussionGroup> discussionGroups;

        private readonly SQLiteService dbService;

        public LoadDatabase_Dialog(List<DiscussionGroup> discussionGroups, SQLiteService dbService, RecentDataContext recentData)
        {
            InitializeComponent();
            this.discussionGroups = discussionGroups;
            this.dbService = dbService;
            Progress.Maximum = discussionGroups.Count;
        }

        public event LoadDatabaseHandler Notify;

        /// <summary>
        /// Reads each group's messages on a worker thread while the window shows progress, then
        /// raises Notify on the UI thread and closes.
        /// </summary>
        public void Load()
        {
            Task.Run(() =>
            {
                foreach (var group in discussionGroups)
                {
                    Dispatcher.Invoke(() => StatusText.Text = $"Loading {group.Name}...");
                    group.Messages = dbService.GetMessagesByGroup(group);
                    Dispatcher.Invoke(() => Progress.Value++);
                }

                Dispatcher.Invoke(() =>
                {
                    Notify?.Invoke(discussionGroups);
                    Close();
                });
            });
        }
    }
}
