/*
 * Edits a form item's date, or date and time, and stores the answer in ItemOptionValue as
 * invariant-culture text. LoadInfo uses ItemUOfM to decide whether a time is asked and sets the
 * field labels. SetValue then splits the stored string into EnteredDate and EnteredTime. Each
 * change to either property goes through OnPropertyChanged, which rewrites ItemOptionValue from
 * the two parts.
 */
using PelbeLor.LocalizationResources;
using PelbeLor.Models;
using System;
using System.Globalization;

namespace PelbeLor.ViewModels.Questions
{
	public class DateQuestion : QuestionBase
	{
		private DateTime? _EnteredDate;
		private TimeSpan? _EnteredTime;
		private bool _AskForTime;
		private string _FieldName;
		private string _FieldNameWithTimeZone;
		private string _IntialValue;

		public DateTime? EnteredDate
		{
			get { return _EnteredDate; }
			set { SetProperty(ref _EnteredDate, value); }
		}
		public TimeSpan? EnteredTime
		{
			get { return _EnteredTime; }
			set { SetProperty(ref _EnteredTime, value); }
		}
		public bool AskForTime
		{
			get { return _AskForTime; }
			set { SetProperty(ref _AskForTime, value); }
		}
		public string FieldName
		{
			get { return _FieldName; }
			set { SetProperty(ref _FieldName, value); }
		}
		public string FieldNameWithTimeZone
		{
			get { return _FieldNameWithTimeZone; }
			set { SetProperty(ref _FieldNameWithTimeZone, value); }
		}

		public DateQuestion(FormItem item) : base(item)
		{
			// Captured before LoadInfo, because its SetValue call rewrites ItemOptionValue in the
			// formatted form.
			_IntialValue = Item.ItemOptionValue;
			LoadInfo();
		}

		public override void ResetToPreviousValue()
		{
			SetValue(_IntialValue);
		}

		protected override void OnPropertyChanged(string propertyName = "")
		{
			base.OnPropertyChanged(propertyName);
			if (propertyName == nameof(EnteredDate) || propertyName == nameof(EnteredTime))
			{
				// Cleared first, so a half-entered value leaves the answer empty, such as a date
				// without a time when a time is asked.
				Item.ItemOptionValue = string.Empty;
				if (AskForTime)
				{
					if (EnteredDate.HasValue && EnteredTime.HasValue)
					{
						var dateAndTime = EnteredDate.Value + EnteredTime.Value;
						// hh and tt give a 12-hour clock, so a time of 14:30 is written as 02:30
						// PM.
						Item.ItemOptionValue = dateAndTime.ToString("MM/dd/yyyy hh:mm tt", CultureInfo.InvariantCulture);
					}
				}
				else
				{
					if (EnteredDate.HasValue)
					{
						Item.ItemOptionValue = EnteredDate.Value.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
					}
				}
			}
		}

		private void LoadInfo()
		{
			var timeZoneName = TimeZoneInfo.Local.StandardName;
			// Only the exact string True turns on time entry. It is set before SetValue, which
			// branches on it.
			AskForTime = Item.ItemUOfM == "True";
			FieldName = AskForTime ? AppResources.LblDateTime : AppResources.LblDate;
			FieldNameWithTimeZone = FieldName + " (" + timeZoneName + ")";
			SetValue(Item.ItemOptionValue);
		}

		private void SetValue(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				// The null checks avoid raising change notifications when the fields are already
				// empty.
				if (EnteredDate != null)
					EnteredDate = null;
				if (EnteredTime != null)
					EnteredTime = null;
				return;
			}
			var dateAndTime = ConvertToDateTime(value);
			// Setting EnteredDate first rewrites the answer once without a time. The EnteredTime
			// assignment that follows, the time of day left after removing the date, completes it.
			EnteredDate = dateAndTime.Date;
			if (AskForTime)
				EnteredTime = dateAndTime - EnteredDate;
		}

		private DateTime ConvertToDateTime(string value)
		{
			DateTime dateTime;
			// When parsing fails, dateTime keeps default(DateTime), midnight on the first day of
			// year 1.
			DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime);
			return dateTime;
		}
	}
}
