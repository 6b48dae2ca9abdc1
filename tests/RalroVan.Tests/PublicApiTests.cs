/*
 * Runs the public, unauthenticated API against data that the nested Data fixture seeds once per
 * class. The seed holds catalogue rows from AddCatalogue, two ad categories, four ads, two shop
 * categories, two products and two cooperation types. Tests cover ad listing, sorting, filtering,
 * detail pages, the address and car pickers, and the shop. One test writes a cooperation request
 * and checks it through Db. Every test sees the same four ads, of which three are approved.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.cooperation;
using RalroVan.Domain.Entities.Shop;

namespace RalroVan.Tests;

/// <summary>
/// J1–J9: the public API over catalogue rows and ads the test puts in.
/// </summary>
public class PublicApiTests : IClassFixture<PublicApiTests.Data>
{
    /// <summary>
    /// Seeds the shared database in its constructor, before any test of the class runs.
    /// </summary>
    public class Data : AppFactory
    {
        public Data()
        {
            AddCatalogue();
            Db(db =>
            {
                db.AdCategories.AddRange(new AdCategory { Name = "Car" }, new AdCategory { Name = "Parts" });
                // The categories are saved first so that their keys exist before the ads that set
                // AdCategoryId = 1 are added.
                db.SaveChanges();
                // There are four ads. Prices 500, 300 and 900 are approved, and price 100 has
                // Problem status. They are created on days 1 to 4 in that order, and only the
                // first has an image, which is marked as default.
                db.Ads.AddRange(
                    NewAd("Clean 206", 500, 10_000, 1, AdStatus.Approved, 1, new AdImage { ImageName = "a.jpg", IsDefaultImage = true }),
                    NewAd("Cheap Tiba", 300, 50_000, 2, AdStatus.Approved, 2),
                    NewAd("Pricey 206", 900, 20_000, 1, AdStatus.Approved, 3),
                    NewAd("Waiting 206", 100, 1, 1, AdStatus.Problem, 4));
                db.Categories.AddRange(new ProductCategory { Name = "Oil", Slug = "oil" }, new ProductCategory { Name = "Tyres", Slug = "tyres" });
                db.Products.AddRange(new Product { Name = "Engine oil", CategoryId = 1 }, new Product { Name = "Tyre 185", CategoryId = 2 });
                db.CooperationTypes.AddRange(new CooperationType { Name = "Expert" }, new CooperationType { Name = "Agent" });
            });
        }

        /// <summary>
        /// The single car argument sets the city, model, year and model diversity ids together. So
        /// car 1 points at row 1 of each catalogue table, and car 2 at row 2. The day argument sets
        /// only the day of the month in CreatedDate.
        /// </summary>
        private static Ad NewAd(string title, long price, int operation, int car, AdStatus status, int day, params AdImage[] images) => new()
        {
            Title = title, Price = price, Operation = operation, AdStatus = status, CreatedDate = new DateTime(2026, 12, day),
            AdCategoryId = 1, CityId = car, ModelId = car, YearOfConstructionId = car, ModelDiversityId = car,
            Images = images.ToList()
        };
    }

    private readonly Data _app;
    private readonly HttpClient _client;

    public PublicApiTests(Data app)
    {
        _app = app;
        _client = app.CreateClient();
    }

    /// <summary>
    /// Sends an anonymous GET and parses the body through AppFactory.Json.
    /// </summary>
    private async Task<JsonElement> Get(string url) => await AppFactory.Json(await _client.GetAsync(url));

    /// <summary>
    /// Keeps the array order so that tests can assert on sorting.
    /// </summary>
    private static string[] Titles(JsonElement list) => list.EnumerateArray().Select(c => c.GetProperty("title").GetString()).ToArray();

    [Fact]
    public async Task GetAds_lists_approved_ads_with_image_links_by_page()
    {
        // rowsCount is 3 because the Problem ad is left out. Ads without a default image get
        // default.png, and every link is absolute on the test host. Page 2 is empty because all
        // three ads fit on page 1.
        var page = await Get("api/Ads/GetAds");
        Assert.Equal(3, page.GetProperty("rowsCount").GetInt32());
        var ads = page.GetProperty("data").EnumerateArray().ToDictionary(c => c.GetProperty("title").GetString());
        Assert.Equal("http://localhost/Media/Ads/a.jpg", ads["Clean 206"].GetProperty("image").GetString());
        Assert.Equal("http://localhost/Media/Ads/default.png", ads["Cheap Tiba"].GetProperty("image").GetString());
        Assert.Equal("Karaj", ads["Cheap Tiba"].GetProperty("city").GetString());
        Assert.Empty((await Get("api/Ads/GetAds?Page=2")).GetProperty("data").EnumerateArray());
    }

    [Fact]
    public async Task GetAds_sorts_by_price_both_ways_and_by_date()
    {
        // LastTimeAdded orders by CreatedDate, newest first: days 3, 2, 1 give prices 900, 300,
        // 500. TheCheapest gives 300, 500, 900, and TheMostExpensive gives the reverse.
        Assert.Equal(new[] { "Pricey 206", "Cheap Tiba", "Clean 206" }, Titles((await Get("api/Ads/GetAds?Sort=LastTimeAdded")).GetProperty("data")));
        Assert.Equal(new[] { "Cheap Tiba", "Clean 206", "Pricey 206" }, Titles((await Get("api/Ads/GetAds?Sort=TheCheapest")).GetProperty("data")));
        Assert.Equal(new[] { "Pricey 206", "Clean 206", "Cheap Tiba" }, Titles((await Get("api/Ads/GetAds?Sort=TheMostExpensive")).GetProperty("data")));
    }

    /// <summary>
    /// All cases sort cheapest first. MaxPrice=600 keeps 300 and 500, and adding MinPrice=400 keeps
    /// only 500. MaxOperation=20000 keeps operations 10,000 and 20,000 and drops 50,000. The year
    /// cap drops the ad on year row 2. Query with CityId=1 keeps the two matching titles in city 1.
    /// </summary>
    [Theory]
    [InlineData("MaxPrice=600", "Cheap Tiba,Clean 206")]
    [InlineData("MinPrice=400&MaxPrice=600", "Clean 206")]
    [InlineData("MaxOperation=20000", "Clean 206,Pricey 206")]
    [InlineData("MaxYearOfCarProduction=1399", "Clean 206,Pricey 206")]
    [InlineData("Query=206&CityId=1", "Clean 206,Pricey 206")]
    public async Task GetAds_filters_with_a_maximum_alone(string query, string titles)
    {
        var found = Titles((await Get("api/Ads/GetAds?Sort=TheCheapest&" + query)).GetProperty("data"));
        Assert.Equal(titles.Split(','), found);
    }

    [Fact]
    public async Task GetAd_returns_an_approved_ad_and_refuses_the_others()
    {
        // Id 1 is approved and comes back with its image and city. Id 4 exists but is not
        // approved, so it gets the same 404 as the missing id 99. A non-numeric id fails binding
        // and gets 400.
        var ad = await Get("api/Ads/GetAd?id=1");
        Assert.Equal("a.jpg", ad.GetProperty("images")[0].GetProperty("imageName").GetString());
        Assert.Equal("Tehran", ad.GetProperty("city").GetProperty("name").GetString());
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("api/Ads/GetAd?id=4")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("api/Ads/GetAd?id=99")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.GetAsync("api/Ads/GetAd?id=abc")).StatusCode);
    }

    [Fact]
    public async Task GetLastAd_lists_newest_first_with_feature_images()
    {
        // The list is newest first and has no paging. Image fallback works as in GetAds, and
        // modelName and operation come from the second ad's model diversity row and its own
        // operation.
        var ads = await Get("api/Ads/GetLastAd");
        Assert.Equal(new[] { "Pricey 206", "Cheap Tiba", "Clean 206" }, Titles(ads));
        Assert.Equal("http://localhost/Media/Ads/default.png", ads[0].GetProperty("image").GetString());
        Assert.Equal("http://localhost/Media/Ads/a.jpg", ads[2].GetProperty("image").GetString());
        Assert.Equal("Tiba SX", ads[1].GetProperty("modelName").GetString());
        Assert.Equal(50_000, ads[1].GetProperty("operation").GetInt32());
    }

    [Fact]
    public async Task Ad_categories_provinces_and_cooperation_types_are_listed()
    {
        Assert.Equal(2, (await Get("api/AdsManagement/GetAdCategories")).GetArrayLength());
        var provinces = await Get("api/ChoseAddress/GetAllProvinces");
        // Cities of the first province come back in seeded order.
        Assert.Equal(new[] { "Tehran", "Karaj" }, provinces[0].GetProperty("cities").EnumerateArray().Select(c => c.GetProperty("name").GetString()));
        Assert.Equal("Agent", (await Get("api/Cooperation/GetCooperationType"))[1].GetProperty("name").GetString());
    }

    [Fact]
    public async Task A_car_is_chosen_step_by_step()
    {
        // The picker is a chain: manufacturers, then models by manufacturer, then years by model,
        // then diversities by year. A non-integer id anywhere gets 400.
        Assert.Equal(2, (await Get("api/ChoseCar/Manufacturers")).GetArrayLength());
        Assert.Equal("Tiba", (await Get("api/ChoseCar/Models?manufacturerId=2"))[0].GetProperty("name").GetString());
        Assert.Equal(1400, (await Get("api/ChoseCar/YearOfConstructions?modelId=2"))[0].GetProperty("carYear").GetInt32());
        Assert.Equal(2, (await Get("api/ChoseCar/ModelDiversities?YearId=2")).GetArrayLength());
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.GetAsync("api/ChoseCar/Models?manufacturerId=abc")).StatusCode);
    }

    [Fact]
    public async Task Cars_are_found_by_brand_and_by_price()
    {
        // GetCar filters by brand, and a query that matches nothing under that brand gives an
        // empty array. SearchCar combines a price range, body type, year and drive type; the range
        // of 450 to 600 million with hatchback matches exactly one car.
        Assert.Equal("Tiba SX", (await Get("api/ChoseCar/GetCar?brandId=2"))[0].GetProperty("name").GetString());
        Assert.Equal(0, (await Get("api/ChoseCar/GetCar?brandId=1&query=Tiba")).GetArrayLength());
        var found = await Get("api/ChoseCar/SearchCar?minPrice=450000000&maxPrice=600000000&type=hatchback");
        Assert.Equal("206 Type 2", found.EnumerateArray().Single().GetProperty("name").GetString());
        Assert.Equal("Tiba SX", (await Get("api/ChoseCar/SearchCar?year=1400"))[0].GetProperty("name").GetString());
        Assert.Equal("206 Type 2", (await Get("api/ChoseCar/SearchCar?type=hatchback&defType=TwoWheelDrive"))[0].GetProperty("name").GetString());
    }

    [Fact]
    public async Task A_cooperation_request_is_stored()
    {
        // The request is posted without a sign-in. The stored row is then read back through Db to
        // prove it was saved.
        var result = await AppFactory.Json(await _client.PostAsJsonAsync("api/Cooperation/SubmitCooperationRequest",
            new { name = "Ali", family = "Rezaei", phoneNumber = "09120000000", cityId = 2, cooperationTypeId = 2 }));
        Assert.True(result.GetProperty("isSuccess").GetBoolean());
        Assert.Equal("Rezaei", _app.Db(db => db.CooperationRequests.Single(c => c.Name == "Ali").Family));
    }

    [Fact]
    public async Task Shop_categories_and_products_are_listed()
    {
        // Products can be filtered by text query or by category slug.
        Assert.Equal(2, (await Get("api/Product/GetProductCategories")).GetArrayLength());
        Assert.Equal(new[] { "Tyre 185" }, (await Get("api/Product/GetProducts?query=Tyre")).EnumerateArray().Select(c => c.GetProperty("name").GetString()));
        Assert.Equal("Tyre 185", (await Get("api/Product/GetProducts?categorySlug=tyres")).EnumerateArray().Single().GetProperty("name").GetString());
    }
}
