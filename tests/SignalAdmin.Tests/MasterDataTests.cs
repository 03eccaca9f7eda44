/*
 * Tests the master-data pages: the field list (Msfields) with create and edit, the error code
 * list, the activity list and two pages that need no sign-in. Field builds a complete field form
 * that varies only in id, key and text, so the create, edit and refused posts share one shape.
 * Fields reads the rows back through the list's paging endpoint rather than from the database.
 */
using System.Net;
using System.Text.Json.Nodes;

namespace SignalAdmin.Tests;

public class MasterDataTests : IClassFixture<AppFixture>
{
    readonly AppFixture f;
    public MasterDataTests(AppFixture f) => this.f = f;

    Task<HttpClient> Admin() => f.SignIn("admin@signal.test", "admin123");

    /// <summary>
    /// id 0 marks a create. seq 9 and status 1 are fixed, and status 1 is the option the refused
    /// form must keep selected.
    /// </summary>
    static (string, string)[] Field(string id, string key, string text) => new[]
    {
        ("id", id), ("field_key", key), ("field_text", text), ("field_value", "V9"),
        ("description", "Uji"), ("seq", "9"), ("status", "1"),
    };

    /// <summary>The field master rows as the compiled list page's table reads them.</summary>
    static async Task<JsonArray> Fields(HttpClient c) => JsonNode.Parse(await c.GetStringAsync(
        "/Msfields/GetDataPaging?draw=1&start=0&length=10&searchValue=null&sortColumn=id&sortDirection=asc"))!["data"]!.AsArray();

    [Fact]
    public async Task I1_FieldList_PageAndPagedRows()
    {
        var c = await Admin();
        Assert.Contains("id=\"table-msfields\"", await c.GetStringAsync("/Msfields"));
        // Searching 'jenis_cetak' matches two rows. Sorted by seq descending, with start=1 and
        // length=1, only the second of them comes back.
        var json = JsonNode.Parse(await c.GetStringAsync(
            "/Msfields/GetDataPaging?draw=3&start=1&length=1&searchValue=jenis_cetak&sortColumn=seq&sortDirection=desc"))!;
        Assert.Equal(3, (int)json["draw"]!);
        Assert.Equal(2, (int)json["recordsFiltered"]!);
        Assert.Equal("Sertipikat", (string)json["data"]![0]!["field_text"]!);
    }

    [Fact]
    public async Task I2_CreateThenEditField_ListShowsChange()
    {
        var c = await Admin();
        var res = await AppFixture.PostForm(c, "/Msfields/Create", "/Msfields/Create", Field("0", "uji_key", "Baru"));
        Assert.Equal("/Msfields", res.Headers.Location!.OriginalString);
        // The create answers with a redirect, not the new id, so the id is found by the row's key
        // in the list.
        var id = (int)(await Fields(c)).Single(r => (string)r!["field_key"]! == "uji_key")!["id"]!;

        Assert.Contains("value=\"Baru\"", await c.GetStringAsync($"/Msfields/Edit/{id}"));
        // The edit posts the same key with new text. It must redirect, and the list must then show
        // the new text for that id.
        res = await AppFixture.PostForm(c, $"/Msfields/Edit/{id}", $"/Msfields/Edit/{id}", Field(id.ToString(), "uji_key", "Diubah"));
        Assert.Equal(HttpStatusCode.Redirect, res.StatusCode);
        Assert.Equal("Diubah", (string)(await Fields(c)).Single(r => (int)r!["id"]! == id)!["field_text"]!);
    }

    [Fact]
    public async Task I2_CreateOrEditRefusedForEmptyKey_ShowsFormAgainWithStatusList()
    {
        var c = await Admin();
        // Both an edit of record 3 and a create must be refused for an empty field_key. Each must
        // re-render the form with the posted text and the status drop-down.
        foreach (var (page, id) in new[] { ("/Msfields/Edit/3", "3"), ("/Msfields/Create", "0") })
        {
            var res = await AppFixture.PostForm(c, page, page, Field(id, "", "Ditolak"));
            Assert.Equal(HttpStatusCode.OK, res.StatusCode);
            var html = await res.Content.ReadAsStringAsync();
            Assert.Contains("name=\"field_key\"", html);
            Assert.Contains("value=\"Ditolak\"", html);
            Assert.Contains("<option selected=\"selected\" value=\"1\">Active</option>", html);
        }
        // Record 3 keeps its key, which proves the refused edit wrote nothing.
        Assert.Equal("status_kiosk", (string?)f.Db.Find("msfields", "id", 3)!["field_key"]);
    }

    [Fact]
    public async Task I3_ErrorCodeList()
    {
        var html = await (await Admin()).GetStringAsync("/ErrorCode");
        // Each error code must appear as its own table cell, with its description on the page.
        Assert.Contains("<td>E02</td>", html);
        Assert.Contains("Toner low", html);
    }

    [Fact]
    public async Task I4_ActivityListAndDetails()
    {
        var c = await Admin();
        var list = await c.GetStringAsync("/Activities");
        Assert.Contains("Isi ulang kertas", list);
        Assert.Contains("href=\"/Activities/Details/2\"", list);
        Assert.Contains("Mengganti toner printer", await c.GetStringAsync("/Activities/Details/2"));
    }

    [Fact]
    public async Task I5_NyraAndQrPagesRender()
    {
        // A fresh client without a session gets both pages. GetStringAsync would throw on a
        // redirect, since a 302 is not a success status.
        var c = f.Client();
        Assert.Contains("<h1>Nyra</h1>", await c.GetStringAsync("/Nyra"));
        Assert.Contains("<h1>QR</h1>", await c.GetStringAsync("/QR"));
    }
}
