// Stand-in for the app's back end: the sign-in endpoints the modules share (two-step login with the
// device's access code, UUID check, password reset, login help, token login), mapped under a
// module's service path, e.g. Logins.Map(app, db, "/PelbeLor.asmx"); and the registration and
// account deletion steps the modules' own endpoints share.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static class Logins
    {
        /// <summary>
        /// module: the accounts column that says the account may use the module; userKey: the key
        /// under which the module's user reads its own user id (e.g. "o", "i"), if any.
        /// </summary>
        public static void Map(WebApplication app, Store db, string service, string module = "forms", string userKey = null)
        {
            app.MapPost(service + "/UserLoginStepOne", async (HttpRequest request) =>
            {
                var form = await Store.Form(request);
                var user = FindUser(db, form("username"));
                return Store.Reply(user == null ? "Invalid" : Store.Text(user["sso"]) == "1" ? "Valid Account - Use SSO" : "Valid Username");
            });

            app.MapPost(service + "/UserLoginStepTwo", async (HttpRequest request) =>
            {
                var form = await Store.Form(request);
                return Store.Reply(new[] { StepTwo(db, module, userKey, form("username"), form("password"), form("uuid"), form("accessCode"), form("tablet")) });
            });

            // "Valid" when the user has signed in on this device before, else "Invalid".
            app.MapPost(service + "/VerifyUUID", async (HttpRequest request) =>
            {
                var form = await Store.Form(request);
                var user = FindUser(db, form("username"));
                bool known = user != null && IsKnownDevice(db, user, form("uuid"));
                return Store.Reply(known ? "Valid" : "Invalid");
            });

            app.MapPost(service + "/ResetPassword", async (HttpRequest request) =>
            {
                var form = await Store.Form(request);
                var user = FindUser(db, form("username"));
                if (user == null) return Store.Reply("Invalid");
                db.Mail("reset", Store.Text(user["email"]), "Password reset", "Reset the password of " + user["username"] + ": https://" + request.Host + "/ResetPassword?user=" + user["id"]);
                return Store.Reply("Success");
            });

            // "Success" (credentials mailed), "Success-Verification" (the account's address is not
            // verified yet: a verification mail goes out instead) or "error" (no such address).
            app.MapPost(service + "/LoginHelp", async (HttpRequest request) =>
            {
                var form = await Store.Form(request);
                var user = db.Row("SELECT * FROM users WHERE lower(email) = lower(@p0) AND email <> ''", form("email"));
                if (user == null) return Store.Reply("error");
                if (Store.Text(user["verified"]) != "1")
                {
                    db.Mail("verification", Store.Text(user["email"]), "Verify your address", "Verify: https://" + request.Host + "/Verify?user=" + user["id"]);
                    return Store.Reply("Success-Verification");
                }
                db.Mail("credentials", Store.Text(user["email"]), "Your sign-in", "User name: " + user["username"]);
                return Store.Reply("Success");
            });

            // token: the payload part of the sign-in service's ID token (base64url JSON); its e-mail
            // claim names the user. Unknown: an empty list.
            app.MapPost(service + "/processloginToken", async (HttpRequest request) =>
            {
                var form = await Store.Form(request);
                var email = EmailOfToken(form("token"));
                var user = email == null ? null : db.Row("SELECT * FROM users WHERE lower(email) = lower(@p0)", email);
                if (user == null) return Store.Reply(new object[0]);
                var state = AccountState(db, user, module);
                return Store.Reply(new[] { state != null ? Status(state) : SignedIn(db, user, form("uuid"), userKey) });
            });
        }

        public static Dictionary<string, object> FindUser(Store db, string name)
            => string.IsNullOrWhiteSpace(name) ? null : db.Row("SELECT * FROM users WHERE lower(username) = lower(@p0) OR lower(email) = lower(@p0)", name.Trim());

        public static bool IsKnownDevice(Store db, Dictionary<string, object> user, string uuid)
            => !string.IsNullOrWhiteSpace(uuid) && db.Scalar("SELECT id FROM devices WHERE user_id = @p0 AND uuid = @p1", user["id"], uuid) != null;

        /// <summary>
        /// Password first, then the account's state, then the device: a device the user has not
        /// signed in on gets "New Device" (no UUID yet: one is issued) or "Invalid UUID" (an unknown
        /// one), with the UUID to send back; the next call with that UUID and the user's access
        /// code records the device and signs in.
        /// </summary>
        static Dictionary<string, object> StepTwo(Store db, string module, string userKey, string username, string password, string uuid, string accessCode, string tablet)
        {
            var user = FindUser(db, username);
            if (user == null || Store.Text(user["password"]) == "" || Store.Text(user["password"]) != password)
                return Status("Invalid");
            var state = AccountState(db, user, module);
            if (state != null)
                return Status(state);
            if (!IsKnownDevice(db, user, uuid))
            {
                if (string.IsNullOrWhiteSpace(accessCode))
                {
                    bool blank = string.IsNullOrWhiteSpace(uuid) || uuid == "xxxxxx";
                    var issued = blank ? Guid.NewGuid().ToString() : uuid;
                    var reply = Status(blank ? "New Device" : "Invalid UUID");
                    reply["uuid"] = reply["tuuid"] = issued;
                    db.Mail("access code", Store.Text(user["email"]), "Your access code", "Access code: " + user["access_code"]);
                    return reply;
                }
                if (accessCode.Trim() != Store.Text(user["access_code"]) || string.IsNullOrWhiteSpace(uuid))
                    return Status("Invalid Access Code");
                db.Exec("INSERT INTO devices (user_id, uuid, tablet, added) VALUES (@p0,@p1,@p2,@p3)", user["id"], uuid, tablet, DateTime.UtcNow.ToString("o"));
            }
            return SignedIn(db, user, uuid, userKey);
        }

        /// <summary>null when the account may sign in, else the status text the clients compare.</summary>
        public static string AccountState(Store db, Dictionary<string, object> user, string module = "forms")
        {
            var account = db.Row("SELECT * FROM accounts WHERE id = @p0", user["account_id"]);
            if (account == null || Store.Text(account["status"]) == "hold") return "Account On Hold";
            if (account["expires"] is string expires && expires != "" && DateTime.Parse(expires) < DateTime.UtcNow) return "Expired";
            if (Store.Text(account[module]) != "1") return "Expired Account";
            return null;
        }

        static Dictionary<string, object> Status(string text) => new Dictionary<string, object> { ["u"] = text };

        /// <summary>The user as the clients' FormsUser reads it (short keys), with a new session token.</summary>
        static Dictionary<string, object> SignedIn(Store db, Dictionary<string, object> user, string uuid, string userKey)
        {
            var reply = SignedIn(db, user, uuid);
            if (userKey != null) reply[userKey] = Store.Text(user["id"]);
            return reply;
        }

        static Dictionary<string, object> SignedIn(Store db, Dictionary<string, object> user, string uuid) => new Dictionary<string, object>
        {
            ["a"] = Store.Text(user["account_id"]),
            ["s"] = Store.Text(user["id"]),
            ["u"] = Store.Text(user["id"]),
            ["uuid"] = uuid,
            ["tuuid"] = uuid,
            ["un"] = Store.Text(user["username"]),
            ["p"] = "",
            ["e"] = Store.Text(user["email"]),
            ["f"] = Store.Text(user["first_name"]),
            ["l"] = Store.Text(user["last_name"]),
            ["sel"] = "",
            ["sessionToken"] = db.NewSession((long)user["id"])
        };

        /// <summary>
        /// A new free account (the next id from 100000 up) with its user, from the client's
        /// Registration (fn, ln, e, co, ao, at, c, s, z, cp); the user name is the e-mail address,
        /// and the password and access code are mailed. The reply is the clients'
        /// HttpResponse&lt;Registration&gt;: ResponseCode "200", or "400" with a header and message.
        /// </summary>
        public static Dictionary<string, object> Register(Store db, string jsonObj)
        {
            var r = Store.Fields(jsonObj);
            Dictionary<string, object> Answer(string code, string header, string message) => new Dictionary<string, object>
            {
                ["ResponseCode"] = code, ["MessageHeader"] = header, ["ResponseMessage"] = message,
                ["ResponseData"] = code == "200" ? new Dictionary<string, object> { ["fn"] = r("fn"), ["ln"] = r("ln"), ["e"] = r("e"), ["co"] = r("co"),
                    ["ao"] = r("ao"), ["at"] = r("at"), ["c"] = r("c"), ["s"] = r("s"), ["z"] = r("z"), ["cp"] = r("cp") } : null
            };
            var missing = new[] { ("fn", "first name"), ("ln", "last name"), ("e", "e-mail address") }.Where(x => string.IsNullOrWhiteSpace(r(x.Item1))).Select(x => x.Item2).ToList();
            if (missing.Count > 0) return Answer("400", "Missing information", "Please enter your " + string.Join(", ", missing) + ".");
            if (!System.Text.RegularExpressions.Regex.IsMatch(r("e").Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) return Answer("400", "Invalid e-mail", "The e-mail address is not valid.");
            if (FindUser(db, r("e")) != null) return Answer("400", "Account exists", "An account with this e-mail address already exists. Use Login Assistance to recover it.");
            var accountId = db.Insert("INSERT INTO accounts (id, name, email) VALUES ((SELECT COALESCE(MAX(id) + 1, 100000) FROM accounts WHERE id >= 100000), @p0, @p1)",
                                      r("co") != "" ? r("co") : r("fn") + " " + r("ln"), r("e").Trim());
            var password = Guid.NewGuid().ToString("N").Substring(0, 10);
            var accessCode = Random.Shared.Next(100000, 1000000).ToString();
            db.Insert("INSERT INTO users (account_id, username, email, password, access_code, first_name, last_name) VALUES (@p0,@p1,@p1,@p2,@p3,@p4,@p5)",
                      accountId, r("e").Trim(), password, accessCode, r("fn"), r("ln"));
            db.Mail("registration", r("e").Trim(), "Your new account", "User name: " + r("e").Trim() + "\nPassword: " + password + "\nAccess code: " + accessCode);
            return Answer("200", "Account created", "Your account has been created. Your sign-in details have been e-mailed to you.");
        }

        /// <summary>
        /// Records the user's request to delete the account and mails the confirmation link; false
        /// for no such user.
        /// </summary>
        public static bool RequestDeletion(Store db, HttpRequest request, long userId)
        {
            var user = db.Row("SELECT * FROM users WHERE id = @p0", userId);
            if (user == null) return false;
            db.Mail("delete account", Store.Text(user["email"]), "Confirm the deletion of your account",
                    "Confirm: https://" + request.Host + "/DeleteAccount?user=" + user["id"]);
            return true;
        }

        public static string EmailOfToken(string token)
        {
            try
            {
                var text = token.Replace('-', '+').Replace('_', '/');
                text = text.PadRight(text.Length + (4 - text.Length % 4) % 4, '=');
                using var claims = JsonDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(text)));
                foreach (var name in new[] { "email", "upn", "preferred_username", "unique_name" })
                    if (claims.RootElement.TryGetProperty(name, out var value)) return value.GetString();
            }
            catch (Exception) { }
            return null;
        }
    }
}
