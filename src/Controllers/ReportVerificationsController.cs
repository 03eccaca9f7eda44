/*
 * Serves the verification report page and its table data by forwarding session-authenticated calls
 * to a backend API. Index checks for a session user, fills ViewBag with a kiosk dropdown from
 * GetKiosksByAksesPetugas, adds the request's own base URL and the configured web URL, then
 * renders the view. GetDataPaging is requested separately by the page's table: it posts the date
 * range, kiosk code, user id and paging settings to the API and reshapes the paged reply into
 * JSON. Both API calls send the session token as a Bearer header, and a missing user_id redirects
 * to Auth's Logout.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System.Text;
using SignalAdmin.ViewModels;
using SignalAdmin.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Net;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
namespace SignalAdmin.Controllers;

    public class ReportVerificationsController(
        ILogger<ReportVerificationsController> logger,
        IOptions<AppSettings> options) : Controller
    {
        private readonly ILogger<ReportVerificationsController> _logger = logger;
        /// <summary>
        /// ApiUrl is joined directly to relative paths such as svc/Reports/..., so it must end with
        /// a separator for the resulting URL to be valid.
        /// </summary>
        private readonly AppSettings _options=options.Value;

         public async Task<ActionResult> Index()
         {
            if (HttpContext.Session.GetString("user_id") == null) { return RedirectToAction("Logout", "Auth"); }
            var role = HttpContext.Session.GetString("role");
            var user_id = HttpContext.Session.GetString("user_id");

            // This has to run before View() because it is what sets ViewBag.GetLocation, which the
            // view reads for its kiosk list.
            await GetKiosksByAksesPetugas(user_id);

            ViewBag.ApiUrl = $"{this.Request.Scheme}://{this.Request.Host}{this.Request.PathBase}";
            ViewBag.WebUrl = _options.WebUrl;
            return View();
         }
         
         private async Task GetKiosksByAksesPetugas(string branch_id)
         {
            if(HttpContext.Session.GetString("user_id") == null)
            {
                this.RedirectToAction("Logout", "Auth");
                return;
            }
                
            string token = HttpContext.Session.GetString("token");
            string kode_kantor = string.Empty;
            string logintype=HttpContext.Session.GetString("logintype");
            
            // SSO logins query by the session's kantorid, while other logins use user_id. For
            // example, logintype "sso" with kantorid K01 requests .../GetKIOSKsByUserId/K01.
            if (logintype == "sso")
            {
            kode_kantor = HttpContext.Session.GetString("kantorid");
            }
            else
            {
                kode_kantor=HttpContext.Session.GetString("user_id");
            }
            
            string apiEndpoint = _options.ApiUrl+ "svc/Kiosks/GetKIOSKsByUserId/" + kode_kantor;
            KIOSK Kiosk = new KIOSK();
                   
            HttpClientHandler httpClientHandler = new HttpClientHandler();

            
            using (var client = new HttpClient(httpClientHandler))
            {
                client.BaseAddress = new Uri(apiEndpoint);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);


                HttpResponseMessage response;

                // Mengirim permintaan GET dengan autentikasi
                response = await client.GetAsync(apiEndpoint);
                // On a non-success status ViewBag.GetLocation is never assigned, so the view gets
                // no kiosk list and no error is raised.
                if (response.IsSuccessStatusCode)
                {
                    // Membaca konten respons JSON
                    var jsonString = response.Content.ReadAsStringAsync().Result;
                    // Proses data JSON sesuai kebutuhan
                    var results = JsonConvert.DeserializeObject<List<AccessKiosksVm>>(jsonString);
                    // kd_kiosk becomes each option's value and location its visible text.
                    ViewBag.GetLocation = new SelectList(results, "kd_kiosk","location");
                }
            }
         }

         public async Task<IActionResult> GetDataPaging(DataTablePagingVM param, DateTime? start_date, DateTime? end_date, string kd_kiosk, bool? get_all_data)
         {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }
            var user_id = HttpContext.Session.GetString("user_id");
            string token = HttpContext.Session.GetString("token");
            string role = HttpContext.Session.GetString("role");

            var apiEndpoint = _options.ApiUrl + "svc/Reports/VerificationGetDataPaging/";

           HttpClientHandler httpClientHandler = new HttpClientHandler();

            using (var client = new HttpClient(httpClientHandler))
            {
                client.BaseAddress = new Uri(apiEndpoint);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                // The API expects the filters at the top level and the DataTables paging fields
                // nested under dataTable. Null dates and a null kd_kiosk are passed through as
                // they are.
                var queryData = new
                {
                    start_date = start_date,
                    end_date = end_date,
                    kd_kiosk = kd_kiosk,
                    user_id = user_id,
                    dataTable = new
                    {
                        draw = param.draw,
                        start = param.start,
                        length = param.length,
                        searchValue = param.searchValue,
                        sortColumn = param.sortColumn,
                        sortDirection = param.sortDirection,
                        getAllData = param.getAllData
                    }
                };

                // The request body is serialized with System.Text.Json, but the reply below is
                // parsed with Newtonsoft.
                var response = await client.PostAsJsonAsync(apiEndpoint, queryData);
                if (response.IsSuccessStatusCode)
                {
                    var jsonString = response.Content.ReadAsStringAsync().Result;
    
                    var results = JsonConvert.DeserializeObject<ResponseDataPaging<VERIFICATION>>(jsonString);
                    // The property names follow the DataTables server-side protocol. The draw
                    // counter is echoed back so the client can match this reply to its own
                    // request.
                    return Json(new
                    {
                        draw = results.draw,
                        recordsTotal = results.recordsTotal,
                        recordsFiltered = results.recordsFiltered,
                        data = results.data
                    });
                }

                // Any non-success status from the API, whatever its code or body, becomes a 400
                // response with this fixed message.
                return BadRequest("Failed to retrieve data");
            }
        }
    }
