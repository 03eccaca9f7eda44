/*
 * Serves the admin pages for Msfields records by relaying each action to a remote JSON service
 * instead of touching storage itself. Every action except Index first requires a "user_id" in the
 * session. It then builds a fresh HttpClient aimed at the configured ApiUrl and sends the
 * session's "token" as a bearer credential. GetDataPaging forwards the grid's paging, search and
 * sort values as a query string and returns the service's page reshaped for the grid. Create and
 * Edit load or post MSFIELD models and then either redirect to Index or show the form again,
 * calling their GET counterparts to refill ViewBag.Status.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using SignalAdmin.ViewModels;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using SignalAdmin.Models;
using Microsoft.Extensions.Options;

namespace SignalAdmin.Controllers
{
    public class MsfieldsController : Controller
    {
        private readonly ILogger<MsfieldsController> _logger;
        /// <summary>
        /// Settings bound from configuration and read once in the constructor; ApiUrl is the base
        /// address of every service call and WebUrl is only handed to the Index view.
        /// </summary>
        private readonly AppSettings _options;

        public MsfieldsController(ILogger<MsfieldsController> logger, IOptions<AppSettings> options)
        {          
            _logger = logger;
            _options = options.Value;
        }

        public async Task<ActionResult> Index()
        {
            // Built from the incoming request's scheme, host and path base, so it follows whatever
            // address and mount point the site is reached under; no trailing slash is added.
            ViewBag.ApiUrl = $"{this.Request.Scheme}://{this.Request.Host}{this.Request.PathBase}";

            ViewBag.WebUrl = this._options.WebUrl;

            return View();
        }

        /// <summary>
        /// Server side of a paged grid: param carries the draw counter, offset, page size, search
        /// text and sort settings, which are passed through to the service unchanged apart from
        /// getAllData.
        /// </summary>
        public async Task<IActionResult> GetDataPaging([FromQuery] DataTablePagingVM param)
        {
            // Without a logged-in session the caller is sent to logout instead of getting data,
            // and no service call is made.
            if (this.HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string token = this.HttpContext.Session.GetString("token");
            string apiUrl = this._options.ApiUrl;

            List<BRANCH> objResponse = new List<BRANCH>();
            HttpClientHandler clientHandler = new HttpClientHandler();
            // Accepts the service's certificate only when the platform reports no policy errors,
            // meaning a valid chain, a matching name and no other failure.
            clientHandler.ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) =>
            {
                return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
            };

            using (var client = new HttpClient(clientHandler))
            {
                // ApiUrl must be an absolute URI or the Uri constructor throws; the relative paths
                // below resolve against it, so a path segment in ApiUrl survives only if it ends
                // with a slash.
                client.BaseAddress = new Uri(apiUrl);
                client.DefaultRequestHeaders.Clear();


                // Define request data format  
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                // All values travel as strings; getAllData becomes "false" when absent or false
                // and otherwise bool's ToString, so true is sent as "True". AddQueryString
                // URL-encodes each pair, so draw 3, start 20 and length 10 give
                // ...GetDataPaging?draw=3&start=20&length=10 followed by the search and sort
                // pairs.
                var queryDictionary = new Dictionary<string, string>
                {
                    { "draw", param.draw.ToString() },
                    { "start", param.start.ToString() },
                    { "length", param.length.ToString() },
                    { "searchValue", param.searchValue },
                    { "sortColumn", param.sortColumn },
                    { "sortDirection", param.sortDirection },
                    { "getAllData", param.getAllData == null || param.getAllData.Value == false ? "false" : param.getAllData.ToString() }
                };

                // Generate the url with query parameters
                var url = QueryHelpers.AddQueryString("svc/Msfields/GetDataPaging", queryDictionary);
                // Get data response  
                var response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    // The body is parsed with Newtonsoft into the generic paging envelope; draw
                    // comes back from the service, so the grid can match the reply to its request.
                    string responseContent = response.Content.ReadAsStringAsync().Result;
                    var listData = JsonConvert.DeserializeObject<ResponseDataPaging<MSFIELD>>(responseContent);
                    // Only the four grid fields are copied into a new anonymous object, so no
                    // other member of the service envelope reaches the browser.
                    return Json(new
                    {
                        draw = listData.draw,
                        recordsTotal = listData.recordsTotal,
                        recordsFiltered = listData.recordsFiltered,
                        data = listData.data
                    });
                }
                else
                {
                    // Handle the error
                    return StatusCode((int)response.StatusCode, new { error = "Failed to retrieve data" });
                }
            }
        }

        // GET: MsfieldsController/Create
        public ActionResult Create()
        {
            if (this.HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            // The empty initializer leaves every member at its default, and id is then set to 0
            // for the new record.
            MSFIELD msfield = new MSFIELD()
            {

            };

            // Choices for the status drop-down: 0 shows as Inactive and 1 as Active. Edit GET
            // builds an identical list.
            List<SelectItem> status = new List<SelectItem>();
            status.Add(new SelectItem() { value = 0, text = "Inactive" });
            status.Add(new SelectItem() { value = 1, text = "Active" });

            ViewBag.Status = status;
            msfield.id = 0;

            return View(msfield);
        }

        // POST: MsfieldsController/Create
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Create(MSFIELD collection)
        {
            if (this.HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string apiUrl = this._options.ApiUrl;
            string token = this.HttpContext.Session.GetString("token");

            USER user = new USER();
            try
            {

                // The whole bound model, with whatever the form posted, is serialized with
                // Newtonsoft's default settings.
                string jsonContent = JsonConvert.SerializeObject(collection);

                // Create a handler that validates the server certificate
                HttpClientHandler clientHandler = new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) =>
                    {
                        return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                    }
                };

                using (var client = new HttpClient(clientHandler))
                {
                    client.BaseAddress = new Uri(apiUrl);

                    HttpContent content = new StringContent(jsonContent);

                    client.DefaultRequestHeaders.Clear();
                    // StringContent defaults to a text/plain content type, so it is replaced here
                    // so that the service reads the body as JSON.
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json");

                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                    // Create posts the whole bound model as JSON; success redirects to the list, a
                    // non-success reply redisplays the form with what was typed and the status list.
                    HttpResponseMessage response = await client.PostAsync("svc/Msfields", content);
                    if (response.IsSuccessStatusCode)
                    {
                        string json = response.Content.ReadAsStringAsync().Result;
                        user = JsonConvert.DeserializeObject<USER>(json);
                        return RedirectToAction("Index", "Msfields");
                    }
                    else
                    {
                        // Called only for its side effect of setting ViewBag.Status; the view it
                        // returns is discarded. It repeats the session check, but a redirect it
                        // returned would also be ignored.
                        Create();
                        return View(collection);
                    }
                }
            }
            catch (Exception ex)
            {
                // Added under the empty key, so the message appears in a model-wide validation
                // summary rather than beside a field.
                ModelState.AddModelError(string.Empty, "Error: " + ex.Message);
            }

            // Reached only when the try block throws, since every other path returns: the form
            // again (GET Create refills its status list) with the error.
            Create();
            return View(collection);
        }

        // GET: MsfieldsController/Edit/5
        public async Task<ActionResult> Edit(int id)
        {
            if (this.HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string token = this.HttpContext.Session.GetString("token");
            // Stays an empty MSFIELD when the service answers with a non-success status, so the
            // form then shows default values and no error.
            MSFIELD objResponse = new MSFIELD();
            string apiUrl = this._options.ApiUrl;

            HttpClientHandler clientHandler = new HttpClientHandler();
            clientHandler.ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) =>
            {
                return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
            };

            using (var client = new HttpClient(clientHandler))
            {
                client.BaseAddress = new Uri(apiUrl);

                client.DefaultRequestHeaders.Clear();


                // Define request data format  
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                // Get data response  
                var response = await client.GetAsync("svc/Msfields/" + id.ToString());
                if (response.IsSuccessStatusCode)
                {
                    string json = response.Content.ReadAsStringAsync().Result;
                    objResponse = JsonConvert.DeserializeObject<MSFIELD>(json);
                }
            }

            // The same 0/1 status list as Create.
            List<SelectItem> status = new List<SelectItem>();
            status.Add(new SelectItem() { value = 0, text = "Inactive" });
            status.Add(new SelectItem() { value = 1, text = "Active" });

            ViewBag.Status = status;

            return View(objResponse);
        }

        // POST: MsfieldsController/Edit/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Edit(int id, MSFIELD collection)
        {
            // The route id only refills a refused form; the record's identity travels inside the
            // posted body.
            if (this.HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string apiUrl = this._options.ApiUrl;
            string token = this.HttpContext.Session.GetString("token");

            USER user = new USER();
            try
            {
                string jsonContent = JsonConvert.SerializeObject(collection);

                // Create a handler that validates the server certificate
                HttpClientHandler clientHandler = new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) =>
                    {
                        return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                    }
                };

                using (var client = new HttpClient(clientHandler))
                {
                    client.BaseAddress = new Uri(apiUrl);

                    HttpContent content = new StringContent(jsonContent);

                    client.DefaultRequestHeaders.Clear();
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json");

                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                    // Sent to the same path as Create, with the edited model, id included, in the
                    // JSON body.
                    HttpResponseMessage response = await client.PostAsync("svc/Msfields", content);
                    if (response.IsSuccessStatusCode)
                    {
                        string json = response.Content.ReadAsStringAsync().Result;
                        user = JsonConvert.DeserializeObject<USER>(json);
                        return RedirectToAction("Index", "Msfields");
                    }
                    else
                    {
                        // The form again with what was typed and the status list of GET Edit.
                        await Edit(id);
                        // The record that call fetched from the service is thrown away, so the
                        // form shows the user's unsaved input.
                        return View(collection);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a network or serialization failure, shows the form
                // again with the error.
                ModelState.AddModelError(string.Empty, "Error: " + ex.Message);
                return View(collection);
            }
        }
    }
}
