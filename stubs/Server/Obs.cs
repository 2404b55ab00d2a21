// Stand-in for the app's back end: the endpoints of the Obs module (003, PelvoLor) on
// Observations.asmx (any host; the client's base is https://auth.obsportal.example/). Settings and
// lists (location groups, locations, job bank, categories, causes, responsible parties) are seeded;
// observations, their photos and places are stored as they are sent, and the counts come from them.
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static class Obs
    {
        /// <summary>
        /// obs_settings: one row an account (a missing row reads as the defaults below); obs_items:
        /// the lists, kind facility_group, facility, job_group, job (parent_id: the group), category,
        /// cause, rp_location, rp_job, rp_customer (parent_id: the location, job or customer);
        /// account_id 0 stands for every account. observations: status U (saved) or S (sent), data
        /// the client's Update record as last sent, obs_date its day (yyyy-MM-dd).
        /// </summary>
        public const string Schema = @"
CREATE TABLE IF NOT EXISTS obs_settings (account_id INTEGER PRIMARY KEY, aer TEXT DEFAULT '', aef TEXT DEFAULT '', upn TEXT DEFAULT 'Y',
  uc TEXT DEFAULT 'N', usr TEXT DEFAULT 'Y', uat TEXT DEFAULT 'Y', ujb TEXT DEFAULT 'N', se TEXT DEFAULT 'N', sel TEXT DEFAULT '',
  ugl TEXT DEFAULT 'N', uolrp TEXT DEFAULT 'N', photos INTEGER DEFAULT 1);
CREATE TABLE IF NOT EXISTS obs_items (id INTEGER PRIMARY KEY, account_id INTEGER, kind TEXT, parent_id INTEGER DEFAULT 0, name TEXT);
CREATE TABLE IF NOT EXISTS observations (id INTEGER PRIMARY KEY, account_id INTEGER, user_id INTEGER, status TEXT DEFAULT 'U',
  data TEXT, obs_date TEXT, saved TEXT, sent TEXT, lat REAL, lon REAL);
CREATE TABLE IF NOT EXISTS obs_photos (id INTEGER PRIMARY KEY, observation_id INTEGER, file TEXT, uploaded TEXT);
";

        const string Service = "/Observations.asmx/";

        public static void Map(WebApplication app, Store db)
        {
            Logins.Map(app, db, "/Observations.asmx", "obs", "o");

            void Post(string op, Func<HttpRequest, Func<string, string>, IResult> handle)
                => app.MapPost(Service + op, async (HttpRequest request) => handle(request, await Store.Form(request)));
            long Account(Func<string, string> f) => Store.Id(f("accountid"));

            Post("GetMenu", (r, f) => Store.Reply(db.Menu("obs")));
            Post("GetAds", (r, f) => Store.Reply(new object[0]));
            Post("CreateObservationAccount", (r, f) => Store.Reply(Logins.Register(db, f("jsonObj"))));
            Post("DeleteAccount", (r, f) => Store.Reply(Logins.RequestDeletion(db, r, Store.Id(f("obsuserid"))) ? "Success" : "error"));

            Post("GetAccountSettings", (r, f) =>
            {
                var account = db.Row("SELECT * FROM accounts WHERE id = @p0", Account(f));
                if (account == null) return Store.Reply(new object[0]);
                var s = Settings(db, Account(f));
                return Store.Reply(new[] { new Dictionary<string, object>
                {
                    ["aer"] = s["aer"], ["aef"] = s["aef"], ["ae"] = Store.Text(account["email"]), ["an"] = Store.Text(account["name"]),
                    ["upn"] = s["upn"], ["uc"] = s["uc"], ["usr"] = s["usr"], ["uat"] = s["uat"], ["ujb"] = s["ujb"],
                    ["uco"] = Store.Text(account["use_company"]), ["se"] = s["se"], ["sel"] = s["sel"], ["ugl"] = s["ugl"], ["uolrp"] = s["uolrp"]
                } });
            });

            // "Invalid" (no photos on this account's observations) or "Valid".
            Post("GetPhotoControlFlag", (r, f) => Store.Reply(Settings(db, Account(f))["photos"] == "1" ? "Valid" : "Invalid"));

            // The user's sent observations of today, of this week (from Sunday) and of this month, by the observation's day.
            Post("GetObsSummary", (r, f) =>
            {
                var today = DateTime.Now.Date;
                return Store.Reply(db.Query(
                    "SELECT COUNT(*) FILTER (WHERE obs_date = @p1) AS today, COUNT(*) FILTER (WHERE obs_date >= @p2) AS week, COUNT(*) FILTER (WHERE obs_date >= @p3) AS month " +
                    "FROM observations WHERE user_id = @p0 AND status = 'S' AND obs_date <= @p1",
                    Store.Id(f("userId")), Day(today), Day(today.AddDays(-(int)today.DayOfWeek)), Day(today.AddDays(1 - today.Day))));
            });

            // ---- lists ----

            // The group lists start with "All" (0); the client shows it in its own language.
            string All(string id, string name) => $"SELECT '0' AS {id}, 'All' AS {name} UNION ALL ";
            Post("GetFacilityGroups", (r, f) => Store.Reply(Items(db, All("g", "gn"), "g", "gn", Account(f), "facility_group", -1, "")));
            Post("getjobbankgroups", (r, f) => Store.Reply(Items(db, All("jbg", "gn"), "jbg", "gn", Account(f), "job_group", -1, "")));
            Post("GetFacilitiesByGroup", (r, f) => Store.Reply(Items(db, "", "f", "fn", Account(f), "facility", Store.Id(f("facilityGroupId")), f("search"))));
            Post("getjobbankjobs", (r, f) => Store.Reply(Items(db, "", "j", "n", Account(f), "job", Store.Id(f("jobbankgroupid")), "")));
            Post("GetCustomerGroups", (r, f) => Store.Reply(db.CustomerGroups(Account(f))));
            Post("GetCustomers", (r, f) => Store.Reply(db.Customers(Account(f), Store.Id(f("customerGroupId")))));
            Post("GetCategories", (r, f) => Store.Reply(Items(db, "", "c", "cn", Account(f), "category", -1, "")));
            Post("GetCauses", (r, f) => Store.Reply(Items(db, "", "c", "cn", Account(f), "cause", -1, "")));
            // The parties responsible for the chosen location, job or customer, filtered by the search text.
            Post("GetLocationResponsibleParties", (r, f) => Store.Reply(Items(db, "", "ResponsiblePartyId", "ResponsiblePartyName", Account(f), "rp_location", Store.Id(f("locationId")), f("search"), true)));
            Post("GetJobBankResponsibleParties", (r, f) => Store.Reply(Items(db, "", "ResponsiblePartyId", "ResponsiblePartyName", Account(f), "rp_job", Store.Id(f("jobId")), f("search"), true)));
            Post("GetInspectionCompanyResponsibleParties", (r, f) => Store.Reply(Items(db, "", "ResponsiblePartyId", "ResponsiblePartyName", Account(f), "rp_customer", Store.Id(f("customerId")), f("search"), true)));

            // ---- observations ----

            // Update: observationId 0 with jsonObj [Update] stores a new observation, else the
            // user's unsent one is changed; Send (jsonObj Update) stores it as sent and mails the
            // account when its settings say so. The reply is the observation's id, or "Invalid".
            Post("ObsUpdateAndSend", (r, f) =>
            {
                var userId = Store.Id(f("userId"));
                var id = Store.Id(f("observationId"));
                bool send = f("updateOrSend") == "Send";
                if (!send && f("updateOrSend") != "Update") return Store.Reply("Invalid");
                var record = Store.Fields(f("jsonObj"));
                var now = DateTime.Now.ToString("s");
                if (!send && id == 0)
                    return Store.Reply(db.Insert("INSERT INTO observations (account_id, user_id, status, data, obs_date, saved) VALUES (@p0,@p1,'U',@p2,@p3,@p4)",
                                                 Account(f), userId, f("jsonObj"), ObsDay(record), now));
                if (db.Scalar("SELECT id FROM observations WHERE id = @p0 AND user_id = @p1 AND status = 'U'", id, userId) == null)
                    return Store.Reply("Invalid");
                db.Exec("UPDATE observations SET data = @p1, obs_date = @p2, status = @p3, saved = @p4, sent = @p5 WHERE id = @p0",
                        id, f("jsonObj"), ObsDay(record), send ? "S" : "U", now, send ? now : null);
                var settings = Settings(db, Account(f));
                if (send && settings["se"] == "Y")
                {
                    var to = settings["aer"] != "" ? settings["aer"] : Store.Text(db.Scalar("SELECT email FROM accounts WHERE id = @p0", Account(f)));
                    db.Mail("observation", to, "New observation " + id, record("observation") + "\n" + record("obsDateTime") + " " + record("timeZone") + "\n" + record("location"));
                }
                return Store.Reply(id);
            });

            // Multipart: the account fields, observationid and the photo in part "File".
            app.MapPost(Service + "FileUpload", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var photo = form.Files["File"];
                var id = db.Scalar("SELECT id FROM observations WHERE id = @p0 AND user_id = @p1", Store.Id(form["observationid"]), Store.Id(form["userId"]));
                if (photo == null || id == null) return Store.Reply(false, 400);
                db.Insert("INSERT INTO obs_photos (observation_id, file, uploaded) VALUES (@p0,@p1,@p2)", id, await db.Keep(photo, "obs", ".jpg"), DateTime.Now.ToString("s"));
                return Store.Reply(true);
            });

            Post("ObsSaveGeo", (r, f) =>
                db.Exec("UPDATE observations SET lat = @p2, lon = @p3 WHERE id = @p0 AND user_id = @p1", Store.Id(f("obsId")), Store.Id(f("userId")), Store.Number(f("Lat")), Store.Number(f("Lon"))) == 1
                    ? Store.Reply(true) : Store.Reply(false, 400));
        }

        static Dictionary<string, string> Settings(Store db, long accountId) => db.Settings("obs_settings", accountId);

        /// <summary>
        /// One list: head (the "All" row, or ""), then the account's items (and those of every
        /// account) of the kind under parent (-1: any; 0 for a group: every group), whose name
        /// holds the search text; of responsible parties (exact) only the parent's own.
        /// </summary>
        static List<Dictionary<string, object>> Items(Store db, string head, string id, string name, long accountId, string kind, long parent, string search, bool exact = false)
            => db.Query(head + $"SELECT * FROM (SELECT CAST(id AS TEXT) AS {id}, name AS {name} FROM obs_items WHERE account_id IN (0, @p0) AND kind = @p1 " +
                        "AND (@p2 = -1 OR parent_id = @p2 OR (@p2 = 0 AND @p4 = 0)) AND instr(lower(name), lower(@p3)) > 0 ORDER BY name)",
                        accountId, kind, parent, search ?? "", exact ? 1 : 0);

        static string Day(DateTime day) => day.ToString("yyyy-MM-dd");

        /// <summary>The observation's day from its obsDateTime ("MM/dd/yyyy HH:mm tt") or dateTime; today when neither reads.</summary>
        static string ObsDay(Func<string, string> record)
        {
            var first = record("obsDateTime").Split(' ')[0];
            if (DateTime.TryParseExact(first, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day)
                || DateTime.TryParse(record("dateTime"), out day) || DateTime.TryParse(record("dateTime"), CultureInfo.InvariantCulture, DateTimeStyles.None, out day))
                return Day(day);
            return Day(DateTime.Now);
        }
    }
}
