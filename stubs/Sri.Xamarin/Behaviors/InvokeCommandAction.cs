// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): an action that runs a command.
using System.Windows.Input;
using Xamarin.Forms;

namespace Sri.Xamarin.Behaviors
{
    public class InvokeCommandAction : BindableObject, IAction
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(InvokeCommandAction), null);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction), null);

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public bool Execute(object sender, object parameter)
        {
            var argument = CommandParameter ?? parameter;
            if (Command == null || !Command.CanExecute(argument))
            {
                return false;
            }
            Command.Execute(argument);
            return true;
        }
    }
}
