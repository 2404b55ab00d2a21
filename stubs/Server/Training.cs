// Stand-in for the app's back end: the endpoints of the Training module (008, SafetyTraining) on
// Training.asmx (the client's base is https://login.vendor.example/; its safety documents come from
// SafetyDocs.asmx/GetActiveSafetyDocs, product 3, in Forms.cs). Sources (industries), categories,
// toolbox talks, employee groups, employees and the menu are seeded; meetings, their groups,
// attendance, signatures and photos are stored as they are sent. The talks' PDFs, the meetings'
// reports and the safety documents are written afresh from the store by a small PDF writer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static class Training
    {
        /// <summary>
        /// training_settings: one row an account (missing: the defaults), the fields ValidateEvent
        /// requires. training_industries (account_id 0: every account), training_categories,
        /// toolbox_talks (a Spanish version when title_es is set). training_groups (auto_join: the
        /// group an employee joins when made without groups). training_users: the account's
        /// employees, user_id their sign-in (0: none). training_events: status O (scheduled),
        /// S (in progress), C (completed: reported), D (deleted); meeting_date yyyy-MM-dd.
        /// training_attendance: one row an employee on a meeting's list, selected when present.
        /// </summary>
        public const string Schema = @"
CREATE TABLE IF NOT EXISTS training_settings (account_id INTEGER PRIMARY KEY, require_location TEXT DEFAULT 'Y', require_project TEXT DEFAULT 'N');
CREATE TABLE IF NOT EXISTS training_industries (id INTEGER PRIMARY KEY, account_id INTEGER DEFAULT 0, name TEXT, ord INTEGER DEFAULT 0);
CREATE TABLE IF NOT EXISTS training_categories (id INTEGER PRIMARY KEY, industry_id INTEGER, name TEXT);
CREATE TABLE IF NOT EXISTS toolbox_talks (id INTEGER PRIMARY KEY, category_id INTEGER, title TEXT, body TEXT DEFAULT '',
  title_es TEXT DEFAULT '', body_es TEXT DEFAULT '');
CREATE TABLE IF NOT EXISTS training_groups (id INTEGER PRIMARY KEY, account_id INTEGER, name TEXT, auto_join INTEGER DEFAULT 0);
CREATE TABLE IF NOT EXISTS training_users (id INTEGER PRIMARY KEY, account_id INTEGER, user_id INTEGER DEFAULT 0, first_name TEXT,
  last_name TEXT, email TEXT DEFAULT '', can_start TEXT DEFAULT 'Y', active INTEGER DEFAULT 1);
CREATE TABLE IF NOT EXISTS training_user_groups (training_user_id INTEGER, group_id INTEGER, PRIMARY KEY (training_user_id, group_id));
CREATE TABLE IF NOT EXISTS training_events (id INTEGER PRIMARY KEY, account_id INTEGER, created_by INTEGER, talk_id INTEGER,
  title TEXT, description TEXT DEFAULT '', meeting_date TEXT, location TEXT DEFAULT '', project TEXT DEFAULT '', division TEXT DEFAULT '',
  community TEXT DEFAULT '', notes TEXT DEFAULT '', status TEXT DEFAULT 'O', photo TEXT DEFAULT '', course_type TEXT DEFAULT 'Toolbox Talk',
  ss_plan TEXT DEFAULT '', created TEXT, changed TEXT, reported TEXT);
CREATE TABLE IF NOT EXISTS training_event_groups (event_id INTEGER, group_id INTEGER, PRIMARY KEY (event_id, group_id));
CREATE TABLE IF NOT EXISTS training_attendance (id INTEGER PRIMARY KEY, event_id INTEGER, training_user_id INTEGER,
  selected INTEGER DEFAULT 0, signature TEXT DEFAULT '', signed TEXT, UNIQUE (event_id, training_user_id));
";

        const string Service = "/Training.asmx/";

        public static void Map(WebApplication app, Store db)
        {
            void Post(string op, Func<HttpRequest, Func<string, string>, IResult> handle)
                => app.MapPost(Service + op, async (HttpRequest request) => handle(request, await Store.Form(request)));
            long Account(Func<string, string> f) => Store.Id(f("accountId"));
            // The account's meeting (not deleted) named by trainingEventId, or null.
            Dictionary<string, object> Event(Func<string, string> f) => db.Row(
                "SELECT * FROM training_events WHERE id = @p0 AND account_id = @p1 AND status <> 'D'", Store.Id(f("trainingEventId")), Account(f));
            IResult Done(bool ok) => ok ? Store.Reply(true) : Store.Reply(false, 400);

            // ---- sign-in ----

            // The outcome goes in UserId: "Invalid" (no such user or a wrong password), the
            // account's state ("Account On Hold", "Expired", "Expired Account"), "New Device" (no
            // UUID yet: one is issued) or "Invalid UUID" (one this user has not signed in on), with
            // the UUID to send back with the access code; then "Invalid Access Code", or the user.
            Post("UserLogin", (r, f) =>
            {
                var user = Logins.FindUser(db, f("username"));
                if (user == null || Store.Text(user["password"]) == "" || Store.Text(user["password"]) != f("password"))
                    return Store.Reply(Status("Invalid"));
                var state = Logins.AccountState(db, user, "training");
                if (state != null)
                    return Store.Reply(Status(state));
                var uuid = f("uuid").Trim();
                bool blank = uuid == "" || uuid == "xxxxxx";
                if (blank || !Logins.IsKnownDevice(db, user, uuid))
                {
                    if (blank || f("accessCode").Trim() == "")
                    {
                        var reply = Status(blank ? "New Device" : "Invalid UUID");
                        reply["UUID"] = reply["TabletUUID"] = blank ? Guid.NewGuid().ToString() : uuid;
                        db.Mail("access code", Store.Text(user["email"]), "Your access code", "Access code: " + user["access_code"]);
                        return Store.Reply(reply);
                    }
                    if (f("accessCode").Trim() != Store.Text(user["access_code"]))
                        return Store.Reply(Status("Invalid Access Code"));
                    db.Exec("INSERT INTO devices (user_id, uuid, tablet, added) VALUES (@p0,@p1,@p2,@p3)", user["id"], uuid, f("tablet"), DateTime.UtcNow.ToString("o"));
                }
                return Store.Reply(SignedIn(db, user, uuid));
            });

            // token: the payload part of the sign-in service's ID token; its e-mail claim names the
            // user, who is signed in on this device (a UUID is issued when there is none).
            Post("ProcessLoginToken", (r, f) =>
            {
                var email = Logins.EmailOfToken(f("token"));
                var user = email == null ? null : db.Row("SELECT * FROM users WHERE lower(email) = lower(@p0)", email);
                if (user == null) return Store.Reply(Status("Invalid"));
                var state = Logins.AccountState(db, user, "training");
                if (state != null) return Store.Reply(Status(state));
                var uuid = f("uuid").Trim();
                if (uuid == "" || uuid == "xxxxxx") uuid = Guid.NewGuid().ToString();
                if (!Logins.IsKnownDevice(db, user, uuid))
                    db.Exec("INSERT INTO devices (user_id, uuid, tablet, added) VALUES (@p0,@p1,@p2,@p3)", user["id"], uuid, f("tablet"), DateTime.UtcNow.ToString("o"));
                return Store.Reply(SignedIn(db, user, uuid));
            });

            // "Valid" when the user has signed in on this device, else "Invalid".
            Post("VerifyUUID", (r, f) =>
            {
                var user = Logins.FindUser(db, f("username"));
                return Store.Reply(user != null && Logins.IsKnownDevice(db, user, f("uuid")) ? "Valid" : "Invalid");
            });

            Post("ResetPassword", (r, f) =>
            {
                var user = Logins.FindUser(db, f("username"));
                if (user == null) return Store.Reply("Invalid");
                db.Mail("reset", Store.Text(user["email"]), "Password reset", "Reset the password of " + user["username"] + ": https://" + r.Host + "/ResetPassword?user=" + user["id"]);
                return Store.Reply("Success");
            });

            // "Success" (credentials mailed), "Success-Verification" (address not verified yet: a
            // verification mail goes out instead) or "error" (no such address).
            Post("LoginHelp", (r, f) =>
            {
                var user = db.Row("SELECT * FROM users WHERE lower(email) = lower(@p0) AND email <> ''", f("email").Trim());
                if (user == null) return Store.Reply("error");
                if (Store.Text(user["verified"]) != "1")
                {
                    db.Mail("verification", Store.Text(user["email"]), "Verify your address", "Verify: https://" + r.Host + "/Verify?user=" + user["id"]);
                    return Store.Reply("Success-Verification");
                }
                db.Mail("credentials", Store.Text(user["email"]), "Your sign-in", "User name: " + user["username"]);
                return Store.Reply("Success");
            });

            // A new free account with its user (Logins.Register), who becomes its first employee in
            // a new "All Users" group. The reply is HttpResponse<RegistrationView>.
            Post("Register", (r, f) =>
            {
                if (!string.Equals(f("email").Trim(), f("confirmEmail").Trim(), StringComparison.OrdinalIgnoreCase))
                    return Store.Reply(new Dictionary<string, object> { ["ResponseCode"] = "400", ["MessageHeader"] = "E-mail addresses differ",
                                                                        ["ResponseMessage"] = "The e-mail address and its confirmation must be the same.", ["ResponseData"] = null });
                var answer = Logins.Register(db, JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    ["fn"] = f("firstName"), ["ln"] = f("lastName"), ["e"] = f("email"), ["co"] = f("company"), ["ao"] = f("address1"),
                    ["at"] = f("address2"), ["c"] = f("city"), ["s"] = f("state"), ["z"] = f("zip"), ["cp"] = f("cellPhone")
                }));
                var user = Store.Text(answer["ResponseCode"]) == "200" ? Logins.FindUser(db, f("email")) : null;
                if (user != null)
                {
                    db.Insert("INSERT INTO training_groups (account_id, name, auto_join) VALUES (@p0, 'All Users', 1)", user["account_id"]);
                    Employee(db, user);
                }
                answer["ResponseData"] = user == null ? null : new Dictionary<string, object>
                {
                    ["FirstName"] = f("firstName"), ["LastName"] = f("lastName"), ["Email"] = f("email"), ["ConfirmEmail"] = f("confirmEmail"),
                    ["Address1"] = f("address1"), ["Address2"] = f("address2"), ["City"] = f("city"), ["State"] = f("state"), ["Zip"] = f("zip"),
                    ["CellPhone"] = f("cellPhone"), ["Company"] = f("company")
                };
                return Store.Reply(answer);
            });

            // trainingUserId: the employee of the signed-in user; the deletion is requested by mail.
            Post("DeleteAccount", (r, f) =>
            {
                var userId = db.Scalar("SELECT user_id FROM training_users WHERE id = @p0 AND account_id = @p1 AND user_id <> 0", Store.Id(f("trainingUserId")), Account(f));
                return Store.Reply(userId != null && Logins.RequestDeletion(db, r, (long)userId) ? "Success" : "error");
            });

            Post("GetUserSettings", (r, f) => Store.Reply(new Dictionary<string, object>
            {
                ["CanStartNewTrainings"] = Store.Text(db.Scalar("SELECT can_start FROM training_users WHERE id = @p0 AND account_id = @p1", Store.Id(f("userId")), Account(f)) ?? "N")
            }));

            Post("GetMenu", (r, f) => Store.Reply(db.Menu("training")));
            Post("GetAds", (r, f) => Store.Reply(new object[0]));

            // ---- employees ----

            // The account's employees whose name or e-mail holds the search term (at most maxResults).
            Post("GetUsers", (r, f) => Store.Reply(Employees(db, Account(f), f("searchTerm"), Store.Id(f("maxResults")) > 0 ? Store.Id(f("maxResults")) : 250)));
            Post("GetAllUsers", (r, f) => Store.Reply(Employees(db, Account(f), "", -1)));

            // user: the TrainingUser; TrainingUserId "0" adds one. Names are required; UserGroups
            // (ids, comma-separated) replaces the employee's groups when sent.
            Post("SaveUser", (r, f) =>
            {
                var user = Store.Fields(f("user"));
                if (user("FirstName").Trim() == "" || user("LastName").Trim() == "") return Done(false);
                var id = Store.Id(user("TrainingUserId"));
                if (id == 0)
                    id = db.Insert("INSERT INTO training_users (account_id, first_name, last_name, email) VALUES (@p0,@p1,@p2,@p3)",
                                   Account(f), user("FirstName").Trim(), user("LastName").Trim(), user("Email").Trim());
                else if (db.Exec("UPDATE training_users SET first_name = @p2, last_name = @p3 WHERE id = @p0 AND account_id = @p1 AND active = 1",
                                 id, Account(f), user("FirstName").Trim(), user("LastName").Trim()) == 0)
                    return Done(false);
                if (user("UserGroups") != "")
                {
                    db.Exec("DELETE FROM training_user_groups WHERE training_user_id = @p0", id);
                    foreach (var group in Ids(user("UserGroups")))
                        db.Exec("INSERT OR IGNORE INTO training_user_groups (training_user_id, group_id) SELECT @p0, id FROM training_groups WHERE id = @p1 AND account_id = @p2", id, group, Account(f));
                }
                return Done(true);
            });

            // Taken off the lists; the meetings they attended keep them.
            Post("DeleteUser", (r, f) => Done(db.Exec("UPDATE training_users SET active = 0 WHERE id = @p0 AND account_id = @p1 AND active = 1",
                                                      Store.Id(f("trainingUserId")), Account(f)) == 1));

            // The account's groups; Selected "1" for those of the meeting (trainingEventId 0: none).
            // The auto-join group ("All Users") first.
            Post("GetUserGroups", (r, f) => Store.Reply(db.Query(
                "SELECT g.id AS GroupId, g.name AS Name, CASE WHEN eg.group_id IS NULL THEN '0' ELSE '1' END AS Selected FROM training_groups g " +
                "LEFT JOIN training_event_groups eg ON eg.group_id = g.id AND eg.event_id = @p1 WHERE g.account_id = @p0 ORDER BY g.auto_join DESC, g.id",
                Account(f), Store.Id(f("trainingEventId")))));

            // ---- sources, categories, talks ----

            // The sources every account has and the account's own.
            Post("GetIndustries", (r, f) => Store.Reply(db.Query(
                "SELECT id AS IndustryId, name AS Name FROM training_industries WHERE account_id IN (0, @p0) ORDER BY ord, name", Account(f))));

            Post("GetCategories", (r, f) => Store.Reply(db.Query(
                "SELECT c.id AS c, c.name AS n FROM training_categories c JOIN training_industries i ON i.id = c.industry_id " +
                "WHERE c.industry_id = @p1 AND i.account_id IN (0, @p0) ORDER BY c.name", Account(f), Store.Id(f("industryId")))));

            // The talks of the category (categoryId 0: of the source; both 0: of every source) whose
            // title or text holds every search term; the Spanish file when there is one.
            Post("GetToolBoxTalks", (r, f) =>
            {
                var talks = db.Query("SELECT t.* FROM toolbox_talks t JOIN training_categories c ON c.id = t.category_id JOIN training_industries i ON i.id = c.industry_id " +
                                     "WHERE i.account_id IN (0, @p0) AND (@p1 = 0 OR i.id = @p1) AND (@p2 = 0 OR c.id = @p2) ORDER BY t.title",
                                     Account(f), Store.Id(f("industryId")), Store.Id(f("categoryId")));
                var terms = f("searchTerms").Split(' ', StringSplitOptions.RemoveEmptyEntries);
                string Docs(string name) => "https://" + r.Host + "/TrainingDocs/" + name;
                return Store.Reply(talks.Where(t => terms.All(term => (Store.Text(t["title"]) + " " + t["body"] + " " + t["title_es"]).Contains(term, StringComparison.OrdinalIgnoreCase)))
                    .Select(t => new Dictionary<string, object>
                    {
                        ["ToolBoxTalkId"] = t["id"],
                        ["Title"] = Store.Text(t["title"]),
                        ["FileName"] = Docs("talk-" + t["id"] + ".pdf"),
                        ["FileNameSpanish"] = Store.Text(t["title_es"]) != "" ? Docs("talk-" + t["id"] + "-es.pdf") : "",
                        ["SecondLanguage"] = Store.Text(t["title_es"]) != "" ? "ES" : ""
                    }).ToList());
            });

            // ---- meetings ----

            // The account's meetings, newest first; onlyScheduledAndInProgress "1": status O and S only.
            Post("GetTrainingEvents", (r, f) => Store.Reply(Events(db, r,
                "e.account_id = @p0 AND e.status <> 'D' AND (@p1 <> '1' OR e.status IN ('O', 'S'))", Account(f), f("onlyScheduledAndInProgress"))));

            // Training tracking: the meetings whose title, description, location, project or talk
            // holds every search term, attended by the employee (employeeId, 0: any) and held for
            // the group (groupId, 0: any); with the attendees' names and the report of completed ones.
            Post("SearchTrainingEvents", (r, f) =>
            {
                var events = Events(db, r, "e.account_id = @p0 AND e.status <> 'D' " +
                    "AND (@p1 = 0 OR EXISTS (SELECT 1 FROM training_attendance a WHERE a.event_id = e.id AND a.training_user_id = @p1 AND a.selected = 1)) " +
                    "AND (@p2 = 0 OR EXISTS (SELECT 1 FROM training_event_groups g WHERE g.event_id = e.id AND g.group_id = @p2))",
                    Account(f), Store.Id(f("employeeId")), Store.Id(f("groupId")));
                var terms = f("searchTerms").Split(' ', StringSplitOptions.RemoveEmptyEntries);
                return Store.Reply(events.Where(e => terms.All(t => new[] { "Title", "Description", "Location", "Project", "TalkTitle" }
                    .Any(k => Store.Text(e[k]).Contains(t, StringComparison.OrdinalIgnoreCase)))).ToList());
            });

            // A meeting of the talk for the groups (ids, comma-separated), by the user (userId: the
            // employee signed in); meetingDate MM-dd-yyyy.
            Post("CreateMeeting", (r, f) =>
            {
                var talk = db.Row("SELECT t.* FROM toolbox_talks t JOIN training_categories c ON c.id = t.category_id JOIN training_industries i ON i.id = c.industry_id " +
                                  "WHERE t.id = @p0 AND i.account_id IN (0, @p1)", Store.Id(f("toolBoxTalkId")), Account(f));
                var date = Day(f("meetingDate"));
                if (talk == null || date == null || f("title").Trim() == "") return Done(false);
                var now = DateTime.UtcNow.ToString("o");
                var id = db.Insert("INSERT INTO training_events (account_id, created_by, talk_id, title, description, meeting_date, location, project, division, community, notes, status, created, changed) " +
                                   "VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,'O',@p11,@p11)",
                                   Account(f), Store.Id(f("userId")), talk["id"], f("title").Trim(), f("description"), date, f("location"), f("project"),
                                   f("division"), f("community"), f("notes"), now);
                SetGroups(db, id, Account(f), f("employeeGroups"));
                return Done(true);
            });

            // trainingEvent: the TrainingEvent; its title, description, date, location, project,
            // division, community and notes are kept. employeeGroups replaces the meeting's groups
            // when it names any.
            Post("SaveEvent", (r, f) =>
            {
                var e = Store.Fields(f("trainingEvent"));
                var date = Day(e("MeetingDate"));
                if (date == null) return Done(false);
                if (db.Exec("UPDATE training_events SET title = @p2, description = @p3, meeting_date = @p4, location = @p5, project = @p6, division = @p7, " +
                            "community = @p8, notes = @p9, changed = @p10 WHERE id = @p0 AND account_id = @p1 AND status <> 'D'",
                            Store.Id(e("te")), Account(f), e("Title"), e("Description"), date, e("Location"), e("Project"), e("Division"),
                            e("Community"), e("Notes"), DateTime.UtcNow.ToString("o")) == 0)
                    return Done(false);
                SetGroups(db, Store.Id(e("te")), Account(f), f("employeeGroups"));
                return Done(true);
            });

            Post("DeleteEvent", (r, f) => Done(Event(f) is { } e && db.Exec("UPDATE training_events SET status = 'D', changed = @p1 WHERE id = @p0", e["id"], DateTime.UtcNow.ToString("o")) == 1));

            // Everyone in the meeting's groups (the list kept up to date until the meeting is
            // completed), s 1 for those present.
            Post("GetAttendance", (r, f) => Event(f) is { } e ? Store.Reply(Attendance(db, r, e, false)) : Store.Reply(new object[0]));

            // attendance: the EventUser list (tu, s); each employee's presence is stored.
            IResult SaveAttendance(Func<string, string> f)
            {
                var e = Event(f);
                if (e == null) return Done(false);
                using var list = JsonDocument.Parse(f("attendance") == "" ? "[]" : f("attendance"));
                foreach (var row in list.RootElement.EnumerateArray())
                {
                    var x = Store.Fields(row.GetRawText());
                    db.Exec("INSERT INTO training_attendance (event_id, training_user_id, selected) SELECT @p0, id, @p2 FROM training_users WHERE id = @p1 AND account_id = @p3 " +
                            "ON CONFLICT (event_id, training_user_id) DO UPDATE SET selected = excluded.selected",
                            e["id"], Store.Id(x("tu")), Store.Id(x("s")) == 1 ? 1 : 0, e["account_id"]);
                }
                Started(db, e);
                return Done(true);
            }
            Post("SaveAttendance", (r, f) => SaveAttendance(f));
            Post("UpdateAttendance", (r, f) => SaveAttendance(f));

            // Those present, with the address of their signature ("" when none yet).
            Post("GetSignatures", (r, f) => Event(f) is { } e ? Store.Reply(Attendance(db, r, e, true)) : Store.Reply(new object[0]));

            // signature: the PNG (base64) of the employee, who is marked present.
            Post("SaveSignature", (r, f) =>
            {
                var e = Event(f);
                var employee = Store.Id(f("trainingUserId"));
                var png = Bytes(f("signature"));
                if (e == null || png == null || db.Scalar("SELECT id FROM training_users WHERE id = @p0 AND account_id = @p1", employee, e["account_id"]) == null) return Done(false);
                var name = Keep(db, png, "tsig", ".png");
                var old = Store.Text(db.Scalar("SELECT signature FROM training_attendance WHERE event_id = @p0 AND training_user_id = @p1", e["id"], employee));
                db.Exec("INSERT INTO training_attendance (event_id, training_user_id, selected, signature, signed) VALUES (@p0,@p1,1,@p2,@p3) " +
                        "ON CONFLICT (event_id, training_user_id) DO UPDATE SET selected = 1, signature = excluded.signature, signed = excluded.signed",
                        e["id"], employee, name, DateTime.UtcNow.ToString("o"));
                Forget(db, old);
                Started(db, e);
                return Done(true);
            });

            Post("DeleteSignature", (r, f) =>
            {
                var e = Event(f);
                var old = e == null ? "" : Store.Text(db.Scalar("SELECT signature FROM training_attendance WHERE event_id = @p0 AND training_user_id = @p1", e["id"], Store.Id(f("trainingUserId"))));
                if (old == "") return Done(false);
                db.Exec("UPDATE training_attendance SET signature = '', signed = NULL WHERE event_id = @p0 AND training_user_id = @p1", e["id"], Store.Id(f("trainingUserId")));
                Forget(db, old);
                return Done(true);
            });

            // photo: the meeting's photo (JPEG, base64), replacing the one it had.
            Post("SavePhoto", (r, f) =>
            {
                var e = Event(f);
                var jpg = Bytes(f("photo"));
                if (e == null || jpg == null) return Done(false);
                db.Exec("UPDATE training_events SET photo = @p1, changed = @p2 WHERE id = @p0", e["id"], Keep(db, jpg, "tphoto", ".jpg"), DateTime.UtcNow.ToString("o"));
                Forget(db, Store.Text(e["photo"]));
                Started(db, e);
                return Done(true);
            });

            Post("DeletePhoto", (r, f) =>
            {
                var e = Event(f);
                if (e == null || Store.Text(e["photo"]) == "") return Done(false);
                db.Exec("UPDATE training_events SET photo = '' WHERE id = @p0", e["id"]);
                Forget(db, Store.Text(e["photo"]));
                return Done(true);
            });

            // ---- mails ----

            // The talk's PDFs mailed to email; "Invalid UUID" when the signed-in user (userId) has
            // not signed in on this device (uuid).
            Post("EmailTrainingMaterial", (r, f) =>
            {
                var user = db.Row("SELECT u.* FROM training_users t JOIN users u ON u.id = t.user_id WHERE t.id = @p0 AND t.account_id = @p1", Store.Id(f("userId")), Account(f));
                if (user == null || !Logins.IsKnownDevice(db, user, f("uuid"))) return Store.Reply("Invalid UUID");
                var e = Event(f);
                if (e == null || !Store.Text(f("email")).Contains('@')) return Store.Reply("Invalid");
                var meeting = Events(db, r, "e.id = @p0", e["id"]).First();
                db.Mail("training material", f("email").Trim(), "Training material: " + meeting["Title"], "The material of the meeting " + meeting["Title"] + " of " + meeting["MeetingDate"] + ".",
                        "text", string.Join(",", new[] { meeting["FileName"], meeting["SpanishFileName"] }.Select(Store.Text).Where(u => u != "")));
                return Store.Reply("Success");
            });

            // Checked before the report goes out: "Invalid Location" / "Invalid Project" when the
            // account requires it and it is blank, "Invalid Date" for a meeting still to come, else "Valid".
            Post("ValidateEvent", (r, f) =>
            {
                var e = Event(f);
                if (e == null) return Store.Reply("Invalid");
                var settings = db.Settings("training_settings", Account(f));
                if (settings["require_location"] == "Y" && Store.Text(e["location"]).Trim() == "") return Store.Reply("Invalid Location");
                if (settings["require_project"] == "Y" && Store.Text(e["project"]).Trim() == "") return Store.Reply("Invalid Project");
                if (string.CompareOrdinal(Store.Text(e["meeting_date"]), DateTime.Now.ToString("yyyy-MM-dd")) > 0) return Store.Reply("Invalid Date");
                return Store.Reply("Valid");
            });

            // The meeting's report mailed to toEmail and ccEmails (comma-separated); the meeting is completed.
            Post("EmailReport", (r, f) =>
            {
                var e = Event(f);
                if (e == null || !f("toEmail").Contains('@')) return Done(false);
                var to = string.Join(",", new[] { f("toEmail") }.Concat(f("ccEmails").Split(',')).Select(a => a.Trim()).Where(a => a != ""));
                var now = DateTime.UtcNow.ToString("o");
                db.Exec("UPDATE training_events SET status = 'C', reported = @p1, changed = @p1 WHERE id = @p0", e["id"], now);
                db.Mail("training report", to, "Training report: " + e["title"], "The report of the meeting " + e["title"] + ".", "pdf", ReportUrl(r, (long)e["id"]));
                return Done(true);
            });

            // ---- files ----

            // talk-<id>.pdf, talk-<id>-es.pdf (the talk in English or Spanish), doc-<id>.pdf (a safety document).
            app.MapGet("/TrainingDocs/{name}", (string name) =>
            {
                var parts = Path.GetFileNameWithoutExtension(name).Split('-');
                if (parts.Length >= 2 && parts[0] == "talk")
                {
                    var talk = db.Row("SELECT * FROM toolbox_talks WHERE id = @p0", Store.Id(parts[1]));
                    bool spanish = parts.Length == 3 && parts[2] == "es";
                    if (talk == null || spanish && Store.Text(talk["title_es"]) == "") return Results.NotFound();
                    return Results.File(spanish ? Pdf(Store.Text(talk["title_es"]), Store.Text(talk["body_es"]).Split('\n'))
                                                : Pdf(Store.Text(talk["title"]), Store.Text(talk["body"]).Split('\n')), "application/pdf");
                }
                var doc = parts.Length == 2 && parts[0] == "doc" ? db.Row("SELECT * FROM safety_docs WHERE id = @p0", Store.Id(parts[1])) : null;
                return doc == null ? Results.NotFound() : Results.File(Pdf(Store.Text(doc["name"]), new[] { "Safety document " + doc["id"] + "." }), "application/pdf");
            });

            // A meeting's report as the server makes it afresh from what it holds.
            app.MapGet("/TrainingReports/{name}", (HttpRequest r, string name) =>
            {
                var e = Events(db, r, "e.id = @p0 AND e.status <> 'D'", Store.Id(Path.GetFileNameWithoutExtension(name))).FirstOrDefault();
                if (e == null) return Results.NotFound();
                var lines = new List<string>
                {
                    "Toolbox talk: " + e["TalkTitle"], "Date: " + e["MeetingDate"] + " (" + e["DayOfWeekName"] + ")", "Location: " + e["Location"],
                    "Project: " + e["Project"], "Division: " + e["Division"], "Community: " + e["Community"], "Trainer: " + e["TrainerName"],
                    "Notes: " + e["Notes"], "Photo: " + (Store.Text(e["pf"]) != "" ? "yes" : "no"), "", "Attendees:"
                };
                var row = db.Row("SELECT * FROM training_events WHERE id = @p0", e["te"]);
                lines.AddRange(Attendance(db, r, row, true).Select(a => "  " + a["LastName"] + ", " + a["FirstName"] + (Store.Text(a["SignatureFile"]) != "" ? "  (signed)" : "  (not signed)")));
                return Results.File(Pdf("Training report: " + e["Title"], lines), "application/pdf");
            });
        }

        static Dictionary<string, object> Status(string text) => new Dictionary<string, object> { ["UserId"] = text };

        /// <summary>The signed-in user as the client's TrainingUser reads it, with a new session token.</summary>
        static Dictionary<string, object> SignedIn(Store db, Dictionary<string, object> user, string uuid)
        {
            var employee = Employee(db, user);
            return new Dictionary<string, object>
            {
                ["UserId"] = Store.Text(user["id"]),
                ["TrainingUserId"] = Store.Text(employee["id"]),
                ["AccountId"] = Store.Text(user["account_id"]),
                ["UUID"] = uuid,
                ["TabletUUID"] = uuid,
                ["SessionToken"] = db.NewSession((long)user["id"]),
                ["Username"] = Store.Text(user["username"]),
                ["Password"] = "",
                ["Email"] = Store.Text(user["email"]),
                ["FirstName"] = Store.Text(user["first_name"]),
                ["LastName"] = Store.Text(user["last_name"]),
                ["CanStartNewTrainings"] = Store.Text(employee["can_start"]),
                ["UserGroups"] = Store.Text(db.Scalar("SELECT group_concat(group_id) FROM training_user_groups WHERE training_user_id = @p0", employee["id"]))
            };
        }

        /// <summary>The user's employee row; a user signing in for the first time becomes one (in the auto-join groups).</summary>
        static Dictionary<string, object> Employee(Store db, Dictionary<string, object> user)
        {
            var row = db.Row("SELECT * FROM training_users WHERE user_id = @p0", user["id"]);
            if (row != null) return row;
            var id = db.Insert("INSERT INTO training_users (account_id, user_id, first_name, last_name, email) VALUES (@p0,@p1,@p2,@p3,@p4)",
                               user["account_id"], user["id"], user["first_name"], user["last_name"], user["email"]);
            db.Exec("INSERT INTO training_user_groups (training_user_id, group_id) SELECT @p0, id FROM training_groups WHERE account_id = @p1 AND auto_join = 1", id, user["account_id"]);
            return db.Row("SELECT * FROM training_users WHERE id = @p0", id);
        }

        static List<Dictionary<string, object>> Employees(Store db, long accountId, string search, long max) => db.Query(
            "SELECT COALESCE(CAST(NULLIF(t.user_id, 0) AS TEXT), '') AS UserId, CAST(t.id AS TEXT) AS TrainingUserId, CAST(t.account_id AS TEXT) AS AccountId, " +
            "COALESCE(u.username, '') AS Username, t.email AS Email, t.first_name AS FirstName, t.last_name AS LastName, t.can_start AS CanStartNewTrainings, " +
            "COALESCE((SELECT group_concat(group_id) FROM training_user_groups g WHERE g.training_user_id = t.id), '') AS UserGroups " +
            "FROM training_users t LEFT JOIN users u ON u.id = t.user_id WHERE t.account_id = @p0 AND t.active = 1 " +
            "AND (instr(lower(t.first_name || ' ' || t.last_name), lower(@p1)) > 0 OR instr(lower(t.last_name || ', ' || t.first_name), lower(@p1)) > 0 OR instr(lower(t.email), lower(@p1)) > 0) " +
            "ORDER BY t.last_name, t.first_name LIMIT @p2", accountId, (search ?? "").Trim(), max);

        /// <summary>The meetings matching where (over training_events e), as the client's TrainingEvent reads them.</summary>
        static List<Dictionary<string, object>> Events(Store db, HttpRequest request, string where, params object[] args)
            => db.Query("SELECT e.*, t.title AS talk_title, t.title_es, COALESCE(u.first_name || ' ' || u.last_name, '') AS trainer, " +
                        "(SELECT group_concat(x.first_name || ' ' || x.last_name, ', ') FROM (SELECT tu.first_name, tu.last_name FROM training_attendance a " +
                        "  JOIN training_users tu ON tu.id = a.training_user_id WHERE a.event_id = e.id AND a.selected = 1 ORDER BY tu.last_name, tu.first_name) x) AS employees " +
                        "FROM training_events e LEFT JOIN toolbox_talks t ON t.id = e.talk_id LEFT JOIN training_users u ON u.id = e.created_by " +
                        "WHERE " + where + " ORDER BY e.meeting_date DESC, e.id DESC", args).Select(e =>
            {
                var date = DateTime.ParseExact(Store.Text(e["meeting_date"]), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                bool spanish = Store.Text(e["title_es"]) != "";
                string Docs(string name) => "https://" + request.Host + "/TrainingDocs/" + name;
                return new Dictionary<string, object>
                {
                    ["te"] = e["id"],
                    ["Title"] = Store.Text(e["title"]),
                    ["Description"] = Store.Text(e["description"]),
                    ["MeetingDate"] = date.ToString("MM-dd-yyyy", CultureInfo.InvariantCulture),
                    ["Location"] = Store.Text(e["location"]),
                    ["Project"] = Store.Text(e["project"]),
                    ["Division"] = Store.Text(e["division"]),
                    ["Community"] = Store.Text(e["community"]),
                    ["Notes"] = Store.Text(e["notes"]),
                    ["Status"] = Store.Text(e["status"]),
                    ["FileName"] = e["talk_title"] == null ? "" : Docs("talk-" + e["talk_id"] + ".pdf"),
                    ["SpanishFileName"] = spanish ? Docs("talk-" + e["talk_id"] + "-es.pdf") : "",
                    ["SecondLanguage"] = spanish ? "ES" : "",
                    ["pf"] = Store.Text(e["photo"]) == "" ? "" : Store.UploadsUrl(request, Store.Text(e["photo"])),
                    ["Modified"] = 0,
                    ["SSPlanName"] = Store.Text(e["ss_plan"]),
                    ["IsSafetyPlan"] = Store.Text(e["ss_plan"]) != "",
                    ["Employees"] = Store.Text(e["employees"]),
                    ["ReportFileOrAttachment"] = Store.Text(e["status"]) == "C" ? ReportUrl(request, (long)e["id"]) : "",
                    ["TrainingCourseType"] = Store.Text(e["course_type"]),
                    ["TrainerName"] = Store.Text(e["trainer"]),
                    ["DayOfWeekName"] = date.DayOfWeek.ToString(),
                    ["TalkTitle"] = Store.Text(e["talk_title"])
                };
            }).ToList();

        static string ReportUrl(HttpRequest request, long eventId) => "https://" + request.Host + "/TrainingReports/" + eventId + ".pdf";

        /// <summary>
        /// The meeting's list as the client's EventUser reads it (all, or those present only).
        /// Until the meeting is completed the list follows its groups: their employees are added,
        /// and those no longer in them are dropped unless present or signed.
        /// </summary>
        static List<Dictionary<string, object>> Attendance(Store db, HttpRequest request, Dictionary<string, object> e, bool presentOnly)
        {
            if (Store.Text(e["status"]) != "C")
            {
                const string Members = "SELECT ug.training_user_id FROM training_user_groups ug JOIN training_event_groups eg ON eg.group_id = ug.group_id " +
                                       "JOIN training_users tu ON tu.id = ug.training_user_id WHERE eg.event_id = @p0 AND tu.active = 1";
                db.Exec("INSERT OR IGNORE INTO training_attendance (event_id, training_user_id) SELECT DISTINCT @p0, training_user_id FROM (" + Members + ")", e["id"]);
                db.Exec("DELETE FROM training_attendance WHERE event_id = @p0 AND selected = 0 AND signature = '' AND training_user_id NOT IN (" + Members + ")", e["id"]);
            }
            return db.Query("SELECT a.id AS Id, a.event_id AS te, a.training_user_id AS tu, a.selected AS s, a.signature, tu.first_name AS FirstName, tu.last_name AS LastName " +
                            "FROM training_attendance a JOIN training_users tu ON tu.id = a.training_user_id WHERE a.event_id = @p0 AND (a.selected = 1 OR @p1 = 0 AND tu.active = 1) " +
                            "ORDER BY tu.last_name, tu.first_name", e["id"], presentOnly ? 1 : 0).Select(a =>
            {
                a["SignatureFile"] = Store.Text(a["signature"]) == "" ? "" : Store.UploadsUrl(request, Store.Text(a["signature"]));
                a.Remove("signature");
                return a;
            }).ToList();
        }

        /// <summary>A scheduled meeting is in progress once someone is marked present, signs or a photo is taken.</summary>
        static void Started(Store db, Dictionary<string, object> e)
            => db.Exec("UPDATE training_events SET status = 'S', changed = @p1 WHERE id = @p0 AND status = 'O'", e["id"], DateTime.UtcNow.ToString("o"));

        /// <summary>Replaces the meeting's groups with those of the account named in ids (comma-separated), when it names any.</summary>
        static void SetGroups(Store db, long eventId, long accountId, string ids)
        {
            var groups = Ids(ids).Where(g => db.Scalar("SELECT id FROM training_groups WHERE id = @p0 AND account_id = @p1", g, accountId) != null).ToList();
            if (groups.Count == 0) return;
            db.Exec("DELETE FROM training_event_groups WHERE event_id = @p0", eventId);
            foreach (var group in groups)
                db.Exec("INSERT OR IGNORE INTO training_event_groups (event_id, group_id) VALUES (@p0,@p1)", eventId, group);
        }

        static IEnumerable<long> Ids(string csv) => (csv ?? "").Split(',').Select(x => Store.Id(x.Trim())).Where(x => x > 0).Distinct();

        /// <summary>A date as the client sends it (MM-dd-yyyy) as the store keeps it (yyyy-MM-dd); null when it does not read.</summary>
        static string Day(string text)
            => DateTime.TryParseExact((text ?? "").Trim(), new[] { "MM-dd-yyyy", "M-d-yyyy", "MM/dd/yyyy", "M/d/yyyy", "yyyy-MM-dd" },
                                      CultureInfo.InvariantCulture, DateTimeStyles.None, out var day) ? day.ToString("yyyy-MM-dd") : null;

        static byte[] Bytes(string base64)
        {
            try { var bytes = Convert.FromBase64String(base64 ?? ""); return bytes.Length > 0 ? bytes : null; }
            catch (FormatException) { return null; }
        }

        static string Keep(Store db, byte[] bytes, string prefix, string extension)
        {
            var name = prefix + "_" + Guid.NewGuid().ToString("N") + extension;
            File.WriteAllBytes(Path.Combine(db.FilesDir, name), bytes);
            return name;
        }

        static void Forget(Store db, string name)
        {
            if (name != "") File.Delete(Path.Combine(db.FilesDir, Path.GetFileName(name)));
        }

        /// <summary>
        /// A one-page PDF (Helvetica, WinAnsi) of a title and lines of text, long lines wrapped;
        /// what does not fit on the page is left off.
        /// </summary>
        public static byte[] Pdf(string title, IEnumerable<string> lines)
        {
            string Escape(string text) => text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)").Replace("\r", "");
            var wrapped = new List<string>();
            foreach (var line in lines)
            {
                var rest = line ?? "";
                while (rest.Length > 90)
                {
                    var cut = rest.LastIndexOf(' ', 90);
                    if (cut <= 0) cut = 90;
                    wrapped.Add(rest.Substring(0, cut));
                    rest = rest.Substring(cut).TrimStart();
                }
                wrapped.Add(rest);
            }
            var content = new StringBuilder("BT /F1 16 Tf 50 790 Td (" + Escape(title) + ") Tj /F1 11 Tf 0 -28 Td 14 TL");
            foreach (var line in wrapped.Take(50))
                content.Append(" (" + Escape(line) + ") Tj T*");
            content.Append(" ET");
            var latin1 = Encoding.Latin1;
            var stream = latin1.GetBytes(content.ToString());
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + stream.Length + " >>\nstream\n" + latin1.GetString(stream) + "\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(latin1.GetByteCount(pdf.ToString()));
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            var xref = latin1.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return latin1.GetBytes(pdf.ToString());
        }
    }
}
