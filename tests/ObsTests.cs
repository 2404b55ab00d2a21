/*
 * Runs the Obs module app (PelvoLor.App) end to end against a server: login, logout, password
 * help, registration, account deletion, the server's menu and the observation form. Each test then
 * checks the screen text, the server store's rows and the request paths it logged. Start clears
 * the module's static database before each phone. LogIn builds on Start, and NewObservation builds
 * on LogIn. Calls, Below and Today pull request names, screen numbers and the daily count out of
 * that text.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace BrilaRio.Tests
{
    /// <summary>The Obs module's jobs (PelvoLor.App) against the server stand-in, then the rules they rest on.</summary>
    public class ObsTests
    {
        /// <summary>A fresh phone: the module keeps its SQLite database in a static, which a new app process would not have.</summary>
        static TestPhone Start()
        {
            // Sets the private static _Database to null through reflection, so a new phone does
            // not reuse an earlier test's database in the same process. If the field is renamed,
            // GetField returns null and SetValue throws a NullReferenceException.
            typeof(PelvoLor.App).GetField("_Database", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return new TestPhone("PelvoLor.App");
        }

        /// <summary>
        /// Stops after tapping Sign in. Callers wait for the outcome with Until, because the
        /// server's answer can arrive after Do returns.
        /// </summary>
        static void TypeLogin(TestPhone phone, string user, string password)
            => phone.Do("type EmailEntry " + user, "type PasswordEntry " + password, "tap Sign in");

        /// <summary>Signs in on a new device (the access code step) and waits for the observation page.</summary>
        static TestPhone LogIn(string user = "alice", string password = "alice-pass", string code = "482913")
        {
            var phone = Start();
            TypeLogin(phone, user, password);
            // A phone unknown to the account first gets the access code alert. The code is typed
            // and Sign in is tapped a second time.
            phone.Until("Access code has been sent to your email.");
            phone.Do("alert OK", "type AccessCodeEntry " + code, "tap Sign in");
            phone.Until("Button \"New Observations\"");
            // Waiting for "Today: " as well lets callers read the count from phone.Screen right
            // away, as the submit test does.
            phone.Until("Today: ");
            return phone;
        }

        /// <summary>Logs in and opens a new observation form.</summary>
        static TestPhone NewObservation()
        {
            var phone = LogIn();
            phone.Do("tap New Observations");
            phone.Until("Button \"Submit\"");
            return phone;
        }

        /// <summary>
        /// Returns the store's raw value. COUNT(*) comes back as a long, which is why the
        /// assertions compare with 2L and 0L.
        /// </summary>
        static object Scalar(TestPhone phone, string sql, params object[] args) => phone.Server.Store.Scalar(sql, args);

        /// <summary>The paths the app asked the server for, in order.</summary>
        static string[] Calls(TestPhone phone) => phone.Server.Store.Requests.Select(p => p.Substring(p.LastIndexOf('/') + 1)).ToArray();

        /// <summary>The screen number of the line below the first line holding the text (for the form's unnamed editors).</summary>
        static string Below(string screen, string text) => (int.Parse(screen.Split('\n').First(l => l.Contains(text)).Trim().Split(' ')[0]) + 1).ToString();

        /// <summary>
        /// Reads the number after "Today: ". With no match the group is empty and int.Parse throws
        /// a FormatException.
        /// </summary>
        static int Today(string screen) => int.Parse(Regex.Match(screen, @"Today: (\d+)").Groups[1].Value);

        static string PhotoFile(string name)
        {
            // The file goes into a fixed folder under the temp path and overwrites any earlier
            // file of that name. The folder is created first because WriteAllBytes does not create
            // folders.
            var path = Path.Combine(Path.GetTempPath(), "brilario-tests", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The array holds 22 bytes, the size the submit test expects in "Photo 2 (22 bytes)".
            File.WriteAllBytes(path, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 0x10, 0x4A, 0x46, 0x49, 0x46, 0, 1, 1, 0, 0, 1, 0, 1, 0, 0, 0xFF, 0xD9 });
            return path;
        }

        /// <summary>Fills the form of a free account (its location is the typed text) as a negative observation, the form's default.</summary>
        static void Fill(TestPhone phone, string location, string description)
        {
            // An empty location types empty text, which the required-field test relies on.
            phone.Do("type Location " + location);
            phone.Do("type " + Below(phone.Screen, "\"What did you see?\"") + " " + description);
        }

        // ---- jobs ----

        [Fact]
        public void LogInOnNewDeviceAsksAccessCodeThenOpensObservations()
        {
            using var phone = LogIn();
            Assert.Contains("> ObsPage", phone.Screen);
            Assert.Contains("FlyoutItem \"Settings\"", phone.Screen);
            // Tests the server's devices table for this phone being added next to the seeded one.
            Assert.Equal(2L, Scalar(phone, "SELECT COUNT(*) FROM devices WHERE user_id = 2001"));   // the seeded one and this phone
        }

        [Theory]
        [InlineData("alice", "wrong", "The password you entered does not match our records")]
        [InlineData("carol", "carol-pass", "Your account is On-Hold.")]
        [InlineData("dave", "dave-pass", "Your account is expired.")]
        [InlineData("erin", "erin-pass", "You are not authorized to use this module")]
        public void LogInRefusedShowsTheReason(string user, string password, string message)
        {
            // These accounts are refused at the password step. No access code page may appear
            // after the alert is closed.
            using var phone = Start();
            TypeLogin(phone, user, password);
            phone.Until(message);
            var screen = phone.Do("alert OK");
            Assert.Contains("> LoginPage", screen);
            Assert.DoesNotContain("AccessCodeEntry", screen);
        }

        [Fact]
        public void LogOutReturnsToLoginAndKeepsObservationsClosed()
        {
            using var phone = LogIn();
            phone.Do("tap Settings");
            phone.Until("Logged in as alice@northwind.example");
            phone.Do("tap Logout");
            phone.Until("You have been logged out.");
            // After logging out, tapping Observations must lead to the login page with an empty
            // email form.
            phone.Do("alert OK", "tap Observations");
            Assert.Contains("> LoginPage", phone.Screen);
            Assert.Contains("Entry #EmailEntry", phone.Screen);
        }

        [Fact]
        public void ResetPasswordMailsTheUser()
        {
            using var phone = Start();
            // Only a user name is typed. The server looks up the user's stored address, and the
            // test reads that address back from the emails table.
            phone.Do("type EmailEntry dave", "tap Reset Password");
            phone.Until("password reset link");
            Assert.Equal("dave@lapsed.example", Scalar(phone, "SELECT to_list FROM emails WHERE kind = 'reset'"));
        }

        [Theory]
        [InlineData("grace@northwind.example", "this action must be confirmed via email", "verification")]
        [InlineData("alice@northwind.example", "Sent Email", "credentials")]
        public void LoginAssistanceMailsCredentialsOrVerification(string email, string message, string kind)
        {
            using var phone = Start();
            phone.Do("tap Login Assistance Support", "type EmailEntry " + email, "tap BtnEmailCredential");
            phone.Until(message);
            Assert.Equal(email, Scalar(phone, "SELECT to_list FROM emails WHERE kind = @p0", kind));
            // Email Support opens a mail draft, shown on screen as a "[mail]" line.
            Assert.Contains("[mail] to: support@company.example", phone.Do("alert OK", "tap Email Support"));
        }

        [Fact]
        public void DeleteAccountAsksThenSendsTheRequest()
        {
            using var phone = LogIn();
            phone.Do("tap Settings", "tap Delete Account");
            phone.Until("Remove Account");
            // Cancelling the confirm alert must send nothing (zero emails) before the second try,
            // which uses Delete.
            phone.Do("alert Cancel");
            Assert.Equal(0L, Scalar(phone, "SELECT COUNT(*) FROM emails WHERE kind = 'delete account'"));
            phone.Do("tap Delete Account", "alert Delete");
            phone.Until("Delete request sent successfully.");
            Assert.Equal("alice@northwind.example", Scalar(phone, "SELECT to_list FROM emails WHERE kind = 'delete account'"));
        }

        [Fact]
        public void SsoCancelledBySignInServiceStaysOnLogin()
        {
            using var phone = Start();
            // When the sign-in service cancels, the app stays on LoginPage and shows no alert.
            var screen = phone.Do("tap Configured SSO");
            Assert.Contains("(cancelled)", screen);
            Assert.Contains("> LoginPage", screen);
            Assert.DoesNotContain("-- alert", screen);
        }

        [Fact]
        public void RegisterCreatesTheAccountAndReturnsToLogin()
        {
            using var phone = Start();
            phone.Do("tap Create Account");
            phone.Until("> RegistrationPage");
            // The confirmation is typed in upper case and registration still succeeds, so the two
            // emails are compared without regard to case.
            phone.Do("type \"First Name\" Nina", "type \"Last Name:\" North", "type Email nina@north.test",
                     "type \"Confirmation Sent\" NINA@north.test", "type Company: North Co", "select State: CA",
                     "tap Request PelvoLor Credentials");
            phone.Until("Your login will be created after your account is approved.");
            phone.Do("alert OK");
            phone.Until("> LoginPage");
            // Joins users to accounts to check that the typed company became the new user's
            // account name.
            Assert.Equal("North Co", Scalar(phone, "SELECT a.name FROM users u JOIN accounts a ON a.id = u.account_id WHERE u.email = 'nina@north.test' AND u.first_name = 'Nina'"));
        }

        [Theory]
        [InlineData("", "nina@north.test", "nina@north.test", "North Co", "Missing First Name")]
        [InlineData("Nina", "nina@north", "nina@north", "North Co", "Invalid Email")]
        [InlineData("Nina", "nina@north.test", "nina@south.test", "North Co", "Non Matching Email")]
        [InlineData("Nina", "nina@north.test", "nina@north.test", "", "Missing Company")]
        public void RegisterWithBadInputShowsTheCheckAndSendsNothing(string first, string email, string confirm, string company, string title)
        {
            // Each row breaks one registration rule and names the alert title it must raise.
            using var phone = Start();
            phone.Do("tap Create Account");
            phone.Until("> RegistrationPage");
            phone.Do($"type \"First Name\" {first}", "type \"Last Name:\" North", $"type Email {email}",
                     $"type \"Confirmation Sent\" {confirm}", $"type Company: {company}", "tap Request PelvoLor Credentials");
            phone.Until("alert \"" + title + "\"");
            // A refused form must not send the CreateObservationAccount request.
            Assert.DoesNotContain("CreateObservationAccount", Calls(phone));
        }

        [Fact]
        public void MenuFromServerOpensTheSafetyDocs()
        {
            using var phone = LogIn();
            var flyout = phone.Screen.Split('\n').Where(l => l.Contains("FlyoutItem")).ToList();
            Assert.Equal(3, flyout.Count);   // observations, docs (titled as the resources say), settings
            // The flyout's second item is tapped by its screen number, because its title comes
            // from the resources and not from the code.
            phone.Do("tap " + flyout[1].Trim().Split(' ')[0]);
            var docs = phone.Until("> SafetyDocsPage");
            Assert.Contains("Row \"Northwind Site Rules\"", docs);
            Assert.Contains("Row \"Stop Work Authority\"", docs);
            Assert.Contains("[open] https://auth.obsportal.example/Docs/stop-work-authority.pdf", phone.Do("tap Stop Work Authority"));
        }

        [Fact]
        public void ObservationPageOfFreeAccountShowsCountsAndLeavesTheListsOut()
        {
            using var phone = NewObservation();
            var form = phone.Do("type \"Responsible Party\" Lee\\n");
            Assert.Contains("Entry \"Location\"", form);
            // For a free account the form has a typed Location and no Category. The counts are
            // fetched, but none of the list requests are made.
            Assert.DoesNotContain("Category", form);
            var calls = Calls(phone);
            Assert.Contains("GetObsSummary", calls);
            foreach (var list in new[] { "GetFacilityGroups", "GetFacilitiesByGroup", "GetCategories", "GetCauses", "GetLocationResponsibleParties" })
                Assert.DoesNotContain(list, calls);
        }

        [Fact]
        public void SubmitSavesPhotosAndSendsThenCountsGoUp()
        {
            using var phone = LogIn();
            var before = Today(phone.Screen);
            phone.Do("tap New Observations");
            phone.Until("Button \"Submit\"");
            Fill(phone, "Loading dock", "Pallets stacked in the walkway");
            // Each Add photo is answered at its picker alert with a file path.
            phone.Do("tap Add photo", "alert " + PhotoFile("obs-1.jpg"), "tap Add photo", "alert " + PhotoFile("obs-2.jpg"));
            Assert.Contains("Photo 2 (22 bytes)", phone.Screen);
            phone.Do("tap Submit");
            // Waiting for the count to reach before plus one shows the server counted the new
            // observation as sent today.
            var home = phone.Until("Today: " + (before + 1));
            Assert.Contains("Button \"New Observations\"", home);
            // Looks for the sent observation through its stored data text, which must hold the
            // typed location, the description and a type of "2".
            var id = Scalar(phone, "SELECT id FROM observations WHERE user_id = 2001 AND status = 'S' AND data LIKE '%\"location\":\"Loading dock\"%' AND data LIKE '%Pallets stacked in the walkway%' AND data LIKE '%\"type\":\"2\"%'");
            Assert.NotNull(id);
            Assert.Equal(2L, Scalar(phone, "SELECT COUNT(*) FROM obs_photos WHERE observation_id = @p0", id));
            Assert.Equal("safety@northwind.example", Scalar(phone, "SELECT to_list FROM emails WHERE kind = 'observation'"));   // the account mails sent ones
            // no ObsSaveGeo: the map field is left out for a free account
            Assert.Equal(new[] { "ObsUpdateAndSend", "FileUpload", "FileUpload", "ObsUpdateAndSend" },
                         Calls(phone).Where(c => c == "ObsUpdateAndSend" || c == "FileUpload" || c == "ObsSaveGeo"));
            phone.Do("tap New Observations");
            // After a submit, the next new form starts with an empty Location.
            Assert.Contains("Entry \"Location\" = \"\"", phone.Until("Button \"Submit\""));
        }

        [Theory]
        [InlineData("", "Pallets stacked in the walkway", "Please select")]
        [InlineData("Loading dock", "", "Please enter observation")]
        public void SubmitWithRequiredFieldEmptyShowsTheMessage(string location, string description, string message)
        {
            using var phone = NewObservation();
            Fill(phone, location, description);
            phone.Do("tap Submit");
            phone.Until(message);
            // A refused submit must not send ObsUpdateAndSend.
            Assert.DoesNotContain("ObsUpdateAndSend", Calls(phone));
        }

        [Fact]
        public void CancelResetsTheFormOnlyAfterConfirming()
        {
            using var phone = NewObservation();
            Fill(phone, "Loading dock", "Pallets stacked in the walkway");
            phone.Do("tap Cancel");
            phone.Until("Cancel Observation");
            // Answering No keeps the typed values. Answering Yes goes home, and the next form is
            // empty, with nothing sent.
            Assert.Contains("Entry \"Location\" = \"Loading dock\"", phone.Do("alert No"));
            phone.Do("tap Cancel", "alert Yes");
            phone.Until("Button \"New Observations\"");
            Assert.Contains("Entry \"Location\" = \"\"", phone.Do("tap New Observations"));
            Assert.DoesNotContain("ObsUpdateAndSend", Calls(phone));
        }

        // ---- rules ----

        [Fact]
        public void DeletingAPhotoOfTheNextObservationClearsThePhotoLimitMessage()
        {
            using var phone = NewObservation();
            // The first form is cancelled and a second one is opened, so the photos belong to the
            // next observation.
            phone.Do("tap Cancel", "alert Yes", "tap New Observations");
            phone.Until("Button \"Submit\"");
            var photo = PhotoFile("obs-1.jpg");
            // Six photos reach the limit, and a seventh tap shows the limit message.
            for (var i = 0; i < 6; i++)
                phone.Do("tap Add photo", "alert " + photo);
            phone.Do("tap Add photo");
            Assert.Contains("No more than 6 images can be added.", phone.Screen);
            // Deleting a single photo must remove the limit message again.
            Assert.DoesNotContain("No more than 6 images", phone.Do("tap Delete photo 1"));
        }
    }
}
