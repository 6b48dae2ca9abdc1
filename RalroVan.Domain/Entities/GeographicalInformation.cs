/*
 * Provinces own their cities through City.ProvinceId, so adding a Province with Cities inserts
 * both.
 */
namespace RalroVan.Domain.Entities.GeographicalInformation;

public class Province
{
    public int Id { get; set; }
    public string Name { get; set; }
    public ICollection<City> Cities { get; set; }
}

public class City
{
    public int Id { get; set; }
    public string Name { get; set; }
    public int ProvinceId { get; set; }
}
