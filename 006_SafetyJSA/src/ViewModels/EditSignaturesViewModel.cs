/*
 * The view model lists a topic's users, then edits one user's signature on a second page that
 * receives this same instance, so both pages share its state. The user list is reloaded from
 * DataProvider every time the list page appears. Selecting a user loads their stored signature
 * bytes. IsSignatureSaved follows the same rule as a saved photo: new bytes clear it, which
 * enables Save, while a stored signature enables Delete. Save and delete each navigate back and
 * then show a confirmation.
 */
using Sri.Xamarin.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SafetyJSA.Models;
using SafetyJSA.Services;
using Xamarin.Forms;

namespace SafetyJSA.ViewModels
{
    public class EditSignaturesViewModel : BaseViewModel
    {
        private readonly IRestService _RestService;
        private readonly IDialogService _DialogService;
        private JSAUser _SelectedSignature;
        private byte[] _SelectedSignatureBytes;
        private bool _IsSignatureSaved;

        public Models.Topic Topic { get; set; }
        public ObservableCollection<JSAUser> Signatures { get; }
        public JSAUser SelectedSignature
        {
            get => _SelectedSignature;
            set
            {
                SetProperty(ref _SelectedSignature, value);
            }
        }

        public byte[] SelectedSignatureBytes
        {
            get => _SelectedSignatureBytes;
            set
            {
                SetProperty(ref _SelectedSignatureBytes, value);
            }
        }

        public bool IsSignatureSaved
        {
            get => _IsSignatureSaved;
            set
            {
                SetProperty(ref _IsSignatureSaved, value);
            }
        }

        public Xamarin.CommunityToolkit.ObjectModel.IAsyncCommand<JSAUser> SelectSignatureCommand { get; }
        public Xamarin.CommunityToolkit.ObjectModel.IAsyncCommand SaveSignatureCommand { get; }
        public Xamarin.CommunityToolkit.ObjectModel.IAsyncCommand DeleteSignatureCommand { get; }

        public EditSignaturesViewModel(
            IRoutingService routing,
            IVariables variables,
            IRestService restService,
            IDialogService dialogService)
            : base(routing, variables)
        {
            _RestService = restService;
            _DialogService = dialogService;
            Signatures = new ObservableCollection<JSAUser>();
            // Has no can-execute check, so any listed user can be selected.
            SelectSignatureCommand = new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand<JSAUser>(SelectSignature);
            SaveSignatureCommand = new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand(SaveSignature, CanSaveSignature);
            DeleteSignatureCommand = new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand(DeleteSignature, CanDeleteSignature);
        }


        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "SelectedSignatureBytes")
            {
                IsSignatureSaved = false;
            }
            if (propertyName == "IsSignatureSaved")
            {
                EvaluateIfCommandsCanExecute();
            }
        }

        protected override async Task OnPageAppearing()
        {
            await LoadSignatures();
        }

        /// <summary>
        /// The bytes are reset first so the previous user's signature never shows. Assigning the
        /// loaded bytes drops IsSignatureSaved to false through OnPropertyChanged, so it is set to
        /// true again afterwards to mark them as the stored version. A user without a signature
        /// file leaves the bytes null, which disables both commands.
        /// </summary>
        private async Task SelectSignature(JSAUser user)
        {
            SelectedSignature = user;
            SelectedSignatureBytes = null;
            IsSignatureSaved = true;
            if (!string.IsNullOrWhiteSpace(SelectedSignature.SignatureFile))
            {
                SelectedSignatureBytes = await TryToGetBytesFromDataProvider();
                IsSignatureSaved = true;
            }

            await Routing.EditSingleSignature(this);
        }

        private bool CanSaveSignature()
        {
            return !IsSignatureSaved && SelectedSignatureBytes != null;
        }

        /// <summary>
        /// IsBusy is cleared on both paths. On success the page navigates back before the
        /// confirmation is shown, so the alert appears over the list page.
        /// </summary>
        private async Task SaveSignature()
        {
            IsBusy = true;
            var success = await TryToSaveSignatureInDataProvider();
            if (!success)
            {
                await _DialogService.DisplayAlert(LocalizationResources.AppResources.TitleErrorSaveSignature, string.Empty, LocalizationResources.AppResources.BtnOK);
                IsBusy = false;
                return;
            };
            await Routing.GoBack();
            await _DialogService.DisplayAlert(LocalizationResources.AppResources.TitleSaveSignature, string.Empty, LocalizationResources.AppResources.BtnOK);
            IsBusy = false;
        }

        private bool CanDeleteSignature()
        {
            return IsSignatureSaved && SelectedSignatureBytes != null;
        }

        /// <summary>
        /// There is no confirmation prompt here, unlike photo deletion. A failure shows an error
        /// title and stays on the page.
        /// </summary>
        private async Task DeleteSignature()
        {
            IsBusy = true;
            var success = await TryToDeleteSignatureFromDataProvider();
            if (!success)
            {
                await _DialogService.DisplayAlert(LocalizationResources.AppResources.TitleErrorDeleteSignature, string.Empty, LocalizationResources.AppResources.BtnOK);
                IsBusy = false;
                return;
            };
            await Routing.GoBack();
            await _DialogService.DisplayAlert(LocalizationResources.AppResources.TitleSuccessDeleteSignature, string.Empty, LocalizationResources.AppResources.BtnOK);
            IsBusy = false;
        }

        /// <summary>
        /// Clearing first stops reappearances from duplicating entries. A failed or empty load
        /// leaves the list empty without any message.
        /// </summary>
        private async Task LoadSignatures()
        {
            Signatures.Clear();

            var users = await TryToGetTopicUsersFromDataProvider();
            if (users == null || users.Count == 0) return;
            users.ForEach(x => Signatures.Add(x));
        }

        private async Task<List<JSAUser>> TryToGetTopicUsersFromDataProvider()
        {
            try
            {
                // Topic must be assigned before the page appears. Otherwise the exception is
                // caught and the list stays empty.
                return await DataProvider.GetTopicUsers(Topic.TopicId);
            }
            catch
            {
                return null;
            }
        }

        private void EvaluateIfCommandsCanExecute()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                SaveSignatureCommand.RaiseCanExecuteChanged();
                DeleteSignatureCommand.RaiseCanExecuteChanged();
            });
        }

        /// <summary>
        /// Returns null on any failure. The signature then appears empty and Delete stays disabled.
        /// </summary>
        private async Task<byte[]> TryToGetBytesFromDataProvider()
        {
            try
            {
                return await DataProvider.GetPhotoBytes(SelectedSignature.SignatureFile);
            }
            catch
            {
                return null;
            }
        }

        private async Task<bool> TryToSaveSignatureInDataProvider()
        {
            try
            {
                // Stores the drawn bytes under the selected user's id for this topic. Any
                // exception is reported as a failed save.
                return await DataProvider.SaveSignature(Topic.TopicId, SelectedSignature.UserId, SelectedSignatureBytes);
            }
            catch (Exception)
            {
                return false;
            }
        }
        private async Task<bool> TryToDeleteSignatureFromDataProvider()
        {
            try
            {
                return await DataProvider.DeleteSignature(Topic.TopicId, SelectedSignature.UserId);
            }
            catch
            {
                return false;
            }
        }
    }
}
