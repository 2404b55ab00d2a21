using System;
using System.ComponentModel;

namespace SafetyIncidents.Models
{
	public static class GetEnumDescription
	{
        /// <summary>
        /// A static extension method to return the description attribute for an enum
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static string GetDescription(this Enum enumValue)
        {
            // GetField returns null when the value isn't a named member, such as a combined or
            // out-of-range number, and the chained call then throws.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])enumValue
                .GetType()
                .GetField(enumValue.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false);

            // Members without a Description attribute give an empty string rather than the member
            // name.
            return attributes.Length == 0
                ? String.Empty
                : attributes[0].Description;
        }
    }
}
