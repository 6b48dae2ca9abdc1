// Stand-in for the four outside hosts the program calls and that can't be reached here: the payment
// gateway (nextpay.org), the SMS panel (ippanel.com), the car price list (bama.ir) and the price
// estimate (www.hamrah-mechanic.com). One small server answers for all four, from the request and
// the data file cars.json; nothing is ever paid and no SMS leaves this machine.
// Start: dotnet run --project stubs --urls http://127.0.0.1:5090 (setting LogFile: where the
// received payments and messages are written besides the console; stubs.log by default).
using System.Globalization;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace RalroVan.Stubs;

public static class StubServer
{
    public static void Main(string[] args) => Create(args).Run();

    public static WebApplication Create(string[] args)
    {
        var app = WebApplication.Create(args);
        var logFile = app.Configuration["LogFile"] ?? "stubs.log";
        var brands = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "cars.json")))!["brands"]!.AsArray();

        void Record(string line)
        {
            Console.WriteLine(line);
            lock (logFile) File.AppendAllText(logFile, line + Environment.NewLine);
        }

        // Payment gateway: a new transaction id for each complete token request.
        app.MapPost("/nx/gateway/token", (JsonObject body) =>
        {
            if (body["api_key"] == null || body["order_id"] == null || body["amount"] == null)
                return Results.Json(new { code = -2 });
            var transId = Guid.NewGuid().ToString();
            Record($"payment token {transId}: order {body["order_id"]}, amount {body["amount"]}, callback {body["callback_uri"]}");
            return Results.Json(new { code = 1, trans_id = transId });
        });

        // SMS panel: op send (from, to, message) and op pattern (fromNum, toNum, patternCode, inputData).
        app.MapPost("/api/select", (JsonObject body) =>
        {
            var op = (string)body["op"];
            if (op == "send")
                Record($"sms send from {body["from"]} to {string.Join(",", body["to"]!.AsArray())}: {body["message"]}");
            else if (op == "pattern")
                Record($"sms pattern {body["patternCode"]} from {body["fromNum"]} to {body["toNum"]}: {body["inputData"]!.ToJsonString()}");
            else
                return Results.BadRequest(new { status = "unknown op" });
            return Results.Json(new { status = "sent", id = Guid.NewGuid() });
        });

        // Car price list: one heading a brand, one item a car.
        app.MapGet("/price", () =>
        {
            var headings = brands.Select(brand => Tag("section", "",
                Tag("div", "", Tag("div", "", Tag("h2", "", Text(brand["name"]))), Tag("div", "", Tag("i", $" class=\"{brand["icon"]}\""))),
                Tag("ul", "", brand["cars"]!.AsArray().Select(car => Tag("li", "", Tag("div", "",
                    Tag("div", "", Tag("span", "", Text(car["model"])), Tag("span", "", Text(car["type"])), Tag("span", "", Text(car["year"]))),
                    Tag("div", "", Tag("span", "", Price(car)),
                        Tag("span", "", Tag("i", (double)car["change"] < 0 ? " class=\"down\"" : " class=\"up\""), Text(car["change"]) + "%"),
                        Tag("span", "", Text(car["priceType"])))))).ToArray())));
            return Html(Tag("div", " class=\"price-page-listing\"", headings.ToArray()));
        });

        // Price estimate: this car's price, the range over its model and year, the other types.
        app.MapGet("/carprice/{brand}/{model}/{year}/{type}/", (string brand, string model, string year, string type) =>
        {
            var cars = brands.Where(b => string.Equals((string)b["name"], brand, StringComparison.OrdinalIgnoreCase))
                .SelectMany(b => b["cars"]!.AsArray())
                .Where(c => string.Equals((string)c["model"], model, StringComparison.OrdinalIgnoreCase) && (string)c["year"] == year)
                .ToList();
            var car = cars.FirstOrDefault(c => (string)c["typeId"] == type);
            if (car == null)
                return Results.NotFound();
            var prices = cars.OrderBy(c => (long)c["price"]).ToList();
            var others = cars.Where(c => c != car).Select(c =>
                $"<tr><td><div><span>{Text(brand)} {Text(model)}</span><span>{Text(c["type"])}</span></div></td><td><div><span>{Price(c)}</span></div></td></tr>");
            return Html($"<span class=\"carprice-info_car-info__price-number__LW3Uc\">{Price(car)}</span>" +
                        $"<strong class=\"carprice-info_price__number__F1wHU\">{Price(prices.Last())}</strong>" +
                        $"<strong class=\"carprice-info_price__number__F1wHU\">{Price(prices.First())}</strong>" +
                        $"<table class=\"priceList_table__ThTF6\"><tbody>{string.Concat(others)}</tbody></table>");
        });

        return app;
    }

    /// <summary>
    /// An element whose children each stand between whitespace text nodes, as in a laid-out page.
    /// </summary>
    private static string Tag(string name, string attributes, params string[] children) =>
        $"<{name}{attributes}>\n{string.Join("\n", children)}\n</{name}>";

    private static string Text(JsonNode value) => WebUtility.HtmlEncode(value.ToString());

    private static string Price(JsonNode car) => ((long)car["price"]).ToString("N0", CultureInfo.InvariantCulture);

    private static IResult Html(string body) => Results.Content($"<!DOCTYPE html><html><body>{body}</body></html>", "text/html; charset=utf-8");
}
