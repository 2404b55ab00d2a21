/*
 * Edits a numeric form item. It reads the unit, bounds and current value from the item and writes
 * CurrentValue back to ItemValue as text on every change.
 */
using PelbeLor.Models;

namespace PelbeLor.ViewModels.Questions
{
	public class NumericQuestion : QuestionBase
	{
		private string _UnitOfMeasure;
		private decimal _CurrentValue;
		private decimal _MinimumValue;
		private decimal _MaximumValue;
		private string _InitialValue;

		public string UnitOfMeasure
		{
			get { return _UnitOfMeasure; }
			set { SetProperty(ref _UnitOfMeasure, value); }
		}
		public decimal CurrentValue
		{
			get { return _CurrentValue; }
			set { SetProperty(ref _CurrentValue, value); }
		}
		public decimal MinimumValue
		{
			get { return _MinimumValue; }
			set { SetProperty(ref _MinimumValue, value); }
		}
		public decimal MaximumValue
		{
			get { return _MaximumValue; }
			set { SetProperty(ref _MaximumValue, value); }
		}

		public NumericQuestion(FormItem item) : base(item)
		{
			// LoadInfo runs first, so _InitialValue holds ItemValue after CurrentValue has written
			// it back. An unparsable value parses to 0, which equals the field's default, so
			// nothing is written and the raw string is kept.
			LoadInfo();
			_InitialValue = Item.ItemValue;
		}

		public override void ResetToPreviousValue()
		{
			CurrentValue = ConvertToDecimal(_InitialValue);
		}

		protected override void OnPropertyChanged(string propertyName = "")
		{
			// base.OnPropertyChanged raises PropertyChanged for listeners of this question.
			if (propertyName == nameof(CurrentValue))
				Item.ItemValue = CurrentValue.ToString();
			// ItemValue is updated before notifying, so listeners already see the new value on the
			// item.
			base.OnPropertyChanged(propertyName);
		}

		private void LoadInfo()
		{
			UnitOfMeasure = Item.ItemUOfM;
			MinimumValue = ConvertToDecimal(Item.ItemMinValue);
			MaximumValue = ConvertToDecimal(Item.ItemMaxValue);
			CurrentValue = ConvertToDecimal(Item.ItemValue);
		}

		private decimal ConvertToDecimal(string value)
		{
			decimal convertedValue;
			// Parsing uses the current culture. A failed parse yields 0, so a missing bound or
			// value defaults to 0.
			decimal.TryParse(value, out convertedValue);
			return convertedValue;
		}
	}
}
