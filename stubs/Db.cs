// Stands in for the backend REST service's database: in-memory tables filled from seed.json
// (beside the assembly) at start. Rows are JObjects whose field names are the JSON names of the
// app's models (snake_case). Every write goes through Lock.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class Db
    {
        public readonly object Lock = new();
        public Dictionary<string, List<JObject>> Tables { get; } = new();
        /// <summary>Tokens issued by api/Auth/Login: token -> the users row's id.</summary>
        public Dictionary<string, int> Tokens { get; } = new();

        public Db(string? seedPath = null)
        {
            seedPath ??= Path.Combine(Path.GetDirectoryName(typeof(Db).Assembly.Location)!, "seed.json");
            var seed = (JObject)Parse(File.ReadAllText(seedPath))!;
            foreach (var p in seed.Properties())
                Tables[p.Name] = p.Value.Children<JObject>().ToList();
        }

        /// <summary>Parses JSON keeping date strings as strings (so they go back out unchanged).</summary>
        public static JToken? Parse(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return JToken.ReadFrom(reader);
        }

        /// <summary>The table's rows (an empty table is made on first use).</summary>
        public List<JObject> Table(string name)
        {
            lock (Lock)
            {
                if (!Tables.TryGetValue(name, out var rows)) Tables[name] = rows = new List<JObject>();
                return rows;
            }
        }

        public int NextId(string table)
        {
            lock (Lock) return Table(table).Select(r => (int?)r["id"] ?? 0).DefaultIfEmpty(0).Max() + 1;
        }

        static bool Same(JToken? a, object? value) =>
            a != null && a.Type != JTokenType.Null && value != null && string.Equals(a.ToString(), value.ToString(), StringComparison.OrdinalIgnoreCase);

        /// <summary>Rows whose field equals value (compared as text, case-insensitive).</summary>
        public List<JObject> Where(string table, string field, object? value)
        {
            lock (Lock) return Table(table).Where(r => Same(r[field], value)).ToList();
        }

        public JObject? Find(string table, string field, object? value) => Where(table, field, value).FirstOrDefault();

        /// <summary>Adds the row with the next id (when it has none or 0) and returns it.</summary>
        public JObject Insert(string table, JObject row)
        {
            lock (Lock)
            {
                if (((int?)row["id"] ?? 0) == 0) row["id"] = NextId(table);
                Table(table).Add(row);
                return row;
            }
        }

        /// <summary>The signed-in users row for a token, or null.</summary>
        public JObject? UserByToken(string token)
        {
            lock (Lock) return Tokens.TryGetValue(token, out var id) ? Find("users", "id", id) : null;
        }
    }
}
