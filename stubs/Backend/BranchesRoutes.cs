// Stands in for the backend REST service's branch and client routes: the paged branch list, one
// branch, branch create/update (POST svc/Branches, id 0 creates), the clients (all, one, of a
// branch, of an office), the client form's option lists (branches and the field master rows
// client_type, group_client, client_mode) and client create/update.
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class BranchesRoutes
    {
        /// <summary>Copies the posted fields that carry a value (all but id) onto the row.</summary>
        static void Set(Db db, JObject row, JObject body)
        {
            lock (db.Lock)
                foreach (var p in body.Properties())
                    if (p.Name != "id" && p.Value.Type != JTokenType.Null) row[p.Name] = p.Value;
        }

        /// <summary>Set for a clients row, whose branch_name is that of its branch_id.</summary>
        static void SetClient(Db db, JObject row, JObject body)
        {
            Set(db, row, body);
            row["branch_name"] = db.Find("branches", "branch_id", (string?)row["branch_id"])?["branch_name"];
        }

        static bool Taken(Db db, string table, string field, JToken? value, int id) =>
            db.Where(table, field, value).Any(r => (int?)r["id"] != id);

        static List<JObject> Fields(Db db, string key) =>
            db.Where("msfields", "field_key", key).OrderBy(r => (int?)r["seq"]).ToList();

        public static void Map(WebApplication app, Db db)
        {
            app.MapGet("/svc/Branches/GetDataPaging", (HttpRequest req) => StubServer.Json(Paging.Page(req, db.Table("branches"))));
            app.MapGet("/svc/Branches/{id:int}", (int id) =>
                db.Find("branches", "id", id) is { } b ? StubServer.Json(b) : Results.NotFound());
            app.MapPost("/svc/Branches", async (HttpRequest req) =>
            {
                if (await StubServer.Body(req) is not JObject body) return Results.BadRequest();
                var id = (int?)body["id"] ?? 0;
                if (Taken(db, "branches", "branch_id", body["branch_id"], id))
                    return StubServer.Json("branch_id sudah ada", 400);
                var row = id == 0 ? db.Insert("branches", new JObject { ["created_at"] = StubServer.Now() }) : db.Find("branches", "id", id);
                if (row == null) return Results.NotFound();
                if (id != 0) row["updated_at"] = StubServer.Now();
                Set(db, row, body);
                return StubServer.Json(row);
            });

            app.MapGet("/svc/Clients", () => StubServer.Json(new JArray(db.Table("clients"))));
            app.MapGet("/svc/Clients/{id:int}", (int id) =>
                db.Find("clients", "id", id) is { } c ? StubServer.Json(c) : Results.NotFound());
            app.MapGet("/svc/Clients/BranchId/{branchId}", (string branchId) => StubServer.Json(new JArray(db.Where("clients", "branch_id", branchId))));
            app.MapGet("/svc/Clients/kantorid/{kantorid}", (string kantorid) => StubServer.Json(new JArray(db.Where("clients", "branch_id", kantorid))));
            // The option lists of the client form; branch is the branch of client {id} (none for 0).
            app.MapGet("/svc/Clients/Properties/{id:int}", (int id) => StubServer.Json(new JObject
            {
                ["branch"] = db.Find("branches", "branch_id", (string?)db.Find("clients", "id", id)?["branch_id"]),
                ["branch_list"] = new JArray(db.Table("branches")),
                ["client_type_list"] = new JArray(Fields(db, "client_type")),
                ["group_client_list"] = new JArray(Fields(db, "group_client")),
                ["client_mode_list"] = new JArray(Fields(db, "client_mode")),
            }));
            app.MapPost("/svc/Clients", async (HttpRequest req) =>
            {
                if (await StubServer.Body(req) is not JObject body) return Results.BadRequest();
                if (string.IsNullOrEmpty((string?)body["client_id"]) || Taken(db, "clients", "client_id", body["client_id"], 0))
                    return StubServer.Json("client_id kosong atau sudah ada", 400);
                var row = db.Insert("clients", new JObject { ["created_at"] = StubServer.Now() });
                SetClient(db, row, body);
                return StubServer.Json(row);
            });
            // Updates client {id}.
            app.MapPost("/svc/Clients/Edit/{id:int}", async (int id, HttpRequest req) =>
            {
                if (await StubServer.Body(req) is not JObject body) return Results.BadRequest();
                var row = db.Find("clients", "id", id);
                if (row == null) return Results.NotFound();
                if (Taken(db, "clients", "client_id", body["client_id"], (int)row["id"]!))
                    return StubServer.Json("client_id sudah ada", 400);
                SetClient(db, row, body);
                row["updated_at"] = StubServer.Now();
                return StubServer.Json(row);
            });
        }
    }
}
