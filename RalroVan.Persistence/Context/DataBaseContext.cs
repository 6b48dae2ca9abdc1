/*
 * The EF Core model of the whole site, built on top of ASP.NET Core Identity's tables. Each DbSet
 * maps one entity. OnModelCreating adds the two relationships that convention can't find: order
 * items to their order, and a model diversity to its single car.
 */
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using RalroVan.Application.Interfaces.Context;
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.Awards;
using RalroVan.Domain.Entities.CarFilter;
using RalroVan.Domain.Entities.CarPrice;
using RalroVan.Domain.Entities.CarRequests;
using RalroVan.Domain.Entities.Cars;
using RalroVan.Domain.Entities.cooperation;
using RalroVan.Domain.Entities.Discounts;
using RalroVan.Domain.Entities.ExpertCar;
using RalroVan.Domain.Entities.GeographicalInformation;
using RalroVan.Domain.Entities.MaintenanceCosts;
using RalroVan.Domain.Entities.Media;
using RalroVan.Domain.Entities.Message;
using RalroVan.Domain.Entities.Newses;
using RalroVan.Domain.Entities.Orders;
using RalroVan.Domain.Entities.SellPackages;
using RalroVan.Domain.Entities.Shop;
using RalroVan.Domain.Entities.Slider;
using RalroVan.Domain.Entities.Units;
using RalroVan.Domain.Entities.User;

namespace RalroVan.Persistence.Context;

/// <summary>
/// The Identity context implements IDataBaseContext: Users, Roles and UserRoles come from
/// IdentityDbContext, the SaveChanges overloads from DbContext.
/// </summary>
public class DataBaseContext : IdentityDbContext<UserApp>, IDataBaseContext
{
    /// <summary>
    /// Takes its provider and connection from the options; Program supplies SQLite with the
    /// DefaultConnection string.
    /// </summary>
    public DataBaseContext(DbContextOptions<DataBaseContext> options) : base(options)
    {
    }

    public DbSet<Manufacturer> Manufacturers { get; set; }
    public DbSet<Model> Models { get; set; }
    public DbSet<YearOfConstruction> YearOfConstructions { get; set; }
    public DbSet<ModelDiversity> ModelDiversities { get; set; }
    public DbSet<Car> Cars { get; set; }
    /// <summary>
    /// By convention each table is named after its DbSet property, so ExpertReport rows live in
    /// ExportReports and ProductCategory rows in Categories.
    /// </summary>
    public DbSet<ExpertReport> ExportReports { get; set; }
    public DbSet<ExpertReportDetail> ExpertReportDetails { get; set; }
    public DbSet<Province> Provinces { get; set; }
    public DbSet<City> Cities { get; set; }
    public DbSet<MaintenanceCostCategory> MaintenanceCostCategories { get; set; }
    public DbSet<MaintenanceCost> MaintenanceCosts { get; set; }
    public DbSet<Image> Images { get; set; }
    public DbSet<Slider> Sliders { get; set; }
    public DbSet<RequestForBuyCar> RequestsForBuyCar { get; set; }
    public DbSet<RequestForSellCar> RequestsForSellCar { get; set; }
    public DbSet<SellPackage> SellPackages { get; set; }
    public DbSet<SellPackageDescription> SellPackageDescriptions { get; set; }
    public DbSet<RequestForCarExpertReport> RequestCarExpertReports { get; set; }
    public DbSet<ProductCategory> Categories { get; set; }
    public DbSet<Product> Products { get; set; }
    public DbSet<AdCategory> AdCategories { get; set; }
    public DbSet<Ad> Ads { get; set; }
    public DbSet<AdImage> AdImages { get; set; }
    public DbSet<CooperationType> CooperationTypes { get; set; }
    public DbSet<CooperationRequest> CooperationRequests { get; set; }
    public DbSet<UserOrder> UserOrders { get; set; }
    public DbSet<OrderItem> OrderItems { get; set; }
    public DbSet<AmountOfPrizes> AmountOfPrizes { get; set; }
    public DbSet<AdStatusMessage> AdStatusMessages { get; set; }
    public DbSet<Unit> Units { get; set; }
    public DbSet<Award> Awards { get; set; }
    public DbSet<UserInAward> UserInAwards { get; set; }
    public DbSet<Discount> Discounts { get; set; }
    public DbSet<UserInDiscount> UserInDiscounts { get; set; }
    public DbSet<CarPrice> CarPrices { get; set; }
    public DbSet<CarPriceItem> CarPriceItems { get; set; }
    public DbSet<News> Newses { get; set; }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        // Must run first: it configures the keys and relations of the Identity tables, and without
        // it those entities have no keys and the model fails to build.
        base.OnModelCreating(builder);
        // Each OrderItem belongs to one UserOrder through OrderId; WithOne() with no lambda leaves
        // OrderItem with no navigation back.
        builder.Entity<UserOrder>().HasMany(c => c.OrderItems).WithOne().HasForeignKey(c => c.OrderId);
        // A one-to-one relationship with Car as the dependent. Car.CarTypeId holds the diversity's
        // Id and gets a unique index, so a diversity has at most one car and may have none. The
        // key is non-nullable, so the relationship is required and EF Core cascades deletes from
        // the diversity to its car by default. Without this line, EF Core would read Cars as a
        // reference from ModelDiversity to Car, keyed by a shadow column on ModelDiversity.
        builder.Entity<ModelDiversity>().HasOne(c => c.Cars).WithOne().HasForeignKey<Car>(c => c.CarTypeId);
    }
}
