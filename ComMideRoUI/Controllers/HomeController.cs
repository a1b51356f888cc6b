/*
 * Renders the Index view, which the Default route reaches when the URL names no controller.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace Com.MideRo.UI.Controllers
{
    public class HomeController : Controller
    {
        //
        // GET: /Home/

        public ActionResult Index()
        {
            return View();
        }

    }
}
