/*
 * CheckAsync yields a release DTO or null, and InstallAsync takes that DTO, reports integer
 * progress and returns a bool.
 */
using POS.Shared.Dtos;

namespace POS.Shared.Services;

public interface IDeviceUpdateService
{
    Task<DeviceReleaseProductDto?> CheckAsync(CancellationToken cancellationToken = default);
    Task<bool> InstallAsync(
        DeviceReleaseProductDto update,
        IProgress<int>? progress = null,
        CancellationToken cancellationToken = default);
}
