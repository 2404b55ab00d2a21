/*
 * Returns the full path of the database file "srtdb" inside an "obs" folder whose base location
 * depends on the platform, creating that folder first when the file is not there yet.
 */
using PelvoLor.Services;
using System;
using System.IO;
using Xamarin.Essentials;

namespace BrilaRio.Services.Obs
{
    public class FileManager : IFileManager
    {
        public string GetDatabaseFilePath()
        {
            var sqliteFilename = "srtdb";
            var path = string.Empty;

            if (DeviceInfo.Platform == DevicePlatform.iOS)//ios
            {

                // On iOS the base is "Library/Private Documents" under the user profile folder.
                var libraryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Private Documents");
                libraryPath = Path.Combine(libraryPath, "obs");
                var file = Path.Combine(libraryPath, sqliteFilename);
                if (!File.Exists(file))
                {
                    // Directory.CreateDirectory does nothing if the folder already exists, so
                    // repeated calls do not fail.
                    Directory.CreateDirectory(libraryPath);
                }
                path = file;

            }
            else // android
            {
                // Any platform other than iOS uses the local application data folder; this
                // one-argument Path.Combine returns it unchanged.
                var localizationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
                localizationPath = Path.Combine(localizationPath, "obs");
                var file = Path.Combine(localizationPath, sqliteFilename);
                if (!File.Exists(file))
                {
                    Directory.CreateDirectory(localizationPath);
                }
                path = file;

            }
            // Only the path is returned; the database file itself is not created here.
            return path;
        }
    }
}
