/*
 * Serves a print report page and its paged data from a backend API, using the session's Bearer
 * token. Index fills ViewBag.GetLocation with a kiosk select list, choosing by role between two
 * private loaders that differ only in their URL. GetDataPaging posts the date range, kiosk and
 * table paging values as one JSON body and returns the backend's paging fields as JSON. Each call
 * builds its own HttpClient from the configured ApiUrl, and a missing user_id in the session
 * redirects to Auth/Logout.
 */
using Microsoft.AspNetCore.Mvc;
using SignalAdmin.Models;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Mvc.Rendering;
using SignalAdmin.ViewModels;
using Microsoft.Extensions.Options;

namespace SignalAdmin.Controllers
{
    
    public class ReportCetakA3Controller : Controller
    {

        private readonly ILogger<ReportCetakA3Controller> _logger;
        private readonly AppSettings _options;
        
        public ReportCetakA3Controller(ILogger<ReportCetakA3Controller> logger, IOptions<AppSettings> options)
        {
            _logger = logger;
            _options = options.Value;
        }
        
        /// <summary>
        /// The role "engineer" loads kiosks by user id, while "sa" and "admin" load every kiosk.
        /// Any other role leaves ViewBag.GetLocation unset.
        /// </summary>
        public async Task<ActionResult> Index()
        {
            if (HttpContext.Session.GetString("user_id") == null) { return RedirectToAction("Logout", "Auth"); }
            string login_role = HttpContext.Session.GetString("role");
            string userID = HttpContext.Session.GetString("user_id");

            if (login_role == "engineer")
            {
                await GetKiosksByAksesPetugas(userID);
            }

            if(login_role == "sa" || login_role == "admin")
            {
                await GetKiosksAll();
            }
            ViewBag.ApiUrl = $"{Request.Scheme}://{Request.Host}{Request.PathBase}";
            return View();
            
        }


        /// <summary>
        /// Builds a SelectList whose options use kd_kiosk as value and location as text. On a
        /// failed response ViewBag.GetLocation stays unset and no error is raised.
        /// </summary>
        private async Task GetKiosksAll()
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                RedirectToAction("Logout", "Auth");
                return;
            }

            var userID = HttpContext.Session.GetString("user_id");
            var login_token = HttpContext.Session.GetString("token");

            var ApiBaseUrl = _options.ApiUrl + "svc/Kiosks/";
            KIOSK data = new KIOSK();

            var handler = new HttpClientHandler();

            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(ApiBaseUrl);

                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + login_token);

                // The request URL equals BaseAddress, so the GET goes to the absolute kiosk URL
                // unchanged.
                var endpoint = ApiBaseUrl;
                var result = await client.GetAsync(endpoint);
                if (result.IsSuccessStatusCode)
                {
                    var resultResponse = result.Content.ReadAsStringAsync().Result;
                    var _data = JsonConvert.DeserializeObject<List<KIOSK>>(resultResponse);

                    //send data to select list view in view
                    ViewBag.GetLocation = new SelectList(_data, "kd_kiosk", "location");

                }
            }
        }
        /// <summary>
        /// Follows the same flow as GetKiosksAll, but the URL ends with the session's user_id.
        /// </summary>
        private async Task GetKiosksByAksesPetugas(string branch_id)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                RedirectToAction("Logout", "Auth");
                return;
            }

            var userID = HttpContext.Session.GetString("user_id");
            var login_token = HttpContext.Session.GetString("token");

            var ApiBaseUrl = _options.ApiUrl + "svc/Kiosks/GetKIOSKsByUserId/" + userID ;
            KIOSK data = new KIOSK();

            var handler = new HttpClientHandler();

            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(ApiBaseUrl);

                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + login_token);

                var endpoint = ApiBaseUrl;
                var result = await client.GetAsync(endpoint);
                if (result.IsSuccessStatusCode)
                {
                    var resultResponse = result.Content.ReadAsStringAsync().Result;
                    var _data = JsonConvert.DeserializeObject<List<KIOSK>>(resultResponse);

                    //send data to select list view in view
                    ViewBag.GetLocation = new SelectList(_data, "kd_kiosk", "location");

                }
            }
        }

        /// <summary>
        /// Top-level fields carry start_date, end_date, kd_kiosk and the session userID. The table
        /// values are nested under dataTablesParameters.
        /// </summary>
        public async Task<IActionResult> GetDataPaging(
            DataTablePagingVM param, 
            DateTime? start_date, 
            DateTime? end_date, 
            string kd_kiosk, 
            string jenis_cetak)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var userID = HttpContext.Session.GetString("user_id");
            var login_token = HttpContext.Session.GetString("token");
            var role =  HttpContext.Session.GetString("role");

            var ApiBaseUrl = _options.ApiUrl + "svc/Prints/GetDataPaging/";
            
            var handler = new HttpClientHandler();

            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(ApiBaseUrl);

                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + login_token);

                // Whatever jenis_cetak the request carried, the body always sends "301A".
                jenis_cetak = "301A";

                // Anonymous members take their names from the expressions, so param.draw is sent
                // as draw. The web defaults of PostAsJsonAsync camel-case names, which leaves
                // these already-lowercase names unchanged and writes null dates as JSON null.
                var requestData = new
                {
                    start_date,
                    end_date,
                    kd_kiosk,
                    userID,
                    jenis_cetak,
                    dataTablesParameters = new
                    {
                        param.draw,
                        param.start,
                        param.length,
                        param.searchValue,
                        param.sortColumn,
                        param.sortDirection,
                        param.getAllData
                    },
                };

                var response = await client.PostAsJsonAsync(ApiBaseUrl, requestData);

                if (response.IsSuccessStatusCode)
                {
                    var _responseData = response.Content.ReadAsStringAsync().Result;
                    // The reply is parsed with Newtonsoft into V_TRANSACTION rows, while the
                    // request body was written by System.Text.Json.
                    var  _response = JsonConvert.DeserializeObject<ResponseDataPaging<V_TRANSACTION>>(_responseData);

                    var result = new
                    {
                        draw = _response.draw,
                        recordsTotal = _response.recordsTotal,
                        recordsFiltered = _response.recordsFiltered,
                        data = _response.data
                    };

                   

                    return Json(result);
                }
                else
                {
                    // Any non-success backend status becomes a 400 carrying a plain string
                    // message.
                    return BadRequest("Failed to retrieve data"); 
                }
            }
        }
    }
}
