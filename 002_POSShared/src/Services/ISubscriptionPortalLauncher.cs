namespace POS.Shared.Services;

/// <summary>
/// Opens a subscription portal at the given URL string, asynchronously.
/// </summary>
public interface ISubscriptionPortalLauncher
{
    Task OpenAsync(string portalUrl);
}
