/*
 * Opens the subscription billing portal in the system browser after checking its address, and
 * throws InvalidOperationException with a user-facing message for each rejection here.
 */
using Microsoft.Maui.ApplicationModel;
using POS.Shared.Services;
using System;
using System.Threading.Tasks;

namespace POS.Hybrid.Services;

/// <summary>Trusted browser checkout launcher. Production uses HTTPS; loopback HTTP is allowed for local development.</summary>
public sealed class HybridSubscriptionPortalLauncher : ISubscriptionPortalLauncher
{
    public async Task OpenAsync(string portalUrl)
    {
        if (!Uri.TryCreate(portalUrl, UriKind.Absolute, out var uri)
            || uri.UserInfo.Length > 0
            || uri.Scheme != Uri.UriSchemeHttps && (uri.Scheme != Uri.UriSchemeHttp || !uri.IsLoopback))
            throw new InvalidOperationException("The subscription portal must use HTTPS, or loopback HTTP for local development.");

        // In local preview, even an HTTPS portal must be loopback, so a cloud portal address is
        // refused.
        if (HybridApiDefaults.IsLocalPreview && !uri.IsLoopback)
            throw new InvalidOperationException("Configure the Local Preview API’s SubscriptionRazorpay:PortalUrl to the local browser POS before opening billing. Cloud sessions are kept separate.");
        // A false result from the platform launcher becomes an error.
        if (!await Launcher.Default.OpenAsync(uri))
            throw new InvalidOperationException("The subscription portal could not open in your browser.");
    }
}
