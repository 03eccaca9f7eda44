/*
 * Serves the engineers admin pages by passing each request on to a backend API. Each action reads
 * the signed-in user id and bearer token from session, calls the backend under the configured
 * ApiUrl, and turns the JSON reply into grid data, a view model or a redirect. Every action except
 * Index first sends a session with no user to the Auth logout action. Details loads an engineer's
 * assigned kiosks and the full kiosk list. AddKiosk and DeleteKiosk post a change and always
 * return to that Details page, carrying any backend or exception message in TempData["error"] for
 * the next request.
 */
using Microsoft.AspNetCore.Mvc;
using SignalAdmin.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SignalAdmin.Models;
using System.Text;
using Microsoft.AspNetCore.DataProtection.Repositories;
using System.Collections.Generic;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Options;

namespace SignalAdmin.Controllers
{
    public class EngineersController : Controller
    {
        private readonly ILogger<EngineersController> _logger;
        /// <summary>
        /// Settings are read once in the constructor. ApiUrl is the backend base address for every
        /// call, and WebUrl is only handed to the Index view.
        /// </summary>
        private readonly AppSettings _options;

        public EngineersController(ILogger<EngineersController> logger, IOptions<AppSettings> options)
        {
            _logger = logger;
            _options = options.Value;
        }

        public async Task<ActionResult> Index()
        {
            // The view gets this site's own root, built from the current request's scheme, host
            // and path base, kept separate from the backend ApiUrl that the other actions call.
            ViewBag.ApiUrl = $"{Request.Scheme}://{Request.Host}{Request.PathBase}";
            ViewBag.WebUrl = _options.WebUrl;
            return View();

        }


        /// <summary>
        /// Works as a server-side paging relay: the grid's draw, start, length, search and sort
        /// values go to the backend as a query string, and the backend's page of users comes back
        /// reshaped. For start=20 and length=10 those two numbers are passed on unchanged, and draw
        /// is taken from the backend reply rather than from the request.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult>GetDataPaging([FromQuery] DataTablePagingVM param)
        {
            // With no user in session the caller is sent to logout instead of receiving grid JSON,
            // and no backend call is made.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }
            string _passedId = HttpContext.Session.GetString("user_id");
            string accessToken = HttpContext.Session.GetString("token");
          
            // ApiUrl must end with a slash, because the endpoint path is joined to it by plain
            // string concatenation below.
            string Url = _options.ApiUrl;
          
            var handler = new HttpClientHandler();
            
            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(Url);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(
                    new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

              

                // getAllData is sent as "false" unless it is exactly true, in which case its
                // ToString gives "True", so an unset value and false look the same to the backend.
                var queryParams = new Dictionary<string, string>
                {
                    { "draw", param.draw.ToString() },
                    { "start", param.start.ToString() },
                    { "length", param.length.ToString() },
                    { "searchValue", param.searchValue },
                    { "sortColumn", param.sortColumn },
                    { "sortDirection", param.sortDirection },
                    { "getAllData", param.getAllData != true ? "false" : param.getAllData.ToString() }
                };

                Url = Url + "svc/Engineers/GetDataPaging";

                // AddQueryString URL-encodes each value, so search text with spaces or ampersands
                // reaches the backend as one parameter.
                string newUrl = QueryHelpers.AddQueryString(Url, queryParams);

                HttpResponseMessage response = await client.GetAsync(newUrl);

                if (response.IsSuccessStatusCode)
                {
                    string stringData = response.Content.ReadAsStringAsync().Result;
                    var result = JsonConvert.DeserializeObject<ResponseDataPaging<USER>>(stringData);

                    // Only these four fields are passed on, under the names the grid reads; any
                    // other field in the backend reply is dropped.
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
                    // The backend's status code is kept, but its body is replaced by a fixed
                    // message.
                    return StatusCode((int)response.StatusCode, new
                    {
                        message = "Failed to retrieve data"
                    });
                }
            }

        }


       
        
