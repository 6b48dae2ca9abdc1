/*
 * DetailAd is one ad as the admin reviews it. It holds the ad's own fields, its category, city,
 * manufacturer, model and diversity as names, its year as a number, and the AdImage rows
 * themselves.
 */
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.Cars;

namespace RalroVan.Domain.ViewModels.Admin.Ad;

public class DetailAd
{
    public int Id { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public long Price { get; set; }
    public int Operation { get; set; }
    public string Color { get; set; }
    public string Insurance { get; set; }
    public DefType DefType { get; set; }
    public AdStatus AdStatus { get; set; }
    public DateTime CreatedDate { get; set; }
    public string AdCategory { get; set; }
    public string City { get; set; }
    public string Manufacturer { get; set; }
    public string Model { get; set; }
    public string ModelDiversity { get; set; }
    public int YearOfConstruction { get; set; }
    public ICollection<AdImage> Images { get; set; }
}
