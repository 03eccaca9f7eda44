/*
 * Tests kiosk management: the paged list, create and edit, the details page, the device update
 * forms, bulk activation, and toner and paper refills. Many actions redirect back to the details
 * page of kiosk KSK327301, so PostOnDetails folds the post, the redirect check and the reload of
 * that page into one call. All tests share one fixture database. B6 leaves every kiosk's status
 * text as Active, and B2 adds KSK900001, whose code does not contain the 'KSK3' that B1 searches
 * for.
 */
using System.Net;
using Newtonsoft.Json.Linq;

namespace SignalAdmin.Tests;

public class KiosksTests : IClassFixture<AppFixture>
{
    readonly AppFixture f;
    public KiosksTests(AppFixture f) => this.f = f;

    const string Details = "/Kiosks/Details/KSK327301";

    Task<HttpClient> Admin() => f.SignIn("sa@signal.test", "sa123");

    /// <summary>
    /// Asks for the first ten matches, sorted by code descending, with draw 7. The search is put
    /// into the query unescaped, so it must hold no characters that need escaping.
    /// </summary>
    static async Task<JObject> Page(HttpClient c, string search) => JObject.Parse(await c.GetStringAsync(
        $"/Kiosks/GetDataPaging?draw=7&start=0&length=10&searchValue={search}&sortColumn=kd_kiosk&sortDirection=desc"));

    /// <summary>Posts a form of the details page for kiosk KSK327301, checks it returns there, and gives the page.</summary>
    static async Task<string> PostOnDetails(HttpClient c, string action, params (string, string)[] fields)
    {
        // kd_kiosk is appended to every form so the action knows which kiosk to change and where
        // to return. Callers pass only the other fields.
        var res = await AppFixture.PostForm(c, Details, action, fields.Append(("kd_kiosk", "KSK327301")).ToArray());
        // Only the Location is checked. A response without a redirect has no Location and fails
        // here with a NullReferenceException.
        Assert.Equal(Details, res.Headers.Location!.OriginalString);
        return await c.GetStringAsync(Details);
    }

    [Fact]
    public async Task B1_List_PagedSearchedSorted()
    {
        var c = await Admin();
        Assert.Contains("id=\"table-kiosks\"", await c.GetStringAsync("/Kiosks"));
        var page = await Page(c, "KSK3");
        Assert.Equal(7, (int)page["draw"]!);
        // Three kiosks have codes containing 'KSK3': KSK317101, KSK317102 and KSK327301. Under the
        // descending sort, KSK327301 comes first.
        Assert.Equal(3, (int)page["recordsFiltered"]!);
        Assert.Equal("KSK327301", (string?)page["data"]![0]!["kd_kiosk"]);
    }

    [Fact]
    public async Task B2_Create_ShowsInList_DuplicateCodeBackToForm()
    {
        var c = await Admin();
        var res = await AppFixture.PostForm(c, "/Kiosks/Create", "/Kiosks/Create",
            ("kd_kiosk", "KSK900001"), ("location", "Mal Baru"), ("branch_id", "3273"), ("status", "0"));
        Assert.Equal("/Kiosks", res.Headers.Location!.OriginalString);
        // The new kiosk is read through the same paging endpoint the list uses, not straight from
        // the database.
        var row = (await Page(c, "KSK900001"))["data"]![0]!;
        Assert.Equal("Mal Baru", (string?)row["location"]);
        Assert.Equal(1, (int)row["status"]!); // the action makes every new kiosk active

        // Posting only an existing code must send the user back to Create by redirect, not by
        // re-rendering, and write no second row.
        res = await AppFixture.PostForm(c, "/Kiosks/Create", "/Kiosks/Create", ("kd_kiosk", "KSK317101"));
        Assert.Equal("/Kiosks/Create", res.Headers.Location!.OriginalString);
        Assert.Single(f.Db.Where("kiosks", "kd_kiosk", "KSK317101"));
    }

    [Fact]
    public async Task B3_Edit_ShowsOnDetails_FailedSaveRendersForm()
    {
        var c = await Admin();
        Assert.Contains("value=\"KSK317102\"", await c.GetStringAsync("/Kiosks/Edit/2"));
        // A successful edit goes to the list. The change is then checked on the details page,
        // which is looked up by code rather than id.
        var res = await AppFixture.PostForm(c, "/Kiosks/Edit/2", "/Kiosks/Edit/2",
            ("id", "2"), ("kd_kiosk", "KSK317102"), ("location", "Loket Lantai 3"), ("branch_id", "3171"), ("status", "1"));
        Assert.Equal("/Kiosks", res.Headers.Location!.OriginalString);
        Assert.Contains("Loket Lantai 3", await c.GetStringAsync("/Kiosks/Details/KSK317102"));

        // id 99 names no kiosk, so the save fails. The response must re-render the form with the
        // posted code and 3273 selected in the branch drop-down.
        res = await AppFixture.PostForm(c, "/Kiosks/Edit/2", "/Kiosks/Edit/99", ("id", "99"), ("kd_kiosk", "KSK999999"), ("branch_id", "3273"));
        Assert.Equal(HttpStatusCode.OK, res.StatusCode);
        var html = await res.Content.ReadAsStringAsync();
        Assert.Contains("value=\"KSK999999\"", html);
        Assert.Contains("<option selected=\"selected\" value=\"3273\">", html); // the branch list is back
    }

