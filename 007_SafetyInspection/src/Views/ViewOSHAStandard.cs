using Xamarin.Forms;

namespace SafetyInspection.Views
{
    public class ViewOSHAStandard : ContentPage
    {
        public static string Header;
        public static string OSHAURL;
        public static string Standard;
    }
}
