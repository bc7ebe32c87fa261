/*
 * Update service for builds without device updates: checking always yields null and installing
 * always returns false, without reporting progress or reading the token.
 */
using POS.Shared.Dtos;

namespace POS.Shared.Services;

public sealed class NoDeviceUpdateService : IDeviceUpdateService
{
    public Task<DeviceReleaseProductDto?> CheckAsync(CancellationToken cancellationToken = default) =>
        Task.FromResult<DeviceReleaseProductDto?>(null);

    public Task<bool> InstallAsync(DeviceReleaseProductDto update, IProgress<int>? progress = null,
        CancellationToken cancellationToken = default) => Task.FromResult(false);
}
