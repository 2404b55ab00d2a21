/*
 * Switches the running Xamarin.Forms application between several bundled sub-apps and back to the
 * host shell. Each Start method registers that sub-app's services in Splat's Locator as lazy
 * singletons. It then clears the current application resources and Shell routes, and on the main
 * thread merges the sub-app's resource and style dictionaries and installs its shell as the main
 * page. Every sub-app shell receives the same exit command, which restores the host style
 * dictionary and a host AppShell. Factories that resolve other services run only on first
 * resolution, after the whole Start method has registered its set.
 */
using Splat;
using Sri.Xamarin.Logging;
using Sri.Xamarin.Models;
using Sri.Xamarin.Services;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using FormsApp = PelbeLor.App;
using FormsAppResources = BrilaRio.Services.Forms.AppResources;
using FormsAppShell = PelbeLor.AppShell;
using FormsDevicesStyleGeneral = PelbeLor.DevicesStyleGeneral;
using FormsIdentityService = PelbeLor.Services.Identity.IIdentityService;
using FormsRestService = PelbeLor.Services.IRestService;
using FormsRestServiceImplementation = PelbeLor.Services.RestService;
using FormsRoutingService = PelbeLor.Services.Routing.IRoutingService;
using FormsRoutingServiceImplementation = BrilaRio.Services.Forms.RoutingService;
using FormsVariables = PelbeLor.IVariables;
using FormsVariablesImplementation = BrilaRio.Services.Forms.Variables;
using IObsIdentityService = PelvoLor.Services.Identity.IIdentityService;
using ObsAppResources = BrilaRio.Services.Obs.AppResources;
using ObsAppShell = PelvoLor.AppShell;
using ObsDevicesStyleGeneral = PelvoLor.DevicesStyleGeneral;
using ObsDialogService = PelvoLor.Services.Dialogs.IDialogService;
using ObsFileManager = PelvoLor.Services.IFileManager;
using ObsFileManagerImplementation = BrilaRio.Services.Obs.FileManager;
using ObsIdentityService = PelvoLor.Services.Identity.IdentityService;
using ObsIdentityServiceImplementation = PelvoLor.Services.Identity.IdentityService;
using ObsRestService = PelvoLor.Services.IRestService;
using ObsRestServiceImplementation = PelvoLor.Services.RestService;
using ObsRoutingService = PelvoLor.Services.Routing.IRoutingService;
using ObsVariables = PelvoLor.IVariables;
using ObsVariablesImplementation = BrilaRio.Services.Obs.Variables;
using ScanAppResources = BrilaRio.Services.Scan.AppResources;
using ScanAppShell = SafetyScan.AppShell;
using ScanDevicesStyleGeneral = SafetyScan.DevicesStyleGeneral;
using ScanIdentityService = SafetyScan.Services.Identity.IIdentityService;
using ScanIdentityServiceImplementation = SafetyScan.Services.Identity.IdentityService;
using ScanIQuestionFactory = SafetyScan.ViewModels.Questions.IQuestionFactory;
using ScanQuestionFactory = SafetyScan.ViewModels.Questions.QuestionFactory;
using ScanRestService = SafetyScan.Services.IRestService;
using ScanRestServiceImplementation = SafetyScan.Services.RestService;
using ScanRoutingService = SafetyScan.Services.IRoutingService;
using ScanRoutingServiceImplementation = SafetyScan.Services.Routing.ShellRoutingService;
using ScanVariables = SafetyScan.IVariables;
using ScanVariablesImplementation = BrilaRio.Services.Scan.Variables;
using SIncidentsAppResources = BrilaRio.Services.Incidents.AppResources;
using SIncidentsAppShell = SafetyIncidents.AppShell;
using SIncidentsDevicesStyleGeneral = SafetyIncidents.DevicesStyleGeneral;
using SIncidentsIdentityService = SafetyIncidents.Services.IIdentityService;
using SIncidentsIdentityServiceImplementation = SafetyIncidents.Services.IdentityService;
using SIncidentsIMenuItemDatabase = SafetyIncidents.Models.Database;
using SIncidentsISectionFactory = SafetyIncidents.ViewModels.Sections.ISectionFactory;
using SIncidentsRestService = SafetyIncidents.Services.IRestService;
using SIncidentsRestServiceImplementation = SafetyIncidents.Services.RestService;
using SIncidentsRoutingService = SafetyIncidents.Services.IRoutingService;
using SIncidentsRoutingServiceImplementation = SafetyIncidents.Services.RoutingService;
using SIncidentsSectionFactory = SafetyIncidents.ViewModels.Sections.SectionFactory;
using SIncidentsVariables = SafetyIncidents.IVariables;
using SIncidentsVariablesImplementation = BrilaRio.Services.Incidents.Variables;
using SInspectionAppResources = BrilaRio.Services.Inspections.AppResources;
using SInspectionAppShell = SafetyInspection.AppShell;
using SInspectionDevicesStyleGeneral = SafetyInspection.DevicesStyleGeneral;
using SInspectionIdentityService = SafetyInspection.Services.Identity.IIdentityService;
using SInspectionIdentityServiceImplementation = SafetyInspection.Services.Identity.IdentityService;
using SInspectionRestService = SafetyInspection.Services.IRestService;
using SInspectionRestServiceImplementation = SafetyInspection.Services.RestService;
using SInspectionRoutingService = SafetyInspection.Services.Routing.IRoutingService;
using SInspectionRoutingServiceImplementation = SafetyInspection.Services.Routing.ShellRoutingService;
using SInspectionVariables = SafetyInspection.IVariables;
using SInspectionVariablesImplementation = BrilaRio.Services.Inspections.Variables;
using STraningAppResources = BrilaRio.Services.Training.AppResources;
using STrainingDevicesStyleGeneral = SafetyTraining.DevicesStyleGeneral;
using STrainingIdentityService = SafetyTraining.Services.IIdentityService;
using STrainingIdentityServiceImplementation = SafetyTraining.Services.IdentityService;
using STrainingIDataProviderObservable = SafetyTraining.Services.IDataProviderObservable;
using STrainingIFileManager = SafetyTraining.Services.IFileManager;
using STrainingIMenuItemDatabase = SafetyTraining.Services.IMenuItemDatabase;
using STrainingRestService = SafetyTraining.Services.IRestService;
using STrainingRestServiceImplementation = SafetyTraining.Services.RestService;
using STrainingRoutingService = SafetyTraining.Services.IRoutingService;
using STrainingRoutingServiceImplementation = SafetyTraining.Services.ShellRoutingService;
using STrainingVariables = SafetyTraining.IVariables;
using STrainingVariablesImplementation = BrilaRio.Services.Training.Variables;
using IJSAIdentityService = SafetyJSA.Services.IIdentityService;
using IJSAIDataProviderObservable = SafetyJSA.Services.IDataProviderObservable;
using IJSAIMenuItemDatabase = SafetyJSA.Services.IMenuItemDatabase;
using IJSAIRestService = SafetyJSA.Services.IRestService;
using IJSAIRoutingService = SafetyJSA.Services.IRoutingService;
using JSAAppResources = BrilaRio.Services.Jsa.AppResources;
using JSADevicesStyleGeneral = SafetyJSA.DevicesStyleGeneral;
using JSAIdentityService = SafetyJSA.Services.IdentityService;
using JSAIdentityServiceImplementation = SafetyJSA.Services.IdentityService;
using JSAIDataProviderObservable = SafetyJSA.Services.IDataProviderObservable;
using JSAIDataProviderObservableImplementation = SafetyJSA.Services.DataProviderObservable;
using JSAIDataProvider = SafetyJSA.Services.IDataProvider;
using JSAIMenuItemDatabase = SafetyJSA.Services.IMenuItemDatabase;
using JSAIMenuItemDatabaseImplementation = SafetyJSA.Services.SqliteDatabase;
using JSAIRestService = SafetyJSA.Services.IRestService;
using JSAIRestServiceImplementation = SafetyJSA.Services.RestService;
using JSAIRoutingService = SafetyJSA.Services.IRoutingService;
using JSAIRoutingServiceImplementation = SafetyJSA.Services.ShellRoutingService;
using JSAIVariables = SafetyJSA.IVariables;
using JSAAppShell = SafetyJSA.AppShell;
using JSAVariablesImplementation = BrilaRio.Services.Jsa.Variables;
using JSAIFileManager = SafetyJSA.Services.IFileManager;
using JSAFileManagerImplementation = SafetyJSA.Services.FileManager;
using JSASqliteDatabase = SafetyJSA.Services.SqliteDatabase;
using JSAIHtmlToPdfService = Sri.Xamarin.Services.IHtmlToPdfService;

