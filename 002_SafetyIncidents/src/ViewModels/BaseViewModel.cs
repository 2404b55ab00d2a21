/*
 * Shared base for the app's view models: property setters go through SetProperty so bindings are
 * notified only on real changes, and page appearing, disappearing and back-button commands forward
 * to overridable callbacks. A routing service is held for navigation.
 */
using Sri.Xamarin.Models;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Splat;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using SafetyIncidents.Services;
using System;

namespace SafetyIncidents.ViewModels
{
	public class BaseViewModel : INotifyPropertyChanged
	{        
		#region Fields
		private bool _IsBusy = false;
        private string _Title = string.Empty;
        /// <summary>
        /// Static, so every view model instance shares one advertisement collection, created on
        /// first read of Advertisements.
        /// </summary>
        private static ObservableCollection<AdvertisementItem> _Advertisements;
		#endregion

		#region Properties
		public bool IsBusy
		{
			get { return _IsBusy; }
			set { SetProperty(ref _IsBusy, value); }
		}

		public string Title
		{
			get { return _Title; }
			set { SetProperty(ref _Title, value); }
		}

		public IAsyncCommand PageAppearingCommand { get; }
        public IAsyncCommand PageDisappearingCommand { get; }
		public IAsyncCommand<BackNavigationSource?> BackButtonCommand { get; }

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

        protected IRoutingService Routing { get; }
		#endregion

		#region Constructors
		public BaseViewModel(IRoutingService routing)
		{
			this.PageAppearingCommand = new AsyncCommand(OnPageAppearing);
            this.PageDisappearingCommand = new AsyncCommand(OnPageDisappearing);
			this.BackButtonCommand = new AsyncCommand<BackNavigationSource?>(OnBackButton);

            // A null routing argument falls back to the Splat service locator, so parameterless
            // constructors can pass null.
            this.Routing = routing ?? Locator.Current.GetService<IRoutingService>();
        }
		#endregion

		#region Callbacks
		protected virtual Task OnPageAppearing()
		{
			return Task.Run(() => { });
        }

        protected virtual Task OnPageDisappearing()
        {
            return Task.Run(() => { });
        }

		/// <summary>
		/// A null source does nothing; any non-null source navigates back.
		/// </summary>
		protected virtual async Task OnBackButton(BackNavigationSource? source)
		{
            if (source is not null)
			{
				await Routing.GoBack();
			}
        }
        #endregion

        #region Methods
        /// <summary>
        /// Compares with the type's default equality comparer; on a change it stores the value,
        /// runs onChanged before raising PropertyChanged, and returns true. Example: setting IsBusy
        /// to true while already true returns false and raises nothing.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, 
			[CallerMemberName] string propertyName = "",
			Action onChanged = null)
		{
			if (EqualityComparer<T>.Default.Equals(backingStore, value))
				return false;

			backingStore = value;
			onChanged?.Invoke();
			OnPropertyChanged(propertyName);
			return true;
		}
		#endregion

		#region INotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			// Copying the delegate to a local means a handler removed after the null check cannot
			// cause a null invocation.
			var changed = PropertyChanged;
			if (changed == null)
				return;

			changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}
