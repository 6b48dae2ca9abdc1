// Entities that only IDataBaseContext names: each holds just its key.
namespace RalroVan.Domain.Entities.MaintenanceCosts
{
    /// <summary>
    /// With only an int Id, EF Core takes it as the primary key by convention and has the database
    /// generate its values.
    /// </summary>
    public class MaintenanceCostCategory { public int Id { get; set; } }
    public class MaintenanceCost { public int Id { get; set; } }
}

namespace RalroVan.Domain.Entities.Media
{
    /// <summary>
    /// Mapped as DataBaseContext.Images, a table separate from the AdImages that ads use.
    /// </summary>
    public class Image { public int Id { get; set; } }
}

namespace RalroVan.Domain.Entities.Slider
{
    public class Slider { public int Id { get; set; } }
}

namespace RalroVan.Domain.Entities.SellPackages
{
    /// <summary>
    /// RequestForSellCar carries a SellPackageId as a plain int, with no navigation to this class.
    /// </summary>
    public class SellPackage { public int Id { get; set; } }
    public class SellPackageDescription { public int Id { get; set; } }
}

namespace RalroVan.Domain.Entities.Discounts
{
    public class Discount { public int Id { get; set; } }
    public class UserInDiscount { public int Id { get; set; } }
}

namespace RalroVan.Domain.Entities.Newses
{
    public class News { public int Id { get; set; } }
}
