/*
 * Gives admins a review queue for ads awaiting confirmation. NotConfirmedAd lists them, and
 * DetailAd shows one as a flattened DetailAd view model. The two POST actions either approve an ad
 * or flag it with a message. Every per-ad action first checks existence through CheckAdExist, then
 * loads the tracked entity and saves, and both POSTs send the admin back to the queue.
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.Message;
using RalroVan.Domain.ViewModels.Admin.Ad;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace RalroVan.WebSite.Areas.AdminCP.Controllers;

[Area("AdminCP")]
[ApiExplorerSettings(IgnoreApi = true)]
public class AdManagementController : Controller
{
    private readonly IDataBaseContext _context;

    public AdManagementController(IDataBaseContext context)
    {
        _context = context;
    }

    public IActionResult NotConfirmedAd()
    {
        // Newest first, with Images eager-loaded so the view receives them in the same query.
        var ads = _context.Ads.Where(c => c.AdStatus == AdStatus.NotConfirmed).Include(c=>c.Images).OrderByDescending(c => c.CreatedDate).ToList();
        return View(ads);
    }

    public IActionResult DetailAd(int adId)
    {
        if (!CheckAdExist(adId))
            return NotFound();

        // The projection pulls names through navigation chains such as Model.Manufacturer.Name
        // into one query, and the Id filter runs on the projected Id.
        var ad = _context.Ads.Select(c => new DetailAd
        {
            Price = c.Price, AdCategory = c.AdCategory.Name, AdStatus = c.AdStatus, City = c.City.Name, Color = c.Color, CreatedDate = c.CreatedDate, DefType = c.DefType, Description = c.Description, Id = c.Id, Model = c.Model.Name, Insurance = c.Insurance, ModelDiversity = c.ModelDiversity.CarTypeName, Operation = c.Operation, Title = c.Title, Manufacturer = c.Model.Manufacturer.Name, YearOfConstruction = c.YearOfConstruction.CarYear,Images = c.Images,
        }).First(c => c.Id == adId);
        return View(ad);
    }

    [HttpPost]
    public async Task<IActionResult> ActiveAd(int adId)
    {
        if (!CheckAdExist(adId))
            return NotFound();

        var ad = _context.Ads.First(c => c.Id == adId);
        ad.AdStatus = AdStatus.Pending;
        // Approval moves the ad to Pending and gives it an expiry ten days from the server's local
        // time.
        ad.ExpireTime = DateTime.Now.AddDays(10);
            await _context.SaveChangesAsync();

        return RedirectToAction(nameof(NotConfirmedAd));
    }

    [HttpPost]
    public async Task<IActionResult> SetProblem(int adId, string message)
    {
        if (!CheckAdExist(adId))
            return NotFound();

        var ad = _context.Ads.First(c => c.Id == adId);
        ad.AdStatus = AdStatus.Problem;
        // The reason is stored as a separate AdStatusMessage marked Sent, saved in the same
        // SaveChangesAsync as the status change.
        _context.AdStatusMessages.Add(new AdStatusMessage
        {
            Message = message,
            AdId = adId,
            Status = MessageStatus.Sent,
        });

        await _context.SaveChangesAsync();
        return RedirectToAction(nameof(NotConfirmedAd));
    }

    private bool CheckAdExist(int adId) => _context.Ads.Any(c => c.Id == adId);
}
