/*
 * Shows the list of error codes by fetching them from the backend with the session's bearer token
 * and passing the JSON list to the view. Sessions without a user go to the Auth logout action.
 */
using Microsoft.AspNetCore.Mvc;
using SignalAdmin.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SignalAdmin.Models;
using System.Text;
using Microsoft.AspNetCore.DataProtection.KeyManagement;
using System.Web;

namespace SignalAdmin.Controllers
{
    public class ErrorCodeController : Controller
    {
        private readonly ILogger<ErrorCodeController> _logger;
        IConfiguration _config;
        public ErrorCodeController(ILogger<ErrorCodeController> logger,
          IConfiguration config)
        {
            _logger = logger;
            _config = config;
        }

        public async Task<ActionResult> Index()
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }
            string accessToken = HttpContext.Session.GetString("token");
            var objResponse = new List<ERROR_CODE>();


            // The backend base address is read straight from configuration under
            // AppSettings:ApiUrl. The relative "svc/ErrorCode" path is added to it correctly only
            // if it ends with a slash.
            string Url = _config["AppSettings:ApiUrl"];

            var handler = new HttpClientHandler();
            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(Url);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(
                    new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                HttpResponseMessage getResponse = await client.GetAsync("svc/ErrorCode");

                if (getResponse.IsSuccessStatusCode)
                {

                    string stringData = getResponse.Content.ReadAsStringAsync().Result;
                    objResponse = JsonConvert.DeserializeObject<List<ERROR_CODE>>(stringData);
                }
                // A failed call still renders the page, with the empty list created above as its
                // model.
                return View(objResponse);
            }

        }


    }
}
