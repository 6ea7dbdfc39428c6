/*
 * Serves the catalog pages: a list of active products that can be narrowed to one category, a
 * detail page that counts a view, and a sales list built by reusing the full list. Each action
 * queries the injected database context. Header, subcategory and contact data go to the views
 * through ViewData alongside the model.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;
using web_catalog.Context;
using web_catalog.Models;

namespace web_catalog.Controllers
{
    public class ProductController : Controller
    {
        private readonly DBContext _context;

        public ProductController(DBContext context)
        {
            _context = context;
        }

        [Route("products")]
        public async Task<IActionResult> Index(int? categoryId = null)
        {
            var products = await _context.Products
                .Where(p => p.CategoryId == (categoryId ?? p.CategoryId) && p.IsActive)
                .Include(p => p.Availability)
                .Include(p => p.Brand)
                .Include(p => p.Badge)
                .Include(p => p.Images)
                .Include(p => p.Specs)
                    .ThenInclude(s => s.Spec)
                        .ThenInclude(s => s.Group)
                .OrderByDescending(p => p.Views)
                .ThenByDescending(p => p.Id)
                .ToListAsync();

            if (categoryId.HasValue)
            {
                var category = await _context.Categories.FirstOrDefaultAsync(c => c.Id == (categoryId ?? 0));
                ViewData["Header"] = category;

                // Subcategories are listed only if they hold at least one active product.
                var categories = await _context.Categories
                    .Where(c => c.ParentId == categoryId)
                    .Where(c => c.Products.Count(p => p.IsActive) > 0)
                    .ToListAsync();

                ViewData["Categories"] = categories;
            }
            else
            {
                ViewData["Header"] = new Category { Name = "Все товары" };
                ViewData["Categories"] = new System.Collections.Generic.List<Category>();
            }

            return View(products);
        }

        [HttpGet("[controller]/{id:int}")]
        public async Task<IActionResult> Details(int id)
        {
            Product product = await _context.Products
                .Include(p => p.Availability)
                    .ThenInclude(a => a.Region)
                    .ThenInclude(r => r.Addresses)
                .Include(p => p.Availability)
                    .ThenInclude(a => a.Region)
                    .ThenInclude(r => r.Phones)
                .Include(p => p.Brand)
                .Include(p => p.Badge)
                .Include(p => p.Images)
                .Include(p => p.Specs)
                    .ThenInclude(s => s.Spec)
                    .ThenInclude(s => s.Group)
                .SingleOrDefaultAsync(p => p.Id == id);

            if (product != null)
            {
                // Each successful detail request increments the view counter and saves it at once,
                // which feeds the view-count ordering in Index.
                product.Views++;
                _context.Update(product);
                await _context.SaveChangesAsync();

                ViewData["Phones"] = await _context.SystemSettings
                    .Where(s => s.Key == "phone").ToListAsync();

                ViewData["Addresses"] = await _context.SystemSettings
                    .Where(s => s.Key == "address").ToListAsync();

                return View(product);
            }

            return NotFound();
        }

        [Route("sales")]
        public async Task<IActionResult> Sales()
        {
            // Calls Index with no category to get all active products; the casts rely on Index
            // returning a ViewResult whose model is a List<Product>.
            var view = (ViewResult)await Index();
            var model = ((System.Collections.Generic.List<Product>)view.Model).Where(p => p.IsOnSale).ToList();
            // Replaces the header Index set in the shared ViewData, while the empty Categories
            // list from Index stays in place.
            ViewData["Header"] = new Category { Name = "Распродажа" };

            return View("Index", model);
        }
    }
}
