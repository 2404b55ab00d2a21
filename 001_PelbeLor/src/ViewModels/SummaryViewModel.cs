/*
 * Backs the list of form summaries: it loads them from the REST service when the page appears and
 * reacts to a selection. A summary with a Pdf address opens that address through the dialog
 * service. Otherwise it navigates to edit the form by Id. StartNewCommand navigates to the create
 * route.
 */
using PelbeLor.Models;
using PelbeLor.Services;
using PelbeLor.Services.Routing;
using Sri.Xamarin.Extensions;
using Sri.Xamarin.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelbeLor.ViewModels
{
	public class SummaryViewModel : BaseViewModel
	{
		private FormSummary _SelectedSummary;
		private readonly IRestService _Service;
		private readonly IDialogService _Dialogs;

		public ObservableCollection<FormSummary> Summaries { get; }
		public FormSummary SelectedSummary
		{
			get { return _SelectedSummary; }
			set { SetProperty(ref _SelectedSummary, value); }
		}
		public Command StartNewCommand { get; }


		public SummaryViewModel(IRestService service, IRoutingService routing, IDialogService dialogs) : base(routing)
		{
			// Injected services are used when given, and null arguments fall back to the Splat
			// locator.
			_Service = service ?? Splat.Locator.Current.GetService<IRestService>();
			_Dialogs = dialogs ?? Splat.Locator.Current.GetService<IDialogService>();

			Summaries = new ObservableCollection<FormSummary>();

			StartNewCommand = new Command(async () => await StartNew());
		}

		public SummaryViewModel() : this(null, null, null) { } //parameterless constructor required for data-binding


		protected override async Task OnPageAppearing()
		{
			IsBusy = true;
			// The base appearing logic and the summary load run concurrently, and IsBusy stays
			// true until both finish.
			await Task.WhenAll(base.OnPageAppearing(), LoadSummaries());
			IsBusy = false;
		}

		/// <summary>
		/// Declared async void because the base method returns void, so whoever sets
		/// SelectedSummary does not wait for the URL opening or navigation awaited here.
		/// </summary>
		protected async override void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			base.OnPropertyChanged(propertyName);

			switch (propertyName)
			{
				case nameof(SelectedSummary):
					if (SelectedSummary != null)
					{
						if (!string.IsNullOrWhiteSpace(SelectedSummary.Pdf))
						{
							await _Dialogs.OpenUrl(SelectedSummary.Pdf);
						}
						else
							await Routing.EditForm(SelectedSummary.Id);
					}
					break;
			}
		}

		private async Task StartNew()
		{
			await Routing.NavigateTo("create");
		}

		private async Task LoadSummaries()
		{
			// Cleared first, so each appearance replaces the list rather than adding to it.
			Summaries.Clear();
			try
			{
				var results = await _Service.GetSummariesAsync();
				// A null or empty result leaves the list empty; an exception from the service is
				// caught below and also leaves it empty.
				if (results == null || !results.Any())
					return;
				results.ForEach(r => Summaries.Add(r));
			}
			catch
			{
			}
		}
	}
}
