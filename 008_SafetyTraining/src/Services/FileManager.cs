/*
 * Stores training attachments (photos, signatures and PDFs) in a per-platform "training" folder
 * and finds the database file. Callers keep only bare file names: ConvertToSavedPath writes given
 * bytes or downloads a URL through the injected REST service and returns the name, and
 * ConvertToFullPath joins a name back onto the folder. New names come from GetNextUniqueFilename,
 * which tries prefix_N.ext for N counting up from 0. Prefix and extension come from FileType
 * lookup tables, or in Copy from the old name itself. GetPhotosFolderPath creates the folder when
 * missing, so any path helper works before a file exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Splat;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SafetyTraining.Services
{
    public class FileManager : IFileManager
    {
        private readonly IRestService _Service;

        public FileManager()
        {
            // The REST service is looked up once here, so it must be registered with the Splat
            // locator before a FileManager is built.
            _Service = Locator.Current.GetService<IRestService>();
        }

        public async Task<string> ConvertToSavedPath(string fullPath, FileType fileType)
        {
            if (string.IsNullOrWhiteSpace(fullPath))
            {
                return string.Empty;
            }

            string returnVal = fullPath;

            // Only http or https sources are downloaded. Any other path is reduced to its file
            // name, and the file is neither copied nor checked.
            if (fullPath.StartsWith("http"))
            {
                string prefix = GetFilePrefix(fileType);
                returnVal = await Download(returnVal, prefix);
            }

            // Both branches end here, so a download's full local path is cut back to a bare name
            // such as "photo_0.jpg".
            return Path.GetFileName(returnVal);
        }

        public string ConvertToSavedPath(byte[] imageBytes, FileType fileType)
        {
            if (imageBytes == null || imageBytes.Length == 0)
            {
                return string.Empty;
            }

            string prefix = GetFilePrefix(fileType);
            string extension = GetFileExtensionWithPeriod(fileType);
            // The extension comes from the FileType, not from the bytes, so a Signature is always
            // saved as .png.
            string newFilename = GetNextUniqueFilename(prefix, extension, 0);

            File.WriteAllBytes(newFilename, imageBytes);

            return Path.GetFileName(newFilename);
        }

        public string ConvertToFullPath(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return string.Empty;
            }

            return Path.Combine(GetPhotosFolderPath(), fileName);
        }

        public void Delete(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return;
            }

            string fullPath = ConvertToFullPath(fileName);
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
        }

        public void DeleteAll()
        {
            var photosFolder = GetPhotosFolderPath();
            // These patterns match the prefixes from _Prefixes, so other files in the folder are
            // kept.
            var photos = Directory.GetFiles(photosFolder, "photo_*.*");
            var signatures = Directory.GetFiles(photosFolder, "sig_*.*");
            var pdfs = Directory.GetFiles(photosFolder, "pdf_*.*");

            foreach (var file in photos.Union(signatures).Union(pdfs))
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

            string fullPathOfFileToCopy = Path.Combine(GetPhotosFolderPath(), fileName);
            // The prefix is inferred from the old name, so a copy of "sig_3.png" becomes the next
            // free "sig_N.png".
            string prefix = GetFilePrefix(fileName);
            string extension = Path.GetExtension(fileName);
            string newFilename = GetNextUniqueFilename(prefix, extension, 0);
            string fullPathOfNewFile = Path.Combine(GetPhotosFolderPath(), newFilename);

            File.Copy(fullPathOfFileToCopy, fullPathOfNewFile);

            return Path.GetFileName(newFilename);
        }

        public string CreatePdfFilePath(string fileName)
        {
            // PDFs go to a "temp" folder under the file helper's document path, not to the photos
            // folder.
            string fileFolder = Path.Combine(DependencyService.Get<global::Sri.Xamarin.Controls.IFileHelper>().DocumentFilePath, "temp");
            if (!Directory.Exists(fileFolder))
            {
                Directory.CreateDirectory(fileFolder);
            }

            // Only the base name is kept, so "report.docx" becomes "temp/report.pdf". Any existing
            // file at that path is deleted so the caller can write a new one.
            var path = Path.Combine(fileFolder, Path.GetFileNameWithoutExtension(fileName) + ".pdf");
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            return path;
        }

        public string GetDatabaseFilePath()
        {
            string dbFileName = "training";

            string documentsFolder;
            string databaseFilePath;

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // On iOS the database sits under Library, apart from the Documents folder that
                // holds the photos.
                documentsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Private Documents");
                documentsFolder = Path.Combine(documentsFolder, "training");
                databaseFilePath = Path.Combine(documentsFolder, dbFileName);

                // Creating a folder that already exists has no effect, so this check only skips a
                // call that isn't needed.
                if (!File.Exists(databaseFilePath))
                {
                    Directory.CreateDirectory(documentsFolder);
                }
            }
            else
            {
                var AppDataDirectory = Path.Combine(new string[] { Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) });
                AppDataDirectory = Path.Combine(AppDataDirectory, "training");

                databaseFilePath = Path.Combine(AppDataDirectory, dbFileName);
                if (!File.Exists(databaseFilePath))
                {
                    Directory.CreateDirectory(AppDataDirectory);
                }
            }

            return databaseFilePath;
        }

        private string GetPhotosFolderPath()
        {
            string documentsFolder;

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                documentsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents");
                documentsFolder = Path.Combine(documentsFolder, "training");
                if (!Directory.Exists(documentsFolder))
                {
                    Directory.CreateDirectory(documentsFolder);
                }
            }
            else
            {
                // Android: the app's private data folder; the path ends in a slash, unlike the iOS
                // branch.
                documentsFolder = Path.Combine(FileSystem.AppDataDirectory, "training") + "/";
                if (!Directory.Exists(documentsFolder))
                {
                    Directory.CreateDirectory(documentsFolder);
                }
            }
            return documentsFolder;
        }

        private async Task<string> Download(string url, string prefix)
        {
            // The extension is taken from the URL text, so a URL ending in ".jpg" is saved as
            // prefix_N.jpg.
            string extension = Path.GetExtension(url);
            string startingName = GetNextUniqueFilename(prefix, extension, 0);
            string localFilePath = startingName;

            // The bytes are written only after the whole download finishes, so a failed request
            // creates no file.
            var targetBytes = await _Service.GetByteArrayAsync(url);
            File.WriteAllBytes(localFilePath, targetBytes);

            return localFilePath;
        }

        /// <summary>
        /// The method returns a full path, not a bare name. It recurses on each taken name: if
        /// photo_0.jpg and photo_1.jpg exist, the call returns the path of photo_2.jpg.
        /// </summary>
        private string GetNextUniqueFilename(string prefix, string extensionIncludingPeriod, int startingNumber)
        {
            string attemptedFilename = string.Format("{0}_{1}{2}", prefix, startingNumber, extensionIncludingPeriod);
            string fullAttempedFilename = Path.Combine(GetPhotosFolderPath(), attemptedFilename);

            if (File.Exists(fullAttempedFilename))
            {
                return GetNextUniqueFilename(prefix, extensionIncludingPeriod, startingNumber + 1);
            }
            else
            {
                return fullAttempedFilename;
            }
        }

        private static readonly Dictionary<FileType, string> _Prefixes = new Dictionary<FileType, string>()
        {
            { FileType.Pdf, "pdf" },
            { FileType.Photo, "photo" },
            { FileType.Signature, "sig" },
        };

        private string GetFilePrefix(FileType fileType)
        {
            // The indexer throws KeyNotFoundException for any FileType not listed in _Prefixes.
            return _Prefixes[fileType];
        }

        /// <summary>
        /// The checks run in order and each later match overwrites an earlier one, so "pdf" wins
        /// over "sig" and "sig" wins over "photo". A name with none of the three gives an empty
        /// prefix, and its copy is named "_N" plus the old extension.
        /// </summary>
        private string GetFilePrefix(string fileName)
        {
            var ft = string.Empty;
            if (fileName.Contains("photo"))
            {
                ft = "photo";
            }
            if (fileName.Contains("sig"))
            {
                ft = "sig";
            }
            if (fileName.Contains("pdf"))
            {
                ft = "pdf";
            }

            return ft;
        }

        private static readonly Dictionary<FileType, string> _ExtensionsWithPeriods = new Dictionary<FileType, string>()
        {
            { FileType.Pdf, ".pdf" },
            { FileType.Photo, ".jpg" },
            { FileType.Signature, ".png" },
        };

        /// <summary>
        /// Photos are saved as JPEG and signatures as PNG. A FileType missing from the table
        /// throws, as in GetFilePrefix.
        /// </summary>
        private string GetFileExtensionWithPeriod(FileType fileType)
        {
            return _ExtensionsWithPeriods[fileType];
        }
    }
}
