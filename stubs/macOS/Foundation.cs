// Stand-in for macOS's Foundation and CoreGraphics, which these machines lack: only the members that
// 004_convergemacOS calls, doing their work on this machine's files.
using System;
using System.IO;
using System.Text;

namespace System
{
    /// <summary>The host's native floating-point number.</summary>
    public struct nfloat
    {
        readonly double value;

        nfloat(double value) { this.value = value; }

        public static implicit operator nfloat(double value) => new nfloat(value);
        public static implicit operator double(nfloat value) => value.value;
        public override string ToString() => value.ToString();
    }
}

namespace CoreGraphics
{
    public struct CGRect
    {
        public CGRect(nfloat x, nfloat y, nfloat width, nfloat height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public nfloat X { get; set; }
        public nfloat Y { get; set; }
        public nfloat Width { get; set; }
        public nfloat Height { get; set; }
    }
}

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { }
    }

    public class NSObject
    {
        public NSObject() { }
        public NSObject(IntPtr handle) { }
    }

    public class NSNotification : NSObject { }

    public class NSDictionary : NSObject { }

    public class NSError : NSObject { }

    public class NSErrorException : Exception
    {
        public NSErrorException(NSError error) { }
    }

    public class NSString : NSObject
    {
        readonly string value;

        public NSString(string value) { this.value = value; }

        public override string ToString() => value;
    }

    public static class NSUrlUtilities_NSString
    {
        public static NSString CreateStringByRemovingPercentEncoding(NSString s) => new NSString(Uri.UnescapeDataString(s.ToString()));
    }

    public class NSData : NSObject
    {
        internal readonly byte[] Bytes;

        internal NSData(byte[] bytes) { Bytes = bytes; }
    }

    [Flags]
    public enum NSUrlBookmarkCreationOptions : ulong { WithSecurityScope = 1 << 11 }

    [Flags]
    public enum NSUrlBookmarkResolutionOptions : ulong { WithSecurityScope = 1 << 10 }

    public class NSUrl : NSObject
    {
        public NSUrl(string urlString) { AbsoluteString = urlString; }

        /// <summary>The file URL of a path.</summary>
        public static NSUrl FromFilename(string path) => new NSUrl(new Uri(Path.GetFullPath(path)).AbsoluteUri);

        /// <summary>Resolves bookmark data made by CreateBookmarkData back to its URL.</summary>
        public NSUrl(NSData bookmarkData, NSUrlBookmarkResolutionOptions options, NSUrl relativeUrl, out bool isStale, out NSError error)
        {
            // Foundation resolves opaque bookmark data and can report it stale or fail; this stub
            // only reads back the UTF-8 URL text that CreateBookmarkData wrote, and always gives
            // isStale false and a null error.
            AbsoluteString = Encoding.UTF8.GetString(bookmarkData.Bytes);
            isStale = false;
            error = null;
        }

        /// <summary>A folder's file URL, percent-encoded and ending in /.</summary>
        internal static NSUrl FromFolder(string path) => new NSUrl(new Uri(Path.GetFullPath(path)).AbsoluteUri.TrimEnd('/') + "/");

        public string AbsoluteString { get; }

        public NSData CreateBookmarkData(NSUrlBookmarkCreationOptions options, string[] resourceValues, NSUrl relativeUrl, out NSError error)
        {
            error = null;
            // Unlike Foundation's opaque bookmark, which tracks the file itself, this data is just
            // the URL's text, so a moved file is not found again.
            return new NSData(Encoding.UTF8.GetBytes(AbsoluteString));
        }

        public bool StartAccessingSecurityScopedResource() => true;

        public void StopAccessingSecurityScopedResource() { }
    }

    /// <summary>Archives a URL or data to a file, and reads it back.</summary>
    public static class NSKeyedArchiver
    {
        public static bool ArchiveRootObjectToFile(NSObject root, string file)
        {
            string content;
            switch (root)
            {
                case NSUrl url: content = "NSUrl\n" + url.AbsoluteString; break;
                case NSData data: content = "NSData\n" + Convert.ToBase64String(data.Bytes); break;
                default: return false;
            }
            // Foundation writes a binary keyed archive of any coded object; this stub writes a
            // type line and the value as text, and returns false for other objects.
            File.WriteAllText(file, content);
            return true;
        }
    }

    public static class NSKeyedUnarchiver
    {
        public static NSObject UnarchiveFile(string file)
        {
            var parts = File.ReadAllText(file).Split(new[] { '\n' }, 2);
            switch (parts[0])
            {
                case "NSUrl": return new NSUrl(parts[1]);
                case "NSData": return new NSData(Convert.FromBase64String(parts[1]));
                default: return null;
            }
        }
    }

    public class NSFileManager : NSObject
    {
        public static NSFileManager DefaultManager { get; } = new NSFileManager();

        /// <summary>The group container: a folder under the user's home, Library/Group Containers/NAME.</summary>
        public NSUrl GetContainerUrl(string securityApplicationGroupIdentifier)
        {
            string home = Environment.GetEnvironmentVariable("HOME") ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            return NSUrl.FromFolder(Path.Combine(home, "Library", "Group Containers", securityApplicationGroupIdentifier));
        }

        public bool FileExists(string path, ref bool isDirectory)
        {
            isDirectory = Directory.Exists(path);
            return isDirectory || File.Exists(path);
        }

        public bool CreateDirectory(NSUrl url, bool createIntermediates, NSDictionary attributes, out NSError error)
        {
            error = null;
            Directory.CreateDirectory(new Uri(url.AbsoluteString).LocalPath);
            return true;
        }
    }
}
