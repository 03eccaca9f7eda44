// Stands in for the backend REST service's reports: the prints and the verifications of the
// kiosks a user may see, filtered by dates, kiosk and print type (print_id), paged for the data
// tables (svc/Prints/GetDataPaging, svc/Reports/VerificationGetDataPaging) or by page number
// (svc/Reports/Prints).
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class ReportsRoutes
    {
        static DateTime? Day(JToken? t) => DateTime.TryParse((string?)t, out var d) ? d.Date : null;

        /// <summary>Rows of the user's kiosks; a filter left empty (or kiosk "Semua") takes all.</summary>
        static List<JObject> Filter(Db db, string table, JObject? f, string? userId, string? kdKiosk, string? jenisCetak = null)
        {
            var mine = KioskListRoutes.KiosksOf(db, userId).Select(k => (string?)k["kd_kiosk"]).ToHashSet();
            DateTime? from = Day(f?["start_date"]), to = Day(f?["end_date"]);
            lock (db.Lock)
                return db.Table(table).Where(r => mine.Contains((string?)r["kd_kiosk"])
                    && (string.IsNullOrEmpty(kdKiosk) || kdKiosk == "Semua" || (string?)r["kd_kiosk"] == kdKiosk)
                    && (string.IsNullOrEmpty(jenisCetak) || (string?)r["print_id"] == jenisCetak)
                    && Day(r["created_at"]) is var day && (from == null || day >= from) && (to == null || day <= to)).ToList();
        }

        public static void Map(WebApplication app, Db db)
        {
            // The user comes as userID and the paging as dataTablesParameters.
            app.MapPost("/svc/Prints/GetDataPaging", async (HttpRequest req) =>
            {
                var f = await StubServer.Body(req) as JObject;
                var rows = Filter(db, "prints", f, (string?)f?["userID"], (string?)f?["kd_kiosk"], (string?)f?["jenis_cetak"]);
                return StubServer.Json(Paging.Page(req, rows, f?["dataTablesParameters"] as JObject));
            });

            app.MapPost("/svc/Reports/VerificationGetDataPaging", async (HttpRequest req) =>
            {
                var f = await StubServer.Body(req) as JObject;
                var rows = Filter(db, "verifications", f, (string?)f?["user_id"], (string?)f?["kd_kiosk"]);
                return StubServer.Json(Paging.Page(req, rows, f?["dataTable"] as JObject));
            });

            // Pages by page_number and page_size; str3 is the kiosk code ("Semua" for all).
            app.MapPost("/svc/Reports/Prints", async (HttpRequest req) =>
            {
                var f = await StubServer.Body(req) as JObject;
                var userId = (string?)StubServer.User(req.HttpContext)["user_id"];
                var rows = Filter(db, "prints", f, userId, (string?)f?["str3"]);
                int size = Math.Max((int?)f?["page_size"] ?? 10, 1), page = Math.Max((int?)f?["page_number"] ?? 1, 1);
                int pages = (rows.Count + size - 1) / size, startPage = Math.Max(1, page - 2);
                return StubServer.Json(new JObject
                {
                    ["kiosks"] = new JArray(KioskListRoutes.KiosksOf(db, userId)),
                    ["prints"] = new JArray(rows.Skip((page - 1) * size).Take(size)),
                    ["paginationMetadata"] = new JObject
                    {
                        ["PageSize"] = size,
                        ["TotalPages"] = pages,
                        ["CurrentPage"] = page,
                        ["TotalRecords"] = rows.Count,
                        ["StartPage"] = startPage,
                        ["EndPage"] = Math.Min(pages, startPage + 4),
                        ["PreviousPage"] = Math.Max(1, page - 1),
                        ["NextPage"] = Math.Min(Math.Max(pages, 1), page + 1),
                    },
                });
            });
        }
    }
}