        /// <summary>
        /// Makes two separate backend calls: one for the kiosks already linked to engineer id,
        /// which become the view model, and one for every kiosk. If either call fails, its list
        /// stays empty and the page still renders.
        /// </summary>
        public async Task<ActionResult> Details(string id)
        {
             
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

  
            string accessToken = HttpContext.Session.GetString("token");
            var objResponse = new List<AccessKiosksVm>();
            var kiosks = new List<KIOSK>();
            string apiUrl = _options.ApiUrl;

            var handler = new HttpClientHandler();
           

            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(apiUrl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(
                    new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                HttpResponseMessage getResponse = await client.GetAsync("svc/Engineers/ByUserId/" + id);

                if (getResponse.IsSuccessStatusCode)
                {

                    string stringData = getResponse.Content.ReadAsStringAsync().Result;
                    objResponse = JsonConvert.DeserializeObject<List<AccessKiosksVm>>(stringData);
                }
                
            }
            // A new handler is needed because disposing the first client also disposed the handler
            // it was given.
            handler = new HttpClientHandler();
            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(apiUrl);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(
                    new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                HttpResponseMessage getResponse = await client.GetAsync("svc/Kiosks");

                if (getResponse.IsSuccessStatusCode)
                {

                    string stringData = getResponse.Content.ReadAsStringAsync().Result;
                    kiosks = JsonConvert.DeserializeObject<List<KIOSK>>(stringData);

                }

            }
            // The engineer id and the full kiosk list travel in ViewBag next to the model of
            // assigned kiosks.
            ViewBag.UserId = id;
            ViewBag.Kiosks = kiosks;
            return View(objResponse);
        }





       


        /// <summary>
        /// Links a kiosk to an engineer from a posted form, after the anti-forgery token is
        /// checked. Success and refusal both redirect to Details for collection.user_id, so the
        /// page reloads showing the current assignments.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> AddKiosk(ACCESS_GROUP_KIOSK collection)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }
            string apiUrl = _options.ApiUrl;
            string logeduser = HttpContext.Session.GetString("user_id");
            string accessToken = HttpContext.Session.GetString("token");

            try
            {
                // created_by is always overwritten with the session user, so any value posted in
                // the form is ignored.
                collection.created_by = logeduser;

                string stringData = JsonConvert.SerializeObject(collection);

                var handler = new HttpClientHandler();
                
                using (var client = new HttpClient(handler))
                {
                    client.BaseAddress = new Uri(apiUrl);
                    var contentData = new StringContent(stringData);

                    client.DefaultRequestHeaders.Clear();
                    // The JSON content type is set on the body because Content-Type is a content
                    // header, while Accept is set on the client.
                    contentData.Headers.ContentType = new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);


                    HttpResponseMessage response = await client.PostAsync("svc/Engineers/AddKiosk/", contentData);

                    if (response.IsSuccessStatusCode)
                    {
                        string resultResponse = response.Content.ReadAsStringAsync().Result;
                        return RedirectToAction(nameof(Details), "Engineers", new { id =  collection.user_id});
                    }
                    else
                    {
                        // A refused kiosk goes back to the engineer's page with the backend's reason.
                        TempData["error"] = JsonConvert.DeserializeObject<ResponseMessage>(response.Content.ReadAsStringAsync().Result)?.message;
                        return RedirectToAction(nameof(Details), "Engineers", new { id = collection.user_id });
                    }
                }
            }
            catch (Exception ex)
            {
                // Network, URI and JSON failures end here. The redirect still uses
                // collection.user_id from the posted form.
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction(nameof(Details), "Engineers", new { id = collection.user_id });
            }
        }


       
        /// <summary>
        /// Removes an assignment by its id. Only id, the engineer and the session user are sent, as
        /// a JSON body in a POST. engineer_id is used only to build that body and to choose which
        /// Details page to return to.
        /// </summary>
        [HttpPost("id")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteKiosk(int id, string engineer_id)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }
            string apiUrl = _options.ApiUrl;
            string logeduser = HttpContext.Session.GetString("user_id");
            string accessToken = HttpContext.Session.GetString("token");

            try
            {
                ACCESS_GROUP_KIOSK collection = new ACCESS_GROUP_KIOSK();
                collection.id = id;
                collection.user_id = engineer_id;
                collection.created_by = logeduser;

                string stringData = JsonConvert.SerializeObject(collection);

                var handler = new HttpClientHandler();
               

                using (var client = new HttpClient(handler))
                {
                    client.BaseAddress = new Uri(apiUrl);
                    var contentData = new StringContent(stringData);

                    client.DefaultRequestHeaders.Clear();
                    contentData.Headers.ContentType = new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json");
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);


                    HttpResponseMessage response = await client.PostAsync("svc/Engineers/DeleteKiosk/", contentData);

                    if (response.IsSuccessStatusCode)
                    {
                        string resultResponse = response.Content.ReadAsStringAsync().Result;
                        return RedirectToAction(nameof(Details), "Engineers", new { id = engineer_id });
                    }
                    else
                    {
                        // If the backend's error body is not JSON, this line throws, and the catch
                        // below stores an "Error: " message instead.
                        TempData["error"] = JsonConvert.DeserializeObject<ResponseMessage>(response.Content.ReadAsStringAsync().Result)?.message;
                        return RedirectToAction(nameof(Details), "Engineers", new { id = engineer_id });
                    }
                }
            }
            catch (Exception ex)
            {
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction(nameof(Details), "Engineers", new { id = engineer_id });
            }
        }
    }
}
