/*
 * Covers user administration through the web app and its JSON API: listing, showing, creating and
 * updating users, resetting and changing passwords, switching status, managing engineers' kiosks,
 * and editing one's own profile. Most tests post forms through the fixture as the sa account. They
 * then read the users or access_group_kiosk table directly through the fixture's Db to confirm
 * what was stored. Audit fields are checked too, with created_by and updated_by holding the acting
 * account's user_id.
 */
using System.Net;
using Newtonsoft.Json.Linq;

namespace SignalAdmin.Tests;

// Users each test changes (the stand-in is shared by the class): 4 gets a reset password, 5 (a
// second engineer) is updated, switched and given kiosks, 2 changes its own password, 3 its profile.
public class UsersTests : IClassFixture<AppFixture>
{
    readonly AppFixture f;
    public UsersTests(AppFixture f) => this.f = f;

    /// <summary>
    /// The tests expect this account's user_id, U0001, in created_by and updated_by.
    /// </summary>
    Task<HttpClient> Sa() => f.SignIn("sa@signal.test", "sa123");
    /// <summary>
    /// Looks up by the numeric id used in the URLs, which differs from the U-prefixed user_id
    /// column.
    /// </summary>
    JObject UserRow(int id) => f.Db.Find("users", "id", id)!;
    static async Task<JObject> Json(HttpClient c, string url) => JObject.Parse(await c.GetStringAsync(url));

    [Fact]
    public async Task D1_UsersList_PageAndRowsWithStatusTextAndDate()
    {
        var c = await Sa();
        Assert.Contains("table-users", await c.GetStringAsync("/Users"));
        // The draw value 3 must come back unchanged, and the search must match exactly one user on
        // the page.
        var page = await Json(c, "/Users/GetDataPaging?draw=3&start=0&length=10&searchValue=Budi&sortColumn=username&sortDirection=asc");
        Assert.Equal(3, (int)page["draw"]!);
        var row = (JObject)Assert.Single(page["data"]!);
        Assert.Equal("Budi Teknisi", (string?)row["username"]);
        Assert.Equal("Active", (string?)row["status_text"]);
        // created_at_formatted uses day, month and year separated by dashes, followed by 24-hour
        // time.
        Assert.Equal("04-01-2025 08:00", (string?)row["created_at_formatted"]);
    }

    [Fact]
    public async Task D2_Details_ShowsUser()
    {
        var html = await (await Sa()).GetStringAsync("/Users/Details/3");
        Assert.Contains("Budi Teknisi", html);
        Assert.Contains("engineer@signal.test", html);
    }

    [Fact]
    public async Task D3_Create_AddsUser_TakenEmailShowsFormAgain()
    {
        var c = await Sa();
        (string, string)[] Fields(string email) => new[] { ("username", "Petugas Baru"), ("email", email), ("role", "admin"), ("status", "1"), ("password", "baru123") };
        Assert.Contains("Teknisi kiosk", await c.GetStringAsync("/Users/Create"));
        var res = await AppFixture.PostForm(c, "/Users/Create", "/Users/Create", Fields("baru@signal.test"));
        Assert.Equal("/Users", res.Headers.Location!.OriginalString);
        // created_by comes from the signed-in account, since the form carries no such field.
        Assert.Equal("U0001", (string?)f.Db.Find("users", "email", "baru@signal.test")!["created_by"]);

        res = await AppFixture.PostForm(c, "/Users/Create", "/Users/Create", Fields("sa@signal.test"));
        // A taken email gives no redirect. The form comes back with 200 and the entered username
        // kept, and the table still holds a single user with that email.
        Assert.Equal(HttpStatusCode.OK, res.StatusCode);
        Assert.Contains("Petugas Baru", await res.Content.ReadAsStringAsync());
        Assert.Single(f.Db.Where("users", "email", "sa@signal.test"));
    }

