// Stands in for the backend REST service's maintenance and blangko (blank form) routes: the
// maintenance kiosk lists of a branch code (the kiosks of that user, KioskListRoutes.KiosksOf),
// a kiosk's maintenance details, the blangko rows' edit and order, the blangko number check, and
// the access log.
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class MaintenanceRoutes
    {
        /// <summary>Where a blangko number stands: printed (in prints), available (inside a paper
        /// refill's start..end range) or not found; only at that kiosk when kdKiosk is given.</summary>
        static JObject Check(Db db, string? kd, string? kdKiosk)
        {
            bool Here(JObject r) => kdKiosk == null || string.Equals((string?)r["kd_kiosk"], kdKiosk, StringComparison.OrdinalIgnoreCase);
            bool Within(JObject p) => (string?)p["start_kd_blangko"] is { } s && (string?)p["end_kd_blangko"] is { } e
                && kd!.Length == s.Length && kd.Length == e.Length
                && string.CompareOrdinal(s, kd) <= 0 && string.CompareOrdinal(kd, e) <= 0;
            var answer = new JObject { ["kd_blangko"] = kd, ["kd_kiosk"] = kdKiosk };
            var print = string.IsNullOrEmpty(kd) ? null : db.Where("prints", "no_blangko", kd).FirstOrDefault(Here);
            var paper = print != null || string.IsNullOrEmpty(kd) ? null : db.Table("papers").Where(Here).FirstOrDefault(Within);
            if (print != null)
            {
                answer["kd_kiosk"] = print["kd_kiosk"];
                answer["status"] = "printed";
                answer["message"] = $"Blangko {kd} sudah dicetak di kiosk {print["kd_kiosk"]} ({print["location"]}) pada {print["created_at"]}";
            }
            else if (paper != null)
            {
                answer["kd_kiosk"] = paper["kd_kiosk"];
                answer["status"] = "available";
                answer["message"] = $"Blangko {kd} ada di kiosk {paper["kd_kiosk"]} (isi kertas {paper["start_kd_blangko"]} s/d {paper["end_kd_blangko"]}), belum dicetak";
            }
            else
            {
                answer["status"] = "not found";
                answer["message"] = $"Blangko {kd} tidak ditemukan";
            }
            return answer;
        }

        static IResult NotFound(string what) => StubServer.Json(what + " tidak ditemukan", 404);

        public static void Map(WebApplication app, Db db)
        {
            app.MapGet("/svc/Maintenance/Kiosks/GetDataPaging/{branch_code}", (HttpRequest req, string branch_code) =>
                StubServer.Json(Paging.Page(req, KioskListRoutes.KiosksOf(db, branch_code))));
            app.MapGet("/svc/Maintenance/Kiosks/{branch_code}", (string branch_code) =>
                StubServer.Json(new JArray(KioskListRoutes.KiosksOf(db, branch_code))));

            app.MapPost("/svc/LogAccess/PostData", async (HttpRequest req) =>
            {
                if (await StubServer.Body(req) is not JObject entry) return StubServer.Json("Data kosong", 400);
                entry["id"] = 0;
                return StubServer.Json(db.Insert("log_access", entry));
            });

            app.MapGet("/svc/Kiosks/GetDetailsMaintenance/{kd}", (string kd) =>
            {
                var kiosk = db.Find("kiosks", "kd_kiosk", kd);
                if (kiosk == null) return NotFound("Kiosk " + kd);
                return StubServer.Json(new JObject
                {
                    ["kiosk"] = kiosk,
                    ["printer"] = db.Find("printers", "kd_kiosk", kd),
                    ["toners"] = new JArray(db.Where("toners", "kd_kiosk", kd).OrderByDescending(r => (int?)r["id"])),
                    ["papers"] = new JArray(db.Where("papers", "kd_kiosk", kd).OrderByDescending(r => (int?)r["id"])),
                    ["blangko"] = new JArray(db.Where("blangko", "kd_kiosk", kd).OrderBy(r => (int?)r["seq"])),
                });
            });

            // A blangko row's number, seq and status, as sent (fields left null stay as they are).
            app.MapPost("/svc/Blangko/Edit/{id}", async (HttpRequest req, int id) =>
            {
                var body = await StubServer.Body(req) as JObject;
                var row = db.Find("blangko", "id", id);
                if (row == null || body == null) return NotFound("Blangko " + id);
                lock (db.Lock)
                {
                    foreach (var f in new[] { "kd_blangko", "seq", "status" })
                        if (body[f] is { Type: not JTokenType.Null } v) row[f] = v;
                    row["updated_at"] = StubServer.Now();
                    row["updated_by"] = body["created_by"];
                }
                return StubServer.Json(row);
            });

            app.MapPost("/svc/Blangko/UpdateSeqBlangko", async (HttpRequest req) =>
            {
                var body = await StubServer.Body(req) as JObject;
                var row = db.Find("blangko", "id", (int?)body?["id"]);
                if (row == null) return NotFound("Blangko " + body?["id"]);
                lock (db.Lock) row["seq"] = body!["seq"];
                return StubServer.Json(row);
            });

            app.MapGet("/svc/Blangko/CheckBlangko/{kd}", (string kd) => StubServer.Json(Check(db, kd, null)));
            app.MapPost("/svc/Blangko/CheckBlangkoByKiosk", async (HttpRequest req) =>
            {
                var body = await StubServer.Body(req) as JObject;
                return StubServer.Json(Check(db, (string?)body?["kd_blangko"], (string?)body?["kd_kiosk"]));
            });
        }
    }
}
