/*
 * Looks up a Style by key, either in a ResourceDictionary the caller passes or in the running
 * application's resources. Each lookup returns the Style or throws an exception naming the key.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace BrilaRio
{
    public class GenFunctions
    {
        public static Style GetStyleFromLocalResource(ResourceDictionary localresource, string ResourceNameKey)
        {
            object value;

            if (localresource.TryGetValue(ResourceNameKey, out value))
            {
                // A key that exists but holds a non-Style value falls through to the same
                // exception as a missing key.
                Style valueStyle = value as Style;

                if (valueStyle != null)
                {
                    return valueStyle;
                }
            }

            throw new Exception("Style '" + ResourceNameKey + "' not found in local ResourceDictionary");
        }

        /// <summary>
        /// Reads Application.Current.Resources, so the application must already be running before
        /// this is called.
        /// </summary>
        public static Style GetStyleFromApplicationResource(string ResourceNameKey)
        {
            object value;

            // Shortcut method for resource search.
            if (Xamarin.Forms.Application.Current.Resources.TryGetValue(ResourceNameKey, out value))
            {
                Style valueStyle = value as Style;

                if (valueStyle != null)
                {
                    return valueStyle;
                }
            }

            throw new Exception("Style '" + ResourceNameKey + "' not found in Application ResourceDictionary");
        }
    }
}
