/*
 * Builds the section list for one incident, using the account settings and a REST service passed
 * in on each call.
 */
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using System.Collections.Generic;

namespace SafetyIncidents.ViewModels.Sections
{
    public interface ISectionFactory
    {
        List<SectionBase> GetSectionsForIncident(Incident incident, AccountSettings accountSettings, IRestService restService);
    }
}
