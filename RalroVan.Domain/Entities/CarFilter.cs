/*
 * The car catalogue as a chain of lookups: Model points to its Manufacturer, YearOfConstruction
 * points to its model, and ModelDiversity points to a year through CarYearId. A diversity may own
 * one Car.
 */
using RalroVan.Domain.Entities.Cars;

namespace RalroVan.Domain.Entities.CarFilter;

public class Manufacturer
{
    public int Id { get; set; }
    public string Name { get; set; }
}

public class Model
{
    public int Id { get; set; }
    public string Name { get; set; }
    public int ManufacturerId { get; set; }
    public Manufacturer Manufacturer { get; set; }
}

public class YearOfConstruction
{
    public int Id { get; set; }
    public int CarYear { get; set; }
    public int ModelId { get; set; }
}

public class ModelDiversity
{
    public int Id { get; set; }
    public string CarTypeName { get; set; }
    public int CarYearId { get; set; }
    /// <summary>
    /// The car whose CarTypeId is this diversity's Id.
    /// </summary>
    public Car Cars { get; set; }
}
