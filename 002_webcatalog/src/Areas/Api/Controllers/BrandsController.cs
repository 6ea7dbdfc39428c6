/*
 * Returns every brand as JSON to authenticated callers of the Api area, reading through the
 * database context supplied to the constructor.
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
    public class BrandsController : Controller
    {
        private readonly DBContext _context;

        public BrandsController(DBContext context) {
            _context = context;
        }

        [HttpGet]public async Task<JsonResult> API_GetBrands() {
            // Projecting to Id and Name means only those two fields are queried and serialized.
            var brands = await _context.Brands.Select(b => new {
                b.Id,
                b.Name
            }).ToArrayAsync();
            return Json(brands);
        }
    }
}
