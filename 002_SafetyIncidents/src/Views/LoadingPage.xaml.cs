/*
 * Builds the loading screen, either by loading its XAML at runtime or by building the same element
 * tree in code. The page creates its own LoadingViewModel as its binding context and reaches its
 * commands only through bindings. The Shell back button invokes BackButtonCommand with the fixed
 * parameter ShellNavigation, and the page's Appearing and Disappearing events each trigger a
 * command through an event behavior. The visible content is a splash image filling a grid, with a
 * centred stack laid over it that holds a running activity indicator and a translated white label.
 * All objects are created first, then configured and attached, and the page's Content is set last.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents.Views
{
    /// <summary>
    /// code behind for LoadingPage.
    /// </summary>
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views/LoadingPage.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LoadingPage : global::Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// InitializeComponent has to run in the constructor because it sets the whole element
        /// tree, the behaviors and the binding context.
        /// </summary>
        public LoadingPage ()
        {
            InitializeComponent ();
        }
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private  void InitializeComponent ()
        {
            // Picks how the page is built. If the resource loader is enabled and can supply
            // Views/LoadingPage.xaml for this assembly and instance, or if a XAML file provider
            // returns content for this type, the markup is parsed at runtime. The else branch
            // builds the tree in code only when neither applies.
            if (global::Xamarin.Forms.Internals.ResourceLoader.IsEnabled && global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery { AssemblyName = typeof(LoadingPage).GetTypeInfo().Assembly.GetName(), ResourcePath = "Views/LoadingPage.xaml", Instance = this })) 
                __InitComponentRuntime();
            else if (false || global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null && global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(GetType()) != null) 
                __InitComponentRuntime();
            else {
                // Every object is declared up front so the creation block below can assign each
                // one inside its diagnostics registration call.
                global::SafetyIncidents.ViewModels.LoadingViewModel loadingViewModel;
                global::Xamarin.Forms.Xaml.BindingExtension bindingextension1;
                global::SafetyIncidents.ViewModels.BackNavigationSource backnavigationsource1;
                global::Xamarin.Forms.BackButtonBehavior backbuttonbehavior1;
                global::Xamarin.Forms.Xaml.BindingExtension bindingextension2;
                global::Sri.Xamarin.Behaviors.InvokeCommandAction invokecommandaction1;
                global::Sri.Xamarin.Behaviors.EventHandlerBehavior eventhandlerbehavior1;
                global::Xamarin.Forms.Xaml.BindingExtension bindingextension3;
                global::Sri.Xamarin.Behaviors.InvokeCommandAction invokecommandaction2;
                global::Sri.Xamarin.Behaviors.EventHandlerBehavior eventhandlerbehavior2;
                global::Xamarin.Forms.Image image1;
                global::Xamarin.Forms.ActivityIndicator activityindicator1;
                global::SafetyIncidents.Helpers.TranslateExtension translateextension1;
                global::Xamarin.Forms.Label label1;
                global::Xamarin.Forms.StackLayout stacklayout1;
                global::Xamarin.Forms.Grid grid1;
                global::SafetyIncidents.Views.LoadingPage loadingpage1;
                // Each object is created inside RegisterSourceInfo, which records the XAML file
                // and the element's position so that diagnostic tools can map the live object back
                // to its markup. The view model is created here, so each LoadingPage instance gets
                // its own LoadingViewModel.
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo (loadingViewModel = new global::SafetyIncidents.ViewModels.LoadingViewModel(), new global::System.Uri("Views/LoadingPage.xaml;assembly=SafetyIncidents", global::System.UriKind.Relative), 11, 10);
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo (bindingextension1 = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Views/LoadingPage.xaml;assembly=SafetyIncidents", global::System.UriKind.Relative), 15, 29);
                // ShellNavigation is an enum value, not a new object, but it has its own position
                // in the markup and is registered the same way.
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo (backnavigationsource1 = global::SafetyIncidents.ViewModels.BackNavigationSource.ShellNavigation, new global::System.Uri("Views/LoadingPage.xaml;assembly=SafetyIncidents", global::System.UriKind.Relative), 15, 63);
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo (backbuttonbehavior1 = new global::Xamarin.Forms.BackButtonBehavior(), new global::System.Uri("Views/LoadingPage.xaml;assembly=SafetyIncidents", global::System.UriKind.Relative), 15, 10);
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo (bindingextension2 = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Views/LoadingPage.xaml;assembly=SafetyIncidents", global::System.UriKind.Relative), 20, 44);
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo (invokecommandaction1 = new global::Sri.Xamarin.Behaviors.InvokeCommandAction(), new global::System.Uri("Views/LoadingPage.xaml;assembly=SafetyIncidents", global::System.UriKind.Relative), 20, 14);
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo (eventhandlerbehavior1 = new global::Sri.Xamarin.Behaviors.EventHandlerBehavior(), new global::System.Uri("Views/LoadingPage.xaml;assembly=SafetyIncidents", global::System.UriKind.Relative), 19, 10);
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo (bindingextension3 = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Views/LoadingPage.xaml;assembly=SafetyIncidents", global::System.UriKind.Relative), 23, 44);
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo (invokecommandaction2 = new global::Sri.Xamarin.Behaviors.InvokeCommandAction(), new global::System.Uri("Views/LoadingPage.xaml;assembly=SafetyIncidents", global::System.UriKind.Relative), 23, 14);
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo (eventhandlerbehavior2 = new global::Sri.Xamarin.Behaviors.EventHandlerBehavior(), new global::System.Uri("Views/LoadingPage.xaml;assembly=SafetyIncidents", global::System.UriKind.Relative), 22, 10);
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo (image1 = new global::Xamarin.Forms.Image(), new global::System.Uri("Views/LoadingPage.xaml;assembly=SafetyIncidents", global::System.UriKind.Relative), 28, 10);
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo (activityindicator1 = new global::Xamarin.Forms.ActivityIndicator(), new global::System.Uri("Views/LoadingPage.xaml;assembly=SafetyIncidents", global::System.UriKind.Relative), 31, 14);
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo (translateextension1 = new global::SafetyIncidents.Helpers.TranslateExtension(), new global::System.Uri("Views/LoadingPage.xaml;assembly=SafetyIncidents", global::System.UriKind.Relative), 34, 20);
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo (label1 = new global::Xamarin.Forms.Label(), new global::System.Uri("Views/LoadingPage.xaml;assembly=SafetyIncidents", global::System.UriKind.Relative), 34, 14);
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo (stacklayout1 = new global::Xamarin.Forms.StackLayout(), new global::System.Uri("Views/LoadingPage.xaml;assembly=SafetyIncidents", global::System.UriKind.Relative), 30, 10);
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo (grid1 = new global::Xamarin.Forms.Grid(), new global::System.Uri("Views/LoadingPage.xaml;assembly=SafetyIncidents", global::System.UriKind.Relative), 27, 6);
                // The page itself is registered last, as the root object.
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo (loadingpage1 = this, new global::System.Uri("Views/LoadingPage.xaml;assembly=SafetyIncidents", global::System.UriKind.Relative), 2, 2);
                // Reuses a name scope already on the page, or creates one, and attaches it. The
                // same scope is later passed to the translate extension's value target provider.
                var nameScope = global::Xamarin.Forms.Internals.NameScope.GetNameScope (loadingpage1) ?? new global::Xamarin.Forms.Internals.NameScope();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope (loadingpage1, nameScope);
                // Hides the Shell navigation bar, and sets splash.png as the page background
                // behind the content.
                loadingpage1.SetValue(global::Xamarin.Forms.Shell.NavBarIsVisibleProperty, false);
                loadingpage1.SetValue(global::Xamarin.Forms.Page.BackgroundImageSourceProperty, new global::Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("splash.png"));
                loadingpage1.SetValue(global::Xamarin.Forms.BindableObject.BindingContextProperty, loadingViewModel);
                // ProvideValue(null) turns the path BackButtonCommand into a binding for
                // BackButtonBehavior.Command. The command parameter is fixed to ShellNavigation,
                // so the command gets that value every time it runs. The behavior takes effect
                // only once it is attached through Shell.BackButtonBehaviorProperty.
                bindingextension1.Path = "BackButtonCommand";
                var bindingBase1 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)bindingextension1).ProvideValue(null);
                backbuttonbehavior1.SetBinding(global::Xamarin.Forms.BackButtonBehavior.CommandProperty, bindingBase1);
                backbuttonbehavior1.SetValue(global::Xamarin.Forms.BackButtonBehavior.CommandParameterProperty, backnavigationsource1);
                loadingpage1.SetValue(global::Xamarin.Forms.Shell.BackButtonBehaviorProperty, backbuttonbehavior1);
                // Wires the Appearing event. The event behavior gets the event name as a string,
                // and its single action invokes the command bound to PageAppearingCommand. The
                // action goes into the behavior's Actions collection before the behavior is added
                // to the page's Behaviors.
                eventhandlerbehavior1.SetValue(global::Sri.Xamarin.Behaviors.EventHandlerBehavior.EventNameProperty, "Appearing");
                bindingextension2.Path = "PageAppearingCommand";
                var bindingBase2 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)bindingextension2).ProvideValue(null);
                invokecommandaction1.SetBinding(global::Sri.Xamarin.Behaviors.InvokeCommandAction.CommandProperty, bindingBase2);
                ((global::System.Collections.ObjectModel.Collection<global::Sri.Xamarin.Behaviors.IAction>)eventhandlerbehavior1.GetValue(global::Sri.Xamarin.Behaviors.BehaviorPropertiesBase.ActionsProperty)).Add(invokecommandaction1);
                ((global::System.Collections.Generic.ICollection<global::Xamarin.Forms.Behavior>)loadingpage1.GetValue(global::Xamarin.Forms.VisualElement.BehaviorsProperty)).Add(eventhandlerbehavior1);
                // Same wiring for Disappearing, invoking PageDisappearingCommand. The two
                // behaviors are separate instances, each with its own action.
                eventhandlerbehavior2.SetValue(global::Sri.Xamarin.Behaviors.EventHandlerBehavior.EventNameProperty, "Disappearing");
                bindingextension3.Path = "PageDisappearingCommand";
                var bindingBase3 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)bindingextension3).ProvideValue(null);
                invokecommandaction2.SetBinding(global::Sri.Xamarin.Behaviors.InvokeCommandAction.CommandProperty, bindingBase3);
                ((global::System.Collections.ObjectModel.Collection<global::Sri.Xamarin.Behaviors.IAction>)eventhandlerbehavior2.GetValue(global::Sri.Xamarin.Behaviors.BehaviorPropertiesBase.ActionsProperty)).Add(invokecommandaction2);
                ((global::System.Collections.Generic.ICollection<global::Xamarin.Forms.Behavior>)loadingpage1.GetValue(global::Xamarin.Forms.VisualElement.BehaviorsProperty)).Add(eventhandlerbehavior2);
                // Aspect.Fill stretches the splash image to cover the grid, ignoring its aspect
                // ratio. The image is added before the stack layout. Neither child sets a row or
                // column, so both share the grid's first cell and the later child is drawn on top,
                // which places the indicator and label over the image.
                image1.SetValue(global::Xamarin.Forms.Image.SourceProperty, new global::Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("splash.png"));
                image1.SetValue(global::Xamarin.Forms.Image.AspectProperty, global::Xamarin.Forms.Aspect.Fill);
                grid1.Children.Add(image1);
                // Centring the stack in both directions keeps the indicator and label in the
                // middle of the image at any screen size.
                stacklayout1.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                stacklayout1.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                // The indicator is white, visible and running from the start. IsVisible is
                // converted from the string True, as the markup gives it.
                activityindicator1.SetValue(global::Xamarin.Forms.ActivityIndicator.ColorProperty, Color.White);
                activityindicator1.SetValue(global::Xamarin.Forms.ActivityIndicator.IsRunningProperty, true);
                activityindicator1.SetValue(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.VisualElement.VisibilityConverter().ConvertFromInvariantString("True"));
                stacklayout1.Children.Add(activityindicator1);
                // The label text is not a literal: the key LblTextLoading goes to
                // TranslateExtension, and its result is bound to Label.Text.
                translateextension1.Text = "LblTextLoading";
                // Builds the service provider the extension receives. The target chain runs from
                // the label out through the stack layout and grid to the page, the target property
                // is Label.TextProperty, and the name scope is the page's. The provider also holds
                // a type resolver for the markup's namespace prefixes against this assembly, plus
                // the element's markup position.
                var valueProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
                var valueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(new object[] { label1, stacklayout1, grid1, loadingpage1 }, global::Xamarin.Forms.Label.TextProperty, nameScope);
                valueProvider.Add(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget), valueTargetProvider);
                valueProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), valueTargetProvider);
                var namespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
                namespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
                namespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                namespaceResolver.Add("vm", "clr-namespace:SafetyIncidents.ViewModels");
                namespaceResolver.Add("behaviors", "clr-namespace:Sri.Xamarin.Behaviors;assembly=Sri.Xamarin");
                namespaceResolver.Add("helpers", "clr-namespace:SafetyIncidents.Helpers");
                valueProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(namespaceResolver, typeof(global::SafetyIncidents.Views.LoadingPage).Assembly));
                valueProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(34, 20)));
                // ProvideValue returns a BindingBase here, so it is applied with SetBinding rather
                // than SetValue, and Label.Text follows the binding instead of holding a fixed
                // string.
                var bindingBase4 = translateextension1.ProvideValue(valueProvider);
                label1.SetBinding(global::Xamarin.Forms.Label.TextProperty, bindingBase4);
                label1.SetValue(global::Xamarin.Forms.Label.TextColorProperty, Color.White);
                stacklayout1.Children.Add(label1);
                grid1.Children.Add(stacklayout1);
                // Content is assigned only after the tree is fully assembled, so the page receives
                // the finished grid in one step.
                loadingpage1.SetValue(global::Xamarin.Forms.ContentPage.ContentProperty, grid1);
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void __InitComponentRuntime ()
        {
            // Runtime path: parses this type's XAML and applies it to the instance, in place of
            // the tree built in the else branch.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml (this, typeof(global::SafetyIncidents.Views.LoadingPage));
        }
    }
}
