/*
 * Shapes for a price estimate. ShowPriceRequest takes the car and its condition as text fields.
 * CalculateCarPriceViewModel returns the current, highest and lowest prices, plus a list of other
 * types and their prices, all as strings.
 */
namespace RalroVan.Domain.ViewModels.CalculatePrice;

public class ShowPriceRequest
{
    public string Brand { get; set; }
    public string Model { get; set; }
    public string Year { get; set; }
    public string TypeId { get; set; }
    public string Bodycondition { get; set; }
    public string Replacedparts { get; set; }
    public string Kilometer { get; set; }
}

public class CalculateCarPriceViewModel
{
    public string CurrentPrice { get; set; }
    public string MaxPrice { get; set; }
    public string MinPrice { get; set; }
    public List<AnotherTypes> AnotherTypesList { get; set; }
}

public class AnotherTypes
{
    public string Name { get; set; }
    public string TypeName { get; set; }
    public string Price { get; set; }
}
