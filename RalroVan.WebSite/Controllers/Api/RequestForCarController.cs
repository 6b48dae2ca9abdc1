/*
 * Takes authenticated users' requests to buy or sell a car and turns each into a payable order.
 * Both actions save the request, credit the user's points, derive a fee from the matching car's
 * price, and record an unpaid UserOrder through SetRequestOrder. The gateway service then returns
 * a token whose trans_id is placed into the returned gateway URL. Failures still answer with HTTP
 * 200 and IsSuccess false in the body.
 */
using RalroVan.Common;
using RalroVan.Common.Dto;
using RalroVan.Domain.Entities.CarRequests;
using RalroVan.Domain.Entities.Orders;
using RalroVan.Domain.Entities.User;
using RalroVan.Domain.ViewModels.CarRequest;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using RalroVan.Persistence.Context;
using RalroVan.Application.Services.PaymentGateway;
using Microsoft.EntityFrameworkCore;
using RalroVan.Application.Interfaces.Context;

namespace RalroVan.WebSite.Controllers.Api
{
    [Route("api/[controller]/[action]")]
    [ApiExplorerSettings(IgnoreApi = false)]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class RequestForCarController : Controller
    {
        private readonly DataBaseContext _context;
        private readonly UserManager<UserApp> _userManager;
        private readonly IPaymentGatewayService _payment;
        public RequestForCarController(
            DataBaseContext context,
            UserManager<UserApp> userManager,
            IPaymentGatewayService payment
        )
        {
            _context = context;
            _userManager = userManager;
            _payment = payment;
        }
        [HttpPost]
        public async Task<IActionResult> RequestBuyCar(RequestForBuyCarViewModel request)
        {
            ResultDto<CarRequestResponse> result = new();
            if (ModelState.IsValid)
            {
                RequestForBuyCar requestForBuy = new RequestForBuyCar()
                {
                    minPrice = request.minPrice,
                    CityId = request.CityId,
                    CreatedDate = DateTime.Now,
                    FullName = request.FullName,
                    ModelDiversityId = request.ModelDiversityId,
                    PhoneNumber = request.PhoneNumber,
                    UserId = Utils.GetUserId(User),
                    ModelId = request.ModelId,
                };
               
                // The request is only tracked at this point; it is written by the SaveChangesAsync
                // below, so the not-found return leaves it unsaved by this call.
                _context.RequestsForBuyCar.Add(requestForBuy);

                // The car is matched by its CarTypeId against the request's ModelDiversityId, and
                // the first match is taken when several cars share it.
                var car = await _context.Cars.FirstOrDefaultAsync(c => c.CarTypeId == request.ModelDiversityId);
                if (car == null)
                {
                    result.IsSuccess = false;
                    result.Message = Constant.NotFoundResult;
                    return Ok(result);
                }

                var user = await _userManager.FindByIdAsync(Utils.GetUserId(User));
                // The point reward comes from the first Units row; First throws when that table is
                // empty.
                user.Point += _context.Units.First().BuyRequest;
                await _userManager.UpdateAsync(user);
                // This save must come before SetRequestOrder, because it gives requestForBuy the
                // database Id that the order keeps as RelatedId.
                await _context.SaveChangesAsync();

                var price = CalculatePrice(car.Price);
                var payment = await SetRequestOrder(OrderType.UseForBuyCar, price, requestForBuy.Id, "https://portal.example/");
                result.Message = "عملیات با موفقیت انجام شد";
                result.IsSuccess = true;
                result.Data = new CarRequestResponse()
                {
                    Price = price,
                    GetWayUrl = $"https://nextpay.org/nx/gateway/payment/{payment.trans_id}"
                };
                return Ok(result);
            }
            // Invalid input reports only the first error of the first model state entry.
            result.Message = ModelState.First().Value.Errors.First().ErrorMessage;
            result.IsSuccess = false;
            return Ok(result);
        }
        [HttpPost]
        public async Task<IActionResult> RequestSellCar(RequestForSellCarViewModel request)
        {

            if (ModelState.IsValid)
            {
                RequestForSellCar sellRequest = new RequestForSellCar()
                {
                    CityId = request.CityId,
                    FullName = request.FullName,
                    CreatedDate = DateTime.Now,
                    OperationCount = request.OperationCount,
                    ModelDiversityId = request.ModelDiversityId,
                    UserId = Utils.GetUserId(User),
                    PhoneNumber = request.PhoneNumber,
                    SellPackageId = request.SellPackageId,
                    ModelId = request.ModelId,
                };
                
                _context.RequestsForSellCar.Add(sellRequest);
                var car = await _context.Cars.FirstOrDefaultAsync(c => c.CarTypeId == request.ModelDiversityId);
                if (car == null)
                {
                    return Ok(new ResultDto() { Message = "Not found", IsSuccess = false });
                }
                var user = await _userManager.FindByIdAsync(Utils.GetUserId(User));
                user.Point += _context.Units.First().BuyRequest;
                await _userManager.UpdateAsync(user);
                await _context.SaveChangesAsync();

                var price = CalculatePrice(car.Price);
                // This follows the same flow as the buy request, but the order is typed
                // UseForSellCar and given a relative callback path.
                var payment = await SetRequestOrder(OrderType.UseForSellCar, price, sellRequest.Id, "/");
                return Ok(new ResultDto<CarRequestResponse>()
                {
                    Message = "عملیات با موفقیت انجام شد",
                    IsSuccess = true,
                    Data = new CarRequestResponse()
                    {
                        Price = price,
                        GetWayUrl = $"https://nextpay.org/nx/gateway/payment/{payment.trans_id}"
                    }
                });
            }
            // Unlike RequestBuyCar, validation errors here return a fixed message instead of the
            // field error.
            return Ok(new ResultDto() { Message = "Error Happend", IsSuccess = false });
        }

        /// <summary>
        /// The fee is a fifth of one percent, computed in integer steps: 1,234,567 gives onePercent
        /// 12,345 and then 2,469, and any price under 500 yields 0.
        /// </summary>
        private long CalculatePrice(long price)
        {
            var onePercent = price / 100;
            return onePercent / 5;
        }
        /// <summary>
        /// The order starts with IsFinally false and is saved first so that order.Id exists; that
        /// Id is then sent to the gateway as OrderId along with the price and callback URL.
        /// </summary>
        private async Task<PaymentGatewayResponse> SetRequestOrder(OrderType type, long price, int relatedId, string callBackUrl)
        {
            UserOrder order = new UserOrder()
            {
                CreatedDate = DateTime.Now,
                IsFinally = false,
                OrderType = type,
                Price = price,
                UserId = Utils.GetUserId(User),
                RelatedId = relatedId
            };
            await _context.UserOrders.AddAsync(order);
            await _context.SaveChangesAsync();
            return await _payment.GetPaymentToken(new PaymentRequest()
            {
                Price = price,
                OrderId = order.Id,
                CallBackUrl = callBackUrl
            });
        }

        private async Task<UserApp> GetCurrentUser()
        {
            return await _userManager.FindByNameAsync(User.Claims.First().Value);
        }
    }
}
