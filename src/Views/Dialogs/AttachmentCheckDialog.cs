using BrileBex.UI.Models;
using System.Windows;

namespace BrileBex.UI.Views.Dialogs
{
    public partial class AttachmentCheckDialog : Window
    {
        public AttachmentCheckDialog(Pagination pagination)
        {
        }
    }
}
