// Stands in for the backend REST service's master data: the field master (svc/Msfields: paged
// list, one field, POST that creates when id is 0 and updates otherwise, refusing an empty
// field_key), the error codes (svc/ErrorCode) and the activities (svc/Activities).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class MasterDataRoutes
    {
        static IResult RowOr404(JObject? row) => row == null ? Results.NotFound() : StubServer.Json(row);

        public static void Map(WebApplication app, Db db)
        {
            app.MapGet("/svc/Msfields/GetDataPaging", (HttpRequest req) => StubServer.Json(Paging.Page(req, db.Table("msfields"))));
            app.MapGet("/svc/Msfields/{id}", (string id) => RowOr404(db.Find("msfields", "id", id)));
            app.MapPost("/svc/Msfields", async (HttpRequest req) =>
            {
                if (await StubServer.Body(req) is not JObject field || string.IsNullOrWhiteSpace((string?)field["field_key"]))
                    return StubServer.Json("field_key wajib diisi", 400);
                if (((int?)field["id"] ?? 0) == 0)
                    return StubServer.Json(db.Insert("msfields", field));
                var row = db.Find("msfields", "id", (int?)field["id"]);
                if (row == null) return Results.NotFound();
                lock (db.Lock) row.Merge(field, new JsonMergeSettings { MergeNullValueHandling = MergeNullValueHandling.Merge });
                return StubServer.Json(row);
            });

            app.MapGet("/svc/ErrorCode", () => StubServer.Json(new JArray(db.Table("error_codes"))));
            app.MapGet("/svc/Activities", () => StubServer.Json(new JArray(db.Table("activities"))));
            app.MapGet("/svc/Activities/Details/{id}", (string id) => RowOr404(db.Find("activities", "id", id)));
        }
    }
}
