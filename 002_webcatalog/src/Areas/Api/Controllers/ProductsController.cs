/*
 * Exposes an authorized JSON API under the Api area for listing catalog products and for managing
 * which regions each product is available in. Every action works through the single injected
 * DBContext. Reads project entities into small anonymous or partly filled objects, so only
 * selected fields reach the client. Writes add or remove ProductAvailability rows keyed by a
 * product and region pair. Each write calls SaveChangesAsync once at the end.
 */
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using web_catalog.Context;
using web_catalog.Models;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;

namespace web_catalog.Areas.Api.Controllers
{
    [Area("Api")]
    [Route("[area]/[controller]")]
    [Authorize]
    public class ProductsController : Controller
    {
        private readonly DBContext _context;

        public ProductsController(DBContext context)
        {
            _context = context;
        }

        [HttpGet]
        public async Task<JsonResult> API_GetProducts(int? regionId = -1)
        {
            // Returns every product when regionId is -1, the default, and otherwise only products
            // with an availability row for that region. For example, regionId 3 keeps a product
            // only if one of its Availability entries has RegionId 3.
            return Json(await _context.Products.Select(p => new {
                p.Id,
                Name = $"{p.Brand.Name} {p.Name}",
                Badge = new { 
                    p.Badge.Name,
                    p.Badge.ImagePath
                }, 
                p.Price,
                p.SalePrice,
                p.IsActive,
                p.Views,
                Category = new
                {
                    p.Category.Name
                },
                ImagePath = _context.Images.FirstOrDefault(i => i.ProductId == p.Id) != null ? 
                    _context.Images.FirstOrDefault(i => i.ProductId == p.Id).Path : null,
                p.Availability
            }).Where(p => regionId != -1 ? p.Availability.Any(a => a.RegionId == regionId) : true).ToArrayAsync());
        }

        [HttpGet("{id}/availability")]
        public async Task<JsonResult> API_GetProductAvailability(int id)
        {
            // Filters on the projected Product.Id, and fills only the Id of Product and the Id and
            // Name of Region. An unknown id yields an empty array rather than an error.
            return Json(await _context.ProductAvailability.Select(p => new
            {
                p.Id,
                Product = new Product
                {
                    Id = p.Product.Id
                },
                Region = new Region
                {
                    Id = p.Region.Id,
                    Name = p.Region.Name
                }
            }).Where(a => a.Product.Id == id).ToArrayAsync());
        }

        [HttpPost("availability")]
        public async Task<IActionResult> API_PostProductAvailability(Availability productAvailability)
        {
            if (ModelState.IsValid)
            {
                // Looks for an existing row with the same product and region pair. A duplicate
                // post still returns Ok but adds nothing, so at most one row per pair comes from
                // this action.
                var availabilityDb = await _context.ProductAvailability
                    .Where(p => p.ProductId == productAvailability.ProductId && p.RegionId == productAvailability.RegionId)
                    .FirstOrDefaultAsync();
                if(availabilityDb == null)
                {
                    _context.Add(productAvailability);
                    await _context.SaveChangesAsync();
                }
                return Ok();
            }
            // A model that fails validation returns status 500, not 400.
            return StatusCode(500);
        }

        [HttpDelete("availability/{id}")]
        public async Task<IActionResult> API_DeleteProductAvailability(int id)
        {
            // Finds by primary key, and returns 500 when no row has that id.
            var productAvailability = await _context.ProductAvailability.FindAsync(id);
            if(productAvailability!= null)
            {
                _context.ProductAvailability.Remove(productAvailability);
                await _context.SaveChangesAsync();
                return Ok();
            }
            return StatusCode(500);
        }

        [HttpDelete("availability")]
        public async Task<IActionResult> API_DeleteProductAvailability(Availability availability)
        {
            // Matches by product and region instead of row id. Only the first matching row is
            // removed.
            var productAvailability = await _context.ProductAvailability
                .Where(p => p.ProductId == availability.ProductId && p.RegionId == availability.RegionId)
                .FirstOrDefaultAsync();
            if (productAvailability != null)
            {
                _context.Remove(productAvailability);
                await _context.SaveChangesAsync();
                return Ok();
            }
            return StatusCode(500);
        }
    }
}
