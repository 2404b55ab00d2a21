/*
 * Compiled XAML resource dictionary with one static instance that callers can share.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HeaderOfflineStyleGeneral : ResourceDictionary
	{
		public static HeaderOfflineStyleGeneral SharedInstance { get; } = new HeaderOfflineStyleGeneral();

		public HeaderOfflineStyleGeneral ()
		{
			// Loads the entries declared in the XAML into this dictionary.
			InitializeComponent ();
		}
	}
}
