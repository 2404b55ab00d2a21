/*
 * Drives SafetyJSA.App through scripted screen commands and checks each outcome on the rendered
 * screen and in the server's SQL store. The helpers at the top build the common paths. LogIn walks
 * the credential and access-code prompts, LogInPaid moves the default account's rows to a new paid
 * account before signing in, and Offline builds on that to download data and switch the app
 * offline. Because the app's calls finish asynchronously, tests read row numbers from the screen
 * text with Line and wait with Until, Shown or Eventually. Every test disposes its phone through a
 * using declaration; the facts cover single jobs, and the theories at the end check refusals and
 * account-based gating.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace BrilaRio.Tests
{
    /// <summary>
    /// The JSA module (SafetyJSA.App) against the server stand-in: signing in, the menu, the JSA
    /// list, creating and editing a JSA and its tasks, hazards, controls, PPE, trainings,
    /// chemicals and photos; attendees and signatures, the JSA's photo, e-mail, offline use and
    /// sync (paid accounts), managing users, registration and login assistance.
    /// </summary>
    public class JsaTests
    {
        /// <summary>Signs in on a fresh phone (a new device: the access code is asked for) and waits for the JSA list.</summary>
        static TestPhone LogIn(string user = "alice", string password = "alice-pass", string accessCode = "482913", TestPhone phone = null)
        {
            // A caller can pass a phone it has already prepared, as LogInPaid does after seeding
            // the store; otherwise a fresh app instance is started here.
            phone ??= new TestPhone("SafetyJSA.App");
            // The first Login tap sends only the credentials. Because the device is new, the next
            // wait expects the access-code prompt rather than the list.
            phone.Do("type \"Lbl Email Username\" " + user, "type Password " + password, "tap Btn Login");
            phone.Until("Title Access Code Required");
            // The same Login button is tapped a second time, now with the access code filled in. A
            // wrong code ends at a different alert, as AWrongAccessCodeDoesNotRecordTheDevice
            // shows.
            phone.Do("alert Btn OK", "type \"Access Code\" " + accessCode, "tap Btn Login");
            phone.Until("Title Login Success");
            phone.Do("alert Btn OK");
            // The helper returns only once the list heading is shown, so callers can tap list rows
            // straight away.
            phone.Until("Lbl My JSAs");
            return phone;
        }

        /// <summary>Opens the JSA from the list and waits for its edit page.</summary>
        static void Open(TestPhone phone, string name)
        {
            // Waiting for the name first means the tap is sent only once that row has been
            // rendered.
            phone.Until(name);
            phone.Do("tap \"" + name + "\"");
            // The edit page is recognised by its name entry holding exactly this name, then by the
            // Tasks label, so callers start on a loaded page.
            phone.Until("Entry \"Txt JSA Name\" = \"" + name + "\"");
            phone.Until("Lbl Tasks");
        }

        /// <summary>The number of the nth screen line holding the text (for rows without a name of their own).</summary>
        static string Line(string screen, string text, int nth = 1)
            => screen.Split('\n').Where(l => l.Contains(text)).Skip(nth - 1).First().Trim().Split(' ')[0];

        static object Scalar(TestPhone phone, string sql, params object[] args) => phone.Server.Store.Scalar(sql, args);

        /// <summary>Runs the command and waits for the host's notice (a page opened, a mail drafted, a file shared); gives the screens seen.</summary>
        static string Shown(TestPhone phone, string command, string text)
        {
            // Do returns the screen text produced by the command, and that text starts the
            // accumulated transcript.
            var screens = phone.Do(command);
            // Polls up to 50 times with a 200 ms pause after each miss, about ten seconds in all.
            // Because every show output is appended, a notice that appeared only briefly still
            // counts.
            for (int i = 0; i < 50 && !screens.Contains(text); i++, System.Threading.Thread.Sleep(200))
                screens += phone.Do("show");
            // Fails the test if the notice never appeared. The returned transcript lets callers
            // parse what the notice carried, such as the shared file path.
            Assert.Contains(text, screens);
            return screens;
        }

        /// <summary>The test's own change: Northwind (alice's account) becomes the paid account 5000.</summary>
        static TestPhone LogInPaid()
        {
            var phone = new TestPhone("SafetyJSA.App");
            // The paid account row must exist before the user rows point at it. All of this
            // happens before signing in, so the session starts on the paid account.
            phone.Server.Store.Exec("INSERT INTO accounts (id, name, email) VALUES (5000, 'Northwind Builders', 'office@northwind.example')");
            // All five tables holding the default account's rows are moved together; moving only
            // users would leave the JSAs, groups and settings under the old id 100001.
            foreach (var table in new[] { "users", "jsa_users", "jsa_user_groups", "jsa_topics", "jsa_settings" })
                phone.Server.Store.Exec($"UPDATE {table} SET account_id = 5000 WHERE account_id = 100001");
            // The seeded phone is passed on, so LogIn reuses it instead of starting a fresh app.
            return LogIn(phone: phone);
        }

        /// <summary>Downloads the lists and the Roof Membrane JSA (with a photo), then works offline on the JSA list.</summary>
        static TestPhone Offline()
        {
            var phone = LogInPaid();
            try
            {
                // A file is written into the store's files folder, and a photo row naming it is
                // added to task 7202 of JSA 7001. This gives the offline copy a photo to download,
                // which the offline test then finds as the Old membrane label.
                File.WriteAllBytes(Path.Combine(phone.Server.Store.FilesDir, "roof.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 5, 6, 0xFF, 0xD9 });
                phone.Server.Store.Exec("INSERT INTO jsa_photos (topic_id, task_id, description, file) VALUES (7001, 7202, 'Old membrane', 'roof.jpg')");
                // The lists are downloaded first; the JSA download and the switch to offline
                // follow only after the Databases Downloaded alert is dismissed.
                phone.Do("tap \"Menu Settings\"", "tap \"Tab Download\"", "tap BtnDownloadOfflineDatabases");
                phone.Until("Title Databases Downloaded");
                // Only the Roof Membrane JSA is ticked, so the other JSAs stay off the phone. The
                // offline edit test relies on this when it asserts the trench JSA is absent.
                phone.Do("alert Btn OK", "tap BtnJSAsOffline", "tap \"( ) Roof Membrane Replacement\"", "tap \"Btn Download Selected JSAs\"", "alert Btn Download");
                phone.Until("> SettingsPage");
                // Going offline from the Account tab ends in a Download Offline Databases alert,
                // which must be dismissed before the menu can be used.
                phone.Do("tap \"Tab Account\"", "tap \"Lbl Online\"", "alert Btn Go Offline");
                phone.Until("Title Download Offline Databases");
                phone.Do("alert Btn OK", "tap \"Menu JSAs\"");
                // Returns once the downloaded JSA is listed, so callers can open it.
                phone.Until("Roof Membrane Replacement");
                return phone;
            }
            catch
            {
                // If any setup step fails, the phone is disposed here before rethrowing, since the
                // caller's using declaration never receives it.
                phone.Dispose();
                throw;
            }
        }

        /// <summary>Waits (up to 10 s) for a condition on the server's store that the app's calls bring about.</summary>
        static void Eventually(Func<bool> condition)
        {
            // The deadline is ten seconds of wall-clock time, measured in UTC so that a local
            // clock change cannot shift it.
            var end = DateTime.UtcNow.AddSeconds(10);
            while (!condition() && DateTime.UtcNow < end)
                System.Threading.Thread.Sleep(200);
            // The condition is checked once more after the loop. A condition that became true
            // right at the deadline still passes, and a false one fails at this assertion.
            Assert.True(condition());
        }

        // ---- the jobs ----

        [Fact]
        public void LogInOnANewDeviceWithTheAccessCodeShowsTheAccountsJsas()
        {
            // A fresh login on a new device is all this test needs. The expected count of 2 is one
            // more than the single row that AWrongAccessCodeDoesNotRecordTheDevice finds after a
            // refused code.
            using var phone = LogIn();
            phone.Until("Roof Membrane Replacement");
            Assert.Contains("Trench Excavation for Water Main", phone.Screen);
            // Boiler Service opens only under the other login used in
            // AddingToTheListsFollowsTheAccount, so its absence here shows the list is limited to
            // the signed-in account.
            Assert.DoesNotContain("Boiler Service", phone.Screen);
            Assert.Equal(2L, Scalar(phone, "SELECT COUNT(*) FROM devices WHERE user_id = 2001"));
        }

        /// <summary>
        /// Logging out from Settings must end on the login page, with its Login button shown again.
        /// </summary>
        [Fact]
        public void LogOutReturnsToTheLoginForm()
        {
            using var phone = LogIn();
            phone.Do("tap \"Menu Settings\"");
            phone.Until("Lbl Logged In: Alice Adams");
            phone.Do("tap \"Log Out\"");
            phone.Until("Logout Success Msg");
            phone.Do("alert Btn OK");
            phone.Until("Button \"Btn Login\"");
            Assert.Contains("> LoginPage", phone.Screen);
        }

        /// <summary>
        /// No login is needed: only the user name field is filled before Reset Password. The mail
        /// row of kind 'reset' shows the server mailed that user's stored address.
        /// </summary>
        [Fact]
        public void ResetPasswordMailsTheUser()
        {
            using var phone = new TestPhone("SafetyJSA.App");
            phone.Do("type \"Lbl Email Username\" alice", "tap \"Reset Password\"");
            phone.Until("Reset Password Sent Msg");
            Assert.Equal("alice@northwind.example", Scalar(phone, "SELECT to_list FROM emails WHERE kind = 'reset'"));
        }

        /// <summary>
        /// Again no login is needed; the assistance page takes an address, and the mail row of kind
        /// 'credentials' shows where the server sent them.
        /// </summary>
        [Fact]
        public void LoginHelpMailsTheCredentials()
        {
            using var phone = new TestPhone("SafetyJSA.App");
            phone.Do("tap \"Lbl Login Assistance Support\"");
            phone.Until("EmailEntry");
            phone.Do("type EmailEntry alice@northwind.example", "tap BtnEmailMyCredentials");
            phone.Until("Email Sent Msg");
            Assert.Equal("alice@northwind.example", Scalar(phone, "SELECT to_list FROM emails WHERE kind = 'credentials'"));
        }

        /// <summary>
        /// The server is asked only after the confirm alert is accepted. The check is a mail row of
        /// kind 'delete account', not the removal of the user row.
        /// </summary>
        [Fact]
        public void DeleteAccountAsksAndRequestsTheDeletion()
        {
            using var phone = LogIn();
            phone.Do("tap \"Menu Settings\"");
            phone.Do("tap \"Btn Delete Account\"");
            phone.Until("Title Delete Account Confirm");
            phone.Do("alert Btn Delete");
            phone.Until("Delete Account Success Msg");
            Assert.Equal("alice@northwind.example", Scalar(phone, "SELECT to_list FROM emails WHERE kind = 'delete account'"));
        }

        /// <summary>
        /// The SSO tap must leave the app on the login page. The 500 ms wait gives any alert time
        /// to appear before the absence of one is asserted.
        /// </summary>
        [Fact]
        public void SsoCancelledAtTheSignInServiceStaysOnTheLoginPage()
        {
            using var phone = new TestPhone("SafetyJSA.App");
            phone.Do("tap \"Btn SSOLOGIN\"", "wait 500");
            Assert.Contains("> LoginPage", phone.Screen);
            Assert.DoesNotContain("-- alert", phone.Screen);
        }

        /// <summary>
        /// Manage Users must be among the menu entries, and Safety Docs must list the account's
        /// documents as rows.
        /// </summary>
        [Fact]
        public void TheServersMenuIsShownAndDocsOpensTheSafetyDocuments()
        {
            using var phone = LogIn();
            Assert.Contains("FlyoutItem \"Menu Manage Users\"", phone.Screen);
            phone.Do("tap \"Menu Safety Docs\"");
            phone.Until("Row \"Northwind JSA Procedure\"");
            Assert.Contains("Row \"Writing a Good JSA\"", phone.Screen);
        }

        /// <summary>
        /// The pending-approval label is checked before searching. The trailing backslash-n in the
        /// typed text submits the search, and Eventually waits for the other JSA to drop out
        /// because the filtered list arrives asynchronously.
        /// </summary>
        [Fact]
        public void SearchFindsTheJsaWithTheApprovalKeyAndOpensIt()
        {
            using var phone = LogIn();
            Assert.Contains("Lbl Pending Approval", phone.Screen);
            phone.Do("type \"Txt Search My JSAs\" trench\\n");
            Eventually(() => !phone.Do("show").Contains("Roof Membrane Replacement"));
            Assert.Contains("Trench Excavation for Water Main", phone.Screen);
            Open(phone, "Trench Excavation for Water Main");
            Assert.Contains("Lbl Hazard: Cave-in", phone.Screen);
        }

        [Fact]
        public void CreateABlankJsaLandsOnItsEditPage()
        {
            using var phone = LogIn();
            phone.Do("tap \"Btn New JSA\"");
            phone.Until("Btn Save New JSA");
            // The tap targets the Include Photos box, which is shown ticked, and clears it before
            // the save.
            phone.Do("type \"Txt JSA Name\" Scaffold Erection", "type \"Txt Ref No\" JSA-200", "tap \"(x) Lbl Include Photos\"", "tap \"Btn Save New JSA\"");
            phone.Until("Entry \"Txt JSA Name\" = \"Scaffold Erection\"");
            var topic = phone.Server.Store.Row("SELECT * FROM jsa_topics WHERE name = 'Scaffold Erection'");
            Assert.Equal("JSA-200", topic["number"]);
            Assert.Equal("Alice Adams", topic["author"]);
            // group_concat over an ordered subquery gives a stable comma list. The expected
            // 1,2,3,4,6,7 are the section ids stored for the new JSA after that untick; 5 is not
            // among them.
            Assert.Equal("1,2,3,4,6,7", Scalar(phone, "SELECT group_concat(section_id) FROM (SELECT section_id FROM jsa_topic_sections WHERE topic_id = @p0 ORDER BY section_id)", topic["id"]));
        }

        /// <summary>
        /// A paid account and its user are seeded before login. The New JSA tap then offers a
        /// source choice that includes the JSA Bank, and a bank JSA from the Construction category
        /// is copied.
        /// </summary>
        [Fact]
        public void APaidAccountCreatesAJsaFromTheBank()
        {
            using var phone = new TestPhone("SafetyJSA.App");
            phone.Server.Store.Exec("INSERT INTO accounts (id, name) VALUES (5000, 'Paid Co')");
            phone.Server.Store.Exec("INSERT INTO users (id, account_id, username, email, password, access_code, first_name, last_name) VALUES (2900, 5000, 'paula', 'paula@paid.example', 'paula-pass', '123456', 'Paula', 'Price')");
            LogIn("paula", "paula-pass", "123456", phone);
            phone.Do("tap \"Btn New JSA\"");
            phone.Until("JSA Source JSA Bank");
            phone.Do("alert JSA Source JSA Bank");
            phone.Until("Construction");
            phone.Do("tap Construction");
            phone.Until("Ladder Use");
            // Forklift Operation must not be listed under Construction, which shows the category
            // filters the bank list.
            Assert.DoesNotContain("Forklift Operation", phone.Screen);
            phone.Do("tap \"Ladder Use\"");
            phone.Until("Entry \"Txt JSA Name\" = \"Ladder Use\"");
            phone.Do("tap \"Btn Save New JSA\"");
            // The copy's task label confirms that the bank JSA's tasks came along with it.
            phone.Until("Lbl Task (2): Set up and climb");
            // is_bank = 0 picks the saved copy rather than the bank entry of the same name, and
            // the copy must belong to the paid account 5000.
            Assert.Equal(5000L, Scalar(phone, "SELECT account_id FROM jsa_topics WHERE name = 'Ladder Use' AND is_bank = 0"));
        }

        [Fact]
        public void EditTheHeaderSectionsAndPageBreaksAndSave()
        {
            using var phone = LogIn();
            Open(phone, "Roof Membrane Replacement");
            phone.Do("type \"Txt Division\" Roofing East", "tap \"( ) Lbl Include Chemical\"");
            // Line gives the screen row number of the Include Chemical label, and the row right
            // after it is tapped. The assert below shows this sets force_page_break to Y for
            // section 4.
            phone.Do("tap " + (int.Parse(Line(phone.Screen, "Label \"Lbl Include Chemical\"")) + 1), "tap BtnUpdateJSA");
            phone.Until("Title Save JSA");
            Assert.Equal("Roofing East", Scalar(phone, "SELECT division FROM jsa_topics WHERE id = 7001"));
            Assert.Equal("Y", Scalar(phone, "SELECT force_page_break FROM jsa_topic_sections WHERE topic_id = 7001 AND section_id = 4"));
            // A blank name is refused by the server, and the page says so.
            phone.Do("alert Btn OK", "type \"Txt JSA Name\"", "tap BtnUpdateJSA");
            phone.Until("Title Error Saving");
            // The refused save must leave the stored name unchanged.
            Assert.Equal("Roof Membrane Replacement", Scalar(phone, "SELECT name FROM jsa_topics WHERE id = 7001"));
        }

        [Fact]
        public void DeleteAJsaAfterConfirming()
        {
            using var phone = LogIn();
            Open(phone, "Warehouse Racking Install");
            phone.Do("tap BtnDeleteJSA");
            phone.Until("Ttile Delete JSA");
            phone.Do("alert Btn Cancel");
            // Cancelling must leave the flag at 0. Deleting sets deleted to 1 rather than removing
            // the row, since the final assert reads the same row.
            Assert.Equal(0L, Scalar(phone, "SELECT deleted FROM jsa_topics WHERE id = 7003"));
            phone.Do("tap BtnDeleteJSA", "alert Btn Delete");
            phone.Until("Title Delete Success JSA");
            phone.Do("alert Btn OK");
            phone.Until("Lbl My JSAs");
            Assert.DoesNotContain("Warehouse Racking Install", phone.Screen);
            Assert.Equal(1L, Scalar(phone, "SELECT deleted FROM jsa_topics WHERE id = 7003"));
        }

        [Fact]
        public void CloneAJsaWithItsParts()
        {
            using var phone = LogIn();
            Open(phone, "Roof Membrane Replacement");
            phone.Do("tap CloneButton");
            phone.Until("Title Clone JSA");
            phone.Do("alert Btn Clone");
            phone.Until("Title Clone Success JSA");
            phone.Do("alert Btn OK");
            phone.Until("Roof Membrane Replacement (Copy)");
            var copy = Scalar(phone, "SELECT id FROM jsa_topics WHERE name = 'Roof Membrane Replacement (Copy)'");
            // The copy holds 3 tasks taken from the source and starts unapproved, with approved =
            // 'N'.
            Assert.Equal(3L, Scalar(phone, "SELECT COUNT(*) FROM jsa_tasks WHERE topic_id = @p0", copy));
            Assert.Equal("N", Scalar(phone, "SELECT approved FROM jsa_topics WHERE id = @p0", copy));
        }

        [Fact]
        public void TasksAreAddedEditedReorderedAndDeleted()
        {
            using var phone = LogIn();
            Open(phone, "Warehouse Racking Install");
            phone.Do("tap \"Lbl Tasks\"");
            phone.Until("Lbl New Task");
            foreach (var task in new[] { "Unload racking", "Assemble frames", "Anchor to floor" })
            {
                // Line finds the row number of the new-task Editor, which has no name of its own.
                // Waiting for each task's label makes the next add start only after the list has
                // refreshed.
                phone.Do("type " + Line(phone.Screen, "Editor") + " " + task, "tap \"Btn Add\"");
                phone.Until("Label \"" + task + "\"");
            }
            // The newline after the page name keeps the match to that exact page line before row
            // numbers are read for the buttons.
            phone.Until("> AddEditTasksPage\n");
            // Row numbers are read from the current screen each time, because every tap changes
            // the rows. Line's nth picks the second Up, the first Edit and the third Delete
            // button.
            phone.Do("tap " + Line(phone.Screen, "#UpImageButton", 2));
            phone.Until("Title Move Task");
            phone.Do("alert Btn OK");
            phone.Do("tap " + Line(phone.Screen, "#EditImageButton", 1));
            phone.Do("type " + Line(phone.Screen, "Editor") + " Unload and stage racking", "tap \"Btn Update\"");
            phone.Until("Label \"Unload and stage racking\"");
            phone.Do("tap " + Line(phone.Screen, "#DeleteImageButton", 3));
            phone.Do("alert Btn Delete");
            phone.Until("Msg Delete Success Task");
            phone.Do("alert Btn OK");
            phone.Until("Label \"Anchor to floor\"");
            // The expected numbers 1 and 2 show that the remaining tasks are numbered without a
            // gap after the delete.
            Assert.Equal("1 Unload and stage racking|2 Anchor to floor", string.Join("|",
                phone.Server.Store.Query("SELECT number, name FROM jsa_tasks WHERE topic_id = 7003 ORDER BY number").Select(r => r["number"] + " " + r["name"])));
        }

        [Fact]
        public void AHazardIsLinkedWithNotesAndRiskAndANewOneAdded()
        {
            using var phone = LogIn();
            Open(phone, "Trench Excavation for Water Main");
            phone.Do("tap \"Lbl Enter Hazard\"");
            phone.Until("Txt New Hazard");
            phone.Do("type \"Txt New Hazard\" Buried gas line", "tap BtnHazardAdd");
            phone.Until("Title Success Saved Hazard");
            phone.Do("alert Btn OK");
            phone.Until("Buried gas line");
            // The row two above the new hazard's label is tapped to open it for notes and risk;
            // this offset follows the page's row layout.
            phone.Do("tap " + (int.Parse(Line(phone.Screen, "\"Buried gas line\"")) - 2));
            // Picker index 1 is chosen. The asserts below show it is stored as risk_level 2 and
            // shown as M on the edit page.
            phone.Do("type \"Txt Notes\" Marked at Main St", "select \"Ddl Risk Level\" 1", "tap \"Btn Update\"");
            phone.Until("Lbl Hazard: Buried gas line");
            Assert.Contains("Label \"M\"", phone.Screen);
            var link = phone.Server.Store.Row("SELECT th.* FROM jsa_task_hazards th JOIN jsa_hazards h ON h.id = th.hazard_id WHERE th.task_id = 7211 AND h.name = 'Buried gas line'");
            Assert.Equal(2L, link["risk_level"]);
            Assert.Equal("Marked at Main St", link["notes"]);
        }

        [Fact]
        public void AControlIsLinkedToAHazardAndANewOneAdded()
        {
            using var phone = LogIn();
            Open(phone, "Trench Excavation for Water Main");
            phone.Do("tap \"Lbl Control: Trench box or shoring\"");
            phone.Until("Lbl Format Hazard: Cave-in");
            phone.Do("type \"Txt New Control\" Hand dig near services", "tap BtnControlAdd");
            phone.Until("Title Success Saved Control");
            phone.Do("alert Btn OK");
            phone.Until("Hand dig near services");
            // The row just above the new control's label is tapped to select it before Update.
            phone.Do("tap " + (int.Parse(Line(phone.Screen, "\"Hand dig near services\"")) - 1), "tap \"Btn Update\"");
            phone.Until("Lbl Control: Hand dig near services");
            // Task hazard 7411 ends with 2 control links: the one it already had and the one just
            // added.
            Assert.Equal(2L, Scalar(phone, "SELECT COUNT(*) FROM jsa_task_hazard_controls WHERE task_hazard_id = 7411"));
        }

        [Fact]
        public void PpeAndTrainingAreAddedAndRemoved()
        {
            using var phone = LogIn();
            Open(phone, "Trench Excavation for Water Main");
            phone.Do("tap \"Lbl Required PPE\"");
            phone.Until("Safety glasses");
            // Both row numbers are read from the same screen before any tap. Each tap toggles its
            // row, so Safety glasses is added and Hard hat is dropped.
            phone.Do("tap " + (int.Parse(Line(phone.Screen, "\"Safety glasses\"")) - 1), "tap " + (int.Parse(Line(phone.Screen, "\"Hard hat\"")) - 1), "tap \"Btn Update\"");
            phone.Until("> EditPage");
            phone.Until("Label \"Safety glasses\"");
            Assert.DoesNotContain("\"Hard hat\"", phone.Screen);
            // With nth 2, Line takes the second row holding this label.
            phone.Do("tap " + Line(phone.Screen, "Label \"Lbl Include Training PPE\"", 2));
            phone.Until("Forklift operator");
            phone.Do("tap " + (int.Parse(Line(phone.Screen, "\"Forklift operator\"")) - 1), "tap \"Btn Update\"");
            phone.Until("> EditPage");
            phone.Until("Label \"Forklift operator\"");
            // The stored PPE and training ids are read in id order so they can be compared as one
            // comma list.
            Assert.Equal("6202,6203", Scalar(phone, "SELECT group_concat(ppe_id) FROM (SELECT ppe_id FROM jsa_topic_ppe WHERE topic_id = 7002 ORDER BY ppe_id)"));
            Assert.Equal("6302,6303", Scalar(phone, "SELECT group_concat(training_id) FROM (SELECT training_id FROM jsa_topic_trainings WHERE topic_id = 7002 ORDER BY training_id)"));
        }

        [Fact]
        public void AChemicalFoundBySearchIsAddedAndRemoved()
        {
            using var phone = LogIn();
            Open(phone, "Trench Excavation for Water Main");
            phone.Do("tap \"Lbl Chemicals\"");
            phone.Until("Ddl Chemical");
            // The trailing backslash-n submits the search text, and the wait then matches the
            // picker offering Diesel fuel.
            phone.Do("type \"Ddl Chemical\" dies\\n");
            phone.Until("none of [Diesel fuel]");
            // select is given the picker's row number from Line and index 0, the first entry found
            // by the search.
            phone.Do("select " + Line(phone.Screen, "Picker \"Ddl Chemical\"") + " 0", "tap \"Btn Add\"");
            phone.Until("Lbl Format Hazard: Flammable; harmful if swallowed");
            Assert.Equal(6403L, Scalar(phone, "SELECT chemical_id FROM jsa_topic_chemicals WHERE topic_id = 7002"));
            phone.Do("tap \"Diesel fuel\"", "alert Btn Delete");
            // The removal reaches the store asynchronously, so the count is polled rather than
            // read once.
            Eventually(() => (long)Scalar(phone, "SELECT COUNT(*) FROM jsa_topic_chemicals WHERE topic_id = 7002") == 0);
            phone.Until("Lbl Chemicals");
            Assert.DoesNotContain("Label \"Diesel fuel\"", phone.Screen);
        }

        [Fact]
        public void APhotoIsAddedDescribedLinkedEditedAndDeleted()
        {
            using var phone = LogIn();
            // A Guid in N format makes the temp file name unique for each run.
            var picture = Path.Combine(Path.GetTempPath(), "jsa-photo-" + Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllBytes(picture, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4, 0xFF, 0xD9 });
            Open(phone, "Trench Excavation for Water Main");
            phone.Do("tap \"Add photo\"");
            // The picker alert is answered with the file's path.
            phone.Do("alert " + picture);
            phone.Until("> AddEditPhotoPage");
            phone.Until("2. Excavate trench");
            // Task picker index 1 chooses the second step, whose 2. Excavate trench entry was
            // waited for; the assert below shows it is stored as task 7212. Tapping the image
            // opens the editor, whose save returns here.
            phone.Do("type \"Txt Description\" Gas marker post", "select \"Ddl Task\" 1", "tap StreamImageSource");
            phone.Until("> ImageEditorPage");
            phone.Do("tap ImageEditorSave");
            phone.Until("> AddEditPhotoPage");
            phone.Do("tap \"Btn Update\"");
            phone.Until("Label \"Gas marker post\"");
            var photo = phone.Server.Store.Row("SELECT * FROM jsa_photos WHERE topic_id = 7002");
            Assert.Equal(7212L, photo["task_id"]);
            // The stored file must match the picked bytes exactly.
            Assert.Equal(File.ReadAllBytes(picture), File.ReadAllBytes(Path.Combine(phone.Server.Store.FilesDir, (string)photo["file"])));
            phone.Do("tap \"Gas marker post\"");
            phone.Until("Entry \"Txt Description\" = \"Gas marker post\"");
            // Its step removed meanwhile on another phone: the refused update is said, and the page stays.
            phone.Server.Store.Exec("DELETE FROM jsa_tasks WHERE id = 7212");
            phone.Do("tap \"Btn Update\"");
            phone.Until("-- alert \"Title Error Saving Photo\"");
            phone.Do("alert Btn OK");
            phone.Until("> AddEditPhotoPage");
            // After Delete Photo the app returns to the edit page, and the row count is polled
            // because the delete finishes asynchronously.
            phone.Do("tap \"Btn Delete\"", "alert Btn Delete Photo");
            phone.Until("> EditPage");
            Eventually(() => (long)Scalar(phone, "SELECT COUNT(*) FROM jsa_photos") == 0);
        }

        [Fact]
        public void AttendeesArePickedByGroupAndSignAndTheSignatureIsDeleted()
        {
            using var phone = LogInPaid();
            Open(phone, "Trench Excavation for Water Main");
            // Ticking the Civil Crew group filters the user list to its members, so users outside
            // it are not listed.
            phone.Do("tap workers.png", "tap \"( ) Civil Crew\"");
            phone.Until("( ) Turner, Tom");
            Assert.DoesNotContain("Garcia", phone.Screen);
            // The search key tapped twice at once: the two loads show each user once.
            phone.Phone.Ui.Invoke(() =>
            {
                // Runs on the UI thread. The view model is taken from the current page's binding
                // context, so its search command can be fired twice back to back, which screen
                // taps cannot do.
                var users = ((SafetyJSA.ViewModels.EditViewModel)Xamarin.Forms.Shell.Current.CurrentPage.BindingContext).UsersViewModel;
                users.SearchCommand.Execute(null);
                users.SearchCommand.Execute(null);
                return users;
            });
            // After a one-second wait the screen must still list that user exactly once; the two
            // overlapping loads must not show the member twice.
            Assert.Single(phone.Do("wait 1000").Split('\n'), l => l.Contains("Turner, Tom"));
            phone.Do("tap \"( ) Lee, Sam\"", "tap \"Btn Save Users\"", "alert Btn OK");
            // The chosen attendee is stored on the JSA as jsa_user 5007.
            Assert.Equal(5007L, Scalar(phone, "SELECT jsa_user_id FROM jsa_topic_users WHERE topic_id = 7002"));
            phone.Do("tap signatureNav.png", "tap Lee", "tap Accept", "tap SaveButton");
            phone.Until("Title Save Signature");
            // The file named in signature_file must exist in the store's files folder.
            var file = (string)Scalar(phone, "SELECT signature_file FROM jsa_topic_users WHERE topic_id = 7002");
            Assert.True(File.Exists(Path.Combine(phone.Server.Store.FilesDir, file)));
            phone.Do("alert Btn OK", "tap Lee", "tap DeleteButton");
            phone.Until("Title Success Delete Signature");
            Assert.Equal("", Scalar(phone, "SELECT signature_file FROM jsa_topic_users WHERE topic_id = 7002"));
        }

        [Fact]
        public void TheJsaPhotoIsUploadedAndDeleted()
        {
            using var phone = LogInPaid();
            var picture = Path.Combine(Path.GetTempPath(), "jsa-camera-" + Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllBytes(picture, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 9, 8, 7, 0xFF, 0xD9 });
            Open(phone, "Roof Membrane Replacement");
            phone.Do("tap camera.png", "tap \"Add photo\"", "alert " + picture, "tap UploadButton");
            phone.Until("Title Upload Photo");
            // The file named in picture_file must hold the uploaded bytes exactly.
            Assert.Equal(File.ReadAllBytes(picture), File.ReadAllBytes(Path.Combine(phone.Server.Store.FilesDir, (string)Scalar(phone, "SELECT picture_file FROM jsa_topics WHERE id = 7001"))));
            phone.Do("alert Btn OK", "tap DeleteButton", "alert Btn Delete");
            phone.Until("Title Deleted Photo");
            Assert.Equal("", Scalar(phone, "SELECT picture_file FROM jsa_topics WHERE id = 7001"));
        }

        [Fact]
        public void TheReportIsPreviewedAndEmailedWithASavedCc()
        {
            using var phone = LogInPaid();
            Open(phone, "Roof Membrane Replacement");
            // An invalid address is refused on the phone with an alert, and the valid addresses
            // are typed only after it is dismissed.
            phone.Do("tap email.png", "type \"Txt Email To\" not-an-address", "tap BtnEmailJSADocument");
            phone.Until("Validate Emai Address");
            phone.Do("alert Btn OK", "type \"Txt Email To\" site@northwind.example", "type \"Txt Email CC 1\" boss@northwind.example");
            // The row number of the unticked Save box comes from Line. Ticking it keeps the CC for
            // next time, and the Word option sets the format stored with the mail.
            phone.Do("tap " + Line(phone.Screen, "[ ] Chk Save"), "tap \"( ) Rbt Word\"");
            // Preview makes the host open a page, and Shown polls until that notice appears.
            Shown(phone, "tap BtnPreviewJSADocument", "[open] https://login.jsaportal.example/JSAReports/7001.html");
            phone.Do("tap BtnEmailJSADocument");
            phone.Until("Title Email Sent");
            var mail = phone.Server.Store.Row("SELECT * FROM emails WHERE kind = 'jsa report'");
            // The recipients are stored comma-joined, the To address first, then the CC.
            Assert.Equal("site@northwind.example,boss@northwind.example", mail["to_list"]);
            Assert.Equal("Word", mail["format"]);
            phone.Do("alert Btn OK");
            // Reopening the JSA and its mail tab must show the saved CC already filled in.
            Open(phone, "Roof Membrane Replacement");
            phone.Do("tap email.png");
            phone.Until("Entry \"Txt Email CC 1\" = \"boss@northwind.example\"");
        }

        /// <summary>
        /// Mailing an unapproved JSA sends an approval request to the account's address, set in
        /// LogInPaid, and the JSA's status becomes P.
        /// </summary>
        [Fact]
        public void AnUnapprovedJsaAsksForApprovalInsteadOfMailing()
        {
            using var phone = LogInPaid();
            Open(phone, "Warehouse Racking Install");
            phone.Do("tap email.png", "tap BtnEmailJSADocument");
            phone.Until("Title Email Request Sent");
            Assert.Equal("P", Scalar(phone, "SELECT status FROM jsa_topics WHERE id = 7003"));
            Assert.Equal("office@northwind.example", Scalar(phone, "SELECT to_list FROM emails WHERE kind = 'approval request'"));
        }

        [Fact]
        public void AnOfflineJsaIsEditedItsPdfSharedAndAllOfflineJsasDeleted()
        {
            using var phone = Offline();
            // Only the Roof Membrane JSA was downloaded, so the trench JSA is not listed offline.
            Assert.DoesNotContain("Trench Excavation", phone.Screen);
            Open(phone, "Roof Membrane Replacement");
            phone.Until("Label \"Old membrane\"");
            phone.Do("type \"Txt Division\" Roofing West", "tap BtnUpdateJSA");
            phone.Until("Title Save JSA");
            phone.Do("alert Btn OK", "tap signatureNav.png", "tap Garcia", "tap Accept", "tap SaveButton");
            phone.Until("Title Save Signature");
            phone.Do("alert Btn OK", "tap training.png", "tap EmailButton");
            phone.Until("JSA-7001.pdf\"");
            // The share notice ends with the file path. The text after the prefix, up to the end
            // of that line and trimmed, is taken as the path of the shared PDF.
            var pdf = Shown(phone, "tap " + Line(phone.Screen, "JSA-7001.pdf"), "[share] Roof Membrane Replacement: ").Split("[share] Roof Membrane Replacement: ")[1].Split('\n')[0].Trim();
            // The shared file must start with the PDF header text.
            Assert.StartsWith("%PDF", File.ReadAllText(pdf));
            // Offline edits stay on the phone until synced, so the server still holds the old
            // division.
            Assert.Equal("Roofing", Scalar(phone, "SELECT division FROM jsa_topics WHERE id = 7001"));
            // Deleted on the server before it is downloaded again and synced: the phone keeps its copy.
            phone.Do("tap \"Menu Settings\"", "tap \"Tab Download\"", "tap BtnJSAsOffline", "tap \"( ) Roof Membrane Replacement\"", "alert Yes");
            phone.Server.Store.Exec("UPDATE jsa_topics SET deleted = 1 WHERE id = 7001");
            phone.Do("tap \"Btn Download Selected JSAs\"", "alert Btn Download");
            phone.Until("> SettingsPage");
            phone.Do("tap \"Tab Sync\"");
            // The phone keeps its copy, so the sync picker still offers it.
            phone.Until("Picker \"Ddl Sync JSA\" = none of [Roof Membrane Replacement]");
            phone.Do("select \"Ddl Sync JSA\" 0", "tap BtnSyncJSACloud", "alert Btn OK");
            // The sync picker still offers the JSA after the sync attempt.
            phone.Until("Picker \"Ddl Sync JSA\" = none of [Roof Membrane Replacement]");
            phone.Do("tap \"Menu Settings\"", "tap \"Tab Download\"", "tap BtnDeleteAllOfflineJSAs", "alert Btn Delete All");
            phone.Until("Offline JSAs Deleted Msg");
            phone.Do("alert Btn OK", "tap \"Tab Sync\"");
            // After delete-all, the picker offers nothing to sync.
            phone.Until("Picker \"Ddl Sync JSA\" = none of []");
        }

        [Fact]
        public void AJsaEditedOfflineIsSyncedToTheServer()
        {
            using var phone = Offline();
            Open(phone, "Roof Membrane Replacement");
            // The division change is saved offline first, then the JSA's tasks are edited.
            phone.Do("type \"Txt Division\" Roofing West", "tap BtnUpdateJSA", "alert Btn OK", "tap \"Lbl Tasks\"");
            phone.Until("Lbl New Task");
            phone.Do("type " + Line(phone.Screen, "Editor") + " Clean up roof", "tap \"Btn Add\"");
            phone.Until("Label \"Clean up roof\"");
            phone.Until("> AddEditTasksPage\n");
            phone.Do("tap " + Line(phone.Screen, "#UpImageButton", 1));
            phone.Until("Title Move Task");
            phone.Do("alert Btn OK");
            phone.Until("> AddEditTasksPage\n");
            phone.Do("tap " + Line(phone.Screen, "#DeleteImageButton", 3), "alert Btn Delete");
            phone.Until("Msg Delete Success Task");
            phone.Do("alert Btn OK");
            // Back leaves the tasks page. Hazards, controls and PPE are then linked as in the
            // online tests, each tapped by its offset from the item's label row.
            phone.Do("back", "tap \"Lbl Enter Hazard\"");
            phone.Until("Slips, trips and falls");
            phone.Do("tap " + (int.Parse(Line(phone.Screen, "\"Slips, trips and falls\"")) - 2), "tap \"Btn Update\"");
            phone.Until("Lbl Hazard: Slips, trips and falls");
            phone.Do("tap " + Line(phone.Screen, "Lbl Enter Control"));
            phone.Until("Keep walkways clear");
            phone.Do("tap " + (int.Parse(Line(phone.Screen, "\"Keep walkways clear\"")) - 1), "tap \"Btn Update\"");
            phone.Until("Lbl Control: Keep walkways clear");
            phone.Do("tap \"Lbl Required PPE\"");
            phone.Until("Full-body harness");
            phone.Do("tap " + (int.Parse(Line(phone.Screen, "\"Full-body harness\"")) - 1), "tap \"Btn Update\"");
            phone.Until("> EditPage");
            // A new JSA is also created offline from the Standard source, so that it is synced to
            // the server as a new JSA.
            phone.Do("tap \"Menu JSAs\"", "tap \"Btn New JSA\"", "alert JSA Source Standard");
            phone.Until("Btn Save New JSA");
            phone.Do("type \"Txt JSA Name\" Scaffold Tower Erection", "type \"Txt Ref No\" SC-3101", "tap \"Btn Save New JSA\"");
            phone.Until("Entry \"Txt JSA Name\" = \"Scaffold Tower Erection\"");
            phone.Do("tap \"Lbl Tasks\"");
            phone.Until("Lbl New Task");
            phone.Do("type " + Line(phone.Screen, "Editor") + " Erect base frames", "tap \"Btn Add\"");
            phone.Until("Label \"Erect base frames\"");
            phone.Do("back", "tap \"Menu Settings\"", "tap \"Tab Sync\"");
            phone.Until("Scaffold Tower Erection");
            foreach (var name in new[] { "Scaffold Tower Erection", "Roof Membrane Replacement" })
            {
                // The picker's choices are taken from between its brackets and split on '|'. For
                // example, "none of [Roof Membrane Replacement|Scaffold Tower Erection]" yields
                // two names, and the index of the wanted name is selected. The list is re-read on
                // each pass because it changes after each sync.
                var jsas = phone.Screen.Split('\n').First(l => l.Contains("Picker \"Ddl Sync JSA\"")).Split('[', ']')[1].Split('|');
                phone.Do("select \"Ddl Sync JSA\" " + Array.IndexOf(jsas, name), "tap BtnSyncJSACloud");
                phone.Until("Title Sync Complete");
                phone.Do("alert Btn OK");
            }
            // After both syncs the server holds the division typed offline.
            Assert.Equal("Roofing West", Scalar(phone, "SELECT division FROM jsa_topics WHERE id = 7001"));
            // Each row joins a task, its hazard and its control, ordered by task number, link id
            // and control id; COALESCE turns a missing control into an empty string.
            Assert.Equal("1 Strip old membrane 6002 6103|2 Set up access and edge protection 6001 6101|2 Set up access and edge protection 6001 6102|3 Clean up roof 6003 6104", Scalar(phone,
                "SELECT group_concat(row, '|') FROM (SELECT t.number || ' ' || t.name || ' ' || th.hazard_id || ' ' || COALESCE(c.control_id, '') AS row FROM jsa_tasks t " +
                "JOIN jsa_task_hazards th ON th.task_id = t.id LEFT JOIN jsa_task_hazard_controls c ON c.task_hazard_id = th.id WHERE t.topic_id = 7001 ORDER BY t.number, th.id, c.id)"));
            Assert.Equal("6201", Scalar(phone, "SELECT group_concat(ppe_id) FROM jsa_topic_ppe WHERE topic_id = 7001"));
            Assert.Equal("6301", Scalar(phone, "SELECT group_concat(training_id) FROM jsa_topic_trainings WHERE topic_id = 7001"));
            Assert.Equal(1L, Scalar(phone, "SELECT COUNT(*) FROM jsa_photos WHERE topic_id = 7001"));   // its unchanged photo is not sent again
            // The JSA made offline is a new one; the account's others are as they were.
            Assert.Equal("Roof Membrane Replacement|Trench Excavation for Water Main|Warehouse Racking Install|Scaffold Tower Erection SC-3101 Erect base frames", Scalar(phone,
                "SELECT group_concat(row, '|') FROM (SELECT j.name || COALESCE(' ' || j.number || ' ' || t.name, '') AS row FROM jsa_topics j LEFT JOIN jsa_tasks t ON t.topic_id = j.id AND j.id > 7003 " +
                "WHERE j.account_id = 5000 ORDER BY j.id)"));
            // Once both JSAs are synced, the picker has nothing left to offer.
            phone.Until("none of []");
            phone.Do("tap \"Menu JSAs\"", "back");
            phone.Until("Label \"Scaffold Tower Erection\"");
            // The synced JSA must appear once in the list, not as both an offline and a server
            // copy.
            Assert.Single(phone.Screen.Split('\n'), l => l.Contains("Label \"Scaffold Tower Erection\""));
        }

        [Fact]
        public void UsersAreAddedEditedAndDeleted()
        {
            using var phone = LogIn();
            phone.Do("tap \"Menu Manage Users\"", "tap \"Btn Add New User\"", "type \"Txt First Name\" Nina", "type \"Txt Last Name\" Novak", "tap \"( ) Supervisors\"", "tap \"Btn Save User\"");
            phone.Until("Title User Saved");
            // Rows are tapped by surname prefix: one user's first name is changed, and another
            // user is removed.
            phone.Do("alert Btn OK", "tap \"Lee,\"", "type \"Txt First Name\" Samuel", "tap \"Btn Save User\"", "alert Btn OK");
            phone.Do("tap \"Patel,\"", "tap \"Btn Delete Users\"", "alert Btn Delete");
            phone.Until("Delete Employee Success Msg");
            phone.Do("alert Btn OK");
            phone.Until("Row \"Novak, |  Nina\"");
            Assert.Contains("Row \"Lee, |  Samuel\"", phone.Screen);
            Assert.DoesNotContain("Patel", phone.Screen);
            var nina = Scalar(phone, "SELECT id FROM jsa_users WHERE last_name = 'Novak'");
            // The new user's group ids are read in id order as one comma list.
            Assert.Equal("5502,5503", Scalar(phone, "SELECT group_concat(group_id) FROM (SELECT group_id FROM jsa_user_group_members WHERE jsa_user_id = @p0 ORDER BY group_id)", nina));
        }

        /// <summary>
        /// An empty form is refused at its first check, the missing first name. After the fields
        /// are filled and the state at picker index 4 is chosen, the request goes through and is
        /// mailed to the entered address.
        /// </summary>
        [Fact]
        public void RegistrationChecksTheFormThenRequestsTheAccount()
        {
            using var phone = new TestPhone("SafetyJSA.App");
            phone.Do("tap \"Lbl Create Account\"", "tap \"Btn Register\"");
            phone.Until("Title Missing First Name");
            phone.Do("alert Btn Okay");
            foreach (var (field, value) in new[] { ("First Name", "Hana"), ("Last Name", "Ito"), ("Email", "hana@ito.test"), ("Confirm Email", "hana@ito.test"), ("Company", "Ito Works"),
                                                   ("Address 1", "1 Main St"), ("City", "Springfield"), ("Zip Code", "12345"), ("Phone", "5551234567") })
                phone.Do("type \"Txt " + field + "\" " + value);
            phone.Do("select \"Ddl State\" 4", "tap \"Btn Register\"");
            phone.Until("Register Success Msg");
            Assert.Equal("hana@ito.test", Scalar(phone, "SELECT to_list FROM emails WHERE kind = 'registration'"));
        }

        /// <summary>
        /// The support address is not sent from the store; the host reports a drafted mail, which
        /// Shown waits for.
        /// </summary>
        [Fact]
        public void LoginAssistanceDraftsAMailToSupport()
        {
            using var phone = new TestPhone("SafetyJSA.App");
            phone.Do("tap \"Lbl Login Assistance Support\"");
            Shown(phone, "tap BtnEmailSupport", "[mail] to: support@helpdesk.example");
        }

        // ---- the rules they rest on ----

        /// <summary>The form's own checks, a wrong password and the account states the server answers: no session is handed out.</summary>
        [Theory]
        [InlineData("alice", "", "Title Required Password")]
        [InlineData("alice", "wrong-pass", "Title Invalid")]
        [InlineData("carol", "carol-pass", "Title Account On Hold")]
        [InlineData("dave", "dave-pass", "Expired Account Msg")]
        [InlineData("erin", "erin-pass", "Account Upgrade Msg")]
        public void LoginIsRefused(string user, string password, string message)
        {
            // A session count of 0 shows that no login got through, whether the form refused it or
            // the server did.
            using var phone = new TestPhone("SafetyJSA.App");
            phone.Do("type \"Lbl Email Username\" " + user, "type Password " + password, "tap Btn Login");
            phone.Until(message);
            Assert.Contains("> LoginPage", phone.Screen);
            Assert.Equal(0L, Scalar(phone, "SELECT COUNT(*) FROM sessions"));
        }

        [Fact]
        public void AWrongAccessCodeDoesNotRecordTheDevice()
        {
            // The wrong code must leave only the one device row the user already had.
            using var phone = new TestPhone("SafetyJSA.App");
            phone.Do("type \"Lbl Email Username\" alice", "type Password alice-pass", "tap Btn Login");
            phone.Until("Title Access Code Required");
            phone.Do("alert Btn OK", "type \"Access Code\" 111111", "tap Btn Login");
            phone.Until("Title Invalid Access Code");
            Assert.Equal(1L, Scalar(phone, "SELECT COUNT(*) FROM devices WHERE user_id = 2001"));
        }

        /// <summary>At the next start a saved login goes straight to the list while the server knows the device, else back to the login.</summary>
        [Theory]
        [InlineData(false, "Lbl My JSAs")]
        [InlineData(true, "Your account has been used on another device")]
        public void ASavedLoginIsCheckedAtTheNextStart(bool forgetDevice, string expected)
        {
            using var phone = LogIn();
            // Only the app is disposed. The server store stays reachable through phone.Server, so
            // its device rows can be changed before the next start.
            phone.Phone.Dispose();
            if (forgetDevice)
                phone.Server.Store.Exec("DELETE FROM devices WHERE user_id = 2001");
            using var again = new PhoneHost.Phone();
            again.Start("SafetyJSA.App");
            // The new app's screen is polled every 200 ms for up to 15 s, and the last screen read
            // is asserted.
            var end = DateTime.UtcNow.AddSeconds(15);
            string screen;
            while (!(screen = again.Do("show")).Contains(expected) && DateTime.UtcNow < end)
                System.Threading.Thread.Sleep(200);
            Assert.Contains(expected, screen);
        }

        /// <summary>An account that does not let its users add to the hazard and control lists gets no field to do it.</summary>
        [Theory]
        [InlineData("Lbl Hazard: Hot surfaces", "Ddl Risk Level", "Txt New Hazard")]
        [InlineData("Lbl Control: Let equipment cool before work", "Lbl Format Hazard: Hot surfaces", "Txt New Control")]
        public void AddingToTheListsFollowsTheAccount(string row, string pageShown, string newField)
        {
            // This login's account has list additions turned off. Opening a hazard or control row
            // shows its page, but without the new-item field.
            using var phone = LogIn("bob", "bob-pass", "731546");
            Open(phone, "Boiler Service");
            phone.Do("tap \"" + row + "\"");
            phone.Until(pageShown);
            Assert.DoesNotContain(newField, phone.Screen);
        }
        /// <summary>A free account gets no attendee, signature, camera or e-mail tab, nor offline use.</summary>
        [Theory]
        [InlineData("Open", "workers.png", "signatureNav.png", "camera.png", "email.png")]
        [InlineData("Settings", "Tab Download", "Tab Sync", "Lbl Work Online", "Lbl Online")]
        public void AFreeAccountStaysGated(string where, params string[] hidden)
        {
            using var phone = LogIn();
            // where picks the page: 'Open' opens a JSA, and anything else opens Settings. hidden
            // receives the remaining inline values.
            if (where == "Open")
                Open(phone, "Roof Membrane Replacement");
            else
                phone.Do("tap \"Menu Settings\"");
            // Waiting for an element that this page always shows keeps the absence checks from
            // running before the page is drawn.
            phone.Until(where == "Open" ? "training.png" : "Lbl Logged In");
            foreach (var text in hidden)
                Assert.DoesNotContain(text, phone.Screen);
        }
    }
}
