/*
 * Serves product-spec rows as JSON through an authorized API area and handles create, update and
 * delete requests for them. Each action works directly on the injected database context. The two
 * GET actions project rows into anonymous shapes drawn from spec, group, product and brand. The
 * write actions save through the same context and answer with status 200 or 500.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using web_catalog.Context;
using web_catalog.Models;

namespace web_catalog.Areas.Api.Controllers
{
    [Area("Api"), Authorize, Route("[area]/[controller]")]
    public class ProductSpecsController : Controller
    {
        private readonly DBContext _context;

        public ProductSpecsController(DBContext context)
        {
            _context = context;
        }

        [HttpGet]
        public async Task<JsonResult> API_GetProductSpecs()
        {
            // The product's display name is the brand name, a space, then the product name, so
            // brand "A" with product "B" gives "A B".
            var productSpecs = await _context.ProductSpecs.Select(ps => new
            {
                ps.Id,
                Spec = new { ps.Spec.Id, ps.Spec.Name, ps.Spec.NameFull },
                ps.Value,
                Product = new { Name = string.Format("{0} {1}", ps.Product.Brand.Name, ps.Product.Name) },
            }).ToArrayAsync();

            return Json(productSpecs);
        }

        #region Get by product
        // GET: Api/ProductSpecs/5
        [HttpGet("{id}")]
        public async Task<JsonResult> API_GetProductSpecs(int id)
        {
            // The id filter compares the projected Product.Id, so an unknown id returns an empty
            // list. NameFull here is the group name, " / ", then the spec name.
            var productSpecs = await _context.ProductSpecs.Select(ps => new
            {
                ps.Id,
                ps.SpecId,
                Spec = new { ps.Spec.Id, ps.Spec.Name, NameFull = string.Format("{0} / {1}", ps.Spec.Group.Name, ps.Spec.Name), Group = new { ps.Spec.Group.Name } },
                ps.Value,
                ps.ProductId,
                Product = new { ps.Product.Id },
            }).Where(ps => ps.Product.Id == id).ToListAsync();

            return Json(productSpecs);
        }
        #endregion

        // POST: Api/ProductSpecs
        [HttpPost]
        public async Task<IActionResult> API_PostProductSpec(ProductSpec productSpec)
        {
            // An invalid model returns a bare 500 with no validation details.
            if (ModelState.IsValid)
            {
                _context.Add(productSpec);
                await _context.SaveChangesAsync();

                return Ok();
            }

            return StatusCode(500);
        }

        // PUT: Api/ProductSpecs
        [HttpPut]
        public async Task<IActionResult> API_UpdateProductSpec(ProductSpec productSpec)
        {
            if (ModelState.IsValid)
            {
                // Update marks every property as modified, so values missing from the request are
                // saved as their bound defaults.
                _context.Update(productSpec);
                await _context.SaveChangesAsync();

                return Ok();
            }

            return StatusCode(500);
        }

        // DELETE: Api/ProductSpecs/5
        [HttpDelete("{id}")]
        public async Task<IActionResult> API_DeleteProductSpec(int id)
        {
            // The lookup is by primary key, and an id with no match returns 500.
            var productSpec = await _context.ProductSpecs.FindAsync(id);
            if (productSpec != null)
            {
                _context.ProductSpecs.Remove(productSpec);
                await _context.SaveChangesAsync();

                return Ok();
            }

            return StatusCode(500);
        }
    }
}
