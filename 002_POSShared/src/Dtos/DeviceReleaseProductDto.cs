/*
 * Names a released product by code and version, and keeps its SHA-256 hash as a string.
 */
namespace POS.Shared.Dtos;

public class DeviceReleaseProductDto
{
    public string ProductCode { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public string Sha256 { get; set; } = string.Empty;
}
