/*
 * Drives the PelbeLor app end to end through a TestPhone: text commands (type, tap, select, alert,
 * wait, show) go in, screen text comes back, and the phone's Server.Store is read with SQL to
 * check what each step saved. LogIn takes a fresh phone through the password and the new-device
 * code to the forms list, and OpenForm802 goes on from there into form 802 at a chosen section, so
 * most tests start from these two helpers. Saves reach the store after the page has moved on, so
 * store checks poll with SpinWait.SpinUntil, and Shown polls the screen. Each phone is disposed
 * through using.
 */
using System.Linq;
using System.Threading;
using Xunit;

namespace BrilaRio.Tests
{
    public class FormsTests
    {
        [Fact]
        public void StartShowsLoginAndUnreachableServerShowsAppMessage()
        {
            // Only the alert marker is waited for, so the test passes whatever the alert says.
            using var phone = new TestPhone("PelbeLor.App", withServer: false);
            Assert.Contains("LoginPage", phone.Screen);
            phone.Do("type EmailEntry nobody", "tap Login");
            phone.Until("-- alert");
        }

        /// <summary>Signs in on a fresh phone: the password, the access code the new device is asked for, then the forms list.</summary>
        static TestPhone LogIn(string user = "alice", string password = "alice-pass", string code = "482913")
        {
            var phone = new TestPhone("PelbeLor.App");
            phone.Do($"type EmailEntry {user}", $"type PasswordEntry {password}", "tap Login");
            // Each alert is waited for and then dismissed in turn, and the code is typed only
            // after both. The helper returns once the forms list page is shown, so callers can tap
            // list cells at once, and the caller owns and disposes the returned phone.
            Answer(phone, "Verification Sent", "Ok");
            Answer(phone, "Please enter the verification code.", "Ok");
            phone.Do($"type AccessCodeEntry {code}", "tap Login");
            phone.Until("> SummaryPage");
            return phone;
        }

        /// <summary>
        /// The button is pressed only after alertText is on screen, so the answer is never sent
        /// ahead of the alert it is meant for.
        /// </summary>
        static void Answer(TestPhone phone, string alertText, string button)
        {
            phone.Until(alertText);
            phone.Do("alert " + button);
        }

        /// <summary>Runs the command and waits for what the phone shows outside the app (a page opened, a mail draft).</summary>
        static void Shown(TestPhone phone, string command, string text)
        {
            // Every screen returned is added to screens, so text that appeared in an earlier poll
            // still counts. The loop runs at most 50 "show" polls, each followed by a 200 ms
            // sleep, which gives about 10 s before the final assert fails.
            var screens = phone.Do(command);
            for (int i = 0; i < 50 && !screens.Contains(text); i++, Thread.Sleep(200))
                screens += phone.Do("show");
            Assert.Contains(text, screens);
        }

        static object Item(TestPhone phone, long questionId, string column, long formId = 802)
            => phone.Server.Store.Scalar($"SELECT {column} FROM inspection_items WHERE inspection_id = @p0 AND question_id = @p1", formId, questionId);

        /// <summary>
        /// Take(section - 1) chooses how many times next is pressed: 1 presses none, 3 presses
        /// twice. Any value above 3 stops at the third section, since only two names are listed.
        /// Each press waits for the next section's quoted title before going on.
        /// </summary>
        static void OpenForm802(TestPhone phone, int section = 1)
        {
            phone.Do("tap openStatusCell");
            phone.Until("\"General\"");
            foreach (var name in new[] { "\"Equipment\"", "\"Sign-off\"" }.Take(section - 1))
            {
                phone.Do("tap NextSectionButton");
                phone.Until(name);
            }
        }

        // ---- the jobs ----

