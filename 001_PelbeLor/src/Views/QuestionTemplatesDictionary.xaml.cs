/*
 * Defines a XAML-compiled resource dictionary whose entries come from its markup, and exposes one
 * shared instance created when the type initializes.
 */
using PelbeLor.Helpers;
using PelbeLor.Templates;
using Sri.Xamarin.Behaviors;
using Sri.Xamarin.Controls;
using Sri.Xamarin.Models.Enums;
using PelbeLor.LocalizationResources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeLor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QuestionTemplatesDictionary : ResourceDictionary
    {
        public static QuestionTemplatesDictionary SharedInstance { get; } = new QuestionTemplatesDictionary();

        public QuestionTemplatesDictionary()
		{
            // Loads the markup-defined entries; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
