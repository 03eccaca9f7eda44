// Stands in for the backend REST service's downtime tickets (svc/Downtimes/...): the open and the
// closed ticket lists (filtered by dates, kiosk and the kiosks of the user), a ticket's details and
// its activity history, logging an activity and closing a ticket. Tables: downtimes, dt_downtimes.
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class DowntimesRoutes
    {
        const int Closed = 2;

        /// <summary>The ticket row with its kiosk's location joined in.</summary>
        static JObject WithLocation(Db db, JObject t)
        {
            var row = (JObject)t.DeepClone();
            row["location"] = db.Find("kiosks", "kd_kiosk", (string?)t["kd_kiosk"])?["location"];
            return row;
        }

        static DateTime? Date(JToken? t) => DateTime.TryParse((string?)t, out var d) ? d.Date : null;

        /// <summary>Tickets open or closed, of the body's user's kiosks, its kiosk and within its dates.</summary>
        static async Task<IResult> List(HttpRequest req, Db db, bool closed)
        {
            var body = await StubServer.Body(req) as JObject;
            var kiosks = KioskListRoutes.KiosksOf(db, (string?)body?["user_id"]).Select(k => (string?)k["kd_kiosk"]).ToHashSet();
            var kd = (string?)body?["kd_kiosk"];
            DateTime? from = Date(body?["start_date"]), to = Date(body?["end_date"]);
            var rows = db.Table("downtimes").ToList().Where(t =>
                ((int?)t["status"] == Closed) == closed
                && kiosks.Contains((string?)t["kd_kiosk"])
                && (string.IsNullOrEmpty(kd) || (string?)t["kd_kiosk"] == kd)
                && (from == null || Date(t["start_date"]) >= from)
                && (to == null || Date(t["start_date"]) <= to));
            return StubServer.Json(Paging.Page(req, rows.Select(t => WithLocation(db, t)), body));
        }

        /// <summary>Adds an activity (the body's remark, its enginer as pic) to the ticket.</summary>
        static JObject AddActivity(Db db, JObject ticket, JObject body, string? userId) =>
            db.Insert("dt_downtimes", new JObject
            {
                ["downtime_id"] = ticket["id"]!.ToString(),
                ["status"] = ticket["status"],
                ["kd_kiosk"] = ticket["kd_kiosk"],
                ["client_id"] = db.Find("kiosks", "kd_kiosk", (string?)ticket["kd_kiosk"])?["client_id"],
                ["pic"] = body["enginer"],
                ["remark"] = body["remark"],
                ["created_at"] = StubServer.Now(),
                ["created_by"] = userId,
            });

        public static void Map(WebApplication app, Db db)
        {
            app.MapPost("/svc/Downtimes/GetDataPaging/", (HttpRequest req) => List(req, db, false));
            app.MapPost("/svc/Downtimes/GetDataPagingStatusClosed/", (HttpRequest req) => List(req, db, true));

            app.MapGet("/svc/Downtimes/Details/{id}", (string id) =>
                db.Find("downtimes", "id", id) is JObject t ? StubServer.Json(WithLocation(db, t)) : Results.NotFound());

            app.MapGet("/svc/Downtimes/DetailsActivityDataPaging/{id}", (HttpRequest req, string id) =>
                StubServer.Json(Paging.Page(req, db.Where("dt_downtimes", "downtime_id", id))));

            app.MapPost("/svc/Downtimes/Activity", async (HttpRequest req) =>
            {
                var body = await StubServer.Body(req) as JObject;
                if (db.Find("downtimes", "id", (string?)body?["downtime_id"]) is not JObject t) return Results.NotFound();
                return StubServer.Json(AddActivity(db, t, body!, (string?)StubServer.User(req.HttpContext)["user_id"]));
            });

            app.MapPost("/svc/Downtimes/Close", async (HttpRequest req) =>
            {
                var body = await StubServer.Body(req) as JObject;
                if (db.Find("downtimes", "id", (string?)body?["downtime_id"]) is not JObject t) return Results.NotFound();
                lock (db.Lock)
                {
                    t["status"] = Closed;
                    t["status_text"] = "Closed";
                    t["end_date"] = t["updated_at"] = StubServer.Now();
                }
                AddActivity(db, t, body!, (string?)StubServer.User(req.HttpContext)["user_id"]);
                return StubServer.Json(t);
            });
        }
    }
}
