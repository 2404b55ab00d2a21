#region References

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using PelbeLor.Services.Routing;
using Splat;
using Sri.Xamarin.Models;
using Xamarin.Forms;

#endregion

namespace PelbeLor.ViewModels
{
	/// <summary>
	///     Base ViewModel for all application ViewModels.
	/// </summary>
	public class BaseViewModel : INotifyPropertyChanged
	{
		#region Constructor

		/// <summary>
		///     Initializes a new instance of the <see cref="BaseViewModel" /> class.
		/// </summary>
		/// <param name="routing">Handler for push and pop of pages.</param>
		public BaseViewModel(IRoutingService routing)
		{
			// Each command wraps an async lambda, so Execute returns before the task finishes and
			// exceptions from an override go unobserved by the caller.
			PageAppearingCommand = new Command(async () => await OnPageAppearing());
			PageDisappearingCommand = new Command(async () => await OnPageDisappearing());
			BackButtonCommand = new Command(async source => await OnBackButton(source));

			// A null argument falls back to the Splat locator, so the parameterless path works as
			// long as the service was registered before construction.
			Routing = routing ?? Locator.Current.GetService<IRoutingService>();
		}

		#endregion

		#region Fields

		private bool _IsBusy;
		private string _Title = string.Empty;

		#endregion

		#region Properties

		/// <summary>
		///     Is this page busy navigating
		/// </summary>
		public bool IsBusy
		{
			get => _IsBusy;
			set => SetProperty(ref _IsBusy, value);
		}

		/// <summary>
		///     Title of the view/page
		/// </summary>
		public string Title
		{
			get => _Title;
			set => SetProperty(ref _Title, value);
		}

		/// <summary>
		///     Command to run when the page appears.
		/// </summary>
		public Command PageAppearingCommand { get; }

		/// <summary>
		///     Command to run when the page disappears.
		/// </summary>
		public Command PageDisappearingCommand { get; }

		/// <summary>
		///     Command to run when the user uses the back button.
		/// </summary>
		public Command BackButtonCommand { get; }

		/// <summary>
		///     The advertisements to show on this page.
		/// </summary>
		public ObservableCollection<AdvertisementItem> Advertisements
		{
			get
			{
				if (_Advertisements == null)
				{
					_Advertisements = new ObservableCollection<AdvertisementItem>();
				}

				return _Advertisements;
			}
		}
		/// <summary>
		/// The backing field is static, so every view model shares one collection; ads loaded on
		/// any page appear on all pages.
		/// </summary>
		private static ObservableCollection<AdvertisementItem> _Advertisements;

		/// <summary>
		///     Handler for push and pop of pages.
		/// </summary>
		protected IRoutingService Routing { get; }

		#endregion

		#region Methods

		/// <summary>
		///     Asynchronous Method to run when the page appears. Downloads advertisements if they haven't already been downloaded.
		/// </summary>
		protected virtual async Task OnPageAppearing()
		{
			// Ad loading runs on every appearance, but LoadAdvertisements returns at once when the
			// shared list already has items.
			await LoadAdvertisements();
		}

		/// <summary>
		///     Asynchronous Method to run when the page disappears.
		/// </summary>
		protected virtual Task OnPageDisappearing()
		{
			// An empty task gives overrides a base to await.
			return Task.Run(() => { });
		}

		/// <summary>
		///     Asynchronous Method that runs when the back button is pressed.
		/// </summary>
		/// <param name="source">Source command the user clicked.</param>
		protected virtual async Task OnBackButton(object source)
		{
			// Only commands whose parameter is a BackNavigationSource trigger navigation; any
			// other parameter, including null, does nothing.
			if (source is BackNavigationSource)
			{
				var backNavigationSource = (BackNavigationSource)source;
				await Routing.GoBack();
			}
		}

		/// <summary>
		///     Determines if the property has changed and raises the PropertyChanged event.
		/// </summary>
		/// <typeparam name="T">Type of property.</typeparam>
		/// <param name="backingStore">The property variable.</param>
		/// <param name="value">The new value to assign to the property variable.</param>
		/// <param name="propertyName">
		///     The name of the property.  <br />
		///     Leave empty to autofill.
		/// </param>
		/// <param name="onChanged">The optional function to fire when the value changes.</param>
		/// <returns>Returns a value indicating whether the value changed.</returns>
		protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
		{
			// Equal values return false without raising PropertyChanged, so bindings and the
			// onChanged callback only fire on a real change.
			if (EqualityComparer<T>.Default.Equals(backingStore, value))
			{
				return false;
			}

			backingStore = value;

			// The callback runs after the field is stored and before the event, so handlers of
			// either see the new value.
			onChanged?.Invoke();

			OnPropertyChanged(propertyName);
			return true;
		}

		/// <summary>
		///     Download the advertisements if they haven't already been downloaded.
		/// </summary>
		private async Task LoadAdvertisements()
		{
			// A non-empty shared list counts as loaded; there is no refresh once any ad has been
			// added.
			if (Advertisements.Count > 0)
			{
				return;
			}

			var advertisementProvider = Locator.Current.GetService<IAdvertisementProvider>();

			// Any failure from the provider, including a missing registration, is swallowed, and
			// the page shows whatever ads were added before the failure.
			try
			{
				var advertisements = await advertisementProvider.GetAll();
				advertisements.ForEach(x => Advertisements.Add(x));
			}
			catch
			{
			}
		}

		#endregion

		#region Events

		/// <summary>
		///     Occurs when the value of a property changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		///     Raises the PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">
		///     The name of the property.  <br />
		///     Leave empty to autofill.
		/// </param>
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

		#endregion
	}
}
