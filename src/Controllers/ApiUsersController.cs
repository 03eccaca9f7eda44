/*
 * Serves api/ApiUsers/ChangePassword, which checks the session, compares the two password fields
 * locally, stamps created_by from the session and POSTs the model as JSON to
 * svc/Users/ChangePassword. The backend's ResponseMessage is passed back as it is. Apart from the
 * session redirect, every outcome is HTTP 200, with success or failure carried in the body's code,
 * status and message. An exception during the backend call is logged and turned into a 500 code
 * inside that body.
 */
using SignalAdmin.ViewModels;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Net.Http.Headers;
namespace SignalAdmin.Controllers;
[Route("api/[controller]")]
public class ApiUsersController : Controller
{
    private readonly ILogger<ApiUsersController> _logger;
    private readonly AppSettings _options;
    public ApiUsersController(ILogger<ApiUsersController> logger, Microsoft.Extensions.Options.IOptions<AppSettings> options)
    {
        _logger = logger;
        _options = options.Value;
    }

    /// <summary>
    /// Without [ApiController] or [FromBody], the ChangePasswordViewModel is bound from form, route
    /// or query values.
    /// </summary>
    [HttpPost]
    [Route("ChangePassword")]
    public async Task<IActionResult> ChangePassword(ChangePasswordViewModel collection)
    {
        if (HttpContext.Session.GetString("user_id") == null)
        {
            return RedirectToAction(nameof(AuthController.Logout), "Auth");
        }

        ResponseMessage objResponse = new ResponseMessage();
        // Ordinal, case-sensitive comparison, where two nulls count as equal and pass to the
        // backend. A mismatch returns early, as a failure, without calling it.
        if (collection.password != collection.confirm_password)
        {
            // The 400 exists only inside the body; the HTTP status is still 200 from Ok.
            objResponse.code = StatusCodes.Status400BadRequest;
            objResponse.status = false;
            objResponse.message = "Password dan Confirmasi Password tidak sama!";
            return Ok(objResponse);
        }

        var endPoint = _options.ApiUrl;
        var user_id = HttpContext.Session.GetString("user_id");
        var token = HttpContext.Session.GetString("token");
        try
        {
            // Any created_by the client supplied is overwritten with the session user, before
            // serialization.
            collection.created_by = user_id;
            string fileRequest = Newtonsoft.Json.JsonConvert.SerializeObject(collection);
            var handler = new HttpClientHandler();
            using (var client = new HttpClient(handler))
            {
                client.BaseAddress = new Uri(endPoint);
                HttpContent contents = new StringContent(fileRequest);
                client.DefaultRequestHeaders.Clear();
                contents.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                using (var response = await client.PostAsync("svc/Users/ChangePassword", contents))
                {
                    // The body is read whatever the status code, so the backend's error payloads
                    // are deserialized and returned the same way as successes; a body that is not
                    // JSON throws into the catch below.
                    var resultResponse = response.Content.ReadAsStringAsync().Result;
                    // An empty body deserializes to null, and that null is what gets returned.
                    objResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseMessage>(resultResponse);
                }
            }
        }
        catch (Exception ex)
        {
            // The details stay in the log; the caller gets the message alone.
            _logger.LogError(ex, "ChangePassword failed");
            // objResponse is still the earlier instance here unless the deserialization above has
            // already completed, so these fields are set on that instance.
            objResponse.code = StatusCodes.Status500InternalServerError;
            objResponse.status = false;
            objResponse.message = ex.Message;
        }

        return Ok(objResponse);
    }


}
