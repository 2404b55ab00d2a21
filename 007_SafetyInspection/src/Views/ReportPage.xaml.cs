/*
 * Sets up a Xamarin.Forms page that hides its navigation bar, exposes ReportView as its scroll
 * view, and passes itself to a view model implementing IHasScrollViewModel. Button size and text
 * are adjusted for platform and language.
 */
using Splat;
using Locator = Splat.Locator;
using System;
using SafetyInspection.ViewModels;
using SafetyInspection.Helpers;
using Xamarin.Forms;
using SafetyReports.Services;

namespace SafetyInspection.Views
{
    public partial class ReportPage : ContentPage, IHasScrollView
    {
        private readonly IVariables _Variables;

        ScrollView IHasScrollView.SView => ReportView;

        protected override void OnBindingContextChanged()
        {        
            // Other binding contexts get no reference to the page.
            if (BindingContext is IHasScrollViewModel x)
                x.View = this;

            base.OnBindingContextChanged();
        }

        public ReportPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            // Must be resolved before SetElementSize, which reads it.
            _Variables = Locator.Current.GetService<IVariables>();

            InitializeComponent();
            // Runs after InitializeComponent, which creates the buttons it changes.
            SetElementSize();
        }


        private void SetElementSize()
        {
            // Only non-English phones on Android get 60-unit-tall buttons.
            if (!_Variables.IsEnglish() && !_Variables.IsTablet() && _Variables.IsAndroid())
            {
                BtnPreviewReport.HeightRequest = 60;
                BtnSubmitReport.HeightRequest = 60;
            }

            if (_Variables.IsAndroid())
                BtnPreviewReport.Text = SafetyReports.Resources.AppResources.BtnPreviewReport.ToUpper();
        }
    }
}
