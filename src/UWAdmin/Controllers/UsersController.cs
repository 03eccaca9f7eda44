/*
 * Serves the admin pages for user accounts by passing each request on to a remote API at
 * AppSettings.ApiUrl, using the bearer token kept in the session. Every action except Index first
 * checks the session's "user_id" value and sends the browser to the Auth controller when it is
 * missing. Each call opens its own HttpClient, asks for JSON, adds the token and reads the reply
 * with Newtonsoft.Json. The form pages also fetch the role list from svc/RoleUser/GetAllData and
 * add a fixed two-entry status list to ViewBag for their dropdowns. Before serializing the posted
 * model, the POST actions set its created_by to the session user.
 */
using Microsoft.AspNetCore.Mvc;
using SignalAdmin.Models;
using SignalAdmin.ViewModels;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Microsoft.AspNetCore.WebUtilities;
using SignalAdmin;
using Microsoft.Extensions.Options;

namespace UWAdmin.Controllers
{
    public class UsersController : Controller
    {
        /// <summary>
        /// Copied from IOptions once per controller instance. ApiUrl is the base address for every
        /// API call, and WebUrl is only handed to the Index view.
        /// </summary>
        private readonly AppSettings _options;

        public UsersController(IOptions<AppSettings> options) {
            _options = options.Value;
        }
        /// <summary>
        /// Index does no session check. ViewBag.ApiUrl is this site's own scheme, host and path
        /// base, not the remote API address from settings, so the page gets both this site's origin
        /// and the configured WebUrl.
        /// </summary>
        public async Task<ActionResult> Index()
        {
            ViewBag.ApiUrl = $"{Request.Scheme}://{Request.Host}{Request.PathBase}";
            ViewBag.WebUrl = _options.WebUrl;
            return View();
        }

