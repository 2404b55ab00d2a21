/*
 * Page that binds to an ItemsViewModel built from the injected navigation service; each time the
 * page appears, it sets the shell title view from the Splat-resolved variables service, then
 * notifies the view model.
 */
using System;
using BrilaRio.Models;
using BrilaRio.ViewModels;
using Xamarin.Forms;
using BrilaRio.Services;
using BrilaRio.Services.EHS;
using Splat;

namespace BrilaRio.Views
{
    public partial class ItemsPage : ContentPage
    {
        ItemsViewModel _viewModel;
        readonly IVariables _Variables = Locator.Current.GetService<IVariables>();

        public ItemsPage(IAppNavigation _AppNav)
        {
            InitializeComponent();

            BindingContext = _viewModel = new ItemsViewModel(_AppNav);

        }
        async protected override void OnAppearing()
        {
            // The header is awaited first, so the base call and the view model's OnAppearing run
            // only after it arrives.
            Shell.SetTitleView(this, await _Variables.GetHeaderAsync());
            base.OnAppearing();
            _viewModel.OnAppearing();
        }
    }
}
