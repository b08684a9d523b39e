using BrileBex.UI.Models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BrileBex.UI.Views.Dialogs
{
    /// <summary>
    /// Edits DefaultFolders.Instance. OK saves it; Cancel or closing the window restores the
    /// folders it had when the window opened.
    /// </summary>
    public partial class SelectDefaultFoldersDialog : Window
    {
        public SelectDefaultFoldersDialog()
        {
            InitializeComponent();
            DefaultFolders.Instance.SetRecent();
            DataContext = DefaultFolders.Instance;
        }

        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            var textBox = (TextBox)((Button)sender).Tag;
            using (var folderDialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = textBox.Text })
            {
                if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    textBox.Text = folderDialog.SelectedPath;
            }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            DefaultFolders.Instance.Save();
            DialogResult = true;
        }

        protected override void OnClosed(EventArgs e)
        {
            if (DialogResult != true)
                DefaultFolders.Instance.ReturnRecent();
            base.OnClosed(e);
        }
    }
}
