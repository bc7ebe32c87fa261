/*
 * Decides whether billing may use an endpoint: only a bare loopback http address qualifies, and
 * its port must match the mode.
 */
namespace POS.Shared.Services;

public static class LocalPreviewEndpointPolicy
{
    public const string HubBaseUrl = "http://127.0.0.1:5167/";

    public static bool CanBill(Uri endpoint, string mode, bool devicePaired, bool localReady)
    {
        if (endpoint.Scheme != "http" || endpoint.Host != "127.0.0.1" || endpoint.PathAndQuery != "/" || endpoint.Fragment.Length != 0 || endpoint.UserInfo.Length != 0) return false;

        // Port 5157 needs Cloud mode; port 5167 also needs a paired device and local readiness.
        return ((endpoint.Port == 5157 && mode == "Cloud") || (endpoint.Port == 5167 && mode == "LanOnly" && devicePaired && localReady));
    }
}