        [Fact]
        public void LogInWithPasswordAndNewDeviceCodeShowsForms()
        {
            using var phone = new TestPhone("PelbeLor.App");
            phone.Do("type EmailEntry alice", "type PasswordEntry wrong", "tap Login");
            // A wrong password must be refused first, and the same phone then retries with the
            // right one.
            Answer(phone, "Password not valid.", "Ok");
            phone.Do("type PasswordEntry alice-pass", "tap Login");
            Answer(phone, "Verification Sent", "Ok");
            Answer(phone, "Please enter the verification code.", "Ok");
            phone.Do("type AccessCodeEntry 000000", "tap Login");
            Answer(phone, "Access Code is not valid.", "Ok");
            // After the rejected code, user 2001 still has one device row and the sessions table
            // is empty, so a wrong code must neither register the device nor open a session.
            Assert.Equal(1L, phone.Server.Store.Scalar("SELECT COUNT(*) FROM devices WHERE user_id = 2001"));
            Assert.Equal(0L, phone.Server.Store.Scalar("SELECT COUNT(*) FROM sessions"));
            Answer(phone, "Please enter the verification code.", "Ok");
            phone.Do("type AccessCodeEntry 482913", "tap Login");
            phone.Until("Site Safety Inspection");
            // The right code adds the second device row. The request count pins the number of
            // calls to the second login step over the whole exchange, so an extra or a missing
            // call fails the test.
            Assert.Equal(2L, phone.Server.Store.Scalar("SELECT COUNT(*) FROM devices WHERE user_id = 2001"));
            Assert.Equal(4, phone.Server.Store.Requests.Count(p => p.EndsWith("/UserLoginStepTwo")));
        }

        [Fact]
        public void MenuFromServerOpensSafetyDocs()
        {
            using var phone = LogIn();
            // .Result blocks on the local menu read. Sorted by Order, its actions must be exactly
            // these three, in this order.
            Assert.Equal(new[] { "pelbelor", "docs", "settings" }, PelbeLor.App.Database.GetMenuAsync().Result.OrderBy(m => m.Order).Select(m => m.Action));
            phone.Do("tap Safety Documents");
            phone.Until("> SafetyDocsPage");
            phone.Until("Northwind Site Rules");
            Assert.Contains("Ladder Safety", phone.Screen);
        }

        [Fact]
        public void ListOpensPdfOfCompletedAndEditorOfOpenForm()
        {
            using var phone = LogIn();
            // The completed form does not open in the app. Its report address must go to the
            // launcher, which prints it behind the "[open]" marker.
            Shown(phone, "tap completeStatusCell", "[open] https://login.formsportal.example/Reports/801.html");
            phone.Do("tap openStatusCell");
            phone.Until("> EditFormPage");
            phone.Until("Are walkways clear of obstructions?");
        }

        [Fact]
        public void CreateFormFromServerListsOpensIt()
        {
            using var phone = LogIn();
            phone.Do("tap BtnStartNew");
            phone.Until("Northwind Builders East");
            phone.Do("select Account 1");
            phone.Until("East Yard Walkthrough");
            phone.Do("select Form 0", "select Location 0", "tap Continue");
            phone.Until("Are the yard gates locked?");
            // The new form is found as the row with an id above 802. Its ids must match the
            // choices made: account index 1, form 0 and location 0.
            var form = phone.Server.Store.Row("SELECT * FROM inspections WHERE id > 802");
            Assert.Equal(100002L, form["account_id"]);
            Assert.Equal(504L, form["checklist_id"]);
            Assert.Equal(204L, form["location_id"]);
        }

        [Fact]
        public void SubAccountChosenOrContinueTappedWhileTheServerIsGoneKeepsTheCreatePage()
        {
            using var phone = LogIn();
            phone.Do("tap BtnStartNew");
            phone.Until("Vehicle Check");
            // The server is gone once the form list has loaded. Choosing a form, continuing and
            // changing the account, with 3 s waits, must neither set Crash nor leave the create
            // page.
            phone.Server.Dispose();
            phone.Do("select Form 0", "tap Continue", "wait 3000", "select Account 1", "wait 3000");
            Assert.Null(phone.Phone.Crash);
            Assert.Contains("> CreateFormPage", phone.Screen);
        }

