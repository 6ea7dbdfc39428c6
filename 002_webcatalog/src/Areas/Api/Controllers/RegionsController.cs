/*
 * Exposes a JSON API for regions under the Api area, open only to authenticated users. It lists
 * regions, and for a given region id lists, adds, updates and deletes its addresses, phones and
 * mails. It also splits products into those with and without an availability entry for that
 * region. All actions share one injected DBContext, and each write action saves immediately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using web_catalog.Context;
using web_catalog.Models;

namespace web_catalog.Areas.Api.Controllers
{
    /// <summary>
    /// The route resolves to "Api/Regions", so the addresses list for region 3 is
    /// "Api/Regions/3/addresses". [Authorize] names no role or policy, so any signed-in user may
    /// call every action.
    /// </summary>
    [Area("Api")]
    [Authorize]
    [Route("[area]/[controller]")]
    public class RegionsController : Controller
    {
        private readonly DBContext _context;

        public RegionsController(DBContext context)
        {
            _context = context;
        }

        [HttpGet]
        public async Task<JsonResult> API_GetRegions()
        {
            // Only Id and Name are projected, so other region columns never reach the client.
            var regions = await _context.Regions.Select(r => new { r.Id, r.Name }).ToArrayAsync();
            return Json(regions);
        }

        [HttpGet("{id}/addresses")]
        public async Task<JsonResult> API_GetRegionAddresses(int id)
        {
            // The Where runs on the projected shape, but EF still translates the whole chain into
            // one SQL query. An unknown id yields an empty array, not an error.
            var addresses = await _context.RegionAddresses.Select(ra => new { ra.Id, ra.Name, ra.Address, ra.RegionId }).Where(ra => ra.RegionId == id).ToArrayAsync();
            return Json(addresses);
        }

        [HttpPost("addresses")]
        public async Task<IActionResult> API_PostRegionAddress(RegionAddress regionAddress)
        {
            // There is no [ApiController] or [FromBody], so the entity binds from form, route or
            // query values. If validation fails, nothing is saved and the response is 500.
            if (ModelState.IsValid)
            {
                _context.Add(regionAddress);
                await _context.SaveChangesAsync();
                return Ok();
            }
            return StatusCode(500);
        }

        [HttpDelete("addresses/{id}")]
        public async Task<IActionResult> API_DeleteRegionAddress(int id)
        {
            // FindAsync looks up the primary key, checking tracked entities before querying the
            // database.
            var regionAddress = await _context.RegionAddresses.FindAsync(id);
            if (regionAddress != null)
            {
                _context.RegionAddresses.Remove(regionAddress);
                await _context.SaveChangesAsync();
                return Ok();
            }
            // A missing id gives 500, the same status as a failed validation, so clients cannot
            // tell the two cases apart.
            return StatusCode(500);
        }

        [HttpPut("addresses")]
        public async Task<IActionResult> API_UpdateRegionAddress(RegionAddress regionAddress)
        {
            if (ModelState.IsValid)
            {
                // Update attaches the posted entity as modified, so every column is written from
                // the request. Omitted fields overwrite stored values with their defaults.
                _context.Update(regionAddress);
                await _context.SaveChangesAsync();
                return Ok();
            }
            return StatusCode(500);
        }

        [HttpGet("{id}/phones")]
        public async Task<JsonResult> API_GetRegionPhones(int id)
        {
            // This is the same id-filtered projection as for addresses, with Phone in place of
            // Address.
            var phones = await _context.RegionPhones.Select(rp => new { rp.Id, rp.Name, rp.Phone, rp.RegionId }).Where(rp => rp.RegionId == id).ToArrayAsync();
            return Json(phones);
        }

        [HttpPost("phones")]
        public async Task<IActionResult> API_PostRegionPhone(RegionPhone regionPhone)
        {
            if (ModelState.IsValid)
            {
                _context.Add(regionPhone);
                await _context.SaveChangesAsync();
                return Ok();
            }
            return StatusCode(500);
        }

        [HttpDelete("phones/{id}")]
        public async Task<IActionResult> API_DeleteRegionPhone(int id)
        {
            var regionPhone = await _context.RegionPhones.FindAsync(id);
            if (regionPhone != null)
            {
                _context.RegionPhones.Remove(regionPhone);
                await _context.SaveChangesAsync();
                return Ok();
            }
            return StatusCode(500);
        }

        [HttpPut("phones")]
        public async Task<IActionResult> API_UpdateRegionPhone(RegionPhone regionPhone)
        {
            if (ModelState.IsValid)
            {
                _context.Update(regionPhone);
                await _context.SaveChangesAsync();
                return Ok();
            }
            return StatusCode(500);
        }

        [HttpGet("{id}/mails")]
        public async Task<JsonResult> API_GetRegionMails(int id)
        {
            // This is the same id-filtered projection as for addresses, with Mail in place of
            // Address.
            var mails = await _context.RegionMails.Select(rm => new { rm.Id, rm.Name, rm.Mail, rm.RegionId }).Where(rm => rm.RegionId == id).ToArrayAsync();
            return Json(mails);
        }

        [HttpPost("mails")]
        public async Task<IActionResult> API_PostRegionMail(RegionMail regionMail)
        {
            if (ModelState.IsValid)
            {
                _context.Add(regionMail);
                await _context.SaveChangesAsync();
                return Ok();
            }
            return StatusCode(500);
        }

        [HttpDelete("mails/{id}")]
        public async Task<IActionResult> API_DeleteRegionMail(int id)
        {
            var regionMail = await _context.RegionMails.FindAsync(id);
            if (regionMail != null)
            {
                _context.RegionMails.Remove(regionMail);
                await _context.SaveChangesAsync();
                return Ok();
            }
            return StatusCode(500);
        }

        [HttpPut("mails")]
        public async Task<IActionResult> API_UpdateRegionMail(RegionMail regionMail)
        {
            if (ModelState.IsValid)
            {
                _context.Update(regionMail);
                await _context.SaveChangesAsync();
                return Ok();
            }
            return StatusCode(500);
        }

        [HttpGet("{id}/available")]
        public async Task<JsonResult> API_GetAvailableProducts(int id)
        {
            // A product is listed when at least one Availability row has this RegionId. Name joins
            // brand and product names, so brand "Acme" and product "X1" give "Acme X1". ImagePath
            // is the Path of the first image found for the product, or null if it has none. The
            // full Availability collection is included in the output.
            var products = await _context.Products.Select(p => new { p.Id, Name = $"{p.Brand.Name} {p.Name}", ImagePath = _context.Images.FirstOrDefault(i => i.ProductId == p.Id) != null ? _context.Images.FirstOrDefault(i => i.ProductId == p.Id).Path : null , p.Availability }).Where(p => p.Availability.Count(a => a.RegionId == id) > 0).ToArrayAsync();
            return Json(products);
        }

        [HttpGet("{id}/notAvailable")]
        public async Task<JsonResult> API_GetNotAvailableProducts(int id)
        {
            // This is the complement of the available list: Count == 0 instead of > 0. For any
            // region id, each product appears in exactly one of the two responses.
            var products = await _context.Products.Select(p => new { p.Id, Name = $"{p.Brand.Name} {p.Name}", ImagePath = _context.Images.FirstOrDefault(i => i.ProductId == p.Id) != null ? _context.Images.FirstOrDefault(i => i.ProductId == p.Id).Path : null, p.Availability }).Where(p => p.Availability.Count(a => a.RegionId == id) == 0).ToArrayAsync();
            return Json(products);
        }
    }
}
