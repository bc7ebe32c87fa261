namespace POS.Shared.Services;

/// <summary>
/// One-time link that lets the local Outlet Hub issue the operator-chosen staff role to a POS
/// device. It deliberately performs no authentication or business decision.
/// </summary>
public sealed record OutletHubPairingLink(string HubId, string LocalApiBaseUrl, string SessionId, string PairingCode, string AppCode);

public static class OutletHubPairingUri
{
    /// <summary>
    /// The hub, session and code parameters are required, and the code must be at least 4
    /// characters after trimming. The app code defaults to CAPTAIN and is upper-cased. The URL is
    /// optional and becomes empty when it is unusable.
    /// </summary>
    public static bool TryParse(string? value, out OutletHubPairingLink? link)
    {
        link = null;
        if (!Uri.TryCreate(value?.Trim(), UriKind.Absolute, out var uri)
            || !uri.Scheme.Equals("galdano", StringComparison.OrdinalIgnoreCase)
            || !uri.Host.Equals("hub-pair", StringComparison.OrdinalIgnoreCase))
            return false;
        var parameters = ParseQuery(uri.Query);
        if (!parameters.TryGetValue("hub", out var hubId)
            || !parameters.TryGetValue("session", out var sessionId)
            || !parameters.TryGetValue("code", out var code))
            return false;
        parameters.TryGetValue("app", out var appCode);
        parameters.TryGetValue("url", out var localApiBaseUrl);
        hubId = hubId.Trim();
        localApiBaseUrl = NormalizeLocalApiBaseUrl(localApiBaseUrl);
        sessionId = sessionId.Trim();
        code = code.Trim();
        appCode = string.IsNullOrWhiteSpace(appCode) ? "CAPTAIN" : appCode.Trim().ToUpperInvariant();
        if (hubId.Length == 0 || sessionId.Length == 0 || code.Length < 4)
            return false;
        link = new OutletHubPairingLink(hubId, localApiBaseUrl, sessionId, code, appCode);
        return true;
    }

    private static string NormalizeLocalApiBaseUrl(string? value)
    {
        if (!Uri.TryCreate(value?.Trim(), UriKind.Absolute, out var uri)
            || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            || uri.IsLoopback)
            return string.Empty;
        return uri.ToString().EndsWith("/", StringComparison.Ordinal) ? uri.ToString() : uri + "/";
    }

    private static Dictionary<string, string> ParseQuery(string query)
    {
        var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // Parameters are split on '&' and then at the first '='. A parameter without '=' gets an
        // empty value, and the last duplicate key wins. Keys are case-insensitive and values are
        // percent-decoded, but '+' is left as it is.
        foreach (var pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var separator = pair.IndexOf('=');
            var key = Uri.UnescapeDataString(separator < 0 ? pair : pair[..separator]);
            var value = Uri.UnescapeDataString(separator < 0 ? string.Empty : pair[(separator + 1)..]);
            if (key.Length > 0) result[key] = value;
        }
        return result;
    }
}
