/*
 * Converts between a stored risk value and the matching entry of RiskItems by comparing the
 * value's text with each entry's Value.
 */
using System;
using System.Collections;
using System.Globalization;
using Sri.Xamarin.Models;
using Xamarin.Forms;

namespace SafetyJSA.Converters
{
    /// <summary>
    /// Turns a hazard's risk level into the drop-down item whose Value holds it, and back.
    /// </summary>
    public class RiskToDDLConverter : IValueConverter
    {
        public IList RiskItems { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || RiskItems == null)
                return null;

            // Every entry must be a DropDownListItem, or the cast throws. The first match wins, so
            // a value of 2 picks the first item whose Value is "2".
            foreach (DropDownListItem item in RiskItems)
            {
                if (item.Value == value.ToString())
                    return item;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = value as DropDownListItem;
            // Anything other than an item gives 0, and an item whose Value is "3" gives 3.
            return item == null ? 0 : int.Parse(item.Value);
        }
    }
}
