// Stands in for the cloud POS API: financial account endpoints.
using POS.Shared.Dtos;
using static PosApi.Api;

namespace PosApi;

public static class FinancialAccountEndpoints
{
    public static void MapFinancialAccounts(this RouteGroupBuilder secured, Store store)
    {
        secured.MapPost("/financial-accounts/cash-count-reconciliation", (HttpContext http, CashCountReconciliationRequestDto request) =>
            store.ReconcileCashCount(CurrentUser(http), request, out var error) is { } result
                ? Results.Ok(result)
                : Error(StatusCodes.Status400BadRequest, error!));
    }
}
