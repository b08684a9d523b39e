using System.Windows;

namespace BrileBex.UI.Views
{
    public partial class TrialMessageDialog : Window
    {
        public TrialMessageDialog()
        {
            InitializeComponent();
        }
    }
}
