using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Controls;

namespace SafetyJSA
{
    public partial class ConstructionCategoriesPage : ContentPage
    {
        public ConstructionCategoriesPage()
        {
            // No Title is set in code, so any title comes from the XAML.
            InitializeComponent();
        }
    }
}
