using BrileBex.Infrastructure.Servicies;
using BrileBex.UI.ViewModels;
using System.Windows;

namespace BrileBex.UI.Views.Dialogs
{
    public partial class UploadPhotosDialog : Window
    {
        public UploadPhotosDialog(string groupName, GroupIOService groupService)
        {
            InitializeComponent();
            DataContext = new UploadPhotosViewModel(groupName, groupService);
        }
    }
}
