// Stands in for the backend REST service's sign-in: POST api/Auth/Login checks email and password
// against the users table and issues a bearer token that the svc/... routes then accept.
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class AuthRoutes
    {
        public static void Map(WebApplication app, Db db)
        {
            app.MapPost("/api/Auth/Login", async (HttpRequest req) =>
            {
                var body = await StubServer.Body(req) as JObject;
                var email = (string?)body?.GetValue("email", StringComparison.OrdinalIgnoreCase);
                var password = (string?)body?.GetValue("password", StringComparison.OrdinalIgnoreCase);
                var user = string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password) ? null
                    : db.Where("users", "email", email).FirstOrDefault(u => (string?)u["password"] == password && (int?)u["status"] == 1);
                if (user == null)
                    return StubServer.Json(new JObject { ["code"] = 401, ["message"] = "Email atau password salah" });

                var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
                lock (db.Lock) db.Tokens[token] = (int)user["id"]!;
                var branch = db.Find("branches", "branch_id", (string?)user["branch_id"]);
                return StubServer.Json(new JObject
                {
                    ["code"] = 200,
                    ["message"] = "Login berhasil",
                    ["token"] = token,
                    ["user_id"] = user["user_id"],
                    ["username"] = user["username"],
                    ["email"] = user["email"],
                    ["role"] = user["role"],
                    ["kantorid"] = user["branch_id"],
                    ["namakantor"] = branch?["branch_name"],
                    ["tipekantorid"] = branch?["tipekantorid"],
                });
            });
        }
    }
}
