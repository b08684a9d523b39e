using BrileBex.Core.Entities;
using BrileBex.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace BrileBex.UI.Views.Dialogs
{
    public partial class InputTextDialog : Window
    {
        public InputTextDialog(DiscussionGroup selectedGroup, bool isFiles)
        {
            InitializeComponent();
            DataContext = new SelectFilesDialogViewModel(isFiles);
            GroupNameBox.Text = selectedGroup?.Name ?? string.Empty;
        }

        private void OnFolderSelected(object sender, SelectionChangedEventArgs e)
        {
            if (((ListBox)sender).SelectedItem is FolderItemViewModel folder)
                GroupNameBox.Text = folder.Name;
        }

        /// <summary>
        /// The caller reads the chosen group name from DataContext.
        /// </summary>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            DataContext = GroupNameBox.Text;
            DialogResult = true;
        }
    }
}
