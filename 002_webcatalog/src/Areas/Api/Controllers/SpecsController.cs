/*
 * Returns every spec as JSON to signed-in callers: a GET to Api/Specs sends each spec's Id and
 * Name, with its group's Name nested under Group.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using web_catalog.Context;
using web_catalog.Models;
using System.Linq;
using System.Threading.Tasks;

namespace web_catalog.Areas.Api.Controllers
{
    [Area("Api")]
    [Authorize]
    [Route("[area]/[controller]")]
    public class SpecsController : Controller
    {
        private readonly DBContext _context;
        public SpecsController(DBContext context)
        {
            _context = context;
        }
        
        [HttpGet]
        public async Task<JsonResult> API_GetSpecs()
        {
            // Reading s.Group.Name inside the projection makes EF Core join the group table
            // itself, so no Include call is needed to load the group.
            return Json(await _context.Specs.Select(s => new { s.Id, s.Name, Group = new { s.Group.Name } }).ToArrayAsync());
        }        
    }
}
