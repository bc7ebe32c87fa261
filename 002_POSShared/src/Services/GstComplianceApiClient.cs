/*
 * Wraps the server's GST compliance routes under one shared prefix: listing periods, posting a
 * period transition and importing GSTR-2B data. Each call builds an authorized client from the
 * factory and the auth service and runs inside ApiClientHelper.ExecuteAsync with its own label.
 * The two posts pass the response to EnsureSuccessOrThrowFriendlyAsync before reading the JSON
 * reply.
 */
namespace POS.Shared.Services;

using System.Net.Http.Json;
using POS.Shared.Dtos;

public sealed class GstComplianceApiClient
{
    const string Route = "api/gst-compliance";
    readonly IHttpClientFactory _factory;
    readonly IClientAuthService _auth;

    public GstComplianceApiClient(IHttpClientFactory factory, IClientAuthService auth)
    {
        _factory = factory;
        _auth = auth;
    }

    public Task<ApiResult<List<GstCompliancePeriodDto>>> GetPeriodsAsync(
        CancellationToken token = default) => ApiClientHelper.ExecuteAsync(async () =>
    {
        var client = await ApiClientHelper.CreateAuthorizedClientAsync(_factory, _auth);
        // A null body becomes an empty list, so a successful read never yields a null list.
        return await client.GetFromJsonAsync<List<GstCompliancePeriodDto>>(
                   $"{Route}/periods", token) ?? [];
    }, "GST periods");

    public Task<ApiResult<GstCompliancePeriodDto>> TransitionAsync(
        GstPeriodTransitionDto request, CancellationToken token = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
    {
        var client = await ApiClientHelper.CreateAuthorizedClientAsync(_factory, _auth);
        var response = await client.PostAsJsonAsync(
            $"{Route}/periods/transition", request, token);
        await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
        return await response.Content.ReadFromJsonAsync<GstCompliancePeriodDto>(token);
    }, "GST period transition");

    public Task<ApiResult<Gstr2bImportResultDto>> ImportGstr2bAsync(
        Gstr2bImportDto request, CancellationToken token = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
    {
        var client = await ApiClientHelper.CreateAuthorizedClientAsync(_factory, _auth);
        // The import result is deserialized only after the status check has run on the response.
        var response = await client.PostAsJsonAsync(
            $"{Route}/gstr2b/import", request, token);
        await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
        return await response.Content.ReadFromJsonAsync<Gstr2bImportResultDto>(token);
    }, "GSTR-2B import");
}
