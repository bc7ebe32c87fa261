using POS.Shared.Constants;
using POS.Shared.Dtos;

namespace POS.Shared.Services;

/// <summary>
/// Cashier shift reads: the shift history of an outlet.
/// </summary>
public class ShiftsApiClient
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IClientAuthService _authService;

    public ShiftsApiClient(IHttpClientFactory httpClientFactory, IClientAuthService authService)
    {
        _httpClientFactory = httpClientFactory;
        _authService = authService;
    }

    /// <summary>GET api/shifts/history?outletId=&amp;take=, newest first. No outlet id asks for every outlet of the user.</summary>
    public Task<ApiResult<List<ShiftSummaryDto>>> GetHistoryAsync(int? outletId, int take, CancellationToken cancellationToken = default)
        => ApiClientHelper.ExecuteAsync(async () =>
            await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .GetFromJsonAsync<List<ShiftSummaryDto>>(
                    $"{ApiRoutes.Shifts}/history?" + (outletId is > 0 ? $"outletId={outletId.Value}&" : string.Empty) + $"take={take}",
                    cancellationToken)
            ?? new List<ShiftSummaryDto>(), "Shift history");
}
