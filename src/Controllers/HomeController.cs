/*
 * Serves the signed-in home page, a sign-in path that logs in with configured account credentials,
 * a client list, and a proxy to a card-reader service. Index and Share only read values that
 * another action has put in the session. Index2 first logs the configured account into the backend
 * API and stores user_id and token in the session. It then tries to rebuild the profile from the
 * current principal's claims and writes those values over the session keys. BeginRead and ReadKtp
 * forward the request body to ReaderUrl and translate the reader's HTTP status into a
 * ResponseKtpViewModel returned as JSON text.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using SignalAdmin.Models;
using SignalAdmin.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Threading.Tasks;
using static System.Net.WebRequestMethods;
using Microsoft.Extensions.Configuration;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using System.Linq;
using System.Security.Claims;
using SignalAdmin.Libraries;
using System.Text.RegularExpressions;
using System.Globalization;

namespace SignalAdmin.Controllers
{
    /// <summary>
    /// Actions share no instance state beyond the injected settings, so all per-user data travels
    /// through HttpContext.Session keys such as user_id, token, role and roleverifikator.
    /// </summary>
    public class HomeController : Controller
    {
        private readonly ILogger<HomeController> _logger;
        /// <summary>
        /// Bound AppSettings snapshot: ApiUrl is the backend base address used by Index2 and Share,
        /// and ReaderUrl is the card-reader service used by BeginRead and ReadKtp.
        /// </summary>
        private readonly AppSettings _options;
        /// <summary>
        /// Raw configuration, read only by Index2 for the Kiosk:email and Kiosk:password
        /// credentials.
        /// </summary>
        private IConfiguration _config;
        public HomeController(ILogger<HomeController> logger, IOptions<AppSettings> options, IConfiguration config)
        {
            _logger = logger;
            _options = options.Value;
            _config = config;
        }

        /// <summary>
        /// Renders the home page purely from session values; a missing user_id means no sign-in has
        /// populated the session, so the visitor is sent to Auth/Logout.
        /// </summary>
        public async Task<ActionResult> Index()
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string username = HttpContext.Session.GetString("username");
            string role = HttpContext.Session.GetString("role");
            var roleDefaultVerifikator = string.Empty;
            var joinedRoles = string.Empty;
            // roleverifikator is reset to empty on every visit, so a verifier flag set by Index2
            // is cleared once this action runs.
            HttpContext.Session.SetString("roleverifikator", roleDefaultVerifikator);
            string puId = HttpContext.Session.GetString("user_id");
            string puNip = HttpContext.Session.GetString("nip");
            string puEmail = HttpContext.Session.GetString("email");
            string puKantorId = HttpContext.Session.GetString("kantorid");
            string puNamaKantor = HttpContext.Session.GetString("namakantor");

            ViewBag.Username = username;
            ViewBag.Role = role;
            ViewBag.Nip = puNip;
            ViewBag.PegawaiId = puId;
            ViewBag.Emails = puEmail;
            ViewBag.KantorId = puKantorId;
            ViewBag.NamaKantor = puNamaKantor;
            // RoleKeylock is always empty here; only Index2 fills it with the joined token roles.
            ViewBag.RoleKeylock = joinedRoles;

            return View();
        }


        /// <summary>
        /// Two-stage sign-in. The first stage logs the configured account into the backend to
        /// obtain a bearer token. The second stage builds the user profile from the signed-in
        /// principal's claims and registers that user through CreateUserSSO with the first stage's
        /// token.
        /// </summary>
        public async Task<ActionResult> Index2()
        {
            var apiUrl = _options.ApiUrl;
            bool isValid = false;
            string accessToken = string.Empty;

            string email = _config["Kiosk:email"];
            string password = _config["Kiosk:password"];

            var login = new LoginViewModel();
            login.email = email;
            login.password = password;
            var respToken = new ResponseLoginViewModel();
            var json = JsonConvert.SerializeObject(login);

            HttpClientHandler handler1 = new HttpClientHandler();

            using (var client = new HttpClient(handler1))
                try
                {
                    client.BaseAddress = new Uri(apiUrl);
                    HttpContent contentPost = new StringContent(json);
                    contentPost.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");

                    client.DefaultRequestHeaders.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    // Posts the credentials JSON to api/Auth/Login; an HTTP success status is not
                    // enough, because the body's code must also equal 200.
                    using (var response = await client.PostAsync("api/Auth/Login", contentPost))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            string apiResponse = response.Content.ReadAsStringAsync().Result;
                            respToken = JsonConvert.DeserializeObject<ResponseLoginViewModel>(apiResponse);

                            if (respToken.code == 200)
                            {
                                // These session values are what the later user_id check relies on
                                // when the claims stage throws and never overwrites them.
                                HttpContext.Session.SetString("user_id", respToken.user_id.ToString());
                                HttpContext.Session.SetString("token", respToken.token.ToString());
                                accessToken = respToken.token.ToString();
                                isValid = true;
                            }
                            else
                            {
                                isValid = false;
                            }
                        }
                        else
                        {
                            isValid = false;
                        }
                    }
                }
                finally
                {
                    client.Dispose();
                }

                var logintype = string.Empty;
                var roleDefaultVerifikator = string.Empty;
                var joinedRoles = string.Empty;

                // Every claim lookup below uses First, which throws when the type is absent. Any
                // such throw jumps to the outer catch, which marks the login as database type and
                // leaves the login-stage session values in place.
                try
                {
                    UserClaim userClaim = new UserClaim();

                    // Claims come from the first identity of the principal; access_token carries a
                    // JWT that ReadJwtToken only decodes, so its email and resource_access claims
                    // can be read.
                    var userClaims = User.Identities.First().Claims;
                    var accessToken1 = userClaims.First(x => x.Type == "access_token").Value;

                    var handler = new JwtSecurityTokenHandler();
                    var jsonToken = handler.ReadJwtToken(accessToken1);
                    if (jsonToken != null)
                    {
                        var emailClaim = jsonToken.Claims.First(x => x.Type == "email").Value;
                        if (emailClaim != null)
                        {

                            userClaim.email = emailClaim;
                        }
                    }

                    var pegawaiid = userClaims.First(x => x.Type == "pegawaiid").Value;
                    if (pegawaiid != null)
                    {
                        userClaim.pegawaiid = pegawaiid;
                    }

                    var namapegawai = userClaims.First(x => x.Type == "namapegawai").Value;
                    if (namapegawai != null)
                    {
                        // The name is stored upper-cased and title-cased again for display further
                        // down, e.g. ADMIN USER is shown as Admin User.
                        userClaim.namapegawai = namapegawai.ToUpper();
                    }

                    var nip = userClaims.First(x => x.Type == "nip").Value;
                    if (nip != null)
                    {
                        userClaim.nip = nip;
                    }

                    var loginpusdatin = userClaims.First(x => x.Type == "loginpusdatin").Value;
                    if (loginpusdatin != null)
                    {
                        userClaim.loginpusdatin = loginpusdatin;
                    }

                    var tipekantorid = userClaims.First(x => x.Type == "tipekantorid").Value;
                    if (tipekantorid != null)
                    {
                        userClaim.tipekantorid = tipekantorid;
                    }

                    var kantorid = userClaims.First(x => x.Type == "kantorid").Value;
                    if (kantorid != null)
                    {
                        userClaim.kantorid = kantorid;
                    }

                    var namakantor = userClaims.First(x => x.Type == "namakantor").Value;
                    if (namakantor != null)
                    {
                        userClaim.namakantor = namakantor;
                    }

                    var userid = userClaims.First(x => x.Type == "userid").Value;
                    if (userid != null)
                    {
                        userClaim.userid = userid;
                    }

                    var realm_name = userClaims.First(x => x.Type == "realm_name").Value;
                    if (realm_name != null)
                    {
                        userClaim.realm_name = realm_name;
                    }
                    // tipekantorid 1, 2 and 3 map to pusat, kanwil and kantah; any other value
                    // leaves role empty, and that empty string is what goes into the session.
                    var role = string.Empty;
                    if (userClaim.tipekantorid == "1")
                    {
                        role = "pusat";
                    }
                    else if (userClaim.tipekantorid == "2")
                    {
                        role = "kanwil";
                    }
                    else if (userClaim.tipekantorid == "3")
                    {
                        role = "kantah";
                    }

                    // Payload for CreateUserSSO: telepon is sent empty and status is fixed at 1.
                    // created_by reads the session user_id before this block rewrites it, so it is
                    // normally the id from the login stage.
                    USER userLogin = new USER();
                    userLogin.branch_id = userClaim.kantorid;
                    userLogin.user_id = userClaim.pegawaiid;
                    userLogin.username = userClaim.namapegawai;
                    userLogin.email = userClaim.email;
                    userLogin.telepon = "";
                    userLogin.role = role;
                    userLogin.user_id = userClaim.pegawaiid;
                    userLogin.status = 1;
                    userLogin.created_by = HttpContext.Session.GetString("user_id");

                    // resource_access holds a JSON object; if its DotnetWeb entry or that entry's
                    // Roles list is absent, the null-conditional chain leaves roles null instead
                    // of throwing.
                    var resourceAccess = jsonToken.Claims.First(x => x.Type == "resource_access").Value;

                    var resourceData = JsonConvert.DeserializeObject<ResourceAccess>(resourceAccess);
                    var roles = resourceData?.DotnetWeb?.Roles;

                    if (roles != null)
                    {
                        // Holding either of these two roles flags the user as verifier; the flag
                        // is written to the session after both stages finish.
                        if (roles.Contains("KepalaSubBagianTataUsaha") || roles.Contains("KepalaKantorPertanahan"))
                        {
                            roleDefaultVerifikator = "verifikator";
                        }
                    }


                    if (roles != null && roles.Count > 0)
                    {
                        // Each role name gets a space wherever a lowercase letter is followed by a
                        // capital or digit, e.g. KepalaKantorPertanahan becomes Kepala Kantor
                        // Pertanahan and Admin2 becomes Admin 2. The names are then joined with ",
                        // ", and every pass of the loop produces the same full list.
                        foreach (var r in roles)
                        {
                            var insertedRoles = roles.Select(role => Regex.Replace(role, @"(?<=[a-z])(?=[A-Z0-9])", " ")).ToList();
                            joinedRoles = string.Join(", ", insertedRoles);
                        }
                    }

                    // From here on the session holds the claim-based pegawaiid and profile,
                    // replacing the login-stage user_id; Index and Share read these keys later.
                    HttpContext.Session.SetString("nip", userClaim.nip);
                    HttpContext.Session.SetString("user_id", userClaim.pegawaiid);
                    HttpContext.Session.SetString("username", userClaim.namapegawai);
                    HttpContext.Session.SetString("kantorid", userClaim.kantorid);
                    HttpContext.Session.SetString("tipekantorid", userClaim.tipekantorid);
                    HttpContext.Session.SetString("namakantor", userClaim.namakantor);

                    HttpContext.Session.SetString("email", userLogin.email);
                    HttpContext.Session.SetString("role", role);


                    // The CreateUserSSO response is not inspected. Only an exception here returns
                    // the Index view early, without the ViewBag values the normal path sets and
                    // without writing logintype.
                    try
                    {
                        var json2 = JsonConvert.SerializeObject(userLogin);

                        HttpClientHandler handler2 = new HttpClientHandler();

                        using (var client = new HttpClient(handler2))
                        {
                            client.BaseAddress = new Uri(apiUrl);
                            HttpContent contentPost = new StringContent(json2);
                            client.DefaultRequestHeaders.Clear();
                            contentPost.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");                            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                            // The bearer token is the one from the login stage, and it is empty if
                            // that stage did not get code 200.
                            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                            using (var response = await client.PostAsync("svc/Users/CreateUserSSO", contentPost))
                            {
                            }
                        }

                        logintype = "sso";
                        HttpContext.Session.SetString("logintype", logintype);

                    }
                    catch
                    {
                        return View("Index");
                    }

                }
                catch (Exception ex)
                {
                    // Reaching this point means a claim, the token or the roles JSON was missing
                    // or unreadable; the page is still built from whatever the session already
                    // holds.
                    logintype = "database";
                    HttpContext.Session.SetString("logintype", logintype);
                }
            // If neither stage put a user_id in the session, the visitor is logged out instead of
            // seeing an empty page.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string username = HttpContext.Session.GetString("username");
            string role1 = HttpContext.Session.GetString("role");
            // The verifier flag is written on both paths and stays empty on the database path.
            HttpContext.Session.SetString("roleverifikator", roleDefaultVerifikator);
            string puId = HttpContext.Session.GetString("user_id");
            string puNip = HttpContext.Session.GetString("nip");
            string puEmail = HttpContext.Session.GetString("email");
            string puKantorId = HttpContext.Session.GetString("kantorid");
            string puNamaKantor = HttpContext.Session.GetString("namakantor"); 

            // The name is lower-cased and then title-cased with the current culture for display; a
            // null name becomes an empty string.
            ViewBag.Username = CultureInfo.CurrentCulture.TextInfo.ToTitleCase((username ?? "").ToLower()); 
            ViewBag.Role = role1;
            ViewBag.Nip = puNip;
            ViewBag.PegawaiId = puId;
            ViewBag.Emails = puEmail;
            ViewBag.KantorId = puKantorId;
            ViewBag.NamaKantor = puNamaKantor;
            ViewBag.RoleKeylock = joinedRoles;
            // Index2 renders the Index view, so both sign-in paths end on the same page.
            return View("Index");
        }

        /// <summary>
        /// Lists clients from svc/Clients using the session bearer token; unlike Index, a missing
        /// session redirects to Auth/Index. A non-success status leaves the list empty, so the view
        /// renders with no rows rather than an error.
        /// </summary>
        public async Task<ActionResult> Share()
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Index", "Auth");
            }

            var token = HttpContext.Session.GetString("token");
            var objResponse = new List<V_CLIENT>();

            var apiUrl = _options.ApiUrl;
            HttpClientHandler handler = new HttpClientHandler();
            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(apiUrl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                using (var response = await client.GetAsync("svc/Clients"))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        string apiResponse = response.Content.ReadAsStringAsync().Result;
                        objResponse = JsonConvert.DeserializeObject<List<V_CLIENT>>(apiResponse);
                    }

                    return View(objResponse);
                }
            }
        }

        public IActionResult Privacy()
        {
            return View();
        }

        /// <summary>
        /// Caching is disabled so every error page shows the id of the request that failed; the
        /// current Activity id is preferred, with the ASP.NET trace identifier as fallback.
        /// </summary>
        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        public IActionResult Error()
        {
            return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
        }


        /// <summary>
        /// Asks the reader service to start a read. The request body is forwarded, and reader
        /// options go out as custom headers: timeout 30, fingerprint timeout 20, an end label,
        /// on-reader display of data, and a disclaimer text.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> BeginRead([FromBody] ReadKTPViewModel collection)
        {
            var resp = new ResponseKtpViewModel();
            var apiUrl = _options.ReaderUrl;
            try
            {
                HttpClientHandler handler = new HttpClientHandler();

                using (var client = new HttpClient(handler))
                {
                    client.BaseAddress = new Uri(apiUrl);

                    var json = JsonConvert.SerializeObject(collection);
                    HttpContent content = new StringContent(json);
                    client.DefaultRequestHeaders.Clear();
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Add("REQUEST_HEADER", "BEGIN_READ");
                    client.DefaultRequestHeaders.Add("REQUEST_TIMEOUT", "30");
                    client.DefaultRequestHeaders.Add("REQUEST_FP_TIMEOUT", "20");
                    client.DefaultRequestHeaders.Add("REQUEST_END_LABEL", "BERHASIL BACA");
                    client.DefaultRequestHeaders.Add("REQUEST_DISPLAY_DATA_IN_READER", "1");
                    client.DefaultRequestHeaders.Add("REQUEST_DISCLAIMER", "TAP KTP-el ANDA BILA|SETUJU DATA DISIMPAN|/DIMANFAATKAN oleh|PT.NN");


                    using (var response = await client.PostAsync("ReaderServer", content))
                    {
                        string apiResponse = response.Content.ReadAsStringAsync().Result;
                        // Both outcomes report code 200 with status true; only message differs,
                        // READ for a 200 OK reply and BEGIN_READ for anything else, so callers
                        // must check message rather than code.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            resp.code = 200;
                            resp.status = true;
                            resp.message = "READ";
                            resp.data = "";
                        }
                        else
                        {
                            resp.code = 200;
                            resp.status = true;
                            resp.message = "BEGIN_READ";
                            resp.data = "";
                        }
                    }
                }

                // The object is serialized to a string first, and Json then wraps that string, so
                // the client receives a JSON string literal holding the indented object and must
                // parse it twice.
                var result = JsonConvert.SerializeObject(resp, Formatting.Indented);
                return Json(result);


            }
            catch
            {
                // Any exception, such as an unreachable reader or an invalid ReaderUrl, yields
                // code 500 with status false; this is the only way status becomes false in this
                // action.
                resp.code = 500;
                resp.status = false;
                resp.message = "Failed";
                resp.data = "";
                var result = JsonConvert.SerializeObject(resp, Formatting.Indented);
                return Json(result);
            }

        }

        /// <summary>
        /// Requests card data from the reader. Adding REQUEST_DATA five times accumulates five
        /// values on one header, asking for biodata, photo, signature and both fingerprint forms,
        /// while KTP-IMAGE is passed as given.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> ReadKtp([FromBody] ReadKTPViewModel collection)
        {
            var resp = new ResponseKtpViewModel();
            var apiUrl = _options.ReaderUrl;
            try
            {
                HttpClientHandler handler = new HttpClientHandler();
                using (var client = new HttpClient(handler))
                {
                    client.BaseAddress = new Uri(apiUrl);

                    var json = JsonConvert.SerializeObject(collection);
                    HttpContent content = new StringContent(json);
                    client.DefaultRequestHeaders.Clear();
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");

                    client.DefaultRequestHeaders.Add("REQUEST_HEADER", "READ");
                    client.DefaultRequestHeaders.Add("REQUEST_DATA", "BIODATA");
                    client.DefaultRequestHeaders.Add("REQUEST_DATA", "PHOTO");
                    client.DefaultRequestHeaders.Add("REQUEST_DATA", "SIGNATURE");
                    client.DefaultRequestHeaders.Add("REQUEST_DATA", "FP-ISO");
                    client.DefaultRequestHeaders.Add("REQUEST_DATA", "FP-IMAGE");
                    client.DefaultRequestHeaders.Add("KTP-IMAGE", "950-610");

                    using (var response = await client.PostAsync("ReaderServer", content))
                    {
                        var responseString = response.Content.ReadAsStringAsync().Result;
                        int responseCode = 0;
                        string responseMessage = string.Empty;
                        // Maps the reader's HTTP status to a code and message, e.g. 202 Accepted
                        // becomes 202 "Scan Finger In Progress". 408 maps to code 0, and any
                        // unlisted status, including 200 OK, becomes 504 "Unknown Response".
                        if (response.StatusCode == HttpStatusCode.Created)
                        {
                            responseMessage = "Read Card In Progress";
                            responseCode = 201;
                        }
                        else if (response.StatusCode == HttpStatusCode.Accepted)
                        {
                            responseMessage = "Scan Finger In Progress";
                            responseCode = 202;
                        }
                        else if (response.StatusCode == HttpStatusCode.NonAuthoritativeInformation)
                        {
                            responseMessage = "In Progress";
                            responseCode = 203;
                        }
                        else if (response.StatusCode == HttpStatusCode.NoContent)
                        {
                            responseMessage = "Waiting For Card";
                            responseCode = 204;
                        }
                        else if (response.StatusCode == HttpStatusCode.ResetContent)
                        {
                            responseMessage = "Waiting For Card";
                            responseCode = 205;
                        }
                        else if (response.StatusCode == HttpStatusCode.RequestTimeout)
                        {
                            responseMessage = "Timeout";
                            responseCode = 0;
                        }
                        else if (response.StatusCode == HttpStatusCode.BadRequest)
                        {
                            responseMessage = "Failed";
                            responseCode = 400;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            responseMessage = "Not Ready";
                            responseCode = 401;
                        }
                        else if (response.StatusCode == HttpStatusCode.PaymentRequired)
                        {
                            responseMessage = "Invalid Parameter";
                            responseCode = 402;
                        }
                        else if (response.StatusCode == HttpStatusCode.InternalServerError)
                        {
                            responseMessage = "Malfunction";
                            responseCode = 500;
                        }
                        else if (response.StatusCode == HttpStatusCode.NotImplemented)
                        {
                            responseMessage = "Not Ready";
                            responseCode = 501;
                        }
                        else if (response.StatusCode == HttpStatusCode.ServiceUnavailable)
                        {
                            responseMessage = "Reader Busy";
                            responseCode = 503;
                        }
                        else
                        {
                            responseMessage = "Unknown Response";
                            responseCode = 504;
                        }

                        // status stays true for every reader reply, so progress, waiting and
                        // failure states are told apart only by code and message.
                        resp.code = responseCode;
                        resp.status = true;
                        resp.message = responseMessage;
                        // The raw reader body is passed through unchanged as data, so the card
                        // payload reaches the caller only through this field.
                        resp.data = responseString;
                        var resultResp = JsonConvert.SerializeObject(resp, Formatting.Indented);
                        return Json(resultResp);
                    }
                }
            }
            catch
            {
                // Same failure shape as BeginRead: code 500, status false and empty data, returned
                // as a JSON string.
                resp.code = 500;
                resp.status = false;
                resp.message = "Failed";
                resp.data = "";
                var result = JsonConvert.SerializeObject(resp, Formatting.Indented);
                return Json(result);
            }
        }
    }
}
