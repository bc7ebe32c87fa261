/*
 * Exposes the session through the SessionStatus property and the SessionChanged event, next to
 * asynchronous login, logout, revalidation and token calls that have nullable results.
 */
using POS.Shared.Dtos;

namespace POS.Shared.Services;

public interface IClientAuthService
{
    event Action? SessionChanged;
    ClientSessionStatusDto SessionStatus { get; }
    Task<AuthUserDto?> GetCurrentUserAsync();
    Task<string?> GetSessionTokenAsync();
    Task<LoginResultDto?> LoginAsync(LoginRequestDto request);
    Task RevalidateAsync(CancellationToken cancellationToken = default);
    Task LogoutAsync();
}
