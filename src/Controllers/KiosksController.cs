/*
 * Serves the kiosk admin pages by passing each request on to a backend HTTP API and turning its
 * JSON replies into views, grid data or redirects. Each action except Index first checks the
 * session for user_id and sends the browser to Auth/Logout if it is missing. It then reads the
 * bearer token from the session and builds its own HttpClient, based on AppSettings.ApiUrl, to
 * call an svc/Kiosks or svc/Branches route. The GET actions fill ViewBag with branch and status
 * choices for dropdowns, while GetDataPaging hands paging parameters to the backend and passes
 * back a four-field JSON reply. The POST actions stamp created_by from the session, often reset id
 * or status, post the model as JSON and then redirect to Index or to Details keyed by kd_kiosk.
 */
using Newtonsoft.Json;
using SignalAdmin.ViewModels;
using System.Net.Http.Headers;
using SignalAdmin.Models;
using Microsoft.AspNetCore.Mvc.RazorPages;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using System.Net.Http;
using System.Net;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using System.Text.Json;

namespace SignalAdmin.Controllers
{
    /// <summary>
    /// Keeps no per-user state in fields; the signed-in user and backend token live only in the
    /// session under user_id and token, which these actions read but never write.
    /// </summary>
    public class KiosksController : Controller
    {
        private readonly ILogger<KiosksController> _logger;
        /// <summary>
        /// Settings snapshot: ApiUrl is the base address for every backend call made here, and
        /// WebUrl is handed to the Index view.
        /// </summary>
        private readonly AppSettings _options;

        public KiosksController(ILogger<KiosksController> logger, IOptions<AppSettings> options)
        {
            _logger = logger;
            // IOptions.Value is read once at construction, so each action in this controller
            // instance uses the same settings object.
            _options = options.Value;
        }
        IConfiguration? _config;
        // GET: KiosksController
        public async Task<ActionResult> Index()
        {
            ViewBag.ApiUrl = $"{Request.Scheme}://{Request.Host}{Request.PathBase}";
            // The page receives both addresses, this site's own and the configured WebUrl, so its
            // scripts can build links to either.
            ViewBag.WebUrl = _options.WebUrl;
            return View();
        }


        /// <summary>
        /// Serves a paged grid: the grid's query string binds to DataTablePagingVM, goes on to the
        /// backend paging route, and the reply is reshaped into the draw, recordsTotal,
        /// recordsFiltered and data fields the grid reads.
        /// </summary>
        public async Task<IActionResult> GetDataPaging([FromQuery] DataTablePagingVM param)
        {
            // With no user_id in session this JSON endpoint returns a redirect to Auth/Logout
            // instead of data, so the calling script gets the redirect response rather than a grid
            // page.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }
            var userid = HttpContext.Session.GetString("user_id");
            // The token may be null; string concatenation below then sends the header value
            // "Bearer " with nothing after it.
            var accessToken = HttpContext.Session.GetString("token");

            string apiUrl = _options.ApiUrl;

            // A new handler and client are built per request; the using block disposes the client,
            // and with it the handler, when the method returns or throws.
            var handler = new HttpClientHandler();
            using (HttpClient client = new HttpClient(handler))
            {

                client.BaseAddress = new Uri(apiUrl);
                // Headers are set on the client, so they go with every request it sends; Clear
                // first means the Accept and Authorization values below are the only defaults.
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The backend authorizes each call with the token the login flow stored in
                // session, not with this site's own cookie.
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                // Numbers go through ToString; getAllData is mapped so false becomes lowercase
                // "false", true becomes "True" through bool.ToString, and null stays null.
                var queryParams = new Dictionary<string, string>
                {
                    { "draw", param.draw.ToString() },
                    { "start", param.start.ToString() },
                    { "length", param.length.ToString() },
                    { "searchValue", param.searchValue },
                    { "sortColumn", param.sortColumn},
                    { "sortDirection", param.sortDirection },
                    { "getAllData",param.getAllData == false ? "false" : param.getAllData?.ToString() },
                };
                // Construct the URL with query parameters
                var url = QueryHelpers.AddQueryString("svc/Kiosks/GetDataPaging", queryParams);
                // Only one request is made; there is no retry, so a transient backend failure
                // surfaces at once through the status code branch below.
                HttpResponseMessage response = await client.GetAsync(url);

                if (response.IsSuccessStatusCode)
                {
                    string apiResponse = response.Content.ReadAsStringAsync().Result;
                    // The backend reply is expected in ResponseDataPaging<KIOSK> form, with draw,
                    // recordsTotal, recordsFiltered and data members.
                    ResponseDataPaging<KIOSK> dataTable = JsonConvert.DeserializeObject<ResponseDataPaging<KIOSK>>(apiResponse);

                    // Only these four fields are passed on; draw is echoed back unchanged so the
                    // grid can match this reply to the request that caused it.
                    return Json(new
                    {
                        draw = dataTable.draw,
                        recordsTotal = dataTable.recordsTotal,
                        recordsFiltered = dataTable.recordsFiltered,
                        data = dataTable.data
                    });
                }
                else
                {
                    // The backend's status code is passed through as is, so a backend 401 reaches
                    // the browser as 401 with this small error object as the body.
                    return StatusCode((int)response.StatusCode, new { error = "Failed to retrieve data" });
                }
            }
        }

