/*
 * A lazily created singleton of checks that the UI runs before it starts work. Most checks return
 * true when the problem is present, so a caller goes on only on false, and several of them show a
 * warning box before returning. InternetConnection instead returns true on success, and
 * GroupServiceIsNullOrChanged returns the service the caller should use.
 */
using BrileBex.Core.Entities;
using BrileBex.Core.Enums;
using BrileBex.Infrastructure.Data;
using BrileBex.Infrastructure.Servicies;
using System.IO;
using System.Net;
using System.Windows;

namespace BrileBex.UI.Utilities
{
    public class Validations
    {
        private static Validations instance;
        public static Validations Instance
        {
            get
            {
                // The instance is built on the first read of Instance, and the same object is
                // returned after that.
                return instance ?? (instance = new Validations());
            }
        }
        private Validations() { }

        /// <summary>
        /// True only if a stream to the fixed address opens. Any exception, from no network to an
        /// HTTP error, gives false, and the stream is closed without being read.
        /// </summary>
        public bool InternetConnection()
        {
            try
            {
                using (var client = new WebClient())
                using (var stream = client.OpenRead("http://www.google.com"))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        public bool RunStateIsNotStopped(RunApplicationState RunState)
        {
            return RunState != RunApplicationState.Stop;
        }

        public bool TargetGroupUrlIsNullOrEmpty(string targetGroupUrl)
        {
            // Returns true when the URL is missing, after warning the user, so callers stop on
            // true.
            if (string.IsNullOrEmpty(targetGroupUrl)) MessageBox.Show("Group URL has not yet been entered!", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            return string.IsNullOrEmpty(targetGroupUrl);
        }
        public bool CurrentPathDatabaseIsNullOrEmpty(string currentPathDatabase)
        {
            if (string.IsNullOrEmpty(currentPathDatabase)) MessageBox.Show("Path to database file is not selected!", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            return string.IsNullOrEmpty(currentPathDatabase);
        }
        public bool CurrentPathDatabaseIsNotExist(string currentPathDatabase)
        {
            // File.Exists also returns false for a null or empty path, so such a path gets the
            // warning here and returns true.
            if (!File.Exists(currentPathDatabase)) MessageBox.Show("The database path \"" + currentPathDatabase
                + "\" does not exist, please check the availability of this file!", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            return !File.Exists(currentPathDatabase);
        }
        public bool LoginDataIsNotEntered(string email, string password)
        {
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password)) MessageBox.Show("Please enter your login details (Account option)!", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            return string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password);
        }
        public bool SelectedDiscussionGroupIsNull(DiscussionGroup discussionGroup)
        {
            return discussionGroup == null;
        }

        public GroupIOService GroupServiceIsNullOrChanged(GroupIOService groupService, RecentDataContext recentData)
        {
            // A null service makes ?. give null, which differs from any URL that is set, so a new
            // service is built. A matching URL keeps the existing service. When both the service
            // and the URL are null, null is returned.
            if (groupService?.GroupUrl != recentData.TargetGroupUrl)
                return new GroupIOService(recentData.TargetGroupUrl, recentData.TimeOptions.RequestDelay);
            return groupService;
        }
        public bool FolderIsNotExist(string path)
        {
            if (!Directory.Exists(path)) MessageBox.Show("Folder " + path + " does not exis");
            return !Directory.Exists(path);
        }
    }
}
