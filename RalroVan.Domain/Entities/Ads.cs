/*
 * Ad is a car listing. It is linked by id and navigation to its category, city, model, model
 * diversity and year of construction, and its images are AdImage rows keyed by AdId. AdStatus
 * tracks the admin's review, and AdType separates free ads from paid ones.
 */
using RalroVan.Domain.Entities.CarFilter;
using RalroVan.Domain.Entities.Cars;
using RalroVan.Domain.Entities.GeographicalInformation;

namespace RalroVan.Domain.Entities.Ads;

public class Ad
{
    public int Id { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public long Price { get; set; }
    public int Operation { get; set; }
    public string Color { get; set; }
    public string Insurance { get; set; }
    public string DocStatus { get; set; }
    public string DocType { get; set; }
    public DefType DefType { get; set; }
    public AdType AdType { get; set; }
    public AdStatus AdStatus { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime? ExpireTime { get; set; }
    public string UserAppId { get; set; }
    public string ExpertUserId { get; set; }
    public int AdCategoryId { get; set; }
    public AdCategory AdCategory { get; set; }
    public int CityId { get; set; }
    public City City { get; set; }
    public int ModelId { get; set; }
    public Model Model { get; set; }
    public int ModelDiversityId { get; set; }
    public ModelDiversity ModelDiversity { get; set; }
    public int YearOfConstructionId { get; set; }
    public YearOfConstruction YearOfConstruction { get; set; }
    /// <summary>
    /// EF Core links these through AdImage.AdId, so adding an Ad with Images inserts both.
    /// </summary>
    public ICollection<AdImage> Images { get; set; }
}

public class AdImage
{
    public int Id { get; set; }
    public int AdId { get; set; }
    public string ImageName { get; set; }
    public string ImageAlt { get; set; }
    public bool IsDefaultImage { get; set; }
    public int Order { get; set; }
}

public class AdCategory
{
    public int Id { get; set; }
    public string Name { get; set; }
}

public enum AdStatus
{
    /// <summary>
    /// Waiting for the admin's review: a posted ad (AwaitingPayment) or an edited one (FirstSubmitted).
    /// </summary>
    NotConfirmed,
    /// <summary>
    /// These aliases share one value: AwaitingPayment, FirstSubmitted and NotConfirmed are all 0. A
    /// check for one matches the others, and the stored status can't tell them apart.
    /// </summary>
    AwaitingPayment = NotConfirmed,
    FirstSubmitted = NotConfirmed,
    /// <summary>
    /// Activated by the admin (Pending), and so listed publicly.
    /// </summary>
    Approved,
    /// <summary>
    /// Pending and Approved are both 1. Problem is 2, the status an ad gets when it is sent back.
    /// </summary>
    Pending = Approved,
    Problem
}

public enum AdType
{
    FreeAd,
    PaidAd
}
