using System.Windows;

namespace BrileBex.UI.Views.Dialogs
{
    public partial class SelectDefaultFoldersDialog : Window
    {
        public SelectDefaultFoldersDialog()
        {
        }
    }
}
