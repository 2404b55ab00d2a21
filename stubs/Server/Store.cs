// Stand-in for the app's back end: the SQLite store every module's endpoints share, the seeding from
// seed.json, the session check and the reply envelope the clients strip with RemoveXmlElements.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;

namespace Server
{
    public class Store
    {
        /// <summary>The paths of the requests served, in order (what a client called).</summary>
        public readonly System.Collections.Concurrent.ConcurrentQueue<string> Requests = new System.Collections.Concurrent.ConcurrentQueue<string>();

        /// <summary>Tables every module shares: accounts (forms, obs, incidents, training, jsa, inspections: the modules the account
        /// may use), users and their devices and sessions, mails sent, the menus (one set per module),
        /// safety documents (per product) and the customer lists.</summary>
        public const string Schema = @"
CREATE TABLE IF NOT EXISTS accounts (id INTEGER PRIMARY KEY, name TEXT, parent_id INTEGER DEFAULT 0, master TEXT DEFAULT 'N',
  use_company TEXT DEFAULT 'N', status TEXT DEFAULT 'active', expires TEXT, forms INTEGER DEFAULT 1, email TEXT,
  obs INTEGER DEFAULT 1, incidents INTEGER DEFAULT 1, training INTEGER DEFAULT 1, jsa INTEGER DEFAULT 1,
  inspections INTEGER DEFAULT 1);
CREATE TABLE IF NOT EXISTS users (id INTEGER PRIMARY KEY, account_id INTEGER, username TEXT, email TEXT, password TEXT,
  access_code TEXT, first_name TEXT, last_name TEXT, sso INTEGER DEFAULT 0, verified INTEGER DEFAULT 1);
CREATE TABLE IF NOT EXISTS devices (id INTEGER PRIMARY KEY, user_id INTEGER, uuid TEXT, tablet TEXT, added TEXT);
CREATE TABLE IF NOT EXISTS sessions (token TEXT PRIMARY KEY, user_id INTEGER, expires TEXT);
CREATE TABLE IF NOT EXISTS emails (id INTEGER PRIMARY KEY, kind TEXT, to_list TEXT, subject TEXT, body TEXT, format TEXT,
  attachments TEXT, sent TEXT);
CREATE TABLE IF NOT EXISTS menu (id INTEGER PRIMARY KEY, module TEXT, title TEXT, action TEXT, auth INTEGER DEFAULT 0,
  ord INTEGER, online_only INTEGER DEFAULT 0);
CREATE TABLE IF NOT EXISTS safety_docs (id INTEGER PRIMARY KEY, account_id INTEGER, product_id INTEGER, name TEXT,
  url TEXT, active INTEGER DEFAULT 1);
CREATE TABLE IF NOT EXISTS customer_groups (id INTEGER PRIMARY KEY, account_id INTEGER, name TEXT);
CREATE TABLE IF NOT EXISTS customers (id INTEGER PRIMARY KEY, account_id INTEGER, group_id INTEGER, name TEXT);
";

        readonly string _ConnectionString;
        readonly object _Gate = new object();

        public string DataDir { get; }
        public string FilesDir => Path.Combine(DataDir, "files");
        public string ReportsDir => Path.Combine(DataDir, "reports");
        public string DbPath => Path.Combine(DataDir, "server.db");

        /// <summary>
        /// Opens (or creates) the store in dataDir. A new store gets every module's schema and is
        /// seeded from seed.json and the modules' seed.*.json (one array of rows per table, the
        /// keys being column names).
        /// </summary>
        public Store(string dataDir, IEnumerable<string> schemas)
        {
            SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_e_sqlite3());
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(FilesDir);
            Directory.CreateDirectory(ReportsDir);
            bool isNew = !File.Exists(DbPath);
            _ConnectionString = new SqliteConnectionStringBuilder { DataSource = DbPath }.ToString();
            foreach (var schema in schemas)
                Exec(schema);
            if (isNew)
                Seed();
        }

        void Seed()
        {
            var assembly = typeof(Store).Assembly;
            foreach (var name in assembly.GetManifestResourceNames().Where(n => n.StartsWith("seed") && n.EndsWith(".json")).OrderBy(n => n, StringComparer.Ordinal))
            {
                using var seed = assembly.GetManifestResourceStream(name);
                using var doc = JsonDocument.Parse(seed);
                Seed(doc);
            }
        }

