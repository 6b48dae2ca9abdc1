/*
 * Serves anonymous read-only endpoints over approved ads from the database context. GetAds builds
 * one filtered and sorted query from the query-string parameters, pages it and maps each ad to a
 * carousel item. GetAd returns a single approved ad with its images and city. GetLastAd lists
 * every approved ad, newest first, and calls GetFeatureImageSrc per ad to build an absolute image
 * URL from the current request's scheme and host.
 */
using RalroVan.Common;
using RalroVan.Domain.Dtoes;
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.Cars;
using RalroVan.Domain.ViewModels.Ad;
using RalroVan.Persistence.Context;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace RalroVan.WebSite.Controllers.Api;

/// <summary>
///wiki
/// آگهی ها
/// </summary>
[AllowAnonymous]
[ApiExplorerSettings(IgnoreApi = false)]
[ApiController]
[Route("api/[controller]/[action]")]
public class AdsController : ControllerBase
{
    private readonly DataBaseContext _context;

    public AdsController(DataBaseContext context)
    {
        _context = context;
    }
    /// <summary>
    ///wiki
    /// Get ads method
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    [HttpGet()]
    public IActionResult GetAds([FromQuery]AdApiQueryParam request)
    {
        // Only approved ads are ever listed; the includes load the year, images and city that the
        // filters and the projection below read.
        var query = _context.Ads.Include(c=>c.YearOfConstruction).Include(c=>c.Images).Include(c=>c.City)
            .Where(c=>c.AdStatus == AdStatus.Approved);

        if (!string.IsNullOrEmpty(request.Query))
        {
            query = query.Where(c => c.Title.Contains(request.Query));
        }
        // Each filter narrows the query only when its parameter is given, so an empty request
        // returns every approved ad.
        if (request.CityId != null)
        {
            query = query.Where(c => c.CityId == request.CityId);
        }
        if (request.DefType != DefType.Default)
        {
            query = query.Where(c => c.DefType == request.DefType);
        }

        if (request.MaxPrice != null)
        {
            // The range filter applies only when MaxPrice is set; a missing MinPrice counts as 0.
            query = query.Where(c => c.Price >=(request.MinPrice ?? 0) && c.Price <=request.MaxPrice);
        }
        if (request.MaxOperation != null)
        {
            // Like the price filter, the mileage and year ranges apply only when the maximum is
            // set, with a missing minimum treated as 0.
            query = query.Where(c => c.Operation >= (request.MinOperation ?? 0) && c.Operation <=request.MaxOperation);
        }
        if (request.MaxYearOfCarProduction != null)
        {
            query = query.Where(c => c.YearOfConstruction.CarYear >= (request.MinYearOfCarProduction ?? 0) &&
                                     c.YearOfConstruction.CarYear <= request.MaxYearOfCarProduction);
        }

        // A Sort value that matches no case adds no ordering, and the database decides the order
        // of rows before paging.
        switch (request.Sort)
        {
            case SortType.LastTimeUpdate:
                query=query.OrderByDescending(c=>c.CreatedDate);
                break;
            case SortType.LastTimeAdded:
                query=query.OrderByDescending(c=>c.CreatedDate);
                break;
            case SortType.TheCheapest:
                query=query.OrderBy(c=>c.Price);
                break;
            case SortType.TheMostExpensive:
                query=query.OrderByDescending(c=>c.Price);
                break;
        }
        
        // AsEnumerable runs the filtered, sorted query and pulls every matching row into memory,
        // where ToPaged slices page request.Page of Constant.PageSize items and reports the total
        // through rowsCount.
        var res = new PaginationListDto<AdCarouselItemViewModel>
        {
            CurrentPage = request.Page,
            Data = query.AsEnumerable().ToPaged(request.Page,Constant.PageSize,out var rowsCount).Select(c=> new AdCarouselItemViewModel
            {
                Price = c.Price,
                DocType = c.DocType,
                City = c.City.Name,
                Id = c.Id,
                Operation = c.Operation,
                Image =$"{Request.Scheme}://{Request.Host}/Media/Ads/"+ (c.Images.FirstOrDefault(ad=>ad.IsDefaultImage)?.ImageName ?? "default.png"),
                Title = c.Title,
                DefType = c.DefType.ToString(),
            }).ToList(),
            RowsCount = rowsCount,
        };
        return Ok(res);
    }

    /// <summary>
    ///wiki
    ///get ad method
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    [HttpGet]
    public async Task<ActionResult> GetAd(int id)
    {
        // An ad that exists but is not approved is treated the same as a missing one and yields
        // 404.
        var res=await _context.Ads.Include(c => c.Images).Include(c=>c.City)
            .FirstOrDefaultAsync(c => c.Id == id && c.AdStatus == AdStatus.Approved);
        if (res==null)
        {
            return NotFound();
        }

        // The entity itself is returned, with its included images and city.
        return Ok(res);
    }
    /// <summary>
    ///wiki
    /// last ad method
    /// </summary>
    /// <returns></returns>

    [HttpGet]
    public async Task<ActionResult> GetLastAd()
    {
        // The ads are loaded first and projected in memory, where GetFeatureImageSrc issues one
        // AdImages query per returned ad.
        var res=(await _context.Ads.Include(c => c.Images).Include(c=>c.ModelDiversity).ThenInclude(c=>c.Cars)
            .Include(c=>c.City).Where(c=>c.AdStatus == AdStatus.Approved).OrderByDescending(c=>c.CreatedDate)
            .ToListAsync()).Select(c => new AdApiViewModel
            {
                Title = c.Title,
                Image = GetFeatureImageSrc(c.Id),
                DocType = c.DocType,
                ModelName = c.ModelDiversity.Cars?.Name,
                City = c.City!.Name,
                IsConfidential = c.Price == 1,
                Id = c.Id,
                Operation = c.Operation, 
                CreatedDate = c.CreatedDate,
                Price = c.Price,
            }).ToList();
        if (res==null)
        {
            return NotFound();
        }

        return Ok(res);
    }

    /// <summary>
    /// Returns the URL of the ad's image flagged as default, or of default.png under the same media
    /// path when none is flagged.
    /// </summary>
    private string GetFeatureImageSrc(int id)
    {
        var image = _context.AdImages.FirstOrDefault(c => c.AdId == id && c.IsDefaultImage);
        if (image != null)
        {
            return $"{Request.Scheme}://{Request.Host}/Media/Ads/" + image.ImageName;
        }

        return $"{Request.Scheme}://{Request.Host}/Media/Ads/default.png";
    }
}
