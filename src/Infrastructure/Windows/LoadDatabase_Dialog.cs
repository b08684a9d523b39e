using BrileBex.Core.Entities;
using BrileBex.Infrastructure.Data;
using BrileBex.Infrastructure.EventsArgs;
using BrileBex.Infrastructure.Servicies;
using System.Collections.Generic;
using System.Windows;

namespace BrileBex.Infrastructure.Windows
{
    public partial class LoadDatabase_Dialog : Window
    {
        public LoadDatabase_Dialog(List<DiscussionGroup> discussionGroups, SQLiteService dbService, RecentDataContext recentData)
        {
        }

        public event LoadDatabaseHandler Notify;

        public void Load()
        {
        }
    }
}
