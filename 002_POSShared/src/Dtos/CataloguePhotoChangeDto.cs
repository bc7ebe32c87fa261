/*
 * A requested photo edit: either a removal flag, or new Base64 content with its expected SHA-256.
 */
namespace POS.Shared.Dtos;

public sealed class CataloguePhotoChangeDto
{
    public bool Remove { get; set; }
    public string? ContentBase64 { get; set; }
    public string? ExpectedSha256 { get; set; }
}
