/*
 * Presents a form item as a drop-down list whose selection is stored as the option's value in
 * ItemOptionValue. Labels from MCItems and values from ItemOption1Value are split on '~' and
 * paired by position. Setting SelectedOption on load, by binding or by reset writes the value back
 * through OnPropertyChanged.
 */
using PelbeLor.LocalizationResources;
using System;
using System.Collections.ObjectModel;
using Splat;
using PelbeLor.Models;
using Sri.Xamarin.Models;
using System.Linq;

namespace PelbeLor.ViewModels.Questions
{
	public class DropDownListQuestion : QuestionBase
	{
		private DropDownListItem _SelectedOption;
		private string _InitialValue;

		public DropDownListItem SelectedOption
		{
			get { return _SelectedOption; }
			set { SetProperty(ref _SelectedOption, value); }
		}
		public ObservableCollection<DropDownListItem> Options { get; }

		public DropDownListQuestion(FormItem item) : base(item)
		{
			Options = new ObservableCollection<DropDownListItem>();
			_InitialValue = Item.ItemOptionValue;

			LoadOptions();
		}

		public override void ResetToPreviousValue()
		{
			SetValue(_InitialValue);
		}

		protected override void OnPropertyChanged(string propertyName = "")
		{
			base.OnPropertyChanged(propertyName);
			// A null selection is stored as the string 0.
			if (propertyName == nameof(SelectedOption))
				Item.ItemOptionValue = SelectedOption?.Value ?? "0";
		}

		private void LoadOptions()
		{
			var optionsLabels = Item.MCItems.Split('~');
			var optionValues = Item.ItemOption1Value.Split('~');
			for (int i = 0; i < optionValues.Length; i++)
			{
				var option = new DropDownListItem()
				{
					Value = optionValues[i],
					Text = optionsLabels[i]
				};
				Options.Add(option);
				// The option matching the stored answer is selected during loading, which writes
				// the same value back to ItemOptionValue.
				if (option.Value == Item.ItemOptionValue)
					SelectedOption = option;
			}
		}

		private void SetValue(string value)
		{
			// A value that matches no option clears the selection, which then stores 0.
			SelectedOption = Options.FirstOrDefault(x => x.Value == value);
		}
	}
}
