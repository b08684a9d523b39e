using BrileBex.UI.ViewModels;
using System.ComponentModel;
using System.Windows;

namespace UI
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = new MainViewModel();
        }

        /// <summary>
        /// The account, target URL, delays and message states of a run are kept only by this save.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            ((MainViewModel)DataContext).RecentData?.Save();
        }
    }
}
