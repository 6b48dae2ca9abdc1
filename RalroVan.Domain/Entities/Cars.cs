/*
 * Car is one sellable car with its price and drive type, tied to a ModelDiversity through
 * CarTypeId.
 */
namespace RalroVan.Domain.Entities.Cars;

public class Car
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Title { get; set; }
    public int BrandId { get; set; }
    public int ModelId { get; set; }
    /// <summary>
    /// The id of the ModelDiversity this car is.
    /// </summary>
    public int CarTypeId { get; set; }
    public string CarTypeName { get; set; }
    public string BodyTypeEnglish { get; set; }
    public long Price { get; set; }
    public DefType DefType { get; set; }
    public int Year { get; set; }
}

public enum DefType
{
    /// <summary>
    /// Default is 0, the value any DefType left unset takes.
    /// </summary>
    Default,
    TwoWheelDrive,
    FourWheelDrive
}
