/*
 * Defines a Xamarin.Forms view built from compiled XAML that takes a collection of Person items
 * and an async command over a Person through bindable properties, so a page can supply both by
 * data binding.
 */
using System.Collections.ObjectModel;
using SafetyIncidents.Models;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PersonList : ContentView
    {
        /// <summary>
        /// Created without a default value or change callback, so People stays null until a binding
        /// or setter assigns it.
        /// </summary>
        public static readonly BindableProperty PeopleProperty = BindableProperty.Create(nameof(People), typeof(ObservableCollection<Person>), typeof(PersonList));
        public static readonly BindableProperty SelectPersonCommandProperty = BindableProperty.Create(nameof(SelectPersonCommand), typeof(IAsyncCommand<Person>), typeof(PersonList));

        public ObservableCollection<Person> People
        {
            get => (ObservableCollection<Person>)GetValue(PeopleProperty);
            set => SetValue(PeopleProperty, value);
        }

        public IAsyncCommand<Person> SelectPersonCommand
        {
            get => (IAsyncCommand<Person>)GetValue(SelectPersonCommandProperty);
            set => SetValue(SelectPersonCommandProperty, value);
        }

        public PersonList() =>
            InitializeComponent();
    }
}
