using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Stubs;

namespace SignalAdmin.Tests;

/// <summary>
/// The real app (WebApplicationFactory) pointed at a fresh backend stand-in on a free loopback
/// port. One per test class (IClassFixture), so each class starts from the seed data.
/// </summary>
public class AppFixture : IAsyncLifetime
{
    WebApplication stub = null!;
    public WebApplicationFactory<Program> Factory { get; private set; } = null!;
    /// <summary>The stand-in's tables, to check backend state.</summary>
    public Db Db => stub.Services.GetRequiredService<Db>();
    /// <summary>The stand-in's address, with a trailing slash.</summary>
    public string StubUrl { get; private set; } = "";

    public virtual async Task InitializeAsync()
    {
        stub = StubServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
        await stub.StartAsync();
        StubUrl = stub.Urls.First() + "/";
        Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b
            .UseSetting("AppSettings:ApiUrl", StubUrl)
            .UseSetting("AppSettings:ReaderUrl", StubUrl)
            .UseSetting("Sso:Authority", StubUrl)
            .UseSetting("AppSettings:WebUrl", "http://localhost"));
    }

    /// <summary>Stops the stand-in: every later backend call fails (connection refused).</summary>
    public Task StopBackend() => stub.StopAsync();

    public async Task DisposeAsync()
    {
        await Factory.DisposeAsync();
        await stub.DisposeAsync();
    }

    /// <summary>A client that keeps cookies (the session) and does not follow redirects.</summary>
    public HttpClient Client() => Factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

    /// <summary>A client signed in through the login form at /Auth.</summary>
    public async Task<HttpClient> SignIn(string email, string password)
    {
        var c = Client();
        await PostForm(c, "/Auth", "/Auth", ("email", email), ("password", password));
        return c;
    }

    /// <summary>The anti-forgery token of the (first) form in an HTML page.</summary>
    public static string AntiForgery(string html) =>
        Regex.Match(html, "<input[^>]*name=\"__RequestVerificationToken\"[^>]*value=\"([^\"]+)\"").Groups[1].Value;

    /// <summary>GETs the form page, then POSTs the fields with its anti-forgery token to action.</summary>
    public static async Task<HttpResponseMessage> PostForm(HttpClient c, string page, string action, params (string Name, string Value)[] fields)
    {
        var token = AntiForgery(await c.GetStringAsync(page));
        var form = fields.Select(f => new KeyValuePair<string, string>(f.Name, f.Value))
            .Append(new("__RequestVerificationToken", token));
        return await c.PostAsync(action, new FormUrlEncodedContent(form));
    }
}
