/*
 * Serves the print-report pages. Each action first checks the session for a user id, then calls a
 * backend API at the configured ApiUrl with the session's bearer token. Index fills a kiosk
 * dropdown through GetKiosksByAksesPetugas and passes this app's own base URL to the view.
 * GetDataPaging relays DataTables paging, sorting and filter values to the API and returns its
 * draw, counts and rows as JSON. IndexOld does its own paging: it builds a 10-row filter from the
 * query and the session's office values, then copies the returned pagination metadata into
 * ViewBag. Each call creates its own HttpClient and disposes it, so only session values carry over
 * between requests.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using SignalAdmin.Models;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Authorization;
using SignalAdmin.ViewModels;
using System.Net.Http.Headers;

namespace SignalAdmin.Controllers
{
    public class ReportPrintsController : Controller
    {
        private readonly ILogger<ReportPrintsController> _logger;
        /// <summary>
        /// Supplies ApiUrl and WebUrl. ApiUrl is concatenated with "svc/..." paths and also used as
        /// a Uri base, so it needs a trailing slash for the paths to land under it.
        /// </summary>
        private readonly AppSettings _options;

        public ReportPrintsController(ILogger<ReportPrintsController> logger, IOptions<AppSettings> options)
        {
            _logger = logger;
            // The settings are read once per controller instance, and every action uses that
            // snapshot.
            _options = options.Value;
        }

        /// <summary>
        /// A null kd_kiosk marks a first visit with no filter form submitted. pageNumber defaults
        /// to 1 and is sent to the API unchanged.
        /// </summary>
        public async Task<IActionResult> IndexOld(string kd_kiosk, string daterange, int? pageNumber = 1)
        {
            // Without a session user id the action redirects to Logout before any API call or date
            // parsing.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }
            RptPrintVM objResponse = new RptPrintVM();
  
            String kiosk_id = "";
            String start_date = "";
            String end_date = "";
            String _logintype = HttpContext.Session.GetString("logintype");
            String _tipekantorid = HttpContext.Session.GetString("tipekantorid");
            String _kantorid = HttpContext.Session.GetString("kantorid");

            // SSO logins send their office type id as str1, and every other login sends "0".
            if (_logintype == "sso")
            {
                kiosk_id = _tipekantorid;
            }
            else
            {
                kiosk_id = "0";
            }

            String endpoint = _options.ApiUrl;
            String user_id = HttpContext.Session.GetString("user_id");
            String token = HttpContext.Session.GetString("token");
            try
            {
                if (kd_kiosk == null)
                {
                    kd_kiosk = "Semua";
                    // With no filter chosen, both ends are today in yyyy-MM-dd form, so the API
                    // receives a one-day range.
                    start_date = DateTime.Now.ToString("yyyy-MM-dd");
                    end_date = DateTime.Now.ToString("yyyy-MM-dd");
                }
                else
                {
                    // The range is split on every '-', so the two parts are only dates when they
                    // carry no hyphen themselves (e.g. "01/02/2024 - 01/05/2024"); a missing or
                    // hyphen-free daterange throws here and falls to the catch.
                    string[] valueDateRange = daterange.Split('-');
                    start_date = valueDateRange[0].Trim();
                    end_date = valueDateRange[1].Trim();
                    // Parsing uses the server's current culture, and the result is reformatted to
                    // yyyy-MM-dd, so the API sees one format whatever the picker sent.
                    start_date = DateTime.Parse(start_date).ToString("yyyy-MM-dd");
                    end_date = DateTime.Parse(end_date).ToString("yyyy-MM-dd");
                }

                // The page size is fixed at 10. str1 is the kiosk_id chosen above, str2 the
                // session office id and str3 the selected kiosk or "Semua".
                PaginationFilter pagination = new PaginationFilter();
                pagination.page_number = pageNumber;
                pagination.page_size = 10;
                pagination.str1 = kiosk_id;
                pagination.str2 = _kantorid;
                pagination.str3 = kd_kiosk;
                pagination.start_date = start_date;
                pagination.end_date = end_date;
                string param = JsonConvert.SerializeObject(pagination);

                var clientHandler = new HttpClientHandler();

                // The handler and client are created for this request only and disposed when the
                // using block ends.
                using (var client = new HttpClient(clientHandler))
                {
                    client.BaseAddress = new Uri(endpoint);
                    HttpContent content = new StringContent(param);
                    // The default headers are cleared before Accept and the bearer token are
                    // added, so only these two go out with the POST.
                    client.DefaultRequestHeaders.Clear();
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                    var response = await client.PostAsync("svc/Reports/Prints", content);
                    // On a non-success status the body is ignored, and objResponse stays the empty
                    // RptPrintVM built above.
                    if (response.IsSuccessStatusCode)
                    {
                        string resultResponse = response.Content.ReadAsStringAsync().Result;
                        objResponse = JsonConvert.DeserializeObject<RptPrintVM>(resultResponse);
                    }
                }
                // If the call failed or returned a non-success status, objResponse keeps its
                // default, and reading paginationMetadata may throw; the catch then still renders
                // the view with whatever prints holds, and the error.
                ViewBag.PageSize = objResponse.paginationMetadata.PageSize;
                ViewBag.TotalPages = objResponse.paginationMetadata.TotalPages;
                ViewBag.CurrentPage = objResponse.paginationMetadata.CurrentPage;
                ViewBag.TotalRecords = objResponse.paginationMetadata.TotalRecords;
                ViewBag.StartPage = objResponse.paginationMetadata.StartPage;
                ViewBag.EndPage = objResponse.paginationMetadata.EndPage;
                ViewBag.PreviousPage = objResponse.paginationMetadata.PreviousPage;
                ViewBag.NextPage = objResponse.paginationMetadata.NextPage;
                // The submitted filter values are echoed back so the form shows them again after
                // the page reloads.
                ViewBag.kd_kiosk = kd_kiosk;
                ViewBag.Daterange = daterange;
                ViewBag.Kiosk = objResponse.kiosks;
                ViewBag.Prints = objResponse.prints;
               
            }
            catch (Exception ex)
            {
                // Any failure, including parsing, the HTTP call or deserialization, becomes a
                // model error, and the view still renders below.
                ModelState.AddModelError(string.Empty, "Error: " + ex.Message);
            }

            // The view model is the prints list alone. It is whatever the API returned, or the
            // default when nothing came back.
            return View(objResponse.prints);
        }

        /// <summary>
        /// Renders a shell page that holds only the kiosk dropdown and two base URLs. Row data is
        /// not loaded here.
        /// </summary>
        public async Task<ActionResult> Index(){
            if (HttpContext.Session.GetString("user_id") == null) { return RedirectToAction("Logout", "Auth"); }
            var _role = HttpContext.Session.GetString("role");
            var user_id = HttpContext.Session.GetString("user_id");
            // This is awaited so ViewBag.GetLocation exists before the view renders. If the kiosk
            // call fails, GetLocation is simply left unset.
            await GetKiosksByAksesPetugas(user_id);

            ViewBag.ApiUrl = $"{this.Request.Scheme}://{this.Request.Host}{this.Request.PathBase}";
            ViewBag.WebUrl = _options.WebUrl;

            return View();
        }

        /// <summary>
        /// The dates are nullable, so an absent filter is sent as JSON null. kd_kiosk and
        /// jenis_cetak pass through unchecked.
        /// </summary>
        public async Task<IActionResult> GetDataPaging(DataTablePagingVM param, DateTime? start_date, DateTime? end_date, string kd_kiosk, string jenis_cetak)
        {
             
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }  

            //retrieve session Variables
            var user_id = HttpContext.Session.GetString("user_id");
            var token = HttpContext.Session.GetString("token");
       
            // Define the endpoint URL
            var endpoint = _options.ApiUrl + "svc/Prints/GetDataPaging/";

            var clientHandler = new HttpClientHandler();
            using (var client = new HttpClient(clientHandler))
            {
                client.BaseAddress = new Uri(endpoint);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                // Make the POST request to the API endpoint
                var formData = new
                {
                    start_date,
                    end_date,
                    kd_kiosk = kd_kiosk,
                    userID = user_id,
                    jenis_cetak,
                    dataTablesParameters = new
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
                // This request body is serialized with System.Text.Json, while the reply below is
                // read with Newtonsoft.Json.
                var response = await client.PostAsJsonAsync(endpoint, formData);

                // Check if the response is successful
                if (response.IsSuccessStatusCode)
                {
                    // Read and deserialize the response content
                    var responseContent = response.Content.ReadAsStringAsync().Result;
                    var result = JsonConvert.DeserializeObject<ResponseDataPaging<V_TRANSACTION>>(responseContent);

                    // Return the data as JSON result
                    return Json(new
                    {
                        draw = result.draw,
                        recordsTotal = result.recordsTotal,
                        recordsFiltered = result.recordsFiltered,
                        data = result.data
                    });
                }
                else
                {
                    // Handle API request failure
                    return BadRequest("Failed to retrieve data");
                }
            }
        }

        /// <summary>
        /// Loads the kiosks visible to the current office or user and stores them as the
        /// GetLocation dropdown on ViewBag. It returns nothing.
        /// </summary>
        private async Task GetKiosksByAksesPetugas(string branch_id)
        {
            // Without a session user id the method returns before any request, and no dropdown is
            // set.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                RedirectToAction("Logout", "Auth");
                return;
            }

            //retrieve session Variables            
            var token = HttpContext.Session.GetString("token");
            var kantor_id = string.Empty;
            var _logintype = HttpContext.Session.GetString("logintype");
            // SSO logins look kiosks up by office id and others by their own user id. Either value
            // is appended raw to the URL path.
            if (_logintype == "sso")
            {
                kantor_id = HttpContext.Session.GetString("kantorid");
            }
            else
            {
                kantor_id = HttpContext.Session.GetString("user_id");
            }

            var endpoint = _options.ApiUrl + "svc/Kiosks/GetKIOSKsByUserId/" + kantor_id;

            var resultKiosk = new KIOSK();

            var clientHandler = new HttpClientHandler();
            using (var client = new HttpClient(clientHandler))
            {
                client.BaseAddress = new Uri(endpoint);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);


                var response = await client.GetAsync(endpoint);
                if (response.IsSuccessStatusCode)
                {
                    string resultResponse = response.Content.ReadAsStringAsync().Result;
                    var result = JsonConvert.DeserializeObject<List<KIOSK>>(resultResponse);

                    // Each option's value is kd_kiosk and its text is location. The list is only
                    // set when the API call succeeds.
                    ViewBag.GetLocation = new SelectList(result, "kd_kiosk", "location");
                }
            }
        }
    }
}
