// Part of the phone stand-in: the phone's dialogs (alert, action sheet, prompt, and the host's own questions
// from Xamarin.Essentials.HostScreen.Ask), shown on the text screen and answered by the `alert` command.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public sealed class Dialog
    {
        /// <summary>The dialog as the screen shows it.</summary>
        public string Text { get; private set; }

        /// <summary>Takes an answer (a button's text, or the text typed into a prompt); false when it fits no button.</summary>
        public Func<string, bool> Answer { get; private set; }

        /// <summary>What the phone's back key does to the dialog.</summary>
        public Action Cancel { get; private set; }

        /// <summary>True for the host's own question (HostScreen.Ask), which any text answers.</summary>
        public bool IsQuestion { get; private set; }

        static bool Is(string answer, string button) => button != null && string.Equals(answer.Trim(), button, StringComparison.OrdinalIgnoreCase);

        static string Buttons(params string[] buttons) => string.Join(" ", buttons.Where(b => b != null).Select(b => "[" + b + "]"));

        public static Dialog Alert(AlertArguments a) => new Dialog
        {
            Text = $"alert {ScreenLine.Quote(a.Title)} {ScreenLine.Quote(a.Message)} {Buttons(a.Accept, a.Cancel)}",
            Answer = answer =>
            {
                if (!Is(answer, a.Accept) && !Is(answer, a.Cancel))
                    return false;
                a.SetResult(Is(answer, a.Accept));
                return true;
            },
            Cancel = () => a.SetResult(false),
        };

        public static Dialog ActionSheet(ActionSheetArguments a)
        {
            var buttons = (a.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { a.Destruction, a.Cancel }).Where(b => b != null).ToList();
            return new Dialog
            {
                Text = $"action sheet {ScreenLine.Quote(a.Title)} {Buttons(buttons.ToArray())}",
                Answer = answer =>
                {
                    var button = buttons.FirstOrDefault(b => Is(answer, b));
                    if (button == null)
                        return false;
                    a.SetResult(button);
                    return true;
                },
                Cancel = () => a.SetResult(a.Cancel),
            };
        }

        public static Dialog Prompt(PromptArguments a) => new Dialog
        {
            Text = $"prompt {ScreenLine.Quote(a.Title)} {ScreenLine.Quote(a.Message)} {ScreenLine.Quote(a.InitialValue ?? a.Placeholder)} {Buttons(a.Accept, a.Cancel)} (answer: the text, or {a.Cancel})",
            Answer = answer =>
            {
                a.SetResult(Is(answer, a.Cancel) ? null : answer);
                return true;
            },
            Cancel = () => a.SetResult(null),
        };

        public static Dialog Ask(string prompt, TaskCompletionSource<string> result) => new Dialog
        {
            IsQuestion = true,
            Text = $"phone asks {ScreenLine.Quote(prompt)} (answer: the value, or nothing)",
            Answer = answer =>
            {
                result.TrySetResult(string.IsNullOrWhiteSpace(answer) ? null : answer.Trim());
                return true;
            },
            Cancel = () => result.TrySetResult(null),
        };
    }
}
