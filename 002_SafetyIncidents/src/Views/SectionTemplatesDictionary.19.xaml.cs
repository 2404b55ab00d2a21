using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Sri.Xamarin.Controls;

using SafetyIncidents.Controls;
using SafetyIncidents.Helpers;

namespace SafetyIncidents.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SectionTemplatesDictionary : ResourceDictionary
    {

        /// <summary>
        /// Builds the person/claimant section as a DataTemplate body: title header, then an inset
        /// block with the add button, the list heading and the person list. Every binding path
        /// resolves against the template's BindingContext.
        /// </summary>
        public object LoadDataTemplate_2()
        {
            var layout = new StackLayout();
            // The cast throws if the application resources lack this key or it holds something
            // other than a Style.
            var header = new Label { Style = (Style)Application.Current.Resources["PageHeaderLabelStyle"] };
            header.SetBinding(Label.TextProperty, new Binding("Title"));
            layout.Children.Add(header);

            var spacer = new StackLayout { Margin = new Thickness(10, 0, 10, 0), Padding = new Thickness(0, 0, 0, 5) };

            var addPersonBtn = new Button { Style = (Style)Application.Current.Resources["Btn_Green_Submit"] };
            // The translate extension yields a binding, so the caption is bound rather than set
            // once.
            addPersonBtn.SetBinding(Button.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "BtnTextAddPerson" }).ProvideValue(null));
            addPersonBtn.SetBinding(Button.CommandProperty, new Binding("AddPersonCommand"));
            spacer.Children.Add(addPersonBtn);

            var lblPersonClaimantList = new Label { FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), TextColor = Color.Black };
            lblPersonClaimantList.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "LblPersonClaimantList" }).ProvideValue(null));
            lblPersonClaimantList.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
            spacer.Children.Add(lblPersonClaimantList);

            var personList = new PersonList();
            personList.SetBinding(PersonList.PeopleProperty, new Binding("People"));
            personList.SetBinding(PersonList.SelectPersonCommandProperty, new Binding("SelectPersonCommand"));
            spacer.Children.Add(personList);

            // Added last so the inset block appears below the header.
            layout.Children.Add(spacer);

            return layout;
        }
    }
}
