// Stands in for the cloud POS API: the product catalogue's endpoints, the workspace experience and
// the anonymous digital menu (Store.Catalogue.cs holds what they compute).
using POS.Shared.Dtos;
using static PosApi.Api;

namespace PosApi;

public static class CatalogueEndpoints
{
    private static IResult Answer<T>((T? Value, int Status, string Error) outcome)
        => outcome.Value is null ? Error(outcome.Status, outcome.Error) : Results.Ok(outcome.Value);

    public static void MapCatalogue(this WebApplication app, RouteGroupBuilder secured, Store store)
    {
        secured.MapGet("/workspace/experience", (HttpContext http) => Results.Ok(store.WorkspaceExperience(CurrentUser(http))));

        secured.MapGet("/categories", (HttpContext http, int? clientId, int? outletId) =>
        {
            var user = CurrentUser(http);
            if (clientId is > 0 && !store.CanSeeClient(user, clientId.Value))
                return Error(StatusCodes.Status403Forbidden, "You cannot view another client's categories.");
            return Results.Ok(store.CategoriesOf(user, clientId is > 0 ? clientId : null, outletId is > 0 ? outletId : null));
        });

        var products = secured.MapGroup("/products");

        products.MapGet("", (HttpContext http, string? search, int? categoryId, int? clientId, int? outletId) =>
        {
            var user = CurrentUser(http);
            if (clientId is > 0 && !store.CanSeeClient(user, clientId.Value))
                return Error(StatusCodes.Status403Forbidden, "You cannot view another client's products.");
            return Results.Ok(store.ProductsOf(user, search, categoryId is > 0 ? categoryId : null,
                clientId is > 0 ? clientId : null, outletId is > 0 ? outletId : null));
        });

        products.MapGet("/variant-names", () => Results.Ok(store.VariantNames()));

        products.MapGet("/uoms", () => Results.Ok(store.Uoms()));

        products.MapGet("/compatibility-groups", (HttpContext http, int? clientId)
            => Results.Ok(store.CompatibilityGroups(CurrentUser(http), clientId is > 0 ? clientId : null)));

        products.MapPost("", (HttpContext http, ProductUpsertDto model) => Answer(store.SaveProduct(CurrentUser(http), 0, model)));

        products.MapPut("/{id:int}", (HttpContext http, int id, ProductUpsertDto model) => Answer(store.SaveProduct(CurrentUser(http), id, model)));

        products.MapDelete("/{id:int}", (HttpContext http, int id) => store.DeleteProduct(CurrentUser(http), id)
            ? Results.NoContent()
            : Error(StatusCodes.Status404NotFound, "The product was not found."));

        products.MapPost("/bulk-import", (HttpContext http, ProductBulkImportRequestDto request) => request.Rows.Count == 0
            ? Error(StatusCodes.Status400BadRequest, "Add at least one product row.")
            : Results.Ok(store.BulkImport(CurrentUser(http), request)));

        products.MapPost("/copy-to-outlet", (HttpContext http, ProductCatalogCopyRequestDto request)
            => Answer(store.CopyToOutlet(CurrentUser(http), request)));

        products.MapGet("/{id:int}/outlet-availability", (HttpContext http, int id) => store.OutletAvailability(CurrentUser(http), id) is { } rows
            ? Results.Ok(rows)
            : Error(StatusCodes.Status404NotFound, "The product was not found."));

        // Photo support version 1: GET answers the photo or 204 for none; PUT answers { imageSha256 }.
        products.MapGet("/photo-capabilities", () => Results.Ok(new { version = 1 }));

        products.MapGet("/{id:int}/photo", (HttpContext http, int id) => store.ProductPhoto(CurrentUser(http), id) switch
        {
            (false, _) => Error(StatusCodes.Status404NotFound, "The product was not found."),
            (true, null) => Results.NoContent(),
            (true, var photo) => Results.Ok(photo),
        });

        products.MapPut("/{id:int}/photo", (HttpContext http, int id, CataloguePhotoChangeDto change) =>
        {
            var (hash, status, error) = store.SaveProductPhoto(CurrentUser(http), id, change);
            return error.Length > 0 ? Error(status, error) : Results.Ok(new { imageSha256 = hash });
        });

        // The digital menu is opened by guests from a table's QR code: no sign-in.
        app.MapGet("/api/digital-menus/outlets/{outletId:int}", (int outletId, string? table) => store.DigitalMenu(outletId, table) is { } menu
            ? Results.Ok(menu)
            : Error(StatusCodes.Status404NotFound, "This menu is not available."));

        app.MapPost("/api/digital-menus/outlets/{outletId:int}/orders", (int outletId, DigitalMenuOrderRequestDto request)
            => Answer(store.PlaceDigitalMenuOrder(outletId, request)));
    }
}
