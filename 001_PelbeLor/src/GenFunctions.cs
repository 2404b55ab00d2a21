/*
 * Looks up a Xamarin.Forms Style by key, either in a caller-supplied resource dictionary or in the
 * running application's resources, and throws a localized exception when the key is absent or
 * holds something other than a Style.
 */
using System;

namespace PelbeLor
{
    class GenFunctions
    {
        public static Xamarin.Forms.Style GetStyleFromLocalResource(Xamarin.Forms.ResourceDictionary localresource,string ResourceNameKey)
        {
            if (localresource.TryGetValue(ResourceNameKey, out var colorValue))
            {
                // A key that exists but maps to a non-Style value, such as a Color, falls through
                // to the same exception as a missing key.
                if (colorValue is Xamarin.Forms.Style style)
                {
                    return style;
                }
            }
            throw new Exception(LocalizationResources.AppResources.StyleTxt + " '" + ResourceNameKey + "' " + LocalizationResources.AppResources.NotFoundLocalExceptionTxt);
        }
        public static Xamarin.Forms.Style GetStyleFromApplicationResource(string ResourceNameKey)
        {
            if (Xamarin.Forms.Application.Current.Resources.TryGetValue(ResourceNameKey, out var colorValue))
            {
                if (colorValue is Xamarin.Forms.Style style)
                {
                    return style;
                }
            }
            throw new Exception(LocalizationResources.AppResources.StyleTxt + " '" + ResourceNameKey + "' "+ LocalizationResources.AppResources.NotFoundAppExceptionTxt);
        }
}
}
