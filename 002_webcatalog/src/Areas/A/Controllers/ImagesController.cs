/*
 * Accepts uploaded files for a product and saves each one with a raster image extension under the
 * web root in images/product/{productId}. Each saved file is recorded as a non-main Image row.
 * Every file is written to disk under a fresh GUID name before its row is added to the shared
 * context, and is then losslessly recompressed in place. All rows are committed in one
 * SaveChangesAsync call after the loop, and the user is sent back to the product's edit page.
 */
using System.IO;
using System.Threading.Tasks;
using ImageMagick;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.EntityFrameworkCore;

using web_catalog.Context;
using web_catalog.Models;

namespace web_catalog.Areas.A.Controllers
{
    [Area("a")]
    [Authorize]
    public class ImagesController : Controller
    {
        #region Constructors
        private readonly DBContext _context;
        private readonly IHostingEnvironment _hostingEnvironment;

        public ImagesController(DBContext context, IHostingEnvironment hostingEnvironment)
        {
            _context = context;
            _hostingEnvironment = hostingEnvironment;
        }
        #endregion

        #region Actions
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> CreateNew(System.Collections.Generic.List<IFormFile> files, int productId)
        {
            foreach (IFormFile file in files)
            {
                // Empty uploads are skipped without writing a file or a row.
                if (file.Length > 0)
                {
                    string fileExt = Path.GetExtension(file.FileName);
                    // Files whose extension is missing, unknown or not a raster image type are
                    // skipped silently.
                    if (!IsRasterImageExtension(fileExt))
                    {
                        continue;
                    }
                    string fileDir = Path.Combine(_hostingEnvironment.WebRootPath, "images", "product", productId.ToString());
                    // A new GUID per file keeps stored names unique even when two uploads share a
                    // client name; only the client's extension is kept.
                    System.Guid fileName = System.Guid.NewGuid();
                    string filePath = Path.Combine(fileDir, fileName + fileExt);
                    // Creates the product folder on the first upload and does nothing if it
                    // already exists.
                    Directory.CreateDirectory(fileDir);
                    using (FileStream stream = new FileStream(filePath, FileMode.Create))
                    {
                        await file.CopyToAsync(stream);
                    }
                    Image eachImage = new Image
                    {
                        IsMain = false,
                        Path = fileName + fileExt,
                        ProductId = productId
                    };
                    // Only tracked here; the row is saved together with the others after the loop.
                    _context.Add(eachImage);
                    try
                    {
                        // Compression errors are caught, so the uncompressed file and its row are
                        // kept.
                        CompressImage(filePath);
                    }
                    catch
                    {
                    }
                }
            }

            // With no accepted files, nothing is written, but the redirect still happens.
            await _context.SaveChangesAsync();
            return RedirectToAction("Edit", "Products", new { id = productId });
        }
        #endregion

        #region Helpers
        void CompressImage(string path)
        {
            new ImageOptimizer().LosslessCompress(path);
        }

        /// <summary>
        /// Looks the extension up in the framework's MIME table: ".png" maps to "image/png" and
        /// passes, while ".svg" maps to "image/svg+xml" and is rejected.
        /// </summary>
        private static bool IsRasterImageExtension(string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return false;
            }
            string contentType;
            // The placeholder name "file" lets the lookup depend on the extension alone.
            if (!new FileExtensionContentTypeProvider().TryGetContentType("file" + extension, out contentType))
            {
                return false;
            }
            return contentType.StartsWith("image/", System.StringComparison.OrdinalIgnoreCase)
                && !contentType.StartsWith("image/svg", System.StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
