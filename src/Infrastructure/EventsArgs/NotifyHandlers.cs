using BrileBex.Core.Entities;
using BrileBex.Infrastructure.Data;
using System.Collections.Generic;

namespace BrileBex.Infrastructure.EventsArgs
{
    public delegate void LoadDatabaseHandler(List<DiscussionGroup> discussionGroups);

    public delegate void LoadApplicationHandler(RecentDataContext recentData);
}
