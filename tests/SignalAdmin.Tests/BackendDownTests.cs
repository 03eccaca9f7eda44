/*
 * Checks how the admin site behaves when its backend has gone away. The fixture signs in while the
 * backend still runs and keeps both that signed-in client and one anti-forgery token. It then
 * stops the backend, so every backend call made in the tests fails. A failed save must redisplay
 * its form with the typed value and an "Error: Connection refused" list item. The active switch
 * must show its failure page, and the password change must answer with JSON whose message holds no
 * stack trace.
 */
using System.Net;
using Newtonsoft.Json.Linq;

namespace SignalAdmin.Tests;

/// <summary>
/// The app whose backend went down after sa signed in: Sa keeps that session and Token is a form
/// token of it, so a test can post any form and see how the failure is shown.
/// </summary>
public class BackendDownFixture : AppFixture
{
    public HttpClient Sa { get; private set; } = null!;
    public string Token { get; private set; } = "";

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        Sa = await SignIn("sa@signal.test", "sa123");
        // One token serves every form posted later, because ASP.NET Core checks the anti-forgery
        // token against the cookie token and the user, not against a particular form.
        Token = AntiForgery(await Sa.GetStringAsync("/Msfields/Create"));
        // Stopping the backend comes last, because after it neither sign-in nor loading a form to
        // take the token from would work.
        await StopBackend();
    }

    public Task<HttpResponseMessage> Post(string action, params (string Name, string Value)[] fields) =>
        Sa.PostAsync(action, new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Name, f.Value))
            .Append(new("__RequestVerificationToken", Token))));
}

public class BackendDownTests : IClassFixture<BackendDownFixture>
{
    readonly BackendDownFixture f;
    public BackendDownTests(BackendDownFixture f) => this.f = f;

    [Theory]
    [InlineData("/Users/Create", "username")]
    [InlineData("/Users/Update/5", "username")]
    [InlineData("/Kiosks/Create", "location")]
    [InlineData("/Kiosks/Edit/2", "location")]
    [InlineData("/Clients/Create", "client_name")]
    [InlineData("/Clients/Edit/2", "client_name")]
    [InlineData("/Msfields/Create", "field_text")]
    [InlineData("/Msfields/Edit/3", "field_text")]
    public async Task FailedSave_ShowsTheFormAgainWithWhatWasTypedAndTheError(string action, string field)
    {
        var res = await f.Post(action, (field, "Tetap Diketik"));
        Assert.Equal(HttpStatusCode.OK, res.StatusCode);
        var html = await res.Content.ReadAsStringAsync();
        Assert.Contains($"name=\"{field}\" value=\"Tetap Diketik\"", html);
        Assert.Contains("<li>Error: Connection refused", html);
    }

    [Fact]
    public async Task D6_ActiveDeactive_ShowsTheFailurePage()
    {
        var res = await f.Post("/ActiveDeactive/5");
        Assert.Contains("Status petugas tidak dapat diubah.", await res.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task D7_ChangePassword_AnswersTheMessageWithoutTheStackTrace()
    {
        var res = await f.Sa.PostAsync("/api/ApiUsers/ChangePassword", new FormUrlEncodedContent(new Dictionary<string, string>
            { ["password"] = "x1", ["confirm_password"] = "x1" }));
        var body = JObject.Parse(await res.Content.ReadAsStringAsync());
        Assert.False((bool)body["status"]!);
        Assert.StartsWith("Connection refused", (string?)body["message"]);
        // A stack trace's frame lines contain " at ", so its absence shows that only the message
        // was sent.
        Assert.DoesNotContain(" at ", (string?)body["message"]);
    }
}
