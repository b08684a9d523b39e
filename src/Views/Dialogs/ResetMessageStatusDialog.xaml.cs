using BrileBex.UI.ViewModels;
using System.Windows;

namespace BrileBex.UI.Views.Dialogs
{
    /// <summary>
    /// The two radio buttons share one group, so choosing one clears the other flag.
    /// </summary>
    public partial class ResetMessageStatusDialog : Window
    {
        public ResetMessageStatusDialog()
        {
            InitializeComponent();
            DataContext = new ResetMessageStateViewModel();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
