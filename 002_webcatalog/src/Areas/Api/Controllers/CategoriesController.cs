/*
 * Returns every category as JSON to authenticated callers, with its IsMain and IsNew flags, its
 * order and, when it has one, a short summary of its parent category.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using web_catalog.Context;

namespace web_catalog.Areas.Api.Controllers
{
    [Area("Api")]
    [Authorize]
    [Route("[area]/[controller]")]
    public class CategoriesController : Controller
    {
        private readonly DBContext _context;

        public CategoriesController(DBContext context) {
            _context = context;
        }

        [HttpGet]
        public async Task<JsonResult> API_GetCategories() {
            var categories = await _context.Categories.Select(c => new{
                c.Id,
                c.Name,
                c.IsMain,
                c.IsNew,
                c.Order,
                Parent = c.ParentId != null ?  new {
                    c.Parent.Id,
                    c.Parent.Name,
                    c.Parent.Order
                } : null
            }).ToArrayAsync();
            return Json(categories);
        }
    }
}