        [Fact]
        public void CustomerGroupNarrowsCustomers()
        {
            using var phone = LogIn("bob", "bob-pass", "731546");
            phone.Do("tap BtnStartNew");
            phone.Until("Acme Stores");
            phone.Do("select 4 1");
            // The customer picker's bracketed list must hold exactly these two names once the
            // group is chosen.
            phone.Until("none of [Harbor Plant|Steelworks Ltd]");
        }

        [Fact]
        public void SectionsPreviousNextAndAnsweredCounts()
        {
            using var phone = LogIn();
            OpenForm802(phone);
            // The first section's count reads 1/5, the second's 0/6, so each section shows its own
            // count.
            Assert.Contains("\"1/5\"", phone.Screen);
            phone.Do("tap NextSectionButton");
            phone.Until("Overall condition of the scaffolding");
            Assert.Contains("\"0/6\"", phone.Screen);
            phone.Do("tap PreviousSectionButton");
            phone.Until("Are walkways clear of obstructions?");
        }

        [Fact]
        public void AnswerWithNotesActionAndPhotoSavesThenPhotoDeleted()
        {
            using var phone = LogIn();
            OpenForm802(phone);
            phone.Do("tap Are walkways clear of obstructions?");
            phone.Until("> EditQuestionPage");
            phone.Do("tap ( ) No", "tap [ ] Requires Action", "type 14 move the pallets", "type 16 blocked by pallets", "tap Add photo",
                     "alert " + typeof(FormsTests).Assembly.Location, "tap Save");
            phone.Until("> EditFormPage");
            // The photo row shows up after the page has changed, so the count is polled for up to
            // 10 s.
            Assert.True(SpinWait.SpinUntil(() => phone.Server.Store.Scalar("SELECT COUNT(*) FROM photos WHERE inspection_item_id = 8201") is 1L, 10000));
            Assert.Equal("F", Item(phone, 701, "item_option_value"));
            Assert.Equal("1", Item(phone, 701, "cat"));
            Assert.Equal("move the pallets", Item(phone, 701, "cat_notes"));
            Assert.Equal("blocked by pallets", Item(phone, 701, "notes"));

            // The question is opened again, and its photo is removed after a Yes confirmation.
            // After the next save the photo count must drop back to 0.
            phone.Do("tap Are walkways clear of obstructions?");
            phone.Until("Delete photo 1");
            phone.Do("tap Delete photo 1");
            Answer(phone, "Delete Photo", "Yes");
            phone.Do("tap Save");
            phone.Until("> EditFormPage");
            Assert.True(SpinWait.SpinUntil(() => phone.Server.Store.Scalar("SELECT COUNT(*) FROM photos WHERE inspection_item_id = 8201") is 0L, 10000));
        }

