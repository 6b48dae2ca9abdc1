/*
 * Stores a signed-in user's request for a car expert report. Address, contact details and the
 * chosen model and variant come from the view model, and the row is tagged with the caller's user
 * id. Only callers authenticated with the Bearer scheme reach these actions.
 */
using System.Linq;
using System.Threading.Tasks;
using RalroVan.Common.Dto;
using RalroVan.Domain.Entities.ExpertCar;
using RalroVan.Domain.Entities.User;
using RalroVan.Domain.ViewModels.CarRequest;
using RalroVan.Persistence.Context;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;

namespace RalroVan.WebSite.Controllers.Api
{
    [Route("api/[controller]/[action]")]
    [ApiExplorerSettings(IgnoreApi = false)]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class ExpertReportController : ControllerBase
    {
        #region Fields

        private readonly DataBaseContext _context;
        private readonly UserManager<UserApp> _userManager;

        #endregion

        #region Ctor

        public ExpertReportController(DataBaseContext context, UserManager<UserApp> userManager)
        {
            _context = context;
            _userManager = userManager;
        }

        #endregion

        #region Api

        [HttpPost]
        public IActionResult RequestForCarExpertReport(RequestForCarExpertReportViewModel request)
        {
            if (ModelState.IsValid)
            {
                // UserAppId is taken from the authenticated principal through
                // Common.Utils.GetUserId, not from the request body.
                _context.RequestCarExpertReports.Add(new RequestForCarExpertReport()
                {
                    CityId = request.CityId,
                    AddressDetail = request.AddressDetail,
                    FullName = request.FullName,
                    ModelDiversityId = request.ModelDiversityId,
                    PhoneNumber = request.PhoneNumber,
                    UserAppId = Common.Utils.GetUserId(User),
                    ModelId = request.ModelId
                });
                // The row is saved before the success result is built, so a database failure
                // surfaces as an exception rather than a ResultDto.
                _context.SaveChanges();
                return Ok(new ResultDto()
                {IsSuccess = true,
                Message = "اطلاعات با موفقیت ذخیره شد"});
            }
            return Ok();
        }
        /// <summary>
        /// Looks the user up by the value of the first claim on the principal, so it depends on
        /// that claim holding the user name.
        /// </summary>
        private async Task<UserApp> GetCurrentUser()
        {
            return await _userManager.FindByNameAsync(User.Claims.First().Value);
        }

        #endregion
    }
}
