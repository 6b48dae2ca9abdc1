/*
 * Read-only product API over DataBaseContext: one action lists every category, and the other lists
 * products narrowed by optional name and category filters.
 */
using RalroVan.Persistence.Context;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace RalroVan.WebSite.Controllers.Api
{
    [Route("api/[controller]/[action]")]
    [ApiExplorerSettings(IgnoreApi = false)]
    [ApiController]
    public class ProductController : ControllerBase
    {
        private readonly DataBaseContext _context;

        public ProductController(DataBaseContext context )
        {
            _context = context;
        }
        [HttpGet]
        public async Task<IActionResult> GetProductCategories()
        {

            var category = await _context.Categories.ToListAsync();

            return Ok(category);
        }


        [HttpGet]
        public async Task<IActionResult> GetProducts(string query, string categorySlug)
        {

            // Each filter is added only when its parameter is non-empty, so with neither given
            // every product is returned, and with both given they combine as AND.
            var q = _context.Products.AsQueryable();
            if (!string.IsNullOrEmpty(query))
            {
                q = q.Where(c => c.Name.Contains(query));
            }
            if (!string.IsNullOrEmpty(categorySlug))
            {
                q = q.Where(c => c.Category.Slug == categorySlug);

            }
            var products = await q.ToListAsync();

            return Ok(products);
        }



    }
}
