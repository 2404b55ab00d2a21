/*
 * Looks up a named entry in a resource dictionary and returns it as a Style, throwing when the key
 * is absent or the entry is not a Style. One method searches a dictionary the caller passes in;
 * the other searches the running application's dictionary.
 */
using System;
using Xamarin.Forms;

namespace SafetyJSA
{
    class GenFunctions
    {
        public static Style GetStyleFromLocalResource(ResourceDictionary localresource, string ResourceNameKey)
        {
            object foundresource;
            if (localresource.TryGetValue(ResourceNameKey, out foundresource))
            {
                Style s = foundresource as Xamarin.Forms.Style;
                if (s != null)
                {
                    return s;
                }
            }
            // A missing key and a non-Style entry both end here, so callers get the same exception
            // for either case.
            throw new Exception("Style '" + ResourceNameKey + "' not found in local ResourceDictionary");
        }

        public static Style GetStyleFromApplicationResource(string ResourceNameKey)
        {
            object foundresource;
            if (Application.Current.Resources.TryGetValue(ResourceNameKey, out foundresource))
            {
                Style s = foundresource as Xamarin.Forms.Style;
                if (s != null)
                {
                    return s;
                }
            }
            throw new Exception("Style '" + ResourceNameKey + "' not found in Application ResourceDictionary");
        }
    }
}
