using BrileBex.Infrastructure.Data;
using BrileBex.Infrastructure.EventsArgs;
using BrileBex.Infrastructure.License;
using System.Windows;

namespace BrileBex.UI.Views.Dialogs
{
    public partial class LoadApplicationDialog : Window
    {
        public LoadApplicationDialog()
        {
            InitializeComponent();
        }

        public event LoadApplicationHandler Notify;

        /// <summary>
        /// Runs on a worker thread while the window shows. Notify is raised on the UI thread, then
        /// the window closes.
        /// </summary>
        public void LoadApp()
        {
            RecentDataContext recentData = RecentDataContext.Load();
            TrialDataCheker.Instance.Load();

            Dispatcher.Invoke(() =>
            {
                Notify?.Invoke(recentData);
                Close();
            });
        }
    }
}