    [Fact]
    public async Task D4_Update_SavesChanges_UnknownUserShowsForm()
    {
        var c = await Sa();
        Assert.Contains("Sari Teknisi", await c.GetStringAsync("/Users/Update/5"));
        // The form sends no password field, and the stored password must stay as it was.
        var res = await AppFixture.PostForm(c, "/Users/Update/5", "/Users/Update/5", ("user_id", "U0005"), ("username", "Sari T."),
            ("email", "engineer2@signal.test"), ("telepon", "0899"), ("role", "engineer"), ("status", "1"));
        Assert.Equal(HttpStatusCode.Redirect, res.StatusCode);
        Assert.Equal("0899", (string?)UserRow(5)["telepon"]);
        Assert.Equal("engineer123", (string?)UserRow(5)["password"]);
        Assert.Equal("U0001", (string?)UserRow(5)["updated_by"]);

        // For id 99, which has no user, the form is re-rendered with 200 and its action still
        // points at that id.
        res = await AppFixture.PostForm(c, "/Users/Update/5", "/Users/Update/99", ("username", "x"), ("email", "x@signal.test"));
        Assert.Equal(HttpStatusCode.OK, res.StatusCode);
        Assert.Contains("action=\"/Users/Update/99\"", await res.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task D5_ResetPassword_NewPasswordSignsIn_RefusedOneShowsWhy()
    {
        var sa = await Sa();
        // Success is shown by signing in with the new password as the office user, whose home page
        // then names its office.
        var res = await AppFixture.PostForm(sa, "/Users/Update/4", "/Users/ResetPassword/4", ("password", "kantor456"));
        Assert.Equal("/Users/Update/4", res.Headers.Location!.OriginalString);
        var c = await f.SignIn("kantor3171@signal.test", "kantor456");
        Assert.Contains("Kantor Jakarta Pusat", await c.GetStringAsync("/"));

        // An empty password gives the same redirect as success. The reason shows only on the next
        // load of the update page, so the message is carried across the redirect.
        res = await AppFixture.PostForm(sa, "/Users/Update/4", "/Users/ResetPassword/4", ("password", ""));
        Assert.Equal("/Users/Update/4", res.Headers.Location!.OriginalString);
        Assert.Contains("Password harus diisi", await sa.GetStringAsync("/Users/Update/4"));
    }

    [Fact]
    public async Task D6_ActiveDeactive_SwitchesStatus()
    {
        var c = await Sa();
        // The current status is read first because the user is shared. The check 1 - before holds
        // only while status is 0 or 1.
        var before = (int)UserRow(5)["status"]!;
        var res = await AppFixture.PostForm(c, "/Users/Update/5", "/ActiveDeactive/5");
        Assert.Equal("/Users/Details/5", res.Headers.Location!.OriginalString);
        Assert.Equal(1 - before, (int)UserRow(5)["status"]!);
        Assert.Contains(before == 1 ? "Inactive" : "Active", await c.GetStringAsync("/Users/Details/5"));
    }

    [Fact]
    public async Task D7_ChangeOwnPassword_Json()
    {
        var c = await f.SignIn("admin@signal.test", "admin123");
        // The request names no user, so the change applies to the signed-in account, which is also
        // recorded in updated_by.
        var res = await c.PostAsync("/api/ApiUsers/ChangePassword", new FormUrlEncodedContent(new Dictionary<string, string>
            { ["password"] = "admin456", ["confirm_password"] = "admin456" }));
        Assert.True((bool)JObject.Parse(await res.Content.ReadAsStringAsync())["status"]!);
        Assert.Equal("admin456", (string?)UserRow(2)["password"]);
        Assert.Equal("U0002", (string?)UserRow(2)["updated_by"]);
    }

    [Fact]
    public async Task D7_ChangePassword_ConfirmationDiffers_MessageAndPasswordUnchanged()
    {
        var c = await f.SignIn("engineer@signal.test", "engineer123");
        // A mismatch still answers with a JSON body carrying status false and a message, and it
        // leaves the stored password untouched.
        var res = await c.PostAsync("/api/ApiUsers/ChangePassword", new FormUrlEncodedContent(new Dictionary<string, string>
            { ["password"] = "new1", ["confirm_password"] = "new2" }));
        var body = JObject.Parse(await res.Content.ReadAsStringAsync());
        Assert.Equal("Password dan Confirmasi Password tidak sama!", (string?)body["message"]);
        Assert.False((bool)body["status"]!);
        Assert.Equal("engineer123", (string?)UserRow(3)["password"]);
    }

    [Fact]
    public async Task D8_EngineersList_OnlyEngineers()
    {
        var c = await Sa();
        Assert.Contains("table-engineers", await c.GetStringAsync("/Engineers"));
        var page = await Json(c, "/Engineers/GetDataPaging?draw=1&start=0&length=10&searchValue=null&sortColumn=user_id&sortDirection=asc");
        // Sorted by user_id ascending, the list must be exactly these two, so users of other roles
        // are left out.
        Assert.Equal(new[] { "U0003", "U0005" }, page["data"]!.Select(r => (string?)r["user_id"]));
    }

    [Fact]
    public async Task D9_EngineerDetails_ShowsKiosksAndKioskChoice()
    {
        var html = await (await Sa()).GetStringAsync("/Engineers/Details/U0003");
        Assert.Contains("Lobby Kantor Jakarta Pusat", html);
        // Each assigned kiosk has a delete form whose action carries the assignment id and
        // engineer id. The markup encodes the ampersand as &amp;. The kiosk choice includes a
        // kiosk from another branch.
        Assert.Contains("action=\"/id?id=1&amp;engineer_id=U0003\"", html);
        Assert.Contains("<option value=\"KSK327301\">", html);
    }

    [Fact]
    public async Task D10_AddAndDeleteKiosk()
    {
        var c = await Sa();
        var res = await AppFixture.PostForm(c, "/Engineers/Details/U0005", "/Engineers/AddKiosk", ("user_id", "U0005"), ("kd_kiosk", "KSK317101"));
        Assert.Equal("/Engineers/Details/U0005", res.Headers.Location!.OriginalString);
        // Adding a kiosk must create exactly one row for this engineer. That row's id then goes
        // into the delete path, which is posted with no fields.
        var row = Assert.Single(f.Db.Where("access_group_kiosk", "user_id", "U0005"));

        res = await AppFixture.PostForm(c, "/Engineers/Details/U0005", $"/id?id={row["id"]}&engineer_id=U0005");
        Assert.Equal("/Engineers/Details/U0005", res.Headers.Location!.OriginalString);
        Assert.Empty(f.Db.Where("access_group_kiosk", "user_id", "U0005"));
    }

    [Fact]
    public async Task D11_Profile_UpdateShowsOnProfilePage()
    {
        var c = await f.SignIn("engineer@signal.test", "engineer123");
        // The profile page belongs to the signed-in user and shows its user_id. After the update
        // it must show the new phone number.
        Assert.Contains("U0003", await c.GetStringAsync("/UserProfile"));
        var res = await AppFixture.PostForm(c, "/UserProfile", "/UserProfile/Update", ("username", "Budi Teknisi"),
            ("email", "engineer@signal.test"), ("telepon", "0811223344"));
        Assert.Equal("/UserProfile", res.Headers.Location!.OriginalString);
        Assert.Contains("0811223344", await c.GetStringAsync("/UserProfile"));
    }
}
