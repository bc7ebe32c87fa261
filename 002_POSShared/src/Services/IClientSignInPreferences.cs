/*
 * Exposes the keep-signed-in flag and a remembered login, with an asynchronous setter for the flag
 * only.
 */
namespace POS.Shared.Services;

public interface IClientSignInPreferences
{
    bool KeepSignedIn { get; }
    string? RememberedLoginIdentifier { get; }
    Task SetKeepSignedInAsync(bool enabled);
}
