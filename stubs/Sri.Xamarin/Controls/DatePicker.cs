// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): a date (and, with IncludeTime, a time)
// input with a header, typed as text ("MM/dd/yyyy", "HH:mm"); empty text gives no value.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class DatePicker : PrimaryControlBase
    {
        public static readonly BindableProperty DateProperty = BindableProperty.Create(
            nameof(Date), typeof(DateTime?), typeof(DatePicker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((DatePicker)b).ShowValues());

        public static readonly BindableProperty TimeProperty = BindableProperty.Create(
            nameof(Time), typeof(TimeSpan?), typeof(DatePicker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((DatePicker)b).ShowValues());

        public static readonly BindableProperty IncludeTimeProperty = BindableProperty.Create(
            nameof(IncludeTime), typeof(bool), typeof(DatePicker), false);

        public static readonly BindableProperty AllowValueToBeClearedProperty = BindableProperty.Create(
            nameof(AllowValueToBeCleared), typeof(bool), typeof(DatePicker), true);

        private readonly Entry _DateEntry = new Entry { Placeholder = "MM/dd/yyyy" };
        private readonly Entry _TimeEntry = new Entry { Placeholder = "HH:mm" };
        private bool _Typing;

        public DatePicker()
        {
            _DateEntry.TextChanged += (s, e) =>
            {
                _Typing = true;
                if (string.IsNullOrWhiteSpace(e.NewTextValue))
                {
                    if (AllowValueToBeCleared)
                        Date = null;
                }
                else if (DateTime.TryParseExact(e.NewTextValue.Trim(), "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                    Date = date;
                _Typing = false;
            };
            _TimeEntry.TextChanged += (s, e) =>
            {
                _Typing = true;
                if (string.IsNullOrWhiteSpace(e.NewTextValue))
                    Time = null;
                else if (TimeSpan.TryParseExact(e.NewTextValue.Trim(), @"hh\:mm", CultureInfo.InvariantCulture, out var time))
                    Time = time;
                _Typing = false;
            };
            _TimeEntry.SetBinding(IsVisibleProperty, new Binding(nameof(IncludeTime), source: this));
            SetBody(_DateEntry);
            SetBody(_TimeEntry);
        }

        public DateTime? Date
        {
            get => (DateTime?)GetValue(DateProperty);
            set => SetValue(DateProperty, value);
        }

        public TimeSpan? Time
        {
            get => (TimeSpan?)GetValue(TimeProperty);
            set => SetValue(TimeProperty, value);
        }

        public bool IncludeTime
        {
            get => (bool)GetValue(IncludeTimeProperty);
            set => SetValue(IncludeTimeProperty, value);
        }

        /// <summary>When false, emptying the date text keeps the last date.</summary>
        public bool AllowValueToBeCleared
        {
            get => (bool)GetValue(AllowValueToBeClearedProperty);
            set => SetValue(AllowValueToBeClearedProperty, value);
        }

        private void ShowValues()
        {
            if (_Typing)
                return;
            _DateEntry.Text = Date?.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            _TimeEntry.Text = Time?.ToString(@"hh\:mm", CultureInfo.InvariantCulture);
        }
    }
}
