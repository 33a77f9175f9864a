/*
 * Gives shared Xamarin.Forms code folder picking and security-scoped folder access through the
 * dependency service, registered by the assembly attribute below. Folder picking is asynchronous:
 * the panel callback stores the pick in open_folder_path_value, and callers poll open_folder_path
 * until it returns non-null. Bookmarking keeps one folder accessible at a time, and its URL and
 * bookmark can be written to disk and restored later. The shared app group folder is also returned
 * as a plain path.
 */
using System;
using System.IO;
using AppKit;
using CoreGraphics;
using Foundation;
using Xamarin.Forms;
using Xamarin.Forms.Platform.MacOS;

[assembly: Dependency(typeof(converge.macOS.directory))]

namespace converge.macOS
{
    public class directory : directory_interface
    {
        /// <summary>
        /// Null means no panel result yet, an empty string means the panel was cancelled, and any
        /// other value is the chosen folder path.
        /// </summary>
        public string open_folder_path_value = null;
        private NSUrl url;
        private NSData data;
        
        public  string open_folder_path()
        {
            if (open_folder_path_value != null)
            {
                string path = open_folder_path_value;

                if (path != "" && path.IndexOf("file://") != -1)
                    path = path.Split(new string[] { "file://" }, StringSplitOptions.None)[1];

                // Reset so each result is handed out once; later calls return null until the panel
                // reports again.
                open_folder_path_value = null;

                return path;
            }
          
            return open_folder_path_value;
        }
        public  string open_folder(string path)
        {
            // Create an open panel for selecting the directory
            var open_panel = new NSOpenPanel();
            open_panel.AllowsMultipleSelection = false;
            open_panel.CanChooseDirectories = true;
            open_panel.CanChooseFiles = false;
            // Set the default folder for the open panel
            if (path != null && path.Trim().Length > 0)
            {

                var url = NSUrl.FromFilename(path);
                if (path != null && url != null)
                    open_panel.DirectoryUrl = url;
            }
            // Specify the event handler that is called when the open panel is closed
            open_panel.Begin((result) => {
                // Check that the user clicked the open button
                if (result == 1)
                {
                    // Percent decoding turns "%20" back into spaces before the scheme prefix is
                    // removed.
                    var u = new NSString(open_panel.Url.AbsoluteString);
                    u = Foundation.NSUrlUtilities_NSString.CreateStringByRemovingPercentEncoding(u);
                    open_folder_path_value = u.ToString().Replace("file://", "");
                }
                else
                {
                    open_folder_path_value = "";
                }

            });

            return "";
        }

        public void bookmark_folder(NSUrl url)
        {
            NSError error;
            var baseURL = new NSUrl("file:///");
            // The bookmark is made relative to the file system root, the same base that load
            // resolves against.
            var data = url.CreateBookmarkData(NSUrlBookmarkCreationOptions.WithSecurityScope,new string[0],baseURL,out error);
            // On failure the previously bookmarked folder stays accessible and the stored fields
            // are left unchanged.
            if (data == null)
                throw new NSErrorException(error);
            url.StartAccessingSecurityScopedResource();

            // Only the folder bookmarked last stays open.
            this.url?.StopAccessingSecurityScopedResource();
            this.url = url;
            this.data = data;
        }
        public void store(string path)
        {
            // Writes two files, the path with "_url" appended and the path with "_data" appended;
            // load reads both.
            NSKeyedArchiver.ArchiveRootObjectToFile(url, path + "_url");
            NSKeyedArchiver.ArchiveRootObjectToFile(data, path + "_data");
        }

        public void load(string path)
        {
             var storedUrl =  NSKeyedUnarchiver.UnarchiveFile(path + "_url") as NSUrl;
            var bookmark = NSKeyedUnarchiver.UnarchiveFile(path + "_data") as NSData;
            NSError error;
            bool stale;
            // Resolved against the same base URL that bookmark_folder made it with.
            var resolvedUrl = new NSUrl(bookmark, NSUrlBookmarkResolutionOptions.WithSecurityScope, new NSUrl("file:///"), out stale, out error);
            // Access to the newly resolved folder starts before access to the previous one stops.
            resolvedUrl.StartAccessingSecurityScopedResource();
            this.url?.StopAccessingSecurityScopedResource();
            this.url = resolvedUrl;
            this.data = bookmark;
            

        }

        public string app_group_container()
        {
            var fm = NSFileManager.DefaultManager;
            string group_name = "group.noob.player";
            var path = fm.GetContainerUrl(group_name);
            bool isdirectory = true;

            if (!fm.FileExists(path.AbsoluteString, ref isdirectory))
            {
                NSError error;
                // The true argument creates any missing parent directories as well.
                fm.CreateDirectory(path, true, null, out error);
            }
            var u = new NSString(path.AbsoluteString);

          // Applies the same decoding and scheme removal as the open panel result.
          return Foundation.NSUrlUtilities_NSString.CreateStringByRemovingPercentEncoding(u).ToString().Replace("file://", "");
        }
 
    }
}
