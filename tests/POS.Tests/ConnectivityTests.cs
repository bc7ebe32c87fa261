/*
 * Checks that the outlet connectivity service reads its cloud API address from MAUI preferences,
 * probes it in InitialiseAsync and picks the base address by mode. One test points at the live
 * cloud API. The other points at a port with no listener, switches to LAN-only mode and expects a
 * refusal.
 */
using Microsoft.Maui.Storage;
using POS.Hybrid.Services;
using POS.Shared.Dtos;
using POS.Shared.Exceptions;
using Xunit;

namespace POS.Tests;

/// <summary>
/// Tests in the Device collection run one at a time, since they share Preferences.Default.
/// </summary>
[Collection("Device")]
public class ConnectivityTests
{
    private const string CloudUrlKey = "pos.outlet.cloud-api-base-url";

    [Fact]
    public async Task The_cloud_address_comes_from_preferences_and_serves_in_cloud_mode()
    {
        // The address is stored without its trailing slash, yet the assertion below expects the
        // profile to hold TestHost.CloudApi exactly as given.
        Preferences.Default.Set(CloudUrlKey, TestHost.CloudApi.TrimEnd('/'));
        var connectivity = new HybridOutletConnectivityService();

        await connectivity.InitialiseAsync();

        Assert.Equal(TestHost.CloudApi, connectivity.Profile.CloudApiBaseUrl);
        Assert.True(connectivity.Profile.CloudApiHealthy);
        Assert.Equal(new Uri(TestHost.CloudApi), connectivity.GetActiveApiBaseAddress());
    }

    [Fact]
    public async Task An_address_that_does_not_answer_is_unhealthy_and_outlet_modes_need_a_hub()
    {
        Preferences.Default.Set(CloudUrlKey, $"http://127.0.0.1:{TestHost.FreePort()}/");
        var connectivity = new HybridOutletConnectivityService();
        await connectivity.InitialiseAsync();

        await connectivity.SetModeAsync(OutletHubModes.LanOnly);

        Assert.False(connectivity.Profile.CloudApiHealthy);
        var refused = Assert.Throws<BusinessRuleException>(() => connectivity.GetActiveApiBaseAddress());
        Assert.Equal("Reconnect to Outlet Hub", refused.Title);
        await Assert.ThrowsAsync<ArgumentException>(() => connectivity.SetModeAsync("Satellite"));
        await connectivity.SetModeAsync(OutletHubModes.Cloud);
    }
}
