// Stand-in for the phone running the app (Xamarin.Forms' Android platform and its renderers): sets Forms up
// for this machine, gives the app its data folder, runs the UI thread, creates the Application, raises
// Appearing/Disappearing as renderers do, shows the current page as text and turns commands (tap, type,
// select, back, go, alert) into the input a renderer would send. The exe (Program) is a loop over it; tests
// use it as a library.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    /// <summary>
    /// Drives a Xamarin.Forms app with no device. The constructor replaces Forms' platform
    /// services, ticker, idiom and dialog signals, and Start creates the Application on the UI
    /// thread. Do parses a text command and retries it against the built screen until its target
    /// shows up or RetryMs runs out, then returns the screen as text. Sync runs from Render, from
    /// Act and whenever the UI thread goes idle; it walks the modal and container chain and raises
    /// Appearing and Disappearing for pages that came or went. Dialogs stack in _dialogs, and the
    /// newest one takes the answer.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        public const string Commands = "show, tap X, type X text (text\\n: then Return), select X n, pull X, back, go route, alert answer, wait ms, quit";

        readonly ScreenText _screen = new ScreenText();
        readonly List<Dialog> _dialogs = new List<Dialog>();
        readonly List<string> _shown = new List<string>();
        List<Page> _appeared = new List<Page>();
        readonly System.Runtime.CompilerServices.ConditionalWeakTable<WebView, UrlWebViewSource> _loaded = new System.Runtime.CompilerServices.ConditionalWeakTable<WebView, UrlWebViewSource>();

        public UiThread Ui { get; }
        public Application App { get; private set; }
        /// <summary>What the app threw on the UI thread and nothing caught (on a phone: the app is gone).</summary>
        public Exception Crash { get; private set; }
        /// <summary>How long a command waits for its target to come on screen.</summary>
        public int RetryMs { get; set; } = 5000;
        /// <summary>True while the phone asks the user for a value (HostScreen.Ask): the next answer is for it.
        /// Dialogs stack as on Android: the last one opened is on top and takes the answer.</summary>
        public bool Asking { get { lock (_dialogs) return _dialogs.LastOrDefault()?.IsQuestion == true; } }

        public Phone()
        {
            // A phone always has a language: where this machine has none (the invariant culture), en-US.
            if (CultureInfo.CurrentUICulture.Name == "")
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo("en-US");
            Ui = new UiThread();
            Ui.Crashed = OnCrash;
            Ui.Idle = () => { if (App != null) Sync(); };
            Device.PlatformServices = new PlatformServices(Ui);
            // Animations jump straight to their end here, so anything awaiting an animation
            // resumes on the next UI turn, unlike Android, where the ticker steps through frames
            // for the animation's length.
            Ticker.SetDefault(new InstantTicker(Ui));
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DependencyService.RegisterSingleton<IDeserializer>(new PropertyStore());
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => Open(Dialog.Alert(args)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => Open(Dialog.ActionSheet(args)));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) => Open(Dialog.Prompt(args)));
            AppInfo.Package = typeof(Phone).Assembly;   // the host stands for the app's package, whose version the app shows
            // The phone gives every app its data folder, /data/data/<package>/.
            Directory.CreateDirectory("/data/data/" + AppInfo.PackageName);
            HostScreen.Show = text => { lock (_shown) _shown.Add(text); };
            HostScreen.Ask = prompt =>
            {
                var answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                Open(Dialog.Ask(prompt, answer));
                return answer.Task;
            };
        }

        void Open(Dialog dialog)
        {
            lock (_dialogs) _dialogs.Add(dialog);
        }

        void OnCrash(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            Crash = Crash ?? e;
            Console.Error.WriteLine("Unhandled exception on the UI thread: " + e);
        }

        /// <summary>Creates the Application class of that name (e.g. "PelbeLor.App") and starts it; returns the screen.</summary>
        public string Start(string appTypeName = "BrilaRio.App") => Start(() => (Application)Activator.CreateInstance(FindType(appTypeName)));

        /// <summary>Creates the Application on the UI thread, makes it current and starts it; returns the screen.</summary>
        public string Start(Func<Application> createApp)
        {
            Ui.Post(() =>
            {
                App = createApp();
                Application.Current = App;
                App.SendStart();
            });
            return Screen();
        }

        /// <summary>Finds a type among the loaded assemblies, else in the assembly named by the name's first segment.</summary>
        public static Type FindType(string name)
        {
            var type = Type.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            if (type == null)
            {
                var assemblyName = name.Split('.')[0];
                var file = Path.Combine(AppContext.BaseDirectory, assemblyName + ".dll");
                Assembly assembly;
                try { assembly = Assembly.Load(assemblyName); }
                catch (FileNotFoundException) when (File.Exists(file)) { assembly = Assembly.LoadFrom(file); }
                type = assembly.GetType(name, true);
            }
            LoadReferences(type.Assembly, new HashSet<string>());
            return type;
        }

        // Forms finds [assembly: Dependency] services in the loaded assemblies: load the app's own ones first.
        static void LoadReferences(Assembly assembly, HashSet<string> seen)
        {
            foreach (var reference in assembly.GetReferencedAssemblies())
                if (seen.Add(reference.Name) && !reference.Name.StartsWith("System") && !reference.Name.StartsWith("Microsoft")
                    && reference.Name != "netstandard" && reference.Name != "mscorlib")
                {
                    try { LoadReferences(Assembly.Load(reference), seen); }
                    catch (FileNotFoundException) { }
                }
        }

        /// <summary>Waits for the UI thread to go quiet and returns the screen as text.</summary>
        public string Screen()
        {
            Ui.WaitQuiet();
            try { return Ui.Invoke(Render); }
            catch (TimeoutException e) { return "!! " + e.Message + Environment.NewLine; }
        }

        /// <summary>Runs one command (see Commands) and returns the screen after it; a failed command adds a "!!" line.</summary>
        public string Do(string command)
        {
            command = command.Trim();
            var space = command.IndexOf(' ');
            var verb = space < 0 ? command : command.Substring(0, space);
            if (verb == "quit")
            {
                Dispose();
                return "";
            }
            string error;
            try { error = Run(verb, space < 0 ? "" : command.Substring(space + 1)); }
            catch (Exception e) when (e is FormatException || e is TimeoutException) { error = e.Message; }
            var screen = Screen();
            return error == null ? screen : screen + "!! " + error + Environment.NewLine;
        }

        string Run(string verb, string rest)
        {
            switch (verb)
            {
                case "":
                case "show":
                    return null;
                case "wait":
                    Thread.Sleep(int.Parse(rest));
                    return null;
                case "go":
                    var go = Ui.Invoke(() => App.MainPage is Shell shell ? shell.GoToAsync(rest) : null);
                    Ui.WaitQuiet();
                    return go == null ? "go needs a Shell" : go.IsFaulted ? go.Exception.InnerException.Message : null;
                case "back":
                case "tap":
                case "type":
                case "select":
                case "pull":
                case "alert":
                    var start = Environment.TickCount64;
                    (string Error, bool Retry) result;
                    while ((result = Ui.Invoke(() => Act(verb, rest))).Retry && Environment.TickCount64 - start < RetryMs)
                    {
                        Thread.Sleep(100);
                        Ui.WaitQuiet(100, 1000);
                    }
                    return result.Error;
                default:
                    return "unknown command: " + verb + " (" + Commands + ")";
            }
        }

        string Render()
        {
            var chain = Sync();
            var lines = _screen.Build(chain);
            var text = new StringBuilder();
            var page = chain.LastOrDefault();
            text.AppendLine("== " + string.Join(" > ", chain.Select(p => p.GetType().Name)) + (string.IsNullOrEmpty(page?.Title) ? "" : " " + ScreenLine.Quote(page.Title))
                + (chain.Any(p => p.IsBusy) ? " (busy)" : ""));
            foreach (var line in lines)
                text.AppendLine(line.ToString());
            lock (_dialogs)
                foreach (var dialog in _dialogs)
                    text.AppendLine("-- " + dialog.Text);
            lock (_shown)
            {
                foreach (var shown in _shown)
                    text.AppendLine(">> " + shown);
                _shown.Clear();
            }
            if (Crash != null)
                text.AppendLine("!! crash: " + Crash.GetType().FullName + ": " + Crash.Message);
            return text.ToString();
        }

        /// <summary>The pages on screen, outermost first; sizes them to the screen and raises Appearing/Disappearing
        /// for changes, as renderers do.</summary>
        List<Page> Sync()
        {
            var chain = new List<Page>();
            var root = App?.MainPage;
            if (root == null)
                return chain;
            var modal = root.Navigation.ModalStack;
            for (var page = modal.Count > 0 ? modal[modal.Count - 1] : root; page != null && !chain.Contains(page); page = Inner(page))
                chain.Add(page);
            // A container's Disappearing goes on to its current page: skip it where that page is still on screen (a Shell's modal).
            foreach (var gone in _appeared.Where(p => !chain.Contains(p) && !chain.Contains((p as Shell)?.CurrentPage ?? (p as IPageContainer<Page>)?.CurrentPage)).Reverse().ToList())
                gone.SendDisappearing();
            // Only a tabbed page's current tab stays appeared, as its renderer has it (a Shell pop may show another in between).
            foreach (var tabs in chain.OfType<MultiPage<Page>>())
                foreach (var tab in tabs.Children.Where(t => t != tabs.CurrentPage))
                    tab.SendDisappearing();
            var appeared = _appeared;
            _appeared = chain;
            foreach (var page in chain)
            {
                page.IsPlatformEnabled = true;
                if (page.Width <= 0)
                    page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
                if (!appeared.Contains(page))
                    page.SendAppearing();
            }
            // A shown WebView's renderer loads its URL source, raising Navigating first (as Android's LoadUrl does).
            foreach (var web in chain.Count == 0 ? new WebView[0] : Descendants(chain[chain.Count - 1]).OfType<WebView>().ToArray())
                if (web.Source is UrlWebViewSource url && (!_loaded.TryGetValue(web, out var loaded) || loaded != url))
                {
                    _loaded.AddOrUpdate(web, url);
                    ((IWebViewController)web).SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, url, url.Url));
                }
            return chain;
        }

        static Page Inner(Page page)
        {
            switch (page)
            {
                case Shell shell:
                    (shell.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController)?.GetOrCreateContent();
                    return shell.CurrentPage;
                case IPageContainer<Page> container:
                    return container.CurrentPage;
                default:
                    return null;
            }
        }

        (string, bool) Act(string verb, string rest)
        {
            var lines = _screen.Build(Sync());
            Dialog dialog;
            lock (_dialogs)
                dialog = _dialogs.LastOrDefault();
            if (verb == "alert")
            {
                if (dialog == null)
                    return ("no alert on screen", true);
                if (!dialog.Answer(rest))
                    return ("the alert has no button " + rest, false);
                lock (_dialogs) _dialogs.Remove(dialog);
                return (null, false);
            }
            if (verb == "back")
            {
                if (dialog != null)
                {
                    lock (_dialogs) _dialogs.Remove(dialog);
                    dialog.Cancel();
                    return (null, false);
                }
                var modal = App.MainPage.Navigation.ModalStack;
                var page = modal.Count > 0 ? modal[modal.Count - 1] : App.MainPage;
                // When no page handles back, the app keeps running here and only this message is
                // returned, while Android would close the activity.
                return (page.SendBackButtonPressed() ? null : "back was not handled: the phone leaves the app", false);
            }
            if (dialog != null)
                return ("an alert is open; answer it first (alert ...)", true);
            string target = rest, arg = null;
            if (verb != "tap" && verb != "pull")
            {
                var quoted = rest.StartsWith("\"") ? rest.IndexOf('"', 1) : -1;
                var end = quoted > 0 ? quoted + 1 : rest.IndexOf(' ') < 0 ? rest.Length : rest.IndexOf(' ');
                target = rest.Substring(0, end);
                arg = end < rest.Length ? rest.Substring(end + 1) : "";
            }
            var line = Find(lines, target.Trim().Trim('"'));
            if (line == null)
                return ("nothing on screen is " + target, true);
            if (line.Disabled)
                return (target + " is disabled", true);
            return (verb == "tap" ? Tap(line) : verb == "pull" ? Pull(line) : verb == "type" ? TypeText(line, arg) : Select(line, arg.Trim()), false);
        }

        static ScreenLine Find(List<ScreenLine> lines, string target)
        {
            if (int.TryParse(target, out var number) && number >= 1 && number <= lines.Count)
                return lines[number - 1];
            var byText = lines.Where(l => l.Text == target).Concat(lines.Where(l => string.Equals(l.Text, target, StringComparison.OrdinalIgnoreCase))).ToList();
            return lines.FirstOrDefault(l => l.Name == target) ?? lines.FirstOrDefault(l => l.AutomationId == target)
                ?? byText.FirstOrDefault(l => !(l.Element is Label)) ?? byText.FirstOrDefault();
        }

        static IEnumerable<Element> Descendants(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(child => new[] { child }.Concat(Descendants(child)));

        string Tap(ScreenLine line)
        {
            if (line.Tap != null)
            {
                line.Tap();
                return null;
            }
            var element = line.Element;
            if (TapElement(element) || element is Layout && Descendants(element).Any(TapElement))
                return null;
            for (var e = element.Parent; e != null && !(e is Page); e = e.Parent)
            {
                if (TapElement(e))
                    return null;
                if (_screen.RowTap(e) is Action rowTap)
                {
                    rowTap();
                    return null;
                }
            }
            return "nothing happens on a tap on " + line.Kind;
        }

        static bool TapElement(Element element)
        {
            switch (element)
            {
                case VisualElement v when !v.IsEnabled:
                    return false;
                case RadioButton r:
                    r.SetValueFromRenderer(RadioButton.IsCheckedProperty, true);
                    return true;
                case IButtonController button:
                    button.SendClicked();
                    return true;
                case CheckBox c:
                    c.SetValueFromRenderer(CheckBox.IsCheckedProperty, !c.IsChecked);
                    return true;
                case Switch s:
                    s.SetValueFromRenderer(Switch.IsToggledProperty, !s.IsToggled);
                    return true;
            }
            // Only single-tap recognizers fire, so a TapGestureRecognizer that needs two taps is
            // never triggered here, unlike a real double tap on the device.
            var taps = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired == 1).ToList();
            foreach (var tap in taps ?? new List<TapGestureRecognizer>())
                tap.SendTapped((View)element);
            return taps?.Count > 0;
        }

        /// <summary>A pull down on a list: its pull-to-refresh (ListView) or the RefreshView around it starts refreshing.</summary>
        static string Pull(ScreenLine line)
        {
            for (var e = line.Element; e != null && !(e is Page); e = e.Parent)
            {
                if (e is ListView list && list.IsPullToRefreshEnabled && list.IsEnabled)
                {
                    ((IListViewController)list).SendRefreshing();
                    return null;
                }
                if (e is RefreshView refresh && refresh.IsEnabled)
                {
                    refresh.SetValueFromRenderer(RefreshView.IsRefreshingProperty, true);
                    return null;
                }
            }
            return "nothing refreshes on a pull on " + line.Kind;
        }

        static string TypeText(ScreenLine line, string text)
        {
            var input = line.Element as InputView ?? (line.Element == null ? null : Descendants(line.Element).OfType<InputView>().FirstOrDefault());
            if (input == null)
                return line.Kind + " takes no text";
            if (!input.IsEnabled || input.IsReadOnly)
                return line.Kind + " is read-only";
            // A trailing \n is the keyboard's Return key (Entry.Completed and its ReturnCommand; a SearchBar's search).
            var enter = text.EndsWith("\\n");
            // The whole text is set in one step, so TextChanged fires once with the final value,
            // where typing on a phone keyboard raises it for each edit.
            input.SetValueFromRenderer(InputView.TextProperty, enter ? text.Substring(0, text.Length - 2) : text);
            if (enter)
            {
                (input as IEntryController)?.SendCompleted();
                (input as IEditorController)?.SendCompleted();
                (input as ISearchBarController)?.OnSearchButtonPressed();
            }
            return null;
        }

        // The value a control's picker or slider sets.
        static BindableProperty ValueProperty(Element e) => e is DatePicker ? DatePicker.DateProperty : e is TimePicker ? TimePicker.TimeProperty
            : e is Switch ? Switch.IsToggledProperty : e is CheckBox ? CheckBox.IsCheckedProperty : e is RadioButton ? RadioButton.IsCheckedProperty
            : e is Slider ? Slider.ValueProperty : null;

        static bool Selectable(Element e) => e is Picker || e is ListView || e is ItemsView || ValueProperty(e) != null;

        static string Select(ScreenLine line, string value)
        {
            var element = line.Element == null ? null : Selectable(line.Element) ? line.Element : Descendants(line.Element).FirstOrDefault(Selectable);
            var isNumber = int.TryParse(value, out var n);
            switch (element)
            {
                case Picker picker:
                    n = isNumber ? n : picker.Items.IndexOf(value);
                    if (n < 0 || n >= picker.Items.Count)
                        return line.Kind + " has no option " + value;
                    picker.SetValueFromRenderer(Picker.SelectedIndexProperty, n);
                    return null;
                case ListView list:
                    var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    if (!isNumber || n < 0 || n >= cells.Count)
                        return line.Kind + " has no row " + value;
                    list.NotifyRowTapped(n, cells[n]);
                    return null;
                case ItemsView items:
                    var all = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    if (!isNumber || n < 0 || n >= all.Count)
                        return line.Kind + " has no item " + value;
                    ScreenText.Select(items, all[n]);
                    return null;
            }
            var property = element == null ? null : ValueProperty(element);
            if (property == null)
                return line.Kind + " has nothing to select";
            var type = property.ReturnType;
            element.SetValueFromRenderer(property, type == typeof(bool) ? value == "on" || value == "true" || value == "1"
                : type == typeof(TimeSpan) ? TimeSpan.Parse(value, CultureInfo.InvariantCulture) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
            return null;
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            Ui.Stop();
            // The app's process ends here: the routes it registered in Forms' statics go with it.
            typeof(Routing).GetMethod("Clear", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        }
    }
}
