using Xunit;

namespace BrilaRio.Tests
{
    /// <summary>Each module's standalone start: loading page, then login, and the login button reaches the server.</summary>
    public class ModuleStartTests
    {
        [Theory]
        [InlineData("SafetyIncidents.App", "Log In")]
        [InlineData("SafetyTraining.App", "Btn Login")]
        [InlineData("PelvoLor.App", "Sign in")]
        [InlineData("SafetyJSA.App", "Btn Login")]
        public void LoginButtonReachesTheLoginCall(string app, string loginButton)
        {
            using var phone = new TestPhone(app, withServer: false);
            Assert.Contains("> LoginPage", phone.Screen);
            phone.Do("type \"Email Username\" nobody", "type Password secret", "tap " + loginButton);
            phone.Until("-- alert");
        }
    }
}
