using System.Linq;
using System.Threading;
using Xunit;

namespace BrilaRio.Tests
{
    /// <summary>Each module's standalone start: loading page, then login, and the login button reaches the login call.</summary>
    public class ModuleStartTests
    {
        [Theory]
        [InlineData("SafetyIncidents.App", "\"Email Username\"", "Password", "Log In")]
        [InlineData("SafetyTraining.App", "\"Lbl Email Username\"", "Password", "Btn Login")]
        [InlineData("PelvoLor.App", "EmailEntry", "PasswordEntry", "Sign in")]
        [InlineData("SafetyJSA.App", "\"Lbl Email Username\"", "Password", "Btn Login")]
        [InlineData("SafetyInspection.App", "EmailEntry", "PasswordEntry", "LoginBtn")]
        public void LoginButtonReachesTheLoginCall(string app, string userEntry, string passwordEntry, string loginButton)
        {
            using var phone = new TestPhone(app);
            Assert.Contains("> LoginPage", phone.Screen);
            phone.Do($"type {userEntry} nobody", $"type {passwordEntry} secret", "tap " + loginButton);
            Assert.True(SpinWait.SpinUntil(() => phone.Server.Store.Requests.Any(p => p.ToLowerInvariant().Contains("login")), 15000));
        }
    }
}
