using System.Security.Cryptography;
using System.Text;

namespace POS.Shared.Services;

public class OutletPrintLease
{
    public string Token { get; set; } = string.Empty;
    public string ProofKey { get; set; } = string.Empty;
    public DateTime ExpiresUtc { get; set; }

    /// <summary>
    /// The proof is the hex HMAC-SHA256 of the nonce (UTF-8) keyed with the proof key (UTF-8),
    /// compared in fixed time. Hex matches the nonce encoding used by OutletPrintDiscovery.
    /// </summary>
    public static bool VerifyProof(string proofKey, string nonce, string proof)
    {
        if (string.IsNullOrEmpty(proofKey) || string.IsNullOrEmpty(nonce) || string.IsNullOrWhiteSpace(proof))
            return false;
        byte[] actual;
        try
        {
            actual = Convert.FromHexString(proof.Trim());
        }
        catch (FormatException)
        {
            return false;
        }
        var expected = HMACSHA256.HashData(Encoding.UTF8.GetBytes(proofKey), Encoding.UTF8.GetBytes(nonce));
        return CryptographicOperations.FixedTimeEquals(expected, actual);
    }
}

public sealed record OutletPrintProofRequest(string Token, string Nonce);

public class OutletPrintProofResponse
{
    public string Proof { get; set; } = string.Empty;
}
