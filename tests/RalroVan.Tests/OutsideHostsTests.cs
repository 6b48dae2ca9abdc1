/*
 * Exercises the program's outgoing calls through one shared StandInsFactory: the price list and
 * its cache are read over HTTP, and the SMS and payment services are resolved from the container
 * and called directly. xUnit builds the fixture once for the whole class. The anonymous HttpClient
 * and the log file at StandInsFactory.LogFile therefore carry over between tests, so log checks
 * use Contains, never equality. Service tests open a DI scope so that scoped services can be
 * resolved outside a request.
 */
using System.Net;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using RalroVan.Application.Services.PaymentGateway;
using RalroVan.Application.Services.SmSSender;

namespace RalroVan.Tests;

/// <summary>
/// J10, J11, J26, J27: the program's calls to the outside hosts, answered by the stand-ins.
/// </summary>
public class OutsideHostsTests : IClassFixture<StandInsFactory>
{
    private readonly StandInsFactory _app;
    private readonly HttpClient _client;

    public OutsideHostsTests(StandInsFactory app)
    {
        _app = app;
        // This client carries no sign-in; calls that need a user go through _app.SignedIn()
        // instead.
        _client = app.CreateClient();
    }

    [Fact]
    public async Task The_price_list_is_fetched_read_and_cleared()
    {
        // The order of steps matters. /set-price fills the list that the next GET reads, and the
        // last steps of this test empty it again.
        Assert.Equal(HttpStatusCode.OK, (await _client.GetAsync("/set-price")).StatusCode);
        var prices = await AppFactory.Json(await _client.GetAsync("api/Price/GetCarPirce"));
        // The expected shape is read from cars.json in the test output folder. Each brand's name
        // and car count must match a price group's title and item count, in the same order.
        var brands = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "cars.json"))).RootElement.GetProperty("brands");
        Assert.Equal(brands.EnumerateArray().Select(b => (b.GetProperty("name").GetString(), b.GetProperty("cars").GetArrayLength())),
            prices.EnumerateArray().Select(p => (p.GetProperty("title").GetString(), p.GetProperty("carPriceItems").GetArrayLength())));
        // This is the second item of the first group. It checks that values come back as
        // ready-made strings: thousands separators, a signed percent and a status word.
        var item = prices[0].GetProperty("carPriceItems")[1];
        Assert.Equal(("206", "Type 5", "1397", "610,000,000", "-1.2%", "down"), (item.GetProperty("name").GetString(),
            item.GetProperty("model").GetString(), item.GetProperty("date").GetString(), item.GetProperty("price").GetString(),
            item.GetProperty("pricePercent").GetString(), item.GetProperty("priceStatus").GetString()));

        // An anonymous call to /rm-cache gets 401, while a signed-in client gets 200. Afterwards
        // the anonymous GET returns an empty array, so removing the cache empties the list and
        // does not refill it.
        Assert.Equal(HttpStatusCode.Unauthorized, (await _client.GetAsync("/rm-cache")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await (await _app.SignedIn()).GetAsync("/rm-cache")).StatusCode);
        Assert.Equal(0, (await AppFactory.Json(await _client.GetAsync("api/Price/GetCarPirce"))).GetArrayLength());
    }

    [Fact]
    public async Task A_price_is_estimated_for_a_known_car_only()
    {
        // For a known combination the current and minimum prices are equal (410,000,000). The
        // maximum (430,000,000) equals the price of the one other type listed.
        var estimate = await AppFactory.Json(await _client.GetAsync("api/CalculateCarPrice/ShowPrice?Brand=Saipa&Model=Tiba&Year=1400&TypeId=21&Kilometer=1000"));
        Assert.Equal("410,000,000", estimate.GetProperty("currentPrice").GetString());
        Assert.Equal("430,000,000", estimate.GetProperty("maxPrice").GetString());
        Assert.Equal("410,000,000", estimate.GetProperty("minPrice").GetString());
        var other = estimate.GetProperty("anotherTypesList").EnumerateArray().Single();
        Assert.Equal(("Saipa Tiba", "EX", "430,000,000"), (other.GetProperty("name").GetString(), other.GetProperty("typeName").GetString(), other.GetProperty("price").GetString()));

        // A combination with no data answers 404 rather than an empty estimate.
        var unknown = await _client.GetAsync("api/CalculateCarPrice/ShowPrice?Brand=Saipa&Model=Pride&Year=1390&TypeId=1");
        Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
    }

    [Fact]
    public async Task Messages_reach_the_sms_panel()
    {
        // A fresh scope is needed so that scoped services such as ISmsService can be resolved
        // without an HTTP request.
        using var scope = _app.Services.CreateScope();
        var sms = scope.ServiceProvider.GetRequiredService<ISmsService>();
        // Both sends finish before the log is read. The pattern call writes its value as a
        // one-element JSON array of varName objects.
        await sms.SendMessage("09121112233", "Your ad is live");
        await sms.SendPattern("09124445566", "code-8812");
        var log = File.ReadAllText(StandInsFactory.LogFile);
        Assert.Contains("sms send from +983000000000 to 09121112233: Your ad is live", log);
        Assert.Contains("sms pattern YOUR_PATTERN_CODE from +983000000000 to 09124445566: [{\"varName\":\"code-8812\"}]", log);
    }

    [Fact]
    public async Task The_gateway_gives_a_token_for_an_order()
    {
        using var scope = _app.Services.CreateScope();
        var gateway = scope.ServiceProvider.GetRequiredService<IPaymentGatewayService>();
        // A code of 1 marks success. The returned trans_id is then found in the log next to the
        // order id, amount and callback, which ties the token to this order.
        var token = await gateway.GetPaymentToken(new PaymentRequest { OrderId = 4711, Price = 15000, CallBackUrl = "http://portal.example/" });
        Assert.Equal(1, token.code);
        Assert.Contains($"payment token {token.trans_id}: order 4711, amount 15000, callback http://portal.example/", File.ReadAllText(StandInsFactory.LogFile));
    }
}