        void Seed(JsonDocument doc)
        {
            foreach (var table in doc.RootElement.EnumerateObject())
            {
                if (table.Name.StartsWith("_")) continue; // comments
                foreach (var row in table.Value.EnumerateArray())
                {
                    var cols = row.EnumerateObject().ToList();
                    var args = cols.Select(c => c.Value.ValueKind switch
                    {
                        JsonValueKind.Number => c.Value.TryGetInt64(out var n) ? n : (object)c.Value.GetDouble(),
                        JsonValueKind.True => 1,
                        JsonValueKind.False => 0,
                        JsonValueKind.Null => null,
                        _ => c.Value.GetString()
                    }).ToArray();
                    // Table and column names come from the seed file; the values go as parameters.
                    Exec($"INSERT INTO {table.Name} ({string.Join(",", cols.Select(c => c.Name))}) VALUES ({string.Join(",", cols.Select((c, i) => "@p" + i))})", args);
                }
            }
        }

        T Run<T>(string sql, object[] args, Func<SqliteCommand, T> run)
        {
            lock (_Gate)
            {
                using var connection = new SqliteConnection(_ConnectionString);
                connection.Open();
                using var command = connection.CreateCommand();
                command.CommandText = sql;
                for (int i = 0; i < args.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                return run(command);
            }
        }

        /// <summary>Rows of a query (@p0, @p1 ... are the args), each a column name to value map.</summary>
        public List<Dictionary<string, object>> Query(string sql, params object[] args) => Run(sql, args, command =>
        {
            var rows = new List<Dictionary<string, object>>();
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var row = new Dictionary<string, object>();
                for (int i = 0; i < reader.FieldCount; i++)
                    row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                rows.Add(row);
            }
            return rows;
        });

        public Dictionary<string, object> Row(string sql, params object[] args) => Query(sql, args).FirstOrDefault();

        public object Scalar(string sql, params object[] args) => Run(sql, args, command => command.ExecuteScalar());

        public int Exec(string sql, params object[] args) => Run(sql, args, command => command.ExecuteNonQuery());

        /// <summary>Runs an INSERT and gives the new row's id.</summary>
        public long Insert(string sql, params object[] args) => Run(sql + "; SELECT last_insert_rowid();", args, command => (long)command.ExecuteScalar());

        /// <summary>Records a mail the back end would have sent.</summary>
        public void Mail(string kind, string to, string subject, string body, string format = null, string attachments = null)
            => Insert("INSERT INTO emails (kind, to_list, subject, body, format, attachments, sent) VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6)",
                      kind, to, subject, body, format, attachments, DateTime.UtcNow.ToString("o"));

        // ---- sessions ----

        public const int SessionHours = 12;

        public string NewSession(long userId)
        {
            var token = Guid.NewGuid().ToString("N");
            Exec("INSERT INTO sessions (token, user_id, expires) VALUES (@p0,@p1,@p2)", token, userId, DateTime.UtcNow.AddHours(SessionHours).ToString("o"));
            return token;
        }

