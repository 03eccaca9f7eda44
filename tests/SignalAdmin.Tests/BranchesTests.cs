/*
 * Exercises the branch and client pages over HTTP. Each test signs in to get a client with a
 * session, then checks rendered HTML, the paging JSON, redirect targets and the rows left in the
 * fixture's database. All tests in the class share one AppFixture, so rows created here (branch
 * 3578, clients CL317109 and CL317120) stay visible to the other tests. xUnit runs a class's tests
 * one at a time but in no fixed order. Forms go through AppFixture.PostForm, which is given the
 * page the form comes from and the action it posts to.
 */
using System.Net;
using Newtonsoft.Json.Linq;

namespace SignalAdmin.Tests;

public class BranchesTests : IClassFixture<AppFixture>
{
    readonly AppFixture f;
    public BranchesTests(AppFixture f) => this.f = f;

    /// <summary>
    /// Each test calls this once and keeps the returned client for all its requests, because the
    /// session lives in that client's cookies.
    /// </summary>
    Task<HttpClient> Sa() => f.SignIn("sa@signal.test", "sa123");
    /// <summary>
    /// Looks up one row by a single field. Callers index the result after '!', so a missing row
    /// fails with a NullReferenceException rather than an assertion message.
    /// </summary>
    JObject? Row(string table, string field, object value) => f.Db.Find(table, field, value);

    /// <summary>
    /// Checks for a 302 whose Location is exactly the given path. OriginalString keeps the relative
    /// form the app sent, so an absolute URL would not match.
    /// </summary>
    static void RedirectsTo(HttpResponseMessage res, string location)
    {
        Assert.Equal(HttpStatusCode.Redirect, res.StatusCode);
        Assert.Equal(location, res.Headers.Location!.OriginalString);
    }

    [Fact]
    public async Task C1_BranchList_PageAndPagedSearch()
    {
        var c = await Sa();
        // The index page must embed the AJAX endpoint its table calls. The JSON call then searches
        // 'Bandung' and must echo the draw counter back (3 in, 3 out).
        Assert.Contains("/Branches/GetDataPaging", await c.GetStringAsync("/Branches"));
        var json = JObject.Parse(await c.GetStringAsync("/Branches/GetDataPaging?draw=3&start=0&length=10&searchValue=Bandung&sortColumn=branch_id&sortDirection=asc"));
        Assert.Equal(3, (int)json["draw"]!);
        // Single throws if the search matches no branch or more than one, so this also proves
        // exactly one branch matches.
        Assert.Equal("3273", (string?)json["data"]!.Single()["branch_id"]);
    }

    [Fact]
    public async Task C2_CreateBranch_AddsRow_DuplicateShowsFormAgain()
    {
        var c = await Sa();
        // id 0 marks a new record. A successful create redirects to the list, and the row is in
        // the fixture's database straight after the call.
        var res = await AppFixture.PostForm(c, "/Branches/Create", "/Branches/Create", ("id", "0"), ("branch_id", "3578"), ("branch_name", "Kantor Kota Surabaya"), ("status", "1"));
        RedirectsTo(res, "/Branches");
        Assert.Equal("Kantor Kota Surabaya", (string?)Row("branches", "branch_id", "3578")!["branch_name"]);

        // 3171 is a branch code the database already holds. The create must fail by re-rendering
        // the form (200, field still present) instead of redirecting, and Single proves no second
        // row was written.
        res = await AppFixture.PostForm(c, "/Branches/Create", "/Branches/Create", ("id", "0"), ("branch_id", "3171"), ("branch_name", "Dobel"), ("status", "1"));
        Assert.Equal(HttpStatusCode.OK, res.StatusCode);
        Assert.Contains("name=\"branch_name\"", await res.Content.ReadAsStringAsync());
        Assert.Single(f.Db.Where("branches", "branch_id", "3171"));
    }

    [Fact]
    public async Task C3_EditBranch_ShowsClientsAndOptions_SaveUpdates()
    {
        var c = await Sa();
        // The edit view also lists the branch's clients and the group options for the client
        // forms.
        var html = await c.GetStringAsync("/Branches/Edit/3");
        Assert.Contains("Kantor Kota Bandung", html);
        Assert.Contains("CL327301", html);
        Assert.Contains(">Grup 2</option>", html);
        // Unlike create, saving an edit returns to the same edit page rather than to the list.
        var res = await AppFixture.PostForm(c, "/Branches/Edit/3", "/Branches/Edit/3", ("id", "3"), ("branch_id", "3273"), ("branch_name", "Kantor Bandung Raya"), ("status", "1"));
        RedirectsTo(res, "/Branches/Edit/3");
        Assert.Contains("Kantor Bandung Raya", await c.GetStringAsync("/Branches/Edit/3"));
    }

