/*
 * RequestForCarExpertReport records a request for an expert report: contact details, city,
 * address, and the car's model and diversity by id. ExpertReport and ExpertReportDetail hold only
 * their keys.
 */
namespace RalroVan.Domain.Entities.ExpertCar;

public class ExpertReport
{
    public int Id { get; set; }
}

public class ExpertReportDetail
{
    public int Id { get; set; }
}

public class RequestForCarExpertReport
{
    public int Id { get; set; }
    public string UserAppId { get; set; }
    public string FullName { get; set; }
    public string PhoneNumber { get; set; }
    public int CityId { get; set; }
    public string AddressDetail { get; set; }
    public int ModelId { get; set; }
    public int ModelDiversityId { get; set; }
}