        /// <summary>
        /// Each row gives the section, the question to tap, commands joined by | (split before they
        /// run), the question id, the column or expression to read and the exact stored text. For
        /// example, a date and a time typed into two fields must be stored as one value with AM/PM,
        /// and for the signature only the first 12 characters are compared.
        /// </summary>
        [Theory]
        [InlineData(1, "Number of workers on site", "type 14 12", 702, "item_value", "12")]
        [InlineData(1, "Describe today's main activity", "type 9 Bricklaying", 703, "item_option_value", "Bricklaying")]
        [InlineData(1, "Date of the last safety briefing", "type 10 12/01/2026", 704, "item_option_value", "12/01/2026")]
        [InlineData(1, "Start of this inspection", "type 10 12/14/2026|type 11 08:30", 705, "item_option_value", "12/14/2026 08:30 AM")]
        [InlineData(2, "Overall condition of the scaffolding", "select 9 1|tap NextButton", 707, "item_value", "2")]
        [InlineData(2, "PPE in use", "tap ( ) Gloves|tap ( ) Hi-vis vest", 708, "item_option_value", "1^N~2^Y~3^N~4^Y")]
        [InlineData(2, "Weather conditions", "tap ( ) Wet", 709, "item_option_value", "1^N~2^Y~3^N")]
        [InlineData(2, "Crane in use", "select 9 2", 710, "item_option_value", "3")]
        [InlineData(2, "Rate the housekeeping", "tap ( ) 4", 713, "item_value", "4")]
        [InlineData(2, "Serial numbers of the power tools", "type 9 SN-1|type 10 SN-2", 714, "item_option_value", "SN-1~SN-2~")]
        [InlineData(3, "Inspector's signature", "tap Accept", 715, "substr(item_option_value, 1, 12)", "Uploads/sig_")]
        [InlineData(3, "Was the site supervisor present?", "tap ( ) No", 716, "item_option_value", "F")]
        public void EachQuestionTypeSavesItsAnswer(int section, string question, string commands, long questionId, string column, string expected)
        {
            using var phone = LogIn();
            OpenForm802(phone, section);
            phone.Do("tap " + question);
            phone.Until("> EditQuestionPage");
            phone.Do(commands.Split('|'));
            phone.Do("tap Save");
            phone.Until("> EditFormPage");
            // On failure the message shows the value last read.
            Assert.True(SpinWait.SpinUntil(() => expected.Equals(Item(phone, questionId, column)), 10000), $"{Item(phone, questionId, column)}");
        }

        [Fact]
        public void FollowupQuestionSavedThroughParent()
        {
            using var phone = LogIn();
            OpenForm802(phone);
            phone.Do("tap Are walkways clear of obstructions?");
            phone.Until("> EditQuestionPage");
            // Answering No must bring up the follow-up question on the same page.
            phone.Do("tap ( ) No");
            phone.Until("What is blocking the walkway?");
            phone.Do("tap What is blocking the walkway?");
            phone.Until("> EditFollowupQuestionPage");
            // Saving the follow-up returns to its parent question's page, and the follow-up's own
            // row, 711, must then hold the typed text.
            phone.Do("type 4 Pallets of bricks", "tap Save");
            phone.Until("> EditQuestionPage");
            Assert.True(SpinWait.SpinUntil(() => "Pallets of bricks".Equals(Item(phone, 711, "item_option_value")), 10000));
        }

        [Fact]
        public void CompletePreviewsEmailsWithDocsAndKeepsCc()
        {
            using var phone = LogIn();
            OpenForm802(phone);
            phone.Do("tap View PDF");
            phone.Until("> CompleteFormPage");
            // The preview must go to the launcher as the form's report address.
            Shown(phone, "tap BtnPrevCmplt", "[open] https://login.formsportal.example/Reports/802.html");
            phone.Do("type 6 boss@northwind.example", "tap 7", "tap ( ) XLS", "select 21 1", "select 23 2", "tap 25");
            Answer(phone, "Do you want to complete the form?", "Yes");
            Answer(phone, "Form Submitted", "Ok");
            phone.Until("> SummaryPage");
            var mail = phone.Server.Store.Row("SELECT * FROM emails WHERE kind = 'report'");
            // The to_list must hold the user's address and then the typed CC, comma-joined. The
            // two chosen documents must be joined with ~, and form 802 must end with status C.
            Assert.Equal("alice@northwind.example,boss@northwind.example", mail["to_list"]);
            Assert.Equal("XLS", mail["format"]);
            Assert.Equal("https://login.formsportal.example/Docs/ladder-safety.pdf~https://login.formsportal.example/Docs/northwind-site-rules.pdf", mail["attachments"]);
            Assert.Equal("C", phone.Server.Store.Scalar("SELECT status FROM inspections WHERE id = 802"));

            // A second form is then started on the same phone. Its completion page must show the
            // CC used last time already filled in.
            phone.Do("tap BtnStartNew");
            phone.Until("Vehicle Check");
            phone.Do("select Form 1", "tap Continue");
            phone.Until("> EditFormPage");
            phone.Do("tap View PDF");
            phone.Until("\"Email CC1\" = \"boss@northwind.example\"");
        }

