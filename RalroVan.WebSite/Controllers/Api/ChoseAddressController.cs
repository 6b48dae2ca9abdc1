/*
 * Serves every province with its cities loaded through Include, so one call returns the whole
 * two-level address tree used to pick a location.
 */
using RalroVan.Persistence.Context;
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using RalroVan.Domain.Entities.GeographicalInformation;
using Microsoft.EntityFrameworkCore;

namespace RalroVan.WebSite.Controllers.Api
{
    [Route("api/[controller]/[action]")]
    [ApiExplorerSettings(IgnoreApi = false)]
    [ApiController]
    public class ChoseAddressController : ControllerBase
    {
        #region Fields

        private readonly DataBaseContext _context;

        #endregion Fields

        #region Ctor

        public ChoseAddressController(DataBaseContext context)
        {
            _context = context;
        }

        #endregion Ctor

        #region Methode
        /// <summary>
        /// Clients may cache the response for 150 seconds, so changes to provinces or cities can
        /// take that long to show.
        /// </summary>
        [HttpGet]
        [ResponseCache(Duration = 150)]

        public IActionResult GetAllProvinces()
        {
            var res = _context.Provinces
                .Include(c => c.Cities).ToList();
            return Ok(res);
        }
        #endregion Methode
    }
}
