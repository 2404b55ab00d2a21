// Stand-in for the app's back end: the endpoints of the Inspections module (007, SafetyInspection) on
// loginserv.asmx (the client's base is https://login.inspectionhub.example). Sign-in, new accounts,
// their profile and checklists, master accounts, the account's mode and its gates; the reference
// data (checklist types, categories and subcategories, customers, job types, account settings,
// severity ratings, contributing factors, responsible parties, job bank, sync table and archives)
// is seeded; inspections, their categories, items, comments, responsible parties, photos,
// signatures and sync errors are stored as they are sent. The safety documents (product 1) come
// from SafetyDocs.asmx/GetActiveSafetyDocs in Forms.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static class Inspections
    {
        /// <summary>
        /// insp_app_settings: the service's switches (new_account_flow Y: the app opens the newer
        /// account creation flow). insp_accounts: the account's mode (B free, F full; no row: B), photo gallery flag and
        /// history address. insp_selected: the account a user of a master account works in.
        /// insp_profiles: what new accounts send (profile, checklists, registration steps).
        /// insp_user_settings: a user's defaults for a new inspection (input mode, report type).
        /// insp_report_forms / insp_report_ccs / insp_job_ccs: the report types, the account's CC addresses and those chosen for an
        /// inspection; insp_reports: the previews and submissions sent (the free mode's monthly quota counts them).
        /// insp_cat_types (report type r, account 0: every account), insp_categories and
        /// insp_subcategories (archived rows are left out of the lists and given by the archive
        /// calls, sync_id the version that changed them), insp_job_types, insp_settings (one row an
        /// account), insp_severity / insp_factors / insp_parties, insp_party_customers (kind E
        /// excluded, I included), insp_bank_groups / insp_bank_jobs / insp_bank_xref, insp_sync
        /// (the versions of the account's lists), insp_archived_customers. insp_jobs and what
        /// hangs off them are sent by the app.
        /// </summary>
        public const string Schema = @"
CREATE TABLE IF NOT EXISTS insp_app_settings (name TEXT PRIMARY KEY, value TEXT);
CREATE TABLE IF NOT EXISTS insp_accounts (account_id INTEGER PRIMARY KEY, mode TEXT DEFAULT 'B', apple_pay TEXT DEFAULT '0',
  photo_gallery TEXT DEFAULT 'N');
CREATE TABLE IF NOT EXISTS insp_selected (user_id INTEGER PRIMARY KEY, account_id INTEGER);
CREATE TABLE IF NOT EXISTS insp_profiles (user_id INTEGER PRIMARY KEY, company TEXT DEFAULT '', work_phone TEXT DEFAULT '',
  title TEXT DEFAULT '', servlist TEXT DEFAULT '', checklists TEXT DEFAULT '', mode TEXT DEFAULT '', platform TEXT DEFAULT '', complete INTEGER DEFAULT 0);
CREATE TABLE IF NOT EXISTS insp_service_groups (id INTEGER PRIMARY KEY, name TEXT);
CREATE TABLE IF NOT EXISTS insp_cat_types (id INTEGER PRIMARY KEY, account_id INTEGER DEFAULT 0, name TEXT, report_type TEXT);
CREATE TABLE IF NOT EXISTS insp_categories (id INTEGER PRIMARY KEY, account_id INTEGER DEFAULT 0, report_type TEXT, name TEXT,
  status TEXT DEFAULT 'A', archived INTEGER DEFAULT 0, sync_id INTEGER DEFAULT 1);
CREATE TABLE IF NOT EXISTS insp_subcategories (id INTEGER PRIMARY KEY, category_id INTEGER, name TEXT, status TEXT DEFAULT 'A',
  standard TEXT DEFAULT '', archived INTEGER DEFAULT 0, sync_id INTEGER DEFAULT 1);
CREATE TABLE IF NOT EXISTS insp_job_types (id INTEGER PRIMARY KEY, account_id INTEGER DEFAULT 0, name TEXT, report_type TEXT);
CREATE TABLE IF NOT EXISTS insp_settings (account_id INTEGER PRIMARY KEY, f1 TEXT DEFAULT 'Division', f2 TEXT DEFAULT 'Site Contact',
  f3 TEXT DEFAULT 'General Contractor', misc_one_name TEXT DEFAULT '', misc_one_value TEXT DEFAULT '', misc_two_name TEXT DEFAULT '',
  misc_two_value TEXT DEFAULT '', use_job_bank TEXT DEFAULT 'N', cgf TEXT DEFAULT 'N', require_division TEXT DEFAULT 'N',
  require_location TEXT DEFAULT 'Y', require_site_contact TEXT DEFAULT 'N', require_position_title TEXT DEFAULT 'N',
  require_gen_contractor TEXT DEFAULT 'N', require_description TEXT DEFAULT 'N', require_employees TEXT DEFAULT 'N',
  require_contractors TEXT DEFAULT 'N', require_closing_comments TEXT DEFAULT 'N', sub_contractor_include TEXT DEFAULT 'N',
  default_scheduled TEXT DEFAULT 'N');
CREATE TABLE IF NOT EXISTS insp_severity (id INTEGER PRIMARY KEY, account_id INTEGER DEFAULT 0, short_name TEXT, name TEXT);
CREATE TABLE IF NOT EXISTS insp_factors (id INTEGER PRIMARY KEY, account_id INTEGER DEFAULT 0, short_name TEXT, name TEXT);
CREATE TABLE IF NOT EXISTS insp_parties (id INTEGER PRIMARY KEY, account_id INTEGER, name TEXT);
CREATE TABLE IF NOT EXISTS insp_party_customers (party_id INTEGER, customer_id INTEGER, kind TEXT, PRIMARY KEY (party_id, customer_id, kind));
CREATE TABLE IF NOT EXISTS insp_bank_groups (id INTEGER PRIMARY KEY, account_id INTEGER, name TEXT);
CREATE TABLE IF NOT EXISTS insp_bank_jobs (id INTEGER PRIMARY KEY, account_id INTEGER, name TEXT, customer_id INTEGER, due TEXT,
  description TEXT DEFAULT '', division TEXT DEFAULT '', location TEXT DEFAULT '', job_type TEXT DEFAULT '', report_type TEXT DEFAULT '');
CREATE TABLE IF NOT EXISTS insp_bank_xref (job_id INTEGER, group_id INTEGER, PRIMARY KEY (job_id, group_id));
CREATE TABLE IF NOT EXISTS insp_sync (id INTEGER PRIMARY KEY, account_id INTEGER, sync_table TEXT, key_value TEXT, sync_id INTEGER);
CREATE TABLE IF NOT EXISTS insp_archived_customers (customer_id INTEGER, account_id INTEGER, sync_id INTEGER);
CREATE TABLE IF NOT EXISTS insp_jobs (id INTEGER PRIMARY KEY, account_id INTEGER, user_id INTEGER, name TEXT, description TEXT DEFAULT '',
  location TEXT DEFAULT '', job_type TEXT DEFAULT '', jc TEXT DEFAULT '', customer_id INTEGER DEFAULT 0, s TEXT DEFAULT '', p TEXT DEFAULT '',
  g TEXT DEFAULT '', division TEXT DEFAULT '', manhours TEXT DEFAULT '0', report_type TEXT DEFAULT '', i TEXT DEFAULT '0', orig_job TEXT DEFAULT '0',
  due TEXT DEFAULT '', bank_job TEXT DEFAULT '0', include_ccs TEXT DEFAULT '0', pgp TEXT DEFAULT '', perpetual TEXT DEFAULT 'N',
  cc TEXT DEFAULT '', dm TEXT DEFAULT '', pm TEXT DEFAULT '', cm TEXT DEFAULT '', ne TEXT DEFAULT '', nc TEXT DEFAULT '', m1 TEXT DEFAULT '',
  m2 TEXT DEFAULT '', deleted INTEGER DEFAULT 0, changed TEXT, wx TEXT DEFAULT '');
CREATE TABLE IF NOT EXISTS insp_wx_stations (code TEXT PRIMARY KEY, city TEXT, state TEXT, lat REAL, lon REAL, observed TEXT, description TEXT,
  temp TEXT, windchill TEXT DEFAULT '', heatindex TEXT DEFAULT '', humidity TEXT, wind_dir TEXT, wind_speed TEXT, wind_gust TEXT DEFAULT '');
CREATE TABLE IF NOT EXISTS insp_user_settings (user_id INTEGER PRIMARY KEY, input_mode TEXT DEFAULT '0', report_type TEXT DEFAULT '');
CREATE TABLE IF NOT EXISTS insp_reports (id INTEGER PRIMARY KEY, user_id INTEGER, job_id INTEGER, kind TEXT, to_list TEXT DEFAULT '', sent TEXT);
CREATE TABLE IF NOT EXISTS insp_report_forms (id INTEGER PRIMARY KEY, name TEXT, t TEXT, d TEXT, a TEXT DEFAULT '1');
CREATE TABLE IF NOT EXISTS insp_report_ccs (id INTEGER PRIMARY KEY, account_id INTEGER, email TEXT, name TEXT);
CREATE TABLE IF NOT EXISTS insp_job_ccs (job_id INTEGER, cc_id INTEGER, PRIMARY KEY (job_id, cc_id));
CREATE TABLE IF NOT EXISTS insp_job_parties (job_id INTEGER, party_id INTEGER, PRIMARY KEY (job_id, party_id));
CREATE TABLE IF NOT EXISTS insp_job_cats (job_id INTEGER, category_id INTEGER, comments TEXT DEFAULT '', ord INTEGER DEFAULT 0,
  PRIMARY KEY (job_id, category_id));
CREATE TABLE IF NOT EXISTS insp_job_items (job_id INTEGER, subcategory_id INTEGER, ii INTEGER DEFAULT 0, category_id INTEGER,
  answer TEXT DEFAULT '', yb TEXT DEFAULT '', nb TEXT DEFAULT '', pc TEXT DEFAULT '0', fc TEXT DEFAULT '0', ic TEXT DEFAULT '', iv TEXT DEFAULT '',
  ip TEXT DEFAULT '0', scl TEXT DEFAULT '', udf_one TEXT DEFAULT '', udf_two TEXT DEFAULT '', im TEXT DEFAULT '0', platform TEXT DEFAULT '',
  PRIMARY KEY (job_id, subcategory_id, ii));
CREATE TABLE IF NOT EXISTS insp_pictures (id INTEGER PRIMARY KEY, job_id INTEGER, user_id INTEGER, description TEXT DEFAULT '',
  file TEXT, subcategory_id INTEGER DEFAULT 0, ii INTEGER DEFAULT 0);
CREATE TABLE IF NOT EXISTS insp_signatures (job_id INTEGER, signum TEXT, file TEXT, PRIMARY KEY (job_id, signum));
CREATE TABLE IF NOT EXISTS insp_sync_errors (id INTEGER PRIMARY KEY, user_id INTEGER, job_id TEXT, message TEXT, sent TEXT);
";

        const string Service = "/loginserv.asmx/";

        public static void Map(WebApplication app, Store db)
        {
            void Post(string op, Func<HttpRequest, Func<string, string>, IResult> handle)
                => app.MapPost(Service + op, async (HttpRequest request) => handle(request, await Store.Form(request)));
            void PostAsync(string op, Func<HttpRequest, IFormCollection, System.Threading.Tasks.Task<IResult>> handle)
                => app.MapPost(Service + op, async (HttpRequest request) => await handle(request, await request.ReadFormAsync()));

            // The signed-in user (userid, on a device of that user, uuid), or null.
            Dictionary<string, object> User(Func<string, string> f)
            {
                var user = db.Row("SELECT * FROM users WHERE id = @p0", Store.Id(f("userid") != "" ? f("userid") : f("userId")));
                return user != null && Logins.IsKnownDevice(db, user, f("uuid")) ? user : null;
            }
            // The account the user works in: the one chosen among the master account's, else their own.
            long Account(Dictionary<string, object> user) => db.Scalar("SELECT account_id FROM insp_selected WHERE user_id = @p0", user["id"]) is long chosen
                ? chosen : (long)user["account_id"];
            // A list for the signed-in user's account; "Invalid UUID" when not signed in.
            void List(string op, Func<long, Func<string, string>, object> rows) => Post(op, (r, f) =>
            {
                var user = User(f);
                return user == null ? Store.Reply("Invalid UUID") : Store.Reply(rows(Account(user), f));
            });

            // ---- sign-in and accounts ----

            // The user as InspUser, or the status in UUID: "Invalid UUID" (wrong password), "Account
            // On Hold", "Expired", "Expired Account" (the account may not use inspections); no such
            // user: an empty list. The newer login (newFlow) answers a user whose profile is not
            // complete with "Incomplete Registration" (data: e-mail~user id). Each sign-in records
            // a new device.
            IResult SignIn(Func<string, string> f, bool newFlow)
            {
                var user = Logins.FindUser(db, f("username"));
                if (user == null) return Store.Reply(new object[0]);
                if (Store.Text(user["password"]) == "" || Store.Text(user["password"]) != f("password"))
                    return Store.Reply(new[] { new Dictionary<string, object> { ["UUID"] = "Invalid UUID" } });
                if (newFlow && db.Scalar("SELECT complete FROM insp_profiles WHERE user_id = @p0", user["id"]) is long complete && complete == 0)
                    return Store.Reply(Response(400, "Incomplete Registration", "Please complete your profile.", user["email"] + "~" + user["id"]));
                var state = Logins.AccountState(db, user, "inspections");
                if (state != null)
                    return Store.Reply(new[] { new Dictionary<string, object> { ["UUID"] = state } });
                var uuid = Guid.NewGuid().ToString();
                db.Exec("INSERT INTO devices (user_id, uuid, tablet, added) VALUES (@p0,@p1,@p2,@p3)", user["id"], uuid, f("syskey"), DateTime.UtcNow.ToString("o"));
                return Store.Reply(new[] { InspUser(user, uuid) });
            }
            Dictionary<string, object> InspUser(Dictionary<string, object> user, string uuid)
            {
                var account = Account(user);
                var mode = Mode(db, account);
                return new Dictionary<string, object>
                {
                    ["UUID"] = uuid, ["UserId"] = Store.Text(user["id"]), ["Type"] = "f", ["AccountId"] = Store.Text(account),
                    ["IsFree"] = mode != "F", ["Name"] = (Store.Text(user["first_name"]) + " " + Store.Text(user["last_name"])).Trim(),
                    ["Mode"] = mode, ["SSL"] = "Y", ["SSLS"] = "Y",
                    ["ApplePay"] = Store.Text(db.Scalar("SELECT apple_pay FROM insp_accounts WHERE account_id = @p0", account) ?? "0"),
                    ["SessionToken"] = db.NewSession((long)user["id"])
                };
            }
            Post("getuseruuid", (r, f) => SignIn(f, false));
            Post("LoginInspectionUser", (r, f) => SignIn(f, true));

            // The company name of the user's account.
            Post("GetLoginInspectionUserDetail", (r, f) =>
            {
                var user = Logins.FindUser(db, f("username"));
                return Store.Reply(user == null ? "" : Store.Text(db.Scalar("SELECT name FROM accounts WHERE id = @p0", user["account_id"])));
            });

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

            // "Success" (credentials mailed), "Success-Verification" (address not verified yet) or "error".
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

            // token: the payload of the sign-in service's ID token; its e-mail claim names the user.
            Post("processloginToken", (r, f) =>
            {
                var email = Logins.EmailOfToken(f("token"));
                var user = email == null ? null : db.Row("SELECT * FROM users WHERE lower(email) = lower(@p0)", email);
                if (user == null) return Store.Reply(new object[0]);
                var state = Logins.AccountState(db, user, "inspections");
                if (state != null) return Store.Reply(new[] { new Dictionary<string, object> { ["UUID"] = state } });
                var uuid = Guid.NewGuid().ToString();
                db.Exec("INSERT INTO devices (user_id, uuid, tablet, added) VALUES (@p0,@p1,@p2,@p3)", user["id"], uuid, "sso", DateTime.UtcNow.ToString("o"));
                return Store.Reply(new[] { InspUser(user, uuid) });
            });

            // The deletion is requested by mail.
            Post("DeleteAccount", (r, f) => Store.Reply(Logins.RequestDeletion(db, r, Store.Id(f("userid"))) ? "Success" : "Error"));

            // A new free account (the next id from 100000 up) with its user; its profile is
            // incomplete until RegisterInspectionUserProfile. ResponseData: the user id.
            Post("CreateUserAccount", (r, f) =>
            {
                var email = f("email").Trim();
                if (!System.Text.RegularExpressions.Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                    return Store.Reply(Response(400, "Invalid e-mail", "The e-mail address is not valid.", ""));
                if (f("pwd").Length < 6)
                    return Store.Reply(Response(400, "Invalid password", "The password must have at least 6 characters.", ""));
                var existing = Logins.FindUser(db, email);
                if (existing != null)
                    return db.Scalar("SELECT complete FROM insp_profiles WHERE user_id = @p0", existing["id"]) is long complete && complete == 0
                        ? Store.Reply(Response(400, "Incomplete Registration", "Please complete your profile.", email + "~" + existing["id"]))
                        : Store.Reply(Response(400, "Account exists", "An account with this e-mail address already exists. Use Login Assistance to recover it.", ""));
                var accountId = db.Insert("INSERT INTO accounts (id, name, email) VALUES ((SELECT COALESCE(MAX(id) + 1, 100000) FROM accounts WHERE id >= 100000), @p0, @p1)",
                                          f("companyName") != "" ? f("companyName") : email, email);
                var userId = db.Insert("INSERT INTO users (account_id, username, email, password, access_code) VALUES (@p0,@p1,@p1,@p2,@p3)",
                                       accountId, email, f("pwd"), Random.Shared.Next(100000, 1000000).ToString());
                db.Exec("INSERT INTO insp_profiles (user_id, company, mode, platform) VALUES (@p0,@p1,@p2,@p3)", userId, f("companyName"), f("mode"), f("platform"));
                db.Mail("registration", email, "Your new account", "User name: " + email);
                return Store.Reply(Response(200, "Account created", "Your account has been created.", Store.Text(userId)));
            });

            Post("RegisterInspectionUserProfile", (r, f) =>
            {
                var userId = Store.Id(f("userid"));
                if (db.Row("SELECT id FROM users WHERE id = @p0", userId) == null)
                    return Store.Reply(Response(400, "Unknown user", "No such user.", ""));
                if (f("firstName").Trim() == "" || f("lastName").Trim() == "")
                    return Store.Reply(Response(400, "Missing information", "Please enter your first and last name.", ""));
                db.Exec("UPDATE users SET first_name = @p1, last_name = @p2 WHERE id = @p0", userId, f("firstName").Trim(), f("lastName").Trim());
                db.Exec("INSERT OR IGNORE INTO insp_profiles (user_id) VALUES (@p0)", userId);
                db.Exec("UPDATE insp_profiles SET work_phone = @p1, complete = 1 WHERE user_id = @p0", userId, f("workPhone"));
                return Store.Reply(Response(200, "Profile saved", "Your profile has been saved.", Store.Text(userId)));
            });

            Post("getservicegroups", (r, f) => Store.Reply(db.Query("SELECT CAST(id AS TEXT) AS i, name AS n FROM insp_service_groups ORDER BY id")));

            Post("UpdateSafetyCheckList", (r, f) =>
            {
                var userId = Store.Id(f("userid"));
                var lists = f("checkList").Split(',', StringSplitOptions.RemoveEmptyEntries);
                if (db.Row("SELECT id FROM users WHERE id = @p0", userId) == null || lists.Length == 0 || lists.Length > 2)
                    return Store.Reply(Response(400, "Safety checklists", "Choose one or two checklists.", ""));
                db.Exec("INSERT OR IGNORE INTO insp_profiles (user_id) VALUES (@p0)", userId);
                db.Exec("UPDATE insp_profiles SET checklists = @p1 WHERE user_id = @p0", userId, string.Join(",", lists));
                return Store.Reply(Response(200, "Checklists saved", "Your checklists have been saved.", ""));
            });

            // The older sign-up: step one makes the free account and user (ResponseData: the user
            // id), step two adds the title and the chosen lists; the sign-in details are mailed.
            Post("RegisterStepOne", (r, f) =>
            {
                var email = f("email").Trim();
                if (f("firstName").Trim() == "" || f("lastName").Trim() == "")
                    return Store.Reply(Coded("400", "Missing information", "Please enter your first and last name.", null));
                if (!System.Text.RegularExpressions.Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                    return Store.Reply(Coded("400", "Invalid e-mail", "The e-mail address is not valid.", null));
                if (Logins.FindUser(db, email) != null)
                    return Store.Reply(Coded("400", "Account exists", "An account with this e-mail address already exists. Use Login Assistance to recover it.", null));
                var accountId = db.Insert("INSERT INTO accounts (id, name, email) VALUES ((SELECT COALESCE(MAX(id) + 1, 100000) FROM accounts WHERE id >= 100000), @p0, @p1)",
                                          f("firstName").Trim() + " " + f("lastName").Trim(), email);
                var password = Guid.NewGuid().ToString("N").Substring(0, 10);
                var userId = db.Insert("INSERT INTO users (account_id, username, email, password, access_code, first_name, last_name) VALUES (@p0,@p1,@p1,@p2,@p3,@p4,@p5)",
                                       accountId, email, password, Random.Shared.Next(100000, 1000000).ToString(), f("firstName").Trim(), f("lastName").Trim());
                db.Exec("INSERT INTO insp_profiles (user_id, title, servlist, complete) VALUES (@p0,@p1,@p2,1)", userId, f("title"), f("servlist"));
                db.Mail("registration", email, "Your new account", "User name: " + email + "\nPassword: " + password);
                return Store.Reply(Coded("200", "Account created", "Your account has been created.", Store.Text(userId)));
            });

            Post("RegisterStepTwo", (r, f) =>
            {
                var userId = Store.Id(f("userid"));
                if (db.Row("SELECT id FROM users WHERE id = @p0", userId) == null)
                    return Store.Reply(Coded("400", "Registration", "Please start the registration again.", null));
                db.Exec("INSERT OR IGNORE INTO insp_profiles (user_id) VALUES (@p0)", userId);
                db.Exec("UPDATE insp_profiles SET title = @p1, checklists = @p2, company = @p3, work_phone = @p4 WHERE user_id = @p0",
                        userId, f("title"), f("servlist"), f("companyname"), f("workPhone"));
                db.Exec("UPDATE accounts SET name = @p1 WHERE id = (SELECT account_id FROM users WHERE id = @p0) AND @p1 <> ''", userId, f("companyname"));
                return Store.Reply(Coded("200", "Registered", "Your registration is complete.", new Dictionary<string, object>()));
            });

            // The accounts of the user's master account (a: id, n: name, act: Y for the one worked in).
            List<Dictionary<string, object>> MasterAccounts(Dictionary<string, object> user)
            {
                var own = db.Row("SELECT * FROM accounts WHERE id = @p0", user["account_id"]);
                var master = Store.Text(own["master"]) == "Y" ? (long)own["id"] : (long)own["parent_id"];
                if (master == 0) return new List<Dictionary<string, object>>();
                return db.Query("SELECT CAST(id AS TEXT) AS a, name AS n, CASE WHEN id = @p1 THEN 'Y' ELSE 'N' END AS act FROM accounts WHERE id = @p0 OR parent_id = @p0 ORDER BY id",
                                master, Account(user));
            }
            Post("GetMasterUserAccounts", (r, f) =>
            {
                var user = User(f);
                return Store.Reply(user == null ? new List<Dictionary<string, object>>() : MasterAccounts(user));
            });
            Post("UpdateMasterUserAccount", (r, f) =>
            {
                var user = User(f);
                if (user == null || !MasterAccounts(user).Any(a => (string)a["a"] == f("accountid"))) return Store.Reply("Invalid");
                db.Exec("INSERT OR REPLACE INTO insp_selected (user_id, account_id) VALUES (@p0,@p1)", user["id"], Store.Id(f("accountid")));
                return Store.Reply("Success");
            });

            // "Valid" for a full account; a free one gets "Limited" for the full mode's settings, and
            // "Valid" for PreviewsPerMonth / SubmissionsPerMonth while under FreeReports this month
            // (userid may carry ~jobid).
            Post("CheckAppModeSetting", (r, f) =>
            {
                var user = User(k => k == "userid" ? f(k).Split('~')[0] : f(k));
                if (user == null) return Raw("Limited");
                if (Mode(db, Account(user)) == "F") return Raw("Valid");
                var kind = f("setting") == "PreviewsPerMonth" ? "preview" : f("setting") == "SubmissionsPerMonth" ? "submit" : null;
                return Raw(kind != null && (long)Monthly(db, user["id"], kind) < FreeReports ? "Valid" : "Limited");
            });

            Post("GetPhotoControlFlag", (r, f) =>
            {
                var user = User(f);
                return Raw(user != null && Store.Text(db.Scalar("SELECT photo_gallery FROM insp_accounts WHERE account_id = @p0", Account(user))) == "Y" ? "Valid" : "Invalid");
            });

            Post("IsNewInspectionsAccountCreationFlow", (r, f) =>
                Store.Reply(Store.Text(db.Scalar("SELECT value FROM insp_app_settings WHERE name = 'new_account_flow'")) == "Y"));

            Post("getmenu", (r, f) => Store.Reply(db.Menu("inspections")));

            Post("SubmitSyncError", (r, f) =>
            {
                db.Insert("INSERT INTO insp_sync_errors (user_id, job_id, message, sent) VALUES (@p0,@p1,@p2,@p3)",
                          Store.Id(f("userid")), f("jobid"), System.Net.WebUtility.HtmlDecode(f("errorMessage")), DateTime.UtcNow.ToString("o"));
                return Store.Reply("OK");
            });

            // ---- reference data ----

            List("getcategorytypes", (a, f) => db.Query("SELECT name AS n, report_type AS r FROM insp_cat_types WHERE account_id IN (0, @p0) ORDER BY id", a));

            List("getCatsAndSubs", (a, f) => db.Query(
                "SELECT id AS c, report_type AS r, name AS cn, status AS cs FROM insp_categories WHERE account_id IN (0, @p0) AND report_type = @p1 AND archived = 0 ORDER BY id",
                a, f("reporttype")).Select(c => { c["subCats"] = SubCategories(db, (long)c["c"], 0); return c; }).ToList());

            // catid 0: the categories of the report type changed since syncId (themselves or a
            // subcategory of theirs), else the subcategories of the category changed since then.
            List("getinspectionlistsInc", (a, f) => Store.Id(f("catid")) == 0
                ? db.Query("SELECT id AS c, report_type AS r, name AS cn, status AS cs FROM insp_categories WHERE account_id IN (0, @p0) AND report_type = @p1 AND archived = 0 " +
                           "AND (sync_id > @p2 OR id IN (SELECT category_id FROM insp_subcategories WHERE sync_id > @p2)) ORDER BY id",
                           a, f("reporttype"), Store.Id(f("syncId")))
                : SubCategories(db, Store.Id(f("catid")), Store.Id(f("syncId"))));

            List("getCategoryArchive", (a, f) => db.Query(
                "SELECT id AS CatId FROM insp_categories WHERE account_id IN (0, @p0) AND report_type = @p1 AND archived = 1 AND sync_id > @p2", a, f("reportType"), Store.Id(f("syncId"))));
            List("getSubCategoryArchive", (a, f) => db.Query(
                "SELECT s.id AS SubCatId FROM insp_subcategories s JOIN insp_categories c ON c.id = s.category_id WHERE c.account_id IN (0, @p0) AND c.report_type = @p1 AND s.archived = 1 AND s.sync_id > @p2",
                a, f("reportType"), Store.Id(f("syncId"))));

            const string Customers = "SELECT id AS i, name AS n, 0 AS u FROM customers WHERE account_id = @p0 AND id NOT IN (SELECT customer_id FROM insp_archived_customers WHERE account_id = @p0) ORDER BY name";
            List("getcustomers", (a, f) => db.Query(Customers, a));
            // The customers again when the list changed since syncId.
            List("getcustomersInc", (a, f) => Store.Id(f("syncId")) < SyncId(db, a, "Customer") ? db.Query(Customers, a) : new List<Dictionary<string, object>>());
            List("getCustomerArchive", (a, f) => db.Query("SELECT customer_id AS CustomerId FROM insp_archived_customers WHERE account_id = @p0 AND sync_id > @p1", a, Store.Id(f("syncId"))));

            List("getJobTypesByUser", (a, f) => db.Query("SELECT id, name AS jt, report_type AS rt FROM insp_job_types WHERE account_id IN (0, @p0) ORDER BY id", a));

            List("getAccountSettings", (a, f) =>
            {
                var s = db.Settings("insp_settings", a);
                return new[] { new Dictionary<string, object>
                {
                    ["f1"] = s["f1"], ["f2"] = s["f2"], ["f3"] = s["f3"], ["miscOneName"] = s["misc_one_name"], ["miscOneValue"] = s["misc_one_value"],
                    ["miscTwoName"] = s["misc_two_name"], ["miscTwoValue"] = s["misc_two_value"], ["useJobBank"] = s["use_job_bank"], ["cgf"] = s["cgf"],
                    ["RequireDivision"] = s["require_division"], ["RequireLocation"] = s["require_location"], ["RequireSiteContact"] = s["require_site_contact"],
                    ["RequirePositionTitle"] = s["require_position_title"], ["RequireGenContractor"] = s["require_gen_contractor"],
                    ["RequireDescription"] = s["require_description"], ["RequireEmployees"] = s["require_employees"], ["RequireContractors"] = s["require_contractors"],
                    ["RequireClosingComments"] = s["require_closing_comments"], ["SubContractorInclude"] = s["sub_contractor_include"],
                    ["DefaultToScheduledInProgress"] = s["default_scheduled"]
                } };
            });

            List("selectSeverityRatings", (a, f) => db.Query("SELECT CAST(id AS TEXT) AS i, 'Severity Rating' AS dn, name AS n FROM insp_severity WHERE account_id IN (0, @p0) ORDER BY id", a));
            List("selectContributingFactors", (a, f) => db.Query("SELECT CAST(id AS TEXT) AS i, 'Contributing Factor' AS dn, name AS n FROM insp_factors WHERE account_id IN (0, @p0) ORDER BY id", a));
            List("getrespparty", (a, f) => db.Query("SELECT CAST(id AS TEXT) AS i, name AS n FROM insp_parties WHERE account_id = @p0 ORDER BY name", a));
            const string PartyCustomers = "SELECT CAST(x.party_id AS TEXT) AS i, CAST(x.customer_id AS TEXT) AS c FROM insp_party_customers x JOIN insp_parties p ON p.id = x.party_id WHERE p.account_id = @p0 AND x.kind = @p1";
            List("getresppartycompanyexcludes", (a, f) => db.Query(PartyCustomers, a, "E"));
            List("getresppartycompanyincludes", (a, f) => db.Query(PartyCustomers, a, "I"));

            List("getjobbankgroups", (a, f) => db.Query("SELECT id AS jbg, name AS gn FROM insp_bank_groups WHERE account_id = @p0 ORDER BY name", a));
            List("getjobbankjobs", (a, f) => db.Query(
                "SELECT b.*, COALESCE(c.name, '') AS customer FROM insp_bank_jobs b LEFT JOIN customers c ON c.id = b.customer_id WHERE b.account_id = @p0 " +
                "AND (@p1 = 0 OR b.id = @p1) AND (@p2 = 0 OR b.id IN (SELECT job_id FROM insp_bank_xref WHERE group_id = @p2)) ORDER BY b.id",
                a, Store.Id(f("jobid")), Store.Id(f("jobbankgroupid"))).Select(b => new Dictionary<string, object>
                {
                    ["j"] = b["id"], ["n"] = b["name"], ["c"] = b["customer"], ["cu"] = Store.Text(b["customer_id"]), ["d"] = b["due"], ["desc"] = b["description"],
                    ["dv"] = b["division"], ["l"] = b["location"], ["t"] = b["job_type"], ["jc"] = "", ["s"] = "", ["p"] = "", ["g"] = "", ["mj"] = "0",
                    ["rt"] = b["report_type"], ["m"] = 0, ["pe"] = "N", ["scl"] = "", ["sinp"] = "", ["siURL"] = "", ["sid"] = "", ["pgp"] = "",
                    ["cc"] = "", ["dm"] = "", ["pm"] = "", ["cm"] = "", ["ne"] = "", ["nc"] = "", ["m1"] = "", ["m2"] = ""
                }).ToList());
            List("getjobsjobbankgroupxref", (a, f) => db.Query(
                "SELECT x.job_id AS j, x.group_id AS g FROM insp_bank_xref x JOIN insp_bank_jobs b ON b.id = x.job_id WHERE b.account_id = @p0", a));

            List("getSyncTable", (a, f) => db.Query("SELECT sync_table AS SyncTable, sync_id AS SyncId, account_id AS AccountId, key_value AS KeyValue FROM insp_sync WHERE account_id = @p0 ORDER BY id", a));

            // ---- inspections ----

            List("getjobs", (a, f) => db.Query(
                "SELECT j.*, COALESCE(c.name, '') AS customer FROM insp_jobs j LEFT JOIN customers c ON c.id = j.customer_id WHERE j.account_id = @p0 AND j.deleted = 0 ORDER BY j.id DESC", a)
                .Select(j => WsJob(db, j)).ToList());

            // The inspection's whole checklist: every category of its report type, with each item
            // (instance 0 and the instances added) and what was answered ("" where nothing yet); an
            // ad-hoc inspection (Adhoc) holds only the observations made.
            List("getjobcategoryAndSubCategories", (a, f) => db.Query(
                "SELECT j.id AS mj, c.id AS c, c.name AS n, c.report_type AS r, COALESCE(x.comments, '') AS m, COALESCE(x.ord, 0) AS t FROM insp_categories c " +
                "JOIN insp_jobs j ON j.id = @p0 AND j.account_id = @p1 AND c.report_type = j.report_type LEFT JOIN insp_job_cats x ON x.job_id = j.id AND x.category_id = c.id " +
                "WHERE c.account_id IN (0, @p1) AND c.archived = 0 ORDER BY c.id", Store.Id(f("jobid")), a).Select(c => new Dictionary<string, object>
                {
                    ["mj"] = c["mj"], ["jc"] = c["c"], ["n"] = c["n"], ["r"] = c["r"], ["j"] = c["mj"], ["c"] = c["c"], ["m"] = c["m"], ["i"] = "Y", ["t"] = c["t"],
                    ["subCats"] = db.Query("SELECT s.id AS subcategory_id, s.category_id, s.name, COALESCE(i.ii, 0) AS ii, i.answer, i.yb, i.nb, i.pc, i.fc, i.ic, i.iv, i.ip, i.scl, i.udf_one, i.udf_two, i.im " +
                                           "FROM insp_subcategories s LEFT JOIN insp_job_items i ON i.job_id = @p0 AND i.subcategory_id = s.id " +
                                           "WHERE s.category_id = @p1 AND s.archived = 0 AND (i.job_id IS NOT NULL OR @p2 <> 'Adhoc') ORDER BY s.id, COALESCE(i.ii, 0)",
                                           c["mj"], c["c"], c["r"]).Select(i => new Dictionary<string, object>
                    {
                        ["mj"] = Store.Text(c["mj"]), ["s"] = Store.Text(i["subcategory_id"]), ["c"] = Store.Text(i["category_id"]), ["n"] = i["name"],
                        ["i"] = Store.Text(i["answer"]), ["pi"] = Store.Text(i["answer"]), ["j"] = Store.Text(c["mj"]), ["jc"] = Store.Text(i["category_id"]), ["yb"] = Store.Text(i["yb"]),
                        ["nb"] = Store.Text(i["nb"]), ["p"] = OrZero(i["pc"]), ["f"] = OrZero(i["fc"]), ["op"] = OrZero(i["pc"]),
                        ["of"] = OrZero(i["fc"]), ["m"] = "0", ["t"] = "0", ["u"] = "N", ["hp"] = "", ["ic"] = Store.Text(i["ic"]), ["iv"] = Store.Text(i["iv"]),
                        ["ip"] = OrZero(i["ip"]), ["scl"] = Store.Text(i["scl"]), ["udfOne"] = Store.Text(i["udf_one"]), ["udfTwo"] = Store.Text(i["udf_two"]),
                        ["ii"] = Store.Text(i["ii"]), ["im"] = OrZero(i["im"])
                    }).ToList()
                }).ToList());

            List("getpictures", (a, f) => db.Query(
                "SELECT p.id AS r, p.job_id AS j, CAST(p.user_id AS TEXT) AS u, p.description AS d, '/Uploads/' || p.file AS p, '' AS n, 'N' AS f, p.subcategory_id AS s, 0 AS del, p.ii " +
                "FROM insp_pictures p JOIN insp_jobs j ON j.id = p.job_id WHERE p.job_id = @p0 AND j.account_id = @p1 ORDER BY p.id", Store.Id(f("jobid")), a));

            // A new inspection (jobid 0 or below), or the changes of one of the account's; the reply
            // is its id. addjobPerpetual always makes a new one (a repeat of a perpetual inspection).
            IResult SaveJob(Func<string, string> f, bool alwaysNew)
            {
                var user = User(f);
                if (user == null) return Store.Reply("Invalid UUID");
                var a = Account(user);
                var j = Store.Fields(f("jsonObj"));
                if (j("n").Trim() == "") return Store.Reply("Error~Inspection name required");
                var id = alwaysNew ? 0 : Store.Id(f("jobid"));
                var values = new object[] { j("n"), j("d"), j("l"), j("jt"), j("c"), Store.Id(j("cu")), j("s"), j("p"), j("g"), j("dv"), j("m"), j("r"), j("i"), j("o"),
                                            j("dd"), j("jbjid"), j("ic"), j("pgp"), alwaysNew ? "Y" : "N", DateTime.UtcNow.ToString("o"), a, user["id"], id };
                if (id > 0)
                {
                    if (db.Exec("UPDATE insp_jobs SET name=@p0, description=@p1, location=@p2, job_type=@p3, jc=@p4, customer_id=@p5, s=@p6, p=@p7, g=@p8, division=@p9, " +
                                "manhours=@p10, report_type=@p11, i=@p12, due=@p14, pgp=@p17, changed=@p19 WHERE id=@p22 AND account_id=@p20 AND deleted = 0", values) == 0)
                        return Store.Reply("Error~Inspection not found");
                    return Store.Reply(id);
                }
                return Store.Reply(db.Insert("INSERT INTO insp_jobs (name, description, location, job_type, jc, customer_id, s, p, g, division, manhours, report_type, i, orig_job, " +
                    "due, bank_job, include_ccs, pgp, perpetual, changed, account_id, user_id) VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16,@p17,@p18,@p19,@p20,@p21)", values));
            }
            Post("updatejob", (r, f) => SaveJob(f, false));
            Post("addjobPerpetual", (r, f) => SaveJob(f, true));

            // The account's inspection named by jobid, or null.
            Dictionary<string, object> Job(Dictionary<string, object> user, string jobId)
                => user == null ? null : db.Row("SELECT * FROM insp_jobs WHERE id = @p0 AND account_id = @p1 AND deleted = 0", Store.Id(jobId), Account(user));

            Post("updatejobcomments", (r, f) =>
            {
                var job = Job(User(f), f("jobid"));
                if (job == null) return Store.Reply("Invalid");
                var c = Store.Fields(f("jsonObj"));
                db.Exec("UPDATE insp_jobs SET cc=@p1, dm=@p2, pm=@p3, cm=@p4, ne=@p5, nc=@p6, m1=@p7, m2=@p8 WHERE id=@p0",
                        job["id"], c("c"), c("dm"), c("pm"), c("cm"), c("ne"), c("nc"), c("m"), c("mm"));
                return Store.Reply("OK");
            });

            // rpList: the ids of the inspection's responsible parties, comma-separated.
            Post("updaterespparty", (r, f) =>
            {
                var user = User(f);
                var job = Job(user, f("jobid"));
                if (job == null) return Store.Reply("Invalid");
                db.Exec("DELETE FROM insp_job_parties WHERE job_id = @p0", job["id"]);
                foreach (var party in f("rpList").Split(',', StringSplitOptions.RemoveEmptyEntries))
                    db.Exec("INSERT OR IGNORE INTO insp_job_parties (job_id, party_id) SELECT @p0, id FROM insp_parties WHERE id = @p1 AND account_id = @p2", job["id"], Store.Id(party), Account(user));
                return Store.Reply("OK");
            });

            // The user's defaults for a new inspection: input mode (dm) and report type (dr).
            List("getusersettings", (a, f) => new[] { new Dictionary<string, object>
            {
                ["dm"] = Store.Text(db.Scalar("SELECT input_mode FROM insp_user_settings WHERE user_id = @p0", Store.Id(f("userid"))) ?? "0"),
                ["dr"] = Store.Text(db.Scalar("SELECT report_type FROM insp_user_settings WHERE user_id = @p0", Store.Id(f("userid"))) ?? "")
            } });

            // The inspections a new one may repeat (as getjobs).
            List("getjobsforrepeat", (a, f) => db.Query(
                "SELECT j.*, COALESCE(c.name, '') AS customer FROM insp_jobs j LEFT JOIN customers c ON c.id = j.customer_id WHERE j.account_id = @p0 AND j.deleted = 0 ORDER BY j.id DESC", a)
                .Select(j => WsJob(db, j)).ToList());

            // One inspection to fill a form from: d its description, dd its due date, c its site contact, mo its input mode.
            List("getjob", (a, f) => db.Query(
                "SELECT j.*, COALESCE(c.name, '') AS customer FROM insp_jobs j LEFT JOIN customers c ON c.id = j.customer_id WHERE j.id = @p0 AND j.account_id = @p1 AND j.deleted = 0",
                Store.Id(f("jobid")), a).Select(j =>
                {
                    var ws = WsJob(db, j);
                    ws["d"] = j["description"]; ws["c"] = j["jc"]; ws["mo"] = Store.Text(j["i"]);
                    return ws;
                }).ToList());

            Post("deletejob", (r, f) =>
            {
                var job = Job(User(f), f("jobid"));
                if (job == null) return Store.Reply("Invalid");
                db.Exec("UPDATE insp_jobs SET deleted = 1, changed = @p1 WHERE id = @p0", job["id"], DateTime.UtcNow.ToString("o"));
                return Store.Reply("OK");
            });

            // No plan-room or project-management integration is linked to any account here: no admins.
            List("getPlanGridAdmins", (a, f) => new object[0]);

            // The categories of the inspection's checklist (its report type) with their comments;
            // i: N nothing answered, P partly, G every item answered; t: the category's item count.
            List("jobcat", (a, f) =>
            {
                var job = db.Row("SELECT * FROM insp_jobs WHERE id = @p0 AND account_id = @p1 AND deleted = 0", Store.Id(f("jobid")), a);
                if (job == null) return new object[0];
                return db.Query("SELECT c.id, c.name, c.report_type, COALESCE(x.comments, '') AS m, " +
                                "(SELECT COUNT(*) FROM insp_subcategories s WHERE s.category_id = c.id AND s.archived = 0) AS total, " +
                                "(SELECT COUNT(*) FROM insp_job_items i WHERE i.job_id = @p0 AND i.category_id = c.id AND i.ii = 0 AND i.answer NOT IN ('', 'N')) AS answered " +
                                "FROM insp_categories c LEFT JOIN insp_job_cats x ON x.job_id = @p0 AND x.category_id = c.id " +
                                "WHERE c.account_id IN (0, @p1) AND c.report_type = @p2 AND c.archived = 0 ORDER BY c.id", job["id"], a, job["report_type"])
                    .Select(c => new Dictionary<string, object>
                    {
                        ["mj"] = job["id"], ["jc"] = c["id"], ["n"] = c["name"], ["r"] = c["report_type"], ["j"] = job["id"], ["c"] = c["id"], ["m"] = c["m"],
                        ["i"] = (long)c["answered"] == 0 ? "N" : (long)c["answered"] < (long)c["total"] ? "P" : "G", ["t"] = c["total"]
                    }).ToArray();
            });

            // The items of one category of the inspection: each subcategory (instance 0) and the
            // instances added to it, with what was answered (i N: not yet).
            List("jobsubcat", (a, f) =>
            {
                var job = db.Row("SELECT * FROM insp_jobs WHERE id = @p0 AND account_id = @p1 AND deleted = 0", Store.Id(f("jobid")), a);
                if (job == null) return new object[0];
                return db.Query("SELECT s.id AS s, s.category_id AS c, s.name AS n, COALESCE(i.ii, 0) AS ii, i.answer, i.yb, i.nb, i.pc, i.fc, i.ic, i.iv, i.ip, i.scl, i.udf_one, i.udf_two, i.im, " +
                                "(SELECT COUNT(*) FROM insp_pictures p WHERE p.job_id = @p0 AND p.subcategory_id = s.id AND p.ii = COALESCE(i.ii, 0)) AS photos " +
                                "FROM insp_subcategories s LEFT JOIN insp_job_items i ON i.job_id = @p0 AND i.subcategory_id = s.id " +
                                "WHERE s.category_id = @p1 AND s.archived = 0 ORDER BY s.id, COALESCE(i.ii, 0)", job["id"], Store.Id(f("catid")))
                    .Select(i => new Dictionary<string, object>
                    {
                        ["mj"] = Store.Text(job["id"]), ["j"] = Store.Text(job["id"]), ["s"] = Store.Text(i["s"]), ["c"] = Store.Text(i["c"]), ["jc"] = Store.Text(i["c"]),
                        ["n"] = i["n"], ["i"] = Store.Text(i["answer"]) == "" ? "N" : i["answer"], ["pi"] = "", ["yb"] = Store.Text(i["yb"]) == "" ? "off" : i["yb"],
                        ["nb"] = Store.Text(i["nb"]) == "" ? "off" : i["nb"], ["p"] = OrZero(i["pc"]), ["f"] = OrZero(i["fc"]),
                        ["pc"] = OrZero(i["pc"]), ["fc"] = OrZero(i["fc"]), ["opc"] = OrZero(i["pc"]), ["ofc"] = OrZero(i["fc"]),
                        ["op"] = Store.Text(i["photos"]), ["of"] = "0", ["m"] = Store.Text(job["i"]), ["ic"] = Store.Text(i["ic"]), ["iv"] = Store.Text(i["iv"]),
                        ["ip"] = OrZero(i["ip"]), ["scl"] = Store.Text(i["scl"]), ["udfOne"] = Store.Text(i["udf_one"]),
                        ["udfTwo"] = Store.Text(i["udf_two"]), ["ii"] = Store.Text(i["ii"]), ["im"] = OrZero(i["im"])
                    }).ToArray();
            });

            // The items of the inspection's checklist whose name holds the search text, category by category.
            List("jobsubcatsearch", (a, f) => db.Query(
                "SELECT CAST(c.id AS TEXT) AS c, CAST(c.id AS TEXT) AS jcid, CAST(c.id AS TEXT) AS jc, c.name AS cn, COALESCE(x.comments, '') AS cc, COALESCE(x.comments, '') AS m, s.name AS n " +
                "FROM insp_subcategories s JOIN insp_categories c ON c.id = s.category_id JOIN insp_jobs j ON j.id = @p0 AND j.account_id = @p1 AND j.deleted = 0 " +
                "LEFT JOIN insp_job_cats x ON x.job_id = j.id AND x.category_id = c.id " +
                "WHERE c.report_type = j.report_type AND c.account_id IN (0, @p1) AND c.archived = 0 AND s.archived = 0 AND s.name LIKE '%' || @p2 || '%' ORDER BY c.id, s.id",
                Store.Id(f("jobid")), a, f("search")));

            // The photos of one item (subcatid, instance ii) of the inspection; file: the address below the server.
            List("getsubcatpictures", (a, f) => db.Query(
                "SELECT '/Uploads/' || p.file AS file, p.description AS desc, CAST(p.id AS TEXT) AS jobRecId, CAST(p.subcategory_id AS TEXT) AS s, CAST(p.ii AS TEXT) AS ii, " +
                "CAST(c.category_id AS TEXT) AS c FROM insp_pictures p JOIN insp_jobs j ON j.id = p.job_id LEFT JOIN insp_subcategories c ON c.id = p.subcategory_id " +
                "WHERE p.job_id = @p0 AND j.account_id = @p1 AND p.subcategory_id = @p2 AND p.ii = @p3 ORDER BY p.id",
                Store.Id(f("jobid")), a, Store.Id(f("subcatid")), Store.Id(f("ii"))));

            // One more instance (ii) of an item of the inspection; answers its number. The app sends no
            // device id here: the inspection need only be of the user's account.
            Post("createsubcatinstance", (r, f) =>
            {
                var user = db.Row("SELECT * FROM users WHERE id = @p0", Store.Id(f("userid")));
                var job = user == null ? null : db.Row("SELECT * FROM insp_jobs WHERE id = @p0 AND account_id = @p1 AND deleted = 0", Store.Id(f("jobid")), Account(user));
                var catId = db.Scalar("SELECT category_id FROM insp_subcategories WHERE id = @p0", Store.Id(f("subcatid")));
                if (job == null || catId == null) return Store.Reply("Invalid");
                db.Exec("INSERT OR IGNORE INTO insp_job_items (job_id, subcategory_id, ii, category_id) VALUES (@p0, @p1, 0, @p2)", job["id"], Store.Id(f("subcatid")), catId);
                db.Exec("INSERT INTO insp_job_items (job_id, subcategory_id, ii, category_id) SELECT @p0, @p1, MAX(ii) + 1, @p2 FROM insp_job_items WHERE job_id = @p0 AND subcategory_id = @p1",
                        job["id"], Store.Id(f("subcatid")), catId);
                return Store.Reply(Store.Text(db.Scalar("SELECT MAX(ii) FROM insp_job_items WHERE job_id = @p0 AND subcategory_id = @p1", job["id"], Store.Id(f("subcatid")))));
            });

            // The inspection's score as the app computes it offline: passes over answered items
            // (input mode 1: the counts), less 5 an item rated 4, plus 10 an item rated 5; none when nothing is answered.
            List("getjobsummary", (a, f) =>
            {
                var job = db.Row("SELECT * FROM insp_jobs WHERE id = @p0 AND account_id = @p1 AND deleted = 0", Store.Id(f("jobid")), a);
                if (job == null) return new object[0];
                double pass = 0, fail = 0, stop = 0, bonus = 0;
                foreach (var i in db.Query("SELECT * FROM insp_job_items WHERE job_id = @p0", job["id"]))
                {
                    if (Store.Text(job["i"]) == "1") { pass += Store.Number(Store.Text(i["pc"])); fail += Store.Number(Store.Text(i["fc"])); }
                    else if (Store.Text(i["answer"]) == "P") pass++;
                    else if (Store.Text(i["answer"]) == "F") fail++;
                    if (Store.Text(i["ip"]) == "4") stop++;
                    else if (Store.Text(i["ip"]) == "5") bonus++;
                }
                if (pass + fail == 0) return new object[0];
                var score = Math.Max(0, pass / (pass + fail) * 100 - stop * 5 + bonus * 10);
                return new[] { new Dictionary<string, object> { ["s"] = score.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) } };
            });

            // The free mode's quotas (full accounts: none): ObservationStats "Observations: n of 10 used" (the
            // inspection's answered items), PhotoStats "Photos: n of 5 used" (the inspection's photos),
            // ReportStats "previews~submissions" this month.
            Post("CheckAppModeStats", (r, f) =>
            {
                var user = User(f);
                if (user == null) return Raw("Invalid UUID");
                if (Mode(db, Account(user)) == "F") return Raw(f("setting") == "ReportStats" ? "~" : "");
                var jobId = Store.Id(f("jobid"));
                switch (f("setting"))
                {
                    case "ObservationStats":
                        return Raw($"Observations: {db.Scalar("SELECT COUNT(*) FROM insp_job_items WHERE job_id = @p0 AND answer NOT IN ('', 'N')", jobId)} of 10 used");
                    case "PhotoStats":
                        return Raw($"Photos: {Photos(db, jobId)} of {FreePhotos} used");
                    default:
                        return Raw($"Previews: {Monthly(db, user["id"], "preview")} of {FreeReports} used~Submissions: {Monthly(db, user["id"], "submit")} of {FreeReports} used");
                }
            });

            // The inspection's two signatures (siURL the first, siURLt the second; "" when not signed).
            List("getjobsig", (a, f) =>
            {
                var job = db.Row("SELECT * FROM insp_jobs WHERE id = @p0 AND account_id = @p1 AND deleted = 0", Store.Id(f("jobid")), a);
                return job == null ? new object[0] : new[] { new Dictionary<string, object> { ["siURL"] = Signature(db, job["id"], "11"), ["siURLt"] = Signature(db, job["id"], "22") } };
            });

            // signum 1 (or 11): the first signature, 2 (or 22): the second.
            Post("deleteSignature", (r, f) =>
            {
                var job = Job(User(f), f("jobid"));
                if (job == null) return Store.Reply("Invalid");
                var signum = f("signum").Length == 1 ? f("signum") + f("signum") : f("signum");
                return Store.Reply(db.Exec("DELETE FROM insp_signatures WHERE job_id = @p0 AND signum = @p1", job["id"], signum) > 0 ? "OK" : "");
            });

            // ---- reports ----

            List("getJobReportDefaultsForUser", (a, f) => new[] { new Dictionary<string, object>
            {
                ["custom"] = "", ["tId"] = "1", ["dt"] = "PDF", ["cl"] = "False", ["p"] = "True", ["r"] = "True", ["s"] = "Y"
            } });
            List("getreportforms", (a, f) => db.Query("SELECT CAST(id AS TEXT) AS i, name AS n, t, d, '' AS o, a FROM insp_report_forms ORDER BY id"));
            // The inspector's and the customer's addresses, and the account's CC addresses (j 1: chosen for this inspection).
            List("getreportemailsForJob", (a, f) =>
            {
                var inspector = Store.Text(db.Scalar("SELECT email FROM users WHERE id = @p0", Store.Id(f("userid"))));
                return db.Query("SELECT CAST(c.id AS TEXT) AS id, c.email AS cc, c.name AS ccn, CAST((SELECT COUNT(*) FROM insp_job_ccs x WHERE x.job_id = @p1 AND x.cc_id = c.id) AS TEXT) AS j " +
                                "FROM insp_report_ccs c WHERE c.account_id = @p0 ORDER BY c.id", a, Store.Id(f("jobid")))
                    .Select(c => { c["e"] = inspector; c["c"] = ""; c["f"] = ""; return c; }).ToList();
            });
            // cclist: the chosen CC ids, comma-separated.
            Post("saveemailccsforjob", (r, f) =>
            {
                var job = Job(User(f), f("jobid"));
                if (job == null) return Store.Reply("Invalid");
                db.Exec("DELETE FROM insp_job_ccs WHERE job_id = @p0", job["id"]);
                foreach (var cc in f("cclist").Split(',', StringSplitOptions.RemoveEmptyEntries))
                    db.Exec("INSERT OR IGNORE INTO insp_job_ccs (job_id, cc_id) VALUES (@p0, @p1)", job["id"], Store.Id(cc.Split('~')[0]));
                return Store.Reply("OK");
            });
            // The report of the inspection (jsonObj: [SubmitReport]); what the account requires must
            // be filled in ("Error~Location is required;..."). A preview (ec ending ~preview) answers
            // OK~its address; a submission mails it to the inspector (e), the customer's contact (co), the chosen CCs ("name:address") and typed addresses (icc).
            Post("emailreport", (r, f) =>
            {
                var user = User(f);
                var job = Job(user, f("jobid"));
                if (job == null) return Store.Reply("Invalid");
                var rep = Store.Fields(f("jsonObj"));
                var settings = db.Settings("insp_settings", Account(user));
                var missing = new[] { ("require_location", "location", "Location"), ("require_description", "description", "Description"), ("require_division", "division", "Division") }
                    .Where(x => settings[x.Item1] == "Y" && Store.Text(job[x.Item2]).Trim() == "").Select(x => x.Item3 + " is required;").ToArray();
                if (missing.Length > 0) return Store.Reply("Error~" + string.Join("", missing));
                var preview = rep("ec").EndsWith("~preview");
                var name = "insp_" + job["id"] + "_" + Guid.NewGuid().ToString("N") + ".html";
                System.IO.Directory.CreateDirectory(db.ReportsDir);
                System.IO.File.WriteAllText(System.IO.Path.Combine(db.ReportsDir, name), "<html><body><h1>" + System.Net.WebUtility.HtmlEncode(Store.Text(job["name"])) + "</h1><p>" +
                    System.Net.WebUtility.HtmlEncode(Store.Text(job["description"])) + "</p></body></html>");
                var to = string.Join(",", new[] { rep("e"), rep("co") }.Concat(rep("icc").Split('~', StringSplitOptions.RemoveEmptyEntries))
                    .Select(e => e.Substring(e.LastIndexOf(':') + 1).Trim()).Where(e => e.Contains('@')));
                db.Insert("INSERT INTO insp_reports (user_id, job_id, kind, to_list, sent) VALUES (@p0,@p1,@p2,@p3,@p4)", user["id"], job["id"], preview ? "preview" : "submit", to, DateTime.UtcNow.ToString("o"));
                if (preview) return Store.Reply("OK~https://" + r.Host + "/InspectionReports/" + name);
                db.Mail("inspection report", to, "Inspection report: " + job["name"], rep("ec"), rep("w"), rep("sd"));
                return Store.Reply("OK");
            });
            app.MapGet("/InspectionReports/{name}", (string name) => Program.SendFile(System.IO.Path.Combine(db.ReportsDir, System.IO.Path.GetFileName(name))));
            // The documents that may go with a report: the active ones for the product (as GetActiveSafetyDocs).
            app.MapPost("/SafetyDocs.asmx/GetSafetyDocs", async (HttpRequest request) =>
            {
                var f = await Store.Form(request);
                return Store.Reply(db.Query("SELECT CAST(id AS TEXT) AS Id, name AS FullName, url AS Url FROM safety_docs WHERE active = 1 AND product_id = @p1 AND account_id IN (0, @p0) ORDER BY name",
                                            Store.Id(f("accountId")), Store.Id(f("productId"))));
            });

            // The answers of one category of the inspection (jsonObj: its items, as the sync sends them (answer pi,
            // counts pc/fc) or as the checklist screen does (answer i, counts p/f)), with the category's comments.
            Post("updatesubcatsJobType", (r, f) =>
            {
                var job = Job(User(f), f("jobid"));
                if (job == null) return Store.Reply("Invalid");
                var catId = Store.Id(f("catid"));
                using var items = JsonDocument.Parse(f("jsonObj") == "" ? "[]" : f("jsonObj"));
                string comments = f("comments");
                foreach (var item in items.RootElement.EnumerateArray())
                {
                    string V(string key) => item.TryGetProperty(key, out var v) && v.ValueKind != JsonValueKind.Null ? v.ToString() : "";
                    if (comments == "") comments = V("cm");
                    db.Exec("INSERT OR REPLACE INTO insp_job_items (job_id, subcategory_id, ii, category_id, answer, yb, nb, pc, fc, ic, iv, ip, scl, udf_one, udf_two, im, platform) " +
                            "VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16)",
                            job["id"], Store.Id(V("s")), Store.Id(V("ii")), catId, item.TryGetProperty("i", out _) ? V("i") : V("pi"), V("yb"), V("nb"), V("pc") != "" ? V("pc") : V("p"), V("fc") != "" ? V("fc") : V("f"), V("ic"), V("iv"), V("ip"), V("scl"),
                            V("udfOne"), V("udfTwo"), V("im"), V("pf"));
                }
                db.Exec("INSERT INTO insp_job_cats (job_id, category_id, comments, ord) VALUES (@p0,@p1,@p2,(SELECT COUNT(*) FROM insp_job_cats WHERE job_id = @p0)) " +
                        "ON CONFLICT (job_id, category_id) DO UPDATE SET comments = @p2", job["id"], catId, comments);
                return Store.Reply("OK");
            });

            // A photo (multipart, File) of the inspection: a new one (picrecid 0) or a new file for one. A free
            // account's inspection that holds FreePhotos photos takes no more uploads: the refusal "…!message*".
            PostAsync("updatePhoto", async (r, form) =>
            {
                string F(string key) => (string)form[key] ?? "";
                var job = Job(User(F), F("jobid"));
                var file = form.Files.GetFile("File");
                if (job == null || file == null || file.Length == 0) return Store.Reply("Invalid");
                if (Mode(db, (long)job["account_id"]) == "B" && Photos(db, job["id"]) >= FreePhotos)
                    return Store.Reply($"Limit!The free version keeps {FreePhotos} photos an inspection; upgrade to add more.*");
                var name = await db.Keep(file, "insp_photo", ".jpg");
                if (Store.Id(F("picrecid")) > 0 && db.Exec("UPDATE insp_pictures SET file = @p1, description = @p2 WHERE id = @p0 AND job_id = @p3",
                                                            Store.Id(F("picrecid")), name, F("desc"), job["id"]) > 0)
                    return Store.Reply("OK");
                db.Insert("INSERT INTO insp_pictures (job_id, user_id, description, file, subcategory_id, ii) VALUES (@p0,@p1,@p2,@p3,@p4,@p5)",
                          job["id"], Store.Id(F("userid")), F("desc"), name, Store.Id(F("subcatid")), Store.Id(F("ii")));
                return Store.Reply("OK");
            });

            // A signature (multipart, File) of the inspection; signum 11 the first, 22 the second.
            PostAsync("updateSig", async (r, form) =>
            {
                string F(string key) => (string)form[key] ?? "";
                var job = Job(User(F), F("jobid"));
                var file = form.Files.GetFile("File");
                if (job == null || file == null || file.Length == 0) return Store.Reply("Invalid");
                db.Exec("INSERT OR REPLACE INTO insp_signatures (job_id, signum, file) VALUES (@p0,@p1,@p2)", job["id"], F("signum"), await db.Keep(file, "insp_sig", ".png"));
                return Store.Reply("OK");
            });

            // ---- ad-hoc observations: items of the Adhoc categories (status 1 positive, 2 negative), ic "observation~recommendation" ----

            List("getobs", (a, f) => db.Query(
                "SELECT i.* FROM insp_job_items i JOIN insp_jobs j ON j.id = i.job_id JOIN insp_categories c ON c.id = i.category_id " +
                "WHERE i.job_id = @p0 AND j.account_id = @p1 AND j.deleted = 0 AND c.report_type = 'Adhoc' ORDER BY i.ii DESC", Store.Id(f("jobid")), a).Select(Obs).ToList());

            // obj: [jobobs]; a new one (cid 0) goes to the Adhoc category of its type as the next
            // instance of that category's item. Answers the observations with their keys.
            Post("updateobs", (r, f) =>
            {
                var job = Job(User(f), f("jobid"));
                if (job == null) return Store.Reply("Invalid");
                var saved = new List<Dictionary<string, object>>();
                using var items = JsonDocument.Parse(f("obj") == "" ? "[]" : f("obj"));
                foreach (var item in items.RootElement.EnumerateArray())
                {
                    var o = Store.Fields(item.GetRawText());
                    long catId = Store.Id(o("cid")), subId = Store.Id(o("scid")), ii = Store.Id(o("ii"));
                    if (catId == 0)
                    {
                        catId = db.Scalar("SELECT id FROM insp_categories WHERE report_type = 'Adhoc' AND status = @p0 AND account_id IN (0, @p1) ORDER BY id",
                                          o("pf") == "P" ? "1" : "2", job["account_id"]) is long c ? c : 0;
                        subId = db.Scalar("SELECT MAX(id) FROM insp_subcategories WHERE category_id = @p0", catId) is long s ? s : 0;
                        ii = db.Scalar("SELECT MAX(ii) + 1 FROM insp_job_items WHERE job_id = @p0 AND subcategory_id = @p1", job["id"], subId) is long n ? n : 1;
                    }
                    var positive = o("pf") == "P";
                    db.Exec("INSERT OR REPLACE INTO insp_job_items (job_id, subcategory_id, ii, category_id, answer, yb, nb, pc, fc, ic, iv, ip, scl, udf_one) " +
                            "VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13)", job["id"], subId, ii, catId, o("pf"), positive ? "on" : "off",
                            positive ? "off" : "on", positive ? "1" : "0", positive ? "0" : "1", o("obs") + "~" + o("rec"), o("ic"), o("sr"), o("scl"), o("cf"));
                    saved.Add(Obs(db.Row("SELECT * FROM insp_job_items WHERE job_id = @p0 AND subcategory_id = @p1 AND ii = @p2", job["id"], subId, ii)));
                }
                return Store.Reply(saved);
            });

            Post("deleteobs", (r, f) =>
            {
                var job = Job(User(f), f("jobid"));
                if (job == null) return Store.Reply("Invalid");
                db.Exec("DELETE FROM insp_job_items WHERE job_id = @p0 AND category_id = @p1 AND subcategory_id = @p2 AND ii = @p3", job["id"], Store.Id(f("cid")), Store.Id(f("scid")), Store.Id(f("ii")));
                return Store.Reply("OK");
            });

            // ---- the inspection's photos (picRecId) ----

            // The photo when it is of an inspection of the signed-in user's account.
            Dictionary<string, object> Picture(Func<string, string> f)
            {
                var user = User(f);
                return user == null ? null : db.Row("SELECT p.* FROM insp_pictures p JOIN insp_jobs j ON j.id = p.job_id WHERE p.id = @p0 AND j.account_id = @p1",
                                                    Store.Id(f("picRecId")), Account(user));
            }
            Post("updatePicture", (r, f) => Picture(f) is { } p && db.Exec("UPDATE insp_pictures SET description = @p1 WHERE id = @p0", p["id"], f("desc")) > 0
                ? Store.Reply("OK") : Store.Reply("Invalid"));
            Post("updatePictureSubCatIDV2", (r, f) => Picture(f) is { } p && db.Exec("UPDATE insp_pictures SET subcategory_id = @p1, ii = @p2 WHERE id = @p0",
                                                                                     p["id"], Store.Id(f("subcatid")), Store.Id(f("itemInstance"))) > 0
                ? Store.Reply("OK") : Store.Reply("Invalid"));
            Post("deletePicture", (r, f) => Picture(f) is { } p && db.Exec("DELETE FROM insp_pictures WHERE id = @p0", p["id"]) > 0
                ? Store.Reply("OK") : Store.Reply(""));

            // ---- weather: the reading of the station nearest the position, and the one kept with the inspection ----

            List("getjobwx", (a, f) =>
            {
                double lat = Store.Number(f("lat")), lon = Store.Number(f("lon"));
                var station = db.Query("SELECT * FROM insp_wx_stations").OrderBy(s => Math.Pow((double)s["lat"] - lat, 2) + Math.Pow((double)s["lon"] - lon, 2)).FirstOrDefault();
                var job = db.Row("SELECT wx FROM insp_jobs WHERE id = @p0 AND account_id = @p1 AND deleted = 0", Store.Id(f("jobid")), a);
                if (station == null || job == null) return new object[0];
                var kept = Store.Fields(Store.Text(job["wx"]));
                return new[] { new Dictionary<string, object>
                {
                    ["c"] = station["city"], ["s"] = station["state"], ["wxtime"] = station["observed"], ["wxdesc"] = station["description"], ["wxicon"] = "",
                    ["wxtemp"] = station["temp"], ["wxwindchill"] = station["windchill"], ["wxheatindex"] = station["heatindex"], ["wxhumidity"] = station["humidity"],
                    ["wxwinddir"] = station["wind_dir"], ["wxwindspeed"] = station["wind_speed"], ["wxwindgust"] = station["wind_gust"], ["saveddatetime"] = kept("saveddatetime"),
                    ["sone"] = station["code"], ["stwo"] = "", ["sthree"] = "", ["savedwxcity"] = kept("city"), ["savedwxstate"] = kept("state"), ["savedwxtime"] = kept("timestamp"),
                    ["savedwxdesc"] = kept("desc"), ["savedwxicon"] = kept("icon"), ["savedwxtemp"] = kept("temp"), ["savedwxwindchill"] = kept("windchill"),
                    ["savedwxheatindex"] = kept("heatindex"), ["savedwxhumidity"] = kept("humidity"), ["savedwxwindgust"] = kept("windgust")
                } };
            });
            // jsonWx: the reading to keep with the inspection ("" removes it). The app sends no device
            // id here: the inspection need only be of the user's account.
            Post("UpdateJobWx", (r, f) =>
            {
                var user = db.Row("SELECT * FROM users WHERE id = @p0", Store.Id(f("userid")));
                return user != null && db.Exec("UPDATE insp_jobs SET wx = @p2 WHERE id = @p0 AND account_id = @p1 AND deleted = 0", Store.Id(f("jobid")), Account(user), f("jsonWx")) > 0
                    ? Store.Reply("OK") : Store.Reply("Invalid");
            });
        }

        /// <summary>An ad-hoc observation (an item of an Adhoc category) as the clients' jobobs reads it.</summary>
        static Dictionary<string, object> Obs(Dictionary<string, object> i)
        {
            var text = Store.Text(i["ic"]).Split('~');
            return new Dictionary<string, object>
            {
                ["jcid"] = "0", ["cid"] = Store.Text(i["category_id"]), ["scid"] = Store.Text(i["subcategory_id"]), ["ii"] = Store.Text(i["ii"]), ["obs"] = text[0], ["obsd"] = text[0],
                ["rec"] = text.Length > 1 ? text[1] : "", ["pf"] = i["answer"], ["ic"] = i["iv"], ["sr"] = i["ip"], ["cf"] = i["udf_one"], ["scl"] = i["scl"]
            };
        }

        /// <summary>A count or rating as the clients parse it: "0" where none is stored.</summary>
        static object OrZero(object value) => Store.Text(value) == "" ? "0" : value;

        /// <summary>The photos the inspection holds.</summary>
        static long Photos(Store db, object jobId) => (long)db.Scalar("SELECT COUNT(*) FROM insp_pictures WHERE job_id = @p0", jobId);

        /// <summary>Photos a free account's inspection may keep (CheckAppModeStats' PhotoStats).</summary>
        public const int FreePhotos = 5;

        /// <summary>Previews and submissions a free account may make a month.</summary>
        public const int FreeReports = 3;

        /// <summary>The user's reports of the kind (preview, submit) this month.</summary>
        static object Monthly(Store db, object userId, string kind) => db.Scalar(
            "SELECT COUNT(*) FROM insp_reports WHERE user_id = @p0 AND kind = @p1 AND substr(sent, 1, 7) = @p2", userId, kind, DateTime.UtcNow.ToString("yyyy-MM"));

        /// <summary>The account's mode: F (full) only where a row says so; B (free) otherwise.</summary>
        public static string Mode(Store db, long accountId) => Store.Text(db.Scalar("SELECT mode FROM insp_accounts WHERE account_id = @p0", accountId)) == "F" ? "F" : "B";

        static long SyncId(Store db, long accountId, string table) => db.Scalar("SELECT MAX(sync_id) FROM insp_sync WHERE account_id = @p0 AND sync_table = @p1", accountId, table) is long id ? id : 0;

        static List<Dictionary<string, object>> SubCategories(Store db, long categoryId, long syncId) => db.Query(
            "SELECT s.id AS s, s.category_id AS c, c.report_type AS r, s.name AS sn, s.status AS ss, s.standard AS nr FROM insp_subcategories s JOIN insp_categories c ON c.id = s.category_id " +
            "WHERE s.category_id = @p0 AND s.archived = 0 AND s.sync_id > @p1 ORDER BY s.id", categoryId, syncId);

        /// <summary>An inspection as the clients' wsJobs reads it (every value text; d the due date MM-dd-yyyy).</summary>
        static Dictionary<string, object> WsJob(Store db, Dictionary<string, object> j) => new Dictionary<string, object>
        {
            ["j"] = Store.Text(j["id"]), ["n"] = j["name"], ["c"] = j["customer"], ["cu"] = Store.Text(j["customer_id"]), ["d"] = j["due"], ["dd"] = j["due"],
            ["desc"] = j["description"], ["l"] = j["location"], ["t"] = j["job_type"], ["jc"] = j["jc"], ["s"] = j["s"], ["p"] = j["p"], ["g"] = j["g"],
            ["dv"] = j["division"], ["e"] = "", ["f"] = "", ["rt"] = j["report_type"], ["m"] = j["i"], ["mo"] = "", ["mj"] = j["manhours"],
            ["cc"] = j["cc"], ["dm"] = j["dm"], ["pm"] = j["pm"], ["cm"] = j["cm"], ["ne"] = j["ne"], ["nc"] = j["nc"], ["m1"] = j["m1"], ["m2"] = j["m2"],
            ["pe"] = j["perpetual"], ["ss"] = "", ["lat"] = "", ["lon"] = "", ["sa"] = "",
            ["scl"] = string.Join("^", db.Query("SELECT p.id, p.name FROM insp_job_parties x JOIN insp_parties p ON p.id = x.party_id WHERE x.job_id = @p0 ORDER BY p.name", j["id"])
                                         .Select(p => p["id"] + "~" + p["name"])),
            ["sinp"] = Signature(db, j["id"], "11"), ["siURL"] = "", ["sid"] = "", ["pgp"] = j["pgp"], ["wx"] = "", ["joborigid"] = Store.Text(j["orig_job"])
        };

        static string Signature(Store db, object jobId, string signum) => db.Scalar("SELECT file FROM insp_signatures WHERE job_id = @p0 AND signum = @p1", jobId, signum) is string file ? "/Uploads/" + file : "";

        /// <summary>The clients' WebServiceResponse (ResponseCode an HTTP status number).</summary>
        static Dictionary<string, object> Response(int code, string header, string message, string data) => new Dictionary<string, object>
        {
            ["ResponseCode"] = code, ["MessageHeader"] = header, ["ResponseMessage"] = message, ["ResponseData"] = data
        };

        /// <summary>The clients' HttpResponse&lt;T&gt; (ResponseCode "200" / "400" as text).</summary>
        static Dictionary<string, object> Coded(string code, string header, string message, object data) => new Dictionary<string, object>
        {
            ["ResponseCode"] = code, ["MessageHeader"] = header, ["ResponseMessage"] = message, ["ResponseData"] = data
        };

        /// <summary>A bare word in the envelope, for the clients that compare the text itself (e.g. Valid).</summary>
        static IResult Raw(string text) => Results.Text("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<string xmlns=\"http://tempuri.org/\">" + text + "</string>",
                                                         "text/xml; charset=utf-8", Encoding.UTF8);
    }
}
