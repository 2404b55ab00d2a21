/*
 * Builds a settings panel in code with a header, an account section, and a login form and
 * logged-in options that share grid row 2, shown by IsLoginShown and IsLogoutShown. All state and
 * commands bind to the inherited BindingContext, texts come from Translate bindings and styles
 * from GetStaticResource.
 */
using SafetyJSA.Helpers;
using SafetyJSA.LocalizationResources;
using Sri.Xamarin.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA.Views.Settings
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginContent : ContentView
	{
		public LoginContent ()
		{
			InitializeComponent ();

            // A fresh dictionary is used because adding "InvertBoolConv" again to the dictionary
            // InitializeComponent filled would throw on the duplicate key.
            Resources = new ResourceDictionary();
            Resources.Add("InvertBoolConv", new Sri.Xamarin.Converters.InverseBoolConverter());
        }

        private Button deleteAccountBtn;
        private Label EmailEntry;
        private Image RevealPasswordImg;
        private Button OnlineOfflineBtn;
        private Switch AutoCropSwitch;

        private void InitializeComponent()
        {
            Resources.Add("InvertBoolConv", new InverseBoolConverter());

            var rootGrid = new Grid { BackgroundColor = Color.Silver, Padding = new Thickness(0) };
            for (int i = 0; i < 4; i++)
                rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Header with the signed-in user and the app version
            var headerLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 0,
                Padding = new Thickness(0, 5, 0, 5)
            };
            Grid.SetRow(headerLayout, 0);
            var headerRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            var loggedInLbl = new Label
            {
                FontSize = 12,
                Padding = new Thickness(5, 0, 0, 0),
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold
            };
            loggedInLbl.SetBinding(Label.TextProperty, new Binding("LoggedInAsName", stringFormat: AppResources.LblLoggedIn));
            headerRow.Children.Add(loggedInLbl);
            var versionLbl = new Label
            {
                FontSize = 12,
                Padding = new Thickness(0, 0, 5, 0),
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End
            };
            versionLbl.SetBinding(Label.TextProperty, "AppVersion");
            headerRow.Children.Add(versionLbl);
            headerLayout.Children.Add(headerRow);
            rootGrid.Children.Add(headerLayout);

            // Account authentication
            var accountLayout = new StackLayout
            {
                Padding = new Thickness(40, 0, 40, 0),
                VerticalOptions = LayoutOptions.Start,
                Spacing = 0,
                BackgroundColor = Color.Silver
            };
            Grid.SetRow(accountLayout, 1);
            var accountLbl = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontAttributes = FontAttributes.Bold
            };
            accountLbl.SetBinding(Label.TextProperty, Translate("LblAccountAuthentication"));
            accountLayout.Children.Add(accountLbl);
            var logoutLbl = CreateLinkLabel("LblLogout", "LogoutCommand");
            logoutLbl.SetBinding(VisualElement.IsVisibleProperty, "IsLogoutShown");
            accountLayout.Children.Add(logoutLbl);
            deleteAccountBtn = new Button { VerticalOptions = LayoutOptions.Center };
            deleteAccountBtn.SetBinding(VisualElement.IsVisibleProperty, "IsDeleteShown");
            deleteAccountBtn.SetBinding(Button.TextProperty, Translate("BtnDeleteAccount"));
            deleteAccountBtn.SetBinding(Button.CommandProperty, "DeleteAccountCommand");
            deleteAccountBtn.Style = (Style)GetStaticResource("Btn_White_Submit");
            accountLayout.Children.Add(deleteAccountBtn);
            rootGrid.Children.Add(accountLayout);

            // Login form
            var loginLayout = new StackLayout
            {
                Padding = new Thickness(40, 0, 40, 0),
                VerticalOptions = LayoutOptions.Start,
                Spacing = 0,
                BackgroundColor = Color.Silver
            };
            Grid.SetRow(loginLayout, 2);
            loginLayout.SetBinding(VisualElement.IsVisibleProperty, "IsLoginShown");

            EmailEntry = new Label();
            EmailEntry.SetBinding(Label.TextProperty, Translate("LblEmailUsername"));
            EmailEntry.Style = (Style)GetStaticResource("Standard_Label");
            loginLayout.Children.Add(EmailEntry);

            var usernameEntry = new Entry { BackgroundColor = Color.White };
            usernameEntry.SetBinding(Entry.TextProperty, "Username", BindingMode.TwoWay);
            usernameEntry.SetBinding(Entry.PlaceholderProperty, Translate("LblEmailUsername"));
            usernameEntry.Style = (Style)GetStaticResource("Standard_Entry");
            usernameEntry.Keyboard = Keyboard.Email;
            usernameEntry.ReturnType = ReturnType.Next;
            loginLayout.Children.Add(usernameEntry);

            var passwordLbl = new Label();
            passwordLbl.SetBinding(Label.TextProperty, Translate("LblPassword"));
            passwordLbl.Style = (Style)GetStaticResource("Standard_Label");
            loginLayout.Children.Add(passwordLbl);

            var passwordGrid = new Grid { HorizontalOptions = LayoutOptions.CenterAndExpand };
            passwordGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            passwordGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            passwordGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var passwordRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetColumn(passwordRow, 0);
            var passwordEntry = new Entry { BackgroundColor = Color.White };
            passwordEntry.SetBinding(Entry.TextProperty, "Password", BindingMode.TwoWay);
            passwordEntry.SetBinding(Entry.PlaceholderProperty, Translate("LblPassword"));
            passwordEntry.SetBinding(Entry.IsPasswordProperty, "IsPassword");
            passwordEntry.Style = (Style)GetStaticResource("Standard_Entry");
            passwordEntry.SetBinding(Entry.ReturnCommandProperty, "LoginCommand");
            passwordEntry.ReturnType = ReturnType.Next;
            passwordEntry.WidthRequest = new OnIdiom<double>
            {
                Phone = new OnIdiom<double> { Phone = 180, Tablet = 365 },
                Tablet = new OnIdiom<double> { Phone = 240, Tablet = 365 }
            };
            passwordRow.Children.Add(passwordEntry);
            RevealPasswordImg = new Image();
            RevealPasswordImg.SetBinding(Image.SourceProperty, "ShowHideImg");
            RevealPasswordImg.HorizontalOptions = LayoutOptions.Start;
            var revealTap = new TapGestureRecognizer();
            revealTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowHidePasswordCommand");
            RevealPasswordImg.GestureRecognizers.Add(revealTap);
            passwordRow.Children.Add(RevealPasswordImg);
            passwordGrid.Children.Add(passwordRow);
            loginLayout.Children.Add(passwordGrid);

            var accessCodeLbl = new Label();
            accessCodeLbl.SetBinding(Label.TextProperty, Translate("LblAccessCode"));
            accessCodeLbl.Style = (Style)GetStaticResource("Standard_Label");
            accessCodeLbl.SetBinding(VisualElement.IsVisibleProperty, "IsAccessCodeShown");
            loginLayout.Children.Add(accessCodeLbl);

            var accessCodeEntry = new Entry();
            accessCodeEntry.SetBinding(Entry.TextProperty, "AccessCode", BindingMode.TwoWay);
            accessCodeEntry.SetBinding(Entry.PlaceholderProperty, Translate("LblAccessCode"));
            accessCodeEntry.SetBinding(VisualElement.IsVisibleProperty, "IsAccessCodeShown");
            accessCodeEntry.Style = (Style)GetStaticResource("Standard_Entry");
            accessCodeEntry.SetBinding(Entry.ReturnCommandProperty, "LoginCommand");
            accessCodeEntry.ReturnType = ReturnType.Done;
            loginLayout.Children.Add(accessCodeEntry);

            var loginBtn = new Button { Margin = new Thickness(0, 16, 0, 0), VerticalOptions = LayoutOptions.Center };
            loginBtn.SetBinding(Button.TextProperty, Translate("BtnLogin"));
            loginBtn.SetBinding(Button.CommandProperty, "LoginCommand");
            loginBtn.Style = (Style)GetStaticResource("Btn_Green_Submit");
            loginLayout.Children.Add(loginBtn);

            var resetPasswordLbl = CreateLinkLabel("LblResetPassword", "ResetPasswordCommand");
            resetPasswordLbl.Margin = new Thickness(0, 16, 0, 0);
            loginLayout.Children.Add(resetPasswordLbl);

            var assistanceLbl = CreateLinkLabel("LblLoginAssistanceSupport", "LoginAssistanceCommand");
            assistanceLbl.Margin = new Thickness(0, 16, 0, 0);
            loginLayout.Children.Add(assistanceLbl);

            var createAccountLbl = CreateLinkLabel("LblCreateAccount", "CreateAccountCommand");
            createAccountLbl.Margin = new Thickness(0, 16, 0, 0);
            createAccountLbl.SetBinding(VisualElement.IsVisibleProperty, "IsCreateAccountShown");
            loginLayout.Children.Add(createAccountLbl);

            var ssoLoginBtn = new Button { Margin = new Thickness(0, 16, 0, 0), VerticalOptions = LayoutOptions.Center };
            ssoLoginBtn.SetBinding(Button.TextProperty, Translate("BtnSSOLOGIN"));
            ssoLoginBtn.Style = (Style)GetStaticResource("Btn_Green_Submit");
            ssoLoginBtn.SetBinding(Button.CommandProperty, "SsoLoginCommand");
            loginLayout.Children.Add(ssoLoginBtn);

            loginLayout.Children.Add(new BoxView { HeightRequest = 60 });
            rootGrid.Children.Add(loginLayout);

            // Options shown while logged in
            var optionsLayout = new StackLayout
            {
                Padding = new Thickness(40, 0, 40, 0),
                VerticalOptions = LayoutOptions.Start,
                Spacing = 5,
                BackgroundColor = Color.Silver
            };
            Grid.SetRow(optionsLayout, 2);
            optionsLayout.SetBinding(VisualElement.IsVisibleProperty, "IsLogoutShown");

            var onlineRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            var workOnlineLbl = new Label();
            workOnlineLbl.SetBinding(Label.TextProperty, Translate("LblWorkOnline"));
            workOnlineLbl.Style = (Style)GetStaticResource("Standard_Label");
            workOnlineLbl.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Variables.IsFreeAccount", converter: (IValueConverter)GetStaticResource("InvertBoolConv")));
            onlineRow.Children.Add(workOnlineLbl);
            OnlineOfflineBtn = new Button { Margin = new Thickness(0) };
            OnlineOfflineBtn.SetBinding(VisualElement.BackgroundColorProperty, "OnlineOfflineBackgroundColor");
            OnlineOfflineBtn.SetBinding(Button.TextColorProperty, "OnlineOfflineTextColor");
            OnlineOfflineBtn.VerticalOptions = LayoutOptions.Center;
            OnlineOfflineBtn.SetBinding(Button.TextProperty, "OnlineOfflineText");
            OnlineOfflineBtn.HorizontalOptions = LayoutOptions.EndAndExpand;
            OnlineOfflineBtn.SetBinding(Button.CommandProperty, "OnlineOfflineCommand");
            OnlineOfflineBtn.Style = (Style)GetStaticResource("Btn_White_Smaller_Submit");
            OnlineOfflineBtn.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Variables.IsFreeAccount", converter: (IValueConverter)GetStaticResource("InvertBoolConv")));
            onlineRow.Children.Add(OnlineOfflineBtn);
            optionsLayout.Children.Add(onlineRow);

            var autoCropRow = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 10, 0, 0) };
            var autoCropLbl = new Label();
            autoCropLbl.SetBinding(Label.TextProperty, Translate("LblAutoCropImages"));
            autoCropLbl.Style = (Style)GetStaticResource("Standard_Label");
            autoCropRow.Children.Add(autoCropLbl);
            AutoCropSwitch = new Switch();
            AutoCropSwitch.SetBinding(Switch.IsToggledProperty, "AutoCropPhotos", BindingMode.TwoWay);
            AutoCropSwitch.OnColor = (Color)GetStaticResource("Primary");
            AutoCropSwitch.ThumbColor = Color.White;
            AutoCropSwitch.HorizontalOptions = LayoutOptions.EndAndExpand;
            autoCropRow.Children.Add(AutoCropSwitch);
            optionsLayout.Children.Add(autoCropRow);

            var editDescRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            editDescRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsToggled", source: AutoCropSwitch));
            editDescRow.Margin = new Thickness(10, 0, 0, 0);
            editDescRow.Padding = new Thickness(0, 10, 0, 0);
            var editDescLbl = new Label();
            editDescLbl.SetBinding(Label.TextProperty, Translate("LblEditDescriptionAutoCrop"));
            editDescLbl.Style = (Style)GetStaticResource("Standard_Label");
            editDescRow.Children.Add(editDescLbl);
            var editDescSwitch = new Switch();
            editDescSwitch.SetBinding(Switch.IsToggledProperty, "EditDescriptionAfterAutoCrop", BindingMode.TwoWay);
            editDescSwitch.OnColor = (Color)GetStaticResource("Primary");
            editDescSwitch.ThumbColor = Color.White;
            editDescSwitch.HorizontalOptions = LayoutOptions.EndAndExpand;
            editDescRow.Children.Add(editDescSwitch);
            optionsLayout.Children.Add(editDescRow);
            rootGrid.Children.Add(optionsLayout);

            Content = rootGrid;
        }

        /// <summary>
        /// Makes a tappable link label whose text and tap command are bound by key and path.
        /// </summary>
        private Label CreateLinkLabel(string textKey, string commandPath)
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Blue,
                TextDecorations = TextDecorations.Underline
            };
            label.SetBinding(Label.TextProperty, Translate(textKey));
            label.Style = (Style)GetStaticResource("Label_Link");
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            label.GestureRecognizers.Add(tap);
            return label;
        }

        /// <summary>
        /// Gets the binding the TranslateExtension supplies for the key, called with no service
        /// provider.
        /// </summary>
        private static BindingBase Translate(string key)
        {
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private object GetStaticResource(string key)
        {
            // Looks in this view's resources first, then in the application's, whose indexer
            // throws if the key is absent there too.
            return Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];
        }
    }
}
