// Stands in for the cloud POS API for running and testing the app on this machine.
// It is a test double: an in-memory store loaded from seed.json (see Store.cs), with made-up users
// whose passwords are kept there as plain strings. It answers only the endpoints the app's screens
// call, with the routes and JSON shapes of the app's API clients (bare POS.Shared.Dtos types, web
// JSON defaults: camelCase, case-insensitive). Errors are a 4xx status with { "message": "..." }.
//
// Settings (command line, environment or appsettings):
//   PosApi:Port  port on 127.0.0.1 (default 5090); --urls, when given, replaces the address.
//   PosApi:Seed  seed file (default seed.json beside the executable).
// Example: dotnet run --project stubs/PosApi -- --PosApi:Port=5191
using PosApi;
using static PosApi.Api;
using POS.Shared.Dtos;

var builder = WebApplication.CreateBuilder(args);

if (string.IsNullOrWhiteSpace(builder.Configuration["urls"]))
{
    var port = builder.Configuration.GetValue("PosApi:Port", 5090);
    builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
}

var seedPath = Path.GetFullPath(builder.Configuration["PosApi:Seed"] is { Length: > 0 } configured
    ? configured
    : Path.Combine(AppContext.BaseDirectory, "seed.json"));
builder.Services.AddSingleton(_ => Store.Load(seedPath));
// A body or query value that cannot be read throws, so the handler below can answer with { message }.
builder.Services.Configure<RouteHandlerOptions>(options => options.ThrowOnBadRequest = true);

var app = builder.Build();
var store = app.Services.GetRequiredService<Store>();
app.Logger.LogInformation("Cloud POS API stand-in: seed {SeedPath}", seedPath);

app.Use(async (http, next) =>
{
    try { await next(http); }
    catch (BadHttpRequestException ex) when (!http.Response.HasStarted)
    {
        http.Response.StatusCode = ex.StatusCode;
        await http.Response.WriteAsJsonAsync(new { message = "The request could not be read: " + ex.Message });
    }
});

app.MapGet("/", () => Results.Text("Cloud POS API stand-in is running."));

// --- Sign-in -------------------------------------------------------------------------------------

app.MapPost("/api/auth/login", (LoginRequestDto request) =>
{
    if (string.IsNullOrWhiteSpace(request.UserName) || string.IsNullOrEmpty(request.Password))
        return Error(StatusCodes.Status400BadRequest, "Enter the user name and password.");
    return store.SignIn(request.UserName, request.Password) is { } result
        ? Results.Ok(result)
        : Error(StatusCodes.Status401Unauthorized, "The user name or password is incorrect.");
});

app.MapPost("/api/auth/logout", (HttpContext http) =>
{
    store.SignOut(BearerToken(http));
    return Results.NoContent();
});

// --- Platform (anonymous) ------------------------------------------------------------------------

app.MapGet("/api/platform/maintenance", () => Results.Ok(store.MaintenanceStatus()));

// --- Everything below needs a valid Bearer token; the signed-in user is in HttpContext.Items. ---

var secured = app.MapGroup("/api").AddEndpointFilter(async (context, next) =>
{
    var user = store.FindSessionUser(BearerToken(context.HttpContext));
    if (user is null)
        return Error(StatusCodes.Status401Unauthorized, "Your session expired or is not valid. Sign in again.");
    context.HttpContext.Items[typeof(UserRecord)] = user;
    return await next(context);
});

secured.MapGet("/auth/me", (HttpContext http) => Results.Ok(store.ToAuthUser(CurrentUser(http))));

secured.MapGet("/dashboard", (HttpContext http) => Results.Ok(store.Dashboard(CurrentUser(http))));

var ownerAdmin = secured.MapGroup("/owner-admin");

ownerAdmin.MapGet("/outlets", (HttpContext http) => Results.Ok(store.Outlets(CurrentUser(http))));

ownerAdmin.MapGet("/clients", (HttpContext http) => Results.Ok(store.Clients(CurrentUser(http))));

ownerAdmin.MapGet("/settings/tax-rules", (HttpContext http, int? clientId) =>
{
    var user = CurrentUser(http);
    if (clientId is > 0 && !store.CanSeeClient(user, clientId.Value))
        return Error(StatusCodes.Status403Forbidden, "You cannot view another client's tax rules.");
    return Results.Ok(store.TaxRules(user, clientId is > 0 ? clientId : null));
});

ownerAdmin.MapGet("/locations/states", (string? countryCode) => string.IsNullOrWhiteSpace(countryCode)
    ? Error(StatusCodes.Status400BadRequest, "Choose a country.")
    : Results.Ok(store.States(countryCode)));

ownerAdmin.MapGet("/locations/cities", (string? stateCode) => string.IsNullOrWhiteSpace(stateCode)
    ? Error(StatusCodes.Status400BadRequest, "Choose a state.")
    : Results.Ok(store.Cities(stateCode)));

ownerAdmin.MapGet("/subscription-plans", () => Results.Ok(store.SubscriptionPlans()));

ownerAdmin.MapGet("/settings/currency", (HttpContext http) => Results.Ok(store.Currency(CurrentUser(http))));

ownerAdmin.MapPut("/settings/currency", (HttpContext http, CurrencySettingsUpsertDto model) =>
{
    if (string.IsNullOrWhiteSpace(model.CurrencyCode))
        return Error(StatusCodes.Status400BadRequest, "Choose a currency.");
    return store.SetCurrency(CurrentUser(http), model.CurrencyCode) is { } saved
        ? Results.Ok(saved)
        : Error(StatusCodes.Status400BadRequest, $"The currency '{model.CurrencyCode.Trim()}' is not supported.");
});

// Endpoint families added beside this file map themselves here.
secured.MapReports(store);
app.MapCatalogue(secured, store);
secured.MapPlatform(store);
app.MapCustomOrders(secured, store);
secured.MapFinancialAccounts(store);

app.Run();
