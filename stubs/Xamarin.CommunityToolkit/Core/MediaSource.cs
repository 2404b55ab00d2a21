// Stand-in for Xamarin.CommunityToolkit (not served here): where a media player's sound comes from.
using System;

namespace Xamarin.CommunityToolkit.Core
{
    public class MediaSource
    {
        public string File { get; private set; }

        public Uri Uri { get; private set; }

        public static MediaSource FromFile(string file) => new MediaSource { File = file };

        public static MediaSource FromUri(Uri uri) => new MediaSource { Uri = uri };

        internal string LocalPath => File ?? (Uri != null && Uri.IsFile ? Uri.LocalPath : null);
    }
}