    [Fact]
    public async Task B4_Details_ShowsKioskDevicesHistoryAndPics()
    {
        var html = await (await Admin()).GetStringAsync("/Kiosks/Details/KSK317101");
        // Each string checks a different section of the details page: kiosk, printer, CPU,
        // network, display, toner and paper history, and technician.
        foreach (var s in new[] { "Lobby Kantor Jakarta Pusat", "Printer Warna A4", "Quad Core 2.0 GHz", "20 Mbps", "1920x1080", "TB-1000", "AA0000400", "Budi Teknisi" })
            Assert.Contains(s, html);
    }

    [Fact]
    public async Task B5_PrinterCpuUtilizationWebcam_ShowOnDetails()
    {
        var c = await Admin();
        // papers_qty 321 is sent but only the printer name is checked.
        var html = await PostOnDetails(c, "/Kiosks/Printer", ("id", "2"), ("printer_name", "Printer Baru X1"), ("papers_qty", "321"));
        Assert.Contains("Printer Baru X1", html);
        Assert.Single(f.Db.Where("printers", "kd_kiosk", "KSK327301")); // the record with the form's id was replaced
        // The CPU, Utilization and Webcam posts carry no id. Each change must show on the reloaded
        // page, and utilization shows as an input value.
        Assert.Contains("Octa Core 3.1 GHz", await PostOnDetails(c, "/Kiosks/Cpu", ("processor", "Octa Core 3.1 GHz")));
        Assert.Contains("value=\"97\"", await PostOnDetails(c, "/Kiosks/Utilization", ("cpu", "97"), ("ram", "10")));
        Assert.Contains("Kamera Depan Z", await PostOnDetails(c, "/Kiosks/Webcam", ("device_name", "Kamera Depan Z")));
    }

    [Fact]
    public async Task B6_InactiveAllThenActiveAll_SetEveryKiosk()
    {
        var c = await Admin();
        // InactiveAll takes a remark and changes every kiosk at once, so the check walks the whole
        // kiosks table.
        var res = await AppFixture.PostForm(c, "/Kiosks", "/Kiosks/InactiveAll", ("remark", "Libur nasional"));
        Assert.Equal("/Kiosks", res.Headers.Location!.OriginalString);
        Assert.All(f.Db.Table("kiosks"), k => Assert.Equal(0, (int)k["status"]!));
        await AppFixture.PostForm(c, "/Kiosks", "/Kiosks/ActiveAll", ("remark", "Buka kembali"));
        // ActiveAll is checked through status_text, the label each kiosk row holds next to its
        // numeric status.
        Assert.All(f.Db.Table("kiosks"), k => Assert.Equal("Active", (string?)k["status_text"]));
    }

    [Fact]
    public async Task B7_RefillToner_ShowsInHistory()
    {
        // The new toner serial must appear in its own history cell. remaining_toner 4 is sent but
        // not checked.
        var html = await PostOnDetails(await Admin(), "/Kiosks/RefillToner",
            ("color", "magenta"), ("serial_number_before", "TM-2001"), ("serial_number_toner", "TM-2002"), ("remaining_toner", "4"));
        Assert.Contains("<td>TM-2002</td>", html);
    }

    [Fact]
    public async Task B8_RefillPaperRangeStartOnlyRangeAgain_ShowInHistory_EmptyPrefixBackOnDetailsWithError()
    {
        var c = await Admin();
        // The spaces around prefix and number must be trimmed: ' AC ' and '0000500 ' combine to
        // AC0000500, the end of the range.
        Assert.Contains("<td>AC0000500</td>", await PostOnDetails(c, "/Kiosks/RefillPaper",
            ("start_char", " AC "), ("start_number", "0000101"), ("end_char", "AC"), ("end_number", "0000500 ")));
        // RefillPaper2 takes only a start. The history must show AD0000001, which is the prefix
        // joined to the start number.
        Assert.Contains("<td>AD0000001</td>", await PostOnDetails(c, "/Kiosks/RefillPaper2", ("start_char", "AD"), ("start_number", "0000001")));
        // RefillPaper3 takes a full range, like RefillPaper. Its end, AE plus 0000200, gives
        // AE0000200.
        Assert.Contains("<td>AE0000200</td>", await PostOnDetails(c, "/Kiosks/RefillPaper3",
            ("start_char", "AE"), ("start_number", "0000101"), ("end_char", "AE"), ("end_number", "0000200")));

        // The paper count taken before the bad post lets the test prove nothing was written.
        var papers = f.Db.Table("papers").Count;
        // An empty start prefix is refused. The action still redirects to the details page, shows
        // the error there in a red alert, and leaves the papers table the same size.
        var res = await AppFixture.PostForm(c, Details, "/Kiosks/RefillPaper", ("kd_kiosk", "KSK327301"),
            ("start_char", ""), ("start_number", "1"), ("end_char", "AF"), ("end_number", "2"));
        Assert.Equal(Details, res.Headers.Location!.OriginalString);
        Assert.Contains("alert-danger m-3\">Error: ", await c.GetStringAsync(Details));
        Assert.Equal(papers, f.Db.Table("papers").Count);
    }
}
