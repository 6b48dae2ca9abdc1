/*
 * Describes the persistence surface the application layer depends on: one Entity Framework Core
 * DbSet per stored entity type, covering identity users and roles, cars and their catalogue,
 * expert reports, locations, maintenance costs, media, buy and sell requests, shop products, ads,
 * orders, awards, discounts, car prices and news, plus the SaveChanges overloads. Callers query
 * and stage additions, edits and removals through these sets, and nothing reaches the database
 * until one of the SaveChanges methods runs.
 */
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.Awards;
using RalroVan.Domain.Entities.CarFilter;
using RalroVan.Domain.Entities.Cars;
using RalroVan.Domain.Entities.ExpertCar;
using RalroVan.Domain.Entities.GeographicalInformation;
using RalroVan.Domain.Entities.MaintenanceCosts;
using RalroVan.Domain.Entities.Media;
using RalroVan.Domain.Entities.Message;
using RalroVan.Domain.Entities.Newses;
using RalroVan.Domain.Entities.Shop;
using RalroVan.Domain.Entities.Slider;
using RalroVan.Domain.Entities.SellPackages;
using RalroVan.Domain.Entities.CarRequests;
using RalroVan.Domain.Entities.cooperation;
using RalroVan.Domain.Entities.Discounts;
using RalroVan.Domain.Entities.Orders;
using RalroVan.Domain.Entities.User;
using RalroVan.Domain.Entities.Units;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using RalroVan.Domain.Entities.CarPrice;
using System.Threading;
using System.Threading.Tasks;

namespace RalroVan.Application.Interfaces.Context
{
    public interface IDataBaseContext
    {
        /// <summary>
        /// ASP.NET Core Identity sets for users, roles and the user-role link table; the link type
        /// uses string keys, so role membership is looked up by string ids.
        /// </summary>
        public DbSet<UserApp> Users { get; set; }
        public DbSet<IdentityRole> Roles { get; set; }
        public DbSet<IdentityUserRole<string>> UserRoles { get; set; }


        DbSet<Manufacturer> Manufacturers { get; set; }
        DbSet<Model> Models { get; set; }
        DbSet<YearOfConstruction> YearOfConstructions { get; set; }
        DbSet<ModelDiversity> ModelDiversities { get; set; }
        DbSet<Car> Cars { get; set; }

        /// <summary>
        /// ExpertReport rows are reached through the ExportReports property, so queries and inserts
        /// must use that name.
        /// </summary>
        DbSet<ExpertReport> ExportReports { get; set; }
        DbSet<ExpertReportDetail> ExpertReportDetails { get; set; }
        DbSet<Province> Provinces { get; set; }
        DbSet<City> Cities { get; set; }

        DbSet<MaintenanceCostCategory> MaintenanceCostCategories { get; set; }
        DbSet<MaintenanceCost> MaintenanceCosts { get; set; }
        DbSet<Image> Images { get; set; }
        DbSet<Slider> Sliders { get; set; }
        DbSet<RequestForBuyCar> RequestsForBuyCar { get; set; }
        DbSet<RequestForSellCar> RequestsForSellCar { get; set; }
        DbSet<SellPackage> SellPackages { get; set; }
        DbSet<SellPackageDescription> SellPackageDescriptions { get; set; }
        DbSet<RequestForCarExpertReport> RequestCarExpertReports { get; set; }
        DbSet<ProductCategory> Categories { get; set; }
        DbSet<Product> Products { get; set; }
        DbSet<AdCategory> AdCategories { get; set; }
        DbSet<Ad> Ads { get; set; }
        DbSet<AdImage> AdImages { get; set; }
        DbSet<CooperationType> CooperationTypes { get; set; }
        DbSet<CooperationRequest> CooperationRequests { get; set; }
        DbSet<UserOrder> UserOrders { get; set; }
        DbSet<OrderItem> OrderItems { get; set; }
        DbSet<AmountOfPrizes> AmountOfPrizes { get; set; }
        DbSet<AdStatusMessage> AdStatusMessages { get; set; }
        DbSet<Unit> Units { get; set; }
        DbSet<Award> Awards { get; set; }
        DbSet<UserInAward> UserInAwards { get; set; }
        DbSet<Discount> Discounts { get; set; }
        DbSet<UserInDiscount> UserInDiscounts { get; set; }
        DbSet<CarPrice> CarPrices { get; set; }
        DbSet<CarPriceItem> CarPriceItems { get; set; }
        DbSet<News> Newses { get; set; }

        /// <summary>
        /// These signatures match the public SaveChanges methods of DbContext, so a DbContext
        /// subclass can satisfy them with its inherited methods; each returns the number of entries
        /// written, and passing false for acceptAllChangesOnSuccess leaves the tracked changes
        /// unaccepted after a successful save.
        /// </summary>
        int SaveChanges(bool acceptAllChangesOnSuccess);
        int SaveChanges();
        /// <summary>
        /// Async forms of the same saves; the token defaults to none, so callers may omit it.
        /// </summary>
        Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default);
        Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
    }
}
