/*
 * Sends signed-in users who open the "a" area's home page straight on to the Products controller's
 * Index action.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace web_catalog.Areas.A.Controllers
{
    [Area("a")]
    [Authorize]
    public class HomeController : Controller
    {
        #region Actions
        // GET: Home
        [Authorize]
        public IActionResult Index()
        {
            return RedirectToAction("Index", "Products");
        }
        #endregion
    }
}
