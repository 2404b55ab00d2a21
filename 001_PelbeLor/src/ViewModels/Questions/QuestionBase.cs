/*
 * Base for question view models that wrap one FormItem and raise change notifications. Subclasses
 * store state through SetProperty and override OnPropertyChanged to copy each edited value into
 * the item. They override TearDown to release their event handlers.
 */
using PelbeLor.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PelbeLor.ViewModels.Questions
{
	public abstract class QuestionBase : INotifyPropertyChanged
	{
		public event EventHandler<QuestionValueChangedEventArgs> QuestionValueChanged;
		public event PropertyChangedEventHandler PropertyChanged;
		public abstract void ResetToPreviousValue();
		public FormItem Item { get; }
		public QuestionType QuestionTypeId => Item.QuestionTypeId;
		public QuestionBase(FormItem item)
		{
			Item = item;
		}
		public QuestionBase() : this(null) { }

		public virtual void TearDown() { }

		/// <summary>
		/// Returns false and raises nothing when the new value equals the old one under the default
		/// comparer. Otherwise it stores the value, runs onChanged and then notifies, so overrides
		/// already see the new value.
		/// </summary>
		protected bool SetProperty<T>(ref T backingStore, T value,
			[CallerMemberName] string propertyName = "",
			Action onChanged = null)
		{
			if (EqualityComparer<T>.Default.Equals(backingStore, value))
				return false;

			backingStore = value;
			onChanged?.Invoke();
			OnPropertyChanged(propertyName);
			return true;
		}

		protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Raises QuestionValueChanged with the given text as NewValue.
		/// </summary>
		protected void OnQuestionValueChanged(string newValue) => QuestionValueChanged?.Invoke(this, new QuestionValueChangedEventArgs { NewValue = newValue });
	}

	public class QuestionValueChangedEventArgs : EventArgs
	{
		public string NewValue { get; set; }
	}
}
