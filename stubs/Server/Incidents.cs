// Stand-in for the app's back end: the endpoints of the Incidents module (002, SafetyIncidents) on
// Incidents.asmx (login.hazardlog.example; its customer lists are mapped in Forms.cs), the body
// images and the incident reports. The lookup lists, body locations and their features are seeded;
// incidents, every section's answers, photos, people, signatures and recordings are stored as sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static class Incidents
    {
        /// <summary>
        /// incident_items: the lookup lists by kind (value: what the client sends back; account_id
        /// 0: every account): type (values are the client's IncidentType numbers), workday,
        /// location_group, location (parent: the group), gl, injury, illness, cause, treatment,
        /// vehicle_type, heading, intention, damage, estimate, condition, behavior (parent: the
        /// incident type, '' for all), accident1..accident10 (the accident condition types), udf
        /// (value 1-20, parent: the incident type or ''). incident_choices: what an incident has
        /// ticked in a list. incidents.data: the incident's fields under the client's Incident keys.
        /// </summary>
        public const string Schema = @"
CREATE TABLE IF NOT EXISTS incident_settings (account_id INTEGER PRIMARY KEY, aer TEXT DEFAULT '', aef TEXT DEFAULT '',
  ugl TEXT DEFAULT 'N', force_logout TEXT DEFAULT 'N', dvr TEXT DEFAULT 'N');
CREATE TABLE IF NOT EXISTS incident_items (id INTEGER PRIMARY KEY, account_id INTEGER DEFAULT 0, kind TEXT, value TEXT,
  parent TEXT DEFAULT '', name TEXT, ord INTEGER DEFAULT 0);
CREATE TABLE IF NOT EXISTS injury_locations (id INTEGER PRIMARY KEY, view TEXT, name TEXT, row INTEGER, col INTEGER, w REAL, h REAL);
CREATE TABLE IF NOT EXISTS injury_features (id INTEGER PRIMARY KEY, location_id INTEGER, name TEXT);
CREATE TABLE IF NOT EXISTS incidents (id INTEGER PRIMARY KEY, account_id INTEGER, user_id INTEGER, type INTEGER, name TEXT,
  status TEXT DEFAULT 'O', data TEXT DEFAULT '{}', created TEXT, changed TEXT, submitted TEXT);
CREATE TABLE IF NOT EXISTS incident_choices (incident_id INTEGER, kind TEXT, value TEXT, selected TEXT, PRIMARY KEY (incident_id, kind, value));
CREATE TABLE IF NOT EXISTS incident_photos (id INTEGER PRIMARY KEY, incident_id INTEGER, type INTEGER, descr TEXT, file TEXT, uploaded TEXT);
CREATE TABLE IF NOT EXISTS incident_people (id INTEGER PRIMARY KEY, incident_id INTEGER, type INTEGER, data TEXT, signature TEXT, audio TEXT);
";

        const string Service = "/Incidents.asmx/";

        /// <summary>A one-pixel PNG: the picture of every body location.</summary>
        static readonly byte[] BodyImage = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAQAAAC1HAwCAAAAC0lEQVR42mNkYAAAAAYAAjCB0C8AAAAASUVORK5CYII=");

        /// <summary>
        /// The section saves: for each endpoint the jsonObj fields it takes, "field=key" (kept
        /// under the Incident key), "field:kind" (an "id~1,id~0" list of ticks) or "field!kind"
        /// (the one chosen item of the list).
        /// </summary>
        static readonly Dictionary<string, string> Updates = new Dictionary<string, string>
        {
            ["UpdateIncidentStepTwo"] = "activityBefore=ab description=d witnesses=wit " + string.Join(" ", Enumerable.Range(1, 20).Select(n => $"UDF{n}=UDF{n}Value")),
            ["UpdateIncidentsGL"] = "desc=d extent=extentOfDamage GLStatus=GLStatus GLTypesList:gl",
            ["UpdateIncidentInjury"] = "injuryTypesList:injury injuryTypeDesc=itd whatHarmed=wh",
            ["UpdateIncidentIllness"] = "illnessTypesList:illness illnessCausesList:cause illness=itd whatHarmed=wh",
            ["UpdateIncidentTreatment"] = "treatmentTypesList:treatment detail=tde facility=tf address=ta city=tc state=ts zip=tz doctor=td",
            ["UpdateIncidentVehicleOneAndTwo"] = "vehicleTypeId!vehicle_type driverHeadingId!heading driverIntensionId!intention vehicleSpeed=vehicleSpeed " +
                                                 "vehicleDamageId!damage vehicleDamageDesc=vehicleDamageDesc vehicleDamageEstimate!estimate propertyDamageId=propertyDamageId propertyDamageDesc=propertyDamageDesc",
            ["UpdateIncidentVehicleThree"] = "accidentOccuredId!accident10 weatherCondId!accident1 roadTypeId!accident2 roadSurfaceId!accident3 roadConditionId!accident4 " +
                                             "roadCharacterId!accident5 lightConditionsId!accident6 trafficControlId!accident9 accidentDesc=accidentDesc",
            ["UpdateIncidentConditions"] = "conditionsList:condition detail=wuc",
            ["UpdateIncidentBehaviors"] = "behaviorsList:behavior detail=wub",
        };

        /// <summary>The step-one fields; dateTime ("MM/dd/yyyy hh:mm tt") is kept as da and ti.</summary>
        const string StepOne = "who=w person=p workday=wd workdaydetails=wdd locationId=lid location=l customerId=cid accidentLocation=accidentLocation " +
                               "accidentCity=accidentCity accidentState=accidentState incidentDateTime=IncidentDateTime incidentTimeZone=IncidentDateTimeTimeZone " +
                               "incidentDateTimeOffset=IncidentDateTimeOffset createdDateTime=CreatedDateTime createdDateTimeOffset=CreatedDateTimeOffset " +
                               "createdDateTimeTimeZone=CreatedDateTimeTimeZone division=division community=community";

        /// <summary>The typed lists the sections load: kind, the client's id and name keys.</summary>
        static readonly Dictionary<string, (string Kind, string Id, string Name)> Lists = new Dictionary<string, (string, string, string)>
        {
            ["GetGLTypes"] = ("gl", "t", "n"), ["GetInjuryTypes"] = ("injury", "i", "n"), ["GetIllnessTypes"] = ("illness", "i", "n"),
            ["GetIllnessCauses"] = ("cause", "i", "n"), ["GetTreatmentTypes"] = ("treatment", "t", "n"), ["GetVehicleTypes"] = ("vehicle_type", "vtid", "vt"),
            ["GetVehicleHeadings"] = ("heading", "vhid", "vh"), ["GetVehicleIntensions"] = ("intention", "viid", "vi"), ["GetVehicleDamages"] = ("damage", "vdid", "vd"),
            ["GetDamageEstimates"] = ("estimate", "deid", "de"), ["GetConditions"] = ("condition", "c", "n"),
        };

        public static void Map(WebApplication app, Store db)
        {
            Logins.Map(app, db, "/Incidents.asmx", "incidents", "i");

            void Post(string op, Func<HttpRequest, Func<string, string>, IResult> handle)
                => app.MapPost(Service + op, async (HttpRequest request) => handle(request, await Store.Form(request)));
            long Account(Func<string, string> f) => Store.Id(f("accountId"));
            long User(Func<string, string> f) => Store.Id(f("incidentUserId"));
            // The user's incident named by incidentId (open ones only when open is set), or null.
            Dictionary<string, object> Incident(Func<string, string> f, bool open = false) => db.Row(
                "SELECT * FROM incidents WHERE id = @p0 AND user_id = @p1 AND status <> 'D' AND (@p2 = 0 OR status = 'O')", Store.Id(f("incidentId")), User(f), open ? 1 : 0);

            Post("GetMenu", (r, f) => Store.Reply(db.Menu("incidents")));
            Post("CreateIncidentsAccount", (r, f) => Store.Reply(Logins.Register(db, f("jsonObj"))));
            Post("DeleteAccount", (r, f) => Store.Reply(Logins.RequestDeletion(db, r, Store.Id(f("incidentUserId")))
                ? new Dictionary<string, object> { ["ResponseCode"] = "200", ["MessageHeader"] = "Account", ["ResponseMessage"] = "The request to delete the account was sent." }
                : new Dictionary<string, object> { ["ResponseCode"] = "400", ["MessageHeader"] = "Account", ["ResponseMessage"] = "No such user." }));

            Post("GetAccountSettingsNew", (r, f) =>
            {
                var account = db.Row("SELECT * FROM accounts WHERE id = @p0", Account(f));
                if (account == null) return Store.Reply(new object[0]);
                var s = db.Settings("incident_settings", Account(f));
                return Store.Reply(new[] { new Dictionary<string, object>
                {
                    ["aer"] = s["aer"], ["aef"] = s["aef"], ["an"] = Store.Text(account["name"]), ["uco"] = Store.Text(account["use_company"]),
                    ["ugl"] = s["ugl"], ["forceLogout"] = s["force_logout"], ["dvr"] = s["dvr"]
                } });
            });

            // ---- lists ----

            Post("GetIncidentTypesByAccountId", (r, f) => Store.Reply(Items(db, "v", "n", Account(f), "type", null, "")));
            Post("GetWorkday", (r, f) => Store.Reply(Items(db, "v", "n", Account(f), "workday", null, "")));
            // "All" (0) first; the client shows it in its own language.
            Post("GetLocationGroups", (r, f) => Store.Reply(new[] { new Dictionary<string, object> { ["g"] = "0", ["gn"] = "All" } }
                                                              .Concat(Items(db, "g", "gn", Account(f), "location_group", null, ""))));
            // locationGroupId 0: the locations of every group; search: a part of the name.
            Post("GetLocationsByGroup", (r, f) => Store.Reply(Items(db, "f", "fn", Account(f), "location", f("locationGroupId") is "" or "0" ? null : f("locationGroupId"), f("search"))));

            foreach (var list in Lists)
                Post(list.Key, (r, f) => Store.Reply(Choices(db, list.Value.Id, list.Value.Name, Account(f), list.Value.Kind, null, Store.Id(f("incidentId")))));
            Post("GetAccidentConditions", (r, f) => Store.Reply(Choices(db, "v", "t", Account(f), "accident" + Store.Id(f("typeId")), null, Store.Id(f("incidentId")))));
            Post("GetBehaviorsByIncidentType", (r, f) => Store.Reply(Choices(db, "b", "n", Account(f), "behavior", f("incidentTypeId"), Store.Id(f("incidentId")))));

            // The names of the 20 user-defined fields for the incident type ("" for a field not used).
            Post("GetAccountSettingUDFs", (r, f) =>
            {
                var names = Enumerable.Range(1, 20).ToDictionary(n => $"UDF{n}Name", n => (object)"");
                foreach (var udf in Items(db, "v", "n", Account(f), "udf", f("incidentTypeId"), ""))
                    names[$"UDF{udf["v"]}Name"] = udf["n"];
                return Store.Reply(new[] { names });
            });

            // ---- incidents ----

            // incidentId 0: the user's incidents, newest first; else that one incident.
            Post("GetIncidents", (r, f) => Store.Reply(db.Query(
                "SELECT * FROM incidents WHERE user_id = @p0 AND status <> 'D' AND (@p1 = 0 OR id = @p1) ORDER BY id DESC", User(f), Store.Id(f("incidentId")))
                .Select(Fields)));

            // A new incident (incidentId 0) or the user's open one changed; the reply is its id.
            Post("UpdateIncidentStepOne", (r, f) =>
            {
                var message = Store.Fields(f("jsonObj"));
                var now = DateTime.Now.ToString("s");
                long id = Store.Id(f("incidentId"));
                if (id == 0)
                    id = db.Insert("INSERT INTO incidents (account_id, user_id, type, name, status, created, changed) VALUES (@p0,@p1,@p2,@p3,'O',@p4,@p4)",
                                   Account(f), User(f), Store.Id(message("type")), message("name"), now);
                else if (Incident(f, true) == null)
                    return Store.Reply("The incident was not found or is closed.");
                var incident = db.Row("SELECT * FROM incidents WHERE id = @p0", id);
                var data = Data(incident);
                Take(db, id, data, StepOne, message);
                var when = message("dateTime").Trim();
                int space = when.IndexOf(' ');
                data["da"] = space < 0 ? when : when.Substring(0, space);
                data["ti"] = space < 0 ? "" : when.Substring(space + 1);
                db.Exec("UPDATE incidents SET type = @p1, name = @p2, data = @p3, changed = @p4 WHERE id = @p0",
                        id, Store.Id(message("type")), message("name"), JsonSerializer.Serialize(data), now);
                return Store.Reply(id);
            });

            // The other sections' saves: "" (step two: the id) when stored, else the reason.
            foreach (var update in Updates)
                Post(update.Key, (r, f) =>
                {
                    var incident = Incident(f, true);
                    if (incident == null) return Store.Reply("The incident was not found or is closed.");
                    var data = Data(incident);
                    Take(db, (long)incident["id"], data, update.Value, Store.Fields(f("jsonObj")));
                    db.Exec("UPDATE incidents SET data = @p1, changed = @p2 WHERE id = @p0", incident["id"], JsonSerializer.Serialize(data), DateTime.Now.ToString("s"));
                    return Store.Reply(update.Key == "UpdateIncidentStepTwo" ? Store.Text(incident["id"]) : "");
                });

            Post("DeleteIncident", (r, f) =>
            {
                var incident = Incident(f, true);
                if (incident == null) return Store.Reply("The incident was not found or is closed.");
                db.Exec("UPDATE incidents SET status = 'D', changed = @p1 WHERE id = @p0", incident["id"], DateTime.Now.ToString("s"));
                return Store.Reply("OK");
            });

            Post("GetSummary", (r, f) =>
            {
                var incident = Incident(f);
                return Store.Reply(incident == null ? new object[0] : new[] { Summary(db, incident) });
            });

            // preview 1: "OK~" and the report's address; preview 0: the open incident is closed
            // (C) with the report times of jsonObj, the report is mailed, and the same reply.
            Post("SubmitIncident", (r, f) =>
            {
                var incident = Incident(f);
                if (incident == null) return Store.Reply("The incident was not found.");
                var report = "https://" + r.Host + "/IncidentReports/" + incident["id"] + ".html";
                if (f("preview") == "1") return Store.Reply("OK~" + report);
                if (Store.Text(incident["status"]) != "O") return Store.Reply("The incident was already submitted.");
                var times = Store.Fields(f("jsonObj"));
                var data = Data(incident);
                data["ReportDateTime"] = times("ReportDateTime");
                data["ReportDateTimeTimeZone"] = times("ReportTimeZoneName");
                data["ReportDateTimeOffset"] = times("ReportDateTimeOffset");
                data["DeviceDateTime"] = times("IncidentDateTime");
                db.Exec("UPDATE incidents SET status = 'C', data = @p1, submitted = @p2, changed = @p2 WHERE id = @p0", incident["id"], JsonSerializer.Serialize(data), DateTime.Now.ToString("s"));
                var to = new[] { Store.Text(db.Scalar("SELECT email FROM users WHERE id = @p0", incident["user_id"])), db.Settings("incident_settings", Account(f))["aer"] };
                db.Mail("incident report", string.Join(",", to.Where(a => a != "")), "Incident report: " + incident["name"], report);
                return Store.Reply("OK~" + report);
            });

            // The report as the server makes it afresh from what it holds.
            app.MapGet("/IncidentReports/{name}", (HttpRequest r, string name) =>
            {
                var incident = db.Row("SELECT * FROM incidents WHERE id = @p0 AND status <> 'D'", Store.Id(System.IO.Path.GetFileNameWithoutExtension(name)));
                return incident == null ? Results.NotFound() : Results.Text(Report(db, r, incident), "text/html", Encoding.UTF8);
            });

            // ---- body images ----

            // location: F (front) or B (back). ii: the location's id when the incident has a
            // feature of it ticked, else "0".
            Post("GetInjuryLocations", (r, f) => Store.Reply(db.Query(
                "SELECT CAST(l.id AS TEXT) AS ilid, l.name AS iln, l.view AS lv, l.row AS r, l.col AS c, l.h AS h, l.w AS w, l.name AS t, CAST(l.id AS TEXT) AS id, " +
                "CASE WHEN EXISTS (SELECT 1 FROM injury_features x JOIN incident_choices c ON c.kind = 'feature' AND c.value = CAST(x.id AS TEXT) AND c.selected = '1' " +
                "  WHERE x.location_id = l.id AND c.incident_id = @p1) THEN CAST(l.id AS TEXT) ELSE '0' END AS ii " +
                "FROM injury_locations l WHERE l.view = @p0 ORDER BY l.row, l.col", f("location"), Store.Id(f("incidentId"))).Select(l =>
                {
                    l["img"] = "https://" + r.Host + "/BodyImages/" + l["lv"] + "_" + l["ilid"] + (Store.Text(l["ii"]) != "0" ? "_on" : "") + ".png";
                    return l;
                })));
            app.MapGet("/BodyImages/{name}", () => Results.File(BodyImage, "image/png"));

            // The features of one body location (imageId), ticked as the incident has them.
            Post("GetInjuryLocation", (r, f) => Store.Reply(db.Query(
                "SELECT CAST(x.id AS TEXT) AS ilf, x.name AS ilfn, l.name AS bp, COALESCE(c.selected, '0') AS s FROM injury_features x " +
                "JOIN injury_locations l ON l.id = x.location_id LEFT JOIN incident_choices c ON c.incident_id = @p2 AND c.kind = 'feature' AND c.value = CAST(x.id AS TEXT) " +
                "WHERE l.id = @p0 AND l.view = @p1 ORDER BY x.id", Store.Id(f("imageId")), f("location"), Store.Id(f("incidentId")))));

            // The incident's ticked features of the view as text ("Head - Cut, Hand (Left) - Burn").
            Post("GetInjuryLocationFeatures", (r, f) => Store.Reply(Injuries(db, Store.Id(f("incidentId")), f("location"))));

            // jsonObj incidentInjuryFeaturesList "featureId~1,featureId~0" for the location injuryLocationId.
            Post("UpdateIncidentInjuryLocationFeatures", (r, f) =>
            {
                var incident = Incident(f, true);
                if (incident == null) return Store.Reply("The incident was not found or is closed.");
                var features = db.Query("SELECT CAST(id AS TEXT) AS id FROM injury_features WHERE location_id = @p0", Store.Id(f("injuryLocationId"))).Select(x => (string)x["id"]).ToHashSet();
                Tick(db, (long)incident["id"], "feature", Store.Fields(f("jsonObj"))("incidentInjuryFeaturesList"), features.Contains);
                return Store.Reply("");
            });

            // ---- photos (type 0 incident, 1 vehicle, 2 other damage) ----

            Post("GetPhotosByType", (r, f) => Store.Reply(db.Query(
                "SELECT p.id, p.file, p.descr FROM incident_photos p JOIN incidents i ON i.id = p.incident_id " +
                "WHERE i.id = @p0 AND i.user_id = @p1 AND p.type = @p2 AND p.file IS NOT NULL ORDER BY p.id", Store.Id(f("incidentId")), User(f), Store.Id(f("type")))
                .Select(p => new Dictionary<string, object> { ["pictureId"] = Store.Text(p["id"]), ["file"] = Store.UploadsUrl(r, (string)p["file"]), ["name"] = p["file"], ["desc"] = Store.Text(p["descr"]) })));

            // pictureId 0: a new photo record (its file follows by FileUpload), else the
            // description of that one; the reply is the record's id ("" for none).
            Post("UpdatePhoto", (r, f) =>
            {
                var incident = Incident(f, true);
                if (incident == null) return Store.Reply("");
                var id = Store.Id(f("pictureId"));
                if (id == 0)
                    return Store.Reply(Store.Text(db.Insert("INSERT INTO incident_photos (incident_id, type, descr) VALUES (@p0,@p1,@p2)", incident["id"], Store.Id(f("type")), f("desc"))));
                return Store.Reply(db.Exec("UPDATE incident_photos SET descr = @p2 WHERE id = @p0 AND incident_id = @p1", id, incident["id"], f("desc")) == 1 ? Store.Text(id) : "");
            });

            // Multipart: the UpdatePhoto fields and the picture in part "img": it becomes the file
            // of photo pictureId, or (0) of the incident's newest photo record of that type still without one.
            app.MapPost(Service + "FileUpload", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var image = form.Files["img"];
                var photo = db.Row("SELECT p.* FROM incident_photos p JOIN incidents i ON i.id = p.incident_id WHERE i.id = @p0 AND i.user_id = @p1 AND i.status = 'O' " +
                                   "AND (p.id = @p2 OR (@p2 = 0 AND p.type = @p3 AND p.file IS NULL)) ORDER BY p.id DESC LIMIT 1",
                                   Store.Id(form["incidentId"]), Store.Id(form["incidentUserId"]), Store.Id(form["pictureId"]), Store.Id(form["type"]));
                if (image == null || photo == null) return Store.Reply(false, 400);
                db.Exec("UPDATE incident_photos SET file = @p1, uploaded = @p2 WHERE id = @p0", photo["id"], await db.Keep(image, "incident", ".jpg"), DateTime.Now.ToString("s"));
                if (photo["file"] is string old) System.IO.File.Delete(System.IO.Path.Combine(db.FilesDir, old));
                return Store.Reply(true);
            });

            // "" once deleted, else the reason.
            Post("DeletePhoto", (r, f) =>
            {
                var photo = db.Row("SELECT p.* FROM incident_photos p JOIN incidents i ON i.id = p.incident_id WHERE p.id = @p0 AND i.user_id = @p1 AND i.status = 'O'",
                                   Store.Id(f("pictureId")), User(f));
                if (photo == null) return Store.Reply("The photo was not found.");
                db.Exec("DELETE FROM incident_photos WHERE id = @p0", photo["id"]);
                if (photo["file"] is string file) System.IO.File.Delete(System.IO.Path.Combine(db.FilesDir, file));
                return Store.Reply("");
            });

            // ---- claimants and witnesses (witnessType 1 witness, 2 claimant, 3 both) ----

            Post("GetWitnesses", (r, f) => Store.Reply(db.Query(
                "SELECT p.* FROM incident_people p JOIN incidents i ON i.id = p.incident_id WHERE i.id = @p0 AND i.user_id = @p1 AND (p.type = @p2 OR p.type = 3) " +
                "AND (@p3 = 0 OR p.id = @p3) ORDER BY p.id", Store.Id(f("incidentId")), User(f), Store.Id(f("witnessType")), Store.Id(f("incidentWSId")))
                .Select(p => Person(r, p))));

            // jsonObj [Person]; incidentWSId 0: a new person. The reply is the person's id, else the reason.
            Post("UpdateWitnesses", (r, f) =>
            {
                var incident = Incident(f, true);
                if (incident == null) return Store.Reply("The incident was not found or is closed.");
                var person = Store.Fields(f("jsonObj"));
                var data = new Dictionary<string, string>();
                foreach (var key in new[] { "wn", "p", "e", "a", "c", "s", "z", "ws" }) data[key] = person(key);
                var type = Store.Id(person("type") != "" ? person("type") : person("wt"));
                var id = Store.Id(f("incidentWSId"));
                if (id == 0)
                    id = db.Insert("INSERT INTO incident_people (incident_id, type, data) VALUES (@p0,@p1,@p2)", incident["id"], type, JsonSerializer.Serialize(data));
                else if (db.Exec("UPDATE incident_people SET type = @p2, data = @p3 WHERE id = @p0 AND incident_id = @p1", id, incident["id"], type, JsonSerializer.Serialize(data)) == 0)
                    return Store.Reply("The person was not found.");
                return Store.Reply(Store.Text(id));
            });

            Post("DeleteWitness", (r, f) =>
            {
                var incident = Incident(f, true);
                return incident != null && db.Exec("DELETE FROM incident_people WHERE id = @p0 AND incident_id = @p1", Store.Id(f("incidentWSId")), incident["id"]) == 1
                    ? Store.Reply(true) : Store.Reply(false, 400);
            });

            // Multipart: incidentId, incidentWSId and the file in part "img": the person's signature (PNG) or recording (WAV).
            foreach (var (op, column, extension) in new[] { ("SignatureFileUpload", "signature", ".png"), ("AudioFileUpload", "audio", ".wav") })
                app.MapPost(Service + op, async (HttpRequest request) =>
                {
                    var form = await request.ReadFormAsync();
                    var file = form.Files["img"];
                    var person = db.Row("SELECT p.* FROM incident_people p JOIN incidents i ON i.id = p.incident_id WHERE p.id = @p0 AND i.id = @p1 AND i.user_id = @p2 AND i.status = 'O'",
                                        Store.Id(form["incidentWSId"]), Store.Id(form["incidentId"]), Store.Id(form["incidentUserId"]));
                    if (file == null || person == null) return Store.Reply(false, 400);
                    // The column name comes from the list above.
                    db.Exec($"UPDATE incident_people SET {column} = @p1 WHERE id = @p0", person["id"], await db.Keep(file, column, extension));
                    if (person[column] is string old) System.IO.File.Delete(System.IO.Path.Combine(db.FilesDir, old));
                    return Store.Reply(true);
                });
        }

        static Dictionary<string, string> Data(Dictionary<string, object> incident)
            => JsonSerializer.Deserialize<Dictionary<string, string>>(Store.Text(incident["data"]) is "" or null ? "{}" : Store.Text(incident["data"]));

        /// <summary>The incident as the client's Incident reads it.</summary>
        static Dictionary<string, object> Fields(Dictionary<string, object> incident)
        {
            var fields = Data(incident).ToDictionary(x => x.Key, x => (object)x.Value);
            fields["i"] = Store.Text(incident["id"]);
            fields["n"] = Store.Text(incident["name"]);
            fields["t"] = incident["type"];
            fields["a"] = Store.Text(incident["account_id"]);
            fields["u"] = Store.Text(incident["user_id"]);
            fields["s"] = Store.Text(incident["status"]);
            return fields;
        }

        static Dictionary<string, object> Person(HttpRequest request, Dictionary<string, object> person)
        {
            var fields = JsonSerializer.Deserialize<Dictionary<string, string>>(Store.Text(person["data"])).ToDictionary(x => x.Key, x => (object)x.Value);
            fields["i"] = Store.Text(person["incident_id"]);
            fields["iws"] = Store.Text(person["id"]);
            fields["type"] = fields["wt"] = person["type"];
            fields["sf"] = person["signature"] is string signature ? Store.UploadsUrl(request, signature) : "";
            fields["waf"] = person["audio"] is string audio ? Store.UploadsUrl(request, audio) : "";
            fields["wsf"] = "";
            return fields;
        }

        /// <summary>Stores the message's fields as the spec says (see Updates) on the incident's data and choices.</summary>
        static void Take(Store db, long incidentId, Dictionary<string, string> data, string spec, Func<string, string> message)
        {
            foreach (var part in spec.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                int at = part.IndexOfAny(new[] { '=', ':', '!' });
                var (field, target) = (part.Substring(0, at), part.Substring(at + 1));
                if (part[at] == '=') data[target] = message(field);
                else if (part[at] == ':') Tick(db, incidentId, target, message(field), value => true);
                else
                {
                    db.Exec("DELETE FROM incident_choices WHERE incident_id = @p0 AND kind = @p1", incidentId, target);
                    if (message(field) != "")
                        db.Exec("INSERT INTO incident_choices (incident_id, kind, value, selected) VALUES (@p0,@p1,@p2,'1')", incidentId, target, message(field));
                }
            }
        }

        /// <summary>Stores the ticks of an "id~1,id~0" list (of the ids that pass).</summary>
        static void Tick(Store db, long incidentId, string kind, string list, Func<string, bool> passes)
        {
            foreach (var pair in list.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var parts = pair.Split('~');
                if (parts.Length == 2 && passes(parts[0]))
                    db.Exec("INSERT OR REPLACE INTO incident_choices (incident_id, kind, value, selected) VALUES (@p0,@p1,@p2,@p3)", incidentId, kind, parts[0], parts[1] == "1" ? "1" : "0");
            }
        }

        /// <summary>A lookup list of the account (and of every account) under parent (null: any; else it and ''), by the search text.</summary>
        static List<Dictionary<string, object>> Items(Store db, string id, string name, long accountId, string kind, string parent, string search) => db.Query(
            $"SELECT value AS {id}, name AS {name} FROM incident_items WHERE account_id IN (0, @p0) AND kind = @p1 AND (@p2 IS NULL OR parent IN ('', @p2)) " +
            "AND instr(lower(name), lower(@p3)) > 0 ORDER BY ord, name", accountId, kind, parent, search ?? "");

        /// <summary>A lookup list with s: "1" for the items the incident has ticked, else "0".</summary>
        static List<Dictionary<string, object>> Choices(Store db, string id, string name, long accountId, string kind, string parent, long incidentId) => db.Query(
            $"SELECT i.value AS {id}, i.name AS {name}, COALESCE(c.selected, '0') AS s FROM incident_items i " +
            "LEFT JOIN incident_choices c ON c.incident_id = @p3 AND c.kind = i.kind AND c.value = i.value " +
            "WHERE i.account_id IN (0, @p0) AND i.kind = @p1 AND (@p2 IS NULL OR i.parent IN ('', @p2)) ORDER BY i.ord, i.name", accountId, kind, parent, incidentId);

        /// <summary>The names of the items of the list the incident has ticked, joined by ", ".</summary>
        static string Ticked(Store db, Dictionary<string, object> incident, string kind) => string.Join(", ",
            Choices(db, "v", "n", (long)incident["account_id"], kind, null, (long)incident["id"]).Where(x => Store.Text(x["s"]) == "1").Select(x => x["n"]));

        static string Injuries(Store db, long incidentId, string view) => string.Join(", ", db.Query(
            "SELECT l.name || ' - ' || x.name AS n FROM incident_choices c JOIN injury_features x ON c.value = CAST(x.id AS TEXT) JOIN injury_locations l ON l.id = x.location_id " +
            "WHERE c.incident_id = @p0 AND c.kind = 'feature' AND c.selected = '1' AND l.view = @p1 ORDER BY l.row, l.col, x.id", incidentId, view).Select(x => x["n"]));

        /// <summary>The incident as the client's IncidentSummary reads it: its fields with the names of what was chosen.</summary>
        static Dictionary<string, object> Summary(Store db, Dictionary<string, object> incident)
        {
            var d = Data(incident);
            string D(string key) => d.TryGetValue(key, out var value) ? value ?? "" : "";
            string Name(string kind, string value) => value == "" ? "" : Store.Text(db.Scalar(
                "SELECT name FROM incident_items WHERE kind = @p0 AND value = @p1 AND account_id IN (0, @p2)", kind, value, incident["account_id"]));
            string People(int type) => string.Join(", ", db.Query("SELECT data FROM incident_people WHERE incident_id = @p0 AND (type = @p1 OR type = 3) ORDER BY id", incident["id"], type)
                .Select(p => Store.Fields(Store.Text(p["data"]))("wn")));
            var place = D("lid") is "" or "0" ? Store.Text(db.Scalar("SELECT name FROM customers WHERE id = @p0", Store.Id(D("cid")))) : Name("location", D("lid"));
            var summary = new Dictionary<string, object>
            {
                ["name"] = Store.Text(incident["name"]), ["typeName"] = Name("type", Store.Text(incident["type"])),
                ["personType"] = D("w") switch { "1" => "Employee", "2" => "Visitor", "3" => "N/A", _ => "" }, ["person"] = D("p"),
                ["datetime"] = (D("da") + " " + D("ti")).Trim(), ["workday"] = Name("workday", D("wd")), ["WorkDayDetails"] = D("wdd"),
                ["locationName"] = place, ["locationDetail"] = D("l"), ["AccidentLocation"] = D("accidentLocation"), ["AccidentCity"] = D("accidentCity"), ["AccidentState"] = D("accidentState"),
                ["activityBefore"] = D("ab"), ["desc"] = D("d"), ["witnesses"] = D("wit"),
                ["injuries"] = Ticked(db, incident, "injury"), ["injuryTypeDesc"] = D("itd"),
                ["injuriesFront"] = Injuries(db, (long)incident["id"], "F"), ["injuriesBack"] = Injuries(db, (long)incident["id"], "B"),
                ["illnessTypes"] = Ticked(db, incident, "illness"), ["illnessCauses"] = Ticked(db, incident, "cause"), ["illnessCauseDesc"] = D("itd"),
                ["treatments"] = Ticked(db, incident, "treatment"), ["treatmentDetail"] = D("tde"), ["treatmentFacility"] = D("tf"), ["treatmentAddress"] = D("ta"),
                ["treatmentCity"] = D("tc"), ["treatmentState"] = D("ts"), ["treatmentZip"] = D("tz"), ["treatmentDoctor"] = D("td"),
                ["conditions"] = Ticked(db, incident, "condition"), ["behaviors"] = Ticked(db, incident, "behavior"),
                ["ExtentOfDamage"] = D("extentOfDamage"), ["GlStatus"] = D("GLStatus"), ["GlTypes"] = Ticked(db, incident, "gl"),
                ["VehicleType"] = Ticked(db, incident, "vehicle_type"), ["VehicleHeaded"] = Ticked(db, incident, "heading"), ["VehicleIntended"] = Ticked(db, incident, "intention"),
                ["VehicleSpeed"] = D("vehicleSpeed"), ["VehicleDamage"] = Ticked(db, incident, "damage"), ["VehicleDamageDesc"] = D("vehicleDamageDesc"),
                ["VehicleEstimate"] = Ticked(db, incident, "estimate"), ["VehicleOtherPropertyDamage"] = D("propertyDamageId"), ["VehicleOtherPropertyDamageDesc"] = D("propertyDamageDesc"),
                ["VehicleOccurredIn"] = Ticked(db, incident, "accident10"), ["VehicleWeatherConditions"] = Ticked(db, incident, "accident1"),
                ["VehicleRoadwayType"] = Ticked(db, incident, "accident2"), ["VehicleRoadSurface"] = Ticked(db, incident, "accident3"),
                ["VehicleRoadConditions"] = Ticked(db, incident, "accident4"), ["VehicleRoadCharacter"] = Ticked(db, incident, "accident5"),
                ["VehicleLightConditions"] = Ticked(db, incident, "accident6"), ["VehicleTrafficControl"] = Ticked(db, incident, "accident9"),
                ["VehicleDescribeAccident"] = D("accidentDesc"), ["VehicleDiagram"] = "", ["AccidentDiagram"] = "", ["GeoImage"] = "",
                ["witnessesList"] = People(1), ["personsList"] = People(2),
                ["ReportDateTimeTimeZone"] = D("ReportDateTimeTimeZone"), ["ReportDateTimeOffset"] = D("ReportDateTimeOffset"), ["IncidentDateTimeTimeZone"] = D("IncidentDateTimeTimeZone"),
                ["division"] = D("division"), ["community"] = D("community"),
            };
            var names = Items(db, "v", "n", (long)incident["account_id"], "udf", Store.Text(incident["type"]), "").ToDictionary(x => Store.Text(x["v"]), x => Store.Text(x["n"]));
            for (int n = 1; n <= 20; n++)
            {
                summary[$"UDF{n}Name"] = names.TryGetValue(n.ToString(), out var udf) ? udf : "";
                summary[$"UDF{n}Value"] = D($"UDF{n}Value");
            }
            return summary;
        }

        /// <summary>The incident's report (HTML): every summary entry that has a value, then its photos.</summary>
        static string Report(Store db, HttpRequest request, Dictionary<string, object> incident)
        {
            string H(object text) => WebUtility.HtmlEncode(Store.Text(text));
            var html = new StringBuilder($"<html><body><h1>{H(incident["name"])}</h1><p>Status: {H(incident["status"])}</p><table>");
            var summary = Summary(db, incident);
            foreach (var entry in summary.Where(x => Store.Text(x.Value) != "" && !System.Text.RegularExpressions.Regex.IsMatch(x.Key, @"^UDF\d+Name$")))
            {
                // A user-defined field goes under its name.
                var label = entry.Key.StartsWith("UDF") && summary.TryGetValue(entry.Key.Replace("Value", "Name"), out var udf) && Store.Text(udf) != "" ? udf : entry.Key;
                html.Append($"<tr><th>{H(label)}</th><td>{H(entry.Value)}</td></tr>");
            }
            html.Append("</table>");
            foreach (var photo in db.Query("SELECT file, descr FROM incident_photos WHERE incident_id = @p0 AND file IS NOT NULL ORDER BY type, id", incident["id"]))
                html.Append($"<p><img src=\"{H(Store.UploadsUrl(request, (string)photo["file"]))}\"/><br/>{H(photo["descr"])}</p>");
            return html.Append("</body></html>").ToString();
        }
    }
}
