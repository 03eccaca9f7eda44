/*
 * Sends every request to this controller's Index back to the application root.
 */
using Microsoft.AspNetCore.Mvc;

namespace SignalAdmin.Controllers;

    public class SessionController : Controller
    {
        // GET: Session
        public IActionResult Index()
        {
            return Redirect("~/");
        }
    }
