/*
 * Scrapes car price groups from a public price listing page with HtmlAgilityPack, stores them
 * through the database context and serves them back. SetPrice walks the markup by fixed child
 * positions, saving each CarPrice and then its CarPriceItem rows. GetCarPirce returns the groups
 * with their items, and RemovePrice deletes both tables, so running SetPrice again without
 * RemovePrice adds duplicate groups.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using HtmlAgilityPack;
using RalroVan.Domain.Entities.CarPrice;
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common;
using RalroVan.Persistence.Context;

namespace RalroVan.WebSite.Controllers.Api;

[ApiController]
[Route("api/[controller]/[action]")]
[ApiExplorerSettings(IgnoreApi = false)]
public class PriceController : ControllerBase
{
    private static DateTime _createdDateTime = new DateTime();
    private static readonly List<CarPrice> _carPrices = new List<CarPrice>();
    private readonly IDataBaseContext _context;
    public PriceController(IDataBaseContext context)
    {
        _context = context;

    }
    [HttpGet]
    public async Task<ActionResult> GetCarPirce()
    {

        // Include loads each group's CarPriceItems in the same query, so the items appear in the
        // response.
        var model = await _context.CarPrices.Include(c => c.CarPriceItems).ToListAsync();

        return Ok(model);
    }
    [HttpGet("/rm-cache")]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public IActionResult RemovePrice()
    {
        // Items are removed before their parent groups, and both deletions go out in one
        // SaveChanges call; every row is loaded into memory first.
        var items = _context.CarPriceItems.ToList();
        _context.CarPriceItems.RemoveRange(items);

        var prices = _context.CarPrices.ToList();
        _context.CarPrices.RemoveRange(prices);
        _context.SaveChanges();

        return Ok("all data remove");
    }
    [HttpGet("/set-price")]
    public async Task<IActionResult> SetPrice()
    {
        var website = new HtmlWeb();
        website.UseCookies = true;

        var html = website.Load("https://bama.ir/price");
        // First throws when no element has the listing class. ChildNodes also holds the whitespace
        // text nodes between elements, so in the expected markup the odd indexes 1, 3, 5 select
        // the element nodes.
        var result = html.DocumentNode.Descendants()
            .First(n => n.HasClass("price-page-listing"))
            .ChildNodes.Where((item, index) => index % 2 != 0);

        foreach (var item in result)
        {

            // The fixed indexes mirror the page's nesting; if the markup changes, these lookups
            // throw or read the wrong node.
            var title = Utils.FixPersianTextFromWeb(item.ChildNodes[1].ChildNodes[1].ChildNodes[1].InnerText);
            var classIcon = item.ChildNodes[1].ChildNodes[3].ChildNodes[1].GetAttributeValue("class", "");
            var model = new CarPrice
            {
                Title = title,
                IconName = classIcon,
            };
            await _context.CarPrices.AddAsync(model);
            // This save makes the database assign model.Id, which every item below copies into
            // CarPriceId.
            await _context.SaveChangesAsync();

            var itemList = item.ChildNodes[3].ChildNodes.Where((item, index) => index % 2 != 0);

            model.CarPriceItems = new List<CarPriceItem>();

            foreach (var i in itemList)
            {
                var carMainItem = new CarPriceItem();
                var carName = i.ChildNodes[1].ChildNodes[1].ChildNodes;
                {
                    carMainItem.CarPriceId = model.Id;
                    carMainItem.Name = Utils.FixPersianTextFromWeb(carName[1].InnerText);
                    carMainItem.Model = Utils.FixPersianTextFromWeb(carName[3].InnerText);
                    carMainItem.Date = Utils.FixPersianTextFromWeb(carName[5].InnerText);
                }
                var carData = i.ChildNodes[1].ChildNodes[3].ChildNodes;
                {
                    carMainItem.Price = Utils.FixPersianTextFromWeb(carData[1].InnerText);
                    carMainItem.PricePercent = Utils.FixPersianTextFromWeb(carData[3].InnerText);
                    carMainItem.PriceStatus = carData[3].ChildNodes[1].GetAttributeValue("class", "");
                    carMainItem.PriceType = Utils.FixPersianTextFromWeb(carData[5].InnerText);
                }

                model.CarPriceItems.Add(carMainItem);
            }
            // This second save writes the items that were added through the tracked navigation
            // collection.
            await _context.SaveChangesAsync();
            _carPrices.Add(model);
        }
        _createdDateTime = DateTime.Now;

        return Ok("all data set");
    }
}
