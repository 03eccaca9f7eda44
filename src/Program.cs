using System.Security.Claims;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Razor.Hosting;
using Microsoft.Extensions.FileProviders;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using SignalAdmin;

// The two pages that ship only in compiled form.
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Msfields_Index), "mvc.1.0.view", "/Views/Msfields/Index.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Users_Index), "mvc.1.0.view", "/Views/Users/Index.cshtml")]

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddControllersWithViews();
builder.Services.Configure<AppSettings>(builder.Configuration.GetSection("AppSettings"));
builder.Services.AddDistributedMemoryCache();
builder.Services.AddSession();
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
    .AddCookie()
    .AddOpenIdConnect(o =>
    {
        // The office's sign-in service: Authority, ClientId, ClientSecret (and RequireHttpsMetadata).
        builder.Configuration.GetSection("Sso").Bind(o);
        o.ResponseType = OpenIdConnectResponseType.Code;
        o.MapInboundClaims = false; // the SSO claims keep their own names (pegawaiid, nip, ...)
        // The code comes back by a plain redirect, and the correlation and nonce cookies need no https:
        // sign-in also works on plain http (the stand-in).
        o.ResponseMode = OpenIdConnectResponseMode.Query;
        o.CorrelationCookie.SecurePolicy = o.NonceCookie.SecurePolicy = CookieSecurePolicy.SameAsRequest;
        o.CorrelationCookie.SameSite = o.NonceCookie.SameSite = SameSiteMode.Lax;
        // Home/Index2 reads the access token from the user, as the access_token claim.
        o.Events.OnTokenValidated = ctx =>
        {
            ctx.Principal!.Identities.First().AddClaim(new Claim("access_token", ctx.TokenEndpointResponse!.AccessToken));
            return Task.CompletedTask;
        };
    });

var app = builder.Build();

if (!app.Environment.IsDevelopment())
{
    app.UseExceptionHandler("/Home/Error");
}

app.UseStaticFiles();
// The front-end packages, installed from npm by the build, are served under /lib.
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.Combine(app.Environment.ContentRootPath, "node_modules")),
    RequestPath = "/lib"
});

app.UseRouting();
app.UseSession();
app.UseAuthentication();
app.UseAuthorization();

app.MapControllerRoute(
    name: "default",
    pattern: "{controller=Home}/{action=Index}/{id?}");

app.Run();

public partial class Program { }
