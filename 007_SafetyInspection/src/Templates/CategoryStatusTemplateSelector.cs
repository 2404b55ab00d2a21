using Xamarin.Forms;
using Xamarin.Essentials;

namespace SafetyInspection.Templates
{
    /// <summary>
    /// Chooses the phone or tablet row template from the main display's width in
    /// density-independent units.
    /// </summary>
    public class CategoryStatusTemplateSelector : DataTemplateSelector
    {
        const int _SmallWidthResolution = 480; // < iPhone X && upper bound for small Android phones
        const int _SmallHeightResolution = 768; // < iPhone X
        const int _SmallAndroidWidthResolution = 540;
        
        public DataTemplate PhoneTemplate { get; set; }
        public DataTemplate TabletTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (IsASmallDevice())
                return PhoneTemplate;

            return TabletTemplate;
        }
        /// <summary>
        /// Width is divided by density to get logical units, for example 1080 px at density 3 gives
        /// 360, which counts as small. The iOS limit is 480 and other platforms use 540. Height is
        /// computed but never used in the result.
        /// </summary>
        public static bool IsASmallDevice()
        {
            var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            int width = (int)mainDisplayInfo.Width;
            int height = (int)mainDisplayInfo.Height;
            // Density is kept as a double, so fractional values such as 2.625 or values below 1
            // give the true logical width.
            double density = mainDisplayInfo.Density;
            width = (int)(width / density);
            height = (int)(height / density);
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                return (width <= _SmallWidthResolution);
            }
            else
            {
                return (width <= _SmallAndroidWidthResolution);
            }
        }
    }
}
