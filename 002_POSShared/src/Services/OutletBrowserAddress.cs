namespace POS.Shared.Services;

public static class OutletBrowserAddress
{
    /// <summary>
    /// Returns the trimmed absolute http(s) address ending with "/", so relative API paths can be
    /// appended; null when the address is missing, not http(s), or carries user info, a query or a
    /// fragment.
    /// </summary>
    public static string? Normalize(string? value)
    {
        if (!Uri.TryCreate(value?.Trim(), UriKind.Absolute, out var uri)
            || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            || uri.UserInfo.Length != 0 || uri.Query.Length != 0 || uri.Fragment.Length != 0)
            return null;
        var address = uri.GetLeftPart(UriPartial.Path);
        return address.EndsWith('/') ? address : address + "/";
    }
}
