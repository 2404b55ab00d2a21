/*
 * Builds the language picker for the settings screen and applies the user's choice. On appearing,
 * the list is rebuilt, and a selection is restored from the stored preference or from the current
 * culture. Each assignment to SelectedLanguage goes through the OnPropertyChanged override into
 * OnChangeLanguage. That method stores the value and, when the value changed, switches the culture
 * and replaces the main page.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using BrilaRio.Models;
using BrilaRio.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Essentials;
using Sri.Xamarin.Models;
using System.Text;
using BrilaRio.Resources;
using Xamarin.CommunityToolkit.Helpers;
using BrilaRio.Helpers;
using Splat;

namespace BrilaRio.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        private IAppNavigation _AppNav;
        public ObservableCollection<DropDownListItem> Languages {get;}
        public Command LoadItemsCommand { get; }

        private DropDownListItem _SelectedLanguage;
        public DropDownListItem SelectedLanguage { get { return _SelectedLanguage; } set { SetProperty(ref _SelectedLanguage, value); } }
        
        private string _PreferedLanguage;
        public string PreferedLanguage { get { return _PreferedLanguage; } set { SetProperty(ref _PreferedLanguage, value); } }
        
        public SettingsViewModel(IAppNavigation AppNav) : base(AppNav)
        {
            Languages = new ObservableCollection <DropDownListItem>();
            // The field is resolved from the Splat locator, whatever AppNav argument was passed;
            // the argument only reaches the base class.
            _AppNav = Locator.Current.GetService<IAppNavigation>();
        }
        public SettingsViewModel() : this(null)
        {

        }

        public void OnAppearing()
        {
            LoadLanguage();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            switch (propertyName)
            {
                case nameof(SelectedLanguage):
                    OnChangeLanguage();
                    break;
                default:
                    break;
            }
        }

        private void LoadLanguage()
        {
            Languages.Clear();
            foreach (var item in EnumExtensions.GetLanguageList())
            {
                DropDownListItem languageItem = new DropDownListItem();
                // Value must be a culture name: it is matched against two-letter ISO codes and
                // later passed to CultureInfo.GetCultureInfo.
                languageItem.Value= item.Value.ToString();
                // The display text is looked up in the resources by the enum key name, and the raw
                // key name is shown when no resource exists.
                languageItem.Text = AppResources.ResourceManager.GetString(item.Key.ToString()) ?? item.Key.ToString();
                Languages.Add(languageItem);
            }
            
            if(Preferences.Get("UserPreferedLanguage", null) != null)
            {
            PreferedLanguage = Preferences.Get("UserPreferedLanguage", null);
            // Single throws if the stored value is not in Languages or appears more than once.
            SelectedLanguage = Languages.Single(pro => pro.Value == PreferedLanguage);

            }
            else{
                // Leaves no selection if the device language is not in the supported list.
                SelectedLanguage = Languages.SingleOrDefault(pro => pro.Value == Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current.CurrentCulture.TwoLetterISOLanguageName);
            }
            
        }


        private void OnChangeLanguage()
        {
            // Read before the write below, so the comparison at the end sees the old value. On
            // first run it is null, so any selection counts as a change.
            var previousLanguage = Preferences.Get("UserPreferedLanguage", null);
            if(Preferences.Get("UserPreferedLanguage", null) != null)
            {
                Preferences.Set("UserPreferedLanguage", SelectedLanguage.Value);
                PreferedLanguage = Preferences.Get("UserPreferedLanguage", null);
                SelectedLanguage = Languages.Single(pro => pro.Value == PreferedLanguage);
            }
            else{
                Preferences.Set("UserPreferedLanguage", SelectedLanguage.Value);
                SelectedLanguage = Languages.Single(pro => pro.Value == SelectedLanguage.Value);
            }
            
            // Restoring a stored choice in LoadLanguage matches the old value, so it does not
            // rebuild the shell. A first-run pick from the current culture does differ and
            // triggers the rebuild.
            if(previousLanguage != SelectedLanguage.Value){
                BrilaRio.Helpers.LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo(SelectedLanguage.Value));
                Application.Current.MainPage = new AppShell(true);
            }
        }


    }
}
