/*
 * Code behind for the incident summary page. Once the XAML tree is built, the constructor gives
 * three bindable layouts the same kind of item template, so every attached photo in any of the
 * three lists shows as an image bound to its item's File.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents.Views
{
    /// <summary>
    /// code behind for IncidentSummaryPage.
    /// </summary>
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class IncidentSummaryPage : global::Xamarin.Forms.ContentPage
    {
        public IncidentSummaryPage()
        {
            InitializeComponent();
            // Each layout gets its own template instance from the factory. Every item must expose
            // a File property that an Image can use as its Source.
            BindableLayout.SetItemTemplate(PhotosList, CreateFileImageTemplate());
            BindableLayout.SetItemTemplate(VehiclePhotosList, CreateFileImageTemplate());
            BindableLayout.SetItemTemplate(OtherDamagePhotosList, CreateFileImageTemplate());
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void __InitComponentRuntime ()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml (this, typeof(global::SafetyIncidents.Views.IncidentSummaryPage));
            FauxPager = this.FindByName<global::Xamarin.Forms.Grid> ("FauxPager");
            PreviousSectionButton = this.FindByName<global::Xamarin.Forms.ImageButton> ("PreviousSectionButton");
            BackToHomeButton = this.FindByName<global::Xamarin.Forms.Button> ("BackToHomeButton");
        }

        /// <summary>
        /// Item template for attached images: shows the item's File as an image.
        /// </summary>
        private static global::Xamarin.Forms.DataTemplate CreateFileImageTemplate ()
        {
            return new global::Xamarin.Forms.DataTemplate (() => {
                var image = new global::Xamarin.Forms.Image ();
                image.SetBinding (global::Xamarin.Forms.Image.SourceProperty, "File");
                // The margin is 5 on the left, right and bottom and 0 on top, and the width is
                // requested at 200.
                image.Margin = new global::Xamarin.Forms.Thickness (5, 0, 5, 5);
                image.WidthRequest = 200;
                return image;
            });
        }
    }
}
