// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): the phone's documents folder, here
// the user's documents folder on this machine.
using System;
using Xamarin.Forms;

[assembly: Dependency(typeof(Sri.Xamarin.Controls.FileHelper))]

namespace Sri.Xamarin.Controls
{
    public class FileHelper : IFileHelper
    {
        public string DocumentFilePath => Environment.GetFolderPath(Environment.SpecialFolder.Personal);
    }
}