        [Fact]
        public void DeleteMarksFormDeleted()
        {
            using var phone = LogIn();
            OpenForm802(phone);
            phone.Do("tap Delete");
            // The confirmation's Delete button is what removes the form.
            Answer(phone, "Completed forms can not be deleted.", "Delete");
            Answer(phone, "Your form has been deleted.", "Ok");
            phone.Until("> SummaryPage");
            Assert.Equal("D", phone.Server.Store.Scalar("SELECT status FROM inspections WHERE id = 802"));
            // A fresh "show" after the deletion must list no open-status cell, since 802 was the
            // only one.
            Assert.DoesNotContain("openStatusCell", phone.Do("show"));
        }

        [Fact]
        public void ResetPasswordLoginAssistanceAndLogOut()
        {
            // The first phone never signs in, and it sends the reset mail and the credentials
            // mail. The emails table must list exactly those two kinds, in that order.
            using (var phone = new TestPhone("PelbeLor.App"))
            {
                phone.Do("type EmailEntry alice", "tap ResetPasswordLabel");
                Answer(phone, "The reset password email has been sent.", "Ok");
                phone.Do("tap LoginAssistanceLabel");
                phone.Until("== LoginAssistance");
                phone.Do("type EmailEntry alice@northwind.example", "tap Email My Credentials");
                Answer(phone, "The verification email has been sent.", "Ok");
                Shown(phone, "tap Email Support", "[mail] to: support@forms-help.example");
                var kinds = phone.Server.Store.Query("SELECT kind FROM emails ORDER BY id").Select(r => r["kind"]);
                Assert.Equal(new object[] { "reset", "credentials" }, kinds);
            }
            // The second phone signs in, checks the settings page's account line and logs off.
            // Reaching the password field means the login page is back.
            using (var phone = LogIn())
            {
                phone.Do("tap Settings");
                phone.Until("Logged In Asalice@northwind.example");
                phone.Do("tap LogoutLbl");
                Answer(phone, "Do you want to log off?", "Ok");
                phone.Until("#PasswordEntry");
            }
        }

        [Fact]
        public void CancelledSsoSignInStaysOnLogin()
        {
            using var phone = new TestPhone("PelbeLor.App");
            Shown(phone, "tap Login With SSO", "(cancelled)");
            Assert.DoesNotContain("-- alert", phone.Do("wait 500"));
            Assert.Contains("> LoginPage", phone.Screen);
        }

        [Fact]
        public void ExpiredSessionSendsUserBackToLogin()
        {
            using var phone = LogIn();
            // Setting every session's expiry in the past makes the next server call unauthorized.
            // The app must show that alert and then go back to the login page.
            phone.Server.Store.Exec("UPDATE sessions SET expires = '2000-01-01T00:00:00Z'");
            phone.Do("tap openStatusCell");
            Answer(phone, "-- alert \"Unauthorized\"", "Ok");
            phone.Until("#PasswordEntry");
        }

        // ---- the rules and error paths the jobs rest on ----

        [Theory]
        [InlineData("", "", "Please enter your username.")]
        [InlineData("nobody", "x", "The format of the email address is not valid.")]
        [InlineData("alice", "", "Please enter your password.")]
        [InlineData("frank", "x", "Almost Done")]
        [InlineData("carol", "carol-pass", "Unauthorized Account")]
        [InlineData("dave", "dave-pass", "Access expired.")]
        [InlineData("erin", "erin-pass", "Not Entitled.")]
        public void LoginRefusalsShowTheAppsMessage(string user, string password, string message)
        {
            // Every refusal must leave the phone on the login page with no session row, whatever
            // step refused it.
            using var phone = new TestPhone("PelbeLor.App");
            phone.Do($"type EmailEntry {user}", $"type PasswordEntry {password}", "tap Login");
            Answer(phone, message, "Ok");
            Assert.Contains("> LoginPage", phone.Screen);
            Assert.Equal(0L, phone.Server.Store.Scalar("SELECT COUNT(*) FROM sessions"));
        }

