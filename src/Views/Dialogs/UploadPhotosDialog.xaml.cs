using BrileBex.Infrastructure.Servicies;
using System.Windows;

namespace BrileBex.UI.Views.Dialogs
{
    public partial class UploadPhotosDialog : Window
    {
        public UploadPhotosDialog(string groupName, GroupIOService groupService)
        {
        }
    }
}
