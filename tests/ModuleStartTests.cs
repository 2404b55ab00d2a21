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
        /// Each row names the module's entry points as the test host shows them; names with spaces
        /// are quoted so "type" takes them as one name.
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
            // The call must be absent before typing, so the wait below proves the tap caused it
            // and not the start.
            Assert.DoesNotContain(phone.Server.Store.Requests, p => p.Equals(loginCall, StringComparison.OrdinalIgnoreCase));
            phone.Do($"type {userEntry} nobody", $"type {passwordEntry} secret", "tap " + loginButton);
            // SpinUntil returns false once 15000 ms pass, which fails the test instead of hanging
            // it.
            Assert.True(SpinWait.SpinUntil(() => phone.Server.Store.Requests.Any(p => p.Equals(loginCall, StringComparison.OrdinalIgnoreCase)), 15000));
        }
    }
}
