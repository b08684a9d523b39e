using BrileBex.Core.Entities;
using System.Windows;

namespace BrileBex.UI.Views.Dialogs
{
    public partial class AuthDialog : Window
    {
        public AuthDialog(LoginData loginData)
        {
        }
    }
}
