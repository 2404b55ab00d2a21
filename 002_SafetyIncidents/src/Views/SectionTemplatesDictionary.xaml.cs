using Sri.Xamarin.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SectionTemplatesDictionary : ResourceDictionary
    {
        /// <summary>
        /// Single dictionary built once on first access of the class; pages that merge this
        /// instance share the same converter objects and template factories instead of building a
        /// new set each time.
        /// </summary>
        public static SectionTemplatesDictionary SharedInstance { get; } = new SectionTemplatesDictionary();
        
        public SectionTemplatesDictionary ()
		{
			InitializeComponent ();
		}

        /// <summary>
        /// Each Add throws if the key is already present, so every key must stay unique; XAML
        /// lookups by these keys must match the strings exactly.
        /// </summary>
        private void InitializeComponent ()
        {
            Add("HideIfEmptyConverter", new NonEmptyStringToVisibilityConverter());
            Add("InvertBoolConverter", new InverseBoolConverter());
            // DataTemplate stores the factory method, so each section's view tree is built fresh
            // every time the template is used, not once here.
            Add("TimeLocationSection", new DataTemplate(CreateTimeLocationSection));
            Add("ActivityEffectsSection", new DataTemplate(CreateActivityEffectsSection));
            Add("InjuriesIllnessSection", new DataTemplate(CreateInjuriesIllnessSection));
            Add("FrontBodySection", new DataTemplate(CreateFrontBodySection));
            Add("BackBodySection", new DataTemplate(CreateBackBodySection));
            Add("TreatmentSection", new DataTemplate(CreateTreatmentSection));
            Add("VehicleSection", new DataTemplate(CreateVehicleSection));
            Add("OtherDamageSection", new DataTemplate(CreateOtherDamageSection));
            Add("VehicleConditionsSection", new DataTemplate(CreateVehicleConditionsSection));
            Add("ConditionsSection", new DataTemplate(CreateConditionsSection));
            Add("AccidentDiagramSection", new DataTemplate(CreateAccidentDiagramSection));
            Add("BehaviorsSection", new DataTemplate(CreateBehaviorsSection));
            Add("PhotosSection", new DataTemplate(CreatePhotosSection));
            Add("PersonsSection", new DataTemplate(CreatePersonsSection));
            Add("WitnessesSection", new DataTemplate(CreateWitnessesSection));
            Add("IncidentSummaryRedirectSection", new DataTemplate(CreateIncidentSummaryRedirectSection));
        }
    }
}
