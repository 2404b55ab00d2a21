/*
 * Reads every States row from the local database, blocking on the async query's Result.
 */
using System.Collections.Generic;
using PelvoLor.Models;


namespace PelvoLor.Helpers.Extensions
{
    public static class StatesExtension
    {
        public static List<States> AllState()
        {
            var result = App.Database.GetItemsAsync<States>().Result;

            return result;
        }
    }
}
