using BrileBex.Infrastructure.EventsArgs;
using System.Windows;

namespace BrileBex.UI.Views.Dialogs
{
    public partial class LoadApplicationDialog : Window
    {
        public LoadApplicationDialog()
        {
        }

        public event LoadApplicationHandler Notify;

        public void LoadApp()
        {
        }
    }
}
