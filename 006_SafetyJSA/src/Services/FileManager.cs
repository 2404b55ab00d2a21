/*
 * Manages the photo and signature files kept in a per-platform photos folder, and also locates the
 * PDF scratch folder and the database file. Callers store only bare file names such as
 * "photo_3.jpg". ConvertToSavedPath writes or downloads a file and returns that name, and
 * ConvertToFullPath, Delete and Copy join the name back onto the photos folder. New names come
 * from GetNextUniqueFilename, which counts up from 0 until it finds a free name. Remote images are
 * fetched through the rest service that the constructor resolves.
 */
using System;
using System.IO;
using System.Linq;
using Sri.Xamarin.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Splat;
using System.Threading.Tasks;

namespace SafetyJSA.Services
{
    public class FileManager : IFileManager
    {
        private readonly IRestService _Service;

        #region CONSTRUCTORS

        public FileManager()
        {
            // Resolved from the Splat locator at construction. Only Download uses it, so a
            // FileManager works for local files even if the lookup yields null.
            _Service = Locator.Current.GetService<IRestService>();
        }

        #endregion

        #region INTERFACE IMPLEMENTATIONS

        /// <summary>
        /// Returns an empty string for a blank path or for one that FileExists rejects. A path
        /// starting with "http" (https included) is downloaded into the photos folder as sig_N or
        /// photo_N, and the new local name is returned. Any other path is not copied; only its
        /// file-name part is returned.
        /// </summary>
        public async Task<string> ConvertToSavedPath(string fullPath, FileType fileType)
        {
            if (string.IsNullOrWhiteSpace(fullPath))
            {
                return string.Empty;
            }
            if (!FileExists(fullPath))
            {
                return string.Empty;
            }

            string file = fullPath;
            if (fullPath.StartsWith("http"))
            {
                string prefix = fileType == FileType.Signature ? "sig" : "photo";
                file = await Download(file, prefix);
            }

            return Path.GetFileName(file);
        }

        /// <summary>
        /// Sends a HEAD request with a 1200 ms timeout and treats any exception from the response
        /// as "missing", including timeouts and error status codes. Create sits outside the try, so
        /// a null or unparseable url throws instead of returning false.
        /// </summary>
        public bool FileExists(string url)
        {
            bool fileExists = true;
            System.Net.WebRequest request = System.Net.WebRequest.Create(url);
            request.Timeout = 1200;
            request.Method = "HEAD";
            try
            {
                request.GetResponse().Dispose();
            }
            catch
            {
                fileExists = false;
            }
            return fileExists;
        }

        public string ConvertToSavedPath(byte[] imageBytes, FileType fileType)
        {
            if (imageBytes == null || imageBytes.Length == 0)
            {
                return string.Empty;
            }

            // Signatures are saved as PNG and everything else as JPEG. For example, the first
            // photo saved into an empty folder becomes photo_0.jpg and the next becomes
            // photo_1.jpg.
            string prefix = fileType == FileType.Signature ? "sig" : "photo";
            string extension = fileType == FileType.Signature ? ".png" : ".jpg";

            string uniqueName = GetNextUniqueFilename(prefix, extension, 0);
            // The bytes are written to the full path, but only the name is returned, so reading
            // the file back requires ConvertToFullPath.
            File.WriteAllBytes(uniqueName, imageBytes);

            return Path.GetFileName(uniqueName);
        }

        public string ConvertToFullPath(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return string.Empty;
            }

            var path = Path.Combine(GetPhotosFolderPath(), fileName);

            return path;
        }

        public void Delete(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return;
            }

