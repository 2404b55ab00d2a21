/*
 * Builds the search screen in code over a SearchViewModel. The search bar's text and command, the
 * result list's items and selection, and the cancel button's command are bound to that view model
 * by property name, so renaming one of those properties breaks its binding without a compile
 * error. Each result row shows the item's n value, and choosing a row writes SelectedCategory back
 * two-way.
 */
using SafetyInspection.Helpers;
using SafetyInspection.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.Views
{
    /// <summary>
    /// Search of the current inspection's checklist items (route SearchPage); a found item opens
    /// its category (SearchViewModel).
    /// </summary>
    public class SearchPage : ContentPage
    {
        public SearchPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new SearchViewModel();

            // The placeholder is a one-time string lookup, not a binding like the cancel button's
            // text.
            var searchBar = new SearchBar { Placeholder = (string)LocalizationResourceManager.Instance["LblInspectionItem"] };
            searchBar.SetBinding(SearchBar.TextProperty, "SearchText", BindingMode.TwoWay);
            searchBar.SetBinding(SearchBar.SearchCommandProperty, "SearchCommand");

            var list = new ListView { HasUnevenRows = true, ItemTemplate = new DataTemplate(() =>
            {
                var name = new Label { TextColor = Color.Black, Margin = new Thickness(5) };
                name.SetBinding(Label.TextProperty, "n");
                return new ViewCell { View = name };
            }) };
            list.SetBinding(ListView.ItemsSourceProperty, "Categories");
            list.SetBinding(ListView.SelectedItemProperty, "SelectedCategory", BindingMode.TwoWay);

            var cancel = new Button { Style = (Style)Application.Current.Resources["Btn_White_Submit"] };
            // The markup extension is called from code with no service provider just to obtain the
            // translated binding for the button text.
            cancel.SetBinding(Button.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "BtnCancel" }).ProvideValue(null));
            cancel.SetBinding(Button.CommandProperty, "CancelInspectionCommand");

            Content = new StackLayout { Padding = 10, Children = { searchBar, list, cancel } };
        }
    }
}
