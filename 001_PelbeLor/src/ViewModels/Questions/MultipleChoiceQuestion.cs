/*
 * Presents a form item as a single-choice list built from MCItems, where each '~'-separated entry
 * is value^text. A selection writes its value to ItemValue and its text to ItemOptionValue. No
 * selection writes 0 and an empty string. Reset selects again by the ItemValue captured at
 * construction.
 */
using System;
using System.Collections.ObjectModel;
using Splat;
using PelbeLor.Models;
using Sri.Xamarin.Models;
using Xamarin.Forms.Internals;
using System.Linq;

namespace PelbeLor.ViewModels.Questions
{
	public class MultipleChoiceQuestion : QuestionBase
	{
		private DropDownListItem _SelectedOption;
		private string _InitialValue;

		public DropDownListItem SelectedOption
		{
			get { return _SelectedOption; }
			set { SetProperty(ref _SelectedOption, value); }
		}
		public ObservableCollection<DropDownListItem> Options { get; }

		public MultipleChoiceQuestion(FormItem item) : base(item)
		{
			Options = new ObservableCollection<DropDownListItem>();
			_InitialValue = Item.ItemValue;

			LoadOptions();
		}

		protected override void OnPropertyChanged(string propertyName = "")
		{
			base.OnPropertyChanged(propertyName);
			if (propertyName == nameof(SelectedOption))
			{
				Item.ItemValue = SelectedOption?.Value ?? "0";
				Item.ItemOptionValue = SelectedOption?.Text ?? "";
			}
		}

		public override void ResetToPreviousValue()
		{
			SetValue(_InitialValue);
		}

		private void LoadOptions()
		{
			Item.MCItems.Split('~').ForEach(x =>
			{
				// Example: the entry 2^Fair becomes an option with Value 2 and Text Fair.
				var optionInfo = x.Split('^');
				var option = new DropDownListItem()
				{
					Value = optionInfo[0],
					Text = optionInfo[1]
				};
				Options.Add(option);
				// Matching against ItemValue while loading selects the stored answer and rewrites
				// both item fields through OnPropertyChanged.
				if (Item.ItemValue == optionInfo[0])
					SelectedOption = option;
			});
		}

		private void SetValue(string value)
		{
			SelectedOption = Options.FirstOrDefault(x => x.Value == value);
		}
	}
}
