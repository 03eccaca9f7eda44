/*
 * Checks reprint requests end to end. An office user files a request for a blangko code, and the
 * request then shows in the office list, the blangko history and the verification list, after
 * which a verification post approves or rejects it. Every test files its own blangko code, so
 * tests sharing the fixture's data don't see each other's requests. Results are confirmed both
 * through the JSON endpoints and directly in the ulang_cetak table via the fixture's Db. The
 * assertions tie status 1 to awaiting verification, 3 to approved and 4 to rejected.
 */
using System.Net;
using Newtonsoft.Json.Linq;

namespace SignalAdmin.Tests;

/// <summary>Jobs G1 to G7: reprint requests, their verification and the reprint report.</summary>
public class UlangCetakTests : IClassFixture<AppFixture>
{
    /// <summary>
    /// Sorted by created_at descending, so a request filed during a test lands among the first ten
    /// rows that the Contains checks read.
    /// </summary>
    const string Paging = "draw=1&start=0&length=10&searchValue=null&sortColumn=created_at&sortDirection=desc";
    readonly AppFixture f;
    public UlangCetakTests(AppFixture f) => this.f = f;

    /// <summary>
    /// Every request is filed as this office user, which is why 3171 later appears as pengajuan_by
    /// and kantor_id.
    /// </summary>
    Task<HttpClient> Office() => f.SignIn("kantor3171@signal.test", "kantor123");
    static async Task<JToken> Get(HttpClient c, string url) => JToken.Parse(await c.GetStringAsync(url));
    /// <summary>
    /// Files with a fixed file number, year and note. The JSON answer carries success on
    /// acceptance, or an error with status 400 when the blangko already has a request awaiting
    /// verification.
    /// </summary>
    static Task<HttpResponseMessage> File(HttpClient c, string kd) => AppFixture.PostForm(c, "/UlangCetak", "/UlangCetak/CreateUlangCetak",
        ("kd_blangko", kd), ("no_berkas", "77"), ("tahun", "2025"), ("keterangan", "Hasil cetak terpotong"));
    /// <summary>
    /// The only inputs are id and keterangan, so the keterangan text decides the outcome: the tests
    /// send the approval label to get status 3 and a reason to get status 4.
    /// </summary>
    static Task<HttpResponseMessage> Verifikasi(HttpClient c, int id, string keterangan) => c.PostAsync("/PermintaanVerifikasi/Verifikasi",
        new FormUrlEncodedContent(new Dictionary<string, string> { ["id"] = id.ToString(), ["keterangan"] = keterangan }));
    static IEnumerable<string?> Blangkos(JToken page) => page["data"]!.Select(r => (string?)r["kd_blangko"]);
    /// <summary>
    /// Looks up the row's id by blangko code in the table. Each test files its code once, so the
    /// lookup has a single match.
    /// </summary>
    int IdOf(string kd) => (int)f.Db.Find("ulang_cetak", "kd_blangko", kd)!["id"]!;

    [Fact]
    public async Task G1_List_ShowsTheOfficeRequestsWithTotal()
    {
        var c = await Office();
        Assert.Contains("table-ulang-cetak", await c.GetStringAsync("/UlangCetak"));
        var page = await Get(c, "/UlangCetak/GetDataPaging?" + Paging);
        Assert.Contains("AA0000001", Blangkos(page));
        // Another office's request must not appear in this list. Total must equal the number of
        // rows on this page.
        Assert.DoesNotContain("AB0000001", Blangkos(page)); // another office's request
        Assert.Equal(page["data"]!.Count(), (int)page["total"]!);
    }

    [Fact]
    public async Task G2_History_ListsTheBlangkoRequests()
    {
        var c = await Office();
        // The history is not limited to the caller's office: this blangko's request belongs to
        // another office, yet its single approved row comes back as a bare JSON array.
        var res = await c.PostAsync("/UlangCetak/RiwayatUlangCetak", new FormUrlEncodedContent(new Dictionary<string, string> { ["kd_blangko"] = "AB0000001" }));
        var row = Assert.Single(JArray.Parse(await res.Content.ReadAsStringAsync()));
        Assert.Equal(3, (int)row["status"]!);
    }

    [Fact]
    public async Task G3_File_ShowsInListHistoryAndVerificationList()
    {
        var c = await Office();
        var res = await File(c, "AC0000001");
        Assert.Equal(HttpStatusCode.OK, res.StatusCode);
        Assert.True((bool)JObject.Parse(await res.Content.ReadAsStringAsync())["success"]!);
        Assert.Contains("AC0000001", Blangkos(await Get(c, "/UlangCetak/GetDataPaging?" + Paging)));
        Assert.Contains("AC0000001", Blangkos(await Get(c, "/PermintaanVerifikasi/GetDataPaging?" + Paging)));
        var history = await c.PostAsync("/UlangCetak/RiwayatUlangCetak", new FormUrlEncodedContent(new Dictionary<string, string> { ["kd_blangko"] = "AC0000001" }));
        // The form sends no filer, so pengajuan_by equal to the office id shows it is taken from
        // the session user.
        Assert.Equal("3171", (string?)JArray.Parse(await history.Content.ReadAsStringAsync()).Single()["pengajuan_by"]); // the session user
    }

