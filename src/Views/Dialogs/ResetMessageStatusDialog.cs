using System.Windows;

namespace BrileBex.UI.Views.Dialogs
{
    public partial class ResetMessageStatusDialog : Window
    {
        public ResetMessageStatusDialog()
        {
        }
    }
}
