/*
 * Looks up a named Style, either in a given ResourceDictionary or in the running application's
 * resources, and throws when the key is absent or its value is not a Style.
 */
using System;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace SafetyInspection
{
    internal class GenFunctions
    {
        public static Style GetStyleFromLocalResource(ResourceDictionary localresource, string ResourceNameKey)
        {
            object rs;
            Style style;
            // The cast is assigned inside the condition, so a key that holds a non-Style value
            // fails the same way as a missing key, and style is returned only after both checks
            // pass.
            if ((!localresource.TryGetValue(ResourceNameKey, out rs)) || (!((style = rs as Style) != null))) throw new Exception("Style '" + ResourceNameKey + "' not found in local ResourceDictionary");
            return style;
        }
         public static Style GetStyleFromApplicationResource(string ResourceNameKey)
        {
            object rs;
            Style style;
            // Application.Current must already be set, or this line throws before any lookup.
            if ((!Application.Current.Resources.TryGetValue(ResourceNameKey, out rs)) || (!((style = rs as Style) != null))) throw new Exception("Style '" + ResourceNameKey + "' not found in Application ResourceDictionary");
            return style;
        }
    }
}
