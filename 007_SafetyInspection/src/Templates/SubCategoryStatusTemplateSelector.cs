using Xamarin.Forms;
using Xamarin.Essentials;

namespace SafetyInspection.Templates
{
	/// <summary>
	/// Chooses the phone or tablet row template from the main display's width in
	/// density-independent units.
	/// </summary>
	public class SubCategoryStatusTemplateSelector : DataTemplateSelector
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
        /// Width divided by the display density gives logical units, for example 1080 / 3
        /// = 360, which counts as small. iOS uses the limit 480, other platforms 540, and height
        /// plays no part.
        /// </summary>
        public static bool IsASmallDevice()
        {
            var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            int width = (int)mainDisplayInfo.Width;
            int height = (int)mainDisplayInfo.Height;
            // The density stays fractional, so a value such as 2.625 or one below 1 scales exactly.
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
