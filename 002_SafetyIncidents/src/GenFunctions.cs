/*
 * Looks up a Style by key, either in a given ResourceDictionary or in the running application's
 * resources, and returns it only when the entry exists and is a Style.
 */
using System;
using Xamarin.Forms;
using SafetyIncidents.LocalizationResources;


namespace SafetyIncidents
{
	class GenFunctions
	{
		public static Style GetStyleFromLocalResource(ResourceDictionary localresource, string ResourceNameKey)
		{
			object untypedStyle;
			Style style;

			if (localresource.TryGetValue(ResourceNameKey, out untypedStyle))
			{
				if ((style = untypedStyle as Style) != null)
				{
					return style;
				}				
			}

			// A missing key and an entry of another type both end here, so callers get an
			// exception instead of null; the message wraps the quoted key in localized text.
			throw new System.Exception(AppResources.TxtExceptionStyle + " '" + ResourceNameKey + "' " + AppResources.TxtNotFoundRescourceDictionary);			
			
		}

		public static Style GetStyleFromApplicationResource(string ResourceNameKey)
		{
			object untypedStyle;
			Style style;

			if (Xamarin.Forms.Application.Current.Resources.TryGetValue(ResourceNameKey, out untypedStyle))
			{
				if ((style = untypedStyle as Style) != null)
				{
					return style;
				}
			}

			throw new System.Exception(AppResources.TxtExceptionStyle + " '" + ResourceNameKey + "' " + AppResources.TxtNotFoundAppResourceDict);			
		}

	}
}
