using BrileBex.Infrastructure.License;
using System;
using System.IO;
using System.Windows;

namespace BrileBex.UI.Views
{
    public partial class LicenseDialog : Window
    {
        public LicenseDialog()
        {
            InitializeComponent();
        }

        private void OnCheckClick(object sender, RoutedEventArgs e)
        {
            var license = new CustomCryptoLicense();
            Directory.CreateDirectory(Environment.CurrentDirectory + "\\Data");
            File.WriteAllText(license.LicenseFilePath, CodeBox.Text.Trim());
            ResultText.Text = license.IsValid() ? "The licence code was accepted." : "The licence code was refused.";
        }
    }
}
