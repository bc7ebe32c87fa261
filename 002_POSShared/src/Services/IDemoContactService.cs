/*
 * Sends a demo contact request and returns its result, with optional cancellation.
 */
namespace POS.Shared.Services;

public interface IDemoContactService
{
    Task<DemoContactResult> SendAsync(
        DemoContactRequest request,
        CancellationToken cancellationToken = default);
}
