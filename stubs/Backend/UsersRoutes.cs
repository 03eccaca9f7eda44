// Stands in for the backend REST service's users, roles and engineers: the user list and records
// (svc/Users/..., api/Users/...), the role list (svc/RoleUser/GetAllData), password changes, the
// active/inactive switch, and the engineers (users with role engineer) with the kiosks given to
// them (access_group_kiosk rows, svc/Engineers/...).
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class UsersRoutes
    {
        static readonly string[] Editable = { "branch_id", "user_id", "username", "email", "telepon", "role", "status" };

        /// <summary>A users row as the backend answers it: no password, with status_text and created_at_formatted.</summary>
        static JObject Show(JObject u)
        {
            var r = (JObject)u.DeepClone();
            r.Remove("password");
            r["status_text"] = (int?)u["status"] == 1 ? "Active" : "Inactive";
            r["created_at_formatted"] = DateTime.TryParse((string?)u["created_at"], CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
                ? d.ToString("dd-MM-yyyy HH:mm", CultureInfo.InvariantCulture) : null;
            return r;
        }

        static IResult Message(int code, string message) =>
            StubServer.Json(new JObject { ["code"] = code, ["status"] = code == 200, ["message"] = message }, code);


        /// <summary>Why the posted user cannot be saved (no email, or an email another user has), else null.</summary>
        static string? Invalid(Db db, JObject body, int id)
        {
            var email = (string?)body["email"];
            if (string.IsNullOrWhiteSpace(email)) return "Email harus diisi";
            return db.Where("users", "email", email).Any(u => (int)u["id"]! != id) ? "Email sudah digunakan" : null;
        }

        public static void Map(WebApplication app, Db db)
        {
            app.MapGet("/svc/Users/GetDataPaging", (HttpRequest req) =>
                StubServer.Json(Paging.Page(req, db.Table("users").ToList().Select(Show))));
            app.MapGet("/svc/Users/{id:int}", (int id) => ById(db, id));
            app.MapGet("/api/Users/{id:int}", (int id) => ById(db, id));
            app.MapGet("/svc/Users/UserId/{userId}", (string userId) =>
                db.Find("users", "user_id", userId) is { } u ? StubServer.Json(Show(u)) : Message(404, "User tidak ditemukan"));
            app.MapGet("/svc/RoleUser/GetAllData", () => StubServer.Json(new JArray(db.Table("roles"))));

            app.MapPost("/svc/Users/Create", async (HttpRequest req) =>
            {
                var body = await StubServer.Body(req) as JObject ?? new JObject();
                if (Invalid(db, body, 0) is { } why) return Message(400, why);
                var row = new JObject();
                foreach (var f in Editable) row[f] = body[f];
                row["password"] = body["password"];
                row["status"] = (int?)body["status"] ?? 1;
                row["created_at"] = StubServer.Now();
                row["created_by"] = body["created_by"];
                row = db.Insert("users", row);
                if (string.IsNullOrEmpty((string?)row["user_id"])) row["user_id"] = $"U{(int)row["id"]!:D4}";
                return StubServer.Json(Show(row));
            });

            app.MapPost("/svc/Users/Update/{id:int}", async (int id, HttpRequest req) =>
            {
                var body = await StubServer.Body(req) as JObject ?? new JObject();
                var user = db.Find("users", "id", id);
                if (user == null) return Message(404, "User tidak ditemukan");
                if (Invalid(db, body, id) is { } why) return Message(400, why);
                lock (db.Lock)
                {
                    foreach (var f in Editable)
                        if (body[f] is { Type: not JTokenType.Null } v) user[f] = v;
                    user["updated_at"] = user["last_updated_at"] = StubServer.Now();
                    user["updated_by"] = body["created_by"];
                }
                return StubServer.Json(Show(user));
            });

            // id 0 (or none) changes the signed-in user's own password.
            app.MapPost("/svc/Users/ChangePassword", async (HttpContext ctx) =>
            {
                var body = await StubServer.Body(ctx.Request) as JObject ?? new JObject();
                var id = (int?)body["id"] ?? 0;
                var user = id == 0 ? StubServer.User(ctx) : db.Find("users", "id", id);
                var password = (string?)body["password"];
                if (user == null) return Message(404, "User tidak ditemukan");
                if (string.IsNullOrEmpty(password)) return Message(400, "Password harus diisi");
                if (password != (string?)body["confirm_password"]) return Message(400, "Password dan Confirmasi Password tidak sama!");
                lock (db.Lock) { user["password"] = password; user["updated_at"] = StubServer.Now(); user["updated_by"] = body["created_by"]; }
                return Message(200, "Password berhasil diubah");
            });

            app.MapPost("/api/Users/ActiveDeactive/{id:int}", (int id) =>
            {
                var user = db.Find("users", "id", id);
                if (user == null) return Message(404, "User tidak ditemukan");
                lock (db.Lock) { user["status"] = (int?)user["status"] == 1 ? 0 : 1; user["updated_at"] = StubServer.Now(); }
                return StubServer.Json(Show(user));
            });

            app.MapGet("/svc/Engineers/GetDataPaging", (HttpRequest req) =>
                StubServer.Json(Paging.Page(req, db.Where("users", "role", "engineer").Select(Show))));

            // The kiosks given to an engineer (by user_id), each with its kiosk's location.
            app.MapGet("/svc/Engineers/ByUserId/{userId}", (string userId) =>
                StubServer.Json(new JArray(db.Where("access_group_kiosk", "user_id", userId).Select(a =>
                {
                    var r = (JObject)a.DeepClone();
                    r["location"] = db.Find("kiosks", "kd_kiosk", (string?)a["kd_kiosk"])?["location"];
                    return r;
                }))));

            app.MapPost("/svc/Engineers/AddKiosk", async (HttpRequest req) =>
            {
                var body = await StubServer.Body(req) as JObject ?? new JObject();
                string? userId = (string?)body["user_id"], kd = (string?)body["kd_kiosk"];
                if (db.Find("users", "user_id", userId) == null || db.Find("kiosks", "kd_kiosk", kd) == null)
                    return Message(400, "Engineer atau kiosk tidak ditemukan");
                if (db.Where("access_group_kiosk", "user_id", userId).Any(a => (string?)a["kd_kiosk"] == kd))
                    return Message(400, "Kiosk sudah diberikan");
                return StubServer.Json(db.Insert("access_group_kiosk", new JObject
                {
                    ["user_id"] = userId, ["kd_kiosk"] = kd, ["created_at"] = StubServer.Now(), ["created_by"] = body["created_by"],
                }));
            });

            app.MapPost("/svc/Engineers/DeleteKiosk", async (HttpRequest req) =>
            {
                var body = await StubServer.Body(req) as JObject ?? new JObject();
                var row = db.Where("access_group_kiosk", "id", (int?)body["id"]).FirstOrDefault(a => (string?)a["user_id"] == (string?)body["user_id"]);
                if (row == null) return Message(404, "Akses kiosk tidak ditemukan");
                lock (db.Lock) db.Table("access_group_kiosk").Remove(row);
                return Message(200, "Akses kiosk dihapus");
            });
        }

        static IResult ById(Db db, int id) =>
            db.Find("users", "id", id) is { } u ? StubServer.Json(Show(u)) : Message(404, "User tidak ditemukan");
    }
}
