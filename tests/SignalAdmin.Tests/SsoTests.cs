/*
 * Tests the single sign-on login. SignInSso follows the login form's 'Login SSO' link by hand,
 * asserting the Location at each step. The app's client keeps its cookies across the steps, while
 * a second, plain HttpClient makes the request to the authorize address the app redirects to. That
 * request's redirect leads back to the app, which must send the user to Home/Index2. One test adds
 * a startup filter that exposes session values, so it can read the role the sign-in stored.
 */
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace SignalAdmin.Tests;

public class SsoTests : IClassFixture<AppFixture>
{
    readonly AppFixture f;
    public SsoTests(AppFixture f) => this.f = f;

    /// <summary>From the login form's "Login SSO" link through the sign-in stand-in to Home/Index2.</summary>
    static async Task<(HttpClient App, string Html)> SignInSso(WebApplicationFactory<Program> factory)
    {
        var c = factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        // The link's href is pulled from the rendered login form with a regex, so a change to the
        // anchor's markup breaks the flow.
        var link = Regex.Match(await c.GetStringAsync("/Auth"), "<a [^>]*href=\"([^\"]+)\"[^>]*>Login SSO</a>").Groups[1].Value;
        var authorize = (await c.GetAsync(link)).Headers.Location!;
        // The factory's client reaches only the in-memory test server, so the authorize address is
        // requested with an ordinary HttpClient that does not follow redirects.
        using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        var callback = (await browser.GetAsync(authorize)).Headers.Location!;
        var landing = (await c.GetAsync(callback)).Headers.Location!;
        Assert.Equal("/Home/Index2", landing.OriginalString);
        return (c, await c.GetStringAsync(landing));
    }

    [Fact]
    public async Task K1_LoginSso_ShowsDashboardAndStoresUser()
    {
        var (c, html) = await SignInSso(f.Factory);
        Assert.Contains("Selamat Datang Rina Wulandari", html);
        Assert.Contains("198504122010012005", html);
        Assert.Contains("Kantor Jakarta Pusat", html);
        Assert.Contains("Petugas Loket, Analis Pertanahan", html);
        // The sign-in must also store a user row keyed by the SSO id, and that account must then
        // be able to filter the print report by kiosk.
        var user = f.Db.Find("users", "user_id", "P317100501");
        Assert.Equal("RINA WULANDARI", (string?)user?["username"]);
        Assert.Equal("rina.wulandari@kantor.test", (string?)user?["email"]);
        Assert.Equal("kantah", (string?)user?["role"]);
        Assert.Equal(new[] { "TRX0001" }, await ReportsTests.Rows(c,
            "/ReportPrints/GetDataPaging?start_date=2025-03-01&end_date=2025-03-31&kd_kiosk=KSK317101&jenis_cetak="));
    }

    [Fact]
    public async Task K1_LoginSso_KepalaKantorIsVerifikator()
    {
        // The role is added to the first SSO user under the fixture database's lock. The change
        // stays in the data the other tests of this class use.
        lock (f.Db.Lock) ((JArray)f.Db.Table("sso_users")[0]["roles"]!).Add("KepalaKantorPertanahan");
        // WithWebHostBuilder builds a separate host with SessionProbe registered, so only this
        // test's app answers /__session.
        var (c, html) = await SignInSso(f.Factory.WithWebHostBuilder(b => b.ConfigureServices(s => s.AddSingleton<IStartupFilter, SessionProbe>())));
        Assert.Contains("Kepala Kantor Pertanahan", html);
        Assert.Equal("verifikator", await c.GetStringAsync("/__session?key=roleverifikator"));
    }

    [Fact]
    public async Task K1_Index2WithoutSsoClaims_TakesItsCatchToTheDashboard()
    {
        // Without SSO claims, Index2 must still render the dashboard with 200.
        var res = await f.Client().GetAsync("/Home/Index2");
        Assert.Equal(System.Net.HttpStatusCode.OK, res.StatusCode);
        Assert.Contains("Selamat Datang", await res.Content.ReadAsStringAsync());
    }

    /// <summary>Answers /__session?key=.. with that session value, behind the app's own pipeline.</summary>
    class SessionProbe : IStartupFilter
    {
        /// <summary>
        /// next(app) builds the app's own pipeline first, so this handler runs at its end, after
        /// the session middleware, and only for requests no earlier endpoint answered. A missing
        /// key gives an empty body.
        /// </summary>
        public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next) => app =>
        {
            next(app);
            app.Run(ctx => ctx.Response.WriteAsync(ctx.Session.GetString(ctx.Request.Query["key"].ToString()) ?? ""));
        };
    }
}
