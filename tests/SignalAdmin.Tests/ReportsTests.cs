/*
 * Tests the print, A3 and verification reports, whose tables page through GetDataPaging, plus the
 * older server-paged print report and two other report pages. Rows appends the common paging
 * arguments to a report URL and returns only the transaction ids, so each test states the exact
 * rows, in order, that a filter must give. SsoTests reuses Rows after its own sign-in.
 */
using System.Net;
using System.Text.Json.Nodes;

namespace SignalAdmin.Tests;

public class ReportsTests : IClassFixture<AppFixture>
{
    readonly AppFixture f;
    public ReportsTests(AppFixture f) => this.f = f;

    /// <summary>
    /// Asks for ten rows from the first, sorted by id ascending, with the search given as the
    /// literal text 'null'.
    /// </summary>
    const string Paging = "draw=1&start=0&length=10&searchValue=null&sortColumn=id&sortDirection=asc";

    /// <summary>The transaction ids of the rows a report's GetDataPaging answers.</summary>
    internal static async Task<string[]> Rows(HttpClient c, string url)
    {
        // Paging goes after the test's own query. If a test also passes start or length, its
        // values come first, and H1's last assertion shows those are the ones the endpoint uses.
        var json = JsonNode.Parse(await c.GetStringAsync(url + "&" + Paging))!;
        return json["data"]!.AsArray().Select(r => (string)r!["transaction_id"]!).ToArray();
    }

    [Fact]
    public async Task H1_PrintReport_FiltersByDatesKioskAndPrintType()
    {
        var c = await f.SignIn("engineer@signal.test", "engineer123");
        // The kiosk drop-down lists each kiosk as its code with its location.
        Assert.Contains("<option value=\"KSK327301\">Lobby Kantor Kota Bandung</option>", await c.GetStringAsync("/ReportPrints"));
        const string march = "/ReportPrints/GetDataPaging?start_date=2025-03-01&end_date=2025-03-31";
        // For the same month: with no filters, both prints come back in id order. Print type 301A
        // gives only TRX0002, and kiosk KSK317101 gives only TRX0001.
        Assert.Equal(new[] { "TRX0001", "TRX0002" }, await Rows(c, march + "&kd_kiosk=&jenis_cetak="));
        Assert.Equal(new[] { "TRX0002" }, await Rows(c, march + "&kd_kiosk=&jenis_cetak=301A"));
        Assert.Equal(new[] { "TRX0001" }, await Rows(c, march + "&kd_kiosk=KSK317101&jenis_cetak="));
        Assert.Equal(new[] { "TRX0002" }, await Rows(c, march + "&kd_kiosk=&jenis_cetak=&start=1&length=1")); // the table's paging reaches the backend
    }

    [Fact]
    public async Task H1_PrintReport_DateRangeWithNoPrints_AnswersNoRows()
    {
        var c = await f.SignIn("sa@signal.test", "sa123");
        // A date range with no prints gives an empty data array, not an error.
        Assert.Empty(await Rows(c, "/ReportPrints/GetDataPaging?start_date=2024-01-01&end_date=2024-12-31&kd_kiosk=&jenis_cetak="));
    }

    [Fact]
    public async Task H2_ServerPagedPrintReport_ShowsPageOfPrintsAndPager()
    {
        var c = await f.SignIn("sa@signal.test", "sa123");
        // IndexOld takes the kiosk, the date range as one text and a page number. It renders only
        // that kiosk's prints, a summary of count and page, and the full kiosk list.
        var html = await c.GetStringAsync("/ReportPrints/IndexOld?kd_kiosk=KSK327301&daterange=03/01/2025 - 03/31/2025&pageNumber=1");
        Assert.Contains("TRX0002", html);
        Assert.DoesNotContain("TRX0001", html);
        Assert.Contains("1 data, halaman 1 dari 1", html);
        Assert.Contains("<option value=\"KSK317101\">Lobby Kantor Jakarta Pusat</option>", html);
    }

    [Fact]
    public async Task H3_A3Report_OnlyType301A_KioskListByRole()
    {
        var sa = await f.SignIn("sa@signal.test", "sa123");
        Assert.Contains("Lobby Kantor Kota Bandung</option>", await sa.GetStringAsync("/ReportCetakA3"));
        // The posted jenis_cetak 101 does not change the result. Only the 301A print, TRX0002,
        // comes back.
        Assert.Equal(new[] { "TRX0002" }, await Rows(sa, "/ReportCetakA3/GetDataPaging?kd_kiosk=&jenis_cetak=101"));
        // An office account gets no kiosk list; the page still renders.
        var office = await f.SignIn("kantor3171@signal.test", "kantor123");
        Assert.DoesNotContain("Lobby Kantor", await office.GetStringAsync("/ReportCetakA3"));
    }

    [Fact]
    public async Task H4_VerificationReport_OnlyTheUsersKiosks()
    {
        var c = await f.SignIn("kantor3171@signal.test", "kantor123");
        var page = await c.GetStringAsync("/ReportVerifications");
        Assert.Contains("<option value=\"KSK317102\">Loket Pelayanan Lt. 2</option>", page);
        Assert.DoesNotContain("KSK327301", page);
        // The data is limited to the office's kiosks as well: only TRX0001 for the month.
        Assert.Equal(new[] { "TRX0001" }, await Rows(c, "/ReportVerifications/GetDataPaging?start_date=2025-03-01&end_date=2025-03-31&kd_kiosk="));
    }

    [Fact]
    public async Task H5_PaperAndTonerReportPagesRender()
    {
        var c = await f.SignIn("admin@signal.test", "admin123");
        Assert.Contains("<h1>Laporan Kertas</h1>", await c.GetStringAsync("/ReportPaper"));
        Assert.Contains("<h1>Laporan Toner</h1>", await c.GetStringAsync("/ReportToner"));
        // This path must find no page.
        Assert.Equal(HttpStatusCode.NotFound, (await c.GetAsync("/ReportTonerController1cs")).StatusCode);
    }
}
