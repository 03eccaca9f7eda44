/*
 * Drives the ticket pages over HTTP. Each test signs in as a role through the shared fixture, then
 * either requests a page and checks its markup, or calls a JSON paging endpoint and compares the
 * row ids it returns. Posting tests submit forms through the fixture and check the redirect target
 * rather than the page it leads to.
 */
using System.Net;
using Newtonsoft.Json.Linq;

namespace SignalAdmin.Tests;

public class TiketsTests : IClassFixture<AppFixture>
{
    readonly AppFixture f;
    public TiketsTests(AppFixture f) => this.f = f;

    /// <summary>
    /// Query shared by every paging call: the first ten rows of draw 1, sorted by id ascending,
    /// with the search value sent as the literal text null. Tests append date and kiosk filters
    /// after it.
    /// </summary>
    const string Paging = "draw=1&start=0&length=10&searchValue=null&sortColumn=id&sortDirection=asc";

    /// <summary>
    /// GetStringAsync throws on a non-success status, so a failing endpoint stops the test here
    /// rather than at a later assertion.
    /// </summary>
    static async Task<JObject> Get(HttpClient c, string url) => JObject.Parse(await c.GetStringAsync(url));
    /// <summary>
    /// Keeps the order of the data array, so Equal checks both which rows came back and their
    /// order.
    /// </summary>
    static List<int> Ids(JObject page) => page["data"]!.Select(r => (int)r["id"]!).ToList();

    [Fact]
    public async Task F1_OpenTickets_OfUsersKiosks_FilteredByDateAndKiosk()
    {
        var c = await f.SignIn("kantor3171@signal.test", "kantor123");
        var html = await c.GetStringAsync("/Tikets");
        Assert.Contains("value=\"KSK317102\"", html);
        Assert.DoesNotContain("value=\"KSK327301\"", html); // not a kiosk of branch 3171
        // Unfiltered, the open list holds ticket 1 only. Narrowing to that ticket's own day and
        // kiosk still keeps it, while a range starting the next day drops it.
        Assert.Equal(new[] { 1 }, Ids(await Get(c, "/Tikets/GetDataPaging?" + Paging)));
        Assert.Equal(new[] { 1 }, Ids(await Get(c, "/Tikets/GetDataPaging?" + Paging + "&start_date=2025-03-01&end_date=2025-03-01&kd_kiosk=KSK317101")));
        Assert.Empty(Ids(await Get(c, "/Tikets/GetDataPaging?" + Paging + "&start_date=2025-03-02&end_date=2025-03-31")));
    }

    [Fact]
    public async Task F1_KioskWithoutTickets_GivesEmptyList()
    {
        var c = await f.SignIn("kantor3171@signal.test", "kantor123");
        // A kiosk with no tickets gives recordsFiltered 0 and an empty data array rather than an
        // error.
        var page = await Get(c, "/Tikets/GetDataPaging?" + Paging + "&kd_kiosk=KSK317102");
        Assert.Equal(0, (int)page["recordsFiltered"]!);
        Assert.Empty(Ids(page));
    }

    [Fact]
    public async Task F2_ClosedTickets()
    {
        var c = await f.SignIn("engineer@signal.test", "engineer123");
        Assert.Contains("table-tikets", await c.GetStringAsync("/Tikets/Closed"));
        // Every row of the closed list must carry the status text Closed, and ticket 3 must be
        // among those for this kiosk.
        var page = await Get(c, "/Tikets/GetDataPagingStatusClosed?" + Paging + "&kd_kiosk=KSK317101");
        Assert.Contains(3, Ids(page));
        Assert.All(page["data"]!, r => Assert.Equal("Closed", (string?)r["status_text"]));
    }

    [Fact]
    public async Task F3_Details_WithActivityHistory_UnknownTicketStillRenders()
    {
        var c = await f.SignIn("engineer@signal.test", "engineer123");
        var html = await c.GetStringAsync("/Tikets/Details/1");
        Assert.Contains("Kertas habis", html);
        Assert.Contains("Lobby Kantor Jakarta Pusat", html);
        var row = (await Get(c, "/Tikets/DetailsActivityDataPaging/1?" + Paging))["data"]![0]!;
        Assert.Equal("Kertas diisi ulang", (string?)row["remark"]);
        // The expected text is built with the same format string, so the comparison is text to
        // text. The month abbreviation comes from the test process's current culture.
        Assert.Equal(new DateTime(2025, 3, 1, 10, 30, 0).ToString("dd MMM yyyy HH:mm:ss"), (string?)row["created_at"]);
        // A ticket id with no row still answers 200 rather than 404.
        Assert.Equal(HttpStatusCode.OK, (await c.GetAsync("/Tikets/Details/999")).StatusCode);
    }

    [Fact]
    public async Task F4_Activity_AddsRowToHistory()
    {
        var c = await f.SignIn("engineer@signal.test", "engineer123");
        // The form carries no pic, so the check that pic names the signed-in engineer shows the
        // server takes it from the session.
        var res = await AppFixture.PostForm(c, "/Tikets/Details/1", "/Tikets/Activity", ("downtime_id", "1"), ("remark", "Printer dicek"));
        Assert.Equal("/Tikets/Details/1", res.Headers.Location!.OriginalString);
        var rows = (await Get(c, "/Tikets/DetailsActivityDataPaging/1?" + Paging))["data"]!;
        Assert.Contains(rows, r => (string?)r["remark"] == "Printer dicek" && (string?)r["pic"] == "Budi Teknisi");
    }

    [Fact]
    public async Task F5_Close_MovesTicketFromOpenToClosedList()
    {
        var c = await f.SignIn("sa@signal.test", "sa123");
        // After closing, ticket 2 must appear only in the closed list. Later tests in this class
        // see it there too, because the data is shared.
        var res = await AppFixture.PostForm(c, "/Tikets/Details/2", "/Tikets/Close", ("downtime_id", "2"), ("remark", "Toner diganti"));
        Assert.Equal("/Tikets", res.Headers.Location!.OriginalString);
        Assert.DoesNotContain(2, Ids(await Get(c, "/Tikets/GetDataPaging?" + Paging)));
        Assert.Contains(2, Ids(await Get(c, "/Tikets/GetDataPagingStatusClosed?" + Paging)));
    }

    [Fact]
    public async Task F6_CreateEditDelete_RenderAndReturnToList()
    {
        var c = await f.SignIn("admin@signal.test", "admin123");
        // Each page is posted to itself with no fields, and every one must still redirect to the
        // ticket list.
        foreach (var page in new[] { "/Tikets/Create", "/Tikets/Edit/1", "/Tikets/Delete/1" })
        {
            var res = await AppFixture.PostForm(c, page, page);
            Assert.Equal("/Tikets", res.Headers.Location!.OriginalString);
        }
    }
}