namespace BrilaRio.Services
{
    /// <summary>
    /// Keeps no state of its own beyond two commands. Service state lives in the global Locator,
    /// and UI state lives in the application's resources and main page, which each Start method
    /// overwrites.
    /// </summary>
    public class AppNavigation : IAppNavigation
    {
        /// <summary>
        /// Passed to each sub-app shell's constructor so that the shell can hand control back to
        /// the host.
        /// </summary>
        private readonly ICommand _ExitCommand;
        /// <summary>
        /// Given only to the Scan rest service; the other sub-apps pass their own app type's static
        /// unauthorized command instead.
        /// </summary>
        private readonly ICommand _UnauthorizedCommand;

        /// <summary>
        /// Both commands wrap PerformAppExit, so an exit request and an unauthorized callback from
        /// Scan end the same way, back at the host shell.
        /// </summary>
        public AppNavigation()
        {
            _ExitCommand = new Command(PerformAppExit);
            _UnauthorizedCommand = new Command(PerformAppExit);
        }

        /// <summary>
        /// Starts the sub-app aliased as Forms in three steps: registrations, then the resource and
        /// route reset, then the UI swap on the main thread. The returned task completes once the
        /// new shell is the main page.
        /// </summary>
        public async Task StartSRForms()
        {
            // RegisterLazySingleton stores a factory; the instance is built on the first
            // GetService call for that type and reused afterwards. Calling a Start method again
            // adds new registrations, and Splat's default resolver returns the most recent one.
            Locator.CurrentMutable.RegisterLazySingleton<FormsVariables>(
                () => new FormsVariablesImplementation());
            // The rest service is wired to the Forms app type's static unauthorized command rather
            // than to this class's command.
            Locator.CurrentMutable.RegisterLazySingleton<FormsRestService>(
                () => new FormsRestServiceImplementation(variables: null, unauthorizedCommand: FormsApp.UnauthorizedRequestCommand));
            Locator.CurrentMutable.RegisterLazySingleton<FormsRoutingService>(
                () => new FormsRoutingServiceImplementation());
            Locator.CurrentMutable.RegisterLazySingleton<FormsIdentityService>(
                () => new PelbeLor.Services.Identity.IdentityService(variables: null, restService: null, dialogService: null));
            Locator.CurrentMutable.RegisterLazySingleton<Sri.Xamarin.Services.IDialogService>(
                () => new Sri.Xamarin.Services.DialogService());
            // Built lazily from two other Locator services, so their registration order within
            // this method does not matter as long as all are registered before the provider is
            // first requested. Training and JSA register the same interface, so the provider
            // resolved depends on the sub-app started last.
            Locator.CurrentMutable.RegisterLazySingleton<Sri.Xamarin.Models.IAdvertisementProvider>(() =>
            {
                var restService = Locator.Current.GetService<PelbeLor.Services.IRestService>();
                var variables = Locator.Current.GetService<FormsVariables>();

                var parameters = restService.CreateServiceParameters();
                // Example: with FormsUserId 42 the parameter set gets scanUserId = "42" next to
                // whatever CreateServiceParameters already put in it, and that set is handed to
                // the provider with the Forms GetAdsUrl.
                parameters["scanUserId"] = variables.FormsUserId.ToString();

                return new Sri.Xamarin.Models.WebServiceAdvertisementProvider(
                    PelbeLor.Services.RestService.GetAdsUrl, parameters);
            });
            // Each Start method registers ISentryLogger again, so the most recent Start call
            // decides which registration is resolved.
            Locator.CurrentMutable.RegisterLazySingleton<ISentryLogger>(
                () => new SentryLogger());

            // The previous sub-app's resources, merged dictionaries and Shell routes are dropped
            // before the new ones go in, so same-named keys and routes from two sub-apps do not
            // mix.
            FormsApp.Current.Resources.Clear();
            FormsApp.Current.Resources.MergedDictionaries.Clear();
            ClearRoute();

            // Dictionary changes and the main page assignment run on the UI thread; awaiting this
            // means the new shell is in place when the task finishes.
            await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
            {
                // The dictionaries are merged before the shell is constructed, so resource lookups
                // made while the shell and its pages load find this sub-app's values.
                FormsApp.Current.Resources.MergedDictionaries.Add(FormsAppResources.SharedInstance);
                FormsApp.Current.Resources.MergedDictionaries.Add(FormsDevicesStyleGeneral.SharedInstance);

                FormsApp.Current.MainPage = new FormsAppShell(_ExitCommand);
            });
        }

