using BrileBex.Infrastructure.Servicies;
using System.Windows;

namespace BrileBex.UI.Views.Dialogs
{
    public partial class SelectFilesDialog : Window
    {
        public SelectFilesDialog(string groupName, GroupIOService groupService)
        {
        }
    }
}