            string fileFullPath = ConvertToFullPath(fileName);
            if (File.Exists(fileFullPath))
            {
                File.Delete(fileFullPath);
            }
        }

        public void DeleteAll()
        {
            // Only files whose names start with photo_ or sig_ are removed; anything else in the
            // photos folder stays. Union drops duplicate paths before deleting.
            string[] photos = Directory.GetFiles(GetPhotosFolderPath(), "photo_*.*");
            string[] signatures = Directory.GetFiles(GetPhotosFolderPath(), "sig_*.*");

            foreach (string file in photos.Union(signatures))
            {
                File.Delete(file);
            }
        }

        public string Copy(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return string.Empty;
            }

            string ogFileName = Path.Combine(GetPhotosFolderPath(), fileName);

            // The prefix depends on whether the name contains "photo" anywhere, so any other name
            // is copied as sig_N. The original extension is kept. File.Copy throws if the source
            // file is missing.
            string prefix = fileName.Contains("photo") ? "photo" : "sig";
            string extension = Path.GetExtension(fileName);
            string newUniqueName = GetNextUniqueFilename(prefix, extension, 0);
            string newFileName = Path.Combine(GetPhotosFolderPath(), newUniqueName);

            File.Copy(ogFileName, newFileName);

            return newUniqueName;
        }

        public string CreatePdfFilePath(string fileName)
        {
            // PDFs go in a temp subfolder of the helper's document path, which is created on first
            // use. The extension is replaced, so "report.docx" becomes temp/report.pdf. Any
            // existing file with that name is deleted, so the caller receives a path with no file
            // at it.
            string path = Path.Combine(DependencyService.Get<IFileHelper>().DocumentFilePath, "temp");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            string finalFileName = Path.Combine(path, Path.GetFileNameWithoutExtension(fileName) + ".pdf");
            if (File.Exists(finalFileName))
            {
                File.Delete(finalFileName);
            }

            return finalFileName;
        }

        public string GetDatabaseFilePath()
        {
            string databaseName = "srtdb";

            string path;
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // On iOS the database is srtdb.sql under Library/Private Documents. The folder is
                // created only while the file does not exist yet.
                string libraryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Private Documents");
                path = Path.Combine(libraryPath, databaseName + ".sql");
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(libraryPath);
                }
            }
            else
            {
                path = Path.Combine(Path.Combine(new String[] { Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) }),
                                    databaseName);
                if (!File.Exists(path))
                {
                    // On other platforms the database is srtdb under local application data. If it
                    // is absent there but a file exists at the package's databases path, that file
                    // is moved over once, so later calls find it in place.
                    string iOldDatabasePath = @"/data/data/" + AppInfo.PackageName + @"/databases/" + databaseName;
                    if (File.Exists(iOldDatabasePath))
                    {
                        File.Move(iOldDatabasePath, path);
                    }
                }
            }

            return path;
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// On iOS this is the user's Documents folder; elsewhere it is /data/data/&lt;package
        /// name&gt;/. Every saved name, DeleteAll's scan and GetNextUniqueFilename's checks are
        /// relative to this folder.
        /// </summary>
        private string GetPhotosFolderPath()
        {
            string path = "";
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents");
            }
            else
            {
                path = "/data/data/" + AppInfo.PackageName + "/";
            }

            return path;
        }

        private async Task<string> Download(string url, string prefix)
        {
            // The extension is taken from the URL text itself. The bytes are written to the full
            // path chosen by GetNextUniqueFilename, and that full path is returned;
            // ConvertToSavedPath then trims it to the name.
            string ext = Path.GetExtension(url);
            string localFilePath = GetNextUniqueFilename(prefix, ext, 0);
            var filename = localFilePath;
            var bytes = await _Service.GetByteArrayAsync(url);
            File.WriteAllBytes(filename, bytes);

            return localFilePath;
        }

        /// <summary>
        /// Recurses with the number plus one while the candidate exists. For example, with
        /// photo_0.jpg and photo_1.jpg present, a call starting at 0 returns the full path of
        /// photo_2.jpg.
        /// </summary>
        private string GetNextUniqueFilename(string prefix, string extensionIncludingPeriod, int startingNumber)
        {
            string fileName = $"{prefix}_{startingNumber}{extensionIncludingPeriod}";

            string fullPath = Path.Combine(GetPhotosFolderPath(), fileName);

            if (File.Exists(fullPath))
            {
                return GetNextUniqueFilename(prefix, extensionIncludingPeriod, startingNumber + 1);
            }

            return fullPath;
        }

        #endregion
    }
}