        /// <summary>
        /// Starts the Obs sub-app with the same sequence. It also registers a file manager, and a
        /// Forms-based dialog service from its own namespace instead of the shared Sri dialog
        /// service.
        /// </summary>
        public async Task StartSRObs()
        {
            Locator.CurrentMutable.RegisterLazySingleton<ObsVariables>(
                () => new ObsVariablesImplementation());
            Locator.CurrentMutable.RegisterLazySingleton<ObsFileManager>(
                () => new ObsFileManagerImplementation());
            Locator.CurrentMutable.RegisterLazySingleton<ObsRestService>(
                () => new ObsRestServiceImplementation(variables: null, unauthorizedCommand: PelvoLor.App.UnauthorizedRequestCommand));
            Locator.CurrentMutable.RegisterLazySingleton<ObsRoutingService>(
                () => new PelvoLor.Services.Routing.ShellRoutingService());
            Locator.CurrentMutable.RegisterLazySingleton<IObsIdentityService>(
                () => new ObsIdentityServiceImplementation(variables: null, restService: null, dialogService: null));
            Locator.CurrentMutable.RegisterLazySingleton<ObsDialogService>(
                () => new PelvoLor.Services.Dialogs.FormsDialogService());
            Locator.CurrentMutable.RegisterLazySingleton<ISentryLogger>(
                () => new SentryLogger());

            // FormsApp.Current is used for the Obs sub-app as well; it is the object whose
            // resources and main page every Start method replaces.
            FormsApp.Current.Resources.Clear();
            FormsApp.Current.Resources.MergedDictionaries.Clear();
            ClearRoute();

            await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
            {
                FormsApp.Current.Resources.MergedDictionaries.Add(ObsAppResources.SharedInstance);
                FormsApp.Current.Resources.MergedDictionaries.Add(ObsDevicesStyleGeneral.SharedInstance);

                // The Obs shell gets the shared exit command like every other sub-app shell.
                FormsApp.Current.MainPage = new ObsAppShell(_ExitCommand);
            });
        }

        /// <summary>
        /// Starts the Scan sub-app; besides the common services it registers a question factory.
        /// </summary>
        public async Task StartSRScan()
        {
            Locator.CurrentMutable.RegisterLazySingleton<ScanVariables>(
                () => new ScanVariablesImplementation());
            // Unlike the other sub-apps, Scan's rest service gets this class's
            // _UnauthorizedCommand, so its unauthorized callback leaves Scan and shows the host
            // shell.
            Locator.CurrentMutable.RegisterLazySingleton<ScanRestService>(
                () => new ScanRestServiceImplementation(variables: null, unauthorized: _UnauthorizedCommand));
            Locator.CurrentMutable.RegisterLazySingleton<ScanRoutingService>(
                () => new ScanRoutingServiceImplementation());
            Locator.CurrentMutable.RegisterLazySingleton<ScanIdentityService>(
                () => new ScanIdentityServiceImplementation(variables: null, restService: null, dialogService: null));
            Locator.CurrentMutable.RegisterLazySingleton<Sri.Xamarin.Services.IDialogService>(
                () => new Sri.Xamarin.Services.DialogService());
            Locator.CurrentMutable.RegisterLazySingleton<ScanIQuestionFactory>(
                () => new ScanQuestionFactory());
            Locator.CurrentMutable.RegisterLazySingleton<ISentryLogger>(
                () => new SentryLogger());

            FormsApp.Current.Resources.Clear();
            FormsApp.Current.Resources.MergedDictionaries.Clear();
            ClearRoute();

            await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
            {
                FormsApp.Current.Resources.MergedDictionaries.Add(ScanAppResources.SharedInstance);
                FormsApp.Current.Resources.MergedDictionaries.Add(ScanDevicesStyleGeneral.SharedInstance);

                FormsApp.Current.MainPage = new ScanAppShell(_ExitCommand);
            });
        }

        /// <summary>
        /// Starts the SafetyIncidents sub-app, adding a section factory to the common set of
        /// services.
        /// </summary>
        public async Task StartSRIncidents()
        {
            Locator.CurrentMutable.RegisterLazySingleton<SIncidentsVariables>(
                () => new SIncidentsVariablesImplementation());
            Locator.CurrentMutable.RegisterLazySingleton<SIncidentsRestService>(
                () => new SIncidentsRestServiceImplementation(variables: null, unauthorizedCommand: SafetyIncidents.App.UnauthorizedRequestCommand));
            Locator.CurrentMutable.RegisterLazySingleton<SIncidentsRoutingService>(
                () => new SIncidentsRoutingServiceImplementation());
            Locator.CurrentMutable.RegisterLazySingleton<SIncidentsIdentityService>(
                () => new SIncidentsIdentityServiceImplementation(variables: null, restService: null, dialogService: null));
            Locator.CurrentMutable.RegisterLazySingleton<Sri.Xamarin.Services.IDialogService>(
                () => new Sri.Xamarin.Services.DialogService());
            Locator.CurrentMutable.RegisterLazySingleton<SIncidentsISectionFactory>(
                () => new SIncidentsSectionFactory());
            Locator.CurrentMutable.RegisterLazySingleton<ISentryLogger>(
                () => new SentryLogger());

            FormsApp.Current.Resources.Clear();
            FormsApp.Current.Resources.MergedDictionaries.Clear();
            ClearRoute();

            await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
            {
                FormsApp.Current.Resources.MergedDictionaries.Add(SIncidentsAppResources.SharedInstance);
                FormsApp.Current.Resources.MergedDictionaries.Add(SIncidentsDevicesStyleGeneral.SharedInstance);

                FormsApp.Current.MainPage = new SIncidentsAppShell(_ExitCommand);
            });
        }

        /// <summary>
        /// Declared async void because Command takes an Action, so whoever executes the command
        /// does not wait for the page swap to finish.
        /// </summary>
        private async void PerformAppExit()
        {
            // Removes the sub-app's top-level resources before the host's general style dictionary
            // is merged back in.
            FormsApp.Current.Resources.Clear();

            await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
            {
                FormsApp.Current.Resources.MergedDictionaries.Add(DevicesStyleGeneral.SharedInstance);

                // A new host AppShell becomes the main page, so Shell.Current now refers to the
                // host shell.
                FormsApp.Current.MainPage = new AppShell();
            });
        }

        /// <summary>
        /// Starts the SafetyInspection sub-app; its dialog service comes from its own Dialogs
        /// namespace rather than the shared Sri one.
        /// </summary>
        public async Task StartSRInspections()
        {
            Locator.CurrentMutable.RegisterLazySingleton<SInspectionVariables>(
                () => new SInspectionVariablesImplementation());
            Locator.CurrentMutable.RegisterLazySingleton<SInspectionRestService>(
                () => new SInspectionRestServiceImplementation(variables: null, unauthorized: SafetyInspection.App.UnauthorizedRequestCommand));
            Locator.CurrentMutable.RegisterLazySingleton<SInspectionRoutingService>(
                () => new SInspectionRoutingServiceImplementation());
            Locator.CurrentMutable.RegisterLazySingleton<SInspectionIdentityService>(
                () => new SInspectionIdentityServiceImplementation(variables: null, restService: null, dialogService: null));
            Locator.CurrentMutable.RegisterLazySingleton<SafetyInspection.Services.Dialogs.IDialogService>(
                () => new SafetyInspection.Services.Dialogs.FormsDialogService());
            Locator.CurrentMutable.RegisterLazySingleton<ISentryLogger>(
                () => new SentryLogger());

            FormsApp.Current.Resources.Clear();
            FormsApp.Current.Resources.MergedDictionaries.Clear();
            ClearRoute();

            await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
            {
                FormsApp.Current.Resources.MergedDictionaries.Add(SInspectionAppResources.SharedInstance);
                FormsApp.Current.Resources.MergedDictionaries.Add(SInspectionDevicesStyleGeneral.SharedInstance);

                FormsApp.Current.MainPage = new SInspectionAppShell(_ExitCommand);
            });
        }

        /// <summary>
        /// Starts the SafetyTraining sub-app. On top of the common services it needs a file
        /// manager, an advertisement provider, a SQLite menu database and an observable data
        /// provider.
        /// </summary>
        public async Task StartSRTraining()
        {
            Locator.CurrentMutable.RegisterLazySingleton<STrainingVariables>(
                () => new STrainingVariablesImplementation());
            Locator.CurrentMutable.RegisterLazySingleton<STrainingRestService>(
                () => new STrainingRestServiceImplementation(variables: null, unauthorized: SafetyTraining.App.UnauthorizedRequestCommand));
            Locator.CurrentMutable.RegisterLazySingleton<STrainingRoutingService>(
                () => new STrainingRoutingServiceImplementation());
            Locator.CurrentMutable.RegisterLazySingleton<STrainingIdentityService>(
                () => new STrainingIdentityServiceImplementation(variables: null, restService: null, dialogService: null));
            Locator.CurrentMutable.RegisterLazySingleton<Sri.Xamarin.Services.IDialogService>(
                () => new Sri.Xamarin.Services.DialogService());
            Locator.CurrentMutable.RegisterLazySingleton<SafetyTraining.Services.IFileManager>(
                () => new SafetyTraining.Services.FileManager());
            // Unlike the Forms provider, this one passes the parameters from
            // CreateServiceParameters on without adding a user id.
            Locator.CurrentMutable.RegisterLazySingleton<Sri.Xamarin.Models.IAdvertisementProvider>(() =>
            {
                var restService = Locator.Current.GetService<SafetyTraining.Services.IRestService>();
                var variables = Locator.Current.GetService<SafetyTraining.IVariables>();

                var parameters = restService.CreateServiceParameters();

                return new Sri.Xamarin.Models.WebServiceAdvertisementProvider(
                    SafetyTraining.Services.RestService.GetAdsUrl, parameters);
            });
            // The database path is read from the Training file manager when this factory first
            // runs; that manager is registered above, so it can be resolved by then.
            Locator.CurrentMutable.RegisterLazySingleton<STrainingIMenuItemDatabase>(
                () => new SafetyTraining.Services.SqliteDatabase(GetTrainingDatabaseFilePath()));
            Locator.CurrentMutable.RegisterLazySingleton<STrainingIDataProviderObservable>(
                () => new SafetyTraining.Services.DataProviderObservable());
            Locator.CurrentMutable.RegisterLazySingleton<ISentryLogger>(
                () => new SentryLogger());

            FormsApp.Current.Resources.Clear();
            FormsApp.Current.Resources.MergedDictionaries.Clear();
            ClearRoute();

            await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
            {
                FormsApp.Current.Resources.MergedDictionaries.Add(STraningAppResources.SharedInstance);
                FormsApp.Current.Resources.MergedDictionaries.Add(STrainingDevicesStyleGeneral.SharedInstance);

                // Runs inside the main-thread block after the dictionaries are merged and before
                // the shell is built, so this setup has finished before the shell is constructed.
                SafetyTraining.App.SetupDataProvider();

                FormsApp.Current.MainPage = new SafetyTraining.AppShell(_ExitCommand);
            });
        }

        /// <summary>
        /// Starts the SafetyJSA sub-app. It is the only Start method that also chooses a data
        /// provider, through SetupDataProviderJSA, before touching the UI.
        /// </summary>
        public async Task StartSRJSA()
        {
            Locator.CurrentMutable.RegisterLazySingleton<JSAIVariables>(
                () => new JSAVariablesImplementation());
            Locator.CurrentMutable.RegisterLazySingleton<JSAIRestService>(
                () => new JSAIRestServiceImplementation(variables: null, unauthorized: SafetyJSA.App.UnauthorizedRequestCommand));
            Locator.CurrentMutable.RegisterLazySingleton<JSAIRoutingService>(
                () => new JSAIRoutingServiceImplementation());
            Locator.CurrentMutable.RegisterLazySingleton<IJSAIdentityService>(
                () => new JSAIdentityServiceImplementation(variables: null, restService: null, dialogService: null));
            Locator.CurrentMutable.RegisterLazySingleton<Sri.Xamarin.Services.IDialogService>(
                () => new Sri.Xamarin.Services.DialogService());
            Locator.CurrentMutable.RegisterLazySingleton<JSAIFileManager>(
                () => new JSAFileManagerImplementation());
            // Bridges a platform implementation from the Xamarin.Forms DependencyService into
            // Splat; DependencyService is queried only when IHtmlToPdfService is first resolved.
            Locator.CurrentMutable.RegisterLazySingleton<JSAIHtmlToPdfService>(
                () => Xamarin.Forms.DependencyService.Get<JSAIHtmlToPdfService>());
            // Follows the Training pattern: the parameters come straight from the JSA rest
            // service, and the ads URL is the static GetAdsUrl on the JSA RestService type.
            Locator.CurrentMutable.RegisterLazySingleton<Sri.Xamarin.Models.IAdvertisementProvider>(() =>
            {
                var restService = Locator.Current.GetService<JSAIRestService>();
                var variables = Locator.Current.GetService<JSAIVariables>();

                var parameters = restService.CreateServiceParameters();

                return new Sri.Xamarin.Models.WebServiceAdvertisementProvider(
                    JSAIRestServiceImplementation.GetAdsUrl, parameters);
            });
            // The menu database singleton opens the path reported by the JSA file manager,
            // resolved when this singleton is first requested.
            Locator.CurrentMutable.RegisterLazySingleton<JSAIMenuItemDatabase>(
                () => new JSAIMenuItemDatabaseImplementation(GetJSADatabaseFilePath()));
            Locator.CurrentMutable.RegisterLazySingleton<JSAIDataProviderObservable>(
                () => new JSAIDataProviderObservableImplementation());
            Locator.CurrentMutable.RegisterLazySingleton<ISentryLogger>(
                () => new SentryLogger());

            // Must follow the registrations above, because SetupDataProviderJSA resolves the
            // observable provider, the variables and the rest service from Locator. It runs on the
            // caller's thread, before the resource reset.
            SetupDataProviderJSA();

            FormsApp.Current.Resources.Clear();
            FormsApp.Current.Resources.MergedDictionaries.Clear();
            ClearRoute();

            await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
            {
                FormsApp.Current.Resources.MergedDictionaries.Add(JSAAppResources.SharedInstance);
                FormsApp.Current.Resources.MergedDictionaries.Add(JSADevicesStyleGeneral.SharedInstance);

                // SafetyJSA.App.SetupDataProvider also runs on the main thread before the shell is
                // constructed, after SetupDataProviderJSA has already chosen a provider.
                SafetyJSA.App.SetupDataProvider();

                FormsApp.Current.MainPage = new JSAAppShell(_ExitCommand);
            });
        }

        /// <summary>
        /// Points the JSA observable data provider at the rest service when the variables report
        /// online, and at a SQLite database otherwise. Each branch first checks the current
        /// provider's concrete type, so calling it again in the same state changes nothing.
        /// </summary>
        internal static void SetupDataProviderJSA()
        {
            var currentDataProvider = Locator.Current.GetService<JSAIDataProviderObservable>();
            var variables = Locator.Current.GetService<JSAIVariables>();

            // The comparison is an exact, case-sensitive match on "online"; null or any other
            // value, such as "Online" or "offline", takes the second branch. Example: status
            // "offline" with the rest service current switches to SQLite, while status "online"
            // with the rest service already current does nothing.
            if (variables.OnlineStatus == "online"
                && !(currentDataProvider.CurrentDataProvider is JSAIRestServiceImplementation))
            {
                var restService = Locator.Current.GetService<JSAIRestService>();
                // The lazy singleton registered as the JSA rest service becomes the data provider,
                // so one RestService instance serves both roles.
                currentDataProvider.SetNewProvider((JSAIDataProvider)restService);
            }

            else if (variables.OnlineStatus != "online" && !(currentDataProvider.CurrentDataProvider is SafetyJSA.Services.SqliteDatabase))
            {
                // A fresh SqliteDatabase is created on the JSA database path. It is a separate
                // instance from the menu database singleton registered in StartSRJSA, though both
                // open the same file path.
                currentDataProvider.SetNewProvider(new JSASqliteDatabase(GetJSADatabaseFilePath()));
            }
        }

        /// <summary>
        /// Delegates to the current Shell, so it depends on a Shell being the main page, which
        /// every Start method and the exit command install. The route string is passed to GoToAsync
        /// unchanged.
        /// </summary>
        public Task NavigateTo(string route)
        {
            return Xamarin.Forms.Shell.Current.GoToAsync(route);
        }

        /// <summary>
        /// Pops the top page from the current Shell's navigation stack instead of navigating by
        /// route.
        /// </summary>
        public Task GoBack()
        {
            return Xamarin.Forms.Shell.Current.Navigation.PopAsync();
        }

        /// <summary>
        /// Resolves the Training file manager on every call, so the path comes from whichever
        /// registration is current in Locator.
        /// </summary>
        private static string GetTrainingDatabaseFilePath()
        {
            return Locator.Current.GetService<STrainingIFileManager>().GetDatabaseFilePath();
        }

        /// <summary>
        /// Unregisters every route known to Xamarin.Forms Routing, so routes registered by the
        /// previous sub-app's shell do not linger when the next shell registers its own.
        /// </summary>
        private static void ClearRoute()
        {
            // The route keys are read through reflection from the non-public static GetRouteKeys
            // on Routing. It is invoked with no instance and no arguments, as a static member that
            // takes none.
            var methodInfo = typeof(Routing).GetMethod("GetRouteKeys", BindingFlags.NonPublic | BindingFlags.Static);

            foreach (var str in (string[])methodInfo.Invoke(null, null))
            {
                global::Xamarin.Forms.Routing.UnRegisterRoute(str);
            }
        }

        /// <summary>
        /// Works like the Training helper but against the JSA file manager. It serves both the
        /// registered menu database and the offline branch of SetupDataProviderJSA.
        /// </summary>
        private static string GetJSADatabaseFilePath()
        {
            return Locator.Current.GetService<JSAIFileManager>().GetDatabaseFilePath();
        }
    }
}
