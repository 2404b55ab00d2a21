/*
 * Presents a form item as a single-select radio list. The answer is stored in the same value^Y and
 * value^N format, joined by '~', that the checkbox list uses. Labels come from MCItems and values
 * from ItemOption1Value, paired by position. Each change to SelectedOption rebuilds
 * ItemOptionValue with Y on the selected option and N on the others. Reset parses the string
 * captured at construction again.
 */
using PelbeLor.LocalizationResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using Splat;
using PelbeLor.Models;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;

namespace PelbeLor.ViewModels.Questions
{
	public class RadioButtonListQuestion : QuestionBase
	{
		private RadioButtonListItem _SelectedOption;
		private string _InitialValue;

		public ObservableCollection<RadioButtonListItem> Options { get; }
		public RadioButtonListItem SelectedOption
		{
			get { return _SelectedOption; }
			set { SetProperty(ref _SelectedOption, value); }
		}

		public RadioButtonListQuestion(FormItem item) : base(item)
		{
			Options = new ObservableCollection<RadioButtonListItem>();
			_InitialValue = Item.ItemOptionValue;
			LoadOptions();
		}

		protected override void OnPropertyChanged(string propertyName = "")
		{
			base.OnPropertyChanged(propertyName);
			if (propertyName == nameof(SelectedOption))
				Item.ItemOptionValue = CreateSelectedValueString();
		}

		public override void ResetToPreviousValue()
		{
			SetSelectedValue(_InitialValue);
		}

		private string CreateSelectedValueString()
		{
			// With no selection the answer is an empty string instead of every option marked N.
			if (SelectedOption == null)
				return string.Empty;
			var stringBuilder = new StringBuilder();
			foreach (var option in Options)
			{
				if (stringBuilder.Length > 0)
					stringBuilder.Append("~");
				stringBuilder.Append(option.Value + "^");
				// Compared by reference, so only the selected item instance is marked Y.
				var selected = option == SelectedOption ? "Y" : "N";
				stringBuilder.Append(selected);
			}
			return stringBuilder.ToString();
		}

		private void LoadOptions()
		{
			var optionsLabels = Item.MCItems.Split('~');
			var optionValues = Item.ItemOption1Value.Split('~');
			var selectedValues = GetSelectedValuesFromString(Item.ItemOptionValue);
			for (int i = 0; i < optionsLabels.Length; i++)
			{
				// IsChecked comes straight from the stored string. If several values are marked Y,
				// each is checked and the last one becomes SelectedOption.
				var option = new RadioButtonListItem()
				{
					Label = optionsLabels[i],
					Value = optionValues[i],
					Color = RadioButtonColor.Blue,
					IsChecked = selectedValues.Contains(optionValues[i])
				};
				Options.Add(option);
				if (option.IsChecked)
					SelectedOption = option;
			}
		}

		private void SetSelectedValue(string selectedValuesString)
		{
			var selectedValues = GetSelectedValuesFromString(selectedValuesString);
			// Clearing first writes an empty answer, so a reset string with no Y leaves nothing
			// selected.
			SelectedOption = null;
			foreach (var option in Options)
			{
				// Every option is unchecked before matching, so checks from the previous selection
				// do not remain.
				option.IsChecked = false;
				if (selectedValues.Contains(option.Value))
				{
					option.IsChecked = true;
					SelectedOption = option;
				}
			}
		}

		private static List<string> GetSelectedValuesFromString(string itemOptionValue)
		{
			if (string.IsNullOrWhiteSpace(itemOptionValue))
				return new List<string>();
			var options = itemOptionValue.Split('~');
			var selectedValues = new List<string>();
			foreach (var option in options)
			{
				var pair = option.Split('^');
				// Only the flag Y counts; any other flag is skipped.
				if (pair[1] == "Y")
					selectedValues.Add(pair[0]);
			}

			return selectedValues;
		}
	}
}