    [Fact]
    public async Task C4_AddAndEditClientFromBranchPage()
    {
        var c = await Sa();
        // The route carries the branch's record id while the body carries its code. The stored
        // client row must then carry the name of branch record 2.
        var res = await AppFixture.PostForm(c, "/Branches/Edit/2", "/Branches/CreateClient/2", ("id", "0"), ("branch_id", "3171"),
            ("client_id", "CL317109"), ("client_name", "Kiosk Baru"), ("client_type", "desktop"), ("group_id", "G1"), ("client_mode", "offline"));
        RedirectsTo(res, "/Branches/Edit/2");
        Assert.Equal("Kantor Jakarta Pusat", (string?)Row("clients", "client_id", "CL317109")!["branch_name"]);

        // The client's record id is read back from the database because EditClient needs it in the
        // form to pick the row to update.
        var id = (string?)Row("clients", "client_id", "CL317109")!["id"];
        res = await AppFixture.PostForm(c, "/Branches/Edit/2", "/Branches/EditClient/2", ("id", id!), ("branch_id", "3171"),
            ("client_id", "CL317109"), ("client_name", "Kiosk Baru Diubah"), ("client_type", "kiosk"), ("group_id", "G2"), ("client_mode", "online"));
        RedirectsTo(res, "/Branches/Edit/2");
        Assert.Contains("Kiosk Baru Diubah", await c.GetStringAsync("/Branches/Edit/2"));
    }

    [Fact]
    public async Task C5_BranchDetailsRenders()
    {
        var res = await (await Sa()).GetAsync("/Branches/Details/2");
        Assert.Equal(HttpStatusCode.OK, res.StatusCode);
        Assert.Contains("/Branches/Edit/2", await res.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task C6_ClientList_OnlyTheOfficesClients()
    {
        // An office account must see only its own office's clients, so a client of another branch
        // must be absent.
        var html = await (await f.SignIn("kantor3171@signal.test", "kantor123")).GetStringAsync("/Clients");
        Assert.Contains("CL317101", html);
        Assert.DoesNotContain("CL327301", html);
    }

    [Fact]
    public async Task C7_ClientDetails()
    {
        var html = await (await Sa()).GetStringAsync("/Clients/Details/3");
        Assert.Contains("Kiosk Bandung 1", html);
        Assert.Contains("conn-327301", html);
    }

    [Fact]
    public async Task C8_CreateClient_UnderSessionOfficeAndUser()
    {
        // The create form sends no branch, creator or status. The stored row must still hold
        // office 3171, user U0003 and status 1, taken from this account's session.
        var c = await f.SignIn("engineer@signal.test", "engineer123");
        Assert.Contains(">Desktop</option>", await c.GetStringAsync("/Clients/Create"));
        var res = await AppFixture.PostForm(c, "/Clients/Create", "/Clients/Create",
            ("id", "0"), ("client_id", "CL317120"), ("client_name", "Kiosk Lobby"), ("client_type", "kiosk"), ("group_id", "G1"), ("client_mode", "online"));
        RedirectsTo(res, "/Clients");
        var row = Row("clients", "client_id", "CL317120")!;
        Assert.Equal(("3171", "U0003", 1), ((string?)row["branch_id"], (string?)row["created_by"], (int?)row["status"]));
    }

    [Fact]
    public async Task C9_EditClient()
    {
        var c = await f.SignIn("engineer@signal.test", "engineer123");
        Assert.Contains("value=\"CL317102\"", await c.GetStringAsync("/Clients/Edit/2"));
        // status 0 is posted and must be stored. created_by must equal U0003 after the edit.
        var res = await AppFixture.PostForm(c, "/Clients/Edit/2", "/Clients/Edit/2",
            ("id", "2"), ("client_id", "CL317102"), ("client_name", "Kiosk Loket 2"), ("client_type", "kiosk"), ("group_id", "G2"), ("client_mode", "offline"), ("status", "0"));
        RedirectsTo(res, "/Clients");
        var row = Row("clients", "id", 2)!;
        Assert.Equal(("Kiosk Loket 2", "offline", 0, "U0003"), ((string?)row["client_name"], (string?)row["client_mode"], (int?)row["status"], (string?)row["created_by"]));
    }

    [Fact]
    public async Task C10_ShareListsAllClients()
    {
        // Unlike /Clients, the share page is not filtered by office: the same office account sees
        // clients of both branches.
        var html = await (await f.SignIn("kantor3171@signal.test", "kantor123")).GetStringAsync("/Home/Share");
        Assert.Contains("CL317101", html);
        Assert.Contains("CL327301", html);
    }
}
