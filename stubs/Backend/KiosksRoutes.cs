// Stands in for the backend REST service's kiosk management (KiosksController): the paged kiosk
// list, one kiosk, create and edit, the details of a kiosk (its latest printer, CPU, utilization
// and webcam records, toner and paper refill history, PICs), new device records, toner and paper
// refills (the maintenance page's single paper refill too), and switching every kiosk active or
// inactive with a remark.
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class KiosksRoutes
    {
        static string StatusText(JToken? status) => (int?)status == 1 ? "Active" : "Inactive";

        public static void Map(WebApplication app, Db db)
        {
            app.MapGet("/svc/Kiosks/GetDataPaging", (HttpRequest req) =>
                StubServer.Json(Paging.Page(req, db.Table("kiosks"))));

            app.MapGet("/svc/Kiosks/{id:int}", (int id) =>
                db.Find("kiosks", "id", id) is { } k ? StubServer.Json(k) : StubServer.Json("Kiosk tidak ditemukan", 404));

            // A new kiosk; a kd_kiosk that is empty or already taken is refused.
            app.MapPost("/svc/Kiosks", async (HttpRequest req) =>
            {
                var row = (JObject)(await StubServer.Body(req))!;
                var kd = (string?)row["kd_kiosk"];
                if (string.IsNullOrWhiteSpace(kd) || db.Find("kiosks", "kd_kiosk", kd) != null)
                    return StubServer.Json("Kode kiosk kosong atau sudah ada", 400);
                row["id"] = 0;
                row["status_text"] = StatusText(row["status"]);
                row["created_at"] = StubServer.Now();
                return StubServer.Json(db.Insert("kiosks", row));
            });

            // Writes the form's fields over the kiosk; a kd_kiosk of another kiosk is refused.
            app.MapPost("/svc/Kiosks/Edit/{id:int}", async (int id, HttpRequest req) =>
            {
                var body = (JObject)(await StubServer.Body(req))!;
                var row = db.Find("kiosks", "id", id);
                if (row == null) return StubServer.Json("Kiosk tidak ditemukan", 404);
                if (db.Where("kiosks", "kd_kiosk", (string?)body["kd_kiosk"]).Any(k => k != row))
                    return StubServer.Json("Kode kiosk sudah ada", 400);
                lock (db.Lock)
                {
                    foreach (var p in body.Properties())
                        if (p.Name is not ("id" or "created_at" or "created_by")) row[p.Name] = p.Value;
                    row["status_text"] = StatusText(row["status"]);
                    row["updated_at"] = StubServer.Now();
                }
                return StubServer.Json(row);
            });

            app.MapGet("/svc/Kiosks/GetDetailsKiosks/{kd}", (string kd) =>
            {
                var kiosk = db.Find("kiosks", "kd_kiosk", kd);
                if (kiosk == null) return StubServer.Json("Kiosk tidak ditemukan", 404);
                List<JObject> Of(string table) => db.Where(table, "kd_kiosk", kd).OrderByDescending(r => (int?)r["id"]).ToList();
                var pics = db.Where("access_group_kiosk", "kd_kiosk", kd)
                    .Select(a => (a, u: db.Find("users", "user_id", (string?)a["user_id"])))
                    .Where(x => x.u != null)
                    .Select(x => new JObject
                    {
                        ["id"] = x.a["id"], ["user_id"] = x.u!["user_id"], ["kd_kiosk"] = kd, ["username"] = x.u["username"],
                        ["email"] = x.u["email"], ["telepon"] = x.u["telepon"], ["role"] = x.u["role"],
                    });
                return StubServer.Json(new JObject
                {
                    ["kiosk"] = kiosk,
                    ["printer"] = Of("printers").FirstOrDefault(),
                    ["cpu"] = Of("cpus").FirstOrDefault(),
                    ["utilization"] = Of("utilizations").FirstOrDefault(),
                    ["webcam"] = Of("webcams").FirstOrDefault(),
                    ["toners"] = new JArray(Of("toners")),
                    ["papers"] = new JArray(Of("papers")),
                    ["pics"] = new JArray(pics),
                });
            });

            // Device records and refills of a known kiosk. A post carrying the id of an existing row
            // replaces it (the printer form sends its record's id); id 0 adds a row.
            foreach (var (path, table) in new[] { ("Printer", "printers"), ("Cpu", "cpus"), ("Utilization", "utilizations"),
                ("Webcam", "webcams"), ("RefillToner", "toners"), ("RefillPaper", "papers"), ("RefillPaper2", "papers"),
                ("RefillPaperSingle", "papers") })
            {
                app.MapPost("/svc/Kiosks/" + path, async (HttpRequest req) =>
                {
                    var row = (JObject)(await StubServer.Body(req))!;
                    if (db.Find("kiosks", "kd_kiosk", (string?)row["kd_kiosk"]) == null)
                        return StubServer.Json("Kiosk tidak ditemukan", 400);
                    row["created_at"] = StubServer.Now();
                    lock (db.Lock)
                    {
                        var old = db.Find(table, "id", (int?)row["id"] ?? 0);
                        if (old == null) return StubServer.Json(db.Insert(table, row));
                        row["created_at"] = old["created_at"];
                        row["updated_at"] = StubServer.Now();
                        db.Table(table)[db.Table(table).IndexOf(old)] = row;
                        return StubServer.Json(row);
                    }
                });
            }

            // Every kiosk takes the posted status; the remark is kept in a log table.
            app.MapPost("/svc/Kiosks/ActiveInactive", async (HttpRequest req) =>
            {
                var body = (JObject)(await StubServer.Body(req))!;
                lock (db.Lock)
                {
                    foreach (var k in db.Table("kiosks"))
                    {
                        k["status"] = body["status"];
                        k["status_text"] = StatusText(body["status"]);
                        k["updated_at"] = StubServer.Now();
                    }
                    body["created_at"] = StubServer.Now();
                    db.Insert("kiosk_active_inactive", body);
                }
                return StubServer.Json(db.Table("kiosks").Count);
            });
        }
    }
}
