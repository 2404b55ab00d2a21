// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): the short name of a time zone
// (e.g. "Eastern Standard Time" -> "EST") for the report texts.
using System;
using System.Linq;

namespace Sri.Xamarin.Extensions
{
    public static class TimeZoneInfoExtensions
    {
        /// <summary>
        /// The initials of the zone's standard or daylight name at the given moment; a name with no
        /// spaces (e.g. "UTC") is returned as it is.
        /// </summary>
        public static string GetAbbreviation(this TimeZoneInfo timeZone, DateTime dateTime)
        {
            var name = timeZone.IsDaylightSavingTime(dateTime) ? timeZone.DaylightName : timeZone.StandardName;
            if (string.IsNullOrWhiteSpace(name) || !name.Contains(' '))
                return name;
            return new string(name.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(word => char.ToUpperInvariant(word[0])).ToArray());
        }
    }
}
