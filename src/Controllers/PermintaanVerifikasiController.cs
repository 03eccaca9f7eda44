/*
 * Serves a verification-request page and relays its data calls to a backend API, returning each
 * reply to the browser as JSON. Every data action first checks the session for user_id and
 * redirects to Auth/Logout when it is missing. Otherwise it reads the token and office id from the
 * session. Each call builds its own HttpClient, with the configured ApiUrl as base address and a
 * Bearer header from the session token. Apart from the settings read once in the constructor, no
 * state is shared between requests.
 */
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Mvc;
using SignalAdmin.ViewModels;
using Newtonsoft.Json;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Options;
using SignalAdmin.Models;

namespace SignalAdmin.Controllers
{
    public class PermintaanVerifikasiController : Controller { 
        private readonly ILogger<PermintaanVerifikasiController> _logger;
        private readonly AppSettings _options;

        public PermintaanVerifikasiController(ILogger<PermintaanVerifikasiController> logger, IOptions<AppSettings> options)
        {
            _logger = logger;
            _options = options.Value;
        }

        /// <summary>
        /// Makes no backend call and passes only the configured WebUrl to the view through ViewBag.
        /// </summary>
        public IActionResult Index()
        {
            ViewBag.WebUrl = _options.WebUrl;
            return View();
        }

        /// <summary>
        /// Sends table paging, search and sort values, plus the caller's identity, as query string
        /// values. Returns the backend's draw, recordsTotal, recordsFiltered and data fields to the
        /// table.
        /// </summary>
        public async Task<IActionResult> GetDataPaging([FromQuery] DataTablePagingVM param)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var role = HttpContext.Session.GetString("role");
            var login_token = HttpContext.Session.GetString("token");
            var login_user_id = HttpContext.Session.GetString("user_id");
            var login_type = HttpContext.Session.GetString("logintype");
            var login_kantor = HttpContext.Session.GetString("kantorid");
            var login_email = HttpContext.Session.GetString("email");

            // Missing session values become empty strings, so each identity key is still sent. A
            // getAllData of false is written as lowercase "false", while true goes through
            // ToString and arrives as "True".
            var _params = new Dictionary<string, string>
            {
                { "draw", param.draw.ToString() },
                { "start", param.start.ToString() },
                { "length", param.length.ToString() },
                { "searchValue", param.searchValue },
                { "sortColumn", param.sortColumn },
                { "sortDirection", param.sortDirection },
                { "getAllData", param.getAllData == false ? "false" : param.getAllData?.ToString() },
                {"userId", login_user_id ?? "" },
                {"kantorId", login_kantor ?? "" },
                {"loginType", login_type ?? "" },
                {"emailUser", login_email ?? "" },
            };

            var endpoint = "svc/PermintaanVerifikasi/GetDataPaging";

            // AddQueryString escapes and appends each pair, for example draw=1&start=0&length=10.
            // The resulting relative path resolves against BaseAddress, so ApiUrl needs a trailing
            // slash or its last segment is replaced.
            var _endpoint = QueryHelpers.AddQueryString(endpoint,_params);

            var ApiBaseUrl = _options.ApiUrl;

            List<ULANG_CETAK> _data = new List<ULANG_CETAK>();

            var handler = new HttpClientHandler();

            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(ApiBaseUrl);

                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + login_token);

                var res = await client.GetAsync(_endpoint);

                if (res.IsSuccessStatusCode)
                {
                    var _responseData = res.Content.ReadAsStringAsync().Result;
                    // Only the four paging fields are copied into the anonymous result below, so
                    // any extra fields in the backend reply are dropped.
                    var _response = JsonConvert.DeserializeObject<ResponseDataPaging<ULANG_CETAK>>(_responseData);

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
                    // The backend's status is kept, so a 401 from the API reaches the browser as
                    // 401 with a fixed error message.
                    return StatusCode((int)res.StatusCode, new { error = "Failed to retrieve data" });
                }
            }
        }

        /// <summary>
        /// The office id is the last path segment, so a null kantorid gives a path ending in a
        /// slash.
        /// </summary>
        public async Task<IActionResult> HasPending()
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var login_token = HttpContext.Session.GetString("token");
            var ApiBaseUrl = _options.ApiUrl;
            var login_kantor = HttpContext.Session.GetString("kantorid");

            var apiUrl = "svc/PermintaanVerifikasi/HasPendingData/" + login_kantor;

            // Buat handler
            var handler = new HttpClientHandler();

            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(ApiBaseUrl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", login_token);

                // Lakukan API call untuk mendapatkan status hasPending
                var response = await client.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    var jsonResponse = await response.Content.ReadAsStringAsync();
                    var apiResponse = JsonConvert.DeserializeObject<dynamic>(jsonResponse);

                    // Extract the hasPending value from the API response
                    int hasPending = apiResponse.hasPending;

                    return Json(new { hasPending = hasPending });
                }
                else
                {
                    // Handle error jika API tidak berhasil
                    return Json(new { hasPending = false });
                }
            }
        }

        [HttpPost]
        public async Task<IActionResult> Verifikasi(CreateUlangCetakViewModel collection)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var ApiBaseUrl = _options.ApiUrl;
            var login_token = HttpContext.Session.GetString("token");
            var login_user_id = HttpContext.Session.GetString("user_id");
            var login_kantor = HttpContext.Session.GetString("kantorid");

             try
            {
                collection.created_by = login_user_id;
                collection.verifikator_by = login_user_id;
                collection.kantor_id = login_kantor;

                // Only the exact, case-sensitive text "Disetujui" gives status 3. Any other
                // keterangan, including null or "disetujui", gives 4.
                if(collection.keterangan == "Disetujui"){
                    collection.status = 3;
                }else{
                    collection.status = 4;
                }
                
                var jsondata = JsonConvert.SerializeObject(collection);
                var stringContent = new StringContent(jsondata, System.Text.Encoding.UTF8, "application/json");

                var handler = new HttpClientHandler();

                using (var client = new HttpClient(handler))
                {       
                    client.BaseAddress = new Uri(ApiBaseUrl);

                    client.DefaultRequestHeaders.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", login_token);

                    var endpoint = "svc/PermintaanVerifikasi/VerifikasiData";
                    var res = await client.PostAsync(endpoint, stringContent);
                    
                    if (res.IsSuccessStatusCode)
                    {
                        var message = res.Content.ReadAsStringAsync().Result;
                        // A JSON string gives its text; a JSON object its JSON text.
                        message = JsonConvert.DeserializeObject<dynamic>(message)?.ToString();

                        return Json(new { result = true, message = message});
                    }

                   
                    // Error bodies are unwrapped the same way as success bodies. An empty body
                    // gives a null message, and a body that is not JSON throws into the catch
                    // below, which answers 500.
                    var error = await res.Content.ReadAsStringAsync();
                    error =  JsonConvert.DeserializeObject<dynamic>(error)?.ToString();

                    // Whatever status the backend returned, the browser sees 400 with result
                    // false.
                    return BadRequest(new {result = false , message = error});
                }
            }
            catch (Exception ex)
            {
                // Any exception answers JSON too, with a failure status the page can tell.
                return StatusCode(StatusCodes.Status500InternalServerError, new { result = false, message = $"Error: {ex.Message}" });
            }
        }
    }
}
