/*
 * Serves the AdminCP area's landing page by rendering its default view with no model.
 */
using Microsoft.AspNetCore.Mvc;

namespace RalroVan.WebSite.Areas.AdminCP.Controllers;

[Area("AdminCP")]
[ApiExplorerSettings(IgnoreApi = true)]
public class HomeController : Controller
{
    public IActionResult Index()
    {
        return View();
    }
}
