/*
 * Sends requests without a session "user_id" to Auth/Logout, and renders the default view for all
 * others.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;

namespace SignalAdmin.Controllers
{
    public class ReportTonerController : Controller
    {
        public IActionResult Index()
        {
            if (HttpContext.Session.GetString("user_id") == null)
            {
                return RedirectToAction("Logout", "Auth");
            }

            return View();
        }
    }
}
