using SafetyReports.ViewModels;
using Xamarin.Forms;

namespace SafetyReports.Views
{
    public class WhatNextPage : ContentPage
    {
        public WhatNextPage(CalendlyViewModel model)
        {
        }
    }
}
