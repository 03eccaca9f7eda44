/*
 * An MVC controller that lists, shows, creates and edits client records by calling a remote JSON
 * service rather than a local database. Every action first checks the session for "user_id" and
 * sends users without it to Auth/Logout. The session's "token" is sent as a Bearer header, and
 * "kantorid" and "namakantor" pick the rows or fill the forms. GET actions deserialize the
 * service's reply with Newtonsoft.Json and pass it, plus dropdown lists in ViewBag, to the view.
 * POST actions stamp session values onto the posted record, send it as JSON, and redirect to Index
 * on a success status.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SignalAdmin.Models;
using SignalAdmin.ViewModels;
using System.Text;
using System.Net.Http.Headers;
using Microsoft.Extensions.Options;

namespace SignalAdmin.Controllers
{
    public class ClientsController : Controller
    {
        private readonly ILogger<ClientsController> _logger;
        /// <summary>
        /// Holds the bound AppSettings; only its ApiUrl is read, as the base address of every
        /// request in this controller.
        /// </summary>
        private readonly AppSettings _options;

        public ClientsController(ILogger<ClientsController> logger, IOptions<AppSettings> options)
        {
            _logger = logger;
            // options.Value is read once per controller instance. ApiUrl must be an absolute URI,
            // since each action passes it to new Uri(string), which throws on a relative string.
            _options = options.Value;
        }

        // GET: ClientsController
        public async Task<ActionResult> Index()
        {
            // A missing "user_id" is the only login test. Token and office values are not checked
            // separately, so they may still be null after this passes.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var accessToken = HttpContext.Session.GetString("token");
            // If "kantorid" is absent, the path below becomes "svc/Clients/kantorid/" with an
            // empty last segment. A missing token likewise yields the header value "Bearer ".
            var kantorid = HttpContext.Session.GetString("kantorid");

            List<V_CLIENT> objResponse = new List<V_CLIENT>();

            String apiUrl = _options.ApiUrl;
            var httpClientHandler = new HttpClientHandler();
            using (var client = new HttpClient(httpClientHandler))
            {
                client.BaseAddress = new Uri(apiUrl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);
                var response = await client.GetAsync("svc/Clients/kantorid/" + kantorid);
                // On any non-success status the view still renders, with the empty list created
                // above, so a failed call looks like an office with no clients.
                if (response.IsSuccessStatusCode)
                {
                    var resultResponse = response.Content.ReadAsStringAsync().Result;
                    // If the body is the JSON literal null, the deserializer returns null and the
                    // view receives null despite the "!" operator.
                    objResponse = JsonConvert.DeserializeObject<List<V_CLIENT>>(resultResponse)!;
                }
                return View(objResponse);
            }
        }

        // GET: ClientsController/Details/5
        public async Task<IActionResult> Details(int id)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var accessToken = HttpContext.Session.GetString("token");

            // This default CLIENT is what the view shows when the service answers with a
            // non-success status.
            CLIENT objResponse = new CLIENT();

            String apiUrl = _options.ApiUrl;
            var httpClientHandler = new HttpClientHandler();
            using (var client = new HttpClient(httpClientHandler))
            {
                client.BaseAddress = new Uri(apiUrl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);
                var response = await client.GetAsync("svc/Clients/" + id.ToString());
                if (response.IsSuccessStatusCode)
                {
                    var resultResponse = response.Content.ReadAsStringAsync().Result;
                    objResponse = JsonConvert.DeserializeObject<CLIENT>(resultResponse)!;
                }
                return View(objResponse);
            }
        }

        // GET: ClientsController/Create
        public async Task<IActionResult> Create()
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var accessToken = HttpContext.Session.GetString("token");
            var kantorid = HttpContext.Session.GetString("kantorid");
            var namakantor = HttpContext.Session.GetString("namakantor");
            ClientDTO objResponse = new ClientDTO();
            CLIENT clt = new CLIENT();
            String apiUrl = _options.ApiUrl;

            var httpClientHandler = new HttpClientHandler();
            using (var client = new HttpClient(httpClientHandler))
            {
                client.BaseAddress = new Uri(apiUrl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);
                // The properties endpoint is the one Edit calls with a real client id. Id 0 is
                // used here because no client exists yet, and only the lookup lists are needed.
                var response = await client.GetAsync("svc/Clients/Properties/0");
                if (response.IsSuccessStatusCode)
                {
                    var resultResponse = response.Content.ReadAsStringAsync().Result;
                    objResponse = JsonConvert.DeserializeObject<ClientDTO>(resultResponse)!;
                }

                var ListSelectItem = new List<SelectItem>();
                // Status options are 0 for Inactive and 1 for Active. The POST Create sets 1
                // regardless of what the form sends.
                ListSelectItem.Add(new SelectItem { value = 0, text = "Inactive" });
                ListSelectItem.Add(new SelectItem { value = 1, text = "Active" });

                ViewBag.Status = ListSelectItem;

                // If the request failed, objResponse is still a fresh ClientDTO, so these ViewBag
                // entries get its default member values.
                ViewBag.Branch = objResponse.branch;

                ViewBag.KantorId = kantorid;
                ViewBag.NamaKantor = namakantor;

                ViewBag.BranchList = objResponse.branch_list;
                ViewBag.ClientTypeList = objResponse.client_type_list;
                ViewBag.GroupClientList = objResponse.group_client_list;
                ViewBag.ClientModeList = objResponse.client_mode_list;

                //CreateInit
                clt.id = 0;
                // Id 0 marks a record not yet stored. The form posts back to the Create overload
                // below, not to Edit.
                return View(clt);
            }
        }

        // POST: ClientsController/Create
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(CLIENT collection)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string apiUrl = _options.ApiUrl;
            var userid = HttpContext.Session.GetString("user_id");
            var accessToken = HttpContext.Session.GetString("token");
            var kantorid = HttpContext.Session.GetString("kantorid");
            var useridpegawai = HttpContext.Session.GetString("user_id");

            USER objResponse = new USER();

            try
            {
                // Branch and creator come from the session and overwrite whatever the form posted
                // for these fields.
                collection.branch_id = kantorid;
                collection.created_by = useridpegawai;
                // Every new client is created with status 1 (Active), whatever the status dropdown
                // held.
                collection.status = 1;

                // Default serializer settings are used, so JSON property names are the CLIENT
                // property names as declared.
                var serialized = JsonConvert.SerializeObject(collection);

                var httpClientHandler = new HttpClientHandler();
                using (var client = new HttpClient(httpClientHandler))
                {
                    client.BaseAddress = new Uri(apiUrl);
                    // StringContent defaults to a text/plain content type, and the line after the
                    // header clear replaces it with application/json. Both header changes must
                    // stay before PostAsync.
                    HttpContent content = new StringContent(serialized);
                    client.DefaultRequestHeaders.Clear();
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);
                    var response = await client.PostAsync("svc/Clients/", content);
                    if (response.IsSuccessStatusCode)
                    {
                        var resultResponse = response.Content.ReadAsStringAsync().Result;
                        objResponse = JsonConvert.DeserializeObject<USER>(resultResponse)!;
                        // Only a success status reaches the redirect back to the client list.
                        return RedirectToAction("Index", "Clients");
                    }
                    else
                    {
                        // A non-success status renders the view with no model and no ModelState
                        // error, so the form is shown without the posted values. This differs from
                        // the catch branch below.
                        return View();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while serializing or calling the service shows the form again
                // with what was typed and the error.
                ModelState.AddModelError(string.Empty, "Error: " + ex.Message);
                return View(collection);
            }
        }

        // GET: ClientsController/Edit/5
        public async Task<IActionResult> Edit(int id)
        {
            // Edit makes two requests in a row, each with its own HttpClient: the client record,
            // then the lookup lists. A failure in either leaves that object at its default, and
            // the page still renders.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            var accessToken = HttpContext.Session.GetString("token");
            var kantorid = HttpContext.Session.GetString("kantorid");
            var namakantor = HttpContext.Session.GetString("namakantor");
            ClientDTO PropResponse = new ClientDTO();
            CLIENT CltResponse = new CLIENT();
            String apiUrl = _options.ApiUrl;

            var httpClientHandler = new HttpClientHandler();
            using (var client = new HttpClient(httpClientHandler))
            {
                //GetClientInfo
                client.BaseAddress = new Uri(apiUrl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);
                // Same endpoint as Details, so this form opens with the same record Details shows
                // for this id.
                var response = await client.GetAsync("svc/Clients/" + id.ToString());
                if (response.IsSuccessStatusCode)
                {
                    var resultResponse = response.Content.ReadAsStringAsync().Result;
                    CltResponse = JsonConvert.DeserializeObject<CLIENT>(resultResponse)!;
                }
            }

            var httpClientHandler2 = new HttpClientHandler();
            using (var client = new HttpClient(httpClientHandler2))
            {
                //GetClientProperties
                client.BaseAddress = new Uri(apiUrl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);
                // Unlike Create, the real id is sent, so the properties reply is requested for
                // this client.
                var response = await client.GetAsync("svc/Clients/Properties/" + id.ToString());
                if (response.IsSuccessStatusCode)
                {
                    var resultResponse = response.Content.ReadAsStringAsync().Result;
                    PropResponse = JsonConvert.DeserializeObject<ClientDTO>(resultResponse)!;
                }
            }

            var ListSelectItem = new List<SelectItem>();
            ListSelectItem.Add(new SelectItem { value = 0, text = "Inactive" });
            ListSelectItem.Add(new SelectItem { value = 1, text = "Active" });

            ViewBag.Status = ListSelectItem;

            // The ViewBag keys match those set in Create, so both actions can feed the same
            // dropdown markup.
            ViewBag.Branch = PropResponse.branch;
            ViewBag.KantorId = kantorid;
            ViewBag.NamaKantor = namakantor;

            ViewBag.BranchList = PropResponse.branch_list;
            ViewBag.ClientTypeList = PropResponse.client_type_list;
            ViewBag.GroupClientList = PropResponse.group_client_list;
            ViewBag.ClientModeList = PropResponse.client_mode_list;

            // The view is given the client record, not PropResponse; the lookup data reaches it
            // only through ViewBag.
            return View(CltResponse);
        }

        // POST: ClientsController/Edit/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Edit(int id, CLIENT collection)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            string apiUrl = _options.ApiUrl;
            var userid = HttpContext.Session.GetString("user_id");
            var accessToken = HttpContext.Session.GetString("token");
            var kantorid = HttpContext.Session.GetString("kantorid");
            var useridpegawai = HttpContext.Session.GetString("user_id");

            USER objResponse = new USER();

            try
            {
                // As in Create, branch and created_by are taken from the session. On edit this
                // records the current user as created_by. Status is not set here, so the posted
                // value is sent unchanged.
                collection.branch_id = kantorid;
                collection.created_by = useridpegawai;

                var serialized = JsonConvert.SerializeObject(collection);

                var httpClientHandler = new HttpClientHandler();
                using (var client = new HttpClient(httpClientHandler))
                {
                    client.BaseAddress = new Uri(apiUrl);
                    HttpContent content = new StringContent(serialized);
                    client.DefaultRequestHeaders.Clear();
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);
                    // The route id, not collection.id, chooses the record in the path. For
                    // example, a post to Edit/5 calls "svc/Clients/Edit/5" even if the body
                    // carries another id.
                    var response = await client.PostAsync("svc/Clients/Edit/" + id.ToString(), content);
                    if (response.IsSuccessStatusCode)
                    {
                        var resultResponse = response.Content.ReadAsStringAsync().Result;
                        objResponse = JsonConvert.DeserializeObject<USER>(resultResponse)!;
                        return RedirectToAction("Index", "Clients");
                    }
                    else
                    {
                        // A non-success reply rerenders with no model, as in Create.
                        return View();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown on the form above the fields, and the posted record is
                // returned so the user keeps their edits.
                ModelState.AddModelError(string.Empty, "Error: " + ex.Message);
                return View(collection);
            }
        }

    }
}
