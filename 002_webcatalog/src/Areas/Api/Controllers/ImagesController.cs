/*
 * Lists, deletes and marks product images for authenticated callers. Each image is a database row
 * plus a file under the web root's images/product/{ProductId} folder, so deleting touches both.
 * Marking an image as main also clears the flag on the product's other images.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.IO;
using web_catalog.Context;
using web_catalog.Models;

namespace web_catalog.Areas.Api.Controllers
{
    [Area("Api")]
    [Authorize]
    [Route("[area]/[controller]")]
    public class ImagesController : Controller
    {
        private readonly DBContext _context;
        private readonly IHostingEnvironment _hostingEnvironment;

        public ImagesController(DBContext context, IHostingEnvironment hostingEnvironment) {
            _context = context;
            _hostingEnvironment = hostingEnvironment;
        }

        [HttpGet]
        public async Task<JsonResult> API_GetImages() {
            // The product name joins brand and product name with a space, e.g. brand X and product
            // Y give "X Y".
            var images = await _context.Images.Select(i => new {
                i.Id,
                i.Path,
                Product = new {
                    i.Product.Id,
                    Name = string.Format("{0} {1}", i.Product.Brand.Name, i.Product.Name)
                },
                i.IsMain
            }).ToArrayAsync();
            return Json(images);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> API_DeleteImage(int id) {
            var image = await _context.Images.FindAsync(id);
            if (image != null) {
                // The row is removed and saved before the file is deleted, so if the file delete
                // throws, the row is already gone and the caller still gets 500.
                string filePath = Path.Combine(_hostingEnvironment.WebRootPath, "images", "product", image.ProductId.ToString(), image.Path);   
                _context.Images.Remove(image);
                await _context.SaveChangesAsync();
                if (System.IO.File.Exists(filePath)) {
                    try {
                        System.IO.File.Delete(filePath);
                    } catch {
                        return StatusCode(500);
                    }
                }
                return Ok();
            } else {
                // An unknown id yields 500, not 404.
                return StatusCode(500);
            }
        }

        [HttpPost("{id}/setMain")]
        public async Task<IActionResult> API_SetMainImage(int id) {
            var image = await _context.Images.FindAsync(id);
            if (image != null) {
                // Unsetting the other main images and setting this one are saved together, leaving
                // one main image per product; the target may appear in this list and is set back
                // to true afterwards.
                var otherMainImages = await _context.Images.Where(mi => mi.ProductId == image.ProductId && mi.IsMain).ToListAsync();
                foreach(var mainImage in otherMainImages) { mainImage.IsMain = false; }
                image.IsMain = true;
                await _context.SaveChangesAsync();
                return Ok();
            } else {
                return StatusCode(500);
            }
        }
    }
}
