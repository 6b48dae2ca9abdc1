/*
 * A titled price table, with its rows attached through CarPriceItem.CarPriceId.
 */
namespace RalroVan.Domain.Entities.CarPrice;

public class CarPrice
{
    public int Id { get; set; }
    public string Title { get; set; }
    public string IconName { get; set; }
    public ICollection<CarPriceItem> CarPriceItems { get; set; }
}

public class CarPriceItem
{
    public int Id { get; set; }
    public int CarPriceId { get; set; }
    public string Name { get; set; }
    public string Model { get; set; }
    public string Date { get; set; }
    /// <summary>
    /// Price and the figures beside it are strings, so they are kept exactly as given and sort as
    /// text, not as numbers.
    /// </summary>
    public string Price { get; set; }
    public string PricePercent { get; set; }
    public string PriceStatus { get; set; }
    public string PriceType { get; set; }
}
