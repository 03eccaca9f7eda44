// A plain stand-in for the ID-card (KTP) reader device (not a rebuilt device), at the address the app
// reads from AppSettings:ReaderUrl. POST ReaderServer with REQUEST_HEADER BEGIN_READ begins a read
// (200); with REQUEST_HEADER READ it answers 401 (not ready) when no read was begun, 204 (waiting)
// when no card lies on it (the ktp_cards table is empty), else 201 with the parts of the card that
// the REQUEST_DATA headers ask for (BIODATA, PHOTO, ...), which ends the read.
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class ReaderRoutes
    {
        public static void Map(WebApplication app, Db db)
        {
            var reading = false;
            app.MapPost("/ReaderServer", (HttpRequest req) =>
            {
                lock (db.Lock)
                {
                    switch (req.Headers["REQUEST_HEADER"].ToString())
                    {
                        case "BEGIN_READ":
                            reading = true;
                            return Results.StatusCode(200);
                        case "READ":
                            var card = db.Table("ktp_cards").FirstOrDefault();
                            if (!reading || card == null) return Results.StatusCode(reading ? 204 : 401);
                            reading = false;
                            var parts = string.Join(",", req.Headers["REQUEST_DATA"].ToArray())
                                .Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
                            var data = new JObject(parts.Select(p => card.Property(p, StringComparison.OrdinalIgnoreCase)).Where(p => p != null));
                            return StubServer.Json(data, 201);
                        default:
                            return Results.StatusCode(402);
                    }
                }
            });
        }
    }
}
