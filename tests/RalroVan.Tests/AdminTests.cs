/*
 * Integration tests that drive the AdminCP pages over HTTP against a real host with a seeded
 * SQLite file. One Data fixture, and so one database and web root, is shared by every test in the
 * class, while each test gets its own client. Form posts first load the form's page to read its
 * antiforgery token, then post it back as multipart data. Results are checked both in the returned
 * markup and directly in the database through Db.
 */
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.cooperation;

namespace RalroVan.Tests;

/// <summary>
/// J21–J25: the AdminCP pages, posting their forms with the antiforgery token as a browser does.
/// </summary>
public class AdminTests : IClassFixture<AdminTests.Data>
{
    /// <summary>
    /// Seeds the catalogue, then one AdCategory and one CooperationType. Each gets Id 1 in the
    /// fresh database, and the tests below rely on those ids.
    /// </summary>
    public class Data : AppFactory
    {
        public Data()
        {
            AddCatalogue();
            Db(db =>
            {
                db.AdCategories.Add(new AdCategory { Name = "Car" });
                db.CooperationTypes.Add(new CooperationType { Name = "Expert" });
            });
        }
    }

    private readonly Data _app;
    private readonly HttpClient _client;

    public AdminTests(Data app)
    {
        _app = app;
        // A WebApplicationFactory client keeps cookies by default, so the antiforgery cookie from
        // a GET is sent back with the later POST.
        _client = app.CreateClient();
    }

