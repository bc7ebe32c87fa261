/*
 * Keeps the current client and outlet display names in one place and notifies listeners through
 * Changed when either actually changes. Each setter trims input and replaces null or blank input
 * with a fallback text, then compares ordinally with the stored value, so repeated or equivalent
 * updates raise no event. Label joins both names for display, leaving out the outlet while it
 * holds the not-selected placeholder.
 */
namespace POS.Shared.Services;

public sealed class WorkspaceIdentityService
{
    private string _clientName = "Workspace";
    private string _outletName = "Outlet not selected";

    public event Action? Changed;

    public string ClientName => _clientName;

    public string OutletName => _outletName;

    /// <summary>
    /// The placeholder check ignores case, so an outlet named like the placeholder text in any
    /// casing also shows as the client name alone.
    /// </summary>
    public string Label => string.IsNullOrWhiteSpace(_outletName)
        || string.Equals(_outletName, "Outlet not selected", StringComparison.OrdinalIgnoreCase)
            ? _clientName
            : $"{_clientName} / {_outletName}";

    public void SetClient(string? clientName)
    {
        var normalized = Normalize(clientName, "Workspace");
        if (string.Equals(_clientName, normalized, StringComparison.Ordinal))
        {
            return;
        }

        _clientName = normalized;
        Changed?.Invoke();
    }

    /// <summary>
    /// Prefers ClientName, then LegalName; a null profile or two blank names passes null, which
    /// resets the client to "Workspace".
    /// </summary>
    public void SetClient(POS.Shared.Dtos.ClientTaxProfileDto? taxProfile)
    {
        SetClient(!string.IsNullOrWhiteSpace(taxProfile?.ClientName)
            ? taxProfile.ClientName
            : !string.IsNullOrWhiteSpace(taxProfile?.LegalName)
                ? taxProfile.LegalName
                : null);
    }

    public void SetOutlet(string? outletName)
    {
        var normalized = Normalize(outletName, "Outlet not selected");
        if (string.Equals(_outletName, normalized, StringComparison.Ordinal))
        {
            return;
        }

        _outletName = normalized;
        Changed?.Invoke();
    }

    /// <summary>
    /// Updates both names together so listeners get at most one Changed call instead of one per
    /// field.
    /// </summary>
    public void SetIdentity(string? clientName, string? outletName)
    {
        var normalizedClient = Normalize(clientName, "Workspace");
        var normalizedOutlet = Normalize(outletName, "Outlet not selected");
        if (string.Equals(_clientName, normalizedClient, StringComparison.Ordinal)
            && string.Equals(_outletName, normalizedOutlet, StringComparison.Ordinal))
        {
            return;
        }

        _clientName = normalizedClient;
        _outletName = normalizedOutlet;
        Changed?.Invoke();
    }

    private static string Normalize(string? value, string fallback)
        => string.IsNullOrWhiteSpace(value) ? fallback : value.Trim();
}
