namespace POS.Shared.Helpers;

/// <summary>
/// The badge tone (a CSS class) for a jobsheet status.
/// </summary>
public static class JobsheetStatusTheme
{
    public static string Tone(string? status) => (status ?? string.Empty).Trim() switch
    {
        "Received" or "Pending" => "tone-new",
        "Ready" or "Ready for Delivery" or "Ready for collection" => "tone-ready",
        "Delivered" or "Completed" => "tone-done",
        "Cancelled" or "Rejected" => "tone-cancelled",
        "" => "tone-neutral",
        _ => "tone-progress"
    };
}
