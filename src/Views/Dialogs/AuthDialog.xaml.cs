using BrileBex.Core.Entities;
using System.Windows;

namespace BrileBex.UI.Views.Dialogs
{
    /// <summary>
    /// Edits the account's email and password. ShowDialog gives true only when either changed.
    /// </summary>
    public partial class AuthDialog : Window
    {
        private readonly LoginData loginData;

        public AuthDialog(LoginData loginData)
        {
            InitializeComponent();
            this.loginData = loginData;
            EmailText.Text = loginData.Email ?? string.Empty;
            PasswordText.Password = loginData.Password ?? string.Empty;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            bool isChanged = EmailText.Text != (loginData.Email ?? string.Empty) || PasswordText.Password != (loginData.Password ?? string.Empty);
            loginData.Email = EmailText.Text;
            loginData.Password = PasswordText.Password;
            DialogResult = isChanged;
        }
    }
}
