namespace SafetyJSA.Views
{
    /// <summary>
    /// The sign-in screen is the settings page, whose first tab is the account.
    /// </summary>
    public class LoginPage : SettingsPage
    {
    }
}
