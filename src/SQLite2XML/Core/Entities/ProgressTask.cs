using BrileBex.UI.ViewModels;

namespace SQLite2XML.Core.Entities
{
    public class ProgressTask : BaseViewModel
    {
        private int value;

        private int maximum;

        public int Value
        {
            get => value;
            set
            {
                this.value = value;
                OnPropertyChanged("Value");
            }
        }

        public int Maximum
        {
            get => maximum;
            set
            {
                maximum = value;
                OnPropertyChanged("Maximum");
            }
        }
    }
}
