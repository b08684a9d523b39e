/*
 * Fills a bindable list with one unselected entry per immediate subfolder of a configured root,
 * keeping each folder's name and full path.
 */
using BrileBex.UI.Models;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace BrileBex.UI.ViewModels
{
    public class SelectFilesDialogViewModel : BaseViewModel
    {
        public ObservableCollection<FolderItemViewModel> FolderItems { get; set; } = new ObservableCollection<FolderItemViewModel>();

        public SelectFilesDialogViewModel(bool isFiles)
        {
            // True lists the Files root and false lists the Photos root; files and nested
            // subfolders are not included.
            if (isFiles)
            {
                (new DirectoryInfo(DefaultFolders.Instance.Files).GetDirectories()).ToList().ForEach(
                    t => FolderItems.Add(new FolderItemViewModel() { Name = t.Name, Path = t.FullName, IsSelected = false}));
            }
            else
            {
                (new DirectoryInfo(DefaultFolders.Instance.Photos).GetDirectories()).ToList().ForEach(
                    t => FolderItems.Add(new FolderItemViewModel() { Name = t.Name, Path = t.FullName, IsSelected = false }));
            }
        }
    }
}
