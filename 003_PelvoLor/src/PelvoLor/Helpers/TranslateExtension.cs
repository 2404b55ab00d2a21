using System;
using System.Resources;
using Sri.Xamarin.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoLor.Helpers
{
	[ContentProperty ("Text")]
	public class TranslateExtension : IMarkupExtension
	{
		public string Text { get; set; }
		ResourceManager resmgr = new ResourceManager ("PelvoLor.Resx.AppResources", typeof (TranslateExtension).Assembly); //Gets the namespace

		public object ProvideValue (IServiceProvider serviceProvider)
		{

            if (Text == null || Text.Contains("{") || Text.Contains("/"))
                return Text;

			var translation = resmgr.GetString (Text, SriGlobal.CurrentCulture); // Recovers the value of the translated content
			if (translation == null) {// checks if the translation is missing
#if DEBUG
				throw new ArgumentException (
					String.Format ("Key '{0}' was not found in resources '{1}' for culture '{2}'.", Text, resmgr.BaseName, SriGlobal.CurrentCulture.Name),
					"Text");
#else
				translation = Text; // returns the key as a translation when the translation is not found
#endif
			}

			return translation;
		}
	}
}
