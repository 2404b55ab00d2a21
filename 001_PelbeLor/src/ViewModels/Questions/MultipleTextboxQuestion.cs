/*
 * Presents a form item as a fixed number of text boxes whose contents are joined with '~' into
 * ItemOptionValue. ItemMaxValue gives the box count, and ItemOptionValue gives the starting texts
 * by position. Each box's TextValue change is caught through its PropertyChanged event, so
 * TearDown detaches those handlers.
 */
using PelbeLor.LocalizationResources;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using Splat;
using PelbeLor.Models;
using Sri.Xamarin.Models;
using Xamarin.Forms.Internals;

namespace PelbeLor.ViewModels.Questions
{
	public class MultipleTextboxQuestion : QuestionBase
	{
		private string _InitialValue;

		public ObservableCollection<TextboxValue> TextValues { get; }

		public MultipleTextboxQuestion(FormItem item) : base(item)
		{
			TextValues = new ObservableCollection<TextboxValue>();
			_InitialValue = Item.ItemOptionValue;

			LoadTextValues();
		}

		public override void ResetToPreviousValue()
		{
			SetValues(_InitialValue);
		}

		public override void TearDown()
		{
			foreach (var value in TextValues)
				value.PropertyChanged -= Value_PropertyChanged;
		}

		private void LoadTextValues()
		{
			// A missing or unparsable ItemMaxValue gives 0, so no boxes are created.
			var numberOfTextboxes = ConvertToInteger(Item.ItemMaxValue);
			var initalValues = Item.ItemOptionValue.Split('~');
			var minChars = ConvertToInteger(Item.ItemMinValue);
			for (int i = 0; i < numberOfTextboxes; ++i)
			{
				// Example: a stored a~b with three boxes gives a, b and an empty third box.
				// MaxCharacters takes the parsed ItemMinValue.
				var value = new TextboxValue()
				{
					TextValue = initalValues.Length > i ? initalValues[i] : string.Empty,
					MaxCharacters = minChars
				};

				TextValues.Add(value);
				// Attached after TextValue is set, so building the boxes does not rewrite
				// ItemOptionValue.
				value.PropertyChanged += Value_PropertyChanged;
			}
		}

		private void Value_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if(e.PropertyName == nameof(TextboxValue.TextValue))
				Item.ItemOptionValue = CreateValuesString();
		}

		private string CreateValuesString()
		{
			var valuesStringBuilder = new StringBuilder();
			foreach (var value in TextValues)
			{
				if (valuesStringBuilder.Length > 0)
					valuesStringBuilder.Append("~");
				// Tildes typed into a box are dropped, so the joined string splits back into the
				// same number of parts.
				valuesStringBuilder.Append(value.TextValue.Replace("~", string.Empty));
			}
			return valuesStringBuilder.ToString();
		}

		private void SetValues(string valueString)
		{
			if (string.IsNullOrEmpty(valueString))
			{
				// Each box that actually changes fires Value_PropertyChanged. With every box blank
				// the rebuilt string is empty, because blank texts add nothing and no separator
				// follows an empty builder.
				TextValues.ForEach(x => x.TextValue = string.Empty);
				return;
			}
			var valueArray = valueString.Split('~');
			for (int i = 0; i < TextValues.Count; i++)
				TextValues[i].TextValue = valueArray.Length > i ? valueArray[i] : string.Empty;
		}

		private int ConvertToInteger(string value)
		{
			int intValue;
			int.TryParse(value, out intValue);
			return intValue;
		}
	}
}
