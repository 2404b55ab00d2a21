/*
 * A reusable Xamarin.Forms view that takes a collection of injury-location lists and an async
 * command as bindable properties, and builds its layout from compiled XAML in the constructor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SafetyIncidents.Models;

namespace SafetyIncidents.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BodyImage : ContentView
	{
        /// <summary>
        /// Two-way binding with a null default, so a bound Locations may be unset until the page
        /// supplies a collection.
        /// </summary>
        public static readonly BindableProperty LocationsProperty =
            BindableProperty.Create("Locations", typeof(ObservableCollection<List<InjuryLocation>>), typeof(BodyImage), null, BindingMode.TwoWay);
        public ObservableCollection<List<InjuryLocation>> Locations
        {
            get { return (ObservableCollection<List<InjuryLocation>>)GetValue(LocationsProperty); }
            set { SetValue(LocationsProperty, value); }
        }

		/// <summary>
		/// Also defaults to null, so nothing runs until a command is bound.
		/// </summary>
		public static readonly BindableProperty BodyPartSelectedCommandProperty =
			BindableProperty.Create("BodyPartSelectedCommand", typeof(IAsyncCommand<InjuryLocation>), typeof(BodyImage), null, BindingMode.TwoWay);
		public IAsyncCommand<InjuryLocation> BodyPartSelectedCommand
		{
			get { return (IAsyncCommand<InjuryLocation>)GetValue(BodyPartSelectedCommandProperty); }
			set { SetValue(BodyPartSelectedCommandProperty, value); }
		}

        public BodyImage()
        {
            // This must run first, because the XAML-defined elements don't exist until it loads
            // them.
            InitializeComponent();
        }
    }
}
