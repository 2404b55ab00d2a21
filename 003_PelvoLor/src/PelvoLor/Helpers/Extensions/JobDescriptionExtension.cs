/*
 * Reads the job descriptions for a company from the local database, blocking on Result until the
 * async query finishes.
 */
using System.Collections.Generic;
using PelvoLor.Models;

namespace PelvoLor.Helpers.Extensions
{
    public static class JobDescriptionExtension
    {
        public static List<JobDescription> AllJobDescription(int CompanyID)
        {
            var result = App.Database.GetItemsAsync<JobDescription>(CompanyID).Result;

            return result;
        }
    }
}
