/*
 * Content view whose layout comes from its paired XAML, compiled at build time.
 */
using Sri.Xamarin.Controls;
using Sri.Xamarin.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA.Views.Edit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsersContent : ContentView
    {
        /// <summary>
        /// InitializeComponent builds the XAML-defined children; without it the view stays empty.
        /// </summary>
        public UsersContent() { InitializeComponent(); }
    }
}
