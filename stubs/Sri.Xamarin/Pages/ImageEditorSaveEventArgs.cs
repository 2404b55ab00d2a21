// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): where the image editor saved the image.
using System;

namespace Sri.Xamarin.Pages
{
    public class ImageEditorSaveEventArgs : EventArgs
    {
        public ImageEditorSaveEventArgs(string location)
        {
            Location = location;
        }

        public string Location { get; }
    }
}
