/*
 * Exposes two JSON endpoints under api/ApiCheckBlangko that pass a blangko check on to the backend
 * API at AppSettings.ApiUrl and return its RespBlangko. Both actions first require "user_id" in
 * the session and send the session "token" as a Bearer header. Search sends the code in a GET
 * path, and SearchByKiosk serializes the bound CheckBlangkoWm and POSTs it as JSON. When the
 * backend answers with a non-success status, the caller still gets HTTP 200 with a newly
 * constructed, unpopulated RespBlangko. Exceptions from the HTTP call or deserialization are not
 * caught here.
 */
using SignalAdmin.Models;
using SignalAdmin.ViewModels;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Net.Http.Headers;

namespace SignalAdmin.Controllers
{
    /// <summary>
    /// [controller] resolves to "ApiCheckBlangko", which gives the routes
    /// api/ApiCheckBlangko/Search/{kd_blangko} and api/ApiCheckBlangko/SearchByKiosk.
    /// </summary>
    [Route("api/[controller]")]
    public class ApiCheckBlangkoController : Controller
    {
        private readonly ILogger<ApiCheckBlangkoController> _logger;
        private readonly AppSettings _options;
        public ApiCheckBlangkoController(ILogger<ApiCheckBlangkoController> logger, Microsoft.Extensions.Options.IOptions<AppSettings> options)
        {
            _logger = logger;
            _options = options.Value;
        }

        [HttpGet]
        [Route("Search/{kd_blangko}")]
        public async Task<IActionResult> Search(string kd_blangko)
        {
            // Only the presence of user_id is checked; a session that has user_id but no token
            // still goes on to the backend call.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                // From this API route the caller receives a redirect response to Auth/Logout, not
                // a JSON body.
                return RedirectToAction(nameof(AuthController.Logout), "Auth");
            }

            // This default instance is what Ok returns whenever the backend status is not a
            // success code.
            RespBlangko Blangko = new RespBlangko();
            var token = HttpContext.Session.GetString("token");
            var endPoint = _options.ApiUrl;
            var handler = new HttpClientHandler();
            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(endPoint);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                using (var response = await client.GetAsync("svc/Blangko/CheckBlangko/" + kd_blangko))
                {
                    //Checking the response is successful or not which is sent using HttpClient  
                    if (response.IsSuccessStatusCode)
                    {
                        //Storing the response details recieved from web api   
                        var resultResponse = response.Content.ReadAsStringAsync().Result;
                        //Deserializing the response recieved from web api into the blangko result  
                        Blangko = Newtonsoft.Json.JsonConvert.DeserializeObject<RespBlangko>(resultResponse);

                    }
                }
            }

            // Always HTTP 200; callers have to inspect the RespBlangko contents to tell a found
            // result from a failed lookup.
            return Ok(Blangko);
        }

        /// <summary>
        /// The class has no [ApiController] and the parameter has no [FromBody], so MVC binds
        /// CheckBlangkoWm from form, route or query values, not from a JSON request body.
        /// </summary>
        [HttpPost]
        [Route("SearchByKiosk")]
        public async Task<IActionResult> SearchByKiosk(CheckBlangkoWm content)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction(nameof(AuthController.Logout), "Auth");
            }

            RespBlangko Blangko = new RespBlangko();
            var token = HttpContext.Session.GetString("token");
            var endPoint = _options.ApiUrl;
            // The bound model is re-serialized with Newtonsoft defaults, so properties that are
            // null go out as JSON nulls.
            string fileRequest = Newtonsoft.Json.JsonConvert.SerializeObject(content);

            var handler = new HttpClientHandler();
            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(endPoint);
                // StringContent starts as UTF-8 text/plain; the content type is replaced below so
                // the backend reads the body as JSON.
                HttpContent contents = new StringContent(fileRequest);
                client.DefaultRequestHeaders.Clear();
                contents.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                // The path ends with a slash, unlike the GET path in Search.
                using (var response = await client.PostAsync("svc/Blangko/CheckBlangkoByKiosk/", contents))
                {
                    //Checking the response is successful or not which is sent using HttpClient  
                    if (response.IsSuccessStatusCode)
                    {
                        //Storing the response details recieved from web api   
                        var resultResponse = response.Content.ReadAsStringAsync().Result;
                        //Deserializing the response recieved from web api into the blangko result  
                        Blangko = Newtonsoft.Json.JsonConvert.DeserializeObject<RespBlangko>(resultResponse);
                    }
                }
            }

            // Same rule as Search: HTTP 200 whether or not the backend call succeeded.
            return Ok(Blangko);
        }
    }
}
