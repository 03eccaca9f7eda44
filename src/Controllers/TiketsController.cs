/*
 * Serves downtime ticket pages and JSON by relaying each request to a backend API rooted at
 * _options.ApiUrl, sending the session's token as a bearer credential. Most actions first look for
 * "user_id" in session and send the browser to Auth/Logout when it is absent. Index and Closed
 * render list views after loading a kiosk dropdown into ViewBag.GetLocation. GetDataPaging,
 * GetDataPagingStatusClosed and DetailsActivityDataPaging return pages in the
 * draw/recordsTotal/recordsFiltered/data shape used by DataTables server-side processing. Details
 * shows one downtime, and Activity and Close post form data stamped with the session username,
 * then redirect.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using SignalAdmin.Models;
using SignalAdmin.ViewModels;

namespace SignalAdmin.Controllers
{
    /// <summary>
    /// Holds no per-request state of its own: every call builds a new HttpClient, and identity
    /// comes from session keys "user_id", "token", "role", "username", "logintype" and "kantorid".
    /// </summary>
    public class TiketsController : Controller
    {
        private readonly ILogger<TiketsController> _logger;
        /// <summary>
        /// Backend paths such as "svc/Kiosks/" are appended to ApiUrl by plain concatenation, so
        /// ApiUrl has to end with a slash for the joined URL to be a valid path.
        /// </summary>
        private readonly AppSettings _options;

        public TiketsController(ILogger<TiketsController> logger, IOptions<AppSettings> options)
        {
            _logger = logger;
            // The options value is read once here and kept for the controller's lifetime.
            _options = options.Value;
        }

        /// <summary>
        /// Renders the open-ticket list page after filling ViewBag.GetLocation with the kiosks this
        /// login may see.
        /// </summary>
        public async Task<ActionResult> Index()
        {
            if (HttpContext.Session.GetString("user_id") == null) { return RedirectToAction("Logout", "Auth"); }
            string role = HttpContext.Session.GetString("role");
            string user_id = HttpContext.Session.GetString("user_id");
            await GetKiosksByAksesPetugas(user_id);
            ViewBag.ApiUrl = $"{Request.Scheme}://{Request.Host}{Request.PathBase}";
            ViewBag.WebUrl = _options.WebUrl;
            return View();
        }

        /// <summary>
        /// Loads every kiosk from svc/Kiosks/ into ViewBag.GetLocation; a non-success status leaves
        /// ViewBag.GetLocation unset.
        /// </summary>
        private async Task GetKiosksAll()
        {
            if (HttpContext.Session.GetString("user_id") == null) { RedirectToAction("Logout", "Auth"); return; }
            string user_id = HttpContext.Session.GetString("user_id");
            string token = HttpContext.Session.GetString("token");
            string url = _options.ApiUrl + "svc/Kiosks/";

            KIOSK objResponse = new KIOSK();
            var handler = new HttpClientHandler();
            using (var client = new HttpClient(handler))
            {
                // GetAsync below is given the same absolute url, so the absolute address is what
                // gets requested and BaseAddress does not change it.
                client.BaseAddress = new Uri(url);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode == true)
                {
                    string data = response.Content.ReadAsStringAsync().Result;
                    List<KIOSK> lstKiosks = JsonConvert.DeserializeObject<List<KIOSK>>(data);
                    // Each option's value is the kiosk's kd_kiosk and its shown text is its
                    // location.
                    ViewBag.GetLocation = new SelectList(lstKiosks, "kd_kiosk", "location");
                }
            }
        }

        /// <summary>
        /// Fetches the kiosks tied to the current login and exposes them as a SelectList in
        /// ViewBag.GetLocation for the Index and Closed views.
        /// </summary>
        private async Task GetKiosksByAksesPetugas(string branch_id)
        {
            if (HttpContext.Session.GetString("user_id") == null) { RedirectToAction("Logout", "Auth"); return; }
            string token = HttpContext.Session.GetString("token");
            string useridnew = string.Empty;
            string logintype = HttpContext.Session.GetString("logintype");

            // SSO logins are looked up by the session's "kantorid"; any other logintype, including
            // a missing one, falls back to "user_id".
            if (logintype == "sso")
            {
                useridnew = HttpContext.Session.GetString("kantorid");
            }
            else
            {
                useridnew = HttpContext.Session.GetString("user_id");
            }


            // The chosen id becomes the last path segment, for example id 7 gives
            // "svc/Kiosks/GetKIOSKsByUserId/7".
            string url = _options.ApiUrl + "svc/Kiosks/GetKIOSKsByUserId/" + useridnew;

            KIOSK objResponse = new KIOSK();
            var handler = new HttpClientHandler();
            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(url);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode == true)
                {
                    string data = response.Content.ReadAsStringAsync().Result;
                    List<KIOSK> lstKiosks = JsonConvert.DeserializeObject<List<KIOSK>>(data);
                    // When the backend answers with an error status this line is skipped and
                    // ViewBag.GetLocation stays null for the view.
                    ViewBag.GetLocation = new SelectList(lstKiosks, "kd_kiosk", "location");
                }
            }
        }

        /// <summary>
        /// Relays one page request for the open-ticket grid: the date range and kiosk filter from
        /// the client, plus role and user_id from session, are posted as JSON and the backend page
        /// is passed back unchanged.
        /// </summary>
        public async Task<IActionResult> GetDataPaging(DataTablePagingVM param, DateTime? start_date, DateTime? end_date, string kd_kiosk)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string user_id = HttpContext.Session.GetString("user_id");
            string token = HttpContext.Session.GetString("token");
            string role = HttpContext.Session.GetString("role");
            string url = _options.ApiUrl;

            var handler = new HttpClientHandler();
            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(url);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                // role and user_id come from session rather than from request input, so the
                // backend filters by the logged-in account; the grid's paging fields are nested
                // under "param".
                var requestData = new
                {
                    start_date,
                    end_date,
                    kd_kiosk,
                    role,
                    user_id,

                    param = new
                    {
                        param.draw,
                        param.start,
                        param.length,
                        param.searchValue,
                        param.sortColumn,
                        param.sortDirection,
                        param.getAllData
                    }

                };

                url = url + "svc/Downtimes/GetDataPaging/";

                // PostAsJsonAsync serialises with System.Text.Json using the anonymous type's
                // member names (start_date, kd_kiosk, param.draw and so on), while the reply below
                // is parsed with Newtonsoft.
                HttpResponseMessage response = await client.PostAsJsonAsync(url, requestData);
                if (response.IsSuccessStatusCode == true)
                {
                    string data = response.Content.ReadAsStringAsync().Result;
                    ResponseDataPaging<DOWNTIME> responseData = JsonConvert.DeserializeObject<ResponseDataPaging<DOWNTIME>>(data);
                    // draw is echoed back as received from the backend, which lets the grid match
                    // this reply to the request that caused it.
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
                    // The backend's own status code is passed through with a fixed error body, so
                    // a 401 from the API reaches the browser as 401.
                    return StatusCode((int)response.StatusCode, new { Error = "Failed to retrieve data" });
                }
            }
        }


        /// <summary>
        /// Same relay as GetDataPaging but against the closed-ticket endpoint; the request members
        /// are listed in another order, which changes nothing since JSON properties are matched by
        /// name.
        /// </summary>
        public async Task<IActionResult> GetDataPagingStatusClosed(DataTablePagingVM param, DateTime? start_date, DateTime? end_date, string kd_kiosk)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string user_id = HttpContext.Session.GetString("user_id");
            string token = HttpContext.Session.GetString("token");
            string role = HttpContext.Session.GetString("role");
            string url = _options.ApiUrl;

            var handler = new HttpClientHandler();
            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(url);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                var requestData = new
                {
                    kd_kiosk,
                    start_date,
                    end_date,
                    role,
                    user_id,
                    param = new
                    {
                        param.draw,
                        param.length,
                        param.start,
                        param.searchValue,
                        param.sortColumn,
                        param.sortDirection,
                        param.getAllData
                    }

                };

                url = url + "svc/Downtimes/GetDataPagingStatusClosed/";

                HttpResponseMessage response = await client.PostAsJsonAsync(url, requestData);
                if (response.IsSuccessStatusCode == true)
                {
                    string data = response.Content.ReadAsStringAsync().Result;
                    ResponseDataPaging<DOWNTIME> responseData = JsonConvert.DeserializeObject<ResponseDataPaging<DOWNTIME>>(data);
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
                    return StatusCode((int)response.StatusCode, new { Error = "Failed to retrieve data" });
                }
            }
        }

        /// <summary>
        /// Renders the closed-ticket list page with the same kiosk dropdown and ViewBag values as
        /// Index.
        /// </summary>
        public async Task<ActionResult> Closed()
        {
            if (HttpContext.Session.GetString("user_id") == null) { return RedirectToAction("Logout", "Auth"); }
            string role = HttpContext.Session.GetString("role");
            string user_id = HttpContext.Session.GetString("user_id");
            await GetKiosksByAksesPetugas(user_id);
            ViewBag.ApiUrl = $"{Request.Scheme}://{Request.Host}{Request.PathBase}";
            ViewBag.WebUrl = _options.WebUrl;
            return View();
        }







        /// <summary>
        /// Shows one downtime loaded from svc/Downtimes/Details/{id}.
        /// </summary>
        public async Task<ActionResult> Details(string id)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }


            string token = HttpContext.Session.GetString("token");

            ActivityDowntimeViewModel objResponse = new ActivityDowntimeViewModel();
            string url = _options.ApiUrl;
            var handler = new HttpClientHandler();

            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(url);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                // This relative path resolves against BaseAddress, so with ApiUrl ending in
                // "/api/" and id 42 the request goes to ".../api/svc/Downtimes/Details/42".
                HttpResponseMessage response = await client.GetAsync("svc/Downtimes/Details/" + id);
                if (response.IsSuccessStatusCode == true)
                {
                    string data = response.Content.ReadAsStringAsync().Result;
                    objResponse = JsonConvert.DeserializeObject<ActivityDowntimeViewModel>(data);
                }
                // On a non-success status the view still renders, with the empty
                // ActivityDowntimeViewModel created above.
                return View(objResponse);
            }
        }

        /// <summary>
        /// Pages the activity rows of one downtime: the grid parameters come from the query string
        /// and are forwarded as a GET query to the backend.
        /// </summary>
        public async Task<ActionResult> DetailsActivityDataPaging(string id, [FromQuery] DataTablePagingVM param)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }


            string token = HttpContext.Session.GetString("token");

            ActivityDowntimeViewModel objActivity = new ActivityDowntimeViewModel();
            string url = _options.ApiUrl;
            var handler = new HttpClientHandler();

            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(url);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                // A missing search term is sent as an empty value, so "searchValue" always appears
                // in the forwarded query.
                param.searchValue = param.searchValue ?? string.Empty;
                var queryParameters = new Dictionary<string, string>
                {
                    { "draw", param.draw.ToString() },
                    { "start", param.start.ToString() },
                    { "length", param.length.ToString() },
                    { "searchValue", param.searchValue },
                    { "sortColumn", param.sortColumn },
                    { "sortDirection", param.sortDirection }
                };

                url = url + "svc/Downtimes/DetailsActivityDataPaging/" + id;
                // AddQueryString encodes each value and appends them in dictionary order; draw 3,
                // start 20, length 10 yields
                // "...?draw=3&start=20&length=10&searchValue=&sortColumn=...&sortDirection=...".
                string urlWithQuery = QueryHelpers.AddQueryString(url, queryParameters);
                HttpResponseMessage response = await client.GetAsync(urlWithQuery);
                if (response.IsSuccessStatusCode == true)
                {
                    string data = response.Content.ReadAsStringAsync().Result;
                    ResponseDataPaging<DT_DOWNTIME> responseData = JsonConvert.DeserializeObject<ResponseDataPaging<DT_DOWNTIME>>(data);
                    // Each row is reshaped so created_at reaches the browser as text with
                    // two-digit day, abbreviated month, four-digit year and 24-hour time; month
                    // names follow the server's current culture, and a null created_at stays null.
                    var dataList = responseData.data.Select(d => new
                    {
                        d.id,
                        d.downtime_id,
                        d.status,
                        created_at = d.created_at != null ? d.created_at?.ToString("dd MMM yyyy HH:mm:ss") : null,
                        d.kd_kiosk,
                        d.client_id,
                        d.pic,
                        d.remark
                    }).ToList();
                    return Json(new
                    {
                        draw = responseData.draw,
                        recordsTotal = responseData.recordsTotal,
                        recordsFiltered = responseData.recordsFiltered,
                        data = dataList
                    });
                }
                else
                {
                    return StatusCode((int)response.StatusCode, new { Error = "Failed to retrieve data" });
                }
            }
        }

        /// <summary>
        /// Posts a new activity for a downtime and returns to that downtime's Details page.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Activity(CloseDowntimeViewModel collection)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string url = _options.ApiUrl;
            string user_id = HttpContext.Session.GetString("user_id");
            string username = HttpContext.Session.GetString("username");
            string token = HttpContext.Session.GetString("token");
            try
            {
                // The engineer field is always overwritten with the session username, so any value
                // posted in the form is ignored.
                collection.enginer = username;
                var req = JsonConvert.SerializeObject(collection);
                var handler = new HttpClientHandler();

                using (var client = new HttpClient(handler))
                {
                    client.BaseAddress = new Uri(url);
                    var content = new StringContent(req);
                    client.DefaultRequestHeaders.Clear();
                    // StringContent defaults to text/plain, so the content type is replaced here
                    // with application/json for the backend to read the body as JSON.
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    HttpResponseMessage response = await client.PostAsync("svc/Downtimes/Activity", content);
                    if (response.IsSuccessStatusCode == true)
                    {
                        string data = response.Content.ReadAsStringAsync().Result;
                        return RedirectToAction("Details", "Tikets", new { id = collection.downtime_id });
                    }
                    // Both status outcomes go back to Details for collection.downtime_id; only an
                    // exception such as a failed connection sets TempData["error"].
                    return RedirectToAction("Details", "Tikets", new { id = collection.downtime_id });
                }
            }
            catch (Exception ex)
            {
                // TempData keeps the message across the redirect so the next page can show it
                // once.
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction("Details", "Tikets", new { id = collection.downtime_id });
            }
        }

        /// <summary>
        /// Same flow as Activity but posts to svc/Downtimes/Close and returns to the open-ticket
        /// list instead of the Details page.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Close(CloseDowntimeViewModel collection)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string url = _options.ApiUrl;
            string user_id = HttpContext.Session.GetString("user_id");
            string username = HttpContext.Session.GetString("username");
            string token = HttpContext.Session.GetString("token");
            try
            {
                // As in Activity, the session username replaces whatever engineer value came from
                // the form.
                collection.enginer = username;
                var req = JsonConvert.SerializeObject(collection);
                var handler = new HttpClientHandler();

                using (var client = new HttpClient(handler))
                {
                    client.BaseAddress = new Uri(url);
                    var content = new StringContent(req);
                    client.DefaultRequestHeaders.Clear();
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    HttpResponseMessage response = await client.PostAsync("svc/Downtimes/Close", content);
                    if (response.IsSuccessStatusCode == true)
                    {
                        string data = response.Content.ReadAsStringAsync().Result;
                        return RedirectToAction("Index", "Tikets");
                    }
                    return RedirectToAction("Index", "Tikets");
                }
            }
            catch (Exception ex)
            {
                // The exception message is carried to Index through TempData, since the redirect
                // drops this request's state.
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction("Index", "Tikets");
            }
        }






        /// <summary>
        /// Renders the Create view; unlike the other actions it does not check the session first.
        /// </summary>
        public ActionResult Create()
        {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(IFormCollection collection)
        {
            // Without "user_id" in session the user is sent to Auth/Logout before anything else
            // runs.
            if (HttpContext.Session.GetString("user_id") == null) { return RedirectToAction("Logout", "Auth"); }
            try
            {
                return RedirectToAction(nameof(Index));
            }
            catch
            {
                return View();
            }
        }

        /// <summary>
        /// Renders the Edit view with no model after the session check.
        /// </summary>
        public ActionResult Edit(int id)
        {
            if (HttpContext.Session.GetString("user_id") == null) { return RedirectToAction("Logout", "Auth"); }
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(int id, IFormCollection collection)
        {
            if (HttpContext.Session.GetString("user_id") == null) { return RedirectToAction("Logout", "Auth"); }
            try
            {
                return RedirectToAction(nameof(Index));
            }
            catch
            {
                return View();
            }
        }

        /// <summary>
        /// Renders the Delete view with no model after the session check.
        /// </summary>
        public ActionResult Delete(int id)
        {
            if (HttpContext.Session.GetString("user_id") == null) { return RedirectToAction("Logout", "Auth"); }
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Delete(int id, IFormCollection collection)
        {
            if (HttpContext.Session.GetString("user_id") == null) { return RedirectToAction("Logout", "Auth"); }
            try
            {
                return RedirectToAction(nameof(Index));
            }
            catch
            {
                return View();
            }
        }
    }
}
