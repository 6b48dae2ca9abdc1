/*
 * Lists the available cooperation types and stores cooperation requests sent from a form. Each
 * incoming CooperationApiRequest is mapped field by field onto a new CooperationRequest entity.
 */
using RalroVan.Common.Dto;
using RalroVan.Domain.Entities.cooperation;
using RalroVan.Domain.ViewModels.CooperationsRequest;
using RalroVan.Persistence.Context;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;

namespace RalroVan.WebSite.Controllers.Api
{
    [Route("api/[controller]/[action]")]
    [ApiExplorerSettings(IgnoreApi = false)]
    [ApiController]
    public class CooperationController : ControllerBase
    {
        #region Fields

        private readonly DataBaseContext _context;

        #endregion Fields

        #region Ctor

        public CooperationController(DataBaseContext context)
        {
            _context = context;
        }

        #endregion Ctor

        #region Methode
        [HttpGet]
        public IActionResult GetCooperationType()
        {
            var res = _context.CooperationTypes.ToList();
            return Ok(res);
        }



        [HttpPost]
        public IActionResult SubmitCooperationRequest(CooperationApiRequest request)
        {
            // Invalid input gets a 400 with no body; valid input is saved at once with SaveChanges
            // before the success message is returned.
            if (ModelState.IsValid)
            {
                try
                {
                    // Only the city, type, name, family, phone and description fields are copied;
                    // nothing else on the entity is set here.
                    var cooperation = new CooperationRequest
                    {
                        CityId = request.CityId,
                        CooperationTypeId = request.CooperationTypeId,
                        Description = request.Description,
                        Family = request.Family,
                        PhoneNumber = request.PhoneNumber,
                        Name = request.Name
                    };
                    _context.CooperationRequests.Add(cooperation);
                    _context.SaveChanges();
                    return Ok(new ResultDto()
                    {
                        Message = "کاربر گرامی درخواست شما ثبت شد",
                        IsSuccess = true
                    });
                }
                catch (Exception e)
                {
                    // Failures are written to the console and then rethrown, so the caller sees
                    // the original exception rather than a ResultDto.
                    Console.WriteLine(e);
                    throw;
                }
            }

            return BadRequest();
        }


        #endregion Methode
    }
}
