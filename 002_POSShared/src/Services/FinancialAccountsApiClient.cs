namespace POS.Shared.Services;

using System.Net.Http.Json;
using POS.Shared.Constants;
using POS.Shared.Dtos;

/// <summary>
/// Client for the outlet cash accounts: posts a physical cash count, which the server reconciles
/// against the cash account's ledger balance.
/// </summary>
public sealed class FinancialAccountsApiClient
{
    readonly IHttpClientFactory _factory;
    readonly IClientAuthService _auth;

    public FinancialAccountsApiClient(IHttpClientFactory factory, IClientAuthService auth)
    {
        _factory = factory;
        _auth = auth;
    }

    public Task<ApiResult<CashCountReconciliationResultDto>> ReconcileCashCountAsync(
        CashCountReconciliationRequestDto request, CancellationToken token = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
    {
        using var client = await ApiClientHelper.CreateAuthorizedClientAsync(_factory, _auth);
        using var response = await client.PostAsJsonAsync(
            $"{ApiRoutes.FinancialAccounts}/cash-count-reconciliation", request, token);
        await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
        return await response.Content.ReadFromJsonAsync<CashCountReconciliationResultDto>(token);
    }, "Cash reconciliation");
}
