/*
 * Returns every spec group as JSON to signed-in callers: a GET to Api/SpecGroups projects each row
 * to Id, IsMain and Name and returns them as one array.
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
    public class SpecGroupsController : Controller
    {
        private readonly DBContext _context;
        public SpecGroupsController(DBContext context)
        {
            _context = context;
        }
        
        [HttpGet]
        public async Task<JsonResult> API_GetSpecGroups()
        {
            // The Select runs inside the EF Core query, so only these three columns are read, and
            // with no OrderBy the order is whatever the database returns.
            return Json(await _context.SpecGroups.Select(sg => new { sg.Id, sg.IsMain, sg.Name }).ToArrayAsync());
        }        
    }
}