        [Fact]
        public void TwoCustomerLoadsAtOnceListEachCustomerOnce()
        {
            using var phone = LogIn("bob", "bob-pass", "731546");
            phone.Do("tap BtnStartNew");
            phone.Until("[Customer Site Audit]");
            // "All" then none: two loads of every customer start together, as on the way back from a created form.
            phone.Phone.Ui.Invoke(() =>
            {
                // This runs through Phone.Ui.Invoke because it sets properties of the page's bound
                // view model. The lambda returns the last assignment's value, so it passes as a
                // function. Choosing group 0 and then null starts two loads of every customer
                // together.
                var create = (PelbeLor.ViewModels.CreateFormViewModel)Xamarin.Forms.Shell.Current.CurrentPage.BindingContext;
                create.SelectedCustomerGroup = create.CustomerGroups[0];
                return create.SelectedCustomerGroup = null;
            });
            // After 2 s the picker must list each of the four customers exactly once, so the two
            // loads must not add to one list twice.
            Assert.Contains("= none of [Acme Stores|Fresh Mart|Harbor Plant|Steelworks Ltd]", phone.Do("wait 2000"));
        }

        [Fact]
        public void LabelQuestionShowsItsTextOnly()
        {
            using var phone = LogIn();
            OpenForm802(phone);
            phone.Do("tap Fire exits");
            // Tapping a label question shows its text and nothing else.
            phone.Until("Check that every fire exit is unlocked before you go on.");
        }

        [Fact]
        public void CancelledQuestionKeepsItsStoredAnswer()
        {
            using var phone = LogIn();
            OpenForm802(phone);
            phone.Do("tap Are walkways clear of obstructions?");
            phone.Until("> EditQuestionPage");
            phone.Do("tap ( ) No", "tap Cancel");
            Answer(phone, "Do you want to return to the list of questions without saving your recent changes?", "Yes");
            phone.Until("> EditFormPage");
            // Cancelling with Yes discards the No that was tapped, and the stored value must still
            // be "P".
            Assert.Equal("P", Item(phone, 701, "item_option_value"));
        }

        [Fact]
        public void SaveRefusedByServerShowsTheAppsMessage()
        {
            using var phone = LogIn();
            OpenForm802(phone);
            phone.Do("tap Number of workers on site");
            phone.Until("> EditQuestionPage");
            // Marking the form complete after its question page has opened makes the server refuse
            // the save. The page must stay, and item_value must stay null.
            phone.Server.Store.Exec("UPDATE inspections SET status = 'C' WHERE id = 802");
            phone.Do("type 14 12", "tap Save");
            phone.Until("Unable to save changes");
            Assert.Contains("> EditQuestionPage", phone.Screen);
            Assert.Null(Item(phone, 702, "item_value"));
        }

        [Fact]
        public void CompleteWithBadCcAddressIsRefusedBeforeAnyMail()
        {
            using var phone = LogIn();
            OpenForm802(phone);
            phone.Do("tap View PDF");
            phone.Until("> CompleteFormPage");
            // The CC address has no domain, so the app must show an Error alert before any report
            // mail is written, and the form must stay at status O.
            phone.Do("type 6 boss@", "tap 25");
            phone.Until("-- alert \"Error\"");
            Assert.Equal(0L, phone.Server.Store.Scalar("SELECT COUNT(*) FROM emails WHERE kind = 'report'"));
            Assert.Equal("O", phone.Server.Store.Scalar("SELECT status FROM inspections WHERE id = 802"));
        }
    }
}
