/*
 * Renders the top-level main categories, those flagged IsMain with no parent, through the
 * "Categories" view; the injected database context is queried once per invocation.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;
using web_catalog.Context;
using web_catalog.Models;

namespace web_catalog.Components
{
    public class Categories : ViewComponent
    {
        private readonly DBContext _context;

        public Categories(DBContext context)
        {
            _context = context;
        }

        public async Task<IViewComponentResult> InvokeAsync()
        {
            var categories = await _context.Categories
                .Select(c => new Category
                {
                    Id = c.Id,
                    Name = c.Name,
                    IsMain = c.IsMain,
                    IsNew = c.IsNew,
                    Order = c.Order,
                    ParentId = c.ParentId
                })
                .Where(c => c.IsMain && !c.ParentId.HasValue)
                .ToListAsync();

            return View("Categories", categories);
        }
    }
}
