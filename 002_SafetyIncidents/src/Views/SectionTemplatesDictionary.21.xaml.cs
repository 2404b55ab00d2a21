using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SectionTemplatesDictionary : ResourceDictionary
    {
        public SectionTemplatesDictionary()
        {
            InitializeComponent();
        }

        private DataTemplate CreatePageHeaderTemplate()
        {
            // The factory runs once per realised item, so each header gets its own Label bound to
            // the item's Title.
            return new DataTemplate(() =>
            {
                var headerLabel = new Label();
                headerLabel.SetBinding(Label.TextProperty, "Title");
                headerLabel.Style = FindStyle("PageHeaderLabelStyle");

                var layout = new StackLayout();
                layout.Children.Add(headerLabel);
                return layout;
            });
        }

        /// <summary>
        /// Looks in this dictionary first, then in the application resources, so a local style of
        /// the same key wins; returns null when neither has the key or the value is not a Style.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (TryGetValue(key, out object value))
                return value as Style;

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;

            return null;
        }
    }
}
