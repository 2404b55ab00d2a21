// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): the phone's documents folder, which is
// the app's own files folder (FileSystem.AppDataDirectory).
using Xamarin.Forms;

[assembly: Dependency(typeof(Sri.Xamarin.Controls.FileHelper))]

namespace Sri.Xamarin.Controls
{
    public class FileHelper : IFileHelper
    {
        public string DocumentFilePath => global::Xamarin.Essentials.FileSystem.AppDataDirectory;
    }
}
