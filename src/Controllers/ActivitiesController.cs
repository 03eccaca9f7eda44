using SignalAdmin.Models;
using SignalAdmin.ViewModels;
using Microsoft.AspNetCore.Mvc;
using System.Net.Http.Headers;

namespace SignalAdmin.Controllers
{
    public class ActivitiesController : Controller
    {
        private readonly ILogger<ActivitiesController> _logger;
        private readonly AppSettings _options;
        public ActivitiesController(ILogger<ActivitiesController> logger, Microsoft.Extensions.Options.IOptions<AppSettings> options)
        {
            _logger = logger;
            _options = options.Value;
        }

        /// <summary>
        /// Lists activities from the backend. A missing user_id in session sends the user to
        /// logout. Only user_id is checked, and the token is sent as read.
        /// </summary>
        public async Task<ActionResult> Index()
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction(nameof(AuthController.Logout), "Auth");
            }

            var token = HttpContext.Session.GetString("token");

            // Stays an empty list when the backend answers with a non-success status, so the view
            // shows no rows rather than an error.
            List<ACTIVITY> objResponse = new List<ACTIVITY>();
            var endPoint = _options.ApiUrl;
            var handler = new HttpClientHandler();
            using (var client = new HttpClient(handler))
            {
                // new Uri throws if ApiUrl is null or relative. Relative paths resolve against it:
                // a base ending in /api turns svc/Activities into /svc/Activities, while /api/
                // gives /api/svc/Activities.
                client.BaseAddress = new Uri(endPoint);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                using (var response = await client.GetAsync("svc/Activities"))
                {
                    //Checking the response is successful or not which is sent using HttpClient  
                    if (response.IsSuccessStatusCode)
                    {
                        //Storing the response details recieved from web api   
                        var resultResponse = response.Content.ReadAsStringAsync().Result;
                        //Deserializing the response recieved from web api into the activity list  
                        objResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ACTIVITY>>(resultResponse);

                    }
                    //returning the activity list to view  
                    return View(objResponse);
                }

            }
        }

        /// <summary>
        /// Shows one activity. id is concatenated into the path as is, so a '/' or '?' in it
        /// changes the route called.
        /// </summary>
        public async Task<ActionResult> Details(string id)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction(nameof(AuthController.Logout), "Auth");
            }

            var token = HttpContext.Session.GetString("token");

            // A non-success status leaves this empty model. Network errors from GetAsync are not
            // caught and propagate.
            ActivitiesViewModel objResponse = new ActivitiesViewModel();
            var endPoint = _options.ApiUrl;
            var handler = new HttpClientHandler();
            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(endPoint);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                using (var response = await client.GetAsync("svc/Activities/Details/" + id))
                {
                    //Checking the response is successful or not which is sent using HttpClient  
                    if (response.IsSuccessStatusCode)
                    {
                        //Storing the response details recieved from web api   
                        var resultResponse = response.Content.ReadAsStringAsync().Result;
                        //Deserializing the response recieved from web api into the activity details  
                        objResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ActivitiesViewModel>(resultResponse);

                    }
                    //returning the activity details to view  
                    return View(objResponse);
                }

            }
        }
    }
}
