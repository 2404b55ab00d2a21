/*
 * Looks up a Style by key in the given ResourceDictionary and returns it, throwing when the key is
 * absent or holds something other than a Style.
 */
using System;
using Xamarin.Forms;

namespace PelvoLor
{
    class GenFunctions
    {
        public static Style GetStyleFromLocalResource(ResourceDictionary localresource, string ResourceNameKey)
        {
            if (localresource.TryGetValue(ResourceNameKey, out var foundresource) && foundresource is Style style)
            {
                return style;
            }
            throw new Exception("Style '" + ResourceNameKey + "' not found in local ResourceDictionary");
        }
    }
}