        // GET: KiosksController/Edit/5
        public async Task<ActionResult> Edit(int id)
        {
            // Loads the edit form with two backend calls in sequence, first the kiosk by id and
            // then all branches, and each call gets its own client disposed in a finally block.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }
            // The token is read once and reused for both backend calls below.
            var accessToken = HttpContext.Session.GetString("token");

            // This empty KIOSK is what the view gets whenever the kiosk call returns a non-success
            // status, so the form then renders blank rather than failing.
            KIOSK returnData = new KIOSK();


            string apiUrl = _options.ApiUrl;

            var handler = new HttpClientHandler();
            // Without a using block, the finally below does the disposal, so the client is
            // released even when GetAsync throws; the exception still leaves the method.
            HttpClient client = new HttpClient(handler);
            try
            {
                // The same Uri rules as in GetDataPaging apply: a trailing slash on ApiUrl decides
                // whether svc/Kiosks/5 is added under its last segment or replaces it.
                client.BaseAddress = new Uri(apiUrl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                //Add API Url
                HttpResponseMessage Res = await client.GetAsync("svc/Kiosks/" + id.ToString());

                //Check API Response
                if (Res.IsSuccessStatusCode)
                {
                    //Store Response value
                    var dataApi = Res.Content.ReadAsStringAsync().Result;

                    // Replaces the blank default only on a success status; the id from the route
                    // is what picks the record, e.g. id 5 requests svc/Kiosks/5.
                    returnData = JsonConvert.DeserializeObject<KIOSK>(dataApi);
                }
            }
            finally
            {
                client?.Dispose();
            }

            // Starts empty so a failed branch call leaves the dropdown with no choices instead of
            // stopping the page.
            List<BRANCH> branches = new List<BRANCH>();
            handler = new HttpClientHandler();
            // The first client was disposed in its finally, so a fresh handler and client are
            // assigned to the same variables for the second call.
            client = new HttpClient(handler);
            try
            {
                client.BaseAddress = new Uri(apiUrl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);
                //Add API Url
                HttpResponseMessage Res = await client.GetAsync("svc/Branches");

                //Check API Response
                if (Res.IsSuccessStatusCode)
                {
                    //Store Response value
                    var dataApi = Res.Content.ReadAsStringAsync().Result;

                    // On success the whole branch list replaces the empty default; nothing here
                    // filters or sorts it.
                    branches = JsonConvert.DeserializeObject<List<BRANCH>>(dataApi);
                }
            }
            finally
            {
                client?.Dispose();
            }

            // Each branch becomes a value/text pair for a dropdown: branch_id as the submitted
            // value and branch_name as the label shown.
            List<BranchItem> listBranches = new List<BranchItem>();
            foreach (var branch in branches)
            {
                listBranches.Add(new BranchItem { value = branch.branch_id, text = branch.branch_name });
            }

            // POST Edit also relies on this ViewBag entry: it calls this method on a failed save
            // so the form can be shown again with the list filled.
            ViewBag.Branch = listBranches;

            // The two choices map status 0 and 1 to labels; the view binds the kiosk's status to
            // one of these values.
            List<SelectItem> status = new List<SelectItem>();
            status.Add(new SelectItem { value = 0, text = "Inactive" });
            status.Add(new SelectItem { value = 1, text = "Active" });

            ViewBag.Status = status;

            // The view receives the fetched kiosk, or the blank one if that call failed, with
            // ViewBag.Branch and ViewBag.Status already set.
            return View(returnData);

        }

        public async Task<ActionResult> Details(string id)
        {
            // Details takes a string id, unlike Edit's int; the sub-record POST actions below
            // redirect here with a kiosk's kd_kiosk value as that id.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }
            var accessToken = HttpContext.Session.GetString("token");


            // The blank view model stays in place when the backend call fails, so the page still
            // renders with empty sections.
            DetailsKioskViewModel dkvm = new DetailsKioskViewModel();
            


            string apiUrl = _options.ApiUrl;

            var handler = new HttpClientHandler();
            // This call runs in a using block, unlike GET Edit's try/finally; either way the
            // client is disposed after the one request.
            using (HttpClient client = new HttpClient(handler))
            {

                // Same base-address rules as the other actions; the id is appended unencoded, so a
                // null id asks for svc/Kiosks/GetDetailsKiosks/ with nothing after the slash.
                client.BaseAddress = new Uri(apiUrl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                //Add API Url
                HttpResponseMessage Res = await client.GetAsync("svc/Kiosks/GetDetailsKiosks/" + id);

                //Check API Response
                if (Res.IsSuccessStatusCode)
                {
                    //Store Response value
                    var dataApi = Res.Content.ReadAsStringAsync().Result;

                    // One backend call fills the whole details view model, so the page needs no
                    // further requests here.
                    dkvm = JsonConvert.DeserializeObject<DetailsKioskViewModel>(dataApi);
                }
            }
            
            // Status choices are offered again here, with the same 0 Inactive and 1 Active pairs
            // that GET Edit uses.
            List<SelectItem> status = new List<SelectItem>();
            status.Add(new SelectItem { value = 0, text = "Inactive" });
            status.Add(new SelectItem { value = 1, text = "Active" });
            ViewBag.Status = status;

            // The view gets the fetched details, or the blank model if the call failed, together
            // with ViewBag.Status.
            return View(dkvm);
        }
        
        // GET: KiosksController/Create
        public async Task<ActionResult> Create()
        {
            // Prepares an empty create form; only the branch list needs a backend call, since
            // there is no kiosk to load yet.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var accessToken = HttpContext.Session.GetString("token");

            // A new KIOSK gives the form empty fields for the user to fill.
            KIOSK returnData = new KIOSK();


            string apiUrl = _options.ApiUrl;

            // Empty by default, so a failed branch call yields a form whose branch dropdown has no
            // choices.
            List<BRANCH> branches = new List<BRANCH>();
            var handler = new HttpClientHandler();
            using (HttpClient client = new HttpClient(handler))
            {

                client.BaseAddress = new Uri(apiUrl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                //Add API Url
                HttpResponseMessage Res = await client.GetAsync("svc/Branches");

                //Check API Response
                if (Res.IsSuccessStatusCode)
                {
                    //Store Response value
                    var dataApi = Res.Content.ReadAsStringAsync().Result;

                    // On success the backend list replaces the empty default; the mapping below is
                    // the same as in GET Edit.
                    branches = JsonConvert.DeserializeObject<List<BRANCH>>(dataApi);
                }
            }

            // Branch records are reduced to value/text pairs, branch_id and branch_name, for the
            // dropdown.
            List<BranchItem> listBranches = new List<BranchItem>();
            foreach (var branch in branches)
            {
                listBranches.Add(new BranchItem { value = branch.branch_id, text = branch.branch_name });
            }

            ViewBag.Branch = listBranches;

            // The create form offers the same two status values, 0 and 1, as the other forms,
            // under its own labels; POST Create then forces status to 1 whatever is picked.
            List<SelectItem> status = new List<SelectItem>();
            status.Add(new SelectItem { value = 0, text = "Tidak Aktif" });
            status.Add(new SelectItem { value = 1, text = "Aktif" });

            ViewBag.Status = status;

            // An id of 0 marks the form as a new record; POST Create also sets id to 0 before
            // posting.
            returnData.id = 0;

            return View(returnData);
        }

        // POST: KiosksController/Edit/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Edit(int id, KIOSK collection)
        {
            // Saves edits: the form model is posted as JSON to the backend edit route with the
            // route id, then the browser goes to the list or sees the form again.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            // ApiUrl and the token are read before the try, so a missing session token does not
            // throw; it only gives an empty bearer value.
            string apiUrl = _options.ApiUrl;
            var accessToken = HttpContext.Session.GetString("token");

            KIOSK returnData = new KIOSK();

            try
            {

                // The bound model is serialized as submitted; the kiosk to change is picked by the
                // route id in the URL, not by any id field in the body.
                string serializedModel = JsonConvert.SerializeObject(collection);
                var handler = new HttpClientHandler();
                using (HttpClient client = new HttpClient(handler))
                {

                    client.BaseAddress = new Uri(apiUrl);
                    // StringContent defaults to a text/plain media type, which is why the content
                    // type is replaced with application/json just below.
                    HttpContent content = new StringContent(serializedModel);
                    client.DefaultRequestHeaders.Clear();
                    //Setting Content-Type
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // The Authorization header is set on the client; the Content-Type is set on
                    // the content, since HttpClient keeps those two kinds of header in separate
                    // collections.
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    //Add API Url
                    HttpResponseMessage Res = await client.PostAsync("svc/Kiosks/Edit/" + id.ToString(), content);

                    //Check API Response
                    if (Res.IsSuccessStatusCode)
                    {
                        //Store Response value
                        var dataApi = Res.Content.ReadAsStringAsync().Result;

                        returnData = JsonConvert.DeserializeObject<KIOSK>(dataApi);
                        // The deserialized response is not used; a successful save always returns
                        // to the list. A failed save shows the form again with what was typed and
                        // the branch and status lists that GET Edit puts in ViewBag.
                        return RedirectToAction("Index", "Kiosks");
                    }
                    else
                    {
                        // Running GET Edit refills ViewBag.Branch and ViewBag.Status at the cost
                        // of two more backend calls; its own view result is discarded.
                        // View(collection) then renders the Edit view, named from the current
                        // action, with the user's posted values.
                        await Edit(id);
                        return View(collection);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a bad ApiUrl, shows the edit form again with the error.
                ModelState.AddModelError(string.Empty, "Error: " + ex.Message);
                return View(collection);
            }
        }
     

        // POST: KiosksController/Create
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(KIOSK collection)
        {
            // Creates a kiosk: fields the server owns are overwritten on the bound model, it is
            // posted to svc/Kiosks/, and the browser is redirected based on the reply.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string apiUrl = _options.ApiUrl;

            // The session's user_id becomes created_by, so whatever the form sent for that field
            // is replaced.
            var userid = HttpContext.Session.GetString("user_id");
            var accessToken = HttpContext.Session.GetString("token");

            var id = collection.id;
            try
            {
                // These three assignments happen inside the try, before serializing: id 0 marks a
                // new record, created_by comes from the session and status 1 makes each new kiosk
                // active whatever the form selected.
                collection.id = 0;
                collection.created_by = userid;
                collection.status = 1;

                // Serializing after the overwrites means the JSON body carries id 0, the session
                // user and status 1.
                string serializedModel = JsonConvert.SerializeObject(collection);
                var handler = new HttpClientHandler();
                using (HttpClient client = new HttpClient(handler))
                {

                    client.BaseAddress = new Uri(apiUrl);
                    HttpContent content = new StringContent(serializedModel);
                    client.DefaultRequestHeaders.Clear();
                    //Setting Content-Type
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    //Add API Url
                    HttpResponseMessage Res = await client.PostAsync("svc/Kiosks/", content);

                    //Check API Response
                    if (Res.IsSuccessStatusCode)
                    {
                        //Store Response value
                        var dataApi = Res.Content.ReadAsStringAsync().Result;

                        // On success the new kiosk's data in the reply is read but not shown; the
                        // browser returns to the list.
                        return RedirectToAction("Index", "Kiosks");
                    }
                    else
                    {
                        // A rejected create sends the browser to a fresh GET Create, so the values
                        // the user typed are not carried over and no error text is added.
                        return RedirectToAction("Create", "Kiosks");
                    }
                }
            }
            catch (Exception ex)
            {
                // Only exceptions such as an invalid ApiUrl or a failed connection reach here; the
                // Create view is shown again with the posted values and the message in ModelState.
                ModelState.AddModelError(string.Empty, "Error: " + ex.Message);
                return View(collection);
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Printer(PRINTER collection)
        {
            // Adds printer data for a kiosk from the Details page and always returns to that
            // kiosk's Details, keyed by kd_kiosk.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string apiUrl = _options.ApiUrl;

            var userid = HttpContext.Session.GetString("user_id");
            var accessToken = HttpContext.Session.GetString("token");

            var id = collection.id;
            try
            {
                // Only created_by is overwritten here; unlike Cpu, Utilization and Webcam, the
                // posted id is kept as bound.
                collection.created_by = userid;

                // The body is the bound PRINTER model with created_by stamped; nothing else is
                // changed before posting.
                string serializedModel = JsonConvert.SerializeObject(collection);
                var handler = new HttpClientHandler();
                using (HttpClient client = new HttpClient(handler))
                {

                    client.BaseAddress = new Uri(apiUrl);
                    HttpContent content = new StringContent(serializedModel);
                    client.DefaultRequestHeaders.Clear();
                    //Setting Content-Type
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    //Add API Url
                    HttpResponseMessage Res = await client.PostAsync("svc/Kiosks/Printer/", content);

                    //Check API Response
                    if (Res.IsSuccessStatusCode)
                    {
                        //Store Response value
                        var dataApi = Res.Content.ReadAsStringAsync().Result;

                        // kd_kiosk becomes the string id of GET Details, so the user lands back on
                        // the page the form was posted from.
                        return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
                    }
                    else
                    {
                        return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
                    }
                }
            }
            catch (Exception ex)
            {
                // TempData keeps the message across the redirect below, so the next request can
                // read it; backend error statuses never set it.
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Cpu(CPU collection)
        {
            // Posts a CPU record for a kiosk and returns to that kiosk's Details page whatever the
            // outcome.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string apiUrl = _options.ApiUrl;

            var userid = HttpContext.Session.GetString("user_id");
            var accessToken = HttpContext.Session.GetString("token");

            var id = collection.id;
            try
            {
                
                // Id 0 and the session user are set before serializing, so each CPU post is sent
                // as a new record whatever id the form carried.
                collection.id = 0;
                collection.created_by = userid;

                string serializedModel = JsonConvert.SerializeObject(collection);
                var handler = new HttpClientHandler();
                using (HttpClient client = new HttpClient(handler))
                {

                    client.BaseAddress = new Uri(apiUrl);
                    HttpContent content = new StringContent(serializedModel);
                    client.DefaultRequestHeaders.Clear();
                    //Setting Content-Type
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    //Add API Url
                    HttpResponseMessage Res = await client.PostAsync("svc/Kiosks/Cpu/", content);

                    //Check API Response
                    if (Res.IsSuccessStatusCode)
                    {
                        //Store Response value
                        var dataApi = Res.Content.ReadAsStringAsync().Result;

                        // The kiosk code from the posted model picks which Details page to return
                        // to.
                        return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
                    }
                    else
                    {
                        // A failed CPU post goes back to the Details page too; Utilization and
                        // Webcam follow the same pattern.
                        return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
                    }
                }
            }
            catch (Exception ex)
            {
                // Only exceptions leave a message; a backend error status takes the silent
                // redirect in the else branch above.
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Utilization(UTILIZATION collection)
        {
            // Posts a utilization record for a kiosk; it follows the Cpu flow, with its own
            // backend route.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string apiUrl = _options.ApiUrl;

            var userid = HttpContext.Session.GetString("user_id");
            var accessToken = HttpContext.Session.GetString("token");

            var id = collection.id;
            try
            {

                // As in Cpu, id 0 and the session user are written before serializing, so the body
                // always describes a new record.
                collection.id = 0;
                collection.created_by = userid;

                string serializedModel = JsonConvert.SerializeObject(collection);
                var handler = new HttpClientHandler();
                using (HttpClient client = new HttpClient(handler))
                {

                    client.BaseAddress = new Uri(apiUrl);
                    HttpContent content = new StringContent(serializedModel);
                    client.DefaultRequestHeaders.Clear();
                    //Setting Content-Type
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    //Add API Url
                    HttpResponseMessage Res = await client.PostAsync("svc/Kiosks/Utilization/", content);

                    //Check API Response
                    if (Res.IsSuccessStatusCode)
                    {
                        //Store Response value
                        var dataApi = Res.Content.ReadAsStringAsync().Result;

                        // Success and failure both return to the Details page for the posted
                        // kd_kiosk.
                        return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
                    }
                    else
                    {
                        return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text is kept in TempData for the Details request that follows this
                // redirect.
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Webcam(WEBCAM collection)
        {
            // Posts a webcam record for a kiosk and returns to its Details page.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string apiUrl = _options.ApiUrl;

            var userid = HttpContext.Session.GetString("user_id");
            var accessToken = HttpContext.Session.GetString("token");

            var id = collection.id;
            try
            {

                // Id 0, the session user and status 1 are forced before serializing, so every
                // webcam record sent from here is new and active.
                collection.id = 0;
                collection.created_by = userid;
                collection.status = 1;

                string serializedModel = JsonConvert.SerializeObject(collection);
                var handler = new HttpClientHandler();
                using (HttpClient client = new HttpClient(handler))
                {

                    client.BaseAddress = new Uri(apiUrl);
                    HttpContent content = new StringContent(serializedModel);
                    client.DefaultRequestHeaders.Clear();
                    //Setting Content-Type
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    //Add API Url
                    HttpResponseMessage Res = await client.PostAsync("svc/Kiosks/Webcam/", content);

                    //Check API Response
                    if (Res.IsSuccessStatusCode)
                    {
                        //Store Response value
                        var dataApi = Res.Content.ReadAsStringAsync().Result;

                        // The browser is sent back to the Details page named by the posted
                        // kd_kiosk.
                        return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
                    }
                    else
                    {
                        return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
                    }
                }
            }
            catch (Exception ex)
            {
                // Exception text goes to TempData for the next request, the Details page this
                // redirect leads to.
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> ActiveAll(ActiveInactiveVMcs collection)
        {
            // Activates kiosks in bulk: the bound ActiveInactiveVMcs is posted to the shared
            // ActiveInactive route with status 1, then the browser returns to the list.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string apiUrl = _options.ApiUrl;

            var userid = HttpContext.Session.GetString("user_id");
            var accessToken = HttpContext.Session.GetString("token");

            try
            {
                // ActiveAll and InactiveAll post to the same backend route; the status set here, 1
                // for active, is what tells the two requests apart.
                collection.created_by = userid;
                collection.status = 1;

                string serializedModel = JsonConvert.SerializeObject(collection);
                var handler = new HttpClientHandler();
                using (HttpClient client = new HttpClient(handler))
                {

                    client.BaseAddress = new Uri(apiUrl);
                    HttpContent content = new StringContent(serializedModel);
                    client.DefaultRequestHeaders.Clear();
                    //Setting Content-Type
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    //Add API Url
                    HttpResponseMessage Res = await client.PostAsync("svc/Kiosks/ActiveInactive/", content);

                    //Check API Response
                    if (Res.IsSuccessStatusCode)
                    {
                        //Store Response value
                        var dataApi = Res.Content.ReadAsStringAsync().Result;

                        // Both outcomes return to the list, so the grid reloads and shows any new
                        // statuses.
                        return RedirectToAction("Index", "Kiosks");
                    }
                    else
                    {
                        return RedirectToAction("Index", "Kiosks");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exception text is kept in TempData for the list page that follows.
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction("Index", "Kiosks");
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> InactiveAll(ActiveInactiveVMcs collection)
        {
            // Deactivates kiosks in bulk, the mirror of ActiveAll, with status 0 sent to the same
            // ActiveInactive route.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string apiUrl = _options.ApiUrl;

            var userid = HttpContext.Session.GetString("user_id");
            var accessToken = HttpContext.Session.GetString("token");

            try
            {
                collection.created_by = userid;
                // Status 0 is what makes this a deactivation; everything else in the request
                // matches ActiveAll.
                collection.status = 0;

                string serializedModel = JsonConvert.SerializeObject(collection);
                var handler = new HttpClientHandler();
                using (HttpClient client = new HttpClient(handler))
                {

                    client.BaseAddress = new Uri(apiUrl);
                    HttpContent content = new StringContent(serializedModel);
                    client.DefaultRequestHeaders.Clear();
                    //Setting Content-Type
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    //Add API Url
                    HttpResponseMessage Res = await client.PostAsync("svc/Kiosks/ActiveInactive/", content);

                    //Check API Response
                    if (Res.IsSuccessStatusCode)
                    {
                        //Store Response value
                        var dataApi = Res.Content.ReadAsStringAsync().Result;

                        // As with ActiveAll, the list page is the destination whether or not the
                        // backend accepted the change.
                        return RedirectToAction("Index", "Kiosks");
                    }
                    else
                    {
                        return RedirectToAction("Index", "Kiosks");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exception text is kept in TempData for the list page that follows.
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction("Index", "Kiosks");
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> RefillToner(TONER collection)
        {
            // Records a toner refill for a kiosk; only created_by is stamped before posting, then
            // the browser returns to that kiosk's Details.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string apiUrl = _options.ApiUrl;
                      

            var userid = HttpContext.Session.GetString("user_id");
            var accessToken = HttpContext.Session.GetString("token");

            try
            {
                
                // The session user overwrites created_by; id and every other toner field are sent
                // as bound.
                collection.created_by = userid;
                
                string serializedModel = JsonConvert.SerializeObject(collection);
                var handler = new HttpClientHandler();
                using (HttpClient client = new HttpClient(handler))
                {

                    client.BaseAddress = new Uri(apiUrl);
                    HttpContent content = new StringContent(serializedModel);
                    client.DefaultRequestHeaders.Clear();
                    //Setting Content-Type
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    //Add API Url
                    HttpResponseMessage Res = await client.PostAsync("svc/Kiosks/RefillToner/", content);

                    //Check API Response
                    if (Res.IsSuccessStatusCode)
                    {
                        //Store Response value
                        var dataApi = Res.Content.ReadAsStringAsync().Result;

                        // kd_kiosk on the posted model picks the Details page to return to.
                        return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
                    }
                    else
                    {
                        return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions leave their message in TempData for the Details request after this
                // redirect.
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> RefillPaper(RefillPaperVM collection)
        {
            // Records a paper refill range for a kiosk; the start and end codes are each built
            // from two form fields before the model is posted.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string apiUrl = _options.ApiUrl;

            var userid = HttpContext.Session.GetString("user_id");
            var accessToken = HttpContext.Session.GetString("token");

            try
            {
                // The form sends a refill range as separate prefix and number fields; each pair is
                // trimmed and joined into one code, so " AB" and "001 " become "AB001". Trim
                // throws if any of the four fields is null, and the catch below then goes back to
                // the Details page with the error instead of posting.
                var startKdBlangko = $"{collection.start_char.Trim()}{collection.start_number.Trim()}";
                // Built the same way as the start code: end_char " X" and end_number "099" give
                // "X099".
                var endKdBlangko = $"{collection.end_char.Trim()}{collection.end_number.Trim()}";
                collection.start_kd_blangko = startKdBlangko;
                collection.end_kd_blangko = endKdBlangko;
                // created_by is set after the codes are joined; all three values are on the model
                // before it is serialized.
                collection.created_by = userid;

                string serializedModel = JsonConvert.SerializeObject(collection);
                var handler = new HttpClientHandler();
                using (HttpClient client = new HttpClient(handler))
                {

                    client.BaseAddress = new Uri(apiUrl);
                    HttpContent content = new StringContent(serializedModel);
                    client.DefaultRequestHeaders.Clear();
                    //Setting Content-Type
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    //Add API Url
                    HttpResponseMessage Res = await client.PostAsync("svc/Kiosks/RefillPaper/", content);

                    //Check API Response
                    if (Res.IsSuccessStatusCode)
                    {
                        //Store Response value
                        var dataApi = Res.Content.ReadAsStringAsync().Result;

                        // The kiosk's Details page is the destination whether or not the backend
                        // accepted the range.
                        return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
                    }
                    else
                    {
                        return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
                    }
                }
            }
            catch (Exception ex)
            {
                // A null prefix or number field makes Trim throw and lands here, so the message in
                // TempData is the exception's text.
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> RefillPaper2(RefillPaperVM collection)
        {
            // A single-code refill: only the start prefix and number are joined, and the result
            // goes to the RefillPaper2 route.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string apiUrl = _options.ApiUrl;

            var userid = HttpContext.Session.GetString("user_id");
            var accessToken = HttpContext.Session.GetString("token");

            try
            {
                // Only start_char and start_number are trimmed and joined, e.g. "AB " and " 12"
                // give "AB12"; a null in either throws into the catch below.
                var startKdBlangko = $"{collection.start_char.Trim()}{collection.start_number.Trim()}";
           
                // end_kd_blangko is not set here, so it is sent with whatever value the form bound
                // to it.
                collection.start_kd_blangko = startKdBlangko;
                
                collection.created_by = userid;

                string serializedModel = JsonConvert.SerializeObject(collection);
                var handler = new HttpClientHandler();
                using (HttpClient client = new HttpClient(handler))
                {

                    client.BaseAddress = new Uri(apiUrl);
                    HttpContent content = new StringContent(serializedModel);
                    client.DefaultRequestHeaders.Clear();
                    //Setting Content-Type
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    //Add API Url
                    HttpResponseMessage Res = await client.PostAsync("svc/Kiosks/RefillPaper2/", content);

                    //Check API Response
                    if (Res.IsSuccessStatusCode)
                    {
                        //Store Response value
                        var dataApi = Res.Content.ReadAsStringAsync().Result;

                        // Both outcomes go back to the Details page for the posted kd_kiosk.
                        return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
                    }
                    else
                    {
                        return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
                    }
                }
            }
            catch (Exception ex)
            {
                // Exception text is kept in TempData for the Details page after the redirect.
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> RefillPaper3(RefillPaperVM collection)
        {
            // Builds the same start and end codes as RefillPaper and posts them to the same
            // svc/Kiosks/RefillPaper route.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string apiUrl = _options.ApiUrl;

            var userid = HttpContext.Session.GetString("user_id");
            var accessToken = HttpContext.Session.GetString("token");

            try
            {
                // Start and end codes are trimmed and joined exactly as in RefillPaper; a null
                // field throws into the catch below.
                var startKdBlangko = $"{collection.start_char.Trim()}{collection.start_number.Trim()}";
                var endKdBlangko = $"{collection.end_char.Trim()}{collection.end_number.Trim()}";
                
                collection.start_kd_blangko = startKdBlangko;
                collection.end_kd_blangko = endKdBlangko;
                collection.created_by = userid;

                string serializedModel = JsonConvert.SerializeObject(collection);
                var handler = new HttpClientHandler();
                using (HttpClient client = new HttpClient(handler))
                {

                    client.BaseAddress = new Uri(apiUrl);
                    HttpContent content = new StringContent(serializedModel);
                    client.DefaultRequestHeaders.Clear();
                    //Setting Content-Type
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    //Add API Url
                    HttpResponseMessage Res = await client.PostAsync("svc/Kiosks/RefillPaper/", content);

                    //Check API Response
                    if (Res.IsSuccessStatusCode)
                    {
                        //Store Response value
                        var dataApi = Res.Content.ReadAsStringAsync().Result;

                        // The browser returns to the posted kiosk's Details page.
                        return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
                    }
                    else
                    {
                        return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
                    }
                }
            }
            catch (Exception ex)
            {
                // Exception text is kept in TempData for the Details request after the redirect.
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction("Details", "Kiosks", new { id = collection.kd_kiosk });
            }
        }

       
    }
}
