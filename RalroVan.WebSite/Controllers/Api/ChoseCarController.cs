/*
 * Exposes read-only lookups for a cascading car picker: manufacturers, then models by
 * manufacturer, years by model and variants by year, plus two searches over Cars. Each action
 * starts from an unfiltered query and adds a Where only for the parameters that were supplied. It
 * then runs the query once with ToListAsync, so an omitted filter widens the result instead of
 * emptying it.
 */
using RalroVan.Domain.Entities.CarFilter;
using RalroVan.Persistence.Context;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RalroVan.WebSite.Controllers.Api
{
    [Route("api/[controller]/[action]")]
    [ApiExplorerSettings(IgnoreApi = false)]
    [ApiController]
    public class ChoseCarController : Controller
    {
        #region Fields

        private readonly DataBaseContext _context;

        #endregion Fields

        #region Ctor

        public ChoseCarController(DataBaseContext context)
        {
            _context = context;
        }

        #endregion Ctor

        #region Methode
        /// <summary>
        /// Manufacturers are cached on the response for 1500 seconds; no other action here sets a
        /// cache.
        /// </summary>
        [HttpGet]
        [ResponseCache(Duration = 1500)]
        public async Task<IActionResult> Manufacturers()
        {
            var res = await _context.Manufacturers.ToListAsync();
            return Ok(res);
        }



        /// <summary>
        /// A null manufacturerId returns every model; otherwise only models whose ManufacturerId
        /// matches are returned.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> Models(int? manufacturerId)
        {

            var res = _context.Models.AsQueryable();
            if (manufacturerId != null)
            {
                res = res.Where(models => models.ManufacturerId == manufacturerId);
            }

            var result = await res.ToListAsync();
            return Ok(result);
        }


        [HttpGet]

        //‍ ‍ ‍ ‍توسط مدل سال تولید را به دست می آوریم
        public async Task<IActionResult> YearOfConstructions(int? modelId)
        {
            // Without modelId, the years of all models come back together.
            var res = _context.YearOfConstructions.AsQueryable();
            if (modelId != null)
            {
                res = res.Where(y => y.ModelId == modelId);
            }

            var result = await res.ToListAsync();
            return Ok(result);
        }


        [HttpGet]

        //‍ ‍ ‍ ‍توسط سال تولید مدل های مختلف را به دست می آوریم
        public async Task<IActionResult> ModelDiversities(int? YearId)
        {
            // YearId is compared with CarYearId; a null value skips the filter and returns every
            // variant.
            var res = _context.ModelDiversities.AsQueryable();
            if (YearId != null)
            {
                res = res.Where(m => m.CarYearId == YearId);
            }

            var result = await res.ToListAsync();
            return Ok(result);
        }


        [HttpGet]
        public async Task<IActionResult> GetCar(int? brandId, int? modelId, int? typeId,string query)
        {
            var res = _context.Cars.AsQueryable();
            // Filters combine with AND: query "206" with brandId 3 keeps only cars whose Title
            // contains "206" and whose BrandId is 3, and an empty query is ignored.
            if (!string.IsNullOrEmpty(query))
            {
                res = res.Where(c => c.Title.Contains(query));
            }
            if (brandId != null)
            {
                res = res.Where(c => c.BrandId == brandId);
            }
            if (modelId != null)
            {
                res = res.Where(c => c.ModelId == modelId);
            }
            if (typeId != null)
            {
                res = res.Where(c => c.CarTypeId == typeId);
            }

            var result = await res.ToListAsync();
            return Ok(result);
        }


        [HttpGet]

        public async Task<IActionResult> SearchCar(long minPrice, long maxPrice, string type, int year, Domain.Entities.Cars.DefType? defType)
        {
            var res = _context.Cars.AsQueryable();
            // type must equal BodyTypeEnglish exactly; unlike the title search in GetCar, there is
            // no partial match.
            if (!string.IsNullOrEmpty(type))
            {
                res = res.Where(c => c.BodyTypeEnglish == type);
            }
            // The price range applies only when both bounds are non-zero, so minPrice 0 with
            // maxPrice 500 applies no price filter at all; a year of 0 likewise means any year.
            if (minPrice != 0 && maxPrice != 0)
            {
                res = res.Where(c => c.Price >= minPrice && c.Price <= maxPrice);
            }
            if (defType != null)
            {
                res = res.Where(c => c.DefType == defType);
            }
            if (year != 0)
            {
                res = res.Where(c => c.Year == year);
            }
            var result = await res.ToListAsync();
            return Ok(result);
        }
        #endregion Methode
    }
}
