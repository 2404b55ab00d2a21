/*
 * Checks, for five app types, that each starts on its login page and that no Entry or Label under
 * the current page has a font family beginning with "FontFamily:". It then checks that typing
 * credentials and tapping the login control makes the in-process server record that module's login
 * path.
 */
using System;
using System.Linq;
using System.Threading;
using Xunit;

namespace BrilaRio.Tests
{
    /// <summary>Each module's standalone start: loading page, then login, and the login button reaches the login call.</summary>
    public class ModuleStartTests
    {
        /// <summary>
        /// Each row gives the app type, the element names for the host's type and tap commands
        /// (quoted when a name has spaces), and the expected request path.
        /// </summary>
        [Theory]
        [InlineData("SafetyIncidents.App", "\"Email Username\"", "Password", "Log In", "/Incidents.asmx/UserLoginStepOne")]
        [InlineData("SafetyTraining.App", "\"Lbl Email Username\"", "Password", "Btn Login", "/Training.asmx/UserLogin")]
        [InlineData("PelvoLor.App", "EmailEntry", "PasswordEntry", "Sign in", "/Observations.asmx/UserLoginStepOne")]
        [InlineData("SafetyJSA.App", "\"Lbl Email Username\"", "Password", "Btn Login", "/JSA.asmx/UserLogin")]
        [InlineData("SafetyInspection.App", "EmailEntry", "PasswordEntry", "LoginBtn", "/loginserv.asmx/getuseruuid")]
        public void LoginButtonReachesTheLoginCall(string app, string userEntry, string passwordEntry, string loginButton, string loginCall)
        {
            using var phone = new TestPhone(app);
            Assert.Contains("> LoginPage", phone.Screen);
            // The styles' font family is the family's name, not a whole font written out as text.
            Assert.DoesNotContain(phone.Phone.Ui.Invoke(() => FontFamilies(Xamarin.Forms.Shell.Current.CurrentPage).ToList()), f => f.StartsWith("FontFamily:"));
            // Asserting absence first means a request sent during start cannot satisfy the wait
            // below.
            Assert.DoesNotContain(phone.Server.Store.Requests, p => p.Equals(loginCall, StringComparison.OrdinalIgnoreCase));
            phone.Do($"type {userEntry} nobody", $"type {passwordEntry} secret", "tap " + loginButton);
            // Polls for up to 15 seconds and compares paths case-insensitively.
            Assert.True(SpinWait.SpinUntil(() => phone.Server.Store.Requests.Any(p => p.Equals(loginCall, StringComparison.OrdinalIgnoreCase)), 15000));
        }

        /// <summary>
        /// Recurses depth-first through logical children, yielding an Entry's or Label's FontFamily
        /// only when it is not null.
        /// </summary>
        static System.Collections.Generic.IEnumerable<string> FontFamilies(Xamarin.Forms.Element element) =>
            new[] { (element as Xamarin.Forms.Entry)?.FontFamily ?? (element as Xamarin.Forms.Label)?.FontFamily }.Where(f => f != null)
                .Concat(((Xamarin.Forms.IElementController)element).LogicalChildren.SelectMany(FontFamilies));
    }
}
