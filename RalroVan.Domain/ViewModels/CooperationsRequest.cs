/*
 * API input for a cooperation request: CooperationRequest's fields without Id or navigations, with
 * the city and type given by id.
 */
namespace RalroVan.Domain.ViewModels.CooperationsRequest;

public class CooperationApiRequest
{
    public string Name { get; set; }
    public string Family { get; set; }
    public string Description { get; set; }
    public string PhoneNumber { get; set; }
    public int CityId { get; set; }
    public int CooperationTypeId { get; set; }
}
