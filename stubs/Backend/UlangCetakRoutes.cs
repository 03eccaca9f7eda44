// Stands in for the backend REST service's reprint (ulang cetak) routes: the request list, a
// blangko's reprint history, filing a request, the requests awaiting verification and their count,
// approving or rejecting one, the reprint statuses and the reprint report. Requests are the
// ulang_cetak rows (status 1 awaiting verification, 3 approved, 4 rejected), statuses the
// status_ulang_cetak rows.
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class UlangCetakRoutes
    {
        static bool SeesAll(Db db, string? userId) => (string?)db.Find("users", "user_id", userId)?["role"] is "sa" or "admin";

        /// <summary>The requests an account sees: all for sa or admin, else those of its office
        /// (the office of that user id, or the id itself when it names an office).</summary>
        static List<JObject> OfOffice(Db db, string? userId, string? office = null)
        {
            if (SeesAll(db, userId)) return db.Table("ulang_cetak").ToList();
            office ??= (string?)db.Find("users", "user_id", userId)?["branch_id"] ?? userId;
            return db.Where("ulang_cetak", "kantor_id", office);
        }

        static List<JObject> Pending(IEnumerable<JObject> rows) => rows.Where(r => (int?)r["status"] == 1).ToList();

        public static void Map(WebApplication app, Db db)
        {
            app.MapGet("/svc/UlangCetak/GetDataPaging", (HttpRequest req, string? userId) =>
                StubServer.Json(Paging.Page(req, OfOffice(db, userId))));

            app.MapGet("/svc/UlangCetak/GetHistoryDataByKdBlangko/{kd}", (string kd) =>
                StubServer.Json(new JArray(db.Where("ulang_cetak", "kd_blangko", kd).OrderByDescending(r => (string?)r["created_at"]))));

            app.MapPost("/svc/UlangCetak/CreateUlangCetak", async (HttpRequest req) =>
            {
                var body = await StubServer.Body(req) as JObject ?? new JObject();
                var kd = (string?)body["kd_blangko"];
                lock (db.Lock)
                {
                    if (Pending(db.Where("ulang_cetak", "kd_blangko", kd)).Count > 0)
                        return StubServer.Json($"Blangko {kd} masih memiliki permintaan ulang cetak yang menunggu verifikasi", 400);
                    var row = new JObject
                    {
                        ["id"] = 0,
                        // The kiosk is the one the blangko belongs to (the app sends none).
                        ["kd_kiosk"] = (string?)db.Find("blangko", "kd_blangko", kd)?["kd_kiosk"] ?? "",
                        ["kd_blangko"] = kd,
                        ["no_berkas"] = body["no_berkas"],
                        ["tahun"] = body["tahun"],
                        ["keterangan"] = body["keterangan"],
                        ["status"] = 1,
                        ["verifikator_by"] = null,
                        ["pengajuan_by"] = body["pengajuan_by"],
                        ["kantor_id"] = body["kantor_id"],
                        ["created_at"] = StubServer.Now(),
                        ["created_by"] = body["created_by"],
                        ["updated_at"] = null,
                        ["updated_by"] = null,
                    };
                    return StubServer.Json(db.Insert("ulang_cetak", row));
                }
            });

            app.MapGet("/svc/PermintaanVerifikasi/GetDataPaging", (HttpRequest req, string? userId, string? kantorId) =>
                StubServer.Json(Paging.Page(req, Pending(OfOffice(db, userId, kantorId)))));

            app.MapGet("/svc/PermintaanVerifikasi/HasPendingData/{kantorid?}", (string? kantorid) =>
                StubServer.Json(new JObject { ["hasPending"] = Pending(db.Where("ulang_cetak", "kantor_id", kantorid)).Count }));

            app.MapPost("/svc/PermintaanVerifikasi/VerifikasiData", async (HttpRequest req) =>
            {
                var body = await StubServer.Body(req) as JObject ?? new JObject();
                var row = db.Find("ulang_cetak", "id", (int?)body["id"]);
                if (row == null) return StubServer.Json("Permintaan ulang cetak tidak ditemukan", 404);
                var status = (int?)body["status"];
                lock (db.Lock)
                {
                    row["status"] = status;
                    row["keterangan"] = body["keterangan"];
                    row["verifikator_by"] = body["verifikator_by"];
                    row["updated_by"] = body["verifikator_by"];
                    row["updated_at"] = StubServer.Now();
                }
                return StubServer.Json(status == 3 ? "Permintaan ulang cetak disetujui" : "Permintaan ulang cetak ditolak");
            });

            app.MapGet("/svc/StatusUlangCetak/GetStatusReportUlangCetak", () => StubServer.Json(new JArray(db.Table("status_ulang_cetak"))));

            // The report: requests of the user's kiosks, filtered by kiosk (location) and status id.
            app.MapGet("/svc/ReportUlangCetak/GetDataPaging", (HttpRequest req, string? userId, string? location, string? status) =>
            {
                var kiosks = KioskListRoutes.KiosksOf(db, userId).Select(k => (string?)k["kd_kiosk"]).ToList();
                var rows = db.Table("ulang_cetak").Where(r => kiosks.Contains((string?)r["kd_kiosk"])
                    && (string.IsNullOrEmpty(location) || (string?)r["kd_kiosk"] == location)
                    && (string.IsNullOrEmpty(status) || r["status"]?.ToString() == status));
                return StubServer.Json(Paging.Page(req, rows));
            });
        }
    }
}
