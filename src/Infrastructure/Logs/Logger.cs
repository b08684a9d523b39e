using BrileBex.UI.ViewModels;
using System;

namespace BrileBex.Infrastructure.Logs
{
    /// <summary>
    /// The status text that MainWindow shows. Lines are written from worker threads too.
    /// </summary>
    public class Logger : BaseViewModel
    {
        private static Logger instance;

        private readonly object sync = new object();

        private string text = string.Empty;

        public static Logger Instance => instance ?? (instance = new Logger());

        public string Text
        {
            get => text;
            private set
            {
                text = value;
                OnPropertyChanged("Text");
            }
        }

        public void WriteLine(string line)
        {
            lock (sync)
            {
                Text += $"[{DateTime.Now:HH:mm:ss}] {line}{Environment.NewLine}";
            }
        }

        public void Clear()
        {
            lock (sync)
            {
                Text = string.Empty;
            }
        }
    }
}
