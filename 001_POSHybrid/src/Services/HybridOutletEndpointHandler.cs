/*
 * Reuses the shared outlet endpoint handler unchanged, passing the connectivity service to its
 * base.
 */
using POS.Shared.Services;

namespace POS.Hybrid.Services;

public sealed class HybridOutletEndpointHandler : OutletEndpointHandler
{
    public HybridOutletEndpointHandler(IOutletConnectivityService connectivity) : base(connectivity)
    {
    }
}
