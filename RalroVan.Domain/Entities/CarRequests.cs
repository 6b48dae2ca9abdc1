/*
 * Stored requests to buy or sell a car. Each holds contact details, the user's id, the city, model
 * and diversity as plain ids with no navigations, and a creation time. A buy request adds
 * minPrice; a sell request adds an operation count and a SellPackageId.
 */
namespace RalroVan.Domain.Entities.CarRequests;

public class RequestForBuyCar
{
    public int Id { get; set; }
    public string UserId { get; set; }
    public string FullName { get; set; }
    public string PhoneNumber { get; set; }
    public int CityId { get; set; }
    public int ModelId { get; set; }
    public int ModelDiversityId { get; set; }
    public long minPrice { get; set; }
    public DateTime CreatedDate { get; set; }
}

public class RequestForSellCar
{
    public int Id { get; set; }
    public string UserId { get; set; }
    public string FullName { get; set; }
    public string PhoneNumber { get; set; }
    public int CityId { get; set; }
    public int ModelId { get; set; }
    public int ModelDiversityId { get; set; }
    public int OperationCount { get; set; }
    public int SellPackageId { get; set; }
    public DateTime CreatedDate { get; set; }
}
