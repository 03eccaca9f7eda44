/*
 * Lists reprint requests, shows the reprint history of one form, and submits new reprint requests
 * by forwarding each call to a backend API whose base address comes from the injected settings.
 * Every action first checks that the session holds a user_id and otherwise redirects to the Auth
 * Logout action. It then reads the bearer token and user details from the session. Each action
 * builds its own HttpClient, sends one request and turns the reply into JSON or an HTTP status for
 * the caller. Paging values come in on the query string, while the create action takes a posted
 * form guarded by an anti-forgery token.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using SignalAdmin.Models;
using SignalAdmin.ViewModels;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace SignalAdmin.Controllers
{
    public class UlangCetakController : Controller
    {
        private readonly ILogger<UlangCetakController> _logger;
        /// <summary>
        /// Settings are read once, at construction; ApiUrl is the backend base address, and WebUrl
        /// is handed to the view.
        /// </summary>
        private readonly AppSettings _options;

        public UlangCetakController(ILogger<UlangCetakController> logger, IOptions<AppSettings> options)
        {
            _logger = logger;
            _options = options.Value;
        }

        public IActionResult Index()
        {
            // The page itself does no session check; only the data actions below do.
            ViewBag.WebUrl = _options.WebUrl;
            return View();
        }
        #region Pagination
        /// <summary>
        /// Reads paging, search and sort values from the query string and passes them to the
        /// service with the caller's identity added, so the filtering, sorting and paging are left
        /// to the service that receives them.
        /// </summary>
        public async Task<IActionResult> GetDataPaging([FromQuery] DataTablePagingVM param)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }
            var role = HttpContext.Session.GetString("role");
            var Token = HttpContext.Session.GetString("token");
            var id_office = HttpContext.Session.GetString("user_id");
            var logintype = HttpContext.Session.GetString("logintype");
            var email = HttpContext.Session.GetString("email");
            // For single sign-on logins the office id in kantorid replaces user_id as the userId
            // sent to the service; other login types send user_id.
            if (logintype == "sso")
            {
                id_office = HttpContext.Session.GetString("kantorid");
            }

            var api_url = _options.ApiUrl;
            var ext_url = _options.WebUrl;

            List<ULANG_CETAK> List = new List<ULANG_CETAK>();
            var handler = new HttpClientHandler();

            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(api_url);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Token);

                // getAllData becomes null when absent, "false" when false and "True" when true,
                // since bool.ToString capitalises; userId, loginType and emailUser fall back to an
                // empty string when the session lacks them.
                var queryParameters = new Dictionary<string, string>
                {
                 { "draw", param.draw.ToString() },
                 { "start", param.start.ToString() },
                 { "length", param.length.ToString() },
                 { "searchValue", param.searchValue },
                 { "sortColumn", param.sortColumn },
                 { "sortDirection", param.sortDirection },
                 { "getAllData", param.getAllData.HasValue ?  (param.getAllData.Value == false ? "false" :param.getAllData.HasValue ? param.getAllData.Value.ToString() : null) : null},
                 { "userId",  id_office ?? "" },
                 { "loginType",  logintype ?? "" },
                 { "emailUser",  email ?? "" }
                };
                var endpoint = "svc/UlangCetak/GetDataPaging";
                // AddQueryString encodes each value and appends it to the relative endpoint, which
                // the client then resolves against BaseAddress.
                var fullUrl = Microsoft.AspNetCore.WebUtilities.QueryHelpers.AddQueryString(endpoint, queryParameters);

                HttpResponseMessage Res = await client.GetAsync(fullUrl);

                if (Res.IsSuccessStatusCode)
                {
                    var resultResponse = Res.Content.ReadAsStringAsync().Result;
                    var apiResponse = JsonConvert.DeserializeObject<ResponseDataPaging<ULANG_CETAK>>(resultResponse);
                    // The reply is reshaped: recordsTotal is sent back under the name total, while
                    // draw, recordsFiltered and data keep their names, so the draw counter sent by
                    // the table comes back to it.
                    return Json(new
                    {
                        draw = apiResponse.draw,
                        total = apiResponse.recordsTotal,
                        recordsFiltered = apiResponse.recordsFiltered,
                        data = apiResponse.data
                    });
                }

                // A failed call passes the backend's status code through with a fixed message
                // instead of the backend's body.
                return StatusCode((int)Res.StatusCode, new { message = "Failed to retrieve data" });
            }
            #endregion
        }
        #region Modal Riwaya Ulang Cetak
        /// <summary>
        /// Returns the reprint history for one kd_blangko, which is appended to the service path as
        /// its last segment.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> RiwayatUlangCetak(string kd_blangko)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }
            var role = HttpContext.Session.GetString("role");
            var Token = HttpContext.Session.GetString("token");
            var id_office = HttpContext.Session.GetString("user_id");
            var logintype = HttpContext.Session.GetString("logintype");
            if (logintype == "sso")
            {
                id_office = HttpContext.Session.GetString("kantorid");
            }

            var api_url = _options.ApiUrl;
            var ext_url = _options.WebUrl;

            List<ULANG_CETAK> ulangCetakList
                = new List<ULANG_CETAK>();
            var handler = new HttpClientHandler();
            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(api_url);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Token);

                var _Endpoint = "svc/UlangCetak/GetHistoryDataByKdBlangko/" + kd_blangko;
                using (var response = await client.GetAsync(_Endpoint))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        var resultResponse = await response.Content.ReadAsStringAsync();
                        ulangCetakList = JsonConvert.DeserializeObject<List<ULANG_CETAK>>(resultResponse);
                    }
                    // A failed call still answers 200 with the empty list created above, so the
                    // caller gets no rows instead of an error.
                    return Ok(ulangCetakList);
                }
            }
        }
        #endregion
        #region UlangCetak
        /// <summary>
        /// Sends a new reprint request; the fields that record who submitted it and from which
        /// office are set here from the session, so any values for them in the posted form are
        /// overwritten.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> CreateUlangCetak(CreateUlangCetakViewModel collection)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }
            var Token = HttpContext.Session.GetString("token");
            var api_url = _options.ApiUrl;
            var user_id = HttpContext.Session.GetString("user_id");
            var username = HttpContext.Session.GetString("username");
            var email = HttpContext.Session.GetString("email");
            var kantorid = HttpContext.Session.GetString("kantorid");
            try
            {
                // kd_kiosk and verifikator_by are blanked, created_by and pengajuan_by both become
                // the session user_id, and kantor_id comes from the session kantorid for every
                // login type.
                collection.kd_kiosk = string.Empty;
                collection.created_by = user_id;
                collection.pengajuan_by = user_id;
                collection.verifikator_by = string.Empty;
                collection.kantor_id = kantorid;
                var json = JsonConvert.SerializeObject(collection);
                var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

                var handler = new HttpClientHandler();
                using (var client = new HttpClient(handler))
                {
                    client.BaseAddress = new Uri(api_url);
                    client.DefaultRequestHeaders.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // The token goes through the typed Authorization header here rather than the
                    // raw Add used in the other actions; both produce the same Bearer header.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Token);

                    HttpResponseMessage Res = await client.PostAsync("svc/UlangCetak/CreateUlangCetak/", content);
                    if (Res.IsSuccessStatusCode)
                    {
                        // Success answers only a flag; nothing from the service's reply is passed
                        // on.
                        return Json(new { success = true });
                    }
                    else
                    {
                        var resultResponse = await Res.Content.ReadAsStringAsync();
                        // The error body is parsed and returned as JSON text, so the client sees
                        // the service's own reason (a JSON object as its JSON text). A body that
                        // is not JSON throws and ends in the catch.
                        resultResponse = JsonConvert.DeserializeObject<dynamic>(resultResponse)?.ToString();

                        return BadRequest(new { success = false, error = resultResponse });
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a network failure or an error body that is not JSON,
                // re-renders the view with the posted model and the message as a model-wide error
                // instead of returning JSON.
                ModelState.AddModelError(string.Empty, "Error: " + ex.Message);
                return View(collection);
            }
        }
        #endregion
    }
}
