using BrileBex.Infrastructure.Data;
using Newtonsoft.Json;
using System.Windows;

namespace BrileBex.UI.Views.Dialogs
{
    /// <summary>
    /// Edits a copy of the time options; OK writes it back and gives true.
    /// </summary>
    public partial class SelectUploadDelaysDialog : Window
    {
        private readonly TimeOptions timeOptions;

        public SelectUploadDelaysDialog(TimeOptions timeOptions)
        {
            InitializeComponent();
            this.timeOptions = timeOptions;
            DataContext = JsonConvert.DeserializeObject<TimeOptions>(JsonConvert.SerializeObject(timeOptions));
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Enter leaves the focused box unsaved until it loses focus.
            ((UIElement)sender).Focus();
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(DataContext), timeOptions);
            DialogResult = true;
        }
    }
}
