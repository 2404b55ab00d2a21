// Stand-in for Xamarin.CommunityToolkit (not served here): an ICommand that runs a Task; with
// allowsMultipleExecutions false it can't run again until the running task ends.
using System;
using System.Threading.Tasks;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    /// <summary>
    /// Unlike the toolkit's AsyncCommand, which passes continueOnCapturedContext to ConfigureAwait
    /// on the awaited work, this one accepts that argument and drops it, so each await here resumes
    /// on the caller's captured context whatever value is given.
    /// </summary>
    public class AsyncCommand : IAsyncCommand
    {
        private readonly Func<Task> _Execute;
        private readonly Func<object, bool> _CanExecute;
        private readonly Action<Exception> _OnException;
        private readonly bool _AllowsMultipleExecutions;
        private int _ExecutionCount;

        public AsyncCommand(Func<Task> execute, Func<object, bool> canExecute = null, Action<Exception> onException = null,
                            bool continueOnCapturedContext = false, bool allowsMultipleExecutions = true)
        {
            _Execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _CanExecute = canExecute ?? (_ => true);
            _OnException = onException;
            _AllowsMultipleExecutions = allowsMultipleExecutions;
        }

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute, Action<Exception> onException = null,
                            bool continueOnCapturedContext = false, bool allowsMultipleExecutions = true)
            : this(execute, _ => canExecute(), onException, continueOnCapturedContext, allowsMultipleExecutions)
        {
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => (_AllowsMultipleExecutions || _ExecutionCount == 0) && _CanExecute(parameter);

        public async void Execute(object parameter)
        {
            try
            {
                await ExecuteAsync();
            }
            catch (Exception ex) when (_OnException != null)
            {
                _OnException(ex);
            }
        }

        public async Task ExecuteAsync()
        {
            _ExecutionCount++;
            if (!_AllowsMultipleExecutions)
                RaiseCanExecuteChanged();
            try
            {
                await _Execute();
            }
            finally
            {
                _ExecutionCount--;
                if (!_AllowsMultipleExecutions)
                    RaiseCanExecuteChanged();
            }
        }

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
