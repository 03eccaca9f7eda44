/*
 * Forwards branch and client screens to a backend REST service found at the configured ApiUrl, and
 * renders the results as MVC views or JSON. Every action except Index first checks the session for
 * "user_id" and sends the browser to Auth/Logout when it is missing. Each backend call builds its
 * own HttpClient, asks for JSON and sends the session's "token" as a bearer token. The only shared
 * state is the injected AppSettings and the per-user session. Edit (GET) makes three calls in a
 * fixed order, because the second call's URL uses a field returned by the first.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using SignalAdmin.Models;
using SignalAdmin.ViewModels;
using System.Text;

namespace SignalAdmin.Controllers
{
    public class BranchesController : Controller
    {
        private readonly ILogger<BranchesController> _logger;
        /// <summary>
        /// Bound once from configuration. ApiUrl is the base for every backend call, and WebUrl is
        /// only passed to the Index view.
        /// </summary>
        private readonly AppSettings _options;

        public BranchesController(ILogger<BranchesController> logger, IOptions<AppSettings> options)
        {
            _logger = logger;
            _options = options.Value;
        }

        /// <summary>
        /// Has no session check, unlike the other actions. It gives the view this site's own base
        /// URL, joined from the request's scheme, host and path base, along with the configured web
        /// URL.
        /// </summary>
        public async Task<ActionResult> Index()
        {
            ViewBag.ApiUrl = $"{Request.Scheme}://{Request.Host}{Request.PathBase}";
            ViewBag.WebUrl = _options.WebUrl;

            return View();
        }

        /// <summary>
        /// Passes the grid's paging, search and sort parameters to the backend as a query string,
        /// then returns the backend's counts and rows as JSON. A missing session still returns a
        /// redirect, so a script caller receives that redirect instead of JSON.
        /// </summary>
        public async Task<IActionResult> GetDataPaging([FromQuery] DataTablePagingVM param)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var accessToken = HttpContext.Session.GetString("token");

            // The relative paths below are resolved against this base address. If ApiUrl has a
            // path segment without a trailing slash, that last segment is replaced rather than
            // kept.
            var apiUrl = _options.ApiUrl;

            List<BRANCH> tdata = new List<BRANCH>();

            var clientHandler = new HttpClientHandler();

            using (var client = new HttpClient(clientHandler))
            {
                client.BaseAddress = new Uri(apiUrl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                // The getAllData expression turns false into "false", true into "True" (the
                // capital comes from bool.ToString) and null into null.
                var paramData = new Dictionary<string, string>
                {
                    { "draw", param.draw.ToString() },
                    { "start", param.start.ToString() },
                    { "length", param.length.ToString() },
                    { "searchValue", param.searchValue },
                    { "sortColumn", param.sortColumn },
                    { "sortDirection", param.sortDirection },
                    { "getAllData", param.getAllData == false ? "false" : param.getAllData?.ToString() },
                };

                // AddQueryString URL-encodes each key and value and appends them to the relative
                // path. For example, start 10 and length 25 give "?draw=…&start=10&length=25…".
                var url = QueryHelpers.AddQueryString("svc/Branches/GetDataPaging", paramData);

                var response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    string jResult = response.Content.ReadAsStringAsync().Result;
                    var objResponse = JsonConvert.DeserializeObject<ResponseDataPaging<BRANCH>>(jResult);

                    // Only these four fields are copied into a new anonymous object, so nothing
                    // else from the backend's paging response reaches the browser.
                    return Json(new { draw = objResponse.draw, recordsTotal = objResponse.recordsTotal, recordsFiltered = objResponse.recordsFiltered, data = objResponse.data });
                }
                else
                {
                    // The backend's own status code is passed through, with a fixed error body in
                    // place of the backend's message.
                    return StatusCode((int)response.StatusCode, new { error = "Failed to retrieve data" });
                }
            }
        }

        /// <summary>
        /// Renders the view without a model, and the id parameter is not read here.
        /// </summary>
        public async Task<ActionResult> Details(int id)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            return View();
        }

        /// <summary>
        /// Builds an empty BRANCH and a two-entry status list for the form. The list maps value 0
        /// to the inactive label and value 1 to the active one.
        /// </summary>
        public async Task<ActionResult> Create()
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var datamodel    = new SignalAdmin.Models.BRANCH();
            var ListStatus = new List<SelectItem>();

            ListStatus.Add(new SelectItem
            {
                value = 0,
                text = "Tidak Aktif"
            });

            ListStatus.Add(new SelectItem
            {
                value = 1,
                text = "Aktif"
            });

            ViewBag.Status = ListStatus;
            // Create (POST) and Edit (POST) both send to "svc/Branches", so the body's id and
            // created_by are the only things that differ between those two requests.
            datamodel.id = 0; //create

            return View(datamodel);
        }

        /// <summary>
        /// Serializes the posted branch and sends it to the backend. Success redirects to Index.
        /// Unlike Edit (POST), created_by is not filled in from the session here.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Create(BRANCH collection)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var apiUrl = _options.ApiUrl;
            var accessToken = HttpContext.Session.GetString("token");
            BRANCH objResponse = new BRANCH();
            try
            {
                string jsonData = JsonConvert.SerializeObject(collection);

                var clientHandler = new HttpClientHandler();

                using (var client = new HttpClient(clientHandler))
                {
                    client.BaseAddress = new Uri(apiUrl);

                    // StringContent encodes the JSON as UTF-8 and starts with a "text/plain;
                    // charset=utf-8" content type. The assignment two lines below replaces that
                    // with "application/json" and no charset.
                    HttpContent content = new StringContent(jsonData);
                    client.DefaultRequestHeaders.Clear();
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    HttpResponseMessage response = await client.PostAsync("svc/Branches", content);

                    if (response.IsSuccessStatusCode)
                    {
                        string jResult = response.Content.ReadAsStringAsync().Result;
                        objResponse = JsonConvert.DeserializeObject<BRANCH>(jResult);

                        return RedirectToAction("Index", "Branches");
                    }

                    // A non-success status renders the view with no model and no ModelState error,
                    // unlike the catch branch, which redisplays the posted values.
                    return View();
                }
            }
            catch (Exception ex)
            {
                // Any exception while posting shows the form again with the error.
                ModelState.AddModelError(string.Empty, "Error: " + ex.Message);
                return View(collection);
            }
        }

        /// <summary>
        /// Loads the branch, the clients linked to it and the form's lookup lists through three
        /// backend calls in order. A failed call is silent and leaves that call's default value in
        /// place.
        /// </summary>
        public async Task<ActionResult> Edit(int id)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var accessToken = HttpContext.Session.GetString("token");
            BRANCH datamodel = new BRANCH();
            var apiUrl = _options.ApiUrl;

            var clientHandler = new HttpClientHandler();

            using (var client = new HttpClient(clientHandler))
            {
                client.BaseAddress = new Uri(apiUrl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                // If this request fails, datamodel stays a fresh BRANCH. The next request is then
                // built from that object's default branch_id.
                HttpResponseMessage response = await client.GetAsync("svc/Branches/" + id.ToString());
                if (response.IsSuccessStatusCode)
                {
                    string jResult = response.Content.ReadAsStringAsync().Result;
                    datamodel = JsonConvert.DeserializeObject<BRANCH>(jResult);
                }
            }

            List<CLIENT> clients = new List<CLIENT>();

            clientHandler = new HttpClientHandler();

            using (var client = new HttpClient(clientHandler))
            {
                client.BaseAddress = new Uri(apiUrl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                // Clients are looked up by the loaded record's branch_id field, not by the route
                // id, so this call must run after the branch call above.
                HttpResponseMessage response = await client.GetAsync($"svc/Clients/BranchId/{datamodel.branch_id}");
                if (response.IsSuccessStatusCode)
                {
                    string jResult = response.Content.ReadAsStringAsync().Result;
                    clients = JsonConvert.DeserializeObject<List<CLIENT>>(jResult);
                }
            }

            ClientDTO objResponse = new ClientDTO();
            clientHandler = new HttpClientHandler();

            using (var client = new HttpClient(clientHandler))
            {
                client.BaseAddress = new Uri(apiUrl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                // One response feeds all four lookup lists below. If the call fails, those lists
                // are whatever a new ClientDTO holds by default.
                HttpResponseMessage response = await client.GetAsync("svc/Clients/Properties/0");
                if (response.IsSuccessStatusCode)
                {
                    string jResult = response.Content.ReadAsStringAsync().Result;
                    objResponse = JsonConvert.DeserializeObject<ClientDTO>(jResult);
                }
            }

            ViewBag.Clients = clients;
            ViewBag.BranchList = objResponse.branch_list;
            ViewBag.ClientTypeList = objResponse.client_type_list;
            ViewBag.GroupClientList = objResponse.group_client_list;
            ViewBag.ClientModeList = objResponse.client_mode_list;

            // Uses the same values as Create (0 inactive, 1 active), though the labels here differ
            // from the ones in Create.
            List<SelectItem> ListStatus = new();

            ListStatus.Add(new SelectItem
            {
                value = 0,
                text = "Inactive"
            });

            ListStatus.Add(new SelectItem
            {
                value = 1,
                text = "Active"
            });

            ViewBag.Status = ListStatus;

            return View(datamodel);
        }

        /// <summary>
        /// Sends the edited branch to the same endpoint as Create. Success redirects to Edit (GET)
        /// with the route id, so the page reloads with fresh data from the backend.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Edit(int id, BRANCH collection)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var apiUrl = _options.ApiUrl;
            var contextUserId = HttpContext.Session.GetString("user_id");
            var accessToken = HttpContext.Session.GetString("token");
            BRANCH objResponse = new BRANCH();
            try
            {
                // Whatever created_by the form posted is replaced with the current session user
                // before serializing. The route id is not copied into the body, so the body keeps
                // the form's id.
                collection.created_by = contextUserId;
                string jsonData = JsonConvert.SerializeObject(collection);

                var clientHandler = new HttpClientHandler();

                using (var client = new HttpClient(clientHandler))
                {
                    client.BaseAddress = new Uri(apiUrl);

                    HttpContent content = new StringContent(jsonData);
                    client.DefaultRequestHeaders.Clear();
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    HttpResponseMessage response = await client.PostAsync("svc/Branches", content);

                    if (response.IsSuccessStatusCode)
                    {
                        string jResult = response.Content.ReadAsStringAsync().Result;

                        objResponse = JsonConvert.DeserializeObject<BRANCH>(jResult);

                        return RedirectToAction("Edit", "Branches", new { id = id });
                    }

                    // A non-success status renders the view without a model or error, the same as
                    // in Create (POST).
                    return View();
                }
            }
            catch (Exception ex)
            {
                ModelState.AddModelError(string.Empty, "Error: " + ex.Message);
                return View(collection);
            }
        }

        /// <summary>
        /// Adds a client under the branch named by the route id. The success, non-success and
        /// exception outcomes each redirect to that branch's edit page, and only an exception
        /// leaves a message.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> CreateClient([FromRoute] int id, CLIENT collection)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var apiUrl = _options.ApiUrl;
            var contextUserId = HttpContext.Session.GetString("user_id");
            var accessToken = HttpContext.Session.GetString("token");
            // The route id is the branch page to return to; the redirects use this value, not the
            // new client's id.
            var branchId = id;
            try
            {
                collection.id = 0; //create
                collection.created_by = contextUserId;
                // The client is always sent as active, whatever status the form posted.
                collection.status = 1;
                string jsonData = JsonConvert.SerializeObject(collection);

                var clientHandler = new HttpClientHandler();

                using (var client = new HttpClient(clientHandler))
                {
                    client.BaseAddress = new Uri(apiUrl);

                    HttpContent content = new StringContent(jsonData);
                    client.DefaultRequestHeaders.Clear();
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    // The posted body carries id 0, which was set above, and it is the only thing
                    // naming a new record here.
                    HttpResponseMessage response = await client.PostAsync("svc/Clients/", content);
                    if (response.IsSuccessStatusCode)
                    {
                        string jResult = response.Content.ReadAsStringAsync().Result;

                        return RedirectToAction("Edit", "Branches", new { id = branchId });
                    }

                    // A failed status gives the same redirect as success, with no TempData
                    // message, so the edit page cannot tell the two apart.
                    return RedirectToAction("Edit", "Branches", new { id = branchId });
                }
            }
            catch (Exception ex)
            {
                // TempData keeps the message across the redirect so the edit page can read it
                // once.
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction("Edit", "Branches", new { id = branchId });
            }
        }

        /// <summary>
        /// Updates an existing client and returns to the branch's edit page. As in CreateClient,
        /// only an exception leaves a TempData message.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> EditClient([FromRoute] int id, CLIENT collection)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var apiUrl = _options.ApiUrl;
            var contextUserId = HttpContext.Session.GetString("user_id");
            var accessToken = HttpContext.Session.GetString("token");
            // As in CreateClient, the route id names the branch edit page to redirect to; the
            // posted id is the client's, the record the backend edits.
            var branchId = id;
            try
            {
                // On an edit, created_by is also overwritten with the current session user, and
                // status is reset to 1. A client saved here is therefore sent as active, whatever
                // status the form held.
                collection.created_by = contextUserId;
                collection.status = 1;
                string jsonData = JsonConvert.SerializeObject(collection);

                var clientHandler = new HttpClientHandler();

                using (var client = new HttpClient(clientHandler))
                {
                    client.BaseAddress = new Uri(apiUrl);

                    HttpContent content = new StringContent(jsonData);
                    client.DefaultRequestHeaders.Clear();
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    // The target comes from the body's client id, not the route. For example, a
                    // posted id of 42 gives "svc/Clients/Edit/42", even while the route id is the
                    // branch.
                    HttpResponseMessage response = await client.PostAsync("svc/Clients/Edit/" + collection.id, content);
                    if (response.IsSuccessStatusCode)
                    {
                        string jResult = response.Content.ReadAsStringAsync().Result;

                        return RedirectToAction("Edit", "Branches", new { id = branchId });
                    }

                    // A non-success status falls through to the same redirect as success, with no
                    // error recorded.
                    return RedirectToAction("Edit", "Branches", new { id = branchId });
                }
            }
            catch (Exception ex)
            {
                // The exception text reaches the user only through TempData on the redirected edit
                // page.
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction("Edit", "Branches", new { id = branchId });
            }
        }
    }
}
