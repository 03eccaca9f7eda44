/*
 * Shows the signed-in user's profile and saves edits to it through a backend API, using the
 * user_id and bearer token kept in the session. Index fetches the record by user_id and renders
 * it. Update copies only username, email and telepon from the form, reloads the stored record to
 * take id, user_id and role from it, and posts the result. Past the session check, every path of
 * Update ends in a redirect to Index, with any error passed through TempData["error"].
 */
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using SignalAdmin.Models;
using SignalAdmin.ViewModels;
using System.Data;
using System.Security.Cryptography;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Net;
using System.Text;
using System;
using Microsoft.Extensions.Options;

namespace SignalAdmin.Controllers
{
    public class UserProfileController : Controller
    {
        /// <summary>
        /// Only ApiUrl is read from these settings.
        /// </summary>
        private readonly AppSettings _options;

        public UserProfileController(IOptions<AppSettings> options)
        {
            _options = options.Value;
        }

        /// <summary>
        /// If the lookup fails, the view still gets an empty USER rather than null.
        /// </summary>
        public async Task<ActionResult> Index()
        {
            // Without a user_id in the session the user goes to the Auth Logout action before any
            // backend call.
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }
            var user_id = HttpContext.Session.GetString("user_id");
            var username = HttpContext.Session.GetString("username");
            var role = HttpContext.Session.GetString("role");
            var Token = HttpContext.Session.GetString("token");

            var api_url = _options.ApiUrl;

            USER objResponse = new USER();
            var handler = new HttpClientHandler();
            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(api_url);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Token);
                // The profile is looked up by the session user_id appended to the path, not by any
                // value from the request.
                using (var response = await client.GetAsync("svc/Users/UserId/" + user_id))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        var acc_response = response.Content.ReadAsStringAsync().Result;
                        objResponse = JsonConvert.DeserializeObject<USER>(acc_response);
                    }
                }
            }
            // Username and role for the page come from the session, not from the fetched record.
            ViewBag.Username = username;
            ViewBag.Role = role;
            return View(objResponse);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Update(int id, USER collection)
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }
            var api_url = _options.ApiUrl;
            var user_id = HttpContext.Session.GetString("user_id");
            var Token = HttpContext.Session.GetString("token");


            // A fresh USER is built instead of sending the posted one, so only the three editable
            // fields from the form reach the service.
            USER objData = new USER();
            objData.username = collection.username;
            objData.email = collection.email;
            objData.telepon = collection.telepon;
            // Saving always sets status to 1 and created_by to the session user_id.
            objData.status = 1;
            objData.created_by = user_id;
            try
            {
                var handler = new HttpClientHandler();
                using (var client = new HttpClient(handler))
                {
                    client.BaseAddress = new Uri(api_url);
                    client.DefaultRequestHeaders.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Token);

                    USER current;
                    // The stored record is fetched first; if that call fails or yields null,
                    // nothing is saved and the user goes back to Index with no error message.
                    using (var profileResponse = await client.GetAsync("svc/Users/UserId/" + user_id))
                    {
                        if (!profileResponse.IsSuccessStatusCode)
                        {
                            return RedirectToAction("Index", "UserProfile");
                        }
                        var profileJson = await profileResponse.Content.ReadAsStringAsync();
                        current = JsonConvert.DeserializeObject<USER>(profileJson);
                    }
                    if (current == null)
                    {
                        return RedirectToAction("Index", "UserProfile");
                    }
                    // Identity and role are copied from the stored record, so the form cannot
                    // change them.
                    objData.id = current.id;
                    objData.user_id = current.user_id;
                    objData.role = current.role;

                    var json = JsonConvert.SerializeObject(objData);
                    HttpContent content = new StringContent(json);
                    // The content type is replaced after construction because StringContent
                    // defaults to text/plain; the body must go as application/json.
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    // The update is addressed by the stored record's id.
                    using (var response = await client.PostAsync("svc/Users/Update/" + current.id, content))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var resultResponse = response.Content.ReadAsStringAsync().Result;
                            return RedirectToAction("Index", "UserProfile");
                        }
                        else
                        {
                            // Success, failure and exceptions all redirect to the same page; a
                            // refused update brings the backend's reason along.
                            TempData["error"] = JsonConvert.DeserializeObject<ResponseMessage>(response.Content.ReadAsStringAsync().Result)?.message;
                            return RedirectToAction("Index", "UserProfile");
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions, including an error body that cannot be parsed as ResponseMessage,
                // end here and show their message on Index.
                TempData["error"] = "Error: " + ex.Message;
                return RedirectToAction("Index", "UserProfile");
            }
        }
    }
}
