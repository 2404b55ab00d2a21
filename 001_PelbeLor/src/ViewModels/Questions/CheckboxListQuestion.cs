/*
 * Shows a form item as a list of checkboxes and keeps the item's ItemOptionValue in step with the
 * checked set. Labels come from MCItems and values from ItemOption1Value. Both are split on '~'
 * and paired by position. Any change to SelectedOptions rebuilds the answer string, which lists
 * every option as value^Y or value^N joined by '~'. Reading that string back keeps only the Y
 * values, and ResetToPreviousValue reapplies the string captured at construction.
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
using System.Linq;
using System.Collections.Specialized;


namespace PelbeLor.ViewModels.Questions
{
	public class CheckboxListQuestion : QuestionBase
	{
		private string _InitialValue;
		private readonly IVariables _Variables;

		public ObservableCollection<object> SelectedOptions { get; }
		public ObservableCollection<CheckboxListItem> Options { get; }

		public CheckboxListQuestion(FormItem item) : base(item)
		{
			Options = new ObservableCollection<CheckboxListItem>();
			SelectedOptions = new ObservableCollection<object>();
			_InitialValue = Item.ItemOptionValue;
			_Variables = Locator.Current.GetService<IVariables>();

			// Options are loaded before the handler is attached, so the initial selections do not
			// rewrite ItemOptionValue.
			LoadOptions();
			SelectedOptions.CollectionChanged += SelectedOptions_CollectionChanged;
		}

		public override void ResetToPreviousValue()
		{
			SetSelectedValues(_InitialValue);
		}

		public override void TearDown()
		{
			SelectedOptions.CollectionChanged -= SelectedOptions_CollectionChanged;
		}

		private void SelectedOptions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			Item.ItemOptionValue = CreateSelectedValueString();
		}

		private string CreateSelectedValueString()
		{
			// With nothing checked the answer is an empty string rather than every option marked
			// N.
			if (SelectedOptions.Count <= 0)
				return string.Empty;
			var stringBuilder = new StringBuilder();
			foreach (var option in Options)
			{
				if (stringBuilder.Length > 0)
					stringBuilder.Append("~");
				// Example: options A, B and C with only B checked give A^N~B^Y~C^N.
				stringBuilder.Append(option.Value + "^");
				var selected = SelectedOptions.Contains(option) ? "Y" : "N";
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
				// The checkbox color follows the IsValvoToEHS flag of the IVariables service:
				// Orange when it is set, Blue otherwise.
				var option = new CheckboxListItem()
				{
					Label = optionsLabels[i],
					Value = optionValues[i],
					Color = _Variables.IsValvoToEHS ? CheckboxColor.Orange : CheckboxColor.Blue
				};
				Options.Add(option);
				option.IsChecked = selectedValues.Contains(option.Value);
				if (option.IsChecked)
					SelectedOptions.Add(option);
			}
		}

		private void SetSelectedValues(string selectedValuesString)
		{
			var selectedValues = GetSelectedValuesFromString(selectedValuesString);
			// Clearing raises CollectionChanged, so ItemOptionValue is emptied first and then
			// rebuilt after each re-added option; the last rebuild matches the reset state.
			SelectedOptions.Clear();
			foreach (var option in Options)
			{
				option.IsChecked = selectedValues.Contains(option.Value);
				if (option.IsChecked)
				{
					SelectedOptions.Add(option);
				}
			}
		}

		private static List<string> GetSelectedValuesFromString(string itemOptionValue)
		{
			if (string.IsNullOrWhiteSpace(itemOptionValue))
				return new List<string>();
			// Each segment is read as value^flag, and only the flag Y counts, so value^N and any
			// other flag are skipped.
			var options = itemOptionValue.Split('~');
			var selectedValues = new List<string>();
			foreach (var option in options)
			{
				var pair = option.Split('^');
				if (pair[1] == "Y")
					selectedValues.Add(pair[0]);
			}

			return selectedValues;
		}
	}
}
