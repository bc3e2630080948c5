/*
 * MVC page controller that sets the page title and renders the default Index view.
 */
using System.Web.Http;
using System.Web.Mvc;
using Privevex.Noah.Common;

namespace Privevex.Noah.Api.Web.Controllers
{
    public class HomeController : Controller
    {
        [FctVersion(Version = "1.0")]
        public ActionResult Index()
        {
            ViewBag.Title = "Api Web";

            return View();
        }
    }
}
