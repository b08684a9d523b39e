using BrileBex.Core.Entities;
using System.Windows;

namespace BrileBex.UI.Views.Dialogs
{
    public partial class InputTextDialog : Window
    {
        public InputTextDialog(DiscussionGroup selectedGroup, bool isFiles)
        {
        }
    }
}
