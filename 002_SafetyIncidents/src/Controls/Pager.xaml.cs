/*
 * A Xamarin.Forms view that turns a bound Items collection and a SelectedItem into DotCollection,
 * one boolean per item that is true where the item equals the selection, for page indicator dots.
 * Setting either property rebuilds the whole list. NextCommand and PreviousCommand are stored as
 * bindable properties, and a button click raises PageChanged.
 */
namespace SafetyIncidents.Controls
{
    using System;
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pager : ContentView
    {
        /// <summary>
        /// The callback runs only when the property is assigned a different collection, so adding
        /// to or removing from the same collection leaves the dots unchanged.
        /// </summary>
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(
            "Items",
            typeof(ICollection),
            typeof(Pager),
            propertyChanged: ItemsPropertyChanged);

        private static void ItemsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as Pager).OnItemsChanged();
        }

        public ICollection Items
        {
            get { return (ICollection)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            "SelectedItem",
            typeof(object),
            typeof(Pager),
            propertyChanged: SelectedItemPropertyChanged);

        /// <summary>
        /// Shares the rebuild with Items, so the true entry moves to the newly selected item.
        /// </summary>
        private static void SelectedItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as Pager).OnItemsChanged();
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public static readonly BindableProperty NextCommandProperty = BindableProperty.Create(
            "NextCommand",
            typeof(ICommand),
            typeof(Pager),
            (ICommand)null);

        public ICommand NextCommand
        {
            get { return (ICommand)GetValue(NextCommandProperty); }
            set { SetValue(NextCommandProperty, value); }
        }

        public static readonly BindableProperty PreviousCommandProperty = BindableProperty.Create(
            "PreviousCommand",
            typeof(ICommand),
            typeof(Pager),
            (ICommand)null);

        public ICommand PreviousCommand
        {
            get { return (ICommand)GetValue(PreviousCommandProperty); }
            set { SetValue(PreviousCommandProperty, value); }
        }

        public ObservableCollection<bool> DotCollection { get; }

        public Pager()
        {
            // Assigned before InitializeComponent, so the collection already exists while the XAML
            // is loaded.
            DotCollection = new ObservableCollection<bool>();
            InitializeComponent();
        }

        /// <summary>
        /// Example: Items {A, B, C} with SelectedItem B gives false, true, false. Null or empty
        /// Items leaves no dots, and items that are equal to each other and to the selection each
        /// get true.
        /// </summary>
        private void OnItemsChanged()
        {
            DotCollection.Clear();
            if (Items == null)
                return;
            foreach (var item in Items)
                DotCollection.Add(item.Equals(SelectedItem));
        }

        public event EventHandler<EventArgs> PageChanged;
        /// <summary>
        /// Only reports the click. SelectedItem is not changed here, so listeners must update it
        /// themselves.
        /// </summary>
        private void PagerButton_Clicked(object sender, EventArgs e)
        {
            PageChanged?.Invoke(this, new EventArgs());
        }
    }
}
