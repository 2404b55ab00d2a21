/*
 * Xamarin.Forms page that resolves the shared variables service through Splat when constructed,
 * then, each time it appears, sets its Shell title view to a header fetched asynchronously from
 * that service.
 */
using System;
using PelvoLor.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Sri.Xamarin.Controls;
using PelvoLor.Helpers;
using PelvoLor.ViewModels;
using Splat;

namespace PelvoLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ObsPage : ContentPage
    {
        private readonly IVariables _Variables;

        public ObsPage()
        {
            InitializeComponent();

            // Get access to shared instance of variables 
            _Variables = Locator.Current.GetService<IVariables>();           

        }


        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The page appears before the awaited header is ready, so the title view changes only
            // once the task completes.
            Shell.SetTitleView(this, await _Variables.GetHeaderAsync());

        }

    }
}
