/*
 * Holds a chemical's name and description for a display page. Both setters go through SetProperty
 * so bound views update, and nothing here loads data, so the caller must fill them.
 */
using SafetyJSA.Services;
using SafetyJSA.Utilities;
using SafetyJSA.Models;

namespace SafetyJSA.ViewModels.Chemical
{
    public class DisplayChemicalViewModel : BaseViewModel
    {
        string _Name;
        public string Name
        {
            get => _Name;
            set => SetProperty(ref _Name, value);
        }

        string _Description;
        public string Description
        {
            get => _Description;

            set => SetProperty(ref _Description, value);
        }

        public DisplayChemicalViewModel(IRoutingService routing, IVariables variables) : base(routing, variables)
        {
        }

        public DisplayChemicalViewModel() : this(null, null) { }
    }
}
