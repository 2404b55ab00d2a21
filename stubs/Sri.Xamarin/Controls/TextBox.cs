// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): a text input with a header; an Entry,
// or an Editor when IsMultiline. Text binds two-way by default, as an Entry's does.
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class TextBox : PrimaryControlBase
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(TextBox), null, BindingMode.TwoWay);

        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(
            nameof(MaxLength), typeof(int), typeof(TextBox), int.MaxValue);

        public static readonly BindableProperty IsMultilineProperty = BindableProperty.Create(
            nameof(IsMultiline), typeof(bool), typeof(TextBox), false);

        public static readonly BindableProperty KeyboardLayoutProperty = BindableProperty.Create(
            nameof(KeyboardLayout), typeof(Keyboard), typeof(TextBox), Keyboard.Default);

        public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(
            nameof(ReturnType), typeof(ReturnType), typeof(TextBox), ReturnType.Default);

        public static readonly BindableProperty AllowValueToBeClearedProperty = BindableProperty.Create(
            nameof(AllowValueToBeCleared), typeof(bool), typeof(TextBox), false);

        public static readonly BindableProperty ReturnCommandProperty = BindableProperty.Create(
            nameof(ReturnCommand), typeof(System.Windows.Input.ICommand), typeof(TextBox), null);

        public static readonly BindableProperty IsSpellCheckEnabledProperty = BindableProperty.Create(
            nameof(IsSpellCheckEnabled), typeof(bool), typeof(TextBox), true);

        public static readonly BindableProperty IsTextPredictionEnabledProperty = BindableProperty.Create(
            nameof(IsTextPredictionEnabled), typeof(bool), typeof(TextBox), true);

        public TextBox()
        {
            var entry = new Entry();
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            entry.SetBinding(InputView.MaxLengthProperty, new Binding(nameof(MaxLength), source: this));
            entry.SetBinding(InputView.KeyboardProperty, new Binding(nameof(KeyboardLayout), source: this));
            entry.SetBinding(Entry.ReturnTypeProperty, new Binding(nameof(ReturnType), source: this));
            entry.SetBinding(Entry.ReturnCommandProperty, new Binding(nameof(ReturnCommand), source: this));
            entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(HeaderText), source: this));
            entry.SetBinding(IsVisibleProperty, new Binding(nameof(IsMultiline), source: this, converter: new Converters.InverseBoolConverter()));
            SetBody(entry);

            var editor = new Editor { AutoSize = EditorAutoSizeOption.TextChanges };
            editor.SetBinding(Editor.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            editor.SetBinding(InputView.MaxLengthProperty, new Binding(nameof(MaxLength), source: this));
            editor.SetBinding(IsVisibleProperty, new Binding(nameof(IsMultiline), source: this));
            SetBody(editor);
        }

        public bool IsSpellCheckEnabled
        {
            get => (bool)GetValue(IsSpellCheckEnabledProperty);
            set => SetValue(IsSpellCheckEnabledProperty, value);
        }

        public bool IsTextPredictionEnabled
        {
            get => (bool)GetValue(IsTextPredictionEnabledProperty);
            set => SetValue(IsTextPredictionEnabledProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        public bool IsMultiline
        {
            get => (bool)GetValue(IsMultilineProperty);
            set => SetValue(IsMultilineProperty, value);
        }

        public Keyboard KeyboardLayout
        {
            get => (Keyboard)GetValue(KeyboardLayoutProperty);
            set => SetValue(KeyboardLayoutProperty, value);
        }

        public ReturnType ReturnType
        {
            get => (ReturnType)GetValue(ReturnTypeProperty);
            set => SetValue(ReturnTypeProperty, value);
        }

        /// <summary>The phone's clear button; the text can always be emptied here.</summary>
        public bool AllowValueToBeCleared
        {
            get => (bool)GetValue(AllowValueToBeClearedProperty);
            set => SetValue(AllowValueToBeClearedProperty, value);
        }

        public System.Windows.Input.ICommand ReturnCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(ReturnCommandProperty);
            set => SetValue(ReturnCommandProperty, value);
        }
    }
}
