/*
 * Serves the staff product pages to signed-in users only. Index lists every product with its brand
 * loaded. Edit shows one product with its brand and images; the image upload form posts from this
 * page and returns to it.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using web_catalog.Context;
using web_catalog.Models;

namespace web_catalog.Areas.A.Controllers
{
    /// <summary>
    /// The staff product list and the product page that the image upload returns to.
    /// </summary>
    [Area("a")]
    [Authorize]
    public class ProductsController : Controller
    {
        #region Constructors
        private readonly DBContext _context;

        public ProductsController(DBContext context)
        {
            _context = context;
        }
        #endregion

        #region Actions
        // GET: Products
        public async Task<IActionResult> Index()
        {
            return View(await _context.Products.Include(p => p.Brand).ToListAsync());
        }

        // GET: Products/Edit/5
        public async Task<IActionResult> Edit(int id)
        {
            // The Id key is unique, so SingleOrDefaultAsync returns the one match or null. The
            // Include calls load Brand and Images in the same query, so the view gets them filled.
            Product product = await _context.Products
                .Include(p => p.Brand)
                .Include(p => p.Images)
                .SingleOrDefaultAsync(p => p.Id == id);

            if (product == null)
            {
                return NotFound();
            }

            return View(product);
        }
        #endregion
    }
}
