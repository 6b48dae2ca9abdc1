/*
 * Request and response shapes for the ads API. AdApiQueryParam carries the search filters, the
 * sort and the page. The two view models shape ads for a carousel and for lists. AdRequest holds
 * the shared posting fields: CreateAdRequest adds uploads, and EditAdRequest names existing images
 * by id.
 */
using Microsoft.AspNetCore.Http;
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.Cars;

namespace RalroVan.Domain.ViewModels.Ad;

public class AdApiQueryParam
{
    public string Query { get; set; }
    /// <summary>
    /// The nullable filters can be left out of a query. DefType and Sort cannot, so when omitted
    /// they arrive as their 0 members, Default.
    /// </summary>
    public int? CityId { get; set; }
    public DefType DefType { get; set; }
    public long? MinPrice { get; set; }
    public long? MaxPrice { get; set; }
    public int? MinOperation { get; set; }
    public int? MaxOperation { get; set; }
    public int? MinYearOfCarProduction { get; set; }
    public int? MaxYearOfCarProduction { get; set; }
    public SortType Sort { get; set; }
    /// <summary>
    /// Starts at 1 when the query gives no page.
    /// </summary>
    public int Page { get; set; } = 1;
}

public enum SortType
{
    Default,
    LastTimeUpdate,
    LastTimeAdded,
    TheCheapest,
    TheMostExpensive
}

public class AdCarouselItemViewModel
{
    public int Id { get; set; }
    public string Title { get; set; }
    public string Image { get; set; }
    public long Price { get; set; }
    public int Operation { get; set; }
    public string City { get; set; }
    public string DocType { get; set; }
    /// <summary>
    /// City, DocType and DefType are text here, ready for display, while Ad keeps DefType as the
    /// enum.
    /// </summary>
    public string DefType { get; set; }
}

public class AdApiViewModel
{
    public int Id { get; set; }
    public string Title { get; set; }
    public string Image { get; set; }
    public string FeatureImage { get; set; }
    public string DocType { get; set; }
    public string ModelName { get; set; }
    public string City { get; set; }
    public bool IsConfidential { get; set; }
    public long Price { get; set; }
    public int Operation { get; set; }
    /// <summary>
    /// The same value as Operation, under the name some callers fill; sent once, as Operation.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public int operation { get => Operation; set => Operation = value; }
    public AdType AdType { get; set; }
    public AdStatus AdStatus { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime CreatedTime { get; set; }
}

/// <summary>
/// The fields an ad is posted and edited with.
/// </summary>
public class AdRequest
{
    public string Title { get; set; }
    public string Description { get; set; }
    public long Price { get; set; }
    /// <summary>
    /// Lower-case, the same name that AdApiViewModel accepts as an alias of Operation.
    /// </summary>
    public int operation { get; set; }
    public string Color { get; set; }
    public string Insurance { get; set; }
    public string DocStatus { get; set; }
    public string DocType { get; set; }
    public DefType DefType { get; set; }
    public int CityId { get; set; }
    public int ModelId { get; set; }
    public int ModelDiversityId { get; set; }
    /// <summary>
    /// A plain int here, while Ad has both YearOfConstructionId and a YearOfConstruction
    /// navigation.
    /// </summary>
    public int YearOfConstruction { get; set; }
}

public class CreateAdRequest : AdRequest
{
    public int AdCategoryId { get; set; }
    public string ExpertUserId { get; set; }
    /// <summary>
    /// Starts empty, so a form with no images gives an empty list, not null.
    /// </summary>
    public List<CreateAdImage> Images { get; set; } = new();
}

public class CreateAdImage
{
    public IFormFile ImageName { get; set; }
    public bool IsDefaultImage { get; set; }
    public int Order { get; set; }
}

public class EditAdRequest : AdRequest
{
    public int Id { get; set; }
    /// <summary>
    /// Existing images by AdImage Id, carrying only their default flag and order; this shape holds
    /// no files.
    /// </summary>
    public List<EditAdImage> Images { get; set; } = new();
}

public class EditAdImage
{
    public int Id { get; set; }
    public bool IsDefaultImage { get; set; }
    public int Order { get; set; }
}
