using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrileBex.Core.Entities;

namespace BrileBex.UI.Views.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для SelectGroupDbDialog.xaml
    /// </summary>
    public partial class SelectGroupDbDialog : Window
    {
        public ObservableCollection<DiscussionGroup> LocalDiscussionGroups { get; set; } = new ObservableCollection<DiscussionGroup>();
        public ObservableCollection<DiscussionGroup> DbDiscussionGroups { get; set; } = new ObservableCollection<DiscussionGroup>();

        public SelectGroupDbDialog(List<DiscussionGroup> dbDiscussionGroups, List<string> localDiscussionGroups)
        {
            InitializeComponent();

            foreach (var group in dbDiscussionGroups)
            {
                if (localDiscussionGroups.FirstOrDefault(t1 => t1 == group.Name) == null)
                {
                    this.DbDiscussionGroups.Add(group);
                }
            }

            this.DataContext = this;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (DiscussionGroup group in e.RemovedItems)
            {
                LocalDiscussionGroups.Remove(group);
            }

            foreach (DiscussionGroup group in e.AddedItems)
            {
                LocalDiscussionGroups.Add(group);
            }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            var localDiscussionGroups = new ObservableCollection<DiscussionGroup>();
            this.LocalDiscussionGroups.ToList().ForEach(t => localDiscussionGroups.Add(t));
            this.DataContext = localDiscussionGroups;

            this.DialogResult = true;
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
