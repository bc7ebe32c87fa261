/*
 * Holds a scan outcome as either a value or an error; the unavailable scanner reports no support
 * and returns only a guidance error.
 */
namespace POS.Shared.Services;

public sealed record BarcodeScanResult(string? Value = null, string? Error = null);

public sealed class UnavailableBarcodeScanner : IBarcodeScanner
{
    public bool IsSupported => false;

    public Task<BarcodeScanResult> ScanAsync(CancellationToken cancellationToken = default) => Task.FromResult(
        new BarcodeScanResult(Error: "Use the search field or a connected barcode scanner."));
}
