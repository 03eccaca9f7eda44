/*
 * Covers sign-in, sign-out, the guards on pages that need a session, and the pages that render for
 * anyone. Each test starts from a fresh fixture client or from one already signed in. These
 * clients do not follow redirects, so each step asserts the 302 and its Location itself.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace SignalAdmin.Tests;

public class FoundationTests : IClassFixture<AppFixture>
{
    readonly AppFixture f;
    public FoundationTests(AppFixture f) => this.f = f;

    [Fact]
    public async Task A1_SignIn_RedirectsToDashboardWithSessionUser()
    {
        var c = f.Client();
        // PostForm takes the form from /Auth and posts it back to /Auth. The redirect goes to the
        // root, and the same client then sees the signed-in user on the dashboard.
        var res = await AppFixture.PostForm(c, "/Auth", "/Auth", ("email", "sa@signal.test"), ("password", "sa123"));
        Assert.Equal(HttpStatusCode.Redirect, res.StatusCode);
        Assert.Equal("/", res.Headers.Location!.OriginalString); // Home/Index by the route defaults
        Assert.Contains("Super Admin", await c.GetStringAsync("/Home/Index"));
    }

    [Fact]
    public async Task A1_WrongPassword_ShowsFormAgainWithMessage()
    {
        var res = await AppFixture.PostForm(f.Client(), "/Auth", "/Auth", ("email", "sa@signal.test"), ("password", "wrong"));
        Assert.Equal(HttpStatusCode.OK, res.StatusCode);
        var html = await res.Content.ReadAsStringAsync();
        // The message is compared verbatim, so rewording it in the view breaks this test.
        Assert.Contains("Email atau password salah", html);
        Assert.Contains("name=\"password\"", html);
    }

    [Fact]
    public async Task A2_Logout_ClearsSessionAndPagesLandOnLoginForm()
    {
        var c = await f.SignIn("admin@signal.test", "admin123");
        // Logout answers with the login form itself, not a redirect, and must leave the client
        // without a session.
        Assert.Contains("name=\"password\"", await c.GetStringAsync("/Auth/Logout"));
        var res = await c.GetAsync("/Home/Index");
        // After logout, a protected page redirects. Following its Location by hand must land on
        // the login form.
        Assert.Equal(HttpStatusCode.Redirect, res.StatusCode);
        Assert.Contains("name=\"password\"", await c.GetStringAsync(res.Headers.Location));
    }

    [Theory]
    [InlineData("/Tikets")]
    [InlineData("/Tikets/Closed")]
    [InlineData("/ReportPrints")]
    [InlineData("/ReportCetakA3")]
    [InlineData("/ReportVerifications")]
    [InlineData("/ReportUlangCetak")]
    public async Task A2_ListPagesWithoutSession_GoToLogout(string page)
    {
        // A fresh client has no session. These list pages must send it to Logout rather than
        // straight to the login form.
        var res = await f.Client().GetAsync(page);
        Assert.Equal(HttpStatusCode.Redirect, res.StatusCode);
        Assert.Equal("/Auth/Logout", res.Headers.Location!.OriginalString);
    }

    [Fact]
    public async Task A3_Dashboard_ShowsNameEmailOffice()
    {
        var c = await f.SignIn("engineer@signal.test", "engineer123");
        // The dashboard must show the session user's name and email, plus the name of that user's
        // office.
        var html = await c.GetStringAsync("/");
        Assert.Contains("Budi Teknisi", html);
        Assert.Contains("engineer@signal.test", html);
        Assert.Contains("Kantor Jakarta Pusat", html);
    }

    [Fact]
    public async Task A4_Session_RedirectsToRoot()
    {
        // Even without a session, /Session only redirects to the root.
        var res = await f.Client().GetAsync("/Session");
        Assert.Equal(HttpStatusCode.Redirect, res.StatusCode);
        Assert.Equal("/", res.Headers.Location!.OriginalString);
    }

    [Fact]
    public async Task A5_PrivacyAndErrorPagesRender_ErrorShowsRequestId()
    {
        var c = f.Client();
        Assert.Equal(HttpStatusCode.OK, (await c.GetAsync("/Home/Privacy")).StatusCode);
        var html = await c.GetStringAsync("/Home/Error");
        // The error page must print a non-empty request id inside the code element.
        Assert.Matches(new Regex("Request ID:</strong> <code>[^<]+</code>"), html);
    }
}
