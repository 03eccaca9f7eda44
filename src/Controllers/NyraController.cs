/*
 * Renders the default Index view, passing no model or data.
 */
using Microsoft.AspNetCore.Mvc;

namespace SignalAdmin.Controllers
{
    public class NyraController : Controller
    {
        public IActionResult Index()
        {
            return View();
        }
    }
}
