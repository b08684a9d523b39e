using BrileBex.Infrastructure.Data;
using System.Windows;

namespace BrileBex.UI.Views.Dialogs
{
    public partial class SelectUploadDelaysDialog : Window
    {
        public SelectUploadDelaysDialog(TimeOptions timeOptions)
        {
        }
    }
}
