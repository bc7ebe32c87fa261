/*
 * Carries the fields of a demo contact form as mutable strings that default to empty, with Country
 * preset to India's dialling code, plus a result record that pairs success with a message.
 */
namespace POS.Shared.Services;

public sealed class DemoContactRequest
{
    public string BusinessName { get; set; } = string.Empty;
    public string OwnerName { get; set; } = string.Empty;
    public string BusinessType { get; set; } = string.Empty;
    public string Country { get; set; } = "India (+91)";
    public string MobileNumber { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string City { get; set; } = string.Empty;
    public string Message { get; set; } = string.Empty;
    public string Website { get; set; } = string.Empty;
}

public sealed record DemoContactResult(bool Succeeded, string Message);
