using System.Windows;

namespace BrileBex.UI.Views
{
    public partial class LicenseDialog : Window
    {
        public LicenseDialog()
        {
        }
    }
}
