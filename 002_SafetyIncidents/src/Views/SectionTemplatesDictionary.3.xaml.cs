using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using SafetyIncidents.Controls;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using SafetyIncidents.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Net.Mime.MediaTypeNames;

namespace SafetyIncidents.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SectionTemplatesDictionary : ResourceDictionary
    {
    }
}
