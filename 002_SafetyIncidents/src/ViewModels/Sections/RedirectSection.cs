/*
 * Adds nothing to SectionBase. Because it is abstract, SectionFactory skips it when looking for
 * sections to build.
 */
using SafetyIncidents.Models;
using SafetyIncidents.Services;

namespace SafetyIncidents.ViewModels.Sections
{
    public abstract class RedirectSection : SectionBase
    {
        protected RedirectSection(Incident incident, AccountSettings accountSettings, IRestService restService)
            : base(incident, accountSettings, restService)
        {

        }
    }
}
