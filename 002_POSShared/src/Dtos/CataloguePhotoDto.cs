/*
 * Holds a JPEG thumbnail as Base64 text with its SHA-256 hex and byte size, and checks that the
 * three agree. Validate accepts all three parts absent and rejects a partial set. Otherwise it
 * builds a record and runs VerifiedBytes, which throws InvalidOperationException on any mismatch.
 */
using System.Security.Cryptography;
using System.Text.Json.Serialization;

namespace POS.Shared.Dtos;

public sealed record CataloguePhotoDto(string ContentBase64, string Sha256, int SizeBytes)
{
    public const int MaxBytes = 32 * 1024;

    [JsonIgnore]
    public string DataUrl => "data:image/jpeg;base64," + ContentBase64;

    public static void Validate(string? body, string? hash, int? size)
    {
        if (body is null && hash is null && size is null) return;
        if (body is null || hash is null || size is null)
            throw new InvalidOperationException("Catalogue photo metadata is incomplete.");
        new CataloguePhotoDto(body, hash, size.Value).VerifiedBytes();
    }

    public byte[] VerifiedBytes()
    {
        // This runs before decoding: 44,000 Base64 characters decode to at most 33,000 bytes, just
        // above MaxBytes.
        if (ContentBase64.Length > 44_000) throw new InvalidOperationException("Catalogue photo exceeds the thumbnail limit.");
        byte[] bytes = Convert.FromBase64String(ContentBase64);
        // The bytes must begin FF D8, the JPEG start-of-image marker, and the hex hash comparison
        // ignores case.
        if (bytes.Length != SizeBytes || bytes.Length > MaxBytes || bytes.Length < 4 ||
            bytes[0] != 0xFF || bytes[1] != 0xD8 ||
            !Convert.ToHexString(SHA256.HashData(bytes)).Equals(Sha256, StringComparison.OrdinalIgnoreCase))
            throw new InvalidOperationException("Catalogue photo integrity check failed.");
        return bytes;
    }
}
