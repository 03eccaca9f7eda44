// Stands in for the backend REST service's shared paging rule (used by every GetDataPaging route):
// draw, start, length, searchValue, sortColumn, sortDirection, getAllData from the query string
// or from a JSON body object (also its nested "param" object), answered as
// {draw, recordsTotal, recordsFiltered, data}.
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public record PageArgs(int Draw, int Start, int Length, string? Search, string? SortColumn, string? SortDirection, bool All);

    public static class Paging
    {
        /// <summary>Reads the paging fields from the query string, else from body (or body.param).</summary>
        public static PageArgs Read(HttpRequest req, JObject? body = null)
        {
            var param = body?["param"] as JObject;
            string? Get(string name)
            {
                if (req.Query.TryGetValue(name, out var q)) return q.ToString();
                var t = body?.GetValue(name, StringComparison.OrdinalIgnoreCase) ?? param?.GetValue(name, StringComparison.OrdinalIgnoreCase);
                return t == null || t.Type == JTokenType.Null ? null : t.ToString();
            }
            int Int(string name, int dflt) => int.TryParse(Get(name), out var v) ? v : dflt;
            var search = Get("searchValue");
            if (search == "null") search = null;
            return new PageArgs(Int("draw", 0), Int("start", 0), Int("length", -1), search,
                Get("sortColumn"), Get("sortDirection"), bool.TryParse(Get("getAllData"), out var all) && all);
        }

        /// <summary>Searches, sorts and slices rows (which may already be filtered by the caller).</summary>
        public static JObject Page(IEnumerable<JObject> rows, PageArgs a)
        {
            var all = rows.ToList();
            IEnumerable<JObject> hits = all;
            if (!string.IsNullOrEmpty(a.Search))
                hits = hits.Where(r => r.Properties().Any(p => p.Value.Type == JTokenType.String
                    && p.Value.ToString().Contains(a.Search, StringComparison.OrdinalIgnoreCase)));
            if (!string.IsNullOrEmpty(a.SortColumn))
                hits = string.Equals(a.SortDirection, "desc", StringComparison.OrdinalIgnoreCase)
                    ? hits.OrderByDescending(r => r[a.SortColumn], Compare)
                    : hits.OrderBy(r => r[a.SortColumn], Compare);
            var list = hits.ToList();
            var page = a.All || a.Length < 0 ? list : list.Skip(Math.Max(a.Start, 0)).Take(a.Length);
            return new JObject
            {
                ["draw"] = a.Draw,
                ["recordsTotal"] = all.Count,
                ["recordsFiltered"] = list.Count,
                ["data"] = new JArray(page),
            };
        }

        /// <summary>Read the paging fields from the request and page the rows.</summary>
        public static JObject Page(HttpRequest req, IEnumerable<JObject> rows, JObject? body = null) => Page(rows, Read(req, body));

        static readonly Comparer<JToken?> Compare = Comparer<JToken?>.Create((x, y) =>
        {
            bool xn = x == null || x.Type == JTokenType.Null, yn = y == null || y.Type == JTokenType.Null;
            if (xn || yn) return xn == yn ? 0 : xn ? -1 : 1;
            if (x!.Type is JTokenType.Integer or JTokenType.Float && y!.Type is JTokenType.Integer or JTokenType.Float)
                return ((double)x).CompareTo((double)y);
            return string.Compare(x.ToString(), y!.ToString(), StringComparison.OrdinalIgnoreCase);
        });
    }
}
