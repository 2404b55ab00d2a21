/*
 * Builds the sections for an incident: a new instance of each public concrete section whose
 * AppliesTo accepts the incident type, in SortOrder order. The section classes are found by
 * reflection once and kept as template instances in a static list that all factories share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafetyIncidents.Models;
using SafetyIncidents.Services;

namespace SafetyIncidents.ViewModels.Sections
{
    public class SectionFactory : ISectionFactory
    {
        private static IReadOnlyList<SectionBase> _SectionTypes;

        public SectionFactory()
        {
            if (_SectionTypes == null)
                GetAllSectionTypes();
        }

        public List<SectionBase> GetSectionsForIncident(Incident incident, AccountSettings accountSettings, IRestService restService)
        {
            // For a Vehicle incident, OtherDamageSection (35) comes before PhotosSection (50), and
            // PersonsSection is skipped.
            return _SectionTypes
                       .Where(x => x.AppliesTo(incident.Type))
                       .OrderBy(x => x.SortOrder)
                       .Select(x => (SectionBase)Activator.CreateInstance(x.GetType(), incident, accountSettings, restService))
                       .ToList();
        }

        private void GetAllSectionTypes()
        {
            var sectionType = typeof(SectionBase);

            var subclassTypes = sectionType
                   .Assembly
                   .ExportedTypes
                   .Where(x => sectionType.IsAssignableFrom(x) && !x.IsInterface && !x.IsAbstract);

            // Templates are made with three null arguments, so each public concrete section needs
            // a three-argument constructor that accepts nulls.
            _SectionTypes = subclassTypes
                .Select(x => Activator.CreateInstance(x, null, null, null))
                .Cast<SectionBase>()
                .ToList();
        }
    }
}