    [Fact]
    public async Task G3_BlangkoAwaitingVerification_IsRefusedWithTheReason()
    {
        var c = await Office();
        await File(c, "AD0000001");
        // The second filing for the same code is refused while the first still awaits
        // verification, and the table keeps only the first row.
        var res = await File(c, "AD0000001");
        Assert.Equal(HttpStatusCode.BadRequest, res.StatusCode);
        Assert.Contains("menunggu verifikasi", (string?)JObject.Parse(await res.Content.ReadAsStringAsync())["error"]);
        Assert.Single(f.Db.Where("ulang_cetak", "kd_blangko", "AD0000001"));
    }

    [Fact]
    public async Task G4_VerificationList_ShowsOnlyRequestsAwaitingVerification()
    {
        var c = await f.SignIn("admin@signal.test", "admin123");
        Assert.Contains("table-verifikasi", await c.GetStringAsync("/PermintaanVerifikasi"));
        var page = await Get(c, "/PermintaanVerifikasi/GetDataPaging?" + Paging);
        Assert.NotEmpty(page["data"]!);
        // Relies on at least one status 1 request existing. Every row returned must be in that
        // status.
        Assert.All(page["data"]!, r => Assert.Equal(1, (int)r["status"]!));
    }

    [Fact]
    public async Task G5_HasPending_CountsTheOfficeRequestsAwaitingVerification()
    {
        var c = await Office();
        await File(c, "AE0000001");
        // The expected count is taken from the table after filing, so it stays right whatever
        // other tests have filed or verified before. hasPending is compared as a count, not as a
        // flag.
        var expected = f.Db.Where("ulang_cetak", "kantor_id", "3171").Count(r => (int?)r["status"] == 1);
        Assert.Equal(expected, (int)(await Get(c, "/PermintaanVerifikasi/HasPending"))["hasPending"]!);
    }

    [Fact]
    public async Task G6_Approve_SetsStatus3AndLeavesTheVerificationList()
    {
        var c = await Office();
        await File(c, "AF0000001");
        // The office user verifies its own request here and succeeds. The row moves to status 3
        // and drops out of the verification list.
        var res = JObject.Parse(await (await Verifikasi(c, IdOf("AF0000001"), "Disetujui")).Content.ReadAsStringAsync());
        Assert.True((bool)res["result"]!);
        Assert.Equal(3, (int)f.Db.Find("ulang_cetak", "kd_blangko", "AF0000001")!["status"]!);
        Assert.DoesNotContain("AF0000001", Blangkos(await Get(c, "/PermintaanVerifikasi/GetDataPaging?" + Paging)));
    }

    [Fact]
    public async Task G6_Reject_SetsStatus4WithTheReason()
    {
        var c = await Office();
        await File(c, "AG0000001");
        var res = await Verifikasi(c, IdOf("AG0000001"), "Nomor berkas salah");
        Assert.Equal("Permintaan ulang cetak ditolak", (string?)JObject.Parse(await res.Content.ReadAsStringAsync())["message"]);
        var row = f.Db.Find("ulang_cetak", "kd_blangko", "AG0000001")!;
        // Rejection overwrites keterangan with the reason, replacing the note that was given at
        // filing.
        Assert.Equal(4, (int)row["status"]!);
        Assert.Equal("Nomor berkas salah", (string?)row["keterangan"]);
    }

    [Fact]
    public async Task G7_Report_FiltersByLocationAndStatus()
    {
        var c = await f.SignIn("admin@signal.test", "admin123");
        var html = await c.GetStringAsync("/ReportUlangCetak");
        Assert.Contains("<option value=\"KSK327301\">Lobby Kantor Kota Bandung</option>", html);
        Assert.Contains("<option value=\"3\">Disetujui</option>", html);
        // Filtering by this kiosk and status 3 must give exactly one blangko, while status 1 at
        // the same kiosk gives none.
        Assert.Equal(new[] { "AB0000001" }, Blangkos(await Get(c, "/ReportUlangCetak/GetDataPaging?" + Paging + "&location=KSK327301&status=3")));
        Assert.Empty(Blangkos(await Get(c, "/ReportUlangCetak/GetDataPaging?" + Paging + "&location=KSK327301&status=1")));
    }
}