        /// <summary>
        /// Proxy for server-side paging. It turns the grid's query parameters into a GET on the
        /// remote API and returns the reply reshaped to the draw, recordsTotal, recordsFiltered and
        /// data fields that a DataTables-style grid reads.
        /// </summary>
        public async Task<IActionResult> GetDataPaging([FromQuery] DataTablePagingVM param)
        {
            // With no session this returns a redirect instead of JSON, so a script calling this
            // endpoint gets the Logout page rather than grid data.
            if (this.HttpContext.Session.GetString("user_id") == null) { return RedirectToAction("Logout", "Auth"); }

            string userId = this.HttpContext.Session.GetString("user_id");
            string token = this.HttpContext.Session.GetString("token");

            string baseUrl = _options.ApiUrl;

            var httpClientHandler = new HttpClientHandler();

            using (var client = new HttpClient(httpClientHandler))
            {
                client.BaseAddress = new Uri(baseUrl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                // getAllData is nullable: false becomes "false", true becomes "True" through
                // bool.ToString, and null stays null.
                var queryParams = new Dictionary<string, string>
                {
                    { "draw", param.draw.ToString() },
                    { "start", param.start.ToString() },
                    { "length", param.length.ToString() },
                    { "searchValue", param.searchValue },
                    { "sortColumn", param.sortColumn },
                    { "sortDirection", param.sortDirection },
                    { "getAllData", param.getAllData == false ? "false" : param.getAllData?.ToString() }
                };

                // The path is added to ApiUrl by plain string concatenation, so ApiUrl needs a
                // trailing slash. With one, the result is ApiUrl +
                // "svc/Users/GetDataPaging/?draw=..&start=..&length=..". The full URI is absolute,
                // so the client's BaseAddress plays no part in this request.
                var uri = QueryHelpers.AddQueryString(baseUrl += "svc/Users/GetDataPaging/", queryParams);

                HttpResponseMessage response = await client.GetAsync(uri);
                // A non-success reply passes the API's own status code on to the caller, with a
                // fixed error body instead of the API's message.
                if (response.IsSuccessStatusCode)
                {
                    string receivedData = response.Content.ReadAsStringAsync().Result;

                    var data = JsonConvert.DeserializeObject<ResponseDataPaging<USER>>(receivedData);

                    // Rebuilt as an anonymous object so that only these four fields reach the
                    // browser, whatever else ResponseDataPaging carries.
                    return Json(new
                    {
                        draw = data.draw,
                        recordsTotal = data.recordsTotal,
                        recordsFiltered = data.recordsFiltered,
                        data = data.data
                    });
                }

                return StatusCode((int)response.StatusCode, new { error = "Failed to retrieve data" });
            }
        }

        /// <summary>
        /// Read-only view of one user. Unlike the other actions, a missing session goes to
        /// Auth/Index, not Auth/Logout.
        /// </summary>
        public async Task<IActionResult> Details(int id)
        {
            if (this.HttpContext.Session.GetString("user_id") == null) { return RedirectToAction("Index", "Auth"); }

            string token = this.HttpContext.Session.GetString("token");

            USER user = new USER();

            string baseUrl = _options.ApiUrl;
            var httpClientHandler = new HttpClientHandler();

            using (var client = new HttpClient(httpClientHandler))
            {
                client.BaseAddress = new Uri(baseUrl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                // Relative to BaseAddress, this uses the "api/" prefix where most other calls in
                // this controller use "svc/".
                HttpResponseMessage response = await client.GetAsync("api/Users/" + id.ToString());

                if (response.IsSuccessStatusCode)
                {
                    string receivedData = response.Content.ReadAsStringAsync().Result;

                    user = JsonConvert.DeserializeObject<USER>(receivedData);
                }

                // If the API refuses, the view still renders, with a new empty USER.
                return View(user);
            }
        }

        /// <summary>
        /// Shows the blank create form. Apart from the empty model, the work is building the two
        /// dropdown sources the view reads from ViewBag.
        /// </summary>
        public async Task<IActionResult> Create()
        {
            if (this.HttpContext.Session.GetString("user_id") == null) { return RedirectToAction("Logout", "Auth"); }

            string token = this.HttpContext.Session.GetString("token");
            string baseUrl = _options.ApiUrl ?? string.Empty;
            USER user = new USER();
            List<RoleItem> roleSelectItems = new List<RoleItem>();

            HttpClientHandler httpClientHandler = new HttpClientHandler();

            using (HttpClient clients2 = new HttpClient(httpClientHandler))
            {
                clients2.BaseAddress = new Uri(baseUrl);
                // Only the Authorization header is set here. No Accept header is added, unlike the
                // other calls.
                clients2.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                // A failed role request leaves roleSelectItems empty, and the form still renders
                // with no role choices.
                HttpResponseMessage response = await clients2.GetAsync("svc/RoleUser/GetAllData");
                if (response.IsSuccessStatusCode)
                {
                    string jsonResponse = await response.Content.ReadAsStringAsync();
                    var roleList = JsonConvert.DeserializeObject<List<ROLE_USER>>(jsonResponse);
                    // Each role becomes a dropdown option: the value posted back is role_name, and
                    // the text shown is description.
                    roleSelectItems = roleList
                        .Select(r => new RoleItem { value = r.role_name, text = r.description })
                        .ToList();
                } 
            }

            // Status codes are fixed here, not fetched: 0 is shown as Inactive and 1 as Active.
            var status = new List<SelectItem>();
            status.Add(new SelectItem { value = 0, text = "Inactive" });
            status.Add(new SelectItem { value = 1, text = "Active" });
            ViewBag.Status = status;
            ViewBag.Roles = roleSelectItems;

            return View(user);
        }

        /// <summary>
        /// Sends the new user to svc/Users/Create. On success the browser goes to the list; on
        /// refusal the form is shown again.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Create(USER collection)
        {
            if (this.HttpContext.Session.GetString("user_id") == null) { return RedirectToAction("Logout", "Auth"); }

            string apiUrl = _options.ApiUrl;
            string userId = this.HttpContext.Session.GetString("user_id");
            string accessToken = this.HttpContext.Session.GetString("token");

            try
            {
                // Set before serializing, so the JSON always carries the session user as
                // created_by, replacing any value posted with the form.
                collection.created_by = userId;
                var json = JsonConvert.SerializeObject(collection);
                var httpClientHandler = new HttpClientHandler();

                using (var client = new HttpClient(httpClientHandler))
                {
                    client.BaseAddress = new Uri(apiUrl);
                    var httpContent = new StringContent(json);

                    client.DefaultRequestHeaders.Clear();
                    // The content type is set on the body's headers because Content-Type belongs
                    // to the content, not to the client's default request headers.
                    httpContent.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    HttpResponseMessage response = await client.PostAsync("svc/Users/Create", httpContent);
                    if (response.IsSuccessStatusCode)
                    {
                        string receivedData = response.Content.ReadAsStringAsync().Result;
                        return RedirectToAction("Index", "Users");
                    }

                    // ViewBag does not survive to the next request, so on a refused create both
                    // dropdown lists are fetched and built again before the same form is shown
                    // with the posted values.
                    List<RoleItem> roleSelectItems = new List<RoleItem>();
                    var httpClientHandlers = new HttpClientHandler();

                    using (HttpClient clients2 = new HttpClient(httpClientHandlers))
                    {
                        clients2.BaseAddress = new Uri(apiUrl);
                        clients2.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

                        HttpResponseMessage cresponse = await clients2.GetAsync("svc/RoleUser/GetAllData");
                        if (cresponse.IsSuccessStatusCode)
                        {
                            string jsonResponse = await cresponse.Content.ReadAsStringAsync();
                            var roleList = JsonConvert.DeserializeObject<List<ROLE_USER>>(jsonResponse);
                            roleSelectItems = roleList
                                .Select(r => new RoleItem { value = r.role_name, text = r.description })
                                .ToList();
                        }
                    }
                    var status = new List<SelectItem>();
                    status.Add(new SelectItem { value = 0, text = "Inactive" });
                    status.Add(new SelectItem { value = 1, text = "Active" });
                    ViewBag.Status = status;
                    ViewBag.Roles = roleSelectItems;

                    return View(collection);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a network failure or bad JSON, shows the form again
                // with what the user typed and the error.
                ModelState.AddModelError(string.Empty, "Error: " + ex.Message);
                return View(collection);
            }
        }

        /// <summary>
        /// Loads one user into the edit form. Two calls run one after the other: the user from
        /// svc/Users/{id}, then the role list. Each client is disposed in its own finally block.
        /// Exceptions are not caught here, so they leave the action after disposal.
        /// </summary>
        public async Task<IActionResult> Update(int id)
        {
            if (this.HttpContext.Session.GetString("user_id") == null) { return RedirectToAction("Logout", "Auth"); }

            string accessToken = this.HttpContext.Session.GetString("token");

            USER objResponse = new USER();
            string apiUrl = _options.ApiUrl;
            HttpClientHandler httpClientHandler = new HttpClientHandler();
            HttpClient client = new HttpClient(httpClientHandler);

            List<RoleItem> roleSelectItems = new List<RoleItem>();

            try
            {
                client.BaseAddress = new Uri(apiUrl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                // On a non-success status the form gets an empty USER, not an error.
                HttpResponseMessage response = await client.GetAsync("svc/Users/" + id.ToString());

                if (response.IsSuccessStatusCode)
                {
                    string receivedData = response.Content.ReadAsStringAsync().Result;

                    objResponse = JsonConvert.DeserializeObject<USER>(receivedData);
                }
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                }
            }
            // The same variable is reused for a second client after the first has been disposed.
            // The two requests never share a client.
            HttpClientHandler cHttpClientHandler = new HttpClientHandler();
            client = new HttpClient(cHttpClientHandler);

            try
            {
                client.BaseAddress = new Uri(apiUrl);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

                HttpResponseMessage response = await client.GetAsync("svc/RoleUser/GetAllData");
                if (response.IsSuccessStatusCode)
                {
                    string jsonResponse = await response.Content.ReadAsStringAsync();
                    var roleList = JsonConvert.DeserializeObject<List<ROLE_USER>>(jsonResponse);
                    roleSelectItems = roleList
                        .Select(r => new RoleItem { value = r.role_name, text = r.description })
                        .ToList();
                }
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                }
            }

            var status = new List<SelectItem>();
            status.Add(new SelectItem { value = 0, text = "Inactive" });
            status.Add(new SelectItem { value = 1, text = "Active" });
            ViewBag.Status = status;
            ViewBag.Roles = roleSelectItems;

            return View(objResponse);
        }

        /// <summary>
        /// Posts the edited user to svc/Users/Update/{id} and, on success, goes to the list with id
        /// as a route value.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Update(int id, USER collection)
        {
            if (this.HttpContext.Session.GetString("user_id") == null) { return RedirectToAction("Logout", "Auth"); }

            string apiUrl = _options.ApiUrl;
            string userId = this.HttpContext.Session.GetString("user_id");
            string accessToken = this.HttpContext.Session.GetString("token");

            try
            {
                // As in Create, created_by is stamped with the session user before serializing.
                collection.created_by = userId;
                var json = JsonConvert.SerializeObject(collection);
                var httpClientHandler = new HttpClientHandler();

                using (var client = new HttpClient(httpClientHandler))
                {
                    client.BaseAddress = new Uri(apiUrl);
                    var httpContent = new StringContent(json);

                    client.DefaultRequestHeaders.Clear();
                    httpContent.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    HttpResponseMessage response = await client.PostAsync("svc/Users/Update/" + id.ToString(), httpContent);
                    if (response.IsSuccessStatusCode)
                    {
                        string receivedData = response.Content.ReadAsStringAsync().Result;
                        return RedirectToAction("Index", "Users", new { id });
                    }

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
        /// Posts a new password for the user with this id to svc/Users/ChangePassword. Every
        /// outcome is a redirect, so any message travels through TempData.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> ResetPassword(int id, ChangePasswordViewModel collection)
        {
            if (this.HttpContext.Session.GetString("user_id") == null) { return RedirectToAction("Logout", "Auth"); }

            string apiUrl = _options.ApiUrl;
            string userId = this.HttpContext.Session.GetString("user_id");
            string accessToken = this.HttpContext.Session.GetString("token");
            ResponseMessage objResponse = new ResponseMessage();

            try
            {
                collection.confirm_password = collection.password;
                collection.created_by = userId;

                // The request body is fixed at this point. It holds the session user as created_by
                // and, as confirm_password, the same value as password.
                var json = JsonConvert.SerializeObject(collection);
                var httpClientHandler = new HttpClientHandler();

                using (var client = new HttpClient(httpClientHandler))
                {
                    collection.created_by = userId;
                    client.BaseAddress = new Uri(apiUrl);
                    var httpContent = new StringContent(json);

                    client.DefaultRequestHeaders.Clear();
                    httpContent.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    HttpResponseMessage response = await client.PostAsync("svc/Users/ChangePassword", httpContent);
                    if (response.IsSuccessStatusCode)
                    {
                        string receivedData = response.Content.ReadAsStringAsync().Result;
                        objResponse = JsonConvert.DeserializeObject<ResponseMessage>(receivedData);
                        return RedirectToAction("Update", "Users", new { id });
                    }
                    // Both success and failure go back to the Update page for the same user; a
                    // refused change brings the API's message along. The API's ResponseMessage is
                    // read on success but is not passed to the page.
                    TempData["error"] = JsonConvert.DeserializeObject<ResponseMessage>(await response.Content.ReadAsStringAsync())?.message;
                    // An empty failure body deserializes to null, which leaves TempData["error"]
                    // null. A body that is not JSON throws, and the catch below sends the browser
                    // to the list instead.
                    return RedirectToAction("Update", "Users", new { id });
                }
            }
            catch (Exception ex)
            {
                // An exception sends the browser to the user list, with the error, instead of
                // back to the edit form.
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction("Index", "Users");
            }
        }

        /// <summary>
        /// Because of the attribute route, this action answers at ActiveDeactive/{id} from the site
        /// root with no controller segment, and conventional routing does not reach it. It posts
        /// the whole USER model to the API's ActiveDeactive endpoint.
        /// </summary>
        [HttpPost("ActiveDeactive/{id}")]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> ActiveDeactive(int id, USER collection)
        {
            if (this.HttpContext.Session.GetString("user_id") == null) { return RedirectToAction("Logout", "Auth"); }

            string apiUrl = _options.ApiUrl;
            string userId = this.HttpContext.Session.GetString("user_id");
            string accessToken = this.HttpContext.Session.GetString("token");
            USER objResponse = new USER();

            try
            {
                // The session user is written into created_by before the model is serialized, as
                // in the other POST actions.
                collection.created_by = userId;
                var json = JsonConvert.SerializeObject(collection);
                var httpClientHandler = new HttpClientHandler();

                using (var client = new HttpClient(httpClientHandler))
                {
                    client.BaseAddress = new Uri(apiUrl);
                    var httpContent = new StringContent(json);

                    client.DefaultRequestHeaders.Clear();
                    httpContent.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    // This call also uses the "api/" prefix, as Details does, rather than "svc/".
                    HttpResponseMessage response = await client.PostAsync("api/Users/ActiveDeactive/" + id.ToString(), httpContent);
                    if (response.IsSuccessStatusCode)
                    {
                        string receivedData = response.Content.ReadAsStringAsync().Result;
                        objResponse = JsonConvert.DeserializeObject<USER>(receivedData);
                        // On success the browser goes to the read-only Details page for the same
                        // id, not back to the edit form.
                        return RedirectToAction("Details", "Users", new { id });
                    }

                    return View();
                }
            }
            catch
            {
                // The same failure page as a refused switch.
                return View();
            }
        }
    }
}
