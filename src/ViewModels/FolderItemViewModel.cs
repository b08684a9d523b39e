namespace BrileBex.UI.ViewModels
{
    public class FolderItemViewModel : BaseViewModel
    {
        private bool isSelected;

        public string Name { get; set; }

        public string Path { get; set; }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
    }
}
