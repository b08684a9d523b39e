using BrileBex.UI.Models;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace BrileBex.UI.Views.Dialogs
{
    /// <summary>
    /// Lists the selected group's attachments whose file is missing from the group's folder under
    /// DefaultFolders' Attachments. DatabaseManager.Instance.dbService must be open on the group's
    /// database.
    /// </summary>
    public partial class AttachmentCheckDialog : Window
    {
        public AttachmentCheckDialog(Pagination pagination)
        {
            InitializeComponent();

            string groupFolder = DefaultFolders.Instance.Attachments + "\\" + pagination.SelectedGroup.Name + "\\";
            var missing = new List<string>();
            foreach (var message in pagination.SelectedGroup.Messages)
            {
                foreach (var attachment in DatabaseManager.Instance.dbService.GetAttachmentsByMessage(message.Id))
                {
                    string fileName = new FileInfo(attachment.FileName).Name;
                    if (!File.Exists(groupFolder + fileName))
                        missing.Add($"#{message.Number}: {fileName}");
                }
            }

            SummaryText.Text = $"{missing.Count} missing attachment(s) in {groupFolder}";
            MissingList.ItemsSource = missing;
        }
    }
}
