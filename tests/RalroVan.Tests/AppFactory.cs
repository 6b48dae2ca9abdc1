/*
 * Test hosts for the site. AppFactory runs the real Program with its SQLite file and web root in a
 * fresh temporary folder. It gives tests a scoped context through Db, a seeded car catalogue and
 * signed-in clients. StandInsFactory also starts the StubServer app once per process and points
 * OutsideHostsUrl at it.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using RalroVan.Domain.Entities.CarFilter;
using RalroVan.Domain.Entities.Cars;
using RalroVan.Domain.Entities.GeographicalInformation;
using RalroVan.Persistence.Context;
using RalroVan.Stubs;

namespace RalroVan.Tests;

/// <summary>
/// The program over its own SQLite file and web root in a new temporary folder.
/// </summary>
public class AppFactory : WebApplicationFactory<Program>
{
    /// <summary>
    /// A new folder for each factory instance, so fixtures never share a database or media files.
    /// </summary>
    public string Root { get; } = Directory.CreateTempSubdirectory("ralrovan-test").FullName;

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // Overrides the connection string before Program reads it; Program's EnsureCreated then
        // creates test.db in Root.
        builder.UseSetting("ConnectionStrings:DefaultConnection", $"Data Source={Path.Combine(Root, "test.db")}");
        builder.UseWebRoot(Root);
    }

    /// <summary>
    /// Wraps the action so both overloads share the scope-and-save path below.
    /// </summary>
    public void Db(Action<DataBaseContext> work) => Db(db => { work(db); return 0; });

    /// <summary>
    /// Runs the work on a context from a new scope, saves, and returns the result. Values read
    /// before the save, such as new ids, are unset unless the work saves first. Returned entities
    /// outlive the context that loaded them.
    /// </summary>
    public T Db<T>(Func<DataBaseContext, T> work)
    {
        using var scope = Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<DataBaseContext>();
        var result = work(db);
        db.SaveChanges();
        return result;
    }

    /// <summary>
    /// Provinces, cities and two cars, each with its manufacturer, model, year and diversity.
    /// </summary>
    public void AddCatalogue()
    {
        Db(db =>
        {
            // Insertion order sets the ids in the fresh database: provinces Tehran 1 and Isfahan
            // 2; cities Tehran 1, Karaj 2 and Isfahan 3; manufacturers Peugeot 1 and Saipa 2.
            db.Provinces.Add(new Province
            {
                Name = "Tehran",
                Cities = new List<City> { new() { Name = "Tehran" }, new() { Name = "Karaj" } }
            });
            db.Provinces.Add(new Province { Name = "Isfahan", Cities = new List<City> { new() { Name = "Isfahan" } } });
            db.Manufacturers.AddRange(new Manufacturer { Name = "Peugeot" }, new Manufacturer { Name = "Saipa" });
            // The manufacturers need real ids before the models can name them as 1 and 2; the next
            // save does the same for the years before the diversities use them.
            db.SaveChanges();
            db.Models.AddRange(new Model { Name = "206", ManufacturerId = 1 }, new Model { Name = "Tiba", ManufacturerId = 2 });
            db.YearOfConstructions.AddRange(new YearOfConstruction { CarYear = 1397, ModelId = 1 },
                new YearOfConstruction { CarYear = 1400, ModelId = 2 });
            db.SaveChanges();
            // Setting Cars lets EF Core fill each Car.CarTypeId with its diversity's new id. The
            // Tiba leaves DefType at Default, and the No car diversity has no car.
            db.ModelDiversities.AddRange(
                new ModelDiversity { CarTypeName = "Type 2", CarYearId = 1, Cars = new Car { Name = "206 Type 2", Title = "Peugeot 206", BrandId = 1, ModelId = 1, BodyTypeEnglish = "hatchback", Price = 500_000_000, DefType = DefType.TwoWheelDrive, Year = 1397 } },
                new ModelDiversity { CarTypeName = "SX", CarYearId = 2, Cars = new Car { Name = "Tiba SX", Title = "Saipa Tiba", BrandId = 2, ModelId = 2, BodyTypeEnglish = "sedan", Price = 400_000_000, Year = 1400 } },
                new ModelDiversity { CarTypeName = "No car", CarYearId = 2 });
        });
    }

    /// <summary>
    /// A client of a new user, signed up and in through Identity's endpoints.
    /// </summary>
    public async Task<HttpClient> SignedIn()
    {
        var client = CreateClient();
        // A fresh email on each call, so repeated sign-ups never collide.
        var account = new { email = $"{Guid.NewGuid():N}@example.com", password = "Passw0rd!" };
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync("/register", account)).StatusCode);
        var login = await Json(await client.PostAsJsonAsync("/login", account));
        // Sent as Bearer, the scheme that Program forwards to Identity's bearer tokens.
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", login.GetProperty("accessToken").GetString());
        return client;
    }

    public static async Task<JsonElement> Json(HttpResponseMessage response)
    {
        // Fails with the status and body in the message, then parses the body.
        Assert.True(response.IsSuccessStatusCode, $"{(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }
}

/// <summary>
/// The program with OutsideHostsUrl pointed at the stand-in server, which is started once for the
/// whole run: the program registers its WebRequest prefixes for the process.
/// </summary>
public class StandInsFactory : AppFactory
{
    public static readonly string LogFile = Path.GetTempFileName();
    /// <summary>
    /// Static initializers run in textual order, so LogFile is already set when StartStandIns reads
    /// it.
    /// </summary>
    private static readonly string Url = StartStandIns();

    private static string StartStandIns()
    {
        // Port 0 asks for any free port; the bound address is read back from Urls after start.
        var app = StubServer.Create(new[] { "--urls", "http://127.0.0.1:0", "--LogFile", LogFile });
        app.StartAsync().GetAwaiter().GetResult();
        return app.Urls.First();
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // Calling the base first keeps the test database and web root in place.
        base.ConfigureWebHost(builder);
        builder.UseSetting("OutsideHostsUrl", Url);
    }
}
