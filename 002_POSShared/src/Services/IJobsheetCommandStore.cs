/*
 * Reads at most one pending jobsheet command per scope string and removes a command by its Guid.
 */
namespace POS.Shared.Services;

public interface IJobsheetCommandStore
{
    Task<PendingJobsheetCommand?> ReadAsync(string scope);
    Task SaveAsync(string scope, PendingJobsheetCommand command);
    Task RemoveAsync(string scope, Guid commandId);
}
