using Newtonsoft.Json;
using SafetyInspection.Controls;
using SafetyInspection.Controls.Modals;
using SafetyInspection.EventArguments;
using SafetyInspection.Helpers;
using SafetyInspection.Managers.LanguageService;
using SafetyInspection.Models.Dtos;
using SafetyInspection.Models.Entities;
using SafetyInspection.Models.Responses;
using SafetyInspection.ViewModels;
using SafetyReports.Managers;
using SafetyReports.Models;
using SafetyReports.Models.Enums;
using SafetyReports.Resources;
using SafetyReports.Services.ApiProxies;
using SafetyReports.Services.ApiProxies.RequestModels.Defaults;
using SafetyReports.ViewModels;
using Sri.Xamarin.Extensions;
using Sri.Xamarin.ImageService;
using Sri.Xamarin.Models.Enums;
using Sri.Xamarin.Services;
using Sri.Xamarin.Services.Logger;
using Sri.Xamarin.Services.ToastNotificationService;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SafetyInspection.Views
{
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Bindable property named "CheckboxColor" with a null default, so the page has no checkbox
        /// colour until one is bound. It is one-way: a value set on the page is never written back
        /// to the source.
        /// </summary>
        public static readonly BindableProperty CheckboxColorProperty = BindableProperty.Create("CheckboxColor", typeof(CheckboxColor), typeof(LoginPage), null, BindingMode.OneWay);
    }

    public class MasterAccount
    {
        /// <summary>
        /// The JSON keys are single letters, so renaming a C# property leaves deserialization
        /// intact, but changing a key string stops that field from being read.
        /// </summary>
        [JsonProperty("a")]
        public string accountId { get; set; }

        [JsonProperty("n")]
        public string name { get; set; }

        /// <summary>
        /// Holds the raw string from the server; nothing here converts it to a boolean.
        /// </summary>
        [JsonProperty("act")]
        public string active { get; set; }
    }
}