        /// <summary>
        /// The 401 rule: a request that carries "Authorization: Bearer X" is refused unless X is a
        /// session this server handed out at login that has not expired (SessionHours) nor been
        /// removed. A request without the header (the login steps, the launcher's calls) passes.
        /// </summary>
        public bool IsRefused(HttpRequest request)
        {
            string header = request.Headers.Authorization;
            if (string.IsNullOrEmpty(header) || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                return false;
            var expires = Scalar("SELECT expires FROM sessions WHERE token = @p0", header.Substring(7).Trim()) as string;
            return expires == null || DateTime.Parse(expires, null, System.Globalization.DateTimeStyles.RoundtripKind) < DateTime.UtcNow;
        }

        // ---- requests and replies ----

        /// <summary>The posted fields (form-urlencoded or multipart); a missing field reads as "".</summary>
        public static async Task<Func<string, string>> Form(HttpRequest request)
        {
            var form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
            return key => (string)form[key] ?? "";
        }

        /// <summary>
        /// The reply as an .asmx service gives it: the JSON of value as the text of a string
        /// element, XML-escaped.
        /// </summary>
        public static IResult Reply(object value, int status = 200)
        {
            var json = JsonSerializer.Serialize(value);
            var text = json.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
            var body = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<string xmlns=\"http://tempuri.org/\">" + text + "</string>";
            return Results.Text(body, "text/xml; charset=utf-8", Encoding.UTF8, status);
        }

        /// <summary>The module's menu as the clients' menu rows read it (t, a, au, o, oo).</summary>
        public List<Dictionary<string, object>> Menu(string module) => Query(
            "SELECT title AS t, action AS a, auth AS au, ord AS o, online_only AS oo FROM menu WHERE module = @p0 ORDER BY ord", module);

        /// <summary>"All" (id 0) first, then the account's customer groups (c/cn).</summary>
        public List<Dictionary<string, object>> CustomerGroups(long accountId) => Query(
            "SELECT '0' AS c, 'All' AS cn UNION ALL SELECT * FROM (SELECT CAST(id AS TEXT), name FROM customer_groups WHERE account_id = @p0 ORDER BY name)", accountId);

        /// <summary>The account's customers in the group (0: every group), as c/cn.</summary>
        public List<Dictionary<string, object>> Customers(long accountId, long groupId) => Query(
            "SELECT CAST(id AS TEXT) AS c, name AS cn FROM customers WHERE account_id = @p0 AND (@p1 = 0 OR group_id = @p1) ORDER BY name", accountId, groupId);

        /// <summary>
        /// A module's settings of the account from its settings table (one row an account, keyed
        /// account_id), every column as text; the columns' defaults when the account has no row.
        /// </summary>
        public Dictionary<string, string> Settings(string table, long accountId)
        {
            // The table name comes from the module's code, the account id goes as a parameter.
            var row = Row($"SELECT * FROM {table} WHERE account_id = @p0", accountId);
            var settings = new Dictionary<string, string>();
            foreach (var column in Query("SELECT name, dflt_value FROM pragma_table_info(@p0)", table))
            {
                var name = (string)column["name"];
                settings[name] = row?[name] != null ? Text(row[name]) : Text(column["dflt_value"]).Trim('\'');
            }
            return settings;
        }

        /// <summary>Keeps an uploaded file in the files folder under a new name (prefix_guid.ext) and gives the name.</summary>
        public async Task<string> Keep(IFormFile file, string prefix, string extension)
        {
            var name = prefix + "_" + Guid.NewGuid().ToString("N") + extension;
            using (var stream = File.Create(Path.Combine(FilesDir, name)))
                await file.CopyToAsync(stream);
            return name;
        }

        /// <summary>Where the clients fetch an uploaded file: https://host/Uploads/name.</summary>
        public static string UploadsUrl(HttpRequest request, string name) => "https://" + request.Host + "/Uploads/" + name;

        /// <summary>
        /// The fields of a posted jsonObj: the object itself or the first one of an array, each
        /// value as text (a missing field reads as "").
        /// </summary>
        public static Func<string, string> Fields(string json)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                using var doc = JsonDocument.Parse(string.IsNullOrWhiteSpace(json) ? "{}" : json);
                var root = doc.RootElement.ValueKind == JsonValueKind.Array ? doc.RootElement.EnumerateArray().FirstOrDefault() : doc.RootElement;
                if (root.ValueKind == JsonValueKind.Object)
                    foreach (var field in root.EnumerateObject())
                        values[field.Name] = field.Value.ValueKind switch
                        {
                            JsonValueKind.String => field.Value.GetString(),
                            JsonValueKind.Null or JsonValueKind.Undefined => "",
                            _ => field.Value.GetRawText()
                        };
            }
            catch (JsonException) { }
            return key => values.TryGetValue(key, out var value) ? value ?? "" : "";
        }

        /// <summary>A number as the client's culture wrote it ("41.5" or "41,5"); 0 when none.</summary>
        public static double Number(string value)
            => double.TryParse((value ?? "").Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number) ? number : 0;

        public static string Text(object value) => value == null ? "" : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);

        public static long Id(string value) => long.TryParse(value, out var id) ? id : 0;
    }
}
