/*
 * Serves a reprint report page and its server-side table data by relaying requests to a backend
 * API. Index first fills ViewBag with a location list and a status list, then renders the view,
 * which reads those lists. GetDataPaging relays each table page request, with its filters, to the
 * API and returns the result as JSON. Each method reads identity from the session ("user_id",
 * "token", "logintype", "kantorid", "email"). For "sso" logins the "kantorid" value replaces the
 * user id. Every call builds its own HttpClient with the session token as a Bearer header.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using SignalAdmin.Models;
using SignalAdmin.ViewModels;
using System;
using System.Net.Http.Headers;

namespace SignalAdmin.Controllers
{
    public class ReportUlangCetakController : Controller
    {
        private readonly ILogger<ReportUlangCetakController> _logger;
        /// <summary>
        /// ApiUrl is the base for every backend call, and WebUrl is handed to the view.
        /// </summary>
        private readonly AppSettings _options;

        public ReportUlangCetakController(ILogger<ReportUlangCetakController> logger, IOptions<AppSettings> options)
        {
            _logger = logger;
            _options = options.Value;
        }

        /// <summary>
        /// The two loaders are awaited in turn before View() so that both ViewBag lists exist when
        /// the page renders; if either API call fails, its ViewBag entry is simply left unset.
        /// </summary>
        public async Task<ActionResult> Index()
        {
            if (HttpContext.Session.GetString("user_id") == null) { return RedirectToAction("Logout", "Auth"); }
            var user_id = HttpContext.Session.GetString("user_id");
            await GetLocationByUserIds();
            await GetStatusUlangCetak();
            ViewBag.WebUrl = _options.WebUrl;
            return View();
        }

        /// <summary>
        /// Sets ViewBag.GetLocation under the same key as GetLocationByUserIds, so whichever of the
        /// two runs last decides the location list.
        /// </summary>
        private async Task GetKiosksByAksesPetugas(string branch_id)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                RedirectToAction("Logout", "Auth");
                return;
            }
            var token = HttpContext.Session.GetString("token");
            var user_id = HttpContext.Session.GetString("user_id");
            var logintype = HttpContext.Session.GetString("logintype");
            // SSO users are identified to the API by office id rather than user id.
            if (logintype == "sso")
            {
                user_id = HttpContext.Session.GetString("kantorid");
            }
            // The id is joined straight onto the path as its last segment, for example
            // ".../GetKIOSKsByUserId/42".
            string Url = _options.ApiUrl + "svc/Kiosks/GetKIOSKsByUserId/" + user_id;
            var data = new KIOSK();
            var handler = new HttpClientHandler();
            using (HttpClient client = new HttpClient(handler))
            {
                // GetAsync below gets the same absolute Url, so BaseAddress plays no part in which
                // address is requested.
                client.BaseAddress = new Uri(Url);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                HttpResponseMessage response = await client.GetAsync(Url);
                if (response.IsSuccessStatusCode)
                {
                    var res = response.Content.ReadAsStringAsync().Result;
                    var dat = JsonConvert.DeserializeObject<List<KIOSK>>(res);
                    // Each option's value is kd_kiosk and its displayed text is location.
                    ViewBag.GetLocation = new SelectList(dat, "kd_kiosk", "location");
                }
            }
        }

        /// <summary>
        /// Answers DataTables server-side requests: param carries draw, start, length, search and
        /// sort, and location and status are the page's filter values.
        /// </summary>
        public async Task<IActionResult> GetDataPaging([FromQuery] DataTablePagingVM param, string location, string status)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }
            var role = HttpContext.Session.GetString("role");
            var token = HttpContext.Session.GetString("token");
            var user_id = HttpContext.Session.GetString("user_id");
            var logintype = HttpContext.Session.GetString("logintype");
            var email_kantor_login = HttpContext.Session.GetString("email");
            if (logintype == "sso")
            {
                user_id = HttpContext.Session.GetString("kantorid");
            }

            string api = _options.ApiUrl;
            string web = _options.WebUrl;
            var con = new List<ULANG_CETAK>();

            var handler = new HttpClientHandler();
            using (HttpClient client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(api);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                // Null filters and identity values become empty strings, so every key is always
                // sent. getAllData is sent as "false" when false and as its ToString form
                // otherwise, so true goes out as "True".
                var queryParams = new Dictionary<string, string>
                {
                    { "draw",param.draw.ToString() },
                    { "start",param.start.ToString() },
                    { "length",param.length.ToString() },
                    { "searchValue",param.searchValue },
                    { "sortColumn", param.sortColumn },
                    { "sortDirection", param.sortDirection },
                    { "getAllData",param.getAllData.Value == false ? "false" : param.getAllData?.ToString() },
                    { "userId",user_id??"" },
                    { "loginType", logintype??""},
                    { "location",location??"" },
                    { "status",status??"" },
                    { "emailUser", email_kantor_login??""}
                };
                string apiUrl = "svc/ReportUlangCetak/GetDataPaging";
                // AddQueryString URL-encodes each key and value onto the relative path, which
                // resolves against BaseAddress. ApiUrl must end with "/" or its last segment gets
                // replaced.
                string fullUrlWithQuery = QueryHelpers.AddQueryString(apiUrl, queryParams);

                HttpResponseMessage response = await client.GetAsync(fullUrlWithQuery);
                if (response.IsSuccessStatusCode)
                {
                    var jsonString = response.Content.ReadAsStringAsync().Result;
                    var rep = JsonConvert.DeserializeObject<ResponseDataPaging<ULANG_CETAK>>(jsonString);

                    // The API result is reshaped into the four fields DataTables reads. draw is
                    // echoed back so the client can match the reply to its request.
                    return Json(new
                    {
                        draw = rep.draw,
                        recordsTotal = rep.recordsTotal,
                        recordsFiltered = rep.recordsFiltered,
                        data = rep.data
                    });
                }
                else
                {
                    // The backend's status code is passed through unchanged, with a fixed error
                    // body, so the table's ajax error handler sees the real failure code.
                    return StatusCode((int)response.StatusCode, new { error = "Failed to retrieve data" });
                }
            }
        }

        /// <summary>
        /// Loads the reprint status options for Index's filter dropdown into
        /// ViewBag.GetStatusUlangCetak.
        /// </summary>
        private async Task GetStatusUlangCetak()
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                RedirectToAction("Logout", "Auth");
                return;
            }
            var token = HttpContext.Session.GetString("token");
            // Only the ApiUrl prefix varies, so the same precondition holds: ApiUrl has to end
            // with "/" for this concatenation to form a valid path.
            string Url = _options.ApiUrl + "svc/StatusUlangCetak/GetStatusReportUlangCetak/";
            var data = new STATUS_ULANG_CETAK();
            var handler = new HttpClientHandler();
            using (HttpClient client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(Url);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                HttpResponseMessage response = await client.GetAsync(Url);
                if (response.IsSuccessStatusCode)
                {
                    var res = response.Content.ReadAsStringAsync().Result;
                    var dat = JsonConvert.DeserializeObject<List<STATUS_ULANG_CETAK>>(res);
                    // Each option's value is id and its displayed text is status.
                    ViewBag.GetStatusUlangCetak = new SelectList(dat, "id", "status");
                }
            }
        }

        /// <summary>
        /// Builds the location dropdown from kiosks tied to the caller's identity, passing login
        /// type and email so the API can scope the list.
        /// </summary>
        public async Task GetLocationByUserIds()
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                RedirectToAction("Logout", "Auth");
                return;
            }
            // Missing session values default to "" so the query dictionary below gets no null
            // entries from them.
            var role = HttpContext.Session.GetString("role") ?? ""; 
            var token = HttpContext.Session.GetString("token"); 
            var user_id = HttpContext.Session.GetString("user_id") ?? ""; 
            var logintype = HttpContext.Session.GetString("logintype") ?? ""; 
            var email_kantor_login = HttpContext.Session.GetString("email") ?? "";
            if (logintype == "sso")
            {
                // Unlike the other values, kantorid is not defaulted here.
                user_id = HttpContext.Session.GetString("kantorid");
            }

            string api = _options.ApiUrl;
            string web = _options.WebUrl;
            var con = new List<KIOSK>();

            var handler = new HttpClientHandler();
            using (HttpClient client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(api);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                // draw is fixed at "1" because this is a one-off lookup, not a paged table
                // request.
                var queryParams = new Dictionary<string, string>
                {
                    { "draw","1" },
                    { "userId",user_id },
                    { "loginType", logintype??""},
                    { "emailUser", email_kantor_login??""}
                };
                string apiUrl = "svc/Kiosks/GetDataKioskByUserId";
                string fullUrlWithQuery = QueryHelpers.AddQueryString(apiUrl, queryParams);

                HttpResponseMessage response = await client.GetAsync(fullUrlWithQuery);
                if (response.IsSuccessStatusCode)
                {
                    var jsonString = response.Content.ReadAsStringAsync().Result;
                    var locations = JsonConvert.DeserializeObject<List<KIOSK>>(jsonString);

                    // This sets the same ViewBag key as GetKiosksByAksesPetugas, with kd_kiosk as
                    // the value and location as the text.
                    ViewBag.GetLocation = new SelectList(locations, "kd_kiosk", "location");
                }
            }
        }
    }
}
