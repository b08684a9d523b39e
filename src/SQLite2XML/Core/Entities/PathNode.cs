using BrileBex.UI.ViewModels;
using System.Collections.ObjectModel;

namespace SQLite2XML.Core.Entities
{
    public class PathNode : BaseViewModel
    {
        private bool isUpload;

        public string Name { get; set; }

        public string Path { get; set; }

        public bool IsFolder { get; set; }

        public ObservableCollection<PathNode> PathNodes { get; set; } = new ObservableCollection<PathNode>();

        public bool IsUpload
        {
            get => isUpload;
            set
            {
                isUpload = value;
                OnPropertyChanged("IsUpload");
                foreach (var node in PathNodes) node.IsUpload = value;
            }
        }
    }
}
