/*
 * Covers the signed-in API using a Data fixture that extends StandInsFactory. It seeds the
 * catalogue, one ad category, two products in one shop category and a Unit row. Each call to
 * SignedIn gives a new user, so a second client shows that one user's ads, cart items and edits
 * are refused to another. Results are checked in the HTTP responses, in the database through Db,
 * and as files under _app.Root/Media/Ads. Payments are traced in the shared log file. Because the
 * fixture is shared, ad titles differ per test so that lookups by title stay unique.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.Orders;
using RalroVan.Domain.Entities.Shop;
using RalroVan.Domain.Entities.Units;

namespace RalroVan.Tests;

/// <summary>
/// J12–J20: users sign up and in through Identity's endpoints and call the signed-in API.
/// </summary>
public class SignedInApiTests : IClassFixture<SignedInApiTests.Data>
{
    public class Data : StandInsFactory
    {
        public Data()
        {
            AddCatalogue();
            Db(db =>
            {
                db.AdCategories.Add(new AdCategory { Name = "Car" });
                var shop = new ProductCategory { Name = "Shop" };
                // Both products use the same category object, so it is inserted once and they
                // share its key.
                db.Products.AddRange(new Product { Name = "Engine oil", Category = shop }, new Product { Name = "Tyre 185", Category = shop });
                // This is the only Unit row. Both car-request tests expect the user to hold 10
                // points afterwards.
                db.Units.Add(new Unit { BuyRequest = 10 });
            });
        }
    }

    private readonly Data _app;

    public SignedInApiTests(Data app)
    {
        _app = app;
    }

    private Task<HttpClient> SignedIn() => _app.SignedIn();

    /// <summary>
    /// A null body sends no content, otherwise the body is sent as JSON. The response is parsed
    /// either way.
    /// </summary>
    private static async Task<JsonElement> Post(HttpClient client, string url, object body = null) =>
        await AppFactory.Json(await client.PostAsync(url, body == null ? null : JsonContent.Create(body)));

    /// <summary>
    /// Builds a multipart form: plain fields by name, then two files bound to Images[0] and
    /// Images[1]. The first image is the default and the second has Order 1. It asserts success and
    /// returns the new ad's id by looking up its title.
    /// </summary>
    private async Task<int> PostAd(HttpClient client, string title)
    {
        var form = new MultipartFormDataContent();
        foreach (var (name, value) in new[] { ("Title", title), ("Price", "420"), ("operation", "15000"), ("AdCategoryId", "1"), ("CityId", "2"),
                     ("ModelId", "2"), ("ModelDiversityId", "2"), ("YearOfConstruction", "2"), ("DocStatus", "Clear"), ("DocType", "Single"), ("Images[0].IsDefaultImage", "true"), ("Images[1].Order", "1") })
            form.Add(new StringContent(value), name);
        form.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }), "Images[0].ImageName", "front.jpg");
        form.Add(new ByteArrayContent(new byte[] { 4, 5 }), "Images[1].ImageName", "back.png");
        Assert.True((await AppFactory.Json(await client.PostAsync("api/AdsManagement/PostAd", form))).GetProperty("isSuccess").GetBoolean());
        return _app.Db(db => db.Ads.Single(c => c.Title == title).Id);
    }

    /// <summary>
    /// Returns the expected stored file paths in image id order. ImageName holds the name the file
    /// was saved under.
    /// </summary>
    private string[] AdFiles(int adId) =>
        _app.Db(db => db.AdImages.Where(c => c.AdId == adId).OrderBy(c => c.Id).Select(c => Path.Combine(_app.Root, "Media", "Ads", c.ImageName)).ToArray());

    [Fact]
    public async Task A_user_signs_up_and_in_and_no_token_gets_401()
    {
        var client = await SignedIn();
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("api/AdsManagement/GetAds")).StatusCode);
        // Without a token both a GET and a POST get 401, not a redirect.
        Assert.Equal(HttpStatusCode.Unauthorized, (await _app.CreateClient().GetAsync("api/AdsManagement/GetAds")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await _app.CreateClient().PostAsync("api/Orders/AddToCart?productId=1", null)).StatusCode);
    }

    [Fact]
    public async Task An_ad_is_posted_with_its_images()
    {
        // Checks the stored fields and that an owner was set. The first saved file must hold
        // exactly the uploaded bytes, and only the first image is the default.
        var id = await PostAd(await SignedIn(), "Posted Tiba");
        var ad = _app.Db(db => db.Ads.Include(c => c.Images).Single(c => c.Id == id));
        Assert.Equal((420L, 15000, 2), (ad.Price, ad.Operation, ad.CityId));
        Assert.NotNull(ad.UserAppId);
        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(AdFiles(id)[0]));
        Assert.Equal(new[] { true, false }, ad.Images.OrderBy(c => c.Id).Select(c => c.IsDefaultImage));
    }

    [Fact]
    public async Task A_user_lists_and_reads_only_own_ads()
    {
        var client = await SignedIn();
        var id = await PostAd(client, "Listed Tiba");
        // The default flag is cleared directly in the database, so the listing must fall back to
        // default.png. Single holds because a new user owns only this ad.
        _app.Db(db => db.AdImages.Where(c => c.AdId == id).ExecuteUpdate(c => c.SetProperty(i => i.IsDefaultImage, false)));
        var ads = await AppFactory.Json(await client.GetAsync("api/AdsManagement/GetAds"));
        Assert.Equal("http://localhost/Media/Ads/default.png", ads.EnumerateArray().Single().GetProperty("featureImage").GetString());
        Assert.Equal(15000, ads[0].GetProperty("operation").GetInt32());
        var ad = _app.Db(db => db.Ads.Single(c => c.Id == id));
        // DocStatus and DocType are stored as the strings sent, and a posted ad starts as a
        // FreeAd.
        Assert.Equal(("Clear", "Single", AdType.FreeAd), (ad.DocStatus, ad.DocType, ad.AdType));
        Assert.Equal(2, (await AppFactory.Json(await client.GetAsync($"api/AdsManagement/GetAd?id={id}"))).GetProperty("images").GetArrayLength());
        // Another signed-in user gets 404 for the same ad id.
        Assert.Equal(HttpStatusCode.NotFound, (await (await SignedIn()).GetAsync($"api/AdsManagement/GetAd?id={id}")).StatusCode);
    }

    [Fact]
    public async Task An_edited_ad_goes_back_for_review()
    {
        var client = await SignedIn();
        var id = await PostAd(client, "Edited Tiba");
        var images = _app.Db(db => db.AdImages.Where(c => c.AdId == id).OrderBy(c => c.Id).Select(c => c.Id).ToArray());
        // The edit swaps the default image (the second becomes default) and reverses the orders.
        var edit = new
        {
            id, title = "Edited Tiba, new tyres", price = 410, operation = 16000, cityId = 1, modelId = 2, modelDiversityId = 2, yearOfConstruction = 2,
            images = new[] { new { id = images[0], isDefaultImage = false, order = 1 }, new { id = images[1], isDefaultImage = true, order = 0 } }
        };
        // A different user's edit fails. The owner's edit succeeds and puts the ad back to
        // FirstSubmitted.
        Assert.False((await Post(await SignedIn(), "api/AdsManagement/Edit", edit)).GetProperty("isSuccess").GetBoolean());
        Assert.True((await Post(client, "api/AdsManagement/Edit", edit)).GetProperty("isSuccess").GetBoolean());
        var ad = _app.Db(db => db.Ads.Include(c => c.Images).Single(c => c.Id == id));
        Assert.Equal(("Edited Tiba, new tyres", 410L, 16000, 1, AdStatus.FirstSubmitted), (ad.Title, ad.Price, ad.Operation, ad.CityId, ad.AdStatus));
        Assert.Equal(images[1], ad.Images.Single(c => c.IsDefaultImage).Id);
    }

    [Fact]
    public async Task An_ad_and_its_images_are_deleted_with_their_files()
    {
        var client = await SignedIn();
        var id = await PostAd(client, "Deleted Tiba");
        // The file paths are captured before anything is deleted. Deleting the first image removes
        // only its file, and deleting the ad removes the remaining file and all rows.
        var files = AdFiles(id);
        var imageId = _app.Db(db => db.AdImages.First(c => c.AdId == id).Id);
        Assert.False((await Post(await SignedIn(), $"api/AdsManagement/DeleteAdImage?id={imageId}")).GetProperty("isSuccess").GetBoolean());
        Assert.True((await Post(client, $"api/AdsManagement/DeleteAdImage?id={imageId}")).GetProperty("isSuccess").GetBoolean());
        Assert.Equal(new[] { false, true }, files.Select(File.Exists));
        Assert.False((await Post(await SignedIn(), $"api/AdsManagement/DeleteAd?id={id}")).GetProperty("isSuccess").GetBoolean());
        Assert.True((await Post(client, $"api/AdsManagement/DeleteAd?id={id}")).GetProperty("isSuccess").GetBoolean());
        Assert.False(File.Exists(files[1]));
        Assert.False(_app.Db(db => db.Ads.Any(c => c.Id == id) || db.AdImages.Any(c => c.AdId == id)));
    }

    [Fact]
    public async Task A_cart_is_filled_changed_and_submitted()
    {
        var client = await SignedIn();
        // Product 1 is added with count 2 and product 2 with the default count of 1. An unknown
        // product or a count of 0 gets 400.
        await Post(client, "api/Orders/AddToCart?productId=1&count=2");
        await Post(client, "api/Orders/AddToCart?productId=2");
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync("api/Orders/AddToCart?productId=99", null)).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync("api/Orders/AddToCart?productId=1&count=0", null)).StatusCode);
        var cart = await AppFactory.Json(await client.GetAsync("api/Orders/GetUserActiveCart"));
        var items = cart.GetProperty("orderItems").EnumerateArray().Select(c => c.GetProperty("id").GetInt32()).ToArray();
        // The counts come back as [2, 1], so items[0] is product 1 and items[1] is product 2.
        Assert.Equal(new[] { 2, 1 }, cart.GetProperty("orderItems").EnumerateArray().Select(c => c.GetProperty("count").GetInt32()));

        // Another user gets 404 and a count of 0 gets 400. After the update to 5 and the delete,
        // only product 1 with count 5 is left before the cart is submitted.
        Assert.Equal(HttpStatusCode.NotFound, (await (await SignedIn()).PostAsync($"api/Orders/UpdateCart?cartId={items[0]}&count=3", null)).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync($"api/Orders/UpdateCart?cartId={items[0]}&count=0", null)).StatusCode);
        await Post(client, $"api/Orders/UpdateCart?cartId={items[0]}&count=5");
        Assert.Equal(HttpStatusCode.NotFound, (await (await SignedIn()).PostAsync($"api/Orders/DeleteOrderItem?cartId={items[1]}", null)).StatusCode);
        await Post(client, $"api/Orders/DeleteOrderItem?cartId={items[1]}");
        Assert.Equal(new[] { (1, 5) }, _app.Db(db => db.OrderItems.Where(c => c.OrderId == cart.GetProperty("id").GetInt32()).Select(c => new { c.ProductId, c.Count }).ToList()).Select(c => (c.ProductId, c.Count)));
        Assert.True((await Post(client, $"api/Orders/SubmitCart?cartId={cart.GetProperty("id").GetInt32()}")).GetProperty("isSuccess").GetBoolean());
    }

    [Fact]
    public async Task An_expert_report_is_asked_for()
    {
        var client = await SignedIn();
        await Post(client, "api/ExpertReport/RequestForCarExpertReport",
            new { fullName = "Sara Expert", phoneNumber = "09121234567", cityId = 1, addressDetail = "Vanak sq.", modelId = 1, modelDiversityId = 1 });
        var request = _app.Db(db => db.RequestCarExpertReports.Single(c => c.FullName == "Sara Expert"));
        Assert.Equal(("Vanak sq.", 1), (request.AddressDetail, request.ModelDiversityId));
        // The stored request belongs to the user who sent it.
        Assert.Equal(await UserId(client), request.UserAppId);
    }

    /// <summary>
    /// Reads the signed-in email from Identity's /manage/info and maps it to the user row's id.
    /// </summary>
    private async Task<string> UserId(HttpClient client)
    {
        var email = (await AppFactory.Json(await client.GetAsync("/manage/info"))).GetProperty("email").GetString();
        return _app.Db(db => db.Users.Single(c => c.Email == email).Id);
    }

    [Fact]
    public async Task Buying_a_car_gives_points_an_order_and_a_payment_link()
    {
        var client = await SignedIn();
        // The buy request creates a UseForBuyCar order of 1,000,000 whose RelatedId is the
        // request, and the user ends with 10 points. The last path segment of getWayUrl is the
        // token that appears in the log with that order and amount.
        var result = await Post(client, "api/RequestForCar/RequestBuyCar",
            new { fullName = "Reza Buyer", phoneNumber = "09120000001", cityId = 1, modelId = 1, modelDiversityId = 1, minPrice = 450_000_000 });
        var userId = await UserId(client);
        var order = _app.Db(db => db.UserOrders.Single(c => c.UserId == userId));
        Assert.Equal((OrderType.UseForBuyCar, 1_000_000L), (order.OrderType, order.Price));
        Assert.Equal(_app.Db(db => db.RequestsForBuyCar.Single(c => c.UserId == userId).Id), order.RelatedId);
        Assert.Equal(10, _app.Db(db => db.Users.Single(c => c.Id == userId).Point));
        var link = result.GetProperty("data").GetProperty("getWayUrl").GetString();
        Assert.Contains($"payment token {link.Split('/').Last()}: order {order.Id}, amount 1000000", File.ReadAllText(StandInsFactory.LogFile));

        // A request with model diversity 3 and no other fields fails.
        var noCar = await Post(client, "api/RequestForCar/RequestBuyCar", new { fullName = "Reza Buyer", modelDiversityId = 3 });
        Assert.False(noCar.GetProperty("isSuccess").GetBoolean());
    }

    [Fact]
    public async Task Selling_a_car_gives_points_an_order_and_a_payment_token()
    {
        var client = await SignedIn();
        // The sell request creates a UseForSellCar order of 800,000 linked to the request, and its
        // logged callback is "/".
        var result = await Post(client, "api/RequestForCar/RequestSellCar",
            new { fullName = "Mina Seller", phoneNumber = "09120000002", cityId = 2, modelId = 2, modelDiversityId = 2, operationCount = 40000, sellPackageId = 1 });
        var userId = await UserId(client);
        var request = _app.Db(db => db.RequestsForSellCar.Single(c => c.FullName == "Mina Seller"));
        Assert.Equal(userId, request.UserId);
        var order = _app.Db(db => db.UserOrders.Single(c => c.UserId == userId));
        Assert.Equal((OrderType.UseForSellCar, 800_000L, request.Id), (order.OrderType, order.Price, order.RelatedId));
        Assert.Equal(10, _app.Db(db => db.Users.Single(c => c.Id == userId).Point));
        var link = result.GetProperty("data").GetProperty("getWayUrl").GetString();
        Assert.Contains($"payment token {link.Split('/').Last()}: order {order.Id}, amount 800000, callback /", File.ReadAllText(StandInsFactory.LogFile));

        // A later AddToCart puts nothing on this sell order, so cart items go to a different
        // order.
        await Post(client, "api/Orders/AddToCart?productId=1");
        Assert.Empty(_app.Db(db => db.OrderItems.Where(c => c.OrderId == order.Id).ToList()));
    }
}
