/*
 * Input shapes for buy, sell and expert-report requests, each with its entity's fields minus Id,
 * user id and creation time. CarRequestResponse returns a Price together with the URL held in
 * GetWayUrl.
 */
namespace RalroVan.Domain.ViewModels.CarRequest;

public class CarRequestResponse
{
    /// <summary>
    /// A long, like the entity prices, so amounts are whole numbers.
    /// </summary>
    public long Price { get; set; }
    public string GetWayUrl { get; set; }
}

public class RequestForBuyCarViewModel
{
    public string FullName { get; set; }
    public string PhoneNumber { get; set; }
    public int CityId { get; set; }
    public int ModelId { get; set; }
    public int ModelDiversityId { get; set; }
    /// <summary>
    /// Lower-case minPrice, the same name RequestForBuyCar stores.
    /// </summary>
    public long minPrice { get; set; }
}

public class RequestForSellCarViewModel
{
    public string FullName { get; set; }
    public string PhoneNumber { get; set; }
    public int CityId { get; set; }
    public int ModelId { get; set; }
    public int ModelDiversityId { get; set; }
    public int OperationCount { get; set; }
    public int SellPackageId { get; set; }
}

public class RequestForCarExpertReportViewModel
{
    public string FullName { get; set; }
    public string PhoneNumber { get; set; }
    public int CityId { get; set; }
    public string AddressDetail { get; set; }
    public int ModelId { get; set; }
    public int ModelDiversityId { get; set; }
}
