// Stand-in for the app's back end: the endpoints of the Forms module (001, PelbeLor): PelbeLor.asmx,
// the customer lists on Incidents.asmx and SafetyDocs.asmx/GetActiveSafetyDocs. Checklists (sections,
// questions and their follow-ups) are seeded; inspections, answers, photos, signatures, statuses and
// mails are stored as they are sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static class Forms
    {
        public const string Schema = @"
CREATE TABLE IF NOT EXISTS locations (id INTEGER PRIMARY KEY, account_id INTEGER, name TEXT);
CREATE TABLE IF NOT EXISTS checklists (id INTEGER PRIMARY KEY, account_id INTEGER, name TEXT, colors TEXT);
CREATE TABLE IF NOT EXISTS sections (id INTEGER PRIMARY KEY, checklist_id INTEGER, name TEXT, ord INTEGER);
CREATE TABLE IF NOT EXISTS questions (id INTEGER PRIMARY KEY, section_id INTEGER, parent_id INTEGER DEFAULT 0, ord INTEGER,
  type INTEGER, question TEXT, info TEXT DEFAULT '', mc_items TEXT DEFAULT '', option1 TEXT DEFAULT '', uofm TEXT DEFAULT '',
  min_value TEXT DEFAULT '', max_value TEXT DEFAULT '', use_notes TEXT DEFAULT 'N', use_photo TEXT DEFAULT 'N',
  use_cat TEXT DEFAULT 'N');
CREATE TABLE IF NOT EXISTS inspections (id INTEGER PRIMARY KEY, account_id INTEGER, user_id INTEGER, checklist_id INTEGER,
  location_id INTEGER, customer_id INTEGER, status TEXT DEFAULT 'O', created TEXT, created_offset TEXT, created_tz TEXT,
  changed TEXT, submitted TEXT, submitted_offset TEXT, submitted_tz TEXT, pdf TEXT DEFAULT '');
CREATE TABLE IF NOT EXISTS inspection_items (id INTEGER PRIMARY KEY, inspection_id INTEGER, question_id INTEGER,
  detail_id TEXT, item_value TEXT DEFAULT '', item_option_value TEXT DEFAULT '', cat TEXT DEFAULT '0', cat_notes TEXT DEFAULT '',
  notes TEXT DEFAULT '', changed TEXT);
CREATE TABLE IF NOT EXISTS photos (id INTEGER PRIMARY KEY, inspection_item_id INTEGER, file TEXT, descr TEXT,
  sig INTEGER DEFAULT 0, uploaded TEXT);
";

        const string Service = "/PelbeLor.asmx/";

        public static void Map(WebApplication app, Store db)
        {
            Logins.Map(app, db, "/PelbeLor.asmx");

            // A form's report, made afresh from what the store holds (the Pdf and preview links).
            app.MapGet("/Reports/{name}", (HttpRequest r, string name) =>
            {
                var id = Store.Id(Path.GetFileNameWithoutExtension(name));
                return Report(db, r, id) == null ? Results.NotFound() : Program.SendFile(Path.Combine(db.ReportsDir, id + ".html"));
            });

            void Post(string path, Func<HttpRequest, Func<string, string>, IResult> handle)
                => app.MapPost(path, async (HttpRequest request) => handle(request, await Store.Form(request)));

            // ---- menu, settings, lists ----

            Post(Service + "GetMenu", (r, f) => Store.Reply(db.Query(
                "SELECT title AS t, action AS a, auth AS au, ord AS o, online_only AS oo FROM menu WHERE module = 'forms' ORDER BY ord")));

            Post(Service + "GetAds", (r, f) => Store.Reply(new object[0]));

            Post(Service + "GetAccountSettings", (r, f) => Store.Reply(db.Query(
                "SELECT master AS Master, use_company AS UseCompany FROM accounts WHERE id = @p0", Store.Id(f("accountId")))));

            // The account itself first, then its sub-accounts.
            Post(Service + "GetSubAccounts", (r, f) => Store.Reply(db.Query(
                "SELECT CAST(id AS TEXT) AS aid, name AS an FROM accounts WHERE id = @p0 OR parent_id = @p0 ORDER BY parent_id <> 0, name", Store.Id(f("accountId")))));

            // A sub-account sees its own checklists and its parent's.
            Post(Service + "LoadChecklists", (r, f) => Store.Reply(db.Query(
                "SELECT CAST(id AS TEXT) AS c, name AS cn FROM checklists WHERE account_id = @p0 OR account_id = (SELECT parent_id FROM accounts WHERE id = @p0) ORDER BY name",
                Store.Id(f("accountId")))));

            Post(Service + "LoadLocations", (r, f) => Store.Reply(db.Query(
                "SELECT CAST(id AS TEXT) AS l, name AS ln FROM locations WHERE account_id = @p0 ORDER BY name", Store.Id(f("accountId")))));

            // "All" (id 0) first; the client shows it in its own language.
            Post("/Incidents.asmx/GetCustomerGroups", (r, f) => Store.Reply(db.CustomerGroups(Store.Id(f("accountId")))));

            // customerGroupId 0: every customer of the account.
            Post("/Incidents.asmx/GetCustomers", (r, f) => Store.Reply(db.Customers(Store.Id(f("accountId")), Store.Id(f("customerGroupId")))));

            // The account's documents for the product, its parent's, and those for every account (0).
            Post("/SafetyDocs.asmx/GetActiveSafetyDocs", (r, f) => Store.Reply(db.Query(
                "SELECT CAST(id AS TEXT) AS Id, name AS FullName, url AS Url FROM safety_docs WHERE active = 1 AND product_id = @p1 " +
                "AND (account_id IN (0, @p0) OR account_id = (SELECT parent_id FROM accounts WHERE id = @p0)) ORDER BY name",
                Store.Id(f("accountId")), Store.Id(f("productId")))));

            // ---- forms ----

            // The user's forms, newest first; deleted ones (D) are left out.
            Post(Service + "LoadInspections", (r, f) => Store.Reply(db.Query(
                "SELECT CAST(i.id AS TEXT) AS Id, c.name AS Name, replace(substr(i.created, 1, 16), 'T', ' ') AS DateAndTime, i.status AS Status, i.pdf AS Pdf " +
                "FROM inspections i JOIN checklists c ON c.id = i.checklist_id WHERE i.user_id = @p0 AND i.status <> 'D' ORDER BY i.id DESC",
                Store.Id(f("userId")))));

            Post(Service + "LoadInspectionDetails", (r, f) => Store.Reply(db.Query(
                "SELECT c.name AS Name, i.created AS DateAndTime, COALESCE(l.name, cu.name, '') AS Location, c.colors AS Colors " +
                "FROM inspections i JOIN checklists c ON c.id = i.checklist_id LEFT JOIN locations l ON l.id = i.location_id " +
                "LEFT JOIN customers cu ON cu.id = i.customer_id WHERE i.id = @p0", Store.Id(f("inspectionId")))));

            Post(Service + "LoadSections", (r, f) => Store.Reply(db.Query(
                "SELECT CAST(s.id AS TEXT) AS Id, s.name AS Name FROM sections s JOIN inspections i ON i.checklist_id = s.checklist_id " +
                "WHERE i.id = @p0 ORDER BY s.ord, s.id", Store.Id(f("inspectionId")))));

            // A new form from the checklist (under the sub-account when one is sent as accountId);
            // the reply is the items of its first section, each carrying the new form's id.
            Post(Service + "PelbeLorLoadInspectionNew", (r, f) =>
            {
                var checklist = db.Row("SELECT * FROM checklists WHERE id = @p0", Store.Id(f("checklistId")));
                if (checklist == null) return Store.Reply(new object[0]);
                var id = db.Insert("INSERT INTO inspections (account_id, user_id, checklist_id, location_id, customer_id, status, created, created_offset, created_tz, changed) " +
                                   "VALUES (@p0,@p1,@p2,@p3,@p4,'O',@p5,@p6,@p7,@p8)",
                                   Store.Id(f("accountId")), Store.Id(f("userId")), checklist["id"], Store.Id(f("locationId")), Store.Id(f("customerId")),
                                   LocalTime(f("formsInspectionDateTime")), f("formCreatedDateTimeOffset"), f("formCreatedDateTimeTimeZone"), DateTime.UtcNow.ToString("o"));
                var items = Items(db, r, id, 0);
                return Store.Reply(items.Count > 0 ? items : new List<Dictionary<string, object>> { new Dictionary<string, object> { ["FormsInspectionId"] = id.ToString() } });
            });

            // The items of one section (sectionId 0: the first) with their answers and follow-ups.
            Post(Service + "PelbeLorLoadInspection", (r, f) => Store.Reply(Items(db, r, Store.Id(f("inspectionId")), Store.Id(f("sectionId")))));

            // json: the ItemValue list. Each is stored on its item (found by id, else by form and
            // question, else added). The reply is the (last) item's id, or -1 when the form is not open.
            Post(Service + "PelbeLorSaveInspectionItems", (r, f) =>
            {
                var inspectionId = Store.Id(f("inspectionId"));
                if (Store.Text(db.Scalar("SELECT status FROM inspections WHERE id = @p0", inspectionId)) != "O")
                    return Store.Reply(-1);
                long itemId = -1;
                using var values = JsonDocument.Parse(f("json") == "" ? "[]" : f("json"));
                foreach (var value in values.RootElement.EnumerateArray())
                {
                    string V(string name) => value.EnumerateObject().Where(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                                                  .Select(p => p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.ValueKind == JsonValueKind.Null ? null : p.Value.GetRawText())
                                                  .FirstOrDefault();
                    var questionId = Store.Id(V("CheckListItemId"));
                    if (db.Scalar("SELECT q.id FROM questions q JOIN sections s ON s.id = q.section_id JOIN inspections i ON i.checklist_id = s.checklist_id WHERE q.id = @p0 AND i.id = @p1", questionId, inspectionId) == null)
                        return Store.Reply(-1);
                    var existing = db.Scalar("SELECT id FROM inspection_items WHERE inspection_id = @p0 AND (id = @p1 OR question_id = @p2) ORDER BY id = @p1 DESC", inspectionId, Store.Id(V("InspectionItemId")), questionId);
                    var args = new object[] { V("Value") ?? "", V("ItemOptionValue") ?? "", V("Cat") ?? "0", V("CatNotes") ?? "", V("Notes") ?? "", V("CheckListItemDetailId"), LocalTime(f("LastChangeDateTime")) };
                    if (existing == null)
                        itemId = db.Insert("INSERT INTO inspection_items (item_value, item_option_value, cat, cat_notes, notes, detail_id, changed, inspection_id, question_id) VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8)",
                                           args.Concat(new object[] { inspectionId, questionId }).ToArray());
                    else
                    {
                        itemId = (long)existing;
                        db.Exec("UPDATE inspection_items SET item_value = @p0, item_option_value = @p1, cat = @p2, cat_notes = @p3, notes = @p4, detail_id = @p5, changed = @p6 WHERE id = @p7",
                                args.Concat(new object[] { itemId }).ToArray());
                    }
                }
                db.Exec("UPDATE inspections SET changed = @p1 WHERE id = @p0", inspectionId, DateTime.UtcNow.ToString("o"));
                return Store.Reply(itemId);
            });

            // "answered/questions" in the section and in the whole form (labels and follow-ups not counted).
            Post(Service + "LoadInspectionAnswerInfo", (r, f) =>
            {
                var inspectionId = Store.Id(f("inspectionId"));
                const string Questions = "FROM questions q JOIN sections s ON s.id = q.section_id JOIN inspections i ON i.checklist_id = s.checklist_id " +
                                         "LEFT JOIN inspection_items a ON a.inspection_id = i.id AND a.question_id = q.id " +
                                         "WHERE i.id = @p0 AND q.parent_id = 0 AND q.type <> 12 AND (@p1 = 0 OR s.id = @p1)";
                string Count(long sectionId) => db.Scalar("SELECT COUNT(a.id) FILTER (WHERE COALESCE(a.item_option_value, '') NOT IN ('', '0') OR COALESCE(a.item_value, '') NOT IN ('', '0')) || '/' || COUNT(*) " + Questions, inspectionId, sectionId) as string;
                return Store.Reply(new[] { new Dictionary<string, object> { ["AnsweredInCurrentSection"] = Count(Store.Id(f("sectionId"))), ["AnsweredInAllSections"] = Count(0) } });
            });

            Post(Service + "LoadPhotos", (r, f) => Store.Reply(db.Query(
                "SELECT CAST(p.id AS TEXT) AS FormItemPictureId, @p1 || p.file AS File FROM photos p " +
                "JOIN inspection_items a ON a.id = p.inspection_item_id WHERE p.inspection_item_id = @p0 AND p.sig = 0 ORDER BY p.id",
                Store.Id(f("inspectionItemId")), UploadsUrl(r))));

            Post(Service + "DeletePhoto", (r, f) =>
            {
                var photo = db.Row("SELECT * FROM photos WHERE id = @p0 AND sig = 0", Store.Id(f("inspectionItemPicId")));
                if (photo == null) return Store.Reply(false, 400);
                db.Exec("DELETE FROM photos WHERE id = @p0", photo["id"]);
                File.Delete(Path.Combine(db.FilesDir, (string)photo["file"]));
                return Store.Reply(true);
            });

            // Multipart: a photo (inspectionItemPicId 0: a new one, else replaces that one) or, with
            // sig=2, the item's signature ("Uploads/<file>" becomes the item's ItemOptionValue).
            app.MapPost(Service + "PelbeLorFileUpload", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var image = form.Files["img"];
                var item = db.Row("SELECT a.* FROM inspection_items a JOIN inspections i ON i.id = a.inspection_id WHERE a.id = @p0 AND i.id = @p1",
                                  Store.Id(form["inspectionItemId"]), Store.Id(form["inspectionId"]));
                if (image == null || item == null) return Store.Reply(false, 400);
                bool signature = (string)form["sig"] == "2";
                var name = (signature ? "sig_" : "photo_") + Guid.NewGuid().ToString("N") + (signature ? ".png" : ".jpg");
                using (var file = File.Create(Path.Combine(db.FilesDir, name)))
                    await image.CopyToAsync(file);
                var now = DateTime.UtcNow.ToString("o");
                var old = signature ? null : db.Row("SELECT * FROM photos WHERE id = @p0 AND inspection_item_id = @p1 AND sig = 0", Store.Id(form["inspectionItemPicId"]), item["id"]);
                if (old != null)
                {
                    db.Exec("UPDATE photos SET file = @p0, descr = @p1, uploaded = @p2 WHERE id = @p3", name, (string)form["desc"], now, old["id"]);
                    File.Delete(Path.Combine(db.FilesDir, (string)old["file"]));
                }
                else
                    db.Insert("INSERT INTO photos (inspection_item_id, file, descr, sig, uploaded) VALUES (@p0,@p1,@p2,@p3,@p4)", item["id"], name, (string)form["desc"], signature ? 1 : 0, now);
                if (signature)
                    db.Exec("UPDATE inspection_items SET item_option_value = @p0, changed = @p1 WHERE id = @p2", "Uploads/" + name, now, item["id"]);
                return Store.Reply(true);
            });

            // status D (deleted) or C (complete: the report is made and becomes the form's Pdf link).
            Post(Service + "PelbeLorUpdateStatus", (r, f) =>
            {
                var inspectionId = Store.Id(f("inspectionId"));
                var status = f("status");
                if ((status != "D" && status != "C") || db.Scalar("SELECT id FROM inspections WHERE id = @p0", inspectionId) == null)
                    return Store.Reply(false, 400);
                db.Exec("UPDATE inspections SET status = @p0, submitted = @p1, submitted_offset = @p2, submitted_tz = @p3, pdf = @p4 WHERE id = @p5",
                        status, LocalTime(f("SubmittedDate")), f("FormSubmittedDateTimeOffset"), f("FormSubmittedDateTimeTimeZone"),
                        status == "C" ? Report(db, r, inspectionId) : "", inspectionId);
                return Store.Reply(true);
            });

            Post(Service + "PreviewReport", (r, f) => Store.Reply(Report(db, r, Store.Id(f("inspectionId"))) ?? ""));

            // emails: comma-separated; format 1 PDF, 2 XLS; safetyDocs: the documents' FullNames (or
            // links) joined by "~", attached by their links. "Ok" once the mail is recorded, else the
            // reasons (lines joined by <br/>).
            Post(Service + "EmailReportWithSafetyDocs", (r, f) =>
            {
                var inspectionId = Store.Id(f("inspectionId"));
                var addresses = f("emails").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                var errors = addresses.Where(a => !Regex.IsMatch(a, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")).Select(a => "Invalid e-mail address: " + a).ToList();
                if (addresses.Length == 0) errors.Add("No e-mail address");
                if (f("format") != "1" && f("format") != "2") errors.Add("Unknown report format");
                var report = Report(db, r, inspectionId);
                if (report == null) errors.Add("Form not found");
                var docs = new List<string>();
                foreach (var doc in f("safetyDocs").Split('~', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    var url = db.Scalar("SELECT url FROM safety_docs WHERE active = 1 AND (name = @p0 OR url = @p0)", doc) as string;
                    if (url == null) errors.Add("Unknown safety document: " + doc); else docs.Add(url);
                }
                if (errors.Count > 0) return Store.Reply(string.Join("<br/>", errors));
                var name = Store.Text(db.Scalar("SELECT c.name FROM inspections i JOIN checklists c ON c.id = i.checklist_id WHERE i.id = @p0", inspectionId));
                db.Mail("report", string.Join(",", addresses), "Form report: " + name, report, f("format") == "2" ? "XLS" : "PDF", string.Join("~", docs));
                return Store.Reply("Ok");
            });
        }

        static string UploadsUrl(HttpRequest request) => "https://" + request.Host + "/Uploads/";

        /// <summary>The client's local time as sent ("M/d/yyyy h:mm:ss tt" and the like), kept as ISO text.</summary>
        static string LocalTime(string sent)
            => DateTime.TryParse(sent, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var time)
               || DateTime.TryParse(sent, out time) ? time.ToString("s") : DateTime.Now.ToString("s");

        /// <summary>The items of a form's section (0: its first) as the client's FormItem reads them.</summary>
        static List<Dictionary<string, object>> Items(Store db, HttpRequest request, long inspectionId, long sectionId)
        {
            var inspection = db.Row("SELECT * FROM inspections WHERE id = @p0", inspectionId);
            if (inspection == null) return new List<Dictionary<string, object>>();
            if (sectionId == 0)
                sectionId = db.Scalar("SELECT id FROM sections WHERE checklist_id = @p0 ORDER BY ord, id LIMIT 1", inspection["checklist_id"]) as long? ?? 0;
            var colors = Store.Text(db.Scalar("SELECT colors FROM checklists WHERE id = @p0", inspection["checklist_id"])).Split('~');
            var rows = db.Query("SELECT q.*, a.id AS item_id, a.item_value, a.item_option_value, a.cat, a.cat_notes, a.notes, a.detail_id, " +
                                "(SELECT COUNT(*) FROM photos p WHERE p.inspection_item_id = a.id AND p.sig = 0) AS photos " +
                                "FROM questions q LEFT JOIN inspection_items a ON a.question_id = q.id AND a.inspection_id = @p0 " +
                                "WHERE q.section_id = @p1 ORDER BY q.ord, q.id", inspectionId, sectionId);
            Dictionary<string, object> Item(Dictionary<string, object> q) => new Dictionary<string, object>
            {
                ["FormsInspectionId"] = inspectionId.ToString(),
                ["SectionId"] = sectionId.ToString(),
                ["InspectionItemId"] = Store.Text(q["item_id"] ?? 0L),
                ["ChecklistItemId"] = Store.Text(q["id"]),
                ["ChecklistItemDetailId"] = Store.Text(q["detail_id"] ?? "0"),
                ["QuestionTypeId"] = q["type"],
                ["Question"] = q["question"],
                ["QuestionInfo"] = q["info"],
                ["MCItems"] = q["mc_items"],
                ["ItemOption1Value"] = q["option1"],
                ["ItemUOfM"] = q["uofm"],
                ["ItemMinValue"] = q["min_value"],
                ["ItemMaxValue"] = q["max_value"],
                ["ItemValue"] = Store.Text(q["item_value"]),
                ["ItemOptionValue"] = Store.Text(q["item_option_value"]),
                ["Cat"] = q["cat"] ?? "0",
                ["CatNotes"] = Store.Text(q["cat_notes"]),
                ["Notes"] = Store.Text(q["notes"]),
                ["UseNotes"] = q["use_notes"],
                ["IsPhotoAvailable"] = Store.Text(q["use_photo"]) == "Y",
                ["ShowCorrectiveAction"] = Store.Text(q["use_cat"]) == "Y",
                ["CurrentColor"] = Color(colors, (long)q["type"], Store.Text(q["item_option_value"]), Store.Text(q["item_value"])),
                ["HasImage"] = (long)q["photos"] > 0 ? 1 : 0,
                ["ChildItems"] = rows.Where(c => (long)c["parent_id"] == (long)q["id"]).Select(c => Item(c)).ToList()
            };
            return rows.Where(q => (long)q["parent_id"] == 0).Select(Item).ToList();
        }

        /// <summary>
        /// The item's status colour from the checklist's colours (answered~failed~unanswered): a
        /// Yes/No/N/A answered No is failed; an answer counts as for LoadInspectionAnswerInfo.
        /// </summary>
        static string Color(string[] colors, long type, string optionValue, string value)
        {
            string Pick(int i) => colors.Length > i ? colors[i] : "#757575";
            if (type == 1 && optionValue == "F") return Pick(1);
            return optionValue is "" or "0" && value is "" or "0" ? Pick(2) : Pick(0);
        }

        /// <summary>
        /// Writes the form's report (HTML: every section, question, answer, notes, corrective
        /// action and photo) to the reports folder and gives its address; null for no such form.
        /// </summary>
        static string Report(Store db, HttpRequest request, long inspectionId)
        {
            var head = db.Row("SELECT c.name, i.created, i.status, COALESCE(l.name, cu.name, '') AS place FROM inspections i JOIN checklists c ON c.id = i.checklist_id " +
                              "LEFT JOIN locations l ON l.id = i.location_id LEFT JOIN customers cu ON cu.id = i.customer_id WHERE i.id = @p0", inspectionId);
            if (head == null) return null;
            string H(object text) => WebUtility.HtmlEncode(Store.Text(text));
            var html = new StringBuilder($"<html><body><h1>{H(head["name"])}</h1><p>{H(head["created"])} {H(head["place"])}</p>");
            string section = null;
            foreach (var q in db.Query("SELECT s.name AS section, q.question, q.type, a.id, a.item_value, a.item_option_value, a.cat, a.cat_notes, a.notes " +
                                       "FROM sections s JOIN inspections i ON i.checklist_id = s.checklist_id JOIN questions q ON q.section_id = s.id " +
                                       "LEFT JOIN inspection_items a ON a.question_id = q.id AND a.inspection_id = i.id WHERE i.id = @p0 " +
                                       "ORDER BY s.ord, s.id, COALESCE((SELECT p.ord FROM questions p WHERE p.id = q.parent_id), q.ord), q.parent_id <> 0, q.ord, q.id", inspectionId))
            {
                if (section != (string)q["section"]) html.Append($"<h2>{H(section = (string)q["section"])}</h2>");
                var answer = Store.Text(q["item_option_value"]) != "" ? q["item_option_value"] : q["item_value"];
                if (Store.Text(q["type"]) == "1") answer = Store.Text(answer) switch { "P" => "Yes", "F" => "No", "/" => "N/A", _ => answer };
                html.Append($"<p><b>{H(q["question"])}</b>: {H(answer)}");
                if (Store.Text(q["notes"]) != "") html.Append($"<br/>Notes: {H(q["notes"])}");
                if (Store.Text(q["cat"]) == "1") html.Append($"<br/>Corrective action: {H(q["cat_notes"])}");
                foreach (var photo in db.Query("SELECT file FROM photos WHERE inspection_item_id = @p0", q["id"] ?? 0L))
                    html.Append($"<br/><img src=\"{UploadsUrl(request)}{H(photo["file"])}\"/>");
                html.Append("</p>");
            }
            File.WriteAllText(Path.Combine(db.ReportsDir, inspectionId + ".html"), html.Append("</body></html>").ToString());
            return "https://" + request.Host + "/Reports/" + inspectionId + ".html";
        }
    }
}
