/*
 * Drives the Training module through a phone host against a server started in the same process,
 * first one user job per test and then the rules and error paths those jobs rest on. Helpers build
 * on one another: Start clears the module's static connection and makes a TestPhone, LogIn signs
 * in through the access-code step, and OpenMeeting then opens one meeting from the list. Checks
 * read three stores: the server tables through Scalar, the app's own SQLite file through
 * LocalScalar, and the app's preferences. Every wait polls the screen, because the app's server
 * calls finish off the UI thread.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;
using Xunit;

namespace BrilaRio.Tests
{
    /// <summary>The Training module's jobs (SafetyTraining.App) against the server stand-in, then the rules they rest on.</summary>
    public class TrainingTests
    {
        /// <summary>A fresh phone: the module keeps its SQLite connection in a static, which a new app process would not have.</summary>
        static TestPhone Start(bool withServer = true)
        {
            // The field is private and static, so reflection is the only way in; if it were
            // renamed, GetField would return null and this line would throw. It is cleared before
            // TestPhone points XDG_DATA_HOME at a new folder, so the app's next open uses the new
            // path.
            typeof(SafetyTraining.Services.SqliteDatabase).GetField("_Connection", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // The server starts first, so the app finds it when its start-up screens load.
            return new TestPhone("SafetyTraining.App", withServer);
        }

        /// <summary>
        /// Control names with spaces are quoted in the command; the method returns at once, so
        /// callers wait on Until for the server's answer.
        /// </summary>
        static void TypeLogin(TestPhone phone, string user, string password)
            => phone.Do($"type \"Lbl Email Username\" {user}", $"type Password {password}", "tap Btn Login");

        /// <summary>Signs in on a new device (the access code step) and waits for the meetings list.</summary>
        static TestPhone LogIn(string user = "alice", string password = "alice-pass", string code = "482913")
        {
            // The defaults belong to a seeded account; the access code must match the one the
            // server holds for that user, or the login stops at the invalid-code alert.
            var phone = Start();
            TypeLogin(phone, user, password);
            // A new phone has no registered device, so the server asks for a code first.
            phone.Until("Title Access Code Required");
            // The alert must be dismissed before the code entry can take typing.
            phone.Do("alert Btn OK", $"type \"Access Code\" {code}", "tap Btn Login");
            phone.Until("Title Login Success");
            phone.Do("alert Btn OK");
            // The menu and settings load after the success alert closes, so only the list page
            // marks the sign-in as complete.
            phone.Until("> MeetingsListPage");
            return phone;
        }

        static TestPhone OpenMeeting(string title)
        {
            // Each call signs in on a fresh phone and data folder, so a test that opens a meeting
            // does not share state with any other test.
            var phone = LogIn();
            // The list fills after a server call, so tapping before the row shows would find
            // nothing to tap.
            phone.Until("Row \"" + title + "\"");
            phone.Do("tap " + title);
            phone.Until("> EditPage");
            return phone;
        }

        static object Scalar(TestPhone phone, string sql, params object[] args) => phone.Server.Store.Scalar(sql, args);

        /// <summary>
        /// The path is read from the environment on each use, so it follows whichever phone set
        /// XDG_DATA_HOME last.
        /// </summary>
        static string LocalDb => Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "training", "training");

        /// <summary>
        /// Opens a second connection straight on the app's file, apart from the app's own static
        /// one, and closes it before returning; it gives the first column of the first row, or null
        /// when no row matches.
        /// </summary>
        static object LocalScalar(string sql)
        {
            using var db = new SqliteConnection("Data Source=" + LocalDb);
            db.Open();
            using var command = db.CreateCommand();
            command.CommandText = sql;
            // SQLite counts come back as long, which is why the asserts compare with 2L, 0L and so
            // on.
            return command.ExecuteScalar();
        }

        /// <summary>The screen number of the first line holding the text (for controls shown without a name).</summary>
        static string LineNumber(string screen, string text) => screen.Split('\n').First(l => l.Contains(text)).Trim().Split(' ')[0];

        /// <summary>
        /// Polls every 200 ms for up to 10 seconds. The condition is checked before the clock, so
        /// it returns true as soon as the condition holds, and false only after a failed check once
        /// the deadline has passed.
        /// </summary>
        static bool Eventually(Func<bool> condition)
        {
            // Used where the screen is not read through TestPhone.Until, or where the result is a
            // server row and not a screen.
            for (var end = DateTime.UtcNow.AddSeconds(10); !condition(); System.Threading.Thread.Sleep(200))
                if (DateTime.UtcNow > end) return false;
            return true;
        }

        /// <summary>
        /// All tests share one file path, and each call writes the same bytes again, so a file left
        /// by an earlier test does no harm.
        /// </summary>
        static string PhotoFile()
        {
            var path = Path.Combine(Path.GetTempPath(), "brilario-tests", "training-photo.jpg");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 0x10, 0x4A, 0x46, 0x49, 0x46, 0, 1, 1, 0, 0, 1, 0, 1, 0, 0, 0xFF, 0xD9 });
            return path;
        }

        // ---- jobs ----

        [Fact]
        public void LogInOnNewDeviceAsksAccessCodeThenLoadsMenuAndSettings()
        {
            // The menu and the new-meeting button only show once the account's settings have come
            // back from the server.
            using var phone = LogIn();
            Assert.Contains("FlyoutItem \"Training Tracking\"", phone.Screen);
            Assert.Contains("Button \"Btn New Meeting\"", phone.Screen);
            // Two device rows for this user: WrongAccessCodeIsRefused sees one without a valid
            // code, so a good code adds one.
            Assert.Equal(2L, Scalar(phone, "SELECT COUNT(*) FROM devices WHERE user_id = 2001"));
        }

        [Fact]
        public void RestartWithSavedLoginVerifiesDeviceAndRefreshesSettings()
        {
            using var phone = LogIn();
            // The server now refuses this user the right to start meetings, so the restarted app
            // only hides the button if it fetches fresh settings.
            phone.Server.Store.Exec("UPDATE training_users SET can_start = 'N' WHERE id = 4001");
            // Ends the first app run but keeps the data folder and its saved login.
            phone.Phone.Dispose();
            typeof(SafetyTraining.Services.SqliteDatabase).GetField("_Connection", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // A plain Phone and not a TestPhone, so XDG_DATA_HOME and the server stay those of the
            // first run.
            using var again = new PhoneHost.Phone();
            again.Start("SafetyTraining.App");
            var screen = "";
            // Reaching the list without a login screen shows that the saved login and the device
            // check went through.
            Assert.True(Eventually(() => (screen = again.Do("show")).Contains("Row \"Ladder Inspection\"")));
            Assert.DoesNotContain("Btn New Meeting", screen);
            // The app keeps the refreshed right in its preferences as the letter the server sent.
            Assert.Equal("N", Xamarin.Essentials.Preferences.Get("Training_CanStartNewTrainings", ""));
        }

        [Fact]
        public void LogOutReturnsToSignedOutLogin()
        {
            using var phone = LogIn();
            // The host taps controls by their shown text, so menu items and buttons are named as
            // they read on the screen.
            phone.Do("tap Settings", "tap Log Out");
            phone.Until("Logout success msg");
            var screen = phone.Do("alert Btn OK");
            Assert.Contains("> LoginPage", screen);
            // An empty user after the label shows that the signed-in name was cleared.
            Assert.Contains("\"Logged In As: \"", screen);
            Assert.Contains("Button \"Btn Login\"", screen);
        }

        [Fact]
        public void ResetPasswordMailsTheUser()
        {
            // No sign-in is needed; the reset works from the login page with only the user name
            // typed.
            using var phone = Start();
            phone.Do("type \"Lbl Email Username\" dave", "tap Reset Password");
            phone.Until("Reset Password Sent Msg");
            // The server records each mail it sends in its emails table, with kind telling the
            // mails apart.
            Assert.Equal("dave@lapsed.example", Scalar(phone, "SELECT to_list FROM emails WHERE kind = 'reset'"));
        }

        [Theory]
        [InlineData("grace@northwind.example", "Success Verification Msg", "verification")]
        [InlineData("alice@northwind.example", "Email Sent Msg", "credentials")]
        public void LoginAssistanceMailsCredentialsOrVerification(string email, string message, string kind)
        {
            using var phone = Start();
            // Two seeded addresses in different states get different mails from the same button:
            // one a verification, the other the credentials.
            phone.Do("tap Lbl login assistance support", "type EmailEntry " + email, "tap BtnEmailMyCredentials");
            phone.Until(message);
            Assert.Equal(email, Scalar(phone, "SELECT to_list FROM emails WHERE kind = @p0", kind));
        }

        [Fact]
        public void SsoCancelledBySignInServiceStaysOnLogin()
        {
            using var phone = Start();
            // The host's sign-in service refuses here, so the page stays as it was.
            var screen = phone.Do("tap Btn SSOLOGIN");
            Assert.Contains("(cancelled)", screen);
            Assert.Contains("> LoginPage", screen);
            // A cancelled sign-in raises no error alert.
            Assert.DoesNotContain("-- alert", screen);
        }

        [Fact]
        public void MeetingsListShowsTheAccountsMeetingsAndOpensOne()
        {
            using var phone = LogIn();
            var list = phone.Until("Row \"Ladder Inspection\"");
            // Four rows, and a talk the account has no meeting for stays out of the list.
            Assert.Contains("ListView = 4 rows", list);
            Assert.DoesNotContain("Choosing the Right Gloves", list);
            phone.Do("tap Using a Fire Extinguisher");
            var edit = phone.Until("> EditPage");
            Assert.Contains("Label \"Using a Fire Extinguisher\"", edit);
            // The seeded account is not a paid one, so the email icon is hidden.
            Assert.DoesNotContain("email.png", edit);   // emailing the material is for paid accounts
            // Opening a meeting writes a preview PDF under the data folder; Tj is the PDF operator
            // that shows a text string, so the title sits in the file as plain text.
            Assert.Contains("(Using a Fire Extinguisher) Tj", File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "temp", "preview.pdf")));
        }

        [Fact]
        public void CreateMeetingFromTalkWithSpanishPreview()
        {
            using var phone = LogIn();
            phone.Do("tap Btn New Meeting");
            phone.Until("Row \"Construction\"");
            // Talks are reached in three steps, category, then subcategory, then talk, each after
            // its own server load.
            phone.Do("tap Construction");
            phone.Until("Row \"Fall Protection\"");
            phone.Do("tap Fall Protection");
            phone.Until("Row \"Personal Fall Arrest Systems\"");
            // ES rewrites the same preview file with the talk's Spanish title.
            phone.Do("tap Personal Fall Arrest Systems", "tap ES");
            Assert.Contains("(Sistemas personales de detencion de caidas) Tj", File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "temp", "preview.pdf")));
            // A "( )" prefix marks an unchecked choice on the host's screen; tapping it checks it.
            phone.Do("tap Btn Create Meeting", "type \"Txt Location Description\" Dock 2", "tap ( ) Crew A", "tap Btn Confirm Meeting");
            phone.Until("Title Meeting Created");
            phone.Do("alert Btn OK");
            // The list goes from four rows to five with the new meeting.
            Assert.Contains("ListView = 5 rows", phone.Until("> MeetingsListPage"));
            // A new meeting is stored open, status O.
            var id = Scalar(phone, "SELECT id FROM training_events WHERE talk_id = 102 AND location = 'Dock 2' AND status = 'O'");
            Assert.NotNull(id);
            // Both group ids are expected for the new meeting.
            Assert.Equal(2L, Scalar(phone, "SELECT COUNT(*) FROM training_event_groups WHERE event_id = @p0 AND group_id IN (3001, 3004)", id));
        }

        [Fact]
        public void KeywordSearchListsMatchingTalks()
        {
            using var phone = LogIn();
            phone.Do("tap Btn New Meeting");
            phone.Until("Row \"Construction\"");
            // The command ends in a backslash and n, and the search runs from it with no button
            // tap.
            phone.Do("type \"Txt Keyword Search\" ladder\\n");
            var screen = phone.Until("Row \"Ladder Inspection\"");
            // Only talks matching the keyword stay listed.
            Assert.DoesNotContain("Row \"Hearing Protection\"", screen);
        }

        [Fact]
        public void AttendeesSearchSelectAndSave()
        {
            using var phone = OpenMeeting("Guardrails and Floor Openings");
            phone.Do("tap Tab Item Attendees");
            phone.Until("( ) Garcia, Miguel");
            var found = phone.Do("type \"Txt Employee Search\" gar\\n");
            // One of the meeting's four employees matches the search text.
            Assert.Contains("Lbl Showing 1 / 4", found);
            phone.Do("tap ( ) Garcia, Miguel", "tap Btn Save Attendance");
            phone.Until("Title Attendance Saved");
            // Every listed employee gets a row on save: 1 for the ticked one and 0 for the other.
            Assert.Equal(1L, Scalar(phone, "SELECT selected FROM training_attendance WHERE event_id = 5004 AND training_user_id = 4005"));
            Assert.Equal(0L, Scalar(phone, "SELECT selected FROM training_attendance WHERE event_id = 5004 AND training_user_id = 4006"));
        }

        [Fact]
        public void SignatureSavedThenDeleted()
        {
            using var phone = OpenMeeting("Personal Fall Arrest Systems");
            phone.Do("tap Tab Item Signature");
            phone.Until("Garcia");
            // Accept closes the signature pad before the save button is used.
            phone.Do("tap Garcia", "tap Accept", "tap SaveButton");
            phone.Until("Title Signature Saved");
            // A saved signature is a non-empty value in the attendance row.
            Assert.NotEqual("", Scalar(phone, "SELECT signature FROM training_attendance WHERE event_id = 5002 AND training_user_id = 4005"));
            phone.Do("alert Btn OK", "tap Garcia", "tap DeleteButton");
            phone.Until("Title Signature Deleted");
            // Deleting clears the value to an empty string and keeps the row.
            Assert.Equal("", Scalar(phone, "SELECT signature FROM training_attendance WHERE event_id = 5002 AND training_user_id = 4005"));
        }

        [Fact]
        public void PhotoAddedFromFileThenDeleted()
        {
            using var phone = OpenMeeting("Using a Fire Extinguisher");
            phone.Do("tap Tab Item Photos", "tap Add photo");
            // The host answers the app's photo pick with a prompt, and the alert command gives it
            // the file path.
            phone.Until("phone asks");
            phone.Do("alert " + PhotoFile(), "tap UploadButton");
            phone.Until("Title Photo Uploaded");
            // The photo goes into the meeting's own row.
            Assert.NotEqual("", Scalar(phone, "SELECT photo FROM training_events WHERE id = 5003"));
            phone.Do("alert Btn OK", "tap DeleteButton");
            phone.Until("Title Delete Photo Confirm");
            // Deleting asks first; only the confirm alert's delete button clears the photo.
            phone.Do("alert Btn delete");
            phone.Until("Title Photo Deleted");
            Assert.Equal("", Scalar(phone, "SELECT photo FROM training_events WHERE id = 5003"));
        }

        [Fact]
        public void DetailsSavedThenMeetingDeleted()
        {
            using var phone = OpenMeeting("Guardrails and Floor Openings");
            phone.Do("tap Tab Item Details");
            // The date is shown in month/day/year form, and All Field starts ticked.
            Assert.Contains("\"12/11/2026\"", phone.Until("(x) All Field"));
            phone.Do("type \"Txt Location Description\" Yard 4", "type MM/dd/yyyy 12/10/2026", "tap ( ) Office", "tap BtnUpdateMeeting");
            phone.Until("Title Meeting Saved");
            var row = phone.Server.Store.Row("SELECT * FROM training_events WHERE id = 5004");
            // The date typed in month/day/year form is stored on the server as year-month-day.
            Assert.Equal(("Yard 4", "2026-12-10"), ((string)row["location"], (string)row["meeting_date"]));
            Assert.Equal(2L, Scalar(phone, "SELECT COUNT(*) FROM training_event_groups WHERE event_id = 5004 AND group_id IN (3002, 3003)"));
            phone.Do("alert Btn OK", "tap DeleteButton");
            phone.Until("Title Delete Meeting");
            // No success alert is awaited, so the test polls the server row.
            phone.Do("alert Btn delete");
            // Deleting marks the meeting with status D and keeps the row.
            Assert.True(Eventually(() => "D".Equals(Scalar(phone, "SELECT status FROM training_events WHERE id = 5004"))));
        }

        [Fact]
        public void EmailReportWithKeptCc()
        {
            using var phone = OpenMeeting("Personal Fall Arrest Systems");
            phone.Do("tap Tab Item Email", "type \"Txt Email CC1\" boss@northwind.example");
            // The checkbox has no name on the screen, so it is tapped by its screen line number.
            phone.Do("tap " + LineNumber(phone.Screen, "[ ] Chk Save"));
            phone.Until("[x] Chk Save");
            phone.Do("tap BtnEmailReport");
            phone.Until("Report Emailed Msg");
            // The report goes to the user's own address followed by the CC, joined with a comma.
            Assert.Equal("alice@northwind.example,boss@northwind.example", Scalar(phone, "SELECT to_list FROM emails WHERE kind = 'training report'"));
            // Mailing the report marks the meeting with status C.
            Assert.Equal("C", Scalar(phone, "SELECT status FROM training_events WHERE id = 5002"));
            // The ticked box keeps the CC in preferences for the next report.
            Assert.Equal("boss@northwind.example", Xamarin.Essentials.Preferences.Get("Training_emailCCOne", ""));
        }

        [Fact]
        public void TrainingTrackingByEmployeeAndAttachment()
        {
            using var phone = LogIn();
            phone.Do("tap Training Tracking");
            phone.Until("Garcia, Miguel");
            phone.Do("select \"Ddl Employee Search\" Garcia, Miguel", "tap Btn Search");
            var screen = phone.Until("TrainingEventsListView = 2 rows");
            Assert.Contains("Row \"Ladder Inspection", screen);
            // The host answers an open request by writing the target after ">> [open]"; the report
            // file is named by the meeting id.
            Assert.Contains(">> [open] https://login.vendor.example/TrainingReports/5001.pdf", phone.Do("tap training.png"));
        }

        [Fact]
        public void TrainingTrackingByGroup()
        {
            using var phone = LogIn();
            phone.Do("tap Training Tracking");
            phone.Until("Crew A");
            phone.Do("select \"Ddl Group Search\" Crew A", "tap Btn Search");
            // Only one meeting belongs to this group.
            Assert.Contains("Row \"Personal Fall Arrest Systems", phone.Until("TrainingEventsListView = 1 rows"));
        }

        [Fact]
        public void ManageEmployeesSearchAddEditGroupsDelete()
        {
            using var phone = LogIn();
            phone.Do("tap Manage Employees");
            // The employee rows load from the server before any search.
            phone.Until("Row \"Patel, |  Priya\"");
            Assert.Contains("ListView = 1 rows", phone.Do("type \"Txt Employee Search\" pat\\n"));
            // An empty search lists all eight employees again; the wait lets the list reload.
            Assert.Contains("ListView = 8 rows", phone.Do("type \"Txt Employee Search\" \\n", "wait 1000"));

            phone.Do("tap BtnAddNewEmployee", "type \"Txt first name\" Nina", "type \"Txt last name\" Ortiz", "tap ( ) Crew A", "tap Btn Save User");
            phone.Until("Title User Saved");
            // A new employee is stored active.
            var nina = Scalar(phone, "SELECT id FROM training_users WHERE first_name = 'Nina' AND last_name = 'Ortiz' AND active = 1");
            // The inner ORDER BY fixes the order that group_concat joins the ids in.
            Assert.Equal("3001,3004", Scalar(phone, "SELECT group_concat(group_id) FROM (SELECT group_id FROM training_user_groups WHERE training_user_id = @p0 ORDER BY group_id)", nina));

            phone.Do("alert Btn OK", "type \"Txt Employee Search\" patel\\n");
            phone.Until("Row \"Patel, |  Priya\"");
            phone.Do("tap Patel,");
            phone.Until("(x) All Field");
            // Unticking All Field leaves the employee in a single group.
            phone.Do("tap (x) All Field", "tap Btn Save User");
            phone.Until("Title User Saved");
            Assert.Equal("3001", Scalar(phone, "SELECT group_concat(group_id) FROM training_user_groups WHERE training_user_id = 4006"));

            phone.Do("alert Btn OK", "type \"Txt Employee Search\" patel\\n");
            phone.Until("Row \"Patel, |  Priya\"");
            phone.Do("tap Patel,", "tap Btn Delete Users");
            phone.Until("Title Delete Employee");
            phone.Do("alert Btn delete");
            phone.Until("Delete Employee Success Msg");
            // Deleting an employee marks them inactive and keeps the row.
            Assert.Equal(0L, Scalar(phone, "SELECT active FROM training_users WHERE id = 4006"));
        }

        [Fact]
        public void OfflineDownloadEditAndSync()
        {
            using var phone = LogIn();
            phone.Do("tap Settings", "tap Tab Download", "tap BtnSaveMeetingsOffline");
            phone.Until("Title Download Meetings");
            phone.Do("alert Btn download");
            phone.Until("Title Display Log");
            // The download writes both meetings into the phone's own trainingEvents table.
            Assert.Equal(2L, LocalScalar("SELECT COUNT(*) FROM trainingEvents WHERE te IN (5003, 5004)"));
            // Each downloaded meeting gets a file beside the database, named in its row.
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(LocalDb), (string)LocalScalar("SELECT FileName FROM trainingEvents WHERE te = 5004"))));

            phone.Do("alert Btn OK", "tap Tab Account");
            // The offline switch has no name, so the line with the on state is tapped.
            phone.Do("tap " + LineNumber(phone.Screen, "Switch = on"));
            phone.Until("Title Go Offline");
            phone.Do("alert Btn go offline");
            // Going offline raises one alert for each settings screen built so far, so the count
            // depends on which screens were opened first.
            phone.Until("Title Download Meeting Offline");   // one for each settings screen built so far
            // Dismisses the alerts until a screen shown after a short wait has none left.
            while (phone.Do("wait 300").Contains("-- alert"))
                phone.Do("alert Btn OK");

            phone.Do("tap Toolbox Talks", "tap Guardrails and Floor Openings");
            phone.Until("> EditPage");
            phone.Do("tap Tab Item Attendees", "tap ( ) Garcia, Miguel", "tap Btn Save Attendance");
            phone.Until("Title Attendance Saved");
            phone.Do("alert Btn OK", "tap Tab Item Signature", "tap Garcia", "tap Accept", "tap SaveButton");
            phone.Until("Title Signature Saved");
            phone.Do("alert Btn OK", "tap Tab Item Photos", "tap Add photo");
            phone.Until("phone asks");
            phone.Do("alert " + PhotoFile(), "tap UploadButton");
            phone.Until("Title Photo Uploaded");
            phone.Do("alert Btn OK", "tap Tab Item Details", "type \"Txt Location Description\" Yard 4", "tap BtnUpdateMeeting");
            phone.Until("Title Meeting Saved");
            // No row means the server still has no location for this meeting, so the offline edit
            // stayed on the phone.
            Assert.Null(Scalar(phone, "SELECT location FROM training_events WHERE id = 5004 AND location <> ''"));

            phone.Do("alert Btn OK", "tap Settings", "tap Tab Download", "tap BtnSaveMeetingsOffline");
            // A second download is stopped while modified meetings are waiting to sync.
            phone.Until("Modified Meetings Msg");
            // A meeting the server refuses stays modified on the phone, to be synced again.
            phone.Server.Store.Exec("UPDATE training_events SET account_id = account_id + 1 WHERE id = 5004");
            // Index 0 picks the first meeting in the sync list.
            phone.Do("alert Btn OK", "tap Tab Sync", "select \"Ddl Sync Training\" 0", "tap BtnSyncTrainingCloud");
            phone.Until("Meeting Synced Msg");
            // After the refused sync the local row keeps Modified at 1.
            Assert.Equal(1L, LocalScalar("SELECT Modified FROM trainingEvents WHERE te = 5004"));
            // With the account put back, the same sync goes through.
            phone.Server.Store.Exec("UPDATE training_events SET account_id = account_id - 1 WHERE id = 5004");
            phone.Do("alert Btn OK", "select \"Ddl Sync Training\" 0", "tap BtnSyncTrainingCloud");
            phone.Until("Meeting Synced Msg");
            var meeting = phone.Server.Store.Row("SELECT * FROM training_events WHERE id = 5004");
            Assert.Equal("Yard 4", meeting["location"]);
            Assert.NotEqual("", meeting["photo"]);
            // The offline attendance and signature reach the server together.
            Assert.NotEqual("", Scalar(phone, "SELECT signature FROM training_attendance WHERE event_id = 5004 AND training_user_id = 4005 AND selected = 1"));
            // A good sync sets Modified back to 0.
            Assert.Equal(0L, LocalScalar("SELECT Modified FROM trainingEvents WHERE te = 5004"));
        }

        [Fact]
        public void StartOnOlderAppsDatabaseMigratesIt()
        {
            // A new data folder made by hand; this test needs neither a server nor a TestPhone.
            var data = Path.Combine(Path.GetTempPath(), "brilario-tests", Guid.NewGuid().ToString("N"), "phone");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            // The app's database file must be at LocalDb, so its folder is made first.
            Directory.CreateDirectory(Path.GetDirectoryName(LocalDb));
            // Written with the app's own SQLite library, which readies SQLitePCL as the app does at its start.
            using (var db = new SQLite.SQLiteConnection(LocalDb))
                foreach (var sql in ("CREATE TABLE menu (t TEXT, a TEXT, au INTEGER, o INTEGER, oo INTEGER);" +
                    "INSERT INTO menu VALUES ('Toolbox Talks', 'toolboxtalks', 1, 1, 0), ('Settings', 'settings', 0, 2, 0);" +
                    "CREATE TABLE trainingEvents (te INTEGER PRIMARY KEY, Title TEXT, MeetingDate TEXT);" +
                    "CREATE INDEX trainingEventsIdx1 ON trainingEvents (MeetingDate);" +
                    "CREATE TABLE trainingEventUsers (Id INTEGER PRIMARY KEY, te INTEGER, tu INTEGER, s INTEGER)").Split(';'))
                    db.Execute(sql);
            // Without this the app would keep its connection to the last test's file and never see
            // this one.
            typeof(SafetyTraining.Services.SqliteDatabase).GetField("_Connection", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            using (var phone = new PhoneHost.Phone())
                Assert.Contains("> LoginPage", phone.Start("SafetyTraining.App"));

            // The database is stamped with the host assembly's version in its first three parts.
            Assert.Equal(typeof(PhoneHost.Phone).Assembly.GetName().Version.ToString(3), LocalScalar("SELECT CurrentVersion FROM DbVersion"));
            // The menu keeps its rows, their row ids and titles through the migration.
            Assert.Equal("1,Toolbox Talks|2,Settings", LocalScalar("SELECT group_concat(rowId || ',' || t, '|') FROM menu"));
            // The migration adds an index on the attendance table.
            Assert.Equal(1L, LocalScalar("SELECT COUNT(*) FROM sqlite_master WHERE name = 'trainingEventUsersIdx2'"));
            // The old index is dropped and no temporary table is left behind.
            Assert.Equal(0L, LocalScalar("SELECT COUNT(*) FROM sqlite_master WHERE name IN ('trainingEventsIdx1', 'menu_temp')"));
        }

        // ---- rules, branches and error paths ----

        [Theory]
        [InlineData("alice", "wrong", "Title Invalid")]
        [InlineData("carol", "carol-pass", "Title Account On Hold")]
        [InlineData("dave", "dave-pass", "Expired Account Msg")]
        [InlineData("hank@formsonly.example", "hank-pass", "Account Upgrade Msg")]
        public void LoginRefusedByServerShowsItsState(string user, string password, string message)
        {
            // A fresh phone with no saved login, so each refusal is the server's answer to the
            // typed account.
            using var phone = Start();
            TypeLogin(phone, user, password);
            phone.Until(message);
            phone.Do("alert Btn OK");
            // The default of "0" also passes when the app never wrote the key, so this checks that
            // no successful sign-in was stored.
            Assert.Equal("0", Xamarin.Essentials.Preferences.Get("Training_Auth", "0"));
        }

        [Fact]
        public void WrongAccessCodeIsRefused()
        {
            using var phone = Start();
            TypeLogin(phone, "alice", "alice-pass");
            phone.Until("Title Access Code Required");
            phone.Do("alert Btn OK", "type \"Access Code\" 000000", "tap Btn Login");
            phone.Until("Title Invalid Access Code");
            // A wrong code adds no device row, leaving only the one the user had.
            Assert.Equal(1L, Scalar(phone, "SELECT COUNT(*) FROM devices WHERE user_id = 2001"));
        }

        [Fact]
        public void UserWhoMayNotStartMeetingsHasNoNewMeetingButton()
        {
            // This user has their own access code.
            using var phone = LogIn("tom", "tom-pass", "246810");
            Assert.DoesNotContain("Btn New Meeting", phone.Until("Row \"Ladder Inspection\""));
        }

        [Theory]
        [InlineData("UPDATE training_events SET location = '' WHERE id = 5003", "Invalid Location Event Msg")]
        [InlineData("UPDATE training_events SET meeting_date = '2099-01-01' WHERE id = 5003", "Title Meeting Date Confirm")]
        public void EmailReportOfInvalidMeetingShowsServersReason(string setup, string message)
        {
            using var phone = LogIn();
            // The server row is changed before the meeting is opened, so the phone loads the
            // changed meeting.
            phone.Server.Store.Exec(setup);
            phone.Do("tap Using a Fire Extinguisher");
            phone.Until("> EditPage");
            phone.Do("tap Tab Item Email", "tap BtnEmailReport");
            phone.Until(message);
            // The server refuses, so no report mail is recorded.
            Assert.Equal(0L, Scalar(phone, "SELECT COUNT(*) FROM emails WHERE kind = 'training report'"));
        }

        [Fact]
        public void MeetingDateReadsTheSameOnASpanishPhone()
        {
            // Keeps the process-wide defaults to put back in finally, so later tests run in the
            // culture they expect.
            var (culture, uiCulture) = (CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture);
            // Threads that set no culture of their own take up these defaults, including the app's
            // threads.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("es-ES");
            try
            {
                using var phone = OpenMeeting("Guardrails and Floor Openings");
                phone.Do("tap Tab Item Details");
                // The date still reads month/day/year under a Spanish culture.
                Assert.Contains("\"12/11/2026\"", phone.Until("Txt Location Description"));
            }
            finally
            {
                (CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture) = (culture, uiCulture);
            }
        }

        [Fact]
        public void DownloadedAttendanceRowsKeepEveryEmployeeOfEachMeeting()
        {
            using var phone = LogIn();
            // 5003 + 4102 and 5004 + 4101 would be one row id if ids were summed.
            phone.Server.Store.Exec("INSERT INTO training_user_groups VALUES (4102, 3001), (4101, 3002)");
            // Moving the two employees to the signed-in account puts them in the download.
            phone.Server.Store.Exec("UPDATE training_users SET account_id = 100001 WHERE id IN (4101, 4102)");
            phone.Do("tap Settings", "tap Tab Download", "tap BtnSaveMeetingsOffline");
            phone.Until("Title Download Meetings");
            phone.Do("alert Btn download");
            phone.Until("Title Display Log");
            // One row for each meeting and employee pair shows that neither overwrote the other.
            Assert.Equal(1L, LocalScalar("SELECT COUNT(*) FROM trainingEventUsers WHERE te = 5003 AND tu = 4102"));
            Assert.Equal(1L, LocalScalar("SELECT COUNT(*) FROM trainingEventUsers WHERE te = 5004 AND tu = 4101"));
        }
    }
}
