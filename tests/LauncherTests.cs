/*
 * Drives the launcher app through a TestPhone with text commands, then checks the rendered screen
 * text, the app's resources, stored preferences and the server's records. Each test builds its own
 * phone inside a using block. Tests that pass withServer: false run without a server. A module's
 * login is one script of commands joined by '|', which Run splits and sends in order. Menu and
 * FirstMenuRow reach into the Shell's current page to read the menu list's rows and its refresh
 * state.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace BrilaRio.Tests
{
    /// <summary>The program's start (BrilaRio.App): the launcher's module menu, each module started, used and left
    /// from it, the language, the admin dashboard and the About tiles.</summary>
    public class LauncherTests
    {
        // A module's sign-in as typed at its login page: commands split at '|'.
        const string FormsLogin = "type EmailEntry alice|type PasswordEntry alice-pass|tap Login|alert Ok|alert Ok|type AccessCodeEntry 482913|tap Login";
        /// <summary>
        /// Obs answers the first Sign in with a single alert before the access code, where the
        /// Forms script needs two.
        /// </summary>
        const string ObsLogin = "type EmailEntry alice|type PasswordEntry alice-pass|tap Sign in|alert OK|type AccessCodeEntry 482913|tap Sign in";
        const string IncidentsLogin = "type \"Email Username\" alice|type Password alice-pass|tap Log In|alert OK|type \"Access Code\" 482913|tap Log In|alert OK";
        /// <summary>
        /// Inspections has no access code step: its script ends on the two alerts that follow
        /// LoginBtn.
        /// </summary>
        const string InspectionsLogin = "type EmailEntry alice|type PasswordEntry alice-pass|tap LoginBtn|alert Btn okay|alert Btn download";
        const string ToolboxLogin = "type \"Lbl Email Username\" alice|type Password alice-pass|tap Btn Login|alert Btn OK|type \"Access Code\" 482913|tap Btn Login|alert Btn OK";

        /// <summary>
        /// Sends each command to phone.Do in order and fails the test as soon as a reply contains
        /// "!! ". RemoveEmptyEntries drops the empty pieces that a leading, trailing or doubled '|'
        /// would make, so the empty script of the Scan row sends nothing.
        /// </summary>
        static void Run(TestPhone phone, string script)
        {
            foreach (var command in script.Split('|', StringSplitOptions.RemoveEmptyEntries))
                Assert.DoesNotContain("!! ", phone.Do(command));
        }

        // The home's pull-to-refresh around its menu list.
        static RefreshView Menu(TestPhone phone) =>
            (RefreshView)((Shell)phone.Phone.App.MainPage).CurrentPage.LogicalChildren.Single()
                .LogicalChildren.OfType<StackLayout>().Last().LogicalChildren.Single();

        /// <summary>
        /// Reads the first templated cell on the UI thread through Ui.Invoke. The pull test
        /// compares this reference before and after the pull, which proves the rows were rebuilt
        /// and not just kept.
        /// </summary>
        static Cell FirstMenuRow(TestPhone phone) =>
            phone.Phone.Ui.Invoke(() => ((ITemplatedItemsView<Cell>)Menu(phone).Content).TemplatedItems[0]);

        [Fact]
        public void HomeShowsTheHeaderAndTheModuleMenuAndAPullReloadsIt()
        {
            // Even without a server, the home renders its header label and all seven menu rows.
            using var phone = new TestPhone("BrilaRio.App", withServer: false);
            Assert.Contains("== AppShell > ItemsPage", phone.Screen);
            Assert.Contains("1 Label \"Menu Unified Safety Main\"", phone.Screen);
            Assert.Contains("ListView = 7 rows", phone.Screen);
            var firstRow = FirstMenuRow(phone);

            // After the pull the cells must be new objects (NotSame), and IsRefreshing must be
            // false again once the reload ends.
            Assert.Contains("ListView = 7 rows", phone.Do("pull Forms"));
            Assert.NotSame(firstRow, FirstMenuRow(phone));
            Assert.False(phone.Phone.Ui.Invoke(() => Menu(phone).IsRefreshing));
        }

        /// <summary>
        /// Each row gives the menu item to tap, its login script, its preference key prefix, a text
        /// to wait for once signed in, and the exit item that leads home. JSA and Training share
        /// the Toolbox script. Scan has no login and a null prefix, so its preference check is
        /// skipped.
        /// </summary>
        [Theory]
        [InlineData("Forms", FormsLogin, "Forms_", "Site Safety Inspection", "Back to Safety Menu")]
        [InlineData("Obs", ObsLogin, "Obs_", "Today: 1 |", "Back to OBS Main")]
        [InlineData("Incidents", IncidentsLogin, "Incidents_", "Cut hand at Warehouse 3", "Back to Safety Menu")]
        [InlineData("Inspections", InspectionsLogin, "Inspections_", "Harbor Mall walk", "Back to OBS Main")]
        [InlineData("JSA", ToolboxLogin, "Jsa_", "Warehouse Racking Install", "Menu Back Safety Main")]
        [InlineData("Training", ToolboxLogin, "Training_", "Using a Fire Extinguisher", "Back to OBS Main")]
        [InlineData("Scan", "", null, "\"Safety Scan\"", "Back to Safety Main")]
        public void MenuItemStartsTheModuleWhereAUserLogsInAndWorksAndItsExitReturns(string item, string login, string keys, string result, string exitItem)
        {
            // Unlike most tests here, this one runs with a server, so the logins and the seeded
            // observation reach its store.
            using var phone = new TestPhone("BrilaRio.App");
            // Obs's home counts the user's observations sent today.
            phone.Server.Store.Exec("INSERT INTO observations (account_id, user_id, status, obs_date) VALUES (100001, 2001, 'S', @p0)", DateTime.Now.ToString("yyyy-MM-dd"));

            // Tapping the item must already leave the home page before any login command is typed.
            Assert.DoesNotContain("ItemsPage", phone.Do("tap " + item));
            Run(phone, login);
            phone.Until(result);
            // The prefix plus "UsersLogin", for example "Jsa_UsersLogin", must hold the typed
            // user, so each module keeps its login under its own key.
            if (keys != null)
                Assert.Equal("alice", Xamarin.Essentials.Preferences.Get(keys + "UsersLogin", null));

            // The exit item must lead back to the home, and the phone must have recorded no crash
            // during the whole round trip.
            Assert.Contains("AppShell > ItemsPage", phone.Do("tap " + exitItem));
            Assert.Null(phone.Phone.Crash);
        }

        [Fact]
        public void AModuleStartedAfterAnotherHasOnlyItsOwnStyles()
        {
            using var phone = new TestPhone("BrilaRio.App", withServer: false);
            // Forms is started and left before Obs starts, so any Forms styles that remained would
            // still be in the app's resources.
            phone.Do("tap Forms", "tap Back to Safety Menu", "tap Obs");
            Assert.Contains("\"Observation App\"", phone.Screen);

            // Obs's HeaderStackColor being present while Forms' Btn_Red_Submit is absent shows the
            // resources were replaced, not merged, when the modules switched.
            var resources = phone.Phone.App.Resources;
            Assert.True(resources.TryGetValue("HeaderStackColor", out _));
            Assert.False(resources.TryGetValue("Btn_Red_Submit", out _));   // Forms' own style
        }

        [Fact]
        public void ChosenLanguageIsAppliedAndKeptAfterARestart()
        {
            using var phone = new TestPhone("BrilaRio.App", withServer: false);
            // The finally block puts en-US back, so that Spanish does not carry over into other
            // tests through the static culture managers.
            try
            {
                Assert.Contains("LanguagePicker = \"English\"", phone.Do("tap Menu Unified Settings"));

                // Picking Spanish must switch the toolkit's current culture to "es" right away.
                Assert.Contains("LanguagePicker = \"Spanish\"", phone.Do("select LanguagePicker Spanish"));
                Assert.Equal("es", Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current.CurrentCulture.Name);

                // The phone restarts the app: a new process, on the same phone's data.
                phone.Phone.Dispose();
                // The culture is reset to en-US before the restart, so the "es" read at the next
                // assertion can only come from what the app stored and reloads when it starts.
                Helpers.LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo("en-US"));
                // The restart uses a bare PhoneHost.Phone started by assembly name, not a
                // TestPhone.
                using var restarted = new PhoneHost.Phone();
                restarted.Start("BrilaRio.App");
                Assert.Equal("es", Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current.CurrentCulture.Name);
                Assert.Contains("LanguagePicker = \"Spanish\"", restarted.Do("tap Menu Unified Settings"));
            }
            finally
            {
                Helpers.LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo("en-US"));
            }
        }

        [Fact]
        public void AdminDashboardOpensTheAdminUrlAndReturnsHome()
        {
            using var phone = new TestPhone("BrilaRio.App", withServer: false);
            // The admin item opens its address outside the app, and the same screen already shows
            // the home again.
            var screen = phone.Do("tap Menu Unified Admin Dashboard");
            Assert.Contains(">> [open] https://login.example/admin/indexadmin", screen);
            Assert.Contains("== AppShell > ItemsPage", screen);
        }

        /// <summary>
        /// Tiles are named by their image file. The module title is quoted as it shows in the
        /// screen's first Label line.
        /// </summary>
        [Theory]
        [InlineData("forms_icon.png", "\"PelbeLor\"", "Back to Safety Menu")]
        [InlineData("incidents_icon.png", "\"Safety Incidents\"", "Back to Safety Menu")]
        public void AboutTileStartsItsModule(string tile, string moduleTitle, string exitItem)
        {
            using var phone = new TestPhone("BrilaRio.App", withServer: false);
            Assert.Contains("== AppShell > AboutPage", phone.Do("go AboutPage"));
            Assert.Contains("1 Label " + moduleTitle, phone.Do("tap " + tile));
            // A module started from a tile opens on its LoginPage.
            Assert.Contains("> LoginPage", phone.Screen);
            Assert.Contains("AppShell > ItemsPage", phone.Do("tap " + exitItem));
        }

        [Fact]
        public void ASessionRefusedByTheServerEndsAtTheModulesLogin()
        {
            using var phone = new TestPhone("BrilaRio.App");
            phone.Do("tap Inspections");
            Run(phone, InspectionsLogin);
            phone.Until("Harbor Mall walk");

            // Every session row gets an expiry one hour in the past, so the next request from the
            // signed-in module is refused.
            phone.Server.Store.Exec("UPDATE sessions SET expires = @p0", DateTime.UtcNow.AddHours(-1).ToString("o"));
            phone.Do("tap \"Harbor Mall walk\"");
            // The inspection's own error alert opens over the module's "Unauthorized" one.
            phone.Until("\"Job summary error msg\"");
            // Closing the inspection's alert uncovers the Unauthorized alert beneath it. Closing
            // that one lands on LoginPage with the stored session token removed.
            Assert.Contains("-- alert \"Unauthorized\" \"Unauthorized\" [OK]", phone.Do("alert Btn okay"));
            Assert.Contains("> LoginPage", phone.Do("alert OK"));
            Assert.Null(Xamarin.Essentials.SecureStorage.GetAsync("Inspections_SessionToken").Result);

            // Signing in again uses the same script and reaches HomePage, where the job is listed
            // once more.
            Run(phone, InspectionsLogin);
            Assert.Contains("Harbor Mall walk", phone.Until("> HomePage"));
            // The Inspect tab left open finds no job (the login resets it); the job then opens with its categories.
            Run(phone, "alert Btn okay|tap \"Harbor Mall walk\"");
            phone.Until("Fire Protection");
        }
    }
}
