// A plain stand-in for the office's single sign-on service (OpenID Connect; not a rebuilt sign-in
// service): discovery, authorize (signs in at once the first sso_users row, for a client of
// sso_clients), token (checks the client secret, swaps the code for an id token carrying the user's
// claims and an access token carrying email and resource_access.{client}.roles, both signed RS256
// with a key made at start) and keys (that key as JWKS). Also the backend's svc/Users/CreateUserSSO,
// which stores the SSO user in the users table, or updates the row with that user_id.
using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class SsoRoutes
    {
        record Grant(JObject User, string ClientId, string? Nonce);

        public static void Map(WebApplication app, Db db)
        {
            var rsa = RSA.Create(2048);
            var kid = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
            var codes = new Dictionary<string, Grant>();
            string Issuer(HttpRequest req) => $"{req.Scheme}://{req.Host}";
            string Jwt(JObject payload)
            {
                var head = new JObject { ["alg"] = "RS256", ["typ"] = "JWT", ["kid"] = kid };
                var signed = Base64Url.EncodeToString(Encoding.UTF8.GetBytes(head.ToString(Formatting.None))) + "."
                    + Base64Url.EncodeToString(Encoding.UTF8.GetBytes(payload.ToString(Formatting.None)));
                return signed + "." + Base64Url.EncodeToString(rsa.SignData(Encoding.ASCII.GetBytes(signed), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            }

            app.MapGet("/.well-known/openid-configuration", (HttpRequest req) => StubServer.Json(new JObject
            {
                ["issuer"] = Issuer(req),
                ["authorization_endpoint"] = Issuer(req) + "/connect/authorize",
                ["token_endpoint"] = Issuer(req) + "/connect/token",
                ["jwks_uri"] = Issuer(req) + "/connect/keys",
                ["response_types_supported"] = new JArray("code"),
                ["subject_types_supported"] = new JArray("public"),
                ["id_token_signing_alg_values_supported"] = new JArray("RS256"),
            }));

            app.MapGet("/connect/keys", () =>
            {
                var p = rsa.ExportParameters(false);
                return StubServer.Json(new JObject { ["keys"] = new JArray(new JObject
                {
                    ["kty"] = "RSA", ["use"] = "sig", ["alg"] = "RS256", ["kid"] = kid,
                    ["n"] = Base64Url.EncodeToString(p.Modulus), ["e"] = Base64Url.EncodeToString(p.Exponent),
                }) });
            });

            app.MapGet("/connect/authorize", (string? client_id, string? redirect_uri, string? state, string? nonce) =>
            {
                var user = db.Table("sso_users").FirstOrDefault();
                if (db.Find("sso_clients", "client_id", client_id) == null || user == null || redirect_uri == null)
                    return Results.BadRequest("unknown client or no user");
                var code = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
                lock (db.Lock) codes[code] = new Grant(user, client_id!, nonce);
                return Results.Redirect(QueryHelpers.AddQueryString(redirect_uri, new Dictionary<string, string?> { ["code"] = code, ["state"] = state }));
            });

            app.MapPost("/connect/token", async (HttpRequest req) =>
            {
                // The token endpoint ignores grant_type and redirect_uri, and it reads the client
                // secret only from the form. An OpenID Connect token endpoint instead requires
                // grant_type=authorization_code, checks that redirect_uri matches the one sent to
                // authorize, and by default takes client credentials by HTTP Basic.
                var form = await req.ReadFormAsync();
                var client = db.Find("sso_clients", "client_id", form["client_id"].ToString());
                Grant? grant;
                lock (db.Lock) codes.Remove(form["code"].ToString(), out grant);
                if (grant == null || client == null || grant.ClientId != (string?)client["client_id"] || (string?)client["client_secret"] != form["client_secret"])
                    return StubServer.Json(new JObject { ["error"] = "invalid_grant" }, 400);

                var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                JObject Claims() => new() { ["iss"] = Issuer(req), ["sub"] = grant.User["sub"], ["aud"] = grant.ClientId, ["iat"] = now, ["exp"] = now + 3600 };
                var id = Claims();
                foreach (var p in grant.User.Properties().Where(p => p.Name is not ("id" or "sub" or "roles"))) id[p.Name] = p.Value;
                id["nonce"] = grant.Nonce;
                var access = Claims();
                access["email"] = grant.User["email"];
                access["resource_access"] = new JObject { [grant.ClientId] = new JObject { ["roles"] = grant.User["roles"] } };
                return StubServer.Json(new JObject
                {
                    ["access_token"] = Jwt(access), ["id_token"] = Jwt(id), ["token_type"] = "Bearer", ["expires_in"] = 3600,
                });
            });

            app.MapPost("/svc/Users/CreateUserSSO", async (HttpRequest req) =>
            {
                if (await StubServer.Body(req) is not JObject body) return Results.BadRequest();
                lock (db.Lock)
                {
                    var row = db.Find("users", "user_id", (string?)body["user_id"]);
                    var isNew = row == null;
                    row ??= db.Insert("users", new JObject());
                    foreach (var p in body.Properties().Where(p => p.Name != "id" && p.Value.Type != JTokenType.Null
                        && (isNew || p.Name is not ("created_at" or "created_by"))))
                        row[p.Name] = p.Value;
                    return StubServer.Json(row);
                }
            });
        }
    }
}
