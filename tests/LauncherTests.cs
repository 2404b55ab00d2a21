using Xunit;

namespace BrilaRio.Tests
{
    /// <summary>The program's start: the launcher's module menu starts each module, and the module's exit item returns to the menu.</summary>
    public class LauncherTests
    {
        [Theory]
        [InlineData("Forms", "> LoginPage", "Back to Safety Menu")]
        [InlineData("Obs", "> LoginPage", "Back to OBS Main")]
        [InlineData("Incidents", "> LoginPage", "Back to Safety Menu")]
        [InlineData("Inspections", "> LoginPage", "Back to OBS Main")]
        [InlineData("JSA", "> LoginPage", "Menu Back Safety Main")]
        [InlineData("Training", "> LoginPage", "Back to OBS Main")]
        [InlineData("Scan", "\"Safety Scan\"", "Back to Safety Main")]
        public void MenuItemStartsTheModuleAndItsExitReturns(string item, string moduleScreen, string exitItem)
        {
            using var phone = new TestPhone("BrilaRio.App", withServer: false);
            Assert.Contains("AppShell > ItemsPage", phone.Screen);
            Assert.Contains("Row \"" + item + "\"", phone.Screen);

            Assert.Contains(moduleScreen, phone.Do("tap " + item));
            Assert.DoesNotContain("ItemsPage", phone.Screen);

            Assert.Contains("AppShell > ItemsPage", phone.Do("tap " + exitItem));
            Assert.Null(phone.Phone.Crash);
        }
    }
}
