/*
 * Handles the admin site's sign-in and sign-out. The password form posts the typed email and
 * password as JSON to the backend's api/Auth/Login and reads the reply's code field. On 200 it
 * copies the token, the user id and the office details into the session, then sends the user to
 * Home. Any other code, a null reply or a thrown error redisplays the form with a message. SSO
 * hands the browser to the OpenID Connect handler instead, and Logout empties the session and
 * signs out of the cookie scheme.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using SignalAdmin.ViewModels;
using System.Net.Http.Headers;

namespace SignalAdmin.Controllers
{
    /// <summary>
    /// Sign in against the backend's api/Auth/Login and sign out. Every other page keys on the
    /// session values set here.
    /// </summary>
    public class AuthController : Controller
    {
        private readonly AppSettings _options;

        public AuthController(IOptions<AppSettings> options)
        {
            // Settings are read once per controller instance. ApiUrl must be an absolute URI, or
            // new Uri throws, and the catch below turns that into a form message.
            _options = options.Value;
        }

        // GET: Auth
        public ActionResult Index()
        {
            return View(new LoginViewModel());
        }

        // POST: Auth
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Index(LoginViewModel collection)
        {
            var respToken = new ResponseLoginViewModel();
            try
            {
                var json = JsonConvert.SerializeObject(collection);
                var handler = new HttpClientHandler();
                using (var client = new HttpClient(handler))
                {
                    client.BaseAddress = new Uri(_options.ApiUrl);
                    HttpContent content = new StringContent(json);
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    using (var response = await client.PostAsync("api/Auth/Login", content))
                    {
                        string apiResponse = await response.Content.ReadAsStringAsync();
                        // Success is judged only from the code field in the body, never from the
                        // HTTP status. A 401 answer whose body is valid JSON therefore reaches the
                        // check below rather than the catch.
                        respToken = JsonConvert.DeserializeObject<ResponseLoginViewModel>(apiResponse);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure here, such as a refused connection or a body that is not JSON, shows
                // the exception's message above the form, which keeps what was typed.
                ViewBag.Message = ex.Message;
                return View(collection);
            }

            if (respToken == null || respToken.code != 200)
            {
                ViewBag.Message = respToken?.message;
                return View(collection);
            }

            HttpContext.Session.SetString("user_id", respToken.user_id);
            HttpContext.Session.SetString("token", respToken.token);
            HttpContext.Session.SetString("username", respToken.username ?? "");
            HttpContext.Session.SetString("email", respToken.email ?? "");
            HttpContext.Session.SetString("role", respToken.role ?? "");
            HttpContext.Session.SetString("kantorid", respToken.kantorid ?? "");
            HttpContext.Session.SetString("namakantor", respToken.namakantor ?? "");
            HttpContext.Session.SetString("tipekantorid", respToken.tipekantorid ?? "");
            // logintype marks this session as made by the password sign-in.
            HttpContext.Session.SetString("logintype", "database");
            return RedirectToAction("Index", "Home");
        }

        // GET: Auth/SSO: sign in through the office's SSO (OpenID Connect), then on to Home/Index2.
        public ActionResult SSO()
        {
            return Challenge(new AuthenticationProperties { RedirectUri = "/Home/Index2" }, OpenIdConnectDefaults.AuthenticationScheme);
        }

        // GET: Auth/Logout
        public async Task<ActionResult> Logout()
        {
            HttpContext.Session.Clear();
            await HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
            // Renders the login form directly instead of redirecting, so the address stays on
            // Auth/Logout.
            return View("Index", new LoginViewModel());
        }
    }
}
