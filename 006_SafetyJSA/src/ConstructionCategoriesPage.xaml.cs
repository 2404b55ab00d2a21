/*
 * Only loads the page's XAML layout; sets no title and wires no handlers.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA
{
    public partial class ConstructionCategoriesPage : ContentPage
    {
        public ConstructionCategoriesPage()
        {
            InitializeComponent();
        }
    }
}
