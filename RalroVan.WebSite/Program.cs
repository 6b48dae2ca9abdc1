/*
 * Builds and starts the site: EF Core over SQLite, Identity with its bearer-token endpoints, MVC
 * controllers and views with an area route, and the app's own services. When OutsideHostsUrl is
 * set, outbound HTTP to the hosts listed in OutsideHostsHandler.Hosts goes through that handler
 * with the configured base address.
 */
using System.Net;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using RalroVan.Application.Interfaces.Context;
using RalroVan.Application.Services.PaymentGateway;
using RalroVan.Application.Services.SmSSender;
using RalroVan.Common.Services.SaveFile;
using RalroVan.Domain.Entities.User;
using RalroVan.Persistence.Context;
using RalroVan.WebSite;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddDbContext<DataBaseContext>(options =>
    options.UseSqlite(builder.Configuration.GetConnectionString("DefaultConnection")));
// Resolves to the same scoped DataBaseContext, so code using either type within one request shares
// one change tracker.
builder.Services.AddScoped<IDataBaseContext>(provider => provider.GetRequiredService<DataBaseContext>());
builder.Services.AddScoped<ISaveFileService, SaveFileService>();
builder.Services.AddScoped<IPaymentGatewayService, PaymentGatewayService>();
builder.Services.AddScoped<ISmsService, SmsService>();
builder.Services.AddHttpClient();
var outsideHostsUrl = builder.Configuration["OutsideHostsUrl"];
if (!string.IsNullOrEmpty(outsideHostsUrl))
{
    var baseUrl = new Uri(outsideHostsUrl);
    // Added to every client the HTTP client factory builds; when the setting is unset, no handler
    // is added.
    builder.Services.ConfigureHttpClientDefaults(http => http.AddHttpMessageHandler(() => new OutsideHostsHandler(baseUrl)));
    foreach (var host in OutsideHostsHandler.Hosts)
    {
        // RegisterPrefix is process-wide and returns false when a prefix is already registered, so
        // a second host in the same process keeps the first handler.
        WebRequest.RegisterPrefix("https://" + host, new OutsideHostsHandler(baseUrl));
    }
}
builder.Services.AddIdentityApiEndpoints<UserApp>().AddEntityFrameworkStores<DataBaseContext>();
// The API controllers ask for the scheme "Bearer": it hands on to Identity's bearer tokens.
builder.Services.AddAuthentication()
    .AddPolicyScheme("Bearer", null, options => options.ForwardDefault = IdentityConstants.BearerScheme);
builder.Services.AddControllersWithViews();

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    // EnsureCreated builds the schema only when the database doesn't exist. It applies no
    // migrations and leaves an existing file as it is.
    scope.ServiceProvider.GetRequiredService<DataBaseContext>().Database.EnsureCreated();
}

// Static files come before routing and authentication, so files under /Media are served without a
// signed-in user.
app.UseStaticFiles();
app.UseRouting();
app.UseAuthentication();
app.UseAuthorization();
app.MapIdentityApi<UserApp>();
// The area route is mapped first, and {area:exists} matches only areas that exist, so /AdminCP
// paths reach that area and all other paths fall to the default route.
app.MapControllerRoute("areas", "{area:exists}/{controller=Home}/{action=Index}/{id?}");
app.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");

app.Run();
