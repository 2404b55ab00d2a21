/*
 * Builds a rating scale for a form item: an N/A choice followed by whole numbers from ItemMinValue
 * to ItemMaxValue in steps of ItemOption1Value. The chosen option's value text is stored in
 * ItemValue, with -1 meaning N/A. A missing choice is stored as 0.
 */
using System.Collections.ObjectModel;
using Splat;
using PelbeLor.Models;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;
using System.Linq;
using PelbeLor.LocalizationResources;

namespace PelbeLor.ViewModels.Questions
{
	public class ScaleRatingQuestion : QuestionBase
	{
		private RatingButtonListItem _SelectedOption;
		private string _InitialValue;

		public ObservableCollection<RatingButtonListItem> Options { get; }
		public RatingButtonListItem SelectedOption
		{
			get { return _SelectedOption; }
			set { SetProperty(ref _SelectedOption, value); }
		}

		public ScaleRatingQuestion(FormItem item) : base(item)
		{
			Options = new ObservableCollection<RatingButtonListItem>();
			_InitialValue = Item.ItemValue;
			LoadOptions();
		}

		public override void ResetToPreviousValue()
		{
			SetSelectedValue(_InitialValue);
		}

		protected override void OnPropertyChanged(string propertyName = "")
		{
			base.OnPropertyChanged(propertyName);
			if (propertyName == nameof(SelectedOption))
				Item.ItemValue = SelectedOption?.Value ?? "0";
		}

		private void LoadOptions()
		{
			// The N/A choice comes first with value -1, whatever the range is.
			Options.Add(new RatingButtonListItem()
			{
				Label = AppResources.LblNA,
				Value = "-1"
			});
			var min = ConvertToInteger(Item.ItemMinValue);
			var max = ConvertToInteger(Item.ItemMaxValue);
			var increment = ConvertToInteger(Item.ItemOption1Value);
			// A zero or negative step would never reach max, so it falls back to 1.
			if (increment <= 0)
				increment = 1;
			// Example: min 1, max 5 and step 2 give 1, 3 and 5; a min above max adds no numbered
			// options.
			for (int label = min; label <= max; label+= increment)
			{
				var value = label.ToString();
				var option = new RatingButtonListItem()
				{
					Label = value,
					Value = value,
				};
				Options.Add(option);
			}
			// Selecting after all options exist writes the matching value back, or 0 when
			// ItemValue matches no option.
			SetSelectedValue(Item.ItemValue);
		}

		private void SetSelectedValue(string value)
		{
			SelectedOption = Options.FirstOrDefault(x => x.Value == value);
		}

		private int ConvertToInteger(string value)
		{
			int intValue;
			int.TryParse(value, out intValue);
			return intValue;
		}
	}
}
