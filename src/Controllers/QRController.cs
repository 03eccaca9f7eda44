/*
 * Serves only a view for the QR page, with no data calls or session check.
 */
using System;
using Microsoft.AspNetCore.Mvc;

namespace SignalAdmin.Controllers
{
    public class QRController : Controller
    {
        

        public IActionResult Index()
        {
            return View();
        }
    }
}
