/*
 * Maps photos and signatures between three forms: server URLs, bare file names such as photo_0.jpg
 * or sig_3.png that are meant for storing in a database, and full paths in a per-platform local
 * folder. Remote files are first probed with a HEAD request, then downloaded through the injected
 * REST service, then written under a free numbered name. Byte arrays are written to disk the same
 * way. Copy, Delete and DeleteAll work on names inside that same folder. The class also builds the
 * database path and a temp PDF path, both of which depend on the platform.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Sri.Xamarin.Controls;
using SafetyJSA.Services;

namespace BrilaRio.Services.Jsa
{
    public class FileManager : IFileManager
    {
        /// <summary>
        /// Resolved once in the constructor and used only by Download, so an IRestService must be
        /// registered with Splat before a FileManager is created.
        /// </summary>
        readonly IRestService _Service;

        public FileManager()
        {
            _Service = Splat.Locator.Current.GetService<IRestService>();
        }

        //Convert URL of image or file on server to file name that you can store in database.
        //Download image or file to JSAFolder if it is not there.
        public async Task<string> ConvertToSavedPath(string fullPath, FileType fileType)
        {
            if (string.IsNullOrWhiteSpace(fullPath))
                return string.Empty;
            // Any URL that fails the HEAD probe gives an empty string. Nothing is downloaded in
            // that case.
            if (!FileExists(fullPath))
                return string.Empty;
            string filename = fullPath;
            // Only values starting with "http" are downloaded. Any other value that passes the
            // probe is reduced to its file name without being copied.
            if (fullPath.StartsWith("http"))
            {
                string prefix = fileType == FileType.Signature ? "sig" : "photo";
                filename = await Download(filename, prefix);
            }
            // Download returns a full local path, so only the last segment is kept as the name to
            // store.
            return Path.GetFileName(filename);
        }

        public bool FileExists(string url)
        {
            bool exists = true;
            try
            {
                // Any exception counts as "missing": a string that is not a valid URI, a timeout
                // after 1200 ms, or an error status. The response is disposed at once because only
                // its success matters.
                var request = WebRequest.Create(url);
                request.Timeout = 1200;
                request.Method = "HEAD";
                using (request.GetResponse()) { }
            }
            catch { exists = false; }
            return exists;
        }

        //Save image byte array to disk and return the image name to use for storing in the DB
        public string ConvertToSavedPath(byte[] imageBytes, FileType fileType)
        {
            if (imageBytes == null || imageBytes.Length == 0)
                return string.Empty;
            string prefix = fileType == FileType.Signature ? "sig" : "photo";
            string extension = fileType == FileType.Signature ? ".png" : ".jpg";
            // Signatures always become .png and everything else .jpg, whatever the bytes actually
            // contain.
            string fileName = GetNextUniqueFilename(prefix, extension, 0);
            File.WriteAllBytes(fileName, imageBytes);
            return Path.GetFileName(fileName);
        }

        //Convert filename like photo_1.jpg or sig_2.png  to a full path on disk.
        public string ConvertToFullPath(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                return string.Empty;
            // Reverses ConvertToSavedPath. It does not check that the file exists.
            return Path.Combine(GetPhotosFolderPath(), fileName);
        }

        public void Delete(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                return;
            var path = ConvertToFullPath(fileName);
            if (File.Exists(path))
                File.Delete(path);
        }

        public void DeleteAll()
        {
            // Two pattern searches are merged with Union so no path is deleted twice. Files that
            // match neither prefix are left alone.
            var photoFiles = Directory.GetFiles(GetPhotosFolderPath(), "photo_*.*");
            var sigFiles = Directory.GetFiles(GetPhotosFolderPath(), "sig_*.*");
            foreach (var f in photoFiles.Union(sigFiles))
                File.Delete(f);
        }

        public string Copy(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                return string.Empty;
            var sourcePath = Path.Combine(GetPhotosFolderPath(), fileName);
            // The prefix is chosen by substring. Any name containing "photo" anywhere is copied as
            // a photo, and every other name is copied as a signature.
            string prefix = fileName.Contains("photo") ? "photo" : "sig";
            string extension = Path.GetExtension(fileName);
            string newfileName = GetNextUniqueFilename(prefix, extension, 0);
            var destPath = Path.Combine(GetPhotosFolderPath(), newfileName);
            File.Copy(sourcePath, destPath);
            return Path.GetFileName(newfileName);
        }

        public string CreatePdfFilePath(string fileName)
        {
            // A fixed "temp" subfolder is created on demand. An input such as "report.txt" maps to
            // temp/report.pdf.
            string root =  Path.Combine(DependencyService.Get<IFileHelper>().DocumentFilePath, "temp");
            if (!Directory.Exists(root))
                Directory.CreateDirectory(root);
            string path = Path.Combine(root, Path.GetFileNameWithoutExtension(fileName) + ".pdf");
            // A stale PDF with the same name is removed, so the caller always gets a path that is
            // free to write.
            if (File.Exists(path))
                File.Delete(path);
            return path;
        }

        public string GetDatabaseFilePath()
        {
            string dir, file = "jsa.db";
            // On iOS the database lives under Library/Private Documents. That folder is created
            // only when the database file is not already there.
            if(DeviceInfo.Platform == DevicePlatform.iOS)
            {
                var folder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                dir = Path.Combine(folder, "Library", "Private Documents");
                file = Path.Combine(dir, file);
                if (!File.Exists(file))
                    Directory.CreateDirectory(dir);
            }
            else
            {
                file = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)), file);
            }
            return file;
        }

        private string GetPhotosFolderPath()
        {
            string fullPath = "";
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                fullPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                fullPath = Path.Combine(fullPath, "Documents");
                fullPath = Path.Combine(fullPath, "jsa");
            }
            else
            {
                // On other platforms the folder is built from the app package name under
                // /data/data. This method never creates the folder.
                fullPath = "/data/data/" + AppInfo.PackageName + "/jsa/";
            }
            return fullPath;
        }

        //Download photo or signature from server and save locally.
        //return localFileName.
        async Task<string> Download(string url, string prefix)
        {
            var extension = Path.GetExtension(url);
            // The extension is taken from the URL, so a URL with a query string or no extension
            // carries that straight into the local name.
            var localFilePath = GetNextUniqueFilename(prefix, extension, 0);
            var localFileName = localFilePath;
            var array = await _Service.GetByteArrayAsync(url);
            File.WriteAllBytes(localFileName, array);
            return localFilePath;
        }

        string GetNextUniqueFilename(string prefix, string extensionIncludingPeriod, int startingNumber)
        {
            // Tries numbers from startingNumber upward by recursion. If photo_0.jpg and
            // photo_1.jpg exist, the result is the full path ending in photo_2.jpg.
            var fileName = string.Format("{0}_{1}{2}", prefix, startingNumber, extensionIncludingPeriod);
            string filePath = Path.Combine(GetPhotosFolderPath(), fileName);
            if (File.Exists(filePath))
                return GetNextUniqueFilename(prefix, extensionIncludingPeriod, startingNumber + 1);
            return filePath;
        }
    }
}
