// Stand-in for Forms' Android system resources: the Device.Styles label styles with Android's font sizes.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary
        {
            [Device.Styles.TitleStyleKey] = LabelStyle(24),
            [Device.Styles.SubtitleStyleKey] = LabelStyle(16),
            [Device.Styles.BodyStyleKey] = LabelStyle(16),
            [Device.Styles.ListItemTextStyleKey] = LabelStyle(16),
            [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14),
            [Device.Styles.CaptionStyleKey] = LabelStyle(12),
        };

        /// <summary>
        /// Fixed size only; Forms on Android takes size and colour from the theme.
        /// </summary>
        static Style LabelStyle(double fontSize) => new Style(typeof(Label))
        {
            Setters = { new Setter { Property = Label.FontSizeProperty, Value = fontSize } }
        };
    }
}
