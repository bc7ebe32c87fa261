/*
 * Reads at most one pending billing command per scope string and removes a command by its Guid.
 */
namespace POS.Shared.Services;

public interface IBillingCommandStore
{
    Task<PendingBillingCommand?> ReadAsync(string scope);
    Task SaveAsync(string scope, PendingBillingCommand command);
    Task RemoveAsync(string scope, Guid commandId);
}
