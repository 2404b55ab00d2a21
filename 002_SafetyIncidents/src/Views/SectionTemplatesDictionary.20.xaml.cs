using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SafetyIncidents.Controls;
using SafetyIncidents.Helpers;

namespace SafetyIncidents.Views {
    public partial class SectionTemplatesDictionary : global::Xamarin.Forms.ResourceDictionary {
        private sealed partial class ah {
            /// <summary>
            /// Builds the witnesses section; its bindings resolve against the section's binding
            /// context, which must expose Title, AddPersonCommand, People and SelectPersonCommand.
            /// </summary>
            internal object LoadDataTemplate() {
                var root = new StackLayout();

                var titleLabel = new Label();
                titleLabel.SetBinding(Label.TextProperty, "Title");
                titleLabel.Style = (Style)FindResource("PageHeaderLabelStyle");
                root.Children.Add(titleLabel);

                // The 10-unit side margins inset everything below the page title, which stays full
                // width.
                var content = new StackLayout {
                    Margin = new Thickness(10, 0, 10, 0),
                    Padding = new Thickness(0, 0, 0, 5)
                };

                var detailedEntryLabel = new Label {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = Color.Black
                };
                detailedEntryLabel.SetBinding(Label.TextProperty, Translate("LblWitnessesDetailedEntry"));
                detailedEntryLabel.FontAttributes = FontAttributes.Bold;
                detailedEntryLabel.HorizontalOptions = LayoutOptions.Center;
                detailedEntryLabel.HorizontalTextAlignment = TextAlignment.Center;
                content.Children.Add(detailedEntryLabel);

                var addPersonButton = new Button();
                addPersonButton.Style = (Style)FindResource("Btn_Green_Submit");
                addPersonButton.SetBinding(Button.TextProperty, Translate("BtnTextAddPerson"));
                addPersonButton.SetBinding(Button.CommandProperty, "AddPersonCommand");
                content.Children.Add(addPersonButton);

                var witnessListLabel = new Label {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = Color.Black
                };
                witnessListLabel.SetBinding(Label.TextProperty, Translate("LblTextWitnessList"));
                witnessListLabel.FontAttributes = FontAttributes.Bold;
                content.Children.Add(witnessListLabel);

                var personList = new PersonList();
                // Selecting an entry in the witness list raises SelectPersonCommand through the
                // control.
                personList.SetBinding(PersonList.PeopleProperty, "People");
                personList.SetBinding(PersonList.SelectPersonCommandProperty, "SelectPersonCommand");
                content.Children.Add(personList);

                root.Children.Add(content);
                return root;
            }

            /// <summary>
            /// Searches parentValues in order, so the nearest ancestor's definition of a key wins;
            /// the application-wide resources are consulted only when no parent supplies it.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        object value;
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out value))
                            return value;
                        if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out value))
                            return value;
                    }
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                // A missing key yields null, so the Style casts that use this method leave the
                // default style in place rather than throwing.
                return null;
            }

            /// <summary>
            /// The translation is resolved as a binding, not a fixed string, so these labels and
            /// the button take their text from whatever TranslateExtension binds to.
            /// </summary>
            private static BindingBase Translate(string key) {
                var translation = new TranslateExtension { Text = key };
                // ProvideValue is called with a null service provider, so TranslateExtension must
                // not depend on one.
                return ((IMarkupExtension<BindingBase>)translation).ProvideValue(null);
            }
        }
    }
}
