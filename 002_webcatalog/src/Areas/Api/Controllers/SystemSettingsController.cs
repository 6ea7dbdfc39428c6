/*
 * Returns every system setting as JSON to signed-in callers: a GET to Api/SystemSettings sends
 * each row's Id, Key and Value together in one array.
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
    public class SystemSettingsController : Controller
    {
        private readonly DBContext _context;
        public SystemSettingsController(DBContext context)
        {
            _context = context;
        }
        
        [HttpGet]
        public async Task<JsonResult> API_GetSystemSettings()
        {
            // No Where clause filters the rows, and with no OrderBy the array comes back in
            // whatever order the database returns.
            return Json(await _context.SystemSettings.Select(ss => new { ss.Id, ss.Key, ss.Value }).ToArrayAsync());
        }        
    }
}
