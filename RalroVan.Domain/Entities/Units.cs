namespace RalroVan.Domain.Entities.Units;

public class Unit
{
    public int Id { get; set; }
    /// <summary>
    /// The points a user earns for a car request.
    /// </summary>
    public int BuyRequest { get; set; }
}
