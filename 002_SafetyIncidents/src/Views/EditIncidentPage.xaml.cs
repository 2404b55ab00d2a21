using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditIncidentPage : ContentPage
    {
        /// <summary>
        /// Also creates the view model the XAML sets as this page's binding context.
        /// </summary>
        public EditIncidentPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Scrolls back to the top on each section change, so the next section's form is never
        /// shown from the old scroll offset.
        /// </summary>
        async void Pager_PageChanged(object sender, EventArgs e)
        {
            await MainScrollView.ScrollToAsync(0, 0, false);
        }
    }
}
