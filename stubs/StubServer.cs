// Stands in for the outside services the app calls: the backend REST service (svc/..., api/...).
// Builds the web app: one Db per server, the bearer-token check, and each area's routes
// (Backend/XxxRoutes.cs, each with `public static void Map(WebApplication app, Db db)`).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class StubServer
    {
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var db = new Db();
            builder.Services.AddSingleton(db);
            var app = builder.Build();

            // svc/... and api/Users/... want "Authorization: Bearer <token from api/Auth/Login>".
            app.Use(async (ctx, next) =>
            {
                var path = ctx.Request.Path;
                if (path.StartsWithSegments("/svc", StringComparison.OrdinalIgnoreCase)
                    || path.StartsWithSegments("/api/Users", StringComparison.OrdinalIgnoreCase))
                {
                    var auth = ctx.Request.Headers.Authorization.ToString();
                    var user = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? db.UserByToken(auth[7..].Trim()) : null;
                    if (user == null)
                    {
                        ctx.Response.StatusCode = 401;
                        return;
                    }
                    ctx.Items["user"] = user;
                }
                await next();
            });

            AuthRoutes.Map(app, db);
            BranchesRoutes.Map(app, db);
            UsersRoutes.Map(app, db);
            ReportsRoutes.Map(app, db);
            MasterDataRoutes.Map(app, db);
            ReaderRoutes.Map(app, db);
            SsoRoutes.Map(app, db);
            UlangCetakRoutes.Map(app, db);
            KioskListRoutes.Map(app, db);
            DowntimesRoutes.Map(app, db);
            KiosksRoutes.Map(app, db);
            MaintenanceRoutes.Map(app, db);
            return app;
        }

        /// <summary>The time a row is written, as the rows carry it (yyyy-MM-ddTHH:mm:ss).</summary>
        public static string Now() => DateTime.Now.ToString("s");

        /// <summary>A JSON answer written with Newtonsoft (JObject/JArray/anything), with a status code.</summary>
        public static IResult Json(object? value, int status = 200) =>
            Results.Content(value is JToken t ? t.ToString(Formatting.None) : JsonConvert.SerializeObject(value),
                "application/json", null, status);

        /// <summary>The request's JSON body (parsed once, dates kept as strings), or null when empty.</summary>
        public static async Task<JToken?> Body(HttpRequest req)
        {
            if (req.HttpContext.Items.TryGetValue("body", out var cached)) return (JToken?)cached;
            using var reader = new StreamReader(req.Body);
            var body = Db.Parse(await reader.ReadToEndAsync());
            req.HttpContext.Items["body"] = body;
            return body;
        }

        /// <summary>The signed-in users row (set by the bearer check).</summary>
        public static JObject User(HttpContext ctx) => (JObject)ctx.Items["user"]!;
    }
}
