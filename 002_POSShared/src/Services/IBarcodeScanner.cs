/*
 * Barcode scanning contract: a synchronous support flag and an asynchronous, cancellable scan.
 */
namespace POS.Shared.Services;

public interface IBarcodeScanner
{
    bool IsSupported { get; }
    Task<BarcodeScanResult> ScanAsync(CancellationToken cancellationToken = default);
}
