using BrileBex.Infrastructure.Servicies;
using BrileBex.UI.ViewModels;
using System.Windows;

namespace BrileBex.UI.Views.Dialogs
{
    public partial class SelectFilesDialog : Window
    {
        public SelectFilesDialog(string groupName, GroupIOService groupService)
        {
            InitializeComponent();
            DataContext = new SelectFilesViewModel(groupName, groupService);
        }
    }
}
