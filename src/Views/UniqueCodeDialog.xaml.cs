using BrileBex.Infrastructure.License;
using System.Windows;

namespace BrileBex.UI.Views
{
    public partial class UniqueCodeDialog : Window
    {
        public UniqueCodeDialog()
        {
            InitializeComponent();
            CodeBox.Text = new CustomCryptoLicense().GetLocalMachineCodeAsString();
        }

        private void OnCopyClick(object sender, RoutedEventArgs e) => Clipboard.SetText(CodeBox.Text);

        private void OnCloseClick(object sender, RoutedEventArgs e) => Close();
    }
}
