// Stand-in for the app's back end: the endpoints of the JSA module (006, SafetyJSA) on JSA.asmx (the
// client's base is https://login.jsaportal.example/; its safety documents come from
// SafetyDocs.asmx/GetActiveSafetyDocs, product 4, in Forms.cs; its photos from /Uploads/). The JSA
// bank (groups and bank JSAs), the hazard, control, PPE, training and chemical lists, the user
// groups, the employees and the menu are seeded; JSAs, their sections, tasks, task hazards and
// controls, PPE, trainings, chemicals and photos, attendees and their signatures, the JSA's own
// photo and the employees managed from the phone are stored as they are sent; reports (preview,
// e-mail, approval requests) are rendered under /JSAReports/ and mails recorded. Replies use the
// client's model names (Topic, TopicTask, TaskHazard, JSAUser ...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static class JSA
    {
        /// <summary>
        /// jsa_settings: one row an account (missing: the defaults): whether its users may add
        /// hazards and controls to the lists, the document title, and approvals (require_approvals
        /// Y/N; approval_level F: none, R: on request). Lists (jsa_hazards, jsa_controls, jsa_ppe,
        /// jsa_trainings, jsa_chemicals) with account_id 0 serve every account. jsa_topics: the
        /// JSAs; is_bank 1 (account_id 0) for the JSA bank's, filed under a jsa_bank_groups row;
        /// approved Y/N and status A (active) / P (pending approval); deleted 1 when deleted.
        /// jsa_tasks are numbered from 1 within their JSA; jsa_task_hazards link a list hazard to
        /// a task (risk 1 low, 2 medium, 3 high), jsa_task_hazard_controls a list control to a
        /// task hazard. jsa_users: the account's employees (user_id: their sign-in, 0: none).
        /// </summary>
        public const string Schema = @"
CREATE TABLE IF NOT EXISTS jsa_settings (account_id INTEGER PRIMARY KEY, add_hazards INTEGER DEFAULT 1, add_controls INTEGER DEFAULT 1,
  doc_title TEXT DEFAULT 'Job Safety Analysis', require_approvals TEXT DEFAULT 'N', approval_level TEXT DEFAULT 'F');
CREATE TABLE IF NOT EXISTS jsa_hazards (id INTEGER PRIMARY KEY, account_id INTEGER DEFAULT 0, name TEXT);
CREATE TABLE IF NOT EXISTS jsa_controls (id INTEGER PRIMARY KEY, account_id INTEGER DEFAULT 0, name TEXT);
CREATE TABLE IF NOT EXISTS jsa_ppe (id INTEGER PRIMARY KEY, account_id INTEGER DEFAULT 0, description TEXT);
CREATE TABLE IF NOT EXISTS jsa_trainings (id INTEGER PRIMARY KEY, account_id INTEGER DEFAULT 0, description TEXT);
CREATE TABLE IF NOT EXISTS jsa_chemicals (id INTEGER PRIMARY KEY, account_id INTEGER DEFAULT 0, name TEXT, hazard TEXT DEFAULT '');
CREATE TABLE IF NOT EXISTS jsa_bank_groups (id INTEGER PRIMARY KEY, name TEXT);
CREATE TABLE IF NOT EXISTS jsa_topics (id INTEGER PRIMARY KEY, account_id INTEGER, created_by INTEGER DEFAULT 0, name TEXT, number TEXT DEFAULT '',
  division TEXT DEFAULT '', project TEXT DEFAULT '', location TEXT DEFAULT '', author TEXT DEFAULT '', change_date TEXT, company TEXT DEFAULT '',
  approved TEXT DEFAULT 'N', status TEXT DEFAULT 'A', picture_file TEXT DEFAULT '', is_bank INTEGER DEFAULT 0, bank_group_id INTEGER DEFAULT 0,
  deleted INTEGER DEFAULT 0);
CREATE TABLE IF NOT EXISTS jsa_topic_sections (topic_id INTEGER, section_id INTEGER, force_page_break TEXT DEFAULT 'N', PRIMARY KEY (topic_id, section_id));
CREATE TABLE IF NOT EXISTS jsa_tasks (id INTEGER PRIMARY KEY, topic_id INTEGER, number INTEGER, name TEXT);
CREATE TABLE IF NOT EXISTS jsa_task_hazards (id INTEGER PRIMARY KEY, task_id INTEGER, hazard_id INTEGER, risk_level INTEGER DEFAULT 0, notes TEXT DEFAULT '');
CREATE TABLE IF NOT EXISTS jsa_task_hazard_controls (id INTEGER PRIMARY KEY, task_hazard_id INTEGER, control_id INTEGER, notes TEXT DEFAULT '');
CREATE TABLE IF NOT EXISTS jsa_topic_ppe (id INTEGER PRIMARY KEY, topic_id INTEGER, ppe_id INTEGER, notes TEXT DEFAULT '');
CREATE TABLE IF NOT EXISTS jsa_topic_trainings (id INTEGER PRIMARY KEY, topic_id INTEGER, training_id INTEGER, notes TEXT DEFAULT '');
CREATE TABLE IF NOT EXISTS jsa_topic_chemicals (id INTEGER PRIMARY KEY, topic_id INTEGER, chemical_id INTEGER);
CREATE TABLE IF NOT EXISTS jsa_photos (id INTEGER PRIMARY KEY, topic_id INTEGER, task_id INTEGER DEFAULT 0, description TEXT DEFAULT '', file TEXT);
CREATE TABLE IF NOT EXISTS jsa_users (id INTEGER PRIMARY KEY, account_id INTEGER, user_id INTEGER DEFAULT 0, first_name TEXT, last_name TEXT,
  email TEXT DEFAULT '', active INTEGER DEFAULT 1);
CREATE TABLE IF NOT EXISTS jsa_user_groups (id INTEGER PRIMARY KEY, account_id INTEGER, name TEXT);
CREATE TABLE IF NOT EXISTS jsa_user_group_members (jsa_user_id INTEGER, group_id INTEGER, PRIMARY KEY (jsa_user_id, group_id));
CREATE TABLE IF NOT EXISTS jsa_topic_users (topic_id INTEGER, jsa_user_id INTEGER, signature_file TEXT DEFAULT '', PRIMARY KEY (topic_id, jsa_user_id));
";

        const string Service = "/JSA.asmx/";

        const string TopicColumns = "id AS TopicId, name AS Name, number AS Number, division AS Division, project AS Project, location AS Location, " +
                                    "author AS Author, change_date AS ChangeDate, company AS Company, approved AS Approved, status AS Status, picture_file AS PictureFile";

        public static void Map(WebApplication app, Store db)
        {
            void Post(string op, Func<HttpRequest, Func<string, string>, IResult> handle)
                => app.MapPost(Service + op, async (HttpRequest request) => handle(request, await Store.Form(request)));
            long Account(Func<string, string> f) => Store.Id(f("accountId"));
            // The account's JSA (not deleted, not a bank one) named by topicId, or null.
            Dictionary<string, object> Topic(Func<string, string> f) => db.Row(
                "SELECT * FROM jsa_topics WHERE id = @p0 AND account_id = @p1 AND deleted = 0 AND is_bank = 0", Store.Id(f("topicId")), Account(f));
            // The task of the account's JSA, or null.
            Dictionary<string, object> Task(Func<string, string> f, long taskId) => Topic(f) == null ? null
                : db.Row("SELECT * FROM jsa_tasks WHERE id = @p0 AND topic_id = @p1", taskId, Store.Id(f("topicId")));
            string Today() => DateTime.Now.ToString("MM-dd-yyyy");

            // ---- sign-in ----

            // The outcome goes in UserId: "Invalid" (no such user or a wrong password), the
            // account's state ("Account On Hold", "Expired", "Expired Account"), "New Device" (no
            // UUID yet: one is issued) or "Invalid UUID" (one this user has not signed in on), with
            // the UUID to send back with the access code; then "Invalid Access Code", or the user.
            Post("UserLogin", (r, f) =>
            {
                var user = Logins.FindUser(db, f("username"));
                if (user == null || Store.Text(user["password"]) == "" || Store.Text(user["password"]) != f("password"))
                    return Store.Reply(new[] { Status("Invalid") });
                var state = Logins.AccountState(db, user, "jsa");
                if (state != null)
                    return Store.Reply(new[] { Status(state) });
                var uuid = f("uuid").Trim();
                bool blank = uuid == "" || uuid == "xxxxxx";
                if (blank || !Logins.IsKnownDevice(db, user, uuid))
                {
                    if (blank || f("accessCode").Trim() == "")
                    {
                        var reply = Status(blank ? "New Device" : "Invalid UUID");
                        reply["UUID"] = reply["TabletUUID"] = blank ? Guid.NewGuid().ToString() : uuid;
                        db.Mail("access code", Store.Text(user["email"]), "Your access code", "Access code: " + user["access_code"]);
                        return Store.Reply(new[] { reply });
                    }
                    if (f("accessCode").Trim() != Store.Text(user["access_code"]))
                        return Store.Reply(new[] { Status("Invalid Access Code") });
                    db.Exec("INSERT INTO devices (user_id, uuid, tablet, added) VALUES (@p0,@p1,@p2,@p3)", user["id"], uuid, "0", DateTime.UtcNow.ToString("o"));
                }
                return Store.Reply(new[] { SignedIn(db, user, uuid) });
            });

            // true when the employee's sign-in has been used on this device.
            Post("VerifyUUID", (r, f) =>
            {
                var userId = db.Scalar("SELECT user_id FROM jsa_users WHERE id = @p0 AND account_id = @p1", Store.Id(f("userId")), Account(f));
                return Store.Reply(userId != null && Logins.IsKnownDevice(db, new Dictionary<string, object> { ["id"] = userId }, f("uuid")));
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

            // jsaUserId: the employee of the signed-in user; the deletion is requested by mail.
            Post("DeleteAccount", (r, f) =>
            {
                var userId = db.Scalar("SELECT user_id FROM jsa_users WHERE id = @p0 AND account_id = @p1 AND user_id <> 0", Store.Id(f("jsaUserId")), Account(f));
                return Store.Reply(userId != null && Logins.RequestDeletion(db, r, (long)userId) ? "Success" : "error");
            });

            Post("GetMenu", (r, f) => Store.Reply(db.Menu("jsa")));
            Post("GetAds", (r, f) => Store.Reply(new object[0]));

            // ---- JSAs ----

            // The account's JSAs whose name, number, location or project holds the search term, newest first.
            Post("GetTopics", (r, f) => Store.Reply(db.Query(
                $"SELECT {TopicColumns} FROM jsa_topics WHERE account_id = @p0 AND deleted = 0 AND is_bank = 0 AND " +
                "(@p1 = '' OR name LIKE '%' || @p1 || '%' OR number LIKE '%' || @p1 || '%' OR location LIKE '%' || @p1 || '%' OR project LIKE '%' || @p1 || '%') ORDER BY id DESC",
                Account(f), f("search").Trim())));

            // One of the account's JSAs or a bank JSA, with its sections; null when neither.
            Post("GetTopic", (r, f) =>
            {
                var topic = db.Row($"SELECT {TopicColumns} FROM jsa_topics WHERE id = @p0 AND deleted = 0 AND (is_bank = 1 OR account_id = @p1)", Store.Id(f("topicId")), Account(f));
                if (topic != null)
                    topic["Sections"] = db.Query("SELECT topic_id AS TopicId, section_id AS SectionId, force_page_break AS ForcePageBreak FROM jsa_topic_sections WHERE topic_id = @p0 ORDER BY section_id", topic["TopicId"]);
                return Store.Reply(topic);
            });

            // topic: the Topic with its Sections; TopicId 0 makes a new JSA (from the bank JSA
            // bankTopicId when not 0: its tasks, hazards, controls, PPE, trainings and chemicals
            // are copied). The name is required. Gives the JSA's id, 0 on failure.
            Post("SaveTopic", (r, f) =>
            {
                var json = f("topic");
                var t = Store.Fields(json);
                if (t("Name").Trim() == "") return Store.Reply(0);
                var id = Store.Id(t("TopicId"));
                if (id == 0)
                {
                    var author = db.Row("SELECT first_name, last_name FROM jsa_users WHERE id = @p0 AND account_id = @p1", Store.Id(f("userId")), Account(f));
                    var bank = Store.Id(f("bankTopicId"));
                    if (bank != 0 && db.Scalar("SELECT id FROM jsa_topics WHERE id = @p0 AND is_bank = 1 AND deleted = 0", bank) == null) return Store.Reply(0);
                    id = db.Insert("INSERT INTO jsa_topics (account_id, created_by, name, number, division, project, location, author, change_date, company, approved, status) " +
                                   "VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,(SELECT name FROM accounts WHERE id = @p0),'N','A')",
                                   Account(f), Store.Id(f("userId")), t("Name").Trim(), t("Number"), t("Division"), t("Project"), t("Location"),
                                   author == null ? "" : (Store.Text(author["first_name"]) + " " + Store.Text(author["last_name"])).Trim(), Today());
                    if (bank != 0) CopyParts(db, bank, id);
                }
                else if (db.Exec("UPDATE jsa_topics SET name = @p2, number = @p3, division = @p4, project = @p5, location = @p6, change_date = @p7 " +
                                 "WHERE id = @p0 AND account_id = @p1 AND deleted = 0 AND is_bank = 0",
                                 id, Account(f), t("Name").Trim(), t("Number"), t("Division"), t("Project"), t("Location"), Today()) == 0)
                    return Store.Reply(0);
                db.Exec("DELETE FROM jsa_topic_sections WHERE topic_id = @p0", id);
                foreach (var (section, pageBreak) in Sections(json))
                    db.Exec("INSERT OR REPLACE INTO jsa_topic_sections (topic_id, section_id, force_page_break) VALUES (@p0,@p1,@p2)", id, section, pageBreak == "Y" ? "Y" : "N");
                return Store.Reply(id);
            });

            Post("DeleteTopic", (r, f) => Store.Reply(db.Exec("UPDATE jsa_topics SET deleted = 1 WHERE id = @p0 AND account_id = @p1 AND deleted = 0 AND is_bank = 0",
                                                              Store.Id(f("topicId")), Account(f)) == 1));

            // A new JSA named "<name> (Copy)" with the JSA's sections and parts (photos too), unapproved.
            Post("CloneTopic", (r, f) =>
            {
                var topic = Topic(f);
                if (topic == null) return Store.Reply(false);
                var id = db.Insert("INSERT INTO jsa_topics (account_id, created_by, name, number, division, project, location, author, change_date, company, approved, status) " +
                                   "SELECT account_id, @p1, name || ' (Copy)', number, division, project, location, author, @p2, company, 'N', 'A' FROM jsa_topics WHERE id = @p0",
                                   topic["id"], Store.Id(f("userId")), Today());
                db.Exec("INSERT INTO jsa_topic_sections (topic_id, section_id, force_page_break) SELECT @p1, section_id, force_page_break FROM jsa_topic_sections WHERE topic_id = @p0", topic["id"], id);
                var tasks = CopyParts(db, (long)topic["id"], id);
                foreach (var photo in db.Query("SELECT * FROM jsa_photos WHERE topic_id = @p0", topic["id"]))
                {
                    var source = Path.Combine(db.FilesDir, Store.Text(photo["file"]));
                    var file = "jsa_" + Guid.NewGuid().ToString("N") + ".jpg";
                    if (File.Exists(source)) File.Copy(source, Path.Combine(db.FilesDir, file));
                    tasks.TryGetValue((long)photo["task_id"], out var task);
                    db.Insert("INSERT INTO jsa_photos (topic_id, task_id, description, file) VALUES (@p0,@p1,@p2,@p3)", id, task, photo["description"], file);
                }
                return Store.Reply(true);
            });

            // "All JSAs" (0) first, then the bank's groups.
            Post("GetBankGroups", (r, f) => Store.Reply(db.Query(
                "SELECT '0' AS GroupId, 'All JSAs' AS Name UNION ALL SELECT * FROM (SELECT CAST(id AS TEXT), name FROM jsa_bank_groups ORDER BY name)")));

            // The bank JSAs of the group (0: every group) whose name holds the search term.
            Post("GetBanks", (r, f) => Store.Reply(db.Query(
                $"SELECT {TopicColumns} FROM jsa_topics WHERE is_bank = 1 AND deleted = 0 AND (@p0 = 0 OR bank_group_id = @p0) AND (@p1 = '' OR name LIKE '%' || @p1 || '%') ORDER BY name",
                Store.Id(f("groupId")), f("search").Trim())));

            // ---- tasks ----

            // One row a task, hazard and control: a task without hazards gives one row with
            // HazardId 0, a hazard without controls one with ControlId 0. Hazards and Controls
            // carry the notes after "<br>".
            Post("GetTasks", (r, f) => Store.Reply(Topic(f) == null ? new List<Dictionary<string, object>>() : db.Query(
                "SELECT t.topic_id AS TopicId, t.id AS TaskId, t.number AS Number, t.name AS Name, COALESCE(th.hazard_id, 0) AS HazardId, " +
                "CAST(COALESCE(th.id, 0) AS TEXT) AS TaskHazardId, COALESCE(h.name, '') || CASE WHEN COALESCE(th.notes, '') <> '' THEN '<br>' || th.notes ELSE '' END AS Hazards, " +
                "COALESCE(th.risk_level, 0) AS HazardRiskLevel, COALESCE(th.notes, '') AS HazardNotes, COALESCE(c.control_id, 0) AS ControlId, " +
                "COALESCE(cl.name, '') || CASE WHEN COALESCE(c.notes, '') <> '' THEN '<br>' || c.notes ELSE '' END AS Controls, COALESCE(c.notes, '') AS ControlNotes " +
                "FROM jsa_tasks t LEFT JOIN jsa_task_hazards th ON th.task_id = t.id LEFT JOIN jsa_hazards h ON h.id = th.hazard_id " +
                "LEFT JOIN jsa_task_hazard_controls c ON c.task_hazard_id = th.id LEFT JOIN jsa_controls cl ON cl.id = c.control_id " +
                "WHERE t.topic_id = @p0 ORDER BY t.number, th.id, c.id", Store.Id(f("topicId")))));

            // task: TaskId 0 adds it as the last task; else renames it. Gives the task's id, 0 on failure.
            Post("SaveTask", (r, f) =>
            {
                var task = Store.Fields(f("task"));
                if (Topic(f) == null || task("Name").Trim() == "") return Store.Reply(0);
                var id = Store.Id(task("TaskId"));
                if (id == 0)
                    return Store.Reply(db.Insert("INSERT INTO jsa_tasks (topic_id, number, name) VALUES (@p0, (SELECT COALESCE(MAX(number), 0) + 1 FROM jsa_tasks WHERE topic_id = @p0), @p1)",
                                                 Store.Id(f("topicId")), task("Name").Trim()));
                return Store.Reply(db.Exec("UPDATE jsa_tasks SET name = @p2 WHERE id = @p0 AND topic_id = @p1", id, Store.Id(f("topicId")), task("Name").Trim()) == 1 ? id : 0);
            });

            // The task goes with its hazards and controls; later tasks move up one; its photos stay, unlinked.
            Post("DeleteTask", (r, f) =>
            {
                var task = Task(f, Store.Id(Store.Fields(f("task"))("TaskId")));
                if (task == null) return Store.Reply(false);
                db.Exec("DELETE FROM jsa_task_hazard_controls WHERE task_hazard_id IN (SELECT id FROM jsa_task_hazards WHERE task_id = @p0)", task["id"]);
                db.Exec("DELETE FROM jsa_task_hazards WHERE task_id = @p0", task["id"]);
                db.Exec("DELETE FROM jsa_tasks WHERE id = @p0", task["id"]);
                db.Exec("UPDATE jsa_tasks SET number = number - 1 WHERE topic_id = @p0 AND number > @p1", task["topic_id"], task["number"]);
                db.Exec("UPDATE jsa_photos SET task_id = 0 WHERE task_id = @p0", task["id"]);
                return Store.Reply(true);
            });

            // The task takes the number (1 to the last) and the task that had it takes the task's old one.
            Post("UpdateTaskNumber", (r, f) =>
            {
                var task = Task(f, Store.Id(f("taskId")));
                var number = Store.Id(f("number"));
                if (task == null) return Store.Reply(false);
                var other = db.Row("SELECT id FROM jsa_tasks WHERE topic_id = @p0 AND number = @p1 AND id <> @p2", task["topic_id"], number, task["id"]);
                if (other == null) return Store.Reply(false);
                db.Exec("UPDATE jsa_tasks SET number = @p1 WHERE id = @p0", other["id"], task["number"]);
                db.Exec("UPDATE jsa_tasks SET number = @p1 WHERE id = @p0", task["id"], number);
                return Store.Reply(true);
            });

            // ---- hazards and controls ----

            // Every hazard of the lists, in the order they were added; TaskHazardId (with the
            // risk level and notes) when the task has it.
            Post("GetTaskHazards", (r, f) => Store.Reply(Task(f, Store.Id(f("taskId"))) == null ? new List<Dictionary<string, object>>() : db.Query(
                "SELECT @p1 AS TopicId, @p2 AS TaskId, h.id AS HazardId, COALESCE(th.id, 0) AS TaskHazardId, h.name AS Name, COALESCE(th.risk_level, 0) AS RiskLevel, " +
                "COALESCE(th.notes, '') AS Notes FROM jsa_hazards h LEFT JOIN jsa_task_hazards th ON th.hazard_id = h.id AND th.task_id = @p2 " +
                "WHERE h.account_id IN (0, @p0) ORDER BY h.id", Account(f), Store.Id(f("topicId")), Store.Id(f("taskId")))));

            // hazard: links the list hazard to the task (TaskHazardId 0) or updates its risk level
            // and notes. Gives the TaskHazardId, 0 on failure.
            Post("SaveTaskHazard", (r, f) =>
            {
                var h = Store.Fields(f("hazard"));
                var task = Task(f, Store.Id(h("TaskId")));
                if (task == null) return Store.Reply(0);
                var id = Store.Id(h("TaskHazardId"));
                if (id != 0)
                    return Store.Reply(db.Exec("UPDATE jsa_task_hazards SET risk_level = @p2, notes = @p3 WHERE id = @p0 AND task_id = @p1",
                                               id, task["id"], Store.Id(h("RiskLevel")), h("Notes")) == 1 ? id : 0);
                if (db.Scalar("SELECT id FROM jsa_hazards WHERE id = @p0 AND account_id IN (0, @p1)", Store.Id(h("HazardId")), Account(f)) == null) return Store.Reply(0);
                return Store.Reply(db.Insert("INSERT INTO jsa_task_hazards (task_id, hazard_id, risk_level, notes) VALUES (@p0,@p1,@p2,@p3)",
                                             task["id"], Store.Id(h("HazardId")), Store.Id(h("RiskLevel")), h("Notes")));
            });

            Post("DeleteTaskHazard", (r, f) =>
            {
                var h = Store.Fields(f("hazard"));
                var task = Task(f, Store.Id(h("TaskId")));
                if (task == null) return Store.Reply(false);
                db.Exec("DELETE FROM jsa_task_hazard_controls WHERE task_hazard_id IN (SELECT id FROM jsa_task_hazards WHERE id = @p0 AND task_id = @p1)", Store.Id(h("TaskHazardId")), task["id"]);
                return Store.Reply(db.Exec("DELETE FROM jsa_task_hazards WHERE id = @p0 AND task_id = @p1", Store.Id(h("TaskHazardId")), task["id"]) == 1);
            });

            // A hazard added to the account's list: 1, or 0 when the account does not let its
            // users add hazards or the name is blank.
            Post("SaveNewHazard", (r, f) => Store.Reply(AddToList(db, "jsa_hazards", "name", "add_hazards", Account(f), f("name"))));
            Post("SaveNewControl", (r, f) => Store.Reply(AddToList(db, "jsa_controls", "name", "add_controls", Account(f), f("name"))));

            // Every control of the lists; TaskHazardControlId (with the notes) when the task hazard has it.
            Post("GetTaskHazardControls", (r, f) => Store.Reply(TaskHazard(db, Task(f, Store.Id(f("taskId"))), Store.Id(f("taskHazardId"))) == null ? new List<Dictionary<string, object>>() : db.Query(
                "SELECT @p1 AS TopicId, @p2 AS TaskId, @p3 AS HazardId, @p4 AS TaskHazardId, c.id AS ControlId, COALESCE(tc.id, 0) AS TaskHazardControlId, c.name AS Name, " +
                "COALESCE(tc.notes, '') AS Notes FROM jsa_controls c LEFT JOIN jsa_task_hazard_controls tc ON tc.control_id = c.id AND tc.task_hazard_id = @p4 " +
                "WHERE c.account_id IN (0, @p0) ORDER BY c.id", Account(f), Store.Id(f("topicId")), Store.Id(f("taskId")), Store.Id(f("hazardId")), Store.Id(f("taskHazardId")))));

            Post("SaveTaskHazardControl", (r, f) =>
            {
                var c = Store.Fields(f("control"));
                var taskHazard = TaskHazard(db, Task(f, Store.Id(c("TaskId"))), Store.Id(c("TaskHazardId")));
                if (taskHazard == null) return Store.Reply(false);
                var id = Store.Id(c("TaskHazardControlId"));
                if (id != 0)
                    return Store.Reply(db.Exec("UPDATE jsa_task_hazard_controls SET notes = @p2 WHERE id = @p0 AND task_hazard_id = @p1", id, taskHazard["id"], c("Notes")) == 1);
                if (db.Scalar("SELECT id FROM jsa_controls WHERE id = @p0 AND account_id IN (0, @p1)", Store.Id(c("ControlId")), Account(f)) == null) return Store.Reply(false);
                db.Insert("INSERT INTO jsa_task_hazard_controls (task_hazard_id, control_id, notes) VALUES (@p0,@p1,@p2)", taskHazard["id"], Store.Id(c("ControlId")), c("Notes"));
                return Store.Reply(true);
            });

            Post("DeleteTaskHazardControl", (r, f) =>
            {
                var c = Store.Fields(f("control"));
                var taskHazard = TaskHazard(db, Task(f, Store.Id(c("TaskId"))), Store.Id(c("TaskHazardId")));
                return Store.Reply(taskHazard != null && db.Exec("DELETE FROM jsa_task_hazard_controls WHERE id = @p0 AND task_hazard_id = @p1",
                                                                Store.Id(c("TaskHazardControlId")), taskHazard["id"]) == 1);
            });

            // ---- PPE, trainings, chemicals ----

            // Every PPE item of the lists; TopicReqPPEId (with the notes) when the JSA requires it.
            Post("GetTopicPPE", (r, f) => Store.Reply(Topic(f) == null ? new List<Dictionary<string, object>>() : db.Query(
                "SELECT @p1 AS TopicId, p.id AS PPEId, COALESCE(tp.id, 0) AS TopicReqPPEId, p.description AS Description, COALESCE(tp.notes, '') AS Notes " +
                "FROM jsa_ppe p LEFT JOIN jsa_topic_ppe tp ON tp.ppe_id = p.id AND tp.topic_id = @p1 WHERE p.account_id IN (0, @p0) ORDER BY p.id",
                Account(f), Store.Id(f("topicId")))));
            Post("SaveTopicPPE", (r, f) => Store.Reply(Require(db, Topic(f), Store.Fields(f("ppe")), "jsa_topic_ppe", "ppe_id", "jsa_ppe", "PPEId", "TopicReqPPEId", Account(f))));
            Post("DeleteTopicPPE", (r, f) => Store.Reply(Topic(f) != null && db.Exec("DELETE FROM jsa_topic_ppe WHERE id = @p0 AND topic_id = @p1",
                                                                                     Store.Id(Store.Fields(f("ppe"))("TopicReqPPEId")), Store.Id(f("topicId"))) == 1));

            Post("GetTopicTrainings", (r, f) => Store.Reply(Topic(f) == null ? new List<Dictionary<string, object>>() : db.Query(
                "SELECT @p1 AS TopicId, t.id AS TrainingId, COALESCE(tt.id, 0) AS TopicReqTrainingId, t.description AS Description, COALESCE(tt.notes, '') AS Notes " +
                "FROM jsa_trainings t LEFT JOIN jsa_topic_trainings tt ON tt.training_id = t.id AND tt.topic_id = @p1 WHERE t.account_id IN (0, @p0) ORDER BY t.id",
                Account(f), Store.Id(f("topicId")))));
            Post("SaveTopicTraining", (r, f) => Store.Reply(Require(db, Topic(f), Store.Fields(f("training")), "jsa_topic_trainings", "training_id", "jsa_trainings", "TrainingId", "TopicReqTrainingId", Account(f))));
            Post("DeleteTopicTraining", (r, f) => Store.Reply(Topic(f) != null && db.Exec("DELETE FROM jsa_topic_trainings WHERE id = @p0 AND topic_id = @p1",
                                                                                          Store.Id(Store.Fields(f("training"))("TopicReqTrainingId")), Store.Id(f("topicId"))) == 1));

            // The chemicals of the lists whose name or hazard holds the search term.
            Post("GetChemicals", (r, f) => Store.Reply(db.Query(
                "SELECT id AS ChemicalId, name AS Name, hazard AS Hazard FROM jsa_chemicals WHERE account_id IN (0, @p0) AND " +
                "(@p1 = '' OR name LIKE '%' || @p1 || '%' OR hazard LIKE '%' || @p1 || '%') ORDER BY name", Account(f), f("search").Trim())));

            Post("GetTopicChemicals", (r, f) => Store.Reply(Topic(f) == null ? new List<Dictionary<string, object>>() : db.Query(
                "SELECT tc.topic_id AS TopicId, tc.id AS TopicChemicalId, CAST(c.id AS TEXT) AS ChemicalId, c.name AS Name, c.hazard AS Hazard " +
                "FROM jsa_topic_chemicals tc JOIN jsa_chemicals c ON c.id = tc.chemical_id WHERE tc.topic_id = @p0 ORDER BY tc.id", Store.Id(f("topicId")))));

            // Adds the chemical to the JSA (once).
            Post("SaveTopicChemical", (r, f) =>
            {
                var chemicalId = Store.Id(Store.Fields(f("chemical"))("ChemicalId"));
                if (Topic(f) == null || db.Scalar("SELECT id FROM jsa_chemicals WHERE id = @p0 AND account_id IN (0, @p1)", chemicalId, Account(f)) == null)
                    return Store.Reply(false);
                if (db.Scalar("SELECT id FROM jsa_topic_chemicals WHERE topic_id = @p0 AND chemical_id = @p1", Store.Id(f("topicId")), chemicalId) == null)
                    db.Insert("INSERT INTO jsa_topic_chemicals (topic_id, chemical_id) VALUES (@p0,@p1)", Store.Id(f("topicId")), chemicalId);
                return Store.Reply(true);
            });
            Post("DeleteTopicChemical", (r, f) => Store.Reply(Topic(f) != null && db.Exec("DELETE FROM jsa_topic_chemicals WHERE id = @p0 AND topic_id = @p1",
                                                                                          Store.Id(Store.Fields(f("chemical"))("TopicChemicalId")), Store.Id(f("topicId"))) == 1));

            // ---- photos ----

            // File: the name under /Uploads/.
            Post("GetPhotos", (r, f) => Store.Reply(Topic(f) == null ? new List<Dictionary<string, object>>() : db.Query(
                "SELECT topic_id AS TopicId, id AS PictureId, task_id AS TaskId, description AS Description, file AS File FROM jsa_photos WHERE topic_id = @p0 ORDER BY id",
                Store.Id(f("topicId")))));

            // photo: the image, base64; taskId 0: not tied to a task. Gives the photo's id, 0 on failure.
            Post("SavePhoto", (r, f) =>
            {
                var bytes = Bytes(f("photo"));
                var taskId = Store.Id(f("taskId"));
                if (Topic(f) == null || bytes == null || (taskId != 0 && Task(f, taskId) == null)) return Store.Reply(0);
                var file = "jsa_" + Guid.NewGuid().ToString("N") + ".jpg";
                File.WriteAllBytes(Path.Combine(db.FilesDir, file), bytes);
                return Store.Reply(db.Insert("INSERT INTO jsa_photos (topic_id, task_id, description, file) VALUES (@p0,@p1,@p2,@p3)", Store.Id(f("topicId")), taskId, f("description"), file));
            });

            // photo: the Photo (description, task); bytes: the image as it is now (edited or not).
            Post("UpdatePhoto", (r, f) =>
            {
                var p = Store.Fields(f("photo"));
                var photo = Topic(f) == null ? null : db.Row("SELECT * FROM jsa_photos WHERE id = @p0 AND topic_id = @p1", Store.Id(p("PictureId")), Store.Id(f("topicId")));
                var taskId = Store.Id(p("TaskId"));
                if (photo == null || (taskId != 0 && Task(f, taskId) == null)) return Store.Reply(false);
                var bytes = Bytes(f("bytes"));
                if (bytes != null)
                    File.WriteAllBytes(Path.Combine(db.FilesDir, Store.Text(photo["file"])), bytes);
                db.Exec("UPDATE jsa_photos SET description = @p1, task_id = @p2 WHERE id = @p0", photo["id"], p("Description"), taskId);
                return Store.Reply(true);
            });

            Post("DeleteTopicPhoto", (r, f) =>
            {
                var photo = Topic(f) == null ? null : db.Row("SELECT * FROM jsa_photos WHERE id = @p0 AND topic_id = @p1", Store.Id(Store.Fields(f("photo"))("PictureId")), Store.Id(f("topicId")));
                if (photo == null) return Store.Reply(false);
                db.Exec("DELETE FROM jsa_photos WHERE id = @p0", photo["id"]);
                File.Delete(Path.Combine(db.FilesDir, Store.Text(photo["file"])));
                return Store.Reply(true);
            });

            // ---- people (what the edit page reads) ----

            Post("GetUserGroups", (r, f) => Store.Reply(db.Query("SELECT id AS GroupId, name AS Name FROM jsa_user_groups WHERE account_id = @p0 ORDER BY name", Account(f))));

            // The JSA's attendees.
            Post("GetTopicUsers", (r, f) => Store.Reply(Topic(f) == null ? new List<Dictionary<string, object>>() : db.Query(
                "SELECT tu.topic_id AS TopicId, CAST(u.id AS TEXT) AS UserId, CAST(u.account_id AS TEXT) AS AccountId, u.first_name AS FirstName, u.last_name AS LastName, " +
                "u.email AS Email, tu.signature_file AS SignatureFile, '1' AS Selected FROM jsa_topic_users tu JOIN jsa_users u ON u.id = tu.jsa_user_id " +
                "WHERE tu.topic_id = @p0 ORDER BY u.last_name, u.first_name", Store.Id(f("topicId")))));

            // The account's active employees in any of the groups (none given: all) whose name or
            // e-mail holds the search term; Selected "1" for the JSA's attendees ("0" else); UserGroups their group ids.
            Post("GetUsersBySearch", (r, f) =>
            {
                var groups = f("userGroupIds").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(Store.Id).Where(x => x != 0).ToList();
                return Store.Reply(db.Query(
                    "SELECT @p1 AS TopicId, CAST(u.id AS TEXT) AS UserId, CAST(u.account_id AS TEXT) AS AccountId, u.first_name AS FirstName, u.last_name AS LastName, u.email AS Email, " +
                    "(SELECT group_concat(group_id) FROM jsa_user_group_members WHERE jsa_user_id = u.id) AS UserGroups, " +
                    "CASE WHEN tu.jsa_user_id IS NULL THEN '0' ELSE '1' END AS Selected, COALESCE(tu.signature_file, '') AS SignatureFile " +
                    "FROM jsa_users u LEFT JOIN jsa_topic_users tu ON tu.jsa_user_id = u.id AND tu.topic_id = @p1 WHERE u.account_id = @p0 AND u.active = 1 " +
                    "AND (@p2 = '' OR u.first_name || ' ' || u.last_name LIKE '%' || @p2 || '%' OR u.email LIKE '%' || @p2 || '%') " +
                    "AND (@p3 = '' OR EXISTS (SELECT 1 FROM jsa_user_group_members m, json_each(@p3) g WHERE m.jsa_user_id = u.id AND m.group_id = g.value)) " +
                    "ORDER BY u.last_name, u.first_name", Account(f), Store.Id(f("topicId")), f("search").Trim(), groups.Count == 0 ? "" : JsonSerializer.Serialize(groups)));
            });

            // users: the JSAUsers shown; Selected "1" makes one an attendee, "0" takes them (and their signature) off.
            Post("SaveTopicUsers", (r, f) =>
            {
                if (Topic(f) == null) return Store.Reply(false);
                foreach (var u in JsonSerializer.Deserialize<List<JsonElement>>(f("users")))
                {
                    var id = Store.Id(u.GetProperty("UserId").GetString());
                    if (db.Scalar("SELECT id FROM jsa_users WHERE id = @p0 AND account_id = @p1", id, Account(f)) == null) continue;
                    if (u.GetProperty("Selected").GetString() == "0")
                        db.Exec("DELETE FROM jsa_topic_users WHERE topic_id = @p0 AND jsa_user_id = @p1", Store.Id(f("topicId")), id);
                    else
                        db.Exec("INSERT OR IGNORE INTO jsa_topic_users (topic_id, jsa_user_id) VALUES (@p0,@p1)", Store.Id(f("topicId")), id);
                }
                return Store.Reply(true);
            });

            // signature: the attendee's signature (PNG, base64), kept under /Uploads/.
            Post("SaveSignature", (r, f) =>
            {
                var bytes = Bytes(f("signature"));
                if (Topic(f) == null || bytes == null) return Store.Reply(false);
                var file = "sig_" + Guid.NewGuid().ToString("N") + ".png";
                if (db.Exec("UPDATE jsa_topic_users SET signature_file = @p2 WHERE topic_id = @p0 AND jsa_user_id = @p1", Store.Id(f("topicId")), Store.Id(f("signatureUserId")), file) == 0)
                    return Store.Reply(false);
                File.WriteAllBytes(Path.Combine(db.FilesDir, file), bytes);
                return Store.Reply(true);
            });
            Post("DeleteSignature", (r, f) => Store.Reply(Topic(f) != null && db.Exec(
                "UPDATE jsa_topic_users SET signature_file = '' WHERE topic_id = @p0 AND jsa_user_id = @p1 AND signature_file <> ''", Store.Id(f("topicId")), Store.Id(f("signatureUserId"))) == 1));

            // The JSA's own photo (the camera tab's): picture_file under /Uploads/.
            Post("UploadPhoto", (r, f) =>
            {
                var bytes = Bytes(f("photo"));
                if (Topic(f) == null || bytes == null) return Store.Reply(false);
                var file = "jsa_topic_" + Guid.NewGuid().ToString("N") + ".jpg";
                File.WriteAllBytes(Path.Combine(db.FilesDir, file), bytes);
                return Store.Reply(db.Exec("UPDATE jsa_topics SET picture_file = @p1 WHERE id = @p0", Store.Id(f("topicId")), file) == 1);
            });
            Post("DeletePhoto", (r, f) => Store.Reply(Topic(f) != null && db.Exec("UPDATE jsa_topics SET picture_file = '' WHERE id = @p0 AND picture_file <> ''", Store.Id(f("topicId"))) == 1));

            // ---- the report ----

            // The address of the JSA's report (rendered now), or "" when there is no such JSA.
            Post("GetPreviewUrl", (r, f) => Store.Reply(Topic(f) == null ? "" : Report(db, r, Topic(f))));

            // to: one address, cc: a comma-separated list; format "0" PDF, "1" Word.
            Post("Email", (r, f) =>
            {
                var topic = Topic(f);
                var to = new[] { f("to").Trim() }.Concat(f("cc").Split(',').Select(x => x.Trim())).Where(x => x != "").ToList();
                if (topic == null || f("to").Trim() == "") return Store.Reply(false);
                db.Mail("jsa report", string.Join(",", to), "JSA: " + topic["name"], Report(db, r, topic), f("format") == "1" ? "Word" : "PDF");
                return Store.Reply(true);
            });

            // The JSA goes pending (status P, unapproved) and the account's office is asked to approve it.
            Post("RequestApproval", (r, f) =>
            {
                var topic = Topic(f);
                if (topic == null) return Store.Reply(false);
                db.Exec("UPDATE jsa_topics SET approved = 'N', status = 'P' WHERE id = @p0", topic["id"]);
                db.Mail("approval request", Store.Text(db.Scalar("SELECT email FROM accounts WHERE id = @p0", Account(f))), "Approval requested: " + topic["name"], Report(db, r, topic));
                return Store.Reply(true);
            });

            // ---- the lists the phone downloads for offline use ----

            Post("GetHazards", (r, f) => Store.Reply(db.Query("SELECT id AS HazardId, name AS Name FROM jsa_hazards WHERE account_id IN (0, @p0) ORDER BY name", Account(f))));
            Post("GetControls", (r, f) => Store.Reply(db.Query("SELECT id AS ControlId, name AS Name FROM jsa_controls WHERE account_id IN (0, @p0) ORDER BY name", Account(f))));
            Post("GetPPE", (r, f) => Store.Reply(db.Query("SELECT id AS PPEId, description AS Description FROM jsa_ppe WHERE account_id IN (0, @p0) ORDER BY id", Account(f))));
            Post("GetTrainings", (r, f) => Store.Reply(db.Query("SELECT id AS TrainingId, description AS Description FROM jsa_trainings WHERE account_id IN (0, @p0) ORDER BY id", Account(f))));

            // ---- manage users ----

            // user: a JSAUser; UserId "0" adds an employee to the account (in the groups of
            // UserGroups, a CSV), else the employee's names and e-mail are updated.
            Post("SaveUser", (r, f) =>
            {
                var u = Store.Fields(f("user"));
                if (u("FirstName").Trim() == "" || u("LastName").Trim() == "") return Store.Reply(false);
                var id = Store.Id(u("UserId"));
                if (id != 0)
                    return Store.Reply(db.Exec("UPDATE jsa_users SET first_name = @p2, last_name = @p3, email = @p4 WHERE id = @p0 AND account_id = @p1 AND active = 1",
                                               id, Account(f), u("FirstName").Trim(), u("LastName").Trim(), u("Email").Trim()) == 1);
                id = db.Insert("INSERT INTO jsa_users (account_id, first_name, last_name, email) VALUES (@p0,@p1,@p2,@p3)", Account(f), u("FirstName").Trim(), u("LastName").Trim(), u("Email").Trim());
                foreach (var group in u("UserGroups").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(Store.Id))
                    db.Exec("INSERT OR IGNORE INTO jsa_user_group_members (jsa_user_id, group_id) SELECT @p0, id FROM jsa_user_groups WHERE id = @p1 AND account_id = @p2", id, group, Account(f));
                return Store.Reply(true);
            });
            Post("DeleteUser", (r, f) => Store.Reply(db.Exec("UPDATE jsa_users SET active = 0 WHERE id = @p0 AND account_id = @p1 AND active = 1",
                                                             Store.Id(Store.Fields(f("user"))("UserId")), Account(f)) == 1));

            // A new free account (Logins.Register) from the registration form; the reply is flat
            // (ResponseCode "200" or "400", MessageHeader, ResponseMessage).
            Post("Register", (r, f) =>
            {
                if (!string.Equals(f("Email").Trim(), f("ConfirmEmail").Trim(), StringComparison.OrdinalIgnoreCase))
                    return Store.Reply(new Dictionary<string, object> { ["ResponseCode"] = "400", ["MessageHeader"] = "E-mail addresses differ",
                                                                        ["ResponseMessage"] = "The e-mail address and its confirmation must be the same." });
                var answer = Logins.Register(db, JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    ["fn"] = f("FirstName"), ["ln"] = f("LastName"), ["e"] = f("Email"), ["co"] = f("Company"), ["ao"] = f("Address1"),
                    ["at"] = f("Address2"), ["c"] = f("City"), ["s"] = f("State"), ["z"] = f("Zip"), ["cp"] = f("CellPhone")
                }));
                answer.Remove("ResponseData");
                return Store.Reply(answer);
            });

            app.MapGet("/JSAReports/{name}", (string name) => Program.SendFile(Path.Combine(db.ReportsDir, "jsa_" + Path.GetFileName(name))));
        }

        /// <summary>Writes the JSA's report (name, header, tasks with their hazards and controls, attendees) and gives its address.</summary>
        static string Report(Store db, HttpRequest request, Dictionary<string, object> topic)
        {
            var html = new System.Text.StringBuilder("<html><body><h1>" + System.Net.WebUtility.HtmlEncode(Store.Text(topic["name"])) + "</h1>");
            html.Append("<p>" + System.Net.WebUtility.HtmlEncode(Store.Text(topic["number"]) + " " + Store.Text(topic["location"])) + "</p>");
            foreach (var task in db.Query("SELECT * FROM jsa_tasks WHERE topic_id = @p0 ORDER BY number", topic["id"]))
            {
                html.Append("<h2>" + task["number"] + ". " + System.Net.WebUtility.HtmlEncode(Store.Text(task["name"])) + "</h2>");
                foreach (var row in db.Query("SELECT h.name AS hazard, (SELECT group_concat(c.name, '; ') FROM jsa_task_hazard_controls thc JOIN jsa_controls c ON c.id = thc.control_id WHERE thc.task_hazard_id = th.id) AS controls " +
                                             "FROM jsa_task_hazards th JOIN jsa_hazards h ON h.id = th.hazard_id WHERE th.task_id = @p0 ORDER BY th.id", task["id"]))
                    html.Append("<p>" + System.Net.WebUtility.HtmlEncode(Store.Text(row["hazard"]) + ": " + Store.Text(row["controls"])) + "</p>");
            }
            foreach (var user in db.Query("SELECT u.first_name || ' ' || u.last_name AS name FROM jsa_topic_users tu JOIN jsa_users u ON u.id = tu.jsa_user_id WHERE tu.topic_id = @p0", topic["id"]))
                html.Append("<p>" + System.Net.WebUtility.HtmlEncode(Store.Text(user["name"])) + "</p>");
            File.WriteAllText(Path.Combine(db.ReportsDir, "jsa_" + topic["id"] + ".html"), html.Append("</body></html>").ToString());
            return "https://" + request.Host + "/JSAReports/" + topic["id"] + ".html";
        }

        static Dictionary<string, object> Status(string text) => new Dictionary<string, object> { ["UserId"] = text };

        /// <summary>The user as the client's JSAUser reads it, with the account's JSA settings and a new session.</summary>
        static Dictionary<string, object> SignedIn(Store db, Dictionary<string, object> user, string uuid)
        {
            var employee = db.Row("SELECT id FROM jsa_users WHERE user_id = @p0 AND account_id = @p1", user["id"], user["account_id"]);
            var jsaUserId = employee != null ? (long)employee["id"]
                : db.Insert("INSERT INTO jsa_users (account_id, user_id, first_name, last_name, email) VALUES (@p0,@p1,@p2,@p3,@p4)",
                            user["account_id"], user["id"], user["first_name"], user["last_name"], user["email"]);
            var settings = db.Settings("jsa_settings", (long)user["account_id"]);
            return new Dictionary<string, object>
            {
                ["UserId"] = Store.Text(user["id"]),
                ["AccountId"] = Store.Text(user["account_id"]),
                ["JSAUserId"] = jsaUserId.ToString(),
                ["Username"] = Store.Text(user["username"]),
                ["Password"] = "",
                ["Email"] = Store.Text(user["email"]),
                ["FirstName"] = Store.Text(user["first_name"]),
                ["LastName"] = Store.Text(user["last_name"]),
                ["UUID"] = uuid,
                ["TabletUUID"] = uuid,
                ["AllowAddHazards"] = (int)Store.Id(settings["add_hazards"]),
                ["AllowAddControls"] = (int)Store.Id(settings["add_controls"]),
                ["DocumentTitle"] = settings["doc_title"],
                ["RequireApprovals"] = settings["require_approvals"],
                ["ApprovalLevel"] = settings["approval_level"],
                ["SessionToken"] = db.NewSession((long)user["id"])
            };
        }

        /// <summary>The sections (id, page break Y/N) of a posted Topic.</summary>
        static List<(long, string)> Sections(string json)
        {
            var sections = new List<(long, string)>();
            try
            {
                using var doc = JsonDocument.Parse(json);
                if (doc.RootElement.TryGetProperty("Sections", out var list) && list.ValueKind == JsonValueKind.Array)
                    foreach (var s in list.EnumerateArray())
                        sections.Add((s.GetProperty("SectionId").GetInt64(),
                                      s.TryGetProperty("ForcePageBreak", out var pb) && pb.ValueKind == JsonValueKind.String ? pb.GetString() : "N"));
            }
            catch (Exception) { }
            return sections;
        }

        /// <summary>Copies a JSA's tasks (with hazards and controls), PPE, trainings and chemicals to another; gives old to new task ids.</summary>
        static Dictionary<long, long> CopyParts(Store db, long from, long to)
        {
            var tasks = new Dictionary<long, long>();
            foreach (var task in db.Query("SELECT * FROM jsa_tasks WHERE topic_id = @p0 ORDER BY number", from))
            {
                var taskId = tasks[(long)task["id"]] = db.Insert("INSERT INTO jsa_tasks (topic_id, number, name) VALUES (@p0,@p1,@p2)", to, task["number"], task["name"]);
                foreach (var hazard in db.Query("SELECT * FROM jsa_task_hazards WHERE task_id = @p0 ORDER BY id", task["id"]))
                {
                    var hazardId = db.Insert("INSERT INTO jsa_task_hazards (task_id, hazard_id, risk_level, notes) VALUES (@p0,@p1,@p2,@p3)", taskId, hazard["hazard_id"], hazard["risk_level"], hazard["notes"]);
                    db.Exec("INSERT INTO jsa_task_hazard_controls (task_hazard_id, control_id, notes) SELECT @p1, control_id, notes FROM jsa_task_hazard_controls WHERE task_hazard_id = @p0 ORDER BY id", hazard["id"], hazardId);
                }
            }
            db.Exec("INSERT INTO jsa_topic_ppe (topic_id, ppe_id, notes) SELECT @p1, ppe_id, notes FROM jsa_topic_ppe WHERE topic_id = @p0 ORDER BY id", from, to);
            db.Exec("INSERT INTO jsa_topic_trainings (topic_id, training_id, notes) SELECT @p1, training_id, notes FROM jsa_topic_trainings WHERE topic_id = @p0 ORDER BY id", from, to);
            db.Exec("INSERT INTO jsa_topic_chemicals (topic_id, chemical_id) SELECT @p1, chemical_id FROM jsa_topic_chemicals WHERE topic_id = @p0 ORDER BY id", from, to);
            return tasks;
        }

        static Dictionary<string, object> TaskHazard(Store db, Dictionary<string, object> task, long taskHazardId)
            => task == null ? null : db.Row("SELECT * FROM jsa_task_hazards WHERE id = @p0 AND task_id = @p1", taskHazardId, task["id"]);

        /// <summary>A new item of the account's list when its settings allow it: 1, else 0.</summary>
        static int AddToList(Store db, string table, string column, string setting, long accountId, string name)
        {
            if (string.IsNullOrWhiteSpace(name) || db.Settings("jsa_settings", accountId)[setting] != "1") return 0;
            // Table and column names come from this file's code; the values go as parameters.
            db.Insert($"INSERT INTO {table} (account_id, {column}) VALUES (@p0,@p1)", accountId, name.Trim());
            return 1;
        }

        /// <summary>
        /// Requires a list item (PPE or training) for the JSA (idKey 0: once) or updates the
        /// notes of the requirement (reqKey).
        /// </summary>
        static bool Require(Store db, Dictionary<string, object> topic, Func<string, string> item, string table, string column, string list, string idKey, string reqKey, long accountId)
        {
            if (topic == null) return false;
            // Table and column names come from this file's code; the values go as parameters.
            var req = Store.Id(item(reqKey));
            if (req != 0)
                return db.Exec($"UPDATE {table} SET notes = @p2 WHERE id = @p0 AND topic_id = @p1", req, topic["id"], item("Notes")) == 1;
            var id = Store.Id(item(idKey));
            if (db.Scalar($"SELECT id FROM {list} WHERE id = @p0 AND account_id IN (0, @p1)", id, accountId) == null) return false;
            if (db.Scalar($"SELECT id FROM {table} WHERE topic_id = @p0 AND {column} = @p1", topic["id"], id) == null)
                db.Insert($"INSERT INTO {table} (topic_id, {column}, notes) VALUES (@p0,@p1,@p2)", topic["id"], id, item("Notes"));
            return true;
        }

        static byte[] Bytes(string base64)
        {
            try { var bytes = Convert.FromBase64String(base64); return bytes.Length == 0 ? null : bytes; }
            catch (FormatException) { return null; }
        }
    }
}
