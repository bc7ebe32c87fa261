// Stands in for the cloud POS API: the custom cake order endpoints (see Store.CustomOrders.cs).
// Staff routes are under the secured group; the booking page and the customer's private order
// page are anonymous and reach an outlet only through its booking key or an order's token.
using POS.Shared.Dtos;
using static PosApi.Api;

namespace PosApi;

public static class CustomOrderEndpoints
{
    /// <summary>Answers with the store's result, or with the refusal's status and message.</summary>
    private static IResult Answer<T>(Func<T> read)
    {
        try { return Results.Ok(read()); }
        catch (CustomOrderRefusal refusal) { return Error(refusal.Status, refusal.Message); }
    }

    public static void MapCustomOrders(this WebApplication app, RouteGroupBuilder secured, Store store)
    {
        var outlet = secured.MapGroup("/custom-orders/outlets/{outletId:int}");

        outlet.MapGet("/settings", (HttpContext http, int outletId) => Answer(() => store.CustomOrderSettingsOf(CurrentUser(http), outletId)));
        outlet.MapGet("/intake-catalogue", (HttpContext http, int outletId) => Answer(() => store.CustomOrderSettingsOf(CurrentUser(http), outletId)));
        outlet.MapPut("/settings", (HttpContext http, int outletId, CustomOrderSettings model)
            => Answer(() => store.SaveCustomOrderSettings(CurrentUser(http), outletId, model)));

        outlet.MapGet("/orders", (HttpContext http, int outletId) => Answer(() => store.CustomOrderList(CurrentUser(http), outletId)));
        outlet.MapPost("/orders", (HttpContext http, int outletId, CustomOrderCreateRequest request)
            => Answer(() => store.CreateCustomOrder(CurrentUser(http), outletId, request)));
        outlet.MapGet("/orders/{orderId:guid}", (HttpContext http, int outletId, Guid orderId)
            => Answer(() => store.CustomOrderDetails(CurrentUser(http), outletId, orderId)));
        outlet.MapPost("/orders/{orderId:guid}/quote", (HttpContext http, int outletId, Guid orderId, CustomOrderQuoteRequest request)
            => Answer(() => store.QuoteCustomOrder(CurrentUser(http), outletId, orderId, request)));
        outlet.MapPost("/orders/{orderId:guid}/accept", (HttpContext http, int outletId, Guid orderId, CustomOrderTransitionRequest request)
            => Answer(() => store.AcceptCustomOrder(CurrentUser(http), outletId, orderId, request)));
        outlet.MapPost("/orders/{orderId:guid}/transition", (HttpContext http, int outletId, Guid orderId, CustomOrderTransitionRequest request)
            => Answer(() => store.TransitionCustomOrder(CurrentUser(http), outletId, orderId, request)));
        outlet.MapPost("/orders/{orderId:guid}/payments", (HttpContext http, int outletId, Guid orderId, CustomOrderPaymentRequest request)
            => Answer(() => store.PayCustomOrder(CurrentUser(http), outletId, orderId, request)));
        outlet.MapPost("/orders/{orderId:guid}/proofs", (HttpContext http, int outletId, Guid orderId, CustomOrderProofRequest request)
            => Answer(() => store.ProofCustomOrder(CurrentUser(http), outletId, orderId, request)));
        outlet.MapPost("/orders/{orderId:guid}/delivery", (HttpContext http, int outletId, Guid orderId, CustomOrderDeliveryRequest request)
            => Answer(() => store.DeliverCustomOrder(CurrentUser(http), outletId, orderId, request)));
        outlet.MapPost("/orders/{orderId:guid}/complete", (HttpContext http, int outletId, Guid orderId, CustomOrderCompleteRequest request)
            => Answer(() => store.CompleteCustomOrder(CurrentUser(http), outletId, orderId, request)));

        outlet.MapGet("/report", (HttpContext http, int outletId, DateTime fromUtc, DateTime toUtc)
            => Answer(() => store.CustomOrderReport(CurrentUser(http), outletId, fromUtc, toUtc)));
        outlet.MapGet("/storage", (HttpContext http, int outletId) => Answer(() => store.CustomOrderStorage(CurrentUser(http), outletId)));
        outlet.MapPost("/storage/cleanup", (HttpContext http, int outletId) => Answer(() => store.CleanupCustomOrderPhotos(CurrentUser(http), outletId)));

        // The workspace's customer link.
        secured.MapGet("/customer-documents/share/order/{token:guid}", (HttpContext http, Guid token)
            => Answer(() => new { url = store.CustomerOrderLink(CurrentUser(http), token) }));

        var open = app.MapGroup("/api/custom-orders");
        open.MapGet("/booking/{channel:guid}", (Guid channel) => Answer(() => store.BookingProfile(channel)));
        open.MapPost("/booking/{channel:guid}", (Guid channel, CustomOrderPublicRequest request) => Answer(() =>
        {
            store.SubmitBooking(channel, request);
            return new { submissionId = request.SubmissionId };
        }));
        open.MapGet("/customer/{token:guid}", (Guid token) => Answer(() => store.CustomerOrderView(token)));
        open.MapPost("/customer/{token:guid}", (Guid token, CustomOrderCustomerAction action) => Answer(() =>
        {
            store.CustomerOrderAction(token, action);
            return new { actionId = action.ActionId };
        }));
    }
}
