/*
 * Tests the maintenance pages: the kiosk list scoped to the signed-in account, the access log, the
 * kiosk details, the refill and blangko update actions, and the blangko lookup API. Actions on one
 * kiosk are posted with the anti-forgery token of that kiosk's details page. Most of them redirect
 * back there, so results are read from the re-rendered page and from the fixture database. Tests
 * in the class share that database, so the refills and blangko changes in E5 stay visible to E4
 * and E6.
 */
using System.Net;
using Newtonsoft.Json.Linq;

namespace SignalAdmin.Tests;

public class MaintenanceTests : IClassFixture<AppFixture>
{
    readonly AppFixture f;
    public MaintenanceTests(AppFixture f) => this.f = f;

    Task<HttpClient> Engineer() => f.SignIn("engineer@signal.test", "engineer123");

    /// <summary>POSTs to a Maintenance action with the anti-forgery token of the kiosk's details page.</summary>
    static async Task<HttpResponseMessage> PostFromDetails(HttpClient c, string action, params (string, string)[] fields) =>
        await AppFixture.PostForm(c, "/Maintenance/Details/KSK317101", "/Maintenance/" + action, fields);

    [Fact]
    public async Task E1_MaintenancePage_PagesTheKioskOfTheBranchCode()
    {
        var c = await f.SignIn("kantor3171@signal.test", "kantor123"); // user_id 3171 is the branch code
        Assert.Contains("/Maintenance/PostDataLog", await c.GetStringAsync("/Maintenance"));
        // Under the descending sort the office's two kiosks come as KSK317102, then KSK317101.
        // start=1 skips the first, so one row comes back while recordsTotal still counts two.
        // searchValue is the literal text 'null'.
        var page = JObject.Parse(await c.GetStringAsync(
            "/Maintenance/GetDataPaging?draw=3&start=1&length=10&searchValue=null&sortColumn=kd_kiosk&sortDirection=desc"));
        Assert.Equal(3, (int)page["draw"]!);
        Assert.Equal(2, (int)page["recordsTotal"]!);
        Assert.Equal("KSK317101", (string?)Assert.Single(page["data"]!)["kd_kiosk"]);
    }

    [Fact]
    public async Task E2_Index1_ListsTheUsersKiosksWithDetailsLinks()
    {
        // Index1 lists only the signed-in user's kiosks, each with a link to its details page. The
        // page must hold the link for KSK317101 and another kiosk's location, but nothing for
        // KSK317102.
        var html = await (await Engineer()).GetStringAsync("/Maintenance/Index1");
        Assert.Contains("href=\"/Maintenance/Details/KSK317101\"", html);
        Assert.Contains("Lobby Kantor Kota Bandung", html);
        Assert.DoesNotContain("KSK317102", html);
    }

    [Fact]
    public async Task E3_PostDataLog_StoresTheAccessEntry()
    {
        // A GET is enough to write the log row. The row must belong to the signed-in user and
        // record Maintenance/Index as its endpoint.
        var res = await (await Engineer()).GetAsync("/Maintenance/PostDataLog");
        Assert.Equal(HttpStatusCode.OK, res.StatusCode);
        Assert.Contains(f.Db.Where("log_access", "user_id", "U0003"), r => (string?)r["endpoint"] == "Maintenance/Index");
    }

    [Fact]
    public async Task E4_Details_ShowsKioskPrinterRefillsAndBlangko_UnknownKioskStillRenders()
    {
        var c = await Engineer();
        var html = await c.GetStringAsync("/Maintenance/Details/KSK317101");
        // The blangko number AA0000002 must sit in an editable input, not only as text.
        foreach (var s in new[] { "Lobby Kantor Jakarta Pusat", "Printer Warna A4", "TB-1000", "AA0000400", "value=\"AA0000002\"" })
            Assert.Contains(s, html);
        // An unknown kiosk code still renders the page with 200 rather than failing.
        Assert.Equal(HttpStatusCode.OK, (await c.GetAsync("/Maintenance/Details/NOPE")).StatusCode);
    }

    [Fact]
    public async Task E5_RefillsAndBlangkoEdits_ShowOnTheDetailsPage()
    {
        var c = await Engineer();
        // Refills 250 sheets numbered AC0000001 to AC0000250. The end number must later appear on
        // the details page.
        var res = await PostFromDetails(c, "RefillPaperSingle", ("kd_kiosk", "KSK317101"), ("amount_added", "250"),
            ("start_kd_blangko", "AC0000001"), ("end_kd_blangko", "AC0000250"));
        Assert.Equal("/Maintenance/Details/KSK317101", res.Headers.Location!.OriginalString);
        await PostFromDetails(c, "RefillToner", ("kd_kiosk", "KSK317101"), ("color", "cyan"), ("serial_number_toner", "TC-1002"));
        // UpdateBlangko replaces record 2's number and status. UpdateSeqBlangko then changes only
        // its seq, answering 200 instead of redirecting, and 404 for an id that does not exist.
        await PostFromDetails(c, "UpdateBlangko", ("id", "2"), ("kd_kiosk", "KSK317101"), ("kd_blangko", "AA0000009"), ("status", "1"));
        res = await PostFromDetails(c, "UpdateSeqBlangko", ("id", "2"), ("seq", "7"));
        Assert.Equal(HttpStatusCode.OK, res.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await PostFromDetails(c, "UpdateSeqBlangko", ("id", "999"), ("seq", "7"))).StatusCode);
        var html = await c.GetStringAsync("/Maintenance/Details/KSK317101");
        Assert.Contains("AC0000250", html);
        Assert.Contains("TC-1002", html);
        Assert.Contains("value=\"AA0000009\"", html);
        // seq comes from UpdateSeqBlangko and status from the earlier UpdateBlangko, so the seq
        // update must leave the other fields alone.
        var row = f.Db.Find("blangko", "id", 2)!;
        Assert.Equal((7, 1), ((int)row["seq"]!, (int)row["status"]!));
    }

    [Fact]
    public async Task E6_CheckBlangko_SaysWhereANumberStands()
    {
        var c = await Engineer();
        // Searching by number alone must report that the number was printed, and on which kiosk.
        var printed = JObject.Parse(await c.GetStringAsync("/api/ApiCheckBlangko/Search/AB0000001"));
        Assert.Equal(("printed", "KSK327301"), ((string?)printed["status"], (string?)printed["kd_kiosk"]));
        // SearchByKiosk takes a plain form post with no anti-forgery token, and reports the
        // number's state for that kiosk.
        var byKiosk = await c.PostAsync("/api/ApiCheckBlangko/SearchByKiosk", new FormUrlEncodedContent(new Dictionary<string, string>
            { ["kd_kiosk"] = "KSK317101", ["kd_blangko"] = "AA0000050" }));
        Assert.Equal("available", (string?)JObject.Parse(await byKiosk.Content.ReadAsStringAsync())["status"]);
    }

    [Fact]
    public async Task E6_CheckBlangko_UnknownNumberIsNotFound()
    {
        // GetStringAsync throws on a non-success status, so an unknown number must answer
        // normally, with status 'not found' in the body.
        var res = JObject.Parse(await (await Engineer()).GetStringAsync("/api/ApiCheckBlangko/Search/ZZ0000001"));
        Assert.Equal("not found", (string?)res["status"]);
    }
}
