// Stand-in for Xamarin.Essentials' FileSystem on the phone: the app's private data folder, here the user's
// local application-data folder on this machine (it follows XDG_DATA_HOME).
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var dir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }
}
