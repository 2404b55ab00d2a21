/*
 * Shows the features of one body part as checkboxes and writes the choices back. A caller fills
 * the static PassedFeatures before construction, because the constructor turns them into Items.
 * Save copies checkbox states onto the matching features and navigates back; Cancel only navigates
 * back. On disappearing, the static PageClosed event reports whether Save ran.
 */
using Sri.Xamarin.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using Sri.Xamarin.Models.Enums;
using Splat;
using System.Text.RegularExpressions;
using SafetyIncidents.LocalizationResources;

namespace SafetyIncidents.ViewModels
{
	/// <summary>
	/// Shell navigation fills BodyPart from the "part" query parameter.
	/// </summary>
	[QueryProperty("BodyPart", "part")]
	public class BodyFeaturesViewModel : BaseViewModel
	{
		#region Fields
		private readonly IVariables _Variables;
		private string _BodyPart;
		/// <summary>
		/// Set only by Save, so leaving by Cancel or the back button reports false.
		/// </summary>
		private bool _WasSaved = false;
		#endregion

		#region Properties & Event Handlers
		public static List<InjuryLocationFeature> PassedFeatures { get; set; }

		public static event EventHandler<BodyFeaturesClosedEventArgs> PageClosed;

		public string BodyPart
		{
			get { return _BodyPart; }
			set { SetProperty(ref _BodyPart, value); }
		}

        public ObservableCollection<CheckboxListItem> Items { get; }

		public IAsyncCommand SaveCommand { get; }
		public IAsyncCommand CancelCommand { get; }
		#endregion

		#region Constructors
		public BodyFeaturesViewModel(IRoutingService routing)
			: base(routing)
		{
			Items = new ObservableCollection<CheckboxListItem>();

			SaveCommand = new AsyncCommand(Save);
			CancelCommand = new AsyncCommand(Cancel);

			_Variables = Locator.Current.GetService<IVariables>();

			LoadItems();
		}

		public BodyFeaturesViewModel() : this(null) { }
        #endregion
        #region Callbacks    
		protected override Task OnPageDisappearing()
        {
            PageClosed?.Invoke(this, new BodyFeaturesClosedEventArgs(_WasSaved));

			return base.OnPageDisappearing();
		}
        #endregion

		#region Methods
		private void LoadItems()
		{
			// Nothing is added when PassedFeatures is null or empty, or Items already has entries.
			if (PassedFeatures != null && PassedFeatures.Count > 0 && Items.Count == 0)
			{
				PassedFeatures.ForEach(x =>
				{
					// Value carries the feature id that Save uses to find the feature again.
					Items.Add(new CheckboxListItem
					{
						Value = x.InjuryLocationFeatureId,
						Label = _Variables.SelectedApp == (int)AppSubscriptionValue.IncidentIQ ? GetKeyValueFromResource(x.Name) : x.Name,
						IsChecked = x.Selected,
						Color = _Variables.IsValvoToEHS ? CheckboxColor.OrangeRed : CheckboxColor.Red
					});
				});
			}
		}

		private string GetKeyValueFromResource(string featuresName)
		{
			// Strips whitespace to form the resource key, e.g. "Left Arm" becomes "LeftArm"; a
			// missing or empty resource returns the name unchanged.
			if (!string.IsNullOrEmpty(AppResources.ResourceManager.GetString(Regex.Replace(featuresName, "\\s+", "", RegexOptions.None, TimeSpan.FromMilliseconds(2)))))
			{
				return AppResources.ResourceManager.GetString(Regex.Replace(featuresName, "\\s+", "", RegexOptions.None, TimeSpan.FromMilliseconds(2)));
			}
			else
			{
				return featuresName;
			}
		}

		private Task Save()
		{
			// Update the selected flag for each of the features
			foreach (CheckboxListItem checkbox in Items)
			{
				// Features are updated in place, so the caller sees the changes through its own
				// list.
				InjuryLocationFeature feature = PassedFeatures.FirstOrDefault(x => x.InjuryLocationFeatureId == checkbox.Value);
				if (feature != null)
				{
					feature.Selected = checkbox.IsChecked;
				}
			}

			_WasSaved = true;

			// Go back to the previous page
			return Routing.GoBack();
		}

		private Task Cancel()
		{
			// Go back to the previous page
			return Routing.GoBack();
		}
		#endregion
	}

	public class BodyFeaturesClosedEventArgs : EventArgs
	{
		public bool WasSaved { get; }

		public BodyFeaturesClosedEventArgs(bool wasSaved)
		{
			WasSaved = wasSaved;
		}
	}
}
