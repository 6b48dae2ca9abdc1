/*
 * Admin CRUD for awards: it lists, creates and edits records whose image goes through
 * ISaveFileService into the Awards folder, and it toggles IsActive. Create and Edit copy the view
 * model field by field onto the Award entity and call SaveChanges synchronously. Any exception in
 * that block, including one from the upload, becomes a model-level error and redisplays the form.
 * The Edit pair splits the image in two: Image is the stored name shown by the GET, and ImageName
 * is an optional new upload read by the POST.
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common.Services.SaveFile;
using RalroVan.Domain.Entities.Awards;
using RalroVan.Domain.ViewModels.AwardViewModels;
using Microsoft.AspNetCore.Mvc;

namespace RalroVan.WebSite.Areas.AdminCP.Controllers;

[Area("AdminCP")]
[ApiExplorerSettings(IgnoreApi = true)]
public class AwardsController : Controller
{
    private readonly IDataBaseContext _context;
    private readonly ISaveFileService _saveFileService;

    public AwardsController(IDataBaseContext context, ISaveFileService saveFileService)
    {
        _context = context;
        _saveFileService = saveFileService;
    }

    // GET: Awards
    public ActionResult Index()
    {
        var awards = _context.Awards.ToList();
        return View(awards);
    }


    // GET: Awards/Create
    public ActionResult Create()
    {
        return View();
    }

    // POST: Awards/Create
    [HttpPost]
    [ValidateAntiForgeryToken]
    public ActionResult Create(CreateAwardViewModel model)
    {
        if (ModelState.IsValid)
        {
            try
            {
                // The entity's ImageName is whatever name UploadFile returns, not the uploaded
                // file's own name, and CreatedTime uses server local time.
                var newAward = new Award
                {
                    CreatedTime = DateTime.Now,
                    Description = model.Description,
                    DiscountPriceType = model.DiscountPriceType,
                    DiscountType = model.DiscountType,
                    Name = model.Name,
                    RequirementPoint = model.RequirementPoint,
                    Value = model.Value,
                    ImageName = _saveFileService.UploadFile(new SaveFileServiceRequest
                    {
                        File = model.ImageName,
                        FolderName = "Awards",
                    })
                };
                _context.Awards.Add(newAward);
                _context.SaveChanges();
                return RedirectToAction("Index");
            }
            catch
            {
                // Using string.Empty as the key makes this a model-wide error rather than one tied
                // to a field.
                ModelState.AddModelError(string.Empty, "The award was not saved.");
                return View(model);
            }
        }

        return View(model);
    }


    // GET: Awards/Edit/5
    public ActionResult Edit(int id)
    {
        var award = _context.Awards.Find(id);
        if (award == null)
            return NotFound();

        var model = new EditAwardViewModel
        {
            Description = award.Description,
            DiscountPriceType = award.DiscountPriceType,
            DiscountType = award.DiscountType,
            Image = award.ImageName,
            Name = award.Name,
            RequirementPoint = award.RequirementPoint,
            Value = award.Value
        };


        return View(model);
    }

    // POST: Awards/Edit/5
    [HttpPost]
    [ValidateAntiForgeryToken]
    public ActionResult Edit(EditAwardViewModel model, [FromQuery] int id)
    {
        if (ModelState.IsValid)
        {
            try
            {
                // The id comes from the query string, not the form, so the posted model carries no
                // key of its own.
                var award = _context.Awards.Find(id);
                if (award == null)
                    return NotFound();

                award.Description = model.Description;
                award.DiscountPriceType = model.DiscountPriceType;
                award.DiscountType = model.DiscountType;
                award.Name = model.Name;
                award.RequirementPoint = model.RequirementPoint;
                award.Value = model.Value;
                // A null upload keeps the current image. Otherwise the old name is passed as
                // OldFileName, and the field takes the new name the service returns.
                if (model.ImageName != null)
                    award.ImageName = _saveFileService.UploadFile(new SaveFileServiceRequest
                    {
                        File = model.ImageName,
                        FolderName = "Awards",
                        OldFileName = award.ImageName
                    });
                _context.SaveChanges();
            }
            catch
            {
                ModelState.AddModelError(string.Empty, "The award was not saved.");
                return View(model);
            }
        }

        // Both a successful save and an invalid model end here, redisplaying the edit form instead
        // of redirecting.
        return View(model);
    }

    [HttpPost]
    public ActionResult ChangeStatus([FromBody] int id)
    {
        // With [FromBody] on an int, the request body is a bare number such as 5 rather than a
        // form field.
        var award = _context.Awards.Find(id);
        if (award == null)
            return NotFound();
        // Each call flips the flag, so posting the same id twice restores the original state.
        award.IsActive = !award.IsActive;
        _context.SaveChanges();

        return RedirectToAction("Index");
    }
}
