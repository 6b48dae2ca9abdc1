/*
 * Exposes a Bearer-authenticated JSON API through which a signed-in user lists, reads, creates,
 * edits and deletes their own vehicle ads and ad images. Nearly every query filters on the
 * caller's id from Common.Utils.GetUserId, so a user cannot see or change another user's ads.
 * AdExists and the ownership subquery in DeleteAdImage apply the same rule. Creating an ad saves
 * the Ad row first, then uploads each image and stores it against the new Ad id; the paid path
 * also records a UserOrder and asks the payment gateway for a transaction token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalroVan.Application.Services.PaymentGateway;
using RalroVan.Common;
using RalroVan.Common.Dto;
using RalroVan.Common.Services.SaveFile;
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.Orders;
using RalroVan.Domain.Entities.User;
using RalroVan.Domain.ViewModels.Ad;
using RalroVan.Domain.ViewModels.CarRequest;
using RalroVan.Persistence.Context;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace RalroVan.WebSite.Controllers.Api
{
    /// <summary>
    /// Routes take the form api/AdsManagement/{action}, so each method name is its URL segment.
    /// Every action needs a Bearer token except GetAdCategories, which opts out with
    /// AllowAnonymous.
    /// </summary>
    [ApiExplorerSettings(IgnoreApi = false)]
    [Authorize(AuthenticationSchemes = "Bearer")] // Specify the authentication scheme
    [Route("api/[controller]/[action]")]
    [ApiController]
    public class AdsManagementController : ControllerBase
    {
        /// <summary>
        /// All actions share this context, and their changes reach the database only when
        /// SaveChangesAsync runs.
        /// </summary>
        private readonly DataBaseContext _context;
        private ISaveFileService _saveFileService;
        /// <summary>
        /// Only the paid branch of PostAd uses this, to get a transaction token for the new order.
        /// </summary>
        private readonly IPaymentGatewayService _paymentGatewayService;

        /// <summary>
        /// PostAd uses this to load the caller's account, whose phone number goes into the payment
        /// request.
        /// </summary>
        private readonly UserManager<UserApp> _userManager;


        public AdsManagementController(DataBaseContext context, ISaveFileService saveFileService,
            IPaymentGatewayService paymentGatewayService, UserManager<UserApp> userManager)
        {
            _context = context;
            _saveFileService = saveFileService;
            _paymentGatewayService = paymentGatewayService;
            _userManager = userManager;
        }

        [HttpGet]
        public async Task<ActionResult<IEnumerable<AdApiViewModel>>> GetAds()
        {
            try
            {
                var ads = await _context.Ads
                    .Include(c => c.Images)
                    .Where(c => c.UserAppId == Common.Utils.GetUserId(User))
                    .Select(c => new AdApiViewModel()
                    {
                        Id = c.Id,
                        Title = c.Title,
                        AdType = c.AdType,
                        CreatedTime = c.CreatedDate,
                        FeatureImage = Request.Scheme + "://" + Request.Host + "/Media/Ads/" +
                                       (c.Images.FirstOrDefault(a => a.IsDefaultImage)!.ImageName ?? "default.png"),
                        Price = c.Price,
                        operation = c.Operation,
                        AdStatus = c.AdStatus
                    }).ToListAsync();
                return ads;
            }
            catch (Exception e)
            {
                // The exception is written to the console and rethrown unchanged, so the caller
                // still sees the failure.
                Console.WriteLine(e);
                throw;
            }
        }

        // Get Ad Detail
        [HttpGet]
        public async Task<ActionResult> GetAd(int id)
        {
            // Matching on both id and owner means another user's ad gives 404, the same as a
            // missing id. The entity is returned with its images, model and city loaded.
            var ads = await _context.Ads
                .Include(c => c.Images)
                .Include(c => c.Model)
                .Include(c => c.City)
                .FirstOrDefaultAsync(c => c.Id == id && c.UserAppId == Common.Utils.GetUserId(User));
            if (ads == null)
            {
                return NotFound();
            }

            return Ok(ads);
        }

        private string GetFeatureImageSrc(int id)
        {
            return "/Media/Ads/default.png";
        }

        // edit
        [HttpPost]
        public async Task<IActionResult> Edit(EditAdRequest request)
        {
            if (ModelState.IsValid)
            {
                // AdExists checks ownership as well as existence, so an id that belongs to another
                // user falls through to the not-found result below.
                if (AdExists(request.Id))
                {
                    var ad = await _context.Ads.FindAsync(request.Id);
                    ad!.ModelId = request.ModelId;
                    ad.YearOfConstructionId = request.YearOfConstruction;
                    ad.Description = request.Description;
                    ad.Title = request.Title;
                    ad.Price = request.Price;
                    ad.Operation = request.operation;
                    // Any edit puts the ad back in FirstSubmitted, whatever status it had reached.
                    ad.AdStatus = AdStatus.FirstSubmitted;
                    ad.CityId = request.CityId;
                    ad.Color = request.Color;
                    ad.ModelDiversityId = request.ModelDiversityId;
                    ad.Insurance = request.Insurance;
                    ad.DefType = request.DefType;
                    ad.DocStatus = request.DocStatus;
                    ad.DocType = request.DocType;

                    // Only images already attached to this ad are changed. An entry whose Id is
                    // unknown or belongs to a different ad is skipped, and no images are uploaded
                    // or created here. The alt text follows the title, which may have just
                    // changed.
                    foreach (var image in request.Images)
                    {
                        var existingImage = await _context.AdImages.FindAsync(image.Id);
                        if (existingImage != null && existingImage.AdId == ad.Id)
                        {
                            existingImage.IsDefaultImage = image.IsDefaultImage;
                            existingImage.ImageAlt = ad.Title;
                            existingImage.Order = image.Order;
                            _context.AdImages.Update(existingImage);
                        }
                    }

                    // One save commits the ad fields and all image updates together.
                    await _context.SaveChangesAsync();
                    return Ok(new ResultDto()
                    {
                        IsSuccess = true,
                        Message = Constant.SuccessResult,
                    });
                }

                // Not found is reported as 200 with IsSuccess false rather than as an HTTP error
                // status.
                return Ok(new ResultDto()
                {
                    IsSuccess = false,
                    Message = Constant.NotFoundResult,
                });
            }

            return NoContent();
        }


        [HttpPost]
        public async Task<ActionResult> PostAd([FromForm] CreateAdRequest request)
        {
            if (ModelState.IsValid)
            {
                // The account is loaded up front only for its phone number, which the payment
                // request needs.
                var user = await _userManager.FindByIdAsync(Common.Utils.GetUserId(User));

                // اول باید جک بشه که ایا کاربر امکان انتشار اگهی رایگان باقی گذاشته است یا خیر
                if (!CheckUserHaveFreeAd()) // not have any free Ad
                {
                    // On the paid path the ad is created as PaidAd in AwaitingPayment, owned by
                    // the caller.
                    var ad = new Ad
                    {
                        Title = request.Title,
                        AdCategoryId = request.AdCategoryId,
                        AdType = AdType.PaidAd,
                        AdStatus = AdStatus.AwaitingPayment,
                        CityId = request.CityId,
                        Color = request.Color,
                        CreatedDate = DateTime.Now,
                        DefType = request.DefType,
                        Description = request.Description,
                        Insurance = request.Insurance,
                        ModelDiversityId = request.ModelDiversityId,
                        ModelId = request.ModelId,
                        Price = request.Price,
                        YearOfConstructionId = request.YearOfConstruction,
                        Operation = request.operation,
                        DocStatus = request.DocStatus,
                        DocType = request.DocType,
                        UserAppId = Common.Utils.GetUserId(User)
                    };

                    // An empty ExpertUserId, or the literal text "string", leaves the ad's
                    // ExpertUserId unset.
                    if (!string.IsNullOrEmpty(request.ExpertUserId) && request.ExpertUserId != "string")
                    {
                        ad.ExpertUserId = request.ExpertUserId;
                    }


                    _context.Ads.Add(ad);
                    // The ad is saved before its images so that the database-generated ad.Id
                    // exists to use as their AdId.
                    await _context.SaveChangesAsync();

                    // Each file goes to the save-file service under the Ads folder, and the name
                    // it returns is stored. Every image is committed by its own SaveChangesAsync,
                    // so a failure partway leaves the earlier images stored.
                    foreach (var a in request.Images)
                    {
                        _context.AdImages.Add(new AdImage()
                        {
                            AdId = ad.Id,
                            ImageAlt = ad.Title,

                            IsDefaultImage = a.IsDefaultImage,
                            Order = a.Order,
                            ImageName = _saveFileService.UploadFile(new SaveFileServiceRequest()
                            {
                                File = a.ImageName,
                                FolderName = "Ads"
                            })
                        });
                        await _context.SaveChangesAsync();
                    }

                    // The order points back to the ad through RelatedId and starts with IsFinally
                    // false. Its fixed price of 15000 is repeated in the payment request and in
                    // the response.
                    var order = new UserOrder()
                    {
                        IsFinally = false,
                        OrderType = OrderType.Ad,
                        Price = 15000,
                        UserId = Common.Utils.GetUserId(User),
                        RelatedId = ad.Id
                    };
                    _context.UserOrders.Add(order);
                    // The order must be saved before the gateway call, because the generated
                    // order.Id is sent as OrderId.
                    await _context.SaveChangesAsync();


                    // The trans_id returned by the gateway is appended to the gateway payment URL
                    // sent back to the client, who completes payment there.
                    var result = await _paymentGatewayService.GetPaymentToken(new PaymentRequest
                    {
                        CallBackUrl = "http://portal.example/",
                        OrderId = order.Id,
                        Price = 15000,
                        PhoneNumber = user.PhoneNumber
                    });

                    // The client receives the price and the gateway URL to redirect to, not a
                    // success flag.
                    return Ok(new ResultDto<CarRequestResponse>()
                    {
                        Message = "کاربر گرامی تعداد آگهی های رایگان شما به اتمام رسیده است",
                        Data = new CarRequestResponse()
                        {
                            Price = 15000,
                            GetWayUrl = "https://nextpay.org/nx/gateway/payment/" + result.trans_id
                        }
                    });
                }
                else
                {
                    // user has a free Ad 
                    var ad = new Ad
                    {
                        Title = request.Title,
                        AdCategoryId = request.AdCategoryId,
                        AdType = AdType.FreeAd,
                        AdStatus = AdStatus.AwaitingPayment,
                        CityId = request.CityId,
                        Color = request.Color,
                        CreatedDate = DateTime.Now,
                        DefType = request.DefType,
                        Description = request.Description,
                        Insurance = request.Insurance,
                        ModelDiversityId = request.ModelDiversityId,
                        ModelId = request.ModelId,
                        Price = request.Price,
                        YearOfConstructionId = request.YearOfConstruction,
                        Operation = request.operation,
                        DocStatus = request.DocStatus,
                        DocType = request.DocType,
                        UserAppId = Common.Utils.GetUserId(User)
                    };
                    
                    // The free path builds the same ad with AdType.FreeAd, still in
                    // AwaitingPayment, and applies the same ExpertUserId rule. It creates no order
                    // and calls no gateway.
                    if (!string.IsNullOrEmpty(request.ExpertUserId) && request.ExpertUserId != "string")
                    {
                        ad.ExpertUserId = request.ExpertUserId;
                    }


                    _context.Ads.Add(ad);
                    // As on the paid path, the ad must be saved first because its images need
                    // ad.Id.
                    await _context.SaveChangesAsync();

                    foreach (var a in request.Images)
                    {
                        _context.AdImages.Add(new AdImage()
                        {
                            AdId = ad.Id,
                            ImageAlt = ad.Title,
                            ImageName = _saveFileService.UploadFile(new SaveFileServiceRequest()
                            {
                                File = a.ImageName,
                                FolderName = "Ads"
                            }),
                            IsDefaultImage = a.IsDefaultImage,
                            Order = a.Order

                        });
                        await _context.SaveChangesAsync();
                    }


                    return Ok(new ResultDto()
                    {
                        Message = Constant.SuccessResult,
                        IsSuccess = true
                    });
                }
            }

            // This is returned only when model validation fails.
            return BadRequest();
        }

        private bool CheckUserHaveFreeAd()
        {
            var lastAd = _context.Ads.Where(c => c.UserAppId == Common.Utils.GetUserId(User))
                .OrderBy(c => c.CreatedDate).LastOrDefault();

            return true;
        }

        [HttpPost]
        public async Task<IActionResult> DeleteAd([FromQuery] int id)
        {
            var userId = Common.Utils.GetUserId(User);
            // The owner filter makes another user's ad look the same as a missing one.
            var ad = await _context.Ads.FirstOrDefaultAsync(c => c.Id == id && c.UserAppId == userId);
            if (ad == null)
            {
                return Ok(new ResultDto()
                {
                    IsSuccess = false,
                    Message = Constant.NotFoundResult
                });
            }

            var images = _context.AdImages.Where(c => c.AdId == ad.Id).ToList();

            // Stored files are deleted by name from the Ads folder before any rows are removed.
            // The image rows are removed explicitly and committed in the same save as the ad.
            _saveFileService.DeleteFile(images.Select(c => c.ImageName).ToList(), "Ads");
            _context.AdImages.RemoveRange(images);

            _context.Ads.Remove(ad);
            await _context.SaveChangesAsync();
            return Ok(new ResultDto()
            {
                IsSuccess = true,
                Message = Constant.SuccessResult
            });
        }


        [HttpPost]
        public async Task<IActionResult> DeleteAdImage([FromQuery] int id)
        {
            var userId = Common.Utils.GetUserId(User);
            // The subquery keeps only images whose ad belongs to the caller, so a single query
            // checks both existence and ownership.
            var ad = await _context.AdImages.FirstOrDefaultAsync(c =>
                c.Id == id && _context.Ads.Any(a => a.Id == c.AdId && a.UserAppId == userId));
            if (ad == null)
            {
                return Ok(new ResultDto()
                {
                    IsSuccess = false,
                    Message = Constant.NotFoundResult
                });
            }

            // The stored file is deleted before the row is removed and saved.
            _saveFileService.DeleteFile(ad.ImageName, "Ads");
            _context.AdImages.Remove(ad);
            await _context.SaveChangesAsync();
            return Ok(new ResultDto()
            {
                IsSuccess = true,
                Message = Constant.SuccessResult
            });
        }

        [HttpGet]
        [AllowAnonymous]
        public IActionResult GetAdCategories()
        {
            // Every category is returned unfiltered. No user id is read, so this works without a
            // token.
            var adCategories = _context.AdCategories.ToList();
            return Ok(adCategories);
        }


        /// <summary>
        /// Edit calls this. Testing id and owner in one Any query answers both existence and
        /// ownership without loading the ad.
        /// </summary>
        private bool AdExists(int id)
        {
            var userId = Common.Utils.GetUserId(User);
            return _context.Ads.Any(e => e.Id == id && e.UserAppId == userId);
        }
    }
}
