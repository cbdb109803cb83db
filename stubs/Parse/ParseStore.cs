// Stand-in for the Parse backend server: one JSON file, <UnityEngine.Engine.DataFolder>/parse-store.json,
// holds the saved objects, the users' password hashes, the logged-in user and the password-reset requests.
// Rows the game only reads from its server (ProductData, CurrencySymbols) come from stubs/Data/parse-rows.json
// (copied beside the program).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Parse
{
    /// <summary>Test helpers (not part of the Parse SDK).</summary>
    public static class ParseClient
    {
        /// <summary>Forgets everything held in memory; the next call re-reads the store file, as after a restart.</summary>
        public static void ResetForTests()
        {
            ParseStore.Forget();
        }

        /// <summary>The e-mails a password reset was requested for, oldest first.</summary>
        public static IReadOnlyList<string> PasswordResetRequests
        {
            get { return ParseStore.ResetRequests(); }
        }
    }

    internal sealed class ParseStore
    {
        private const string FileName = "parse-store.json";
        private static readonly object Gate = new object();
        private static ParseStore _current;
        private static Dictionary<string, List<JsonObject>> _serverRows;

        // File layout: { "classes": { className: { objectId: { field: value } } },
        //                "passwords": { userObjectId: "salted sha-256 hex" },
        //                "currentUser": userObjectId or null,
        //                "passwordResetRequests": [ "e-mail", ... ] }
        // A pointer field is { "__type": "Pointer", "className": ..., "objectId": ... }.
        private readonly string _folder;
        private readonly JsonObject _root;
        private ParseUser _currentUser; // the one instance the game holds and changes

        private ParseStore(string folder)
        {
            _folder = folder;
            string path = Path.Combine(folder, FileName);
            try
            {
                _root = File.Exists(path) ? (JsonObject)JsonNode.Parse(File.ReadAllText(path)) : new JsonObject();
            }
            catch (Exception e) when (e is IOException || e is JsonException || e is InvalidCastException || e is UnauthorizedAccessException)
            {
                throw new ParseException(ParseException.ErrorCode.OtherCause, "Cannot read " + path + ": " + e.Message, e);
            }
            foreach (string part in new[] { "classes", "passwords" })
                if (!(_root[part] is JsonObject)) _root[part] = new JsonObject();
            if (!(_root["passwordResetRequests"] is JsonArray)) _root["passwordResetRequests"] = new JsonArray();

            string userId = (string)_root["currentUser"];
            var row = userId == null ? null : StoredRow(ParseUser.UserClassName, userId);
            if (row != null)
            {
                _currentUser = new ParseUser { ObjectId = userId };
                _currentUser.Fill(ToValues(row));
            }
        }

        // ---- entry points (all under one lock; errors become faulted tasks) ----

        internal static Task Run(Action<ParseStore> action)
        {
            try
            {
                // The SDK's server calls finish later, but here every call runs synchronously
                // under Gate, so the task is already complete. Only a ParseException, including
                // one from reading the store file in Current, becomes a faulted task; any other
                // exception reaches the caller directly.
                lock (Gate) action(Current);
                return Task.CompletedTask;
            }
            catch (ParseException e)
            {
                return Task.FromException(e);
            }
        }

        internal static Task<T> Run<T>(Func<ParseStore, T> action)
        {
            try
            {
                lock (Gate) return Task.FromResult(action(Current));
            }
            catch (ParseException e)
            {
                return Task.FromException<T>(e);
            }
        }

        internal static ParseUser LoggedInUser()
        {
            lock (Gate) return Current._currentUser;
        }

        internal static IReadOnlyList<string> ResetRequests()
        {
            lock (Gate) return Current._root["passwordResetRequests"].AsArray().Select(n => (string)n).ToList();
        }

        internal static void Forget()
        {
            lock (Gate) _current = null;
        }

        /// <summary>The store of the current data folder, read from its file on first use.</summary>
        private static ParseStore Current
        {
            get
            {
                string folder = UnityEngine.Engine.DataFolder;
                // The data lives in a JSON file in the current data folder rather than on a
                // server. If UnityEngine.Engine.DataFolder changes, the in-memory store is dropped
                // and the other folder's file is read instead. The cached server rows are static,
                // so they are kept across that change.
                if (_current == null || _current._folder != folder) _current = new ParseStore(folder);
                return _current;
            }
        }

        // ---- objects ----

        internal void Save(ParseObject obj)
        {
            var user = obj as ParseUser;
            if (user != null && (user.ObjectId == null || _currentUser == null || _currentUser.ObjectId != user.ObjectId))
                throw new ParseException(ParseException.ErrorCode.SessionMissing, "Only the logged-in user can be saved");
            Put(obj);
            Write();
        }

        private void Put(ParseObject obj)
        {
            // An object held in a field is stored as a pointer, so it is saved first if it is new.
            foreach (var value in obj.Fields.Values)
            {
                var child = value as ParseObject;
                if (child != null && child.ObjectId == null) Put(child);
            }
            if (obj.ObjectId == null) obj.ObjectId = NewId();
            var row = new JsonObject();
            foreach (var kv in obj.Fields) row[kv.Key] = ToJson(kv.Value);
            Table(obj.ClassName)[obj.ObjectId] = row;
        }

        internal void Fetch(ParseObject obj)
        {
            var row = obj.ObjectId == null ? null : Row(obj.ClassName, obj.ObjectId);
            if (row == null)
                throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "No " + obj.ClassName + " object with id " + obj.ObjectId);
            obj.Fill(ToValues(row));
        }

        /// <summary>Every row of a class (saved rows, then the server's read-only rows not saved over), as plain values.</summary>
        internal IEnumerable<KeyValuePair<string, Dictionary<string, object>>> Rows(string className)
        {
            var saved = _root["classes"][className] as JsonObject;
            var result = new List<KeyValuePair<string, Dictionary<string, object>>>();
            if (saved != null)
                foreach (var kv in saved)
                    result.Add(new KeyValuePair<string, Dictionary<string, object>>(kv.Key, ToValues((JsonObject)kv.Value)));
            // Rows from parse-rows.json stand in for data that only the server holds. A saved row
            // with the same objectId hides its server row. Server rows themselves are never
            // written back to the store file.
            foreach (var row in ServerRows(className))
            {
                string id = (string)row["objectId"];
                if (saved == null || !saved.ContainsKey(id))
                    result.Add(new KeyValuePair<string, Dictionary<string, object>>(id, ToValues(row)));
            }
            return result;
        }

        private JsonObject Row(string className, string id)
        {
            return StoredRow(className, id) ?? ServerRows(className).FirstOrDefault(r => (string)r["objectId"] == id);
        }

        private JsonObject StoredRow(string className, string id)
        {
            return _root["classes"][className]?[id] as JsonObject;
        }

        private JsonObject Table(string className)
        {
            var classes = _root["classes"].AsObject();
            if (!(classes[className] is JsonObject)) classes[className] = new JsonObject();
            return classes[className].AsObject();
        }

        private string NewId()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            while (true)
            {
                var id = new string(Enumerable.Range(0, 10).Select(_ => chars[RandomNumberGenerator.GetInt32(chars.Length)]).ToArray());
                if (!_root["classes"].AsObject().Any(t => t.Value.AsObject().ContainsKey(id))) return id;
            }
        }

        // ---- users ----

        internal void SignUp(ParseUser user)
        {
            if (string.IsNullOrEmpty(user.Username))
                throw new ParseException(ParseException.ErrorCode.UsernameMissing, "A user name is required");
            if (string.IsNullOrEmpty(user.PendingPassword))
                throw new ParseException(ParseException.ErrorCode.PasswordMissing, "A password is required");
            if (user.ObjectId != null)
                throw new ParseException(ParseException.ErrorCode.OtherCause, "This user has already signed up");
            if (FindUser("username", user.Username, StringComparison.Ordinal) != null)
                throw new ParseException(ParseException.ErrorCode.UsernameTaken, "The user name " + user.Username + " is already taken");
            if (!string.IsNullOrEmpty(user.Email) && FindUser("email", user.Email, StringComparison.OrdinalIgnoreCase) != null)
                throw new ParseException(ParseException.ErrorCode.EmailTaken, "The e-mail " + user.Email + " is already taken");

            Put(user);
            _root["passwords"][user.ObjectId] = Hash(user.ObjectId, user.PendingPassword);
            user.PendingPassword = null;
            _currentUser = user;
            _root["currentUser"] = user.ObjectId;
            Write();
        }

        internal ParseUser LogIn(string username, string password)
        {
            if (string.IsNullOrEmpty(username))
                throw new ParseException(ParseException.ErrorCode.UsernameMissing, "A user name is required");
            if (string.IsNullOrEmpty(password))
                throw new ParseException(ParseException.ErrorCode.PasswordMissing, "A password is required");
            string id = FindUser("username", username, StringComparison.Ordinal);
            if (id == null || (string)_root["passwords"][id] != Hash(id, password))
                throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Invalid username/password.");

            var user = new ParseUser { ObjectId = id };
            user.Fill(ToValues(StoredRow(ParseUser.UserClassName, id)));
            SetCurrentUser(user);
            return user;
        }

        internal void SetCurrentUser(ParseUser user)
        {
            _currentUser = user;
            _root["currentUser"] = user == null ? null : user.ObjectId;
            Write();
        }

        internal void RequestPasswordReset(string email)
        {
            if (string.IsNullOrEmpty(email))
                throw new ParseException(ParseException.ErrorCode.EmailMissing, "An e-mail is required");
            // No e-mail is sent: the address is only recorded in passwordResetRequests. The
            // address is recorded before the user check, so an unknown address stays in the list
            // even though the call then fails with EmailNotFound.
            _root["passwordResetRequests"].AsArray().Add(email);
            Write();
            if (FindUser("email", email, StringComparison.OrdinalIgnoreCase) == null)
                throw new ParseException(ParseException.ErrorCode.EmailNotFound, "No user has the e-mail " + email);
        }

        private string FindUser(string field, string value, StringComparison comparison)
        {
            var users = _root["classes"][ParseUser.UserClassName] as JsonObject;
            if (users == null) return null;
            foreach (var kv in users)
            {
                var stored = kv.Value[field];
                if (stored != null && stored.GetValueKind() == JsonValueKind.String && string.Equals((string)stored, value, comparison))
                    return kv.Key;
            }
            return null;
        }

        private static string Hash(string salt, string password)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(salt + ":" + password))).ToLowerInvariant();
        }

        // ---- file ----

        private void Write()
        {
            string path = Path.Combine(_folder, FileName);
            try
            {
                Directory.CreateDirectory(_folder);
                var options = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
                File.WriteAllText(path + ".tmp", _root.ToJsonString(options));
                File.Move(path + ".tmp", path, true);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new ParseException(ParseException.ErrorCode.OtherCause, "Cannot write " + path + ": " + e.Message, e);
            }
        }

        /// <summary>The server's read-only rows, from parse-rows.json: { className: [ { field: value } ] }.</summary>
        private static List<JsonObject> ServerRows(string className)
        {
            if (_serverRows == null)
            {
                _serverRows = new Dictionary<string, List<JsonObject>>();
                // stubs/Data/** is copied beside the program as StubData/.
                string path = Path.Combine(AppContext.BaseDirectory, "StubData", "parse-rows.json");
                if (File.Exists(path))
                {
                    foreach (var table in JsonNode.Parse(File.ReadAllText(path)).AsObject())
                    {
                        if (!(table.Value is JsonArray)) continue; // e.g. the "_about" note
                        var rows = table.Value.AsArray().Select(r => r.AsObject()).ToList();
                        for (int i = 0; i < rows.Count; i++)
                            if (rows[i]["objectId"] == null) rows[i]["objectId"] = table.Key + (i + 1);
                        _serverRows[table.Key] = rows;
                    }
                }
            }
            List<JsonObject> found;
            return _serverRows.TryGetValue(className, out found) ? found : new List<JsonObject>();
        }

        // ---- values: game objects <-> JSON ----

        private static Dictionary<string, object> ToValues(JsonObject row)
        {
            var values = new Dictionary<string, object>();
            foreach (var kv in row)
                if (kv.Key != "objectId") values[kv.Key] = FromJson(kv.Value);
            return values;
        }

        private static object FromJson(JsonNode node)
        {
            if (node == null) return null;
            switch (node.GetValueKind())
            {
                case JsonValueKind.String: return (string)node;
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Number:
                    long whole;
                    if (node.AsValue().TryGetValue(out whole)) return whole;
                    return node.GetValue<double>();
                case JsonValueKind.Array: return node.AsArray().Select(FromJson).ToList();
                case JsonValueKind.Object:
                    var obj = node.AsObject();
                    if ((string)obj["__type"] == "Pointer")
                        return new PointerRef { ClassName = (string)obj["className"], ObjectId = (string)obj["objectId"] };
                    if ((string)obj["__type"] == "Date")
                        return DateTime.Parse((string)obj["iso"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    return obj.ToDictionary(kv => kv.Key, kv => FromJson(kv.Value));
                default: return null;
            }
        }

        private static JsonNode ToJson(object value)
        {
            if (value == null) return null;
            if (value is string) return JsonValue.Create((string)value);
            if (value is bool) return JsonValue.Create((bool)value);
            if (value is float) return JsonValue.Create(double.Parse(((float)value).ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
            if (value is double || value is decimal) return JsonValue.Create(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            if (value is Enum) return JsonValue.Create(value.ToString());
            if (value is IConvertible && value.GetType().IsPrimitive) return JsonValue.Create(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (value is DateTime)
                return new JsonObject { ["__type"] = "Date", ["iso"] = ((DateTime)value).ToUniversalTime().ToString("o", CultureInfo.InvariantCulture) };
            var obj = value as ParseObject;
            if (obj != null) return Pointer(obj.ClassName, obj.ObjectId);
            var pointer = value as PointerRef;
            if (pointer != null) return Pointer(pointer.ClassName, pointer.ObjectId);
            var dict = value as System.Collections.IDictionary;
            if (dict != null)
            {
                var json = new JsonObject();
                foreach (System.Collections.DictionaryEntry e in dict) json[e.Key.ToString()] = ToJson(e.Value);
                return json;
            }
            var list = value as System.Collections.IEnumerable;
            if (list != null)
            {
                var json = new JsonArray();
                foreach (var item in list) json.Add(ToJson(item));
                return json;
            }
            throw new ArgumentException("A Parse field cannot hold a " + value.GetType().Name);
        }

        private static JsonObject Pointer(string className, string objectId)
        {
            return new JsonObject { ["__type"] = "Pointer", ["className"] = className, ["objectId"] = objectId };
        }

        /// <summary>WhereEqualTo's test: numbers by value, objects by class and id, the rest by Equals.</summary>
        internal static bool SameValue(object stored, object wanted)
        {
            var obj = wanted as ParseObject;
            if (obj != null)
            {
                var pointer = stored as PointerRef;
                return pointer != null && pointer.ClassName == obj.ClassName && pointer.ObjectId == obj.ObjectId;
            }
            if (wanted is Enum) wanted = wanted.ToString();
            if (IsNumber(stored) && IsNumber(wanted))
                return Convert.ToDouble(stored, CultureInfo.InvariantCulture) == Convert.ToDouble(wanted, CultureInfo.InvariantCulture);
            return Equals(stored, wanted);
        }

        private static bool IsNumber(object value)
        {
            return value != null && value.GetType().IsPrimitive && !(value is bool) && !(value is char) || value is decimal;
        }
    }
}
