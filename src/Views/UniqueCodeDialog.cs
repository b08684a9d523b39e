using System.Windows;

namespace BrileBex.UI.Views
{
    public partial class UniqueCodeDialog : Window
    {
        public UniqueCodeDialog()
        {
        }
    }
}
