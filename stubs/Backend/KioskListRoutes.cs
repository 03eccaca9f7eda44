// Stands in for the backend REST service's kiosk and branch lists that several areas read: all
// kiosks, all branches, and the kiosks of a user (the kiosks given to that user id through
// engineer access, else those of that user's branch_id, or of the id itself where no user has it;
// an sa or admin account sees all).
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class KioskListRoutes
    {
        public static List<JObject> KiosksOf(Db db, string? userId)
        {
            var user = db.Find("users", "user_id", userId);
            if ((string?)user?["role"] is "sa" or "admin") return db.Table("kiosks").ToList();
            var given = db.Where("access_group_kiosk", "user_id", userId).Select(a => (string?)a["kd_kiosk"]).ToList();
            return given.Count > 0
                ? db.Table("kiosks").Where(k => given.Contains((string?)k["kd_kiosk"])).ToList()
                : db.Where("kiosks", "branch_id", (string?)user?["branch_id"] ?? userId);
        }

        public static void Map(WebApplication app, Db db)
        {
            app.MapGet("/svc/Kiosks", () => StubServer.Json(new JArray(db.Table("kiosks"))));
            app.MapGet("/svc/Branches", () => StubServer.Json(new JArray(db.Table("branches"))));
            app.MapGet("/svc/Kiosks/GetKIOSKsByUserId/{id}", (string id) => StubServer.Json(new JArray(KiosksOf(db, id))));
            app.MapGet("/svc/Kiosks/GetDataKioskByUserId", (string? userId) => StubServer.Json(new JArray(KiosksOf(db, userId))));
        }
    }
}
