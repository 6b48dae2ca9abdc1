/*
 * Fetches an external car-price web page for the requested brand, model, year, type and condition.
 * It scrapes the current, maximum and minimum prices and a table of prices for other types out of
 * the HTML, and returns them as a CalculateCarPriceViewModel. Request fields pass through
 * EscapeComponent into the URL, and XPath queries then pick nodes by exact class names, so the
 * result depends on that page's markup.
 */
using HtmlAgilityPack;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalroVan.Domain.ViewModels.CalculatePrice;

namespace RalroVan.WebSite.Controllers.Api
{
    [ApiController]
    [Route("api/[controller]/[action]")]
    [ApiExplorerSettings(IgnoreApi = false)]
    [AllowAnonymous]

    public class CalculateCarPriceController : ControllerBase
    {
        #region Api

        // با آدرس ذیل اطلاعات را جدول می کنیم
        // /www.hamrah-mechanic.com/carprice/پژو/پژو-206/1397/9/ <<==

        [HttpGet]
        public async Task<IActionResult> ShowPrice([FromQuery] ShowPriceRequest request)
        {
            if (ModelState.IsValid)
            {
                // A new loader with cookies enabled is built for every request.
                HtmlWeb web = new HtmlWeb()
                {
                    UseCookies = true

                };
                // Every path segment and query value goes through EscapeComponent, so a brand
                // containing a space becomes %20 and a null field becomes an empty segment; the
                // colour parameter is always fixed to white.
                var document = web.Load("https://www.hamrah-mechanic.com/carprice/" + EscapeComponent(request.Brand) + "/" + EscapeComponent(request.Model) + "/" + EscapeComponent(request.Year) + "/" + EscapeComponent(request.TypeId) + "/?bodycondition=" + EscapeComponent(request.Bodycondition) + "&clr=ColorWhite" + "&replacedparts=" + EscapeComponent(request.Replacedparts) + "&kilometer=" + EscapeComponent(request.Kilometer));

                var currentPrice = document.DocumentNode.SelectSingleNode("//span[@class='carprice-info_car-info__price-number__LW3Uc']")?.InnerText;
                // A missing current-price span means no result for these parameters, and the
                // action answers 404 before any other node is read.
                if (currentPrice == null)
                {
                    return NotFound();
                }

                // Both bounds come from the same class: the first matching strong element is taken
                // as the maximum and the last as the minimum, so their order on the page decides
                // which is which.
                var maxPrice = document.DocumentNode.SelectNodes("//strong[@class='carprice-info_price__number__F1wHU']").First().InnerText;
                var minPrice = document.DocumentNode.SelectNodes("//strong[@class='carprice-info_price__number__F1wHU']").Last().InnerText;

                // سایر قیمت ها
                var otherPrice = document.DocumentNode.SelectSingleNode("//table[@class='priceList_table__ThTF6']").ChildNodes;
                // The first child of the price table holds the rows. Each row is read by position:
                // cell 0's first child gives the name at child 0 and the type at child 1, and cell
                // 1's nested first child gives the price. Any change in that nesting shifts these
                // indices.
                var otherPrices = otherPrice.First().ChildNodes;

                var objectResult = new CalculateCarPriceViewModel()
                {
                    CurrentPrice = currentPrice,
                    MaxPrice = maxPrice,
                    MinPrice = minPrice,
                    AnotherTypesList = new List<AnotherTypes>()
                };

                foreach (var item in otherPrices)
                {

                    objectResult.AnotherTypesList.Add(new AnotherTypes()
                    {
                        Name = item.ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerText,
                        TypeName = item.ChildNodes[0].ChildNodes[0].ChildNodes[1].InnerText,
                        Price = item.ChildNodes[1].ChildNodes[0].ChildNodes[0].InnerText
                    });
                }
                return Ok(objectResult);
            }

            return BadRequest();

        }

        /// <summary>
        /// Converts any value to text and percent-encodes it for a URL; null or empty gives an
        /// empty string, while a year of 1397 becomes "1397" unchanged.
        /// </summary>
        private static string EscapeComponent(object value)
        {
            var text = Convert.ToString(value);
            return string.IsNullOrEmpty(text) ? string.Empty : Uri.EscapeDataString(text);
        }

        #endregion
    }
}
