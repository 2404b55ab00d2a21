/*
 * Adds INotifyDataErrorInfo validation to a section by running Rules against the object that
 * Section returns. HasErrors is recomputed on every read and is true when any rule yields a
 * result. GetErrors returns the results for one named property.
 */
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using SafetyIncidents.ViewModels.Validation;
using System.Collections;
using System.ComponentModel;
using System.Linq;

namespace SafetyIncidents.ViewModels.Sections
{
    public abstract class ValidatingSectionBase<T> : SectionBase, INotifyDataErrorInfo where T : SectionBase
    {
        public abstract T Section { get; }
        protected RuleCollection<T> Rules { get; } = new RuleCollection<T>();
        public bool HasErrors => CalculateHasErrors();

        protected ValidatingSectionBase(Incident incident, AccountSettings accountSettings, IRestService restService) : base(incident, accountSettings, restService)
        {
        }

        protected bool CalculateHasErrors()
        {
            return Rules.Apply(Section).Any();
        }

        public IEnumerable GetErrors(string propertyName)
        {
            return Rules.Apply(Section, propertyName);
        }
    }
}
