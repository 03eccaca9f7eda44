/*
 * Renders the report paper page only when the session holds user_id; otherwise it redirects the
 * browser to Auth/Logout.
 */
using System;
using Microsoft.AspNetCore.Mvc;

namespace SignalAdmin.Controllers
{
    public class ReportPaperController : Controller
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
