/*
 * Serves the kiosk-maintenance pages of an MVC admin site by relaying each request to a backend
 * HTTP API whose base address comes from AppSettings.ApiUrl. Most actions first check the session
 * for user_id and send the user to Auth/Logout when it is missing, then read the session token and
 * pass it as a Bearer header on a fresh HttpClient. Listing actions pick a branch code from the
 * session and turn the backend JSON into views or a paging payload. The refill and blank-form edit
 * actions stamp the session user as created_by, forward the form as JSON and return to the Details
 * page of the same kiosk. No state is kept between requests apart from the session and the
 * injected settings.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using SignalAdmin.Models;
using SignalAdmin.ViewModels;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace SignalAdmin.Controllers
{
    /// <summary>
    /// Holds only the logger and the settings across calls; every backend call builds its own
    /// client, so no network object is shared between actions.
    /// </summary>
    public class MaintenanceController : Controller
    {
        private readonly ILogger<MaintenanceController> _logger;
        private readonly AppSettings _options;

        public MaintenanceController(ILogger<MaintenanceController> logger, IOptions<AppSettings> options)
        {
            _logger = logger;
            // Settings are read once per controller instance; ApiUrl is the backend base address
            // and WebUrl is handed to views unchanged.
            _options = options.Value;
        }

        /// <summary>
        /// Loads the kiosks of the current branch and renders them. On a non-success status the
        /// view receives the empty list created below; a backend body of JSON null would reach the
        /// view as null.
        /// </summary>
        public async Task<ActionResult> Index1()
        {
            // A missing user_id means there is no logged-in session, so the user is sent to
            // Auth/Logout before any backend call.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var token = HttpContext.Session.GetString("token");
            string branch_code = string.Empty;
            string logintype = HttpContext.Session.GetString("logintype");

            // An exact, case-sensitive match on "sso" uses kantorid, so logintype "sso" with
            // kantorid "K01" requests svc/Maintenance/Kiosks/K01; any other value, including null
            // or "SSO", falls back to user_id.
            if (logintype == "sso")
            {
                branch_code = HttpContext.Session.GetString("kantorid");
            }
            else
            {
                branch_code = HttpContext.Session.GetString("user_id");
            }

            var objResponse = new List<AccessKiosksVm>();

            var apiurl = _options.ApiUrl;

            // The handler and client live only for this action and are disposed when it returns,
            // so each call opens its own connection.
            using var httpClientHandler = new HttpClientHandler();

            using (var client = new HttpClient(httpClientHandler))
            {
                client.BaseAddress = new Uri(apiurl);
                // Clearing first leaves only the Accept and Authorization headers set below on
                // every request this client sends.
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json")
                );

                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                // The branch code is concatenated into the path, so a null or empty code yields
                // svc/Maintenance/Kiosks/ with no final segment.
                var response = await client.GetAsync("svc/Maintenance/Kiosks/" + branch_code);

                if (response.IsSuccessStatusCode)
                {
                    var result = response.Content.ReadAsStringAsync().Result;
                    objResponse = JsonConvert.DeserializeObject<List<AccessKiosksVm>>(result);
                }

                return View(objResponse);
            }
        }

        /// <summary>
        /// Sends one access record for the Maintenance index to svc/LogAccess/PostData, built from
        /// session values, and reports the outcome only on the console. It does not check the
        /// session first, so any missing key is sent as null, and it returns nothing to the caller
        /// either way.
        /// </summary>
        public async Task PostDataLog()
        {
            var token = HttpContext.Session.GetString("token");
            var userid = HttpContext.Session.GetString("user_id");
            var username = HttpContext.Session.GetString("username");
            var branchid = HttpContext.Session.GetString("kantorid");
            var logintype = HttpContext.Session.GetString("logintype");
            var email = HttpContext.Session.GetString("email");
            var role = HttpContext.Session.GetString("role");

            // The endpoint field is fixed to Maintenance/Index and created_at uses the server's
            // local clock, not UTC.
            LOG_ACCESS request = new LOG_ACCESS
            {
                user_id = userid,
                username = username,
                email = email,
                role = role,
                branch_id = branchid,
                logintype = logintype,
                endpoint = "Maintenance/Index",
                created_at = System.DateTime.Now,
            };

            var jsonString = JsonConvert.SerializeObject(request);

            var apiurl = _options.ApiUrl;

            using var httpClientHandler = new HttpClientHandler();

            using (var client = new HttpClient(httpClientHandler))
            {
                client.BaseAddress = new Uri(apiurl);
                var content = new StringContent(jsonString);

                client.DefaultRequestHeaders.Clear();
                // StringContent starts as text/plain, so the content type is replaced to let the
                // backend read the body as JSON.
                content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json")
                );

                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                HttpResponseMessage Res = await client.PostAsync("svc/LogAccess/PostData", content);

                // A failed post is written out with its status and body and ends the call; an HTTP
                // error status raises no exception here.
                if (!Res.IsSuccessStatusCode)
                {
                    var errorContent = await Res.Content.ReadAsStringAsync();
                    Console.WriteLine("Failed: " + Res.StatusCode);
                    Console.WriteLine("Error content: " + errorContent);
                    return;
                }
                
                Console.WriteLine("Success log sent!");

                return;

            }
        }

        /// <summary>
        /// Renders the maintenance page shell without a session check and passes session values to
        /// the view through ViewBag, where missing keys appear as null.
        /// </summary>
        public async Task<ActionResult> Index()
        {
            ViewBag.ApiUrl = $"{Request.Scheme}://{Request.Host}{Request.PathBase}";
            ViewBag.WebUrl = _options.WebUrl;
            ViewBag.UserId = HttpContext.Session.GetString("user_id");
            ViewBag.Username = HttpContext.Session.GetString("username");
            ViewBag.KantorId = HttpContext.Session.GetString("kantorid");
            ViewBag.TipeKantroId = HttpContext.Session.GetString("tipekantorid");
            ViewBag.Email = HttpContext.Session.GetString("email");
            ViewBag.Role = HttpContext.Session.GetString("role");

            return View();
        }

        /// <summary>
        /// Relays a server-side paging request for the kiosk table to the backend and re-emits the
        /// backend's page as JSON; a non-success status is passed on with an error object.
        /// </summary>
        public async Task<IActionResult> GetDataPaging([FromQuery] DataTablePagingVM param)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var token = HttpContext.Session.GetString("token");
            string branch_code = string.Empty;
            string logintype = HttpContext.Session.GetString("logintype");

            if (logintype == "sso")
            {
                branch_code = HttpContext.Session.GetString("kantorid");
            }
            else
            {
                branch_code = HttpContext.Session.GetString("user_id");
            }

            var apiurl = _options.ApiUrl;
            var objResponse = new List<BRANCH>();

            using var httpClientHandler = new HttpClientHandler();

            using (var client = new HttpClient(httpClientHandler))
            {
                client.BaseAddress = new Uri(apiurl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                // Query values must be strings: numbers use ToString, and getAllData becomes
                // "false" when false and "True" when true, since bool.ToString capitalises.
                var parameters = new Dictionary<string, string>
                {
                    {"draw", param.draw.ToString()},
                    {"start", param.start.ToString()},
                    {"length", param.length.ToString()},
                    {"searchValue", param.searchValue},
                    {"sortColumn", param.sortColumn},
                    {"sortDirection", param.sortDirection},
                    {"getAllData", !param.getAllData.Value ? "false" : param.getAllData?.ToString()},
                };

                var endpoint = "svc/Maintenance/Kiosks/GetDataPaging/" + branch_code;

                // AddQueryString URL-encodes each key and value and appends them to the path, so a
                // searchValue with spaces or an ampersand is sent intact, and start 20 with length
                // 10 appear as start=20&length=10.
                var requestUrl = QueryHelpers.AddQueryString(endpoint, parameters);

                var response = await client.GetAsync(requestUrl);

                if (response.IsSuccessStatusCode)
                {
                    var result = response.Content.ReadAsStringAsync().Result;
                    // The paging numbers passed on come from the backend's reply, not from the
                    // incoming request.
                    var responseData = JsonConvert.DeserializeObject<ResponseDataPaging<KIOSK>>(result);

                    // Only these four fields of the backend reply are passed on, each unchanged.
                    return Json(new
                    {
                        draw = responseData.draw,
                        recordsTotal = responseData.recordsTotal,
                        recordsFiltered = responseData.recordsFiltered,
                        data = responseData.data
                    });
                }
                else
                {
                    return StatusCode((int)response.StatusCode, new { error = "Failed to retrieve data" });
                }
            }
        }

        /// <summary>
        /// Forwards a new blank-form order to the backend and answers with the backend's response body.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> UpdateSeqBlangko(UpdateSeqViewModel param)
        {
            // Without a session the caller gets a redirect to logout rather than a JSON error.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var token = HttpContext.Session.GetString("token");
            var user_id = HttpContext.Session.GetString("user_id");

            // The whole view model is serialized as posted, with no created_by stamping as the
            // refill actions do.
            var requestData = JsonConvert.SerializeObject(param);
            var apiurl = _options.ApiUrl;

            using var httpClientHandler = new HttpClientHandler();

            using (var client = new HttpClient(httpClientHandler))
            {
                client.BaseAddress = new Uri(apiurl);
                var content = new StringContent(requestData);

                client.DefaultRequestHeaders.Clear();
                content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json")
                );

                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                HttpResponseMessage Res = await client.PostAsync("svc/Blangko/UpdateSeqBlangko", content);

                if (Res.IsSuccessStatusCode)
                {
                    var result = Res.Content.ReadAsStringAsync().Result;
                    // On success the backend body is returned verbatim as JSON, without being
                    // parsed.
                    return Content(result, "application/json");
                }

                // A refused update answers with the backend's status, so the client can tell it
                // from success.
                return StatusCode((int)Res.StatusCode, new { error = "Failed to retrieve data" });
            }
        }

        /// <summary>
        /// Shows one kiosk's maintenance details; the id goes into the backend path as given, and
        /// on a failed call the view gets a new, empty DetailsKioskViewModel.
        /// </summary>
        public async Task<ActionResult> Details(string id)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var token = HttpContext.Session.GetString("token");
            DetailsKioskViewModel dkvm = new DetailsKioskViewModel();
            var apiurl = _options.ApiUrl;

            using var httpClientHandler = new HttpClientHandler();

            using (var client = new HttpClient(httpClientHandler))
            {
                client.BaseAddress = new Uri(apiurl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json")
                );

                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                var response = await client.GetAsync("svc/Kiosks/GetDetailsMaintenance/" + id);

                if (response.IsSuccessStatusCode)
                {
                    var result = response.Content.ReadAsStringAsync().Result;
                    dkvm = JsonConvert.DeserializeObject<DetailsKioskViewModel>(result);
                }
            }


            // The view's status choices map 0 to Inactive and 1 to Active; the list is rebuilt on
            // every request.
            var status = new List<SelectItem>();
            status.Add(new SelectItem() { value = 0, text = "Inactive" });
            status.Add(new SelectItem() { value = 1, text = "Active" });

            ViewBag.Status = status;

            // Same site-base value as Index, plus the session user id under the key User_Id.
            ViewBag.ApiUrl = $"{Request.Scheme}://{Request.Host}{Request.PathBase}";
            ViewBag.WebUrl = _options.WebUrl;
            ViewBag.User_Id = HttpContext.Session.GetString("user_id");
            return View(dkvm);
        }


        /// <summary>
        /// Records a toner refill for a kiosk; after the session check, every path returns to that
        /// kiosk's Details page, and only an exception leaves a message in TempData.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> RefillToner(TONER collection)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var apiurl = _options.ApiUrl;
            var userid = HttpContext.Session.GetString("user_id");
            var token = HttpContext.Session.GetString("token");

            try
            {
                // created_by is overwritten with the session user, so any value posted in the form
                // is ignored.
                collection.created_by = userid; 
                var jsonString = JsonConvert.SerializeObject(collection);

                using var httpClientHandler = new HttpClientHandler();

                using (var client = new HttpClient(httpClientHandler))
                {
                    client.BaseAddress = new Uri(apiurl);
                    var content = new StringContent(jsonString);

                    client.DefaultRequestHeaders.Clear();
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(
                        new MediaTypeWithQualityHeaderValue("application/json")
                    );

                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                    HttpResponseMessage Res = await client.PostAsync("svc/Kiosks/RefillToner/", content);

                    // Both branches lead to the same Details redirect, keyed by kd_kiosk from the
                    // posted form, so the backend's answer does not change where the user lands.
                    if (Res.IsSuccessStatusCode)
                    {
                        var result = Res.Content.ReadAsStringAsync().Result;
                        return RedirectToAction(nameof(Details), "Maintenance", new { id = collection.kd_kiosk });
                    }
                    else
                    {
                        return RedirectToAction(nameof(Details), "Maintenance", new { id = collection.kd_kiosk });
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a malformed ApiUrl or a network failure, goes back to
                // the details page with the error.
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction(nameof(Details), "Maintenance", new { id = collection.kd_kiosk });
            }
        }

        /// <summary>
        /// Same flow as RefillToner for a single paper refill, posted to
        /// svc/Kiosks/RefillPaperSingle with created_by taken from the session.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> RefillPaperSingle(RefillPaperVM collection)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var apiurl = _options.ApiUrl;
            var userid = HttpContext.Session.GetString("user_id");
            var token = HttpContext.Session.GetString("token");

            try
            {
                collection.created_by = userid;
                var jsonString = JsonConvert.SerializeObject(collection);

                using var httpClientHandler = new HttpClientHandler();

                using (var client = new HttpClient(httpClientHandler))
                {
                    client.BaseAddress = new Uri(apiurl);
                    var content = new StringContent(jsonString);

                    client.DefaultRequestHeaders.Clear();
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(
                        new MediaTypeWithQualityHeaderValue("application/json")
                    );

                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                    HttpResponseMessage Res = await client.PostAsync("svc/Kiosks/RefillPaperSingle", content);

                    if (Res.IsSuccessStatusCode)
                    {
                        var result = Res.Content.ReadAsStringAsync().Result;
                        return RedirectToAction(nameof(Details), "Maintenance", new { id = collection.kd_kiosk });
                    }
                    else
                    {
                        return RedirectToAction(nameof(Details), "Maintenance", new { id = collection.kd_kiosk });
                    }
                }
            }
            catch (Exception ex)
            {
                // TempData keeps the exception text until it is read, so it reaches the Details
                // request that follows the redirect.
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction(nameof(Details), "Maintenance", new { id = collection.kd_kiosk });
            }
        }

        /// <summary>
        /// Edits one blank-form record: the backend path takes the record's id while the redirect
        /// uses its kd_kiosk, so both must arrive in the posted form.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> UpdateBlangko(BLANGKO collection)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var apiurl = _options.ApiUrl;
            var userid = HttpContext.Session.GetString("user_id");
            var token = HttpContext.Session.GetString("token");

            try
            {
                collection.created_by = userid;
                var jsonString = JsonConvert.SerializeObject(collection);

                using var httpClientHandler = new HttpClientHandler();

                using (var client = new HttpClient(httpClientHandler))
                {
                    client.BaseAddress = new Uri(apiurl);
                    var content = new StringContent(jsonString);

                    client.DefaultRequestHeaders.Clear();
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(
                        new MediaTypeWithQualityHeaderValue("application/json")
                    );

                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                    // The id is turned into a path segment, so an id of 42 posts to
                    // svc/Blangko/Edit/42.
                    HttpResponseMessage Res = await client.PostAsync("svc/Blangko/Edit/" + collection.id.ToString(), content);

                    if (Res.IsSuccessStatusCode)
                    {
                        var result = Res.Content.ReadAsStringAsync().Result;
                        return RedirectToAction(nameof(Details), "Maintenance", new { id = collection.kd_kiosk });
                    }
                    else
                    {
                        return RedirectToAction(nameof(Details), "Maintenance", new { id = collection.kd_kiosk });
                    }
                }
            }
            catch (Exception ex)
            {
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction(nameof(Details), "Maintenance", new { id = collection.kd_kiosk });
            }
        }

    }
}
