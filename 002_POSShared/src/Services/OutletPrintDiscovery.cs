using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text.Json;

namespace POS.Shared.Services;

/// <summary>
/// Shared, secret-free verification used by every browser-capable POS platform before it may use a
/// discovered fixed Hub address. A stale LAN address can only reach something that proves control
/// of the matching local secret without exposing that secret in the request.
/// </summary>
public static class OutletPrintDiscovery
{
    /// <summary>
    /// Returns false, without any request, for an unusable address or an expired lease. A fresh
    /// 32-byte nonce makes each proof single-use, so a recorded response cannot be replayed.
    /// </summary>
    public static async Task<bool> VerifyAsync(HttpClient client, OutletPrintLease lease, string address, CancellationToken ct)
    {
        var normalized = OutletBrowserAddress.Normalize(address);
        if (normalized is null || lease.ExpiresUtc <= DateTime.UtcNow) return false;
        var nonce = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
        try
        {
            using var response = await client.PostAsJsonAsync($"{normalized}api/outlet-hub/print-proof", new OutletPrintProofRequest(lease.Token, nonce), ct);
            if (!response.IsSuccessStatusCode) return false;
            var proof = await response.Content.ReadFromJsonAsync<OutletPrintProofResponse>(ct);
            return proof is not null && OutletPrintLease.VerifyProof(lease.ProofKey, nonce, proof.Proof);
        }
        // A rejected proof or malformed address/candidate is removed by the caller, but is not a
        // user- or plugin-visible exception.
        catch (Exception ex) when (ex is HttpRequestException or JsonException or TaskCanceledException) { return false; }
    }
}
