using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace SafetyScan
{
    /// <summary>
    /// The Scan module's shell as the launcher starts it. The module's own pages are not in this
    /// repository: the shell holds its home and the exit item every module shell has.
    /// </summary>
    public class AppShell : Shell
    {
        private readonly ICommand _ExitCommand;

        public AppShell(ICommand exitCommand)
        {
            _ExitCommand = exitCommand;

            Items.Add(new ShellSection
            {
                Title = "Safety Scan",
                Route = "main",
                Items = { new ShellContent { Content = new ContentPage { Title = "Safety Scan" } } }
            });
            Items.Add(new ShellSection
            {
                Title = "Back to Safety Main",
                Route = "exit",
                Items = { new ShellContent { Content = new ContentPage() } }
            });
        }

        protected override void OnNavigating(ShellNavigatingEventArgs args)
        {
            // The exit item hands control back to the launcher through the exit command.
            if (_ExitCommand != null
                && string.Compare(args.Target.Location.OriginalString, "//exit", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                _ExitCommand.Execute(null);
                return;
            }

            base.OnNavigating(args);
        }
    }
}