    private async Task<string> Page(string url)
    {
        var response = await _client.GetAsync(url);
        Assert.True(response.IsSuccessStatusCode, url);
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>
    /// Opens the form's page, then posts the fields with the page's antiforgery token.
    /// </summary>
    private async Task<string> Submit(string page, string action, params (string, HttpContent)[] fields)
    {
        // Reads the hidden token's value out of the page. The pattern expects the attributes in
        // the order name, type, value; if the markup no longer matches, the post fails at the
        // status check.
        var token = Regex.Match(await Page(page), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        // Multipart, so file fields can travel in the same body as text fields.
        var form = new MultipartFormDataContent { { new StringContent(token), "__RequestVerificationToken" } };
        foreach (var (name, content) in fields)
            form.Add(content, name);
        // With no action given, posts back to the page's own URL, as a form without an action
        // attribute does.
        var response = await _client.PostAsync(action ?? page, form);
        Assert.True(response.IsSuccessStatusCode, $"{action ?? page}: {(int)response.StatusCode}");
        return await response.Content.ReadAsStringAsync();
    }

    private static (string, HttpContent) Field(string name, object value) => (name, new StringContent(value.ToString()));

    /// <summary>
    /// Setting a file name makes the part bind as an IFormFile, and its .png extension is carried
    /// into the stored name.
    /// </summary>
    private static (string, HttpContent) Image(string name, byte[] bytes) =>
        (name, new ByteArrayContent(bytes) { Headers = { ContentDisposition = new("form-data") { Name = name, FileName = "award.png" } } });

    [Fact]
    public async Task Home_links_the_four_sections()
    {
        var home = await Page("/AdminCP");
        foreach (var link in new[] { "/AdminCP/AdManagement/NotConfirmedAd", "/AdminCP/Awards", "/AdminCP/CooperationTypes", "/AdminCP/CooperationRequests" })
            Assert.Contains($"href=\"{link}\"", home);
    }

    [Fact]
    public async Task Posted_and_edited_ads_are_reviewed_activated_or_sent_back()
    {
        // Two unconfirmed ads, one for each alias of status 0. Both point to catalogue id 1:
        // Tehran, the 206, its Type 2 diversity and the year 1397.
        var (posted, edited) = _app.Db(db =>
        {
            var ads = new[] { AdStatus.AwaitingPayment, AdStatus.FirstSubmitted }.Select((status, i) => new Ad
            {
                Title = $"Review {i}", AdStatus = status, CreatedDate = DateTime.Now, AdCategoryId = 1, CityId = 1, ModelId = 1,
                ModelDiversityId = 1, YearOfConstructionId = 1, Images = new List<AdImage> { new() { ImageName = $"r{i}.jpg", IsDefaultImage = true } }
            }).ToArray();
            db.Ads.AddRange(ads);
            // Saved here so the generated ids exist before they are returned; Db itself saves only
            // after the work returns.
            db.SaveChanges();
            return (ads[0].Id, ads[1].Id);
        });
        var list = await Page("/AdminCP/AdManagement/NotConfirmedAd");
        Assert.Contains($"DetailAd?adId={posted}", list);
        Assert.Contains($"DetailAd?adId={edited}", list);
        var detail = await Page($"/AdminCP/AdManagement/DetailAd?adId={posted}");
        // This text comes from the seeded catalogue rows with id 1.
        Assert.Contains("Peugeot 206 Type 2, 1397", detail);
        Assert.Contains("src=\"/Media/Ads/r0.jpg\"", detail);

        // Activates one ad and sends the other back with a message, each post carrying the detail
        // page's token.
        await Submit($"/AdminCP/AdManagement/DetailAd?adId={posted}", $"/AdminCP/AdManagement/ActiveAd?adId={posted}");
        await Submit($"/AdminCP/AdManagement/DetailAd?adId={edited}", $"/AdminCP/AdManagement/SetProblem?adId={edited}", Field("message", "Blurred photos"));

        // Both ads have left the review queue. This check holds only because no other test in the
        // shared fixture adds unconfirmed ads.
        Assert.DoesNotContain("DetailAd?adId=", await Page("/AdminCP/AdManagement/NotConfirmedAd"));
        Assert.Equal("Blurred photos", _app.Db(db => db.AdStatusMessages.Single(c => c.AdId == edited).Message));
        Assert.Equal(AdStatus.Problem, _app.Db(db => db.Ads.Find(edited).AdStatus));
        // The activated ad is public, and the sent-back one is absent from GetLastAd.
        Assert.Contains("Review 0", await Page("api/Ads/GetAds"));
        Assert.Contains("Review 0", await Page("api/Ads/GetLastAd"));
        Assert.DoesNotContain("Review 1", await Page("api/Ads/GetLastAd"));
    }

    [Fact]
    public async Task Awards_are_created_edited_and_switched()
    {
        // Posts Value 50000 and RequirementPoint 30, with a one-byte image holding 7.
        await Submit("/AdminCP/Awards/Create", null, Field("Name", "Free wash"), Field("Value", 50000), Field("RequirementPoint", 30), Image("ImageName", new byte[] { 7 }));
        var award = _app.Db(db => db.Awards.Single(c => c.Name == "Free wash"));
        // The web root is the fixture's Root, so SaveFileService stores the upload at
        // Root/Media/Awards/<new name>.
        var firstImage = Path.Combine(_app.Root, "Media", "Awards", award.ImageName);
        Assert.True(File.Exists(firstImage));
        Assert.Contains($"src=\"/Media/Awards/{award.ImageName}\"", await Page("/AdminCP/Awards"));

        // The id is posted both in the path and in the query string.
        await Submit($"/AdminCP/Awards/Edit/{award.Id}", $"/AdminCP/Awards/Edit/{award.Id}?id={award.Id}",
            Field("Name", "Free wash plus"), Field("Value", 60000), Field("RequirementPoint", 35), Image("ImageName", new byte[] { 8 }));
        var edited = _app.Db(db => db.Awards.Find(award.Id));
        Assert.Equal(("Free wash plus", 60000L, 35), (edited.Name, edited.Value, edited.RequirementPoint));
        // The new upload deleted the first file and wrote byte 8 under a new name.
        Assert.False(File.Exists(firstImage));
        Assert.Equal(new byte[] { 8 }, File.ReadAllBytes(Path.Combine(_app.Root, "Media", "Awards", edited.ImageName)));

        // The body is a bare JSON number with no antiforgery token. Each call flips IsActive, from
        // false to true and back again.
        await _client.PostAsJsonAsync("/AdminCP/Awards/ChangeStatus", award.Id);
        Assert.True(_app.Db(db => db.Awards.Find(award.Id).IsActive));
        await _client.PostAsJsonAsync("/AdminCP/Awards/ChangeStatus", award.Id);
        Assert.False(_app.Db(db => db.Awards.Find(award.Id).IsActive));
    }

    [Fact]
    public async Task Cooperation_types_are_created_edited_and_deleted()
    {
        await Submit("/AdminCP/CooperationTypes/Create", null, Field("Name", "Mechanic"));
        var id = _app.Db(db => db.CooperationTypes.Single(c => c.Name == "Mechanic").Id);
        // The edit posts Id together with the new Name.
        await Submit($"/AdminCP/CooperationTypes/Edit/{id}", null, Field("Id", id), Field("Name", "Mobile mechanic"));
        Assert.Contains("Mobile mechanic", await Page($"/AdminCP/CooperationTypes/Details/{id}"));
        Assert.Contains("Mobile mechanic", await Page("/AdminCP/CooperationTypes"));
        await Submit($"/AdminCP/CooperationTypes/Delete/{id}", null);
        Assert.False(_app.Db(db => db.CooperationTypes.Any(c => c.Id == id)));
    }

    [Fact]
    public async Task Cooperation_requests_are_created_edited_and_deleted()
    {
        // Isfahan is city 3 because AddCatalogue inserts Tehran, Karaj, then Isfahan.
        Assert.Contains("<option value=\"3\">Isfahan</option>", await Page("/AdminCP/CooperationRequests/Create"));
        await Submit("/AdminCP/CooperationRequests/Create", null, Field("Name", "Hamid"), Field("Family", "Karimi"), Field("CityId", 3), Field("CooperationTypeId", 1));
        var id = _app.Db(db => db.CooperationRequests.Single(c => c.Name == "Hamid").Id);
        Assert.Contains("Isfahan", await Page("/AdminCP/CooperationRequests"));
        // Moves the request to city 2, Karaj.
        await Submit($"/AdminCP/CooperationRequests/Edit/{id}", null, Field("Id", id), Field("Name", "Hamid"), Field("Family", "Karimi"), Field("CityId", 2), Field("CooperationTypeId", 1));
        Assert.Contains("Karaj", await Page($"/AdminCP/CooperationRequests/Details/{id}"));
        await Submit($"/AdminCP/CooperationRequests/Delete/{id}", null);
        Assert.False(_app.Db(db => db.CooperationRequests.Any(c => c.Id == id)));
    }
}
