/*
 * A cooperation request holds a name, family, description and phone, with its city and its
 * cooperation type given by id and navigation.
 */
using RalroVan.Domain.Entities.GeographicalInformation;

namespace RalroVan.Domain.Entities.cooperation;

public class CooperationType
{
    public int Id { get; set; }
    public string Name { get; set; }
}

public class CooperationRequest
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Family { get; set; }
    public string Description { get; set; }
    public string PhoneNumber { get; set; }
    public int CityId { get; set; }
    public City City { get; set; }
    /// <summary>
    /// The id is non-nullable, so EF Core treats the cooperation type as required for every
    /// request.
    /// </summary>
    public int CooperationTypeId { get; set; }
    public CooperationType CooperationType { get; set; }
}
