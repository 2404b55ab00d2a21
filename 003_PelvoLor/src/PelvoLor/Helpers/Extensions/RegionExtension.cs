/*
 * Reads the Regions for a company ID from the local database, waiting synchronously on the async
 * query through Result.
 */
using System.Collections.Generic;
using PelvoLor.Models;


namespace PelvoLor.Helpers.Extensions
{
    public static class RegionExtension
    {
        public static List<Regions> AllRegion(string CompanyID)
        {
            var result = App.Database.GetItemsAsync<Regions>(CompanyID).Result;

            return result;
        }
    }
}
