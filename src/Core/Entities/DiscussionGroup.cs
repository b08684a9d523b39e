using BrileBex.UI.ViewModels;
using System.Collections.Generic;

namespace BrileBex.Core.Entities
{
    public class DiscussionGroup : BaseViewModel
    {
        private int uploadCount;

        public int Id { get; set; }

        public string Name { get; set; }

        public List<GroupMessage> Messages { get; set; } = new List<GroupMessage>();

        public int UploadCount
        {
            get => uploadCount;
            set
            {
                uploadCount = value;
                OnPropertyChanged("UploadCount");
            }
        }
    }
}
