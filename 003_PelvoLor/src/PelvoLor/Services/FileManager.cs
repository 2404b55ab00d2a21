/*
 * Returns the database file path for the running platform and prepares the location first. On iOS
 * the file is srtdb.sql under Library/Private Documents in the user profile, and that folder is
 * created when the file is absent. Elsewhere the file is srtdb, with no extension, in local
 * application data. If it is missing there, a file left in the package's databases folder is moved
 * into place.
 */
using System;
using System.IO;
using Xamarin.Essentials;

namespace PelvoLor.Services
{
    public class FileManager : IFileManager
    {
        public string GetDatabaseFilePath()
        {
            var appPath = "srtdb";
            string path = string.Empty;
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                //for iOS so that we can retain data even after after the app is terminated.
                string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Private Documents");
                string filePath = Path.Combine(folderPath, appPath + ".sql");
                // CreateDirectory does nothing when the folder already exists, so this only saves
                // the call once the database file is present.
                if (!File.Exists(filePath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                path = filePath;
            }
            else
            {
                string filePath = Path.Combine(new string[] { Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                                              appPath});
                if (!File.Exists(filePath))
                {
                    string source = "/data/data/" + AppInfo.PackageName + "/databases/" + appPath; //for earlier version of Android
                    if (File.Exists(source))
                    {
                        File.Move(source, filePath);
                    }
                }
                path = filePath;
            }
            return path;
        }
    }
}
