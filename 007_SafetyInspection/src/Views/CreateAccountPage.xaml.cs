/*
 * Builds an account-creation page shown under Shell with a visible white, gray-tinted navigation
 * bar, where tapping an image toggles whether the password entry masks its text.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateAccountPage : ContentPage
    {
        public CreateAccountPage()
        {
            InitializeComponent();
            Shell.SetNavBarIsVisible(this, true);
            Shell.SetBackgroundColor(this, Color.White);
            Shell.SetForegroundColor(this, Color.Gray);

            // The image has no built-in tap event, so a gesture recognizer runs the toggle.
            RevealPasswordImg.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    RevealPassword();
                })
            });
        }

        private string RevealPassword()
        {
            // A masked entry is unmasked and its icon becomes conceal.png; an unmasked one is
            // masked again with reveal.png, so every tap flips both together.
            if (PasswordEntry.IsPassword)
            {
                RevealPasswordImg.Source = "conceal.png";
                PasswordEntry.IsPassword = false;
            }
            else
            {
                RevealPasswordImg.Source = "reveal.png";
                PasswordEntry.IsPassword = true;
            }
            return "";
        }
    }
}
